namespace DaltaFen.Foundation.StateMachine.Generic
{
	/// <summary>
	/// Типизированная версия дескриптора сотояния.
	/// </summary>
	/// <typeparam name="T">Базовый тип для состояния.</typeparam>
	public interface IStateDescription<T> : IStateDescription where T : IState
	{
		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>evnt</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наступлении события.</param>
		/// <param name="evnt">Событие приводящее к переходу.</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, IEvent evnt) where TState : IState;

		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>evnt</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наступлении события.</param>
		/// <param name="evnt">Событие приводящее к переходу.</param>
		/// <param name="onTransition">Действие, выполняемое объектом State при переходе из одного состояния в другое.</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, IEvent evnt, System.Action onTransition) where TState : IState;
		
		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>evnt</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наставлении события.</param>
		/// <param name="evnt">Событие приводящее к переходу.</param>
		/// <param name="onTransition">Действие, выполняемое объектом State при переходе из одного состояния в другое.</param>
		/// <param name="guard">Условие перехода (ребра графа, выполняемого при переходе из текущего состояния в указанное).</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, IEvent evnt, System.Action onTransition, System.Func<bool> guard) where TState : IState;

		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>exceptionType</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием.
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наставлении события.</param>
		/// <param name="exceptionType">Тип исключения при возникновении которого в данном состоянии совершается переход в указаго состояние.</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType) where TState : IState;
		
		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>exceptionType</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием.
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наставлении события.</param>
		/// <param name="exceptionType">Тип исключения при возникновении которого в данном состоянии совершается переход в указаго состояние.</param>
		/// <param name="onTransition">Действие, выполняемое объектом State при переходе из одного состояния в другое.</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType, System.Action onTransition) where TState : IState;

		/// <summary>
		/// Метод выполняет описание состояния , при наступлении события <c>exceptionType</c> происходит действие перехода из состояния описываемого <c>this</c> 
		/// в состояния описываемое <c>target</c>
		/// Состояние машины определяется его описанием.
		/// </summary>
		/// <typeparam name="TState"></typeparam>
		/// <param name="target">Состояние в которое переходит машина при наставлении события.</param>
		/// <param name="exceptionType">Тип исключения при возникновении которого в данном состоянии совершается переход в указаго состояние.</param>
		/// <param name="onTransition">Действие, выполняемое объектом State при переходе из одного состояния в другое.</param>
		/// <param name="guard">Условие перехода (ребра графа, выполняемого при переходе из текущего состояния в указанное).</param>
		/// <returns>Дескриптор описываемого состояния</returns>
		IStateDescription<T> AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType, System.Action onTransition, System.Func<bool> guard) where TState : IState;
	}
}
