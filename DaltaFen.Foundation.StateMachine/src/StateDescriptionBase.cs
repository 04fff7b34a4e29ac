using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LoggingFoundation;

namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Описание состояния
	/// </summary>
	abstract public class StateDescriptionBase : IStateDescription
	{
		/// <summary>
		/// Набор событий
		/// </summary>
		readonly IDictionary<IEvent, IList<Edge>> eventEdges = new Dictionary<IEvent, IList<Edge>>();
		/// <summary>
		/// Набор исключений
		/// </summary>
		readonly IDictionary<Type, IList<Edge>> exceptionEdges = new Dictionary<Type, IList<Edge>>();
		/// <summary>
		/// Логер
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Состояние
		/// </summary>
		public abstract IState State { get; }

		/// <summary>
		/// Имя состояния
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Добавляет новое ребро перехода 
		/// </summary>
		public void AddEdge(IStateDescription target, IEvent evnt)
		{
			AddEdge(target, evnt, onTransition : null, guard : null);
		}

		/// <summary>
		/// Добавляет новое ребро перехода с действием.
		/// </summary>
		public void AddEdge(IStateDescription target, IEvent evnt, Action onTransition)
		{
			AddEdge(target, evnt, onTransition, guard : null);
		}

		/// <summary>
		/// Добавляет новое ребро перехода с действием и условием перехода.
		/// </summary>
		public void AddEdge(IStateDescription target, IEvent evnt, Action onTransition, Func<bool> guard)
		{
			if (!eventEdges.ContainsKey(evnt))
			{
				eventEdges.Add(evnt, new List<Edge>());
			}
			
			eventEdges[evnt].Add(new Edge(this, target, onTransition, guard));
		}

		/// <summary>
		/// Добавляет новое ребро перехода, по исключению
		/// </summary>
		public void AddEdge(IStateDescription target, Type exceptionType)
		{
			AddEdge(target, exceptionType, onTransition : null, guard : null);
		}

		/// <summary>
		/// Добавляет новое ребро перехода по исключению с действием.
		/// </summary>
		public void AddEdge(IStateDescription target, Type exceptionType, Action onTransition)
		{
			AddEdge(target, exceptionType, onTransition, guard : null);
		}

		/// <summary>
		/// Добавляет новое ребро перехода по исключению с действием  и условием перехода.
		/// </summary>
		public void AddEdge(IStateDescription target, Type exceptionType, Action onTransition, Func<bool> guard)
		{
			if (!exceptionEdges.ContainsKey(exceptionType))
			{
				exceptionEdges.Add(exceptionType, new List<Edge>());
			}

			exceptionEdges[exceptionType].Add(new Edge(this, target, onTransition, guard));
		}

		/// <summary>
		/// Действие вызывается при поступлении события,
		/// Осуществляет поиска ребра перехода которое подходит по условиям. Если подходящих рёбер больше одного, выбрасывается исключение.
		/// </summary>
		/// <param name="evnt">Событие.</param>
		/// <returns>Ребро на котоырй нужно перейти по данному событию или null если такого ребра нет.</returns>
		public virtual Edge OnEvent(IEvent evnt)
		{
			return GetEdge(eventEdges, evnt);
		}

		/// <summary>
		/// Возвращает парт для перехода в новое состояние при наступлении исключения.
		/// </summary>
		/// <param name="exceptionType">Тип исключения по которому мы хотим перейти.</param>
		/// <returns>Ребро перехода.</returns>
		public virtual Edge OnException(Type exceptionType)
		{
			return GetEdge(exceptionEdges, exceptionType);
		}

		private Edge GetEdge<TKey>(IDictionary<TKey, IList<Edge>> dictionary, TKey key)
		{
			if (!dictionary.ContainsKey(key))
			{
				return null;
			}

			var edges = dictionary[key].Where(x => x.Guard()).ToArray();
			if(edges.Length > 1)
			{
				string msg = String.Format(
					"Неверно сконфигурирована машина. Из состояния {0} существует {1} переходов по {2}",
					Name,
					edges.Count(),
					key);

				log.Error(msg);
				throw new ApplicationException(msg);
			}

			return edges.SingleOrDefault();
		}
	}
}
