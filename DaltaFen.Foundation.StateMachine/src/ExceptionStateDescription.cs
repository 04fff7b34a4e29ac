namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Объект дебрипшена, описывающий "эксепшн" состояние
	/// </summary>
	public class ExceptionStateDescription : StateDescriptionBase
	{
		/// <summary>
		/// Состояние
		/// </summary>
		private readonly IState state;

		/// <summary>
		/// Имя
		/// </summary>
		private readonly string name;

		/// <summary>
		/// Ребро перехода по умолчанию
		/// </summary>
		Edge defaultEdge;
		/// <summary>
		/// Cостояние для обработка исключений.
		/// </summary>
		public override IState State { get { return state; } }

		/// <summary>
		/// Имя состояния.
		/// </summary>
		public override string Name { get { return name; } }

		public ExceptionStateDescription() 
		{
			state = new NullState();
			name = "ExceptionState";
			defaultEdge = new Edge(this, this);
		}

		/// <summary>
		/// Обработчик исключения.  
		/// Если в стете нет подходящий перехода то он возвращает дефолтное значение.
		/// </summary>
		/// <param name="exceptionType">Тип исключения</param>
		/// <returns>Дефолтный или задаанный Edge</returns>
		public override Edge OnException(System.Type exceptionType)
		{
			Edge edge = base.OnException(exceptionType);
			
			if (edge != null) 
			{
				return edge;
			}

			return defaultEdge;
		}

		/// <summary>
		/// Устанавливает состояние в которое переходит машина по при возникновении ошибки(defaultException state).
		/// </summary>
		/// <param name="stateDescription"></param>
		public void SetDefaultExceptionState(IStateDescription stateDescription)
		{
			defaultEdge = new Edge(this, stateDescription);
		}

		private class NullState : IState
		{
			public void OnEnter() { }
			public void OnExit() { }
		}
	}
}
