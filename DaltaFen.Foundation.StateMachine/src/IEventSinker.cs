namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Приемник событий
	/// </summary>
	public interface IEventSinker
	{
		/// <summary>
		/// Отправка события
		/// </summary>
		/// <param name="evnt">Отправляемое событие</param>
		void CastEvent(IEvent evnt);
	}
}
