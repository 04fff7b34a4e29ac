/*
 * Contract for objects that take a string command and return a bool result.
 */
namespace DaltaFen.Facet.WidgetInterface
{
    public interface ICommandProcessor
    {
        bool ProcessCommand(string cmd);
    }
}
