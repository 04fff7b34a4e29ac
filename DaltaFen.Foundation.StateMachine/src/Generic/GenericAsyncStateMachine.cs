namespace DaltaFen.Foundation.StateMachine.Generic
{
	/// <summary>
	///  Типизированная версия AsyncStateMachine  
	/// </summary>
	/// <typeparam name="T">Базовый тип состояния</typeparam>
	public class GenericAsyncStateMachine<T> : IEventSinker where T : IState
	{
		private readonly AsyncStateMachine stateMachine;

		/// <summary>
		/// Создает экземпляр AsyncStateMachine
		/// </summary>
		/// <param name="name">Идентификатор машины, используется для определения логгера</param>
		public GenericAsyncStateMachine(string name)
		{
			stateMachine = new AsyncStateMachine(name);
		}

		/// <summary>
		/// Уведомляет AsyncStateMachine о наступлении некого события,
		/// в результате может произойти разнообразные действия,
		/// от изменения состояния до неизменения оного.
		/// </summary>
		/// <param name="evnt">событие.</param>
		public void CastEvent(IEvent evnt)
		{
			stateMachine.CastEvent(evnt);
		}
		
		/// <summary>
		/// Состояние в котором находится машина (для расширения вы можете  создать наследника и вернуть корректное значение.
		/// </summary>
		public T CurrentState
		{
			get { return (T) stateMachine.CurrentState; }
		}

		/// <summary>
		/// Дескриптор текущего состояния.
		/// </summary>
		public IStateDescription CurrentStateDescription
		{
			get { return stateMachine.CurrentStateDescription; }
		}

		/// <summary>
		/// Устанавливает нулевое состояние в котором будет находиться машина до первый событий.
		/// </summary>
		/// <typeparam name="TState">базовый тип для состояний</typeparam>
		/// <param name="initialState">нулевое состояние.</param>
		public void SetInitialState<TState>(IStateDescription<TState> initialState) where TState : T
		{
			stateMachine.SetInitialState(initialState);
		}

		/// <summary>
		/// Устанавливает состояние на которое переключиться при  первом необработанном не  исключении
		/// </summary>
		/// <typeparam name="TState">базовый тип для состояний</typeparam>
		/// <param name="exceptionState">Состояние при попадпнии в которое вызывется действие</param>
		public void SetOnExceptionState<TState>(IStateDescription<TState> exceptionState) where TState : T
		{
			stateMachine.SetOnExceptionState(exceptionState);
		}
		
		/// <summary>
		/// Запускает машину  состояний, которая переходит в состояние по умолчанию та запускает OnEnter а также вызывает событие OnStateChange.
		/// </summary>
		public void Start()
		{
			stateMachine.Start();
		}
	}
}
