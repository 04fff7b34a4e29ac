/*
 * Runs a command only after the IsNotNull check passes and CanExecute allows the parameter;
 * otherwise the call does nothing.
 */
using System;
using System.Windows.Input;

namespace DaltaFen.Facet.Shared.Utils
{
    public static class CommandExtensions
    {
        public static void SafeExecute(this ICommand command, object parameter)
        {
            if (command.IsNotNull() && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
