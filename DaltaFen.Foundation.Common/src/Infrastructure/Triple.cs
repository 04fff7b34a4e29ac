/*
 * A mutable three-value holder. Triple.Create infers all three type arguments, so Triple.Create(1,
 * "a", 2.0) gives a Triple<int, string, double>.
 */
namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class Triple
	{
		public static Triple<TFirst, TSecond, TThird> Create<TFirst, TSecond, TThird>(TFirst first, TSecond second, TThird third)
		{
			return new Triple<TFirst, TSecond, TThird>(first, second, third);
		}
	}

	public class Triple<TFirst, TSecond, TThird>
	{
		public TFirst First { get; set; }
		public TSecond Second { get; set; }
		public TThird Third { get; set; }

		public Triple(TFirst first, TSecond second, TThird third)
		{
			First = first;
			Second = second;
			Third = third;
		}
	}
}
