/*
 * Wraps a parameterless action as a WPF command whose availability follows a Fact; whenever the
 * Fact reports a change, CanExecuteChanged is raised through the dispatcher of the thread that
 * built the command, so bound controls ask again.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    public class DelegatingCommand : ICommand
    {
        private readonly Action action;
        private readonly Fact canExecute;

        public DelegatingCommand(Action action) : this(action, null)
        {
        }

        public event EventHandler CanExecuteChanged = delegate { };

        public DelegatingCommand(Action action, Fact canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;

            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            if (canExecute != null)
            {
                this.canExecute.PropertyChanged += (sender, args) => dispatcher.Invoke(CanExecuteChanged, this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            action.Invoke();
        }

        public bool CanExecute(object parameter)
        {
            // With no Fact the command is always runnable, and the parameter is ignored here as in
            // Execute.
            return (canExecute == null || canExecute.Value);
        }
    }
}
