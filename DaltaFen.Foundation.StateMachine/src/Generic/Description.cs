/*
 * Two static factories build typed state descriptions. Each wraps an IState in the nested
 * StateDescription<T> and names it either by the state's runtime class name or by a given name.
 * The nested class keeps its edges in the untyped StateDescriptionBase tables. Each typed AddEdge
 * overload forwards to the matching base overload and returns the same description, so edge
 * definitions can be chained.
 */
namespace DaltaFen.Foundation.StateMachine.Generic
{
	public class Description
	{
		public static IStateDescription<T> For<T>(T state) where T : IState
		{
			return new StateDescription<T>(state);
		}
		
		public static IStateDescription<T> For<T>(string name, T state) where T : IState
		{
			return new StateDescription<T>(name, state);
		}

		internal class StateDescription<T> : StateDescriptionBase, IStateDescription<T> where T : IState
		{
			private readonly IState state;
			private readonly string name;

			public override IState State
			{
				get { return state; }
			}

			public override string Name
			{
				get { return name; }
			}
			
			public StateDescription(T state)
			{
				this.state = state;
				// The name comes from the object's runtime class, so a subclass instance is named
				// after the subclass, and a null reference state fails here with a
				// NullReferenceException.
				name = state.GetType().Name;
			}

			public StateDescription(string name, T state)
			{
				this.name = name;
				this.state = state;
			}

			/// <summary>
			/// Returning this rather than target means a chain of calls keeps adding edges that
			/// leave the same source state.
			/// </summary>
			IStateDescription<T> IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, IEvent evnt)
			{
				AddEdge(target, evnt);
				return this;
			}

			IStateDescription<T> IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, IEvent evnt, System.Action onTransition)
			{
				AddEdge(target, evnt, onTransition);
				return this;
			}
			IStateDescription<T>  IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, IEvent evnt, System.Action onTransition, System.Func<bool> guard)
			{
				AddEdge(target, evnt, onTransition, guard);
				return this;
			}

			IStateDescription<T> IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType)
			{
				AddEdge(target, exceptionType);
				return this;
			}

			IStateDescription<T> IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType, System.Action onTransition)
			{
				AddEdge(target, exceptionType, onTransition);
				return this;
			}

			IStateDescription<T> IStateDescription<T>.AddEdge<TState>(IStateDescription<TState> target, System.Type exceptionType, System.Action onTransition, System.Func<bool> guard)
			{
				AddEdge(target, exceptionType, onTransition, guard);
				return this;
			}
		}
	}
}
