/*
 * Turns a name-to-ILogger delegate into an ILogFactory; each GetLogger call invokes the delegate
 * anew and wraps the result in a new LoggerWrapper, with no caching.
 */
using System;

namespace LoggingFoundation.Loggers
{
    public sealed class LambdaLogProvider : ILogFactory
    {
        private readonly Func<string, ILogger> factory;

        public LambdaLogProvider(Func<string, ILogger> factory)
        {
            this.factory = factory;
        }

        public ILog GetLogger(string name)
        {
            return new LoggerWrapper(factory(name));
        }
    }
}
