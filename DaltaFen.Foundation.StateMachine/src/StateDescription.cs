namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Описание состояния.
	/// </summary>
	public class StateDescription : StateDescriptionBase
	{
		private IState state;
		private string name;

		/// <summary>
		/// Ссылка на реальное состояние.
		/// </summary>
		public override IState State { get { return state; } }

		/// <summary>
		/// Имя состояния.
		/// </summary>
		public override string Name { get { return name; } }

		/// <summary>
		/// Создает описание на основе состояния, имя берется из имени класса состояния.
		/// </summary>
		/// <param name="state">Состояние</param>
		public StateDescription(IState state)
		{
			this.state = state;
			name = state.GetType().Name;
		}

		/// <summary>
		/// Создает описание состояния описание на основе состояния и имени.
		/// </summary>
		/// <param name="name">Имя состояния</param>
		/// <param name="state">Состояние</param>
		public StateDescription(string name, IState state)
		{
			this.name = name;
			this.state = state;
		}
	}
}
