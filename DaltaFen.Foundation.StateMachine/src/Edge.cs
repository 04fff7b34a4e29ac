using System;

namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Переход в графе между состяниями.
	/// </summary>
	public class Edge
	{
	    /// <summary>
		/// Проверка , возможно ли совершить переход по текущему событию.
		/// </summary>
		public Func<bool> Guard { get; private set; }

		/// <summary>
		/// Cостояние в котором происходит переход.
		/// </summary>
		public IStateDescription Source { get; set; }		

		/// <summary>
		/// Целевое/ожидаемое состояние машины, "конец ребра".
		/// </summary>
		public IStateDescription Target { get; private set; }

		/// <summary>
		/// Действие совершаемое при переходе (например, при переходе в состояние Start, мы стартуем асинхронную операцию).
		/// </summary>
		public Action OnTransition { get; private set; }

		/// <summary>
		/// Создает объект перехода.
		/// </summary>
		/// <param name="source"> Состояние из которого мы выходим.</param>
		/// <param name="target"> Состояние в которое мы входим.</param>
		/// <param name="onTransition">Функция вызывается при переходе из одного состояния в другое.</param>
		/// <param name="guard">Функция проверки условия перехода</param>
		public Edge(IStateDescription source, IStateDescription target, Action onTransition, Func<bool> guard)
		{
			Source = source;
			Target = target;
			OnTransition = onTransition ?? (() => { });
			Guard = guard ?? (() => { return true; });
		}

		/// <summary>
		/// Создает объект перехода, без проверки условия перехода
		/// </summary>
		/// <param name="source"> Состояние из которого мы выходим.</param>
		/// <param name="target"> Состояние в которое мы входим.</param>
		/// <param name="onTransition">Функция вызывается при переходе из одного состояния в другое.</param>
		public Edge(IStateDescription source, IStateDescription target, Action onTransition) : this(source, target, onTransition, guard:null)
		{
		}

		/// <summary>
		/// Создает объект перехода, без дополнительных действий и проверки условия перехода.
		/// </summary>
		/// <param name="source"> Состояние из которого мы выходим.</param>
		/// <param name="target"> Состояние в которое мы входим.</param>
		public Edge(IStateDescription source, IStateDescription target) : this(source, target, onTransition : null, guard : null)
		{
		}
	}
}
