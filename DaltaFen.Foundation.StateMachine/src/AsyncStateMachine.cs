using System;
using System.Reflection;
using System.Threading.Tasks;
using LoggingFoundation;

namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Машина состояний.
	/// </summary>
	public class AsyncStateMachine : IEventSinker
	{
		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IStateDescription currentStateDescription;
		private readonly object syncObj = new object();

		private IStateDescription exceptionStateDescription;
		private readonly object queueSyncObj = new object();
		private Task lastAction = Task.FromResult(0);

		/// <summary>
		/// Событие, вызываемое при смене состояния.
		/// </summary>
		public event Action<IStateDescription> OnStateChanged;

		/// <summary>
		/// Создает экземпляр машины StateMachine.
		/// </summary>
		public AsyncStateMachine()
		{
			OnStateChanged = (IStateDescription stateDescription) =>
			{
				log.Debug("Состояние изменено на " + stateDescription.Name);
			};
		}

		/// <summary>
		/// Создает экземпляр AsyncStateMachine
		/// </summary>
		/// <param name="name">Идентификатор машины, используется для определения логгера</param>
		public AsyncStateMachine(string name) : this()
		{
			log = LogManager.GetLogger(name);
		}
		
		/// <summary>
		/// Состояние в котором находится машина (для расширения вы можете  создать наследника и вернуть корректное значение.
		/// </summary>
		public IState CurrentState
		{
			get { return CurrentStateDescription.State; }
		}

		/// <summary>
		/// Дескриптор текущего состояния.
		/// </summary>
		public IStateDescription CurrentStateDescription
		{
			get
			{
				lock (syncObj)
				{
					return currentStateDescription;
				}
			}
		}
		
		/// <summary>
		/// Устанавливает нулевое состояние в котором будет находиться машина до первый событий. 
		/// </summary>
		/// <param name="initialState">нулевое состояние.</param>
		public void SetInitialState(IStateDescription initialState)
		{
			currentStateDescription = initialState;
		}
		
		/// <summary>
		/// Устанавливает состояние на которое переключиться при  первом необработанном не  исключении
		/// </summary>
		/// <param name="exceptionState"></param>
		public void SetOnExceptionState(IStateDescription exceptionState)
		{
			exceptionStateDescription = exceptionState;
		}

		/// <summary>
		/// Запускает машину  состояний, которая переходит в состояние по умолчанию та запускает OnEnter а также вызывает событие OnStateChange.
		/// </summary>
		public void Start()
		{
			RunAsync(() =>
			{
				currentStateDescription.State.OnEnter();
				OnStateChanged(currentStateDescription);
			});
		}

		/// <summary>
		/// Уведомляет AsyncStateMachine о наступлении некоего события,
		/// в результате может произойти разнообразные действия,
		/// от изменения состояния до неизменения оного.
		/// </summary>
		/// <param name="evnt">событие.</param>
		public void CastEvent(IEvent evnt)
		{
			RunAsync(() =>
			{
				log.DebugFormat("Получено событие {0}", evnt);
				var edge = currentStateDescription.OnEvent(evnt);
				if(edge == null)
				{
					log.WarnFormat("По событию {0} переход из состояния {1} невозможен", evnt, currentStateDescription.Name);
					return;
				}

				Process(edge);
			});
		}

		private void Process(Edge edge)
		{
			log.DebugFormat("Переход из состояния {0} в {1}", currentStateDescription.Name, edge.Target.Name);

			edge.Source.State.OnExit();
			edge.OnTransition();
			currentStateDescription = edge.Target;
			edge.Target.State.OnEnter();

			OnStateChanged(currentStateDescription);
		}

		private void RunAsync(Action action)
		{
			var stateChanging = CreateDelegate(action);
			// Each action runs on the pool after the one cast before it, so events are handled in the order they came.
			lock (queueSyncObj)
			{
				lastAction = lastAction.ContinueWith(t => stateChanging(), TaskScheduler.Default);
			}
		}
		
		private Action CreateDelegate(Action action)
		{
			return () =>
			{
				lock (syncObj)
				{
					try
					{
						action();
					}
					catch (Exception ex)
					{
						log.Error("Во время функционирования машины возникло исключение " + ex.GetType().Name, ex);
						var exceptionType = ex.GetType();
						var edge = currentStateDescription.OnException(exceptionType);
						if (edge !=null) 
						{
							Process(edge);
							return;
						}
						
						log.DebugFormat("В состоянии {0} не предусмотрен переход по исключению {1}", currentStateDescription.Name, exceptionType.Name);
						
						if (exceptionStateDescription == null)
						{
							log.Warn("Не задан обработчик исключений по умолчанию");
							return;
						}
						
						log.DebugFormat("Переход в {0}", exceptionStateDescription.Name);
						// A plain description gives no default edge, so the machine then moves straight to it; either
						// way the edge leaves the failing state, so that state's OnExit runs.
						var defaultEdge = exceptionStateDescription.OnException(ex.GetType()) ?? new Edge(currentStateDescription, exceptionStateDescription);
						defaultEdge.Source = currentStateDescription;
						Process(defaultEdge);
					}
				}
			};
		}
	}
}
