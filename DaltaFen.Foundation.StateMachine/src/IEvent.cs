namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Событие
	/// </summary>
	public interface IEvent
	{
		/// <summary>
		/// Имя события
		/// </summary>
		string Name { get; }
	}
}
