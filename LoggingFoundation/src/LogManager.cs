using LoggingFoundation.Loggers;
using System;

namespace LoggingFoundation
{
    public static class LogManager
    {
        private static ILogFactory logFactory = NullLogger.Provider;

        /// <summary>
        /// Gets a named logger.
        /// </summary>
        /// <param name="type">The type for which construct a logger.</param>
        public static ILog GetLogger(Type type)
        {
            return logFactory.GetLogger(type.FullName);
        }

        /// <summary>
        /// Gets a named logger.
        /// </summary>
        /// <param name="name">The name of the logger (typically the hierarchically-scoped name of the enclosing component).</param>
        public static ILog GetLogger(string name)
        {
            return logFactory.GetLogger(name);
        }

        /// <summary>
        /// Sets the global log factory.
        /// </summary>
        /// <param name="factory">The log factory to set.</param>
        public static void SetLoggerFactory(ILogFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            logFactory = factory;
        }

        /// <summary>
        /// Sets the global logger factory as the default.
        /// </summary>
        /// <param name="factory">The logger factory instance.</param>
        public static void SetAsDefault(this ILogFactory factory)
        {
            SetLoggerFactory(factory);
        }
    }
}
