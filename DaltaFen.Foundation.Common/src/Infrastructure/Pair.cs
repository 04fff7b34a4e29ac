/*
 * A mutable two-value holder. Pair.Create infers both type arguments, so Pair.Create(1, "a") gives
 * a Pair<int, string>.
 */
namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class Pair
	{
		public static Pair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst first, TSecond second)
		{
			return new Pair<TFirst, TSecond>(first, second);
		}
	}

	public class Pair<TFirst, TSecond>
	{
		public TFirst First { get; set; }
		public TSecond Second { get; set; }

		public Pair(TFirst first, TSecond second)
		{
			First = first;
			Second = second;
		}
	}
}
