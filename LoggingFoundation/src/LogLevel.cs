/*
 * Severity levels ordered from Debug, value 0, up to Fatal, value 4.
 */
namespace LoggingFoundation
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }
}
