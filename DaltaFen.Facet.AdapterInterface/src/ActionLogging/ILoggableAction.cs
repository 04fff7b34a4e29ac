/*
 * Source and message pair that callers pass to IActionLogger.Log; ScreenAction, SystemAction and
 * UserAction implement it.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    public interface ILoggableAction
    {
        string Source
        {
            get;
        }

        string Message
        {
            get;
        }
    }
}
