namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Интерфейс состояния.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Feature = "renaming")]
	public interface IState
	{
		/// <summary>
		/// Выполняется при входе в состояние
		/// </summary>
		void OnEnter();
		/// <summary>
		/// Выполняется при выходе из состояния
		/// </summary>
		void OnExit();
	}
}
