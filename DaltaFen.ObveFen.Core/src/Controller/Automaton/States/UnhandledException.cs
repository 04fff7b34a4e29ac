/*
 * A state with no enter or exit action; it casts no event of its own.
 */
using DaltaFen.Foundation.StateMachine;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class UnhandledException : IState
    {
        #region IState Members

        public void OnEnter()
        {
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
