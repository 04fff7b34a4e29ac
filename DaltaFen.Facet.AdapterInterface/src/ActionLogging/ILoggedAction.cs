/*
 * Entry read back from an IActionLogger: the source and message of a logged action, plus a
 * creation date and a category that ILoggableAction does not carry.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;

    public interface ILoggedAction
    {
        DateTime CreationDate
        {
            get;
        }

        string Category
        {
            get;
        }
        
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
