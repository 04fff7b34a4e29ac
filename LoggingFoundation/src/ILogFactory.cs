/*
 * Contract for turning a logger name into a ready ILog.
 */
namespace LoggingFoundation
{
    public interface ILogFactory
    {
        ILog GetLogger(string name);
    }
}
