// Stand-in for NDesk.DBus.Bus (the session bus connection), org.freedesktop.DBus.RequestNameReply
// and NDesk.DBus.DBusException.
using System;
using org.freedesktop.DBus;

namespace NDesk.DBus
{
    public sealed class Bus : Connection
    {
        private static readonly object sync = new object();
        private static Bus session;

        private Bus(string address) : base(address)
        {
        }

        /// <summary>The process's one connection to the bus named by DBUS_SESSION_BUS_ADDRESS (reopened if it was lost).</summary>
        public static Bus GetSessionBus()
        {
            lock (sync)
            {
                if (session == null || session.IsClosed)
                {
                    string address = Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS");
                    if (string.IsNullOrEmpty(address))
                        throw new InvalidOperationException("DBUS_SESSION_BUS_ADDRESS is not set");
                    session = new Bus(address);
                }
                return session;
            }
        }

        public RequestNameReply RequestName(string name)
        {
            return (RequestNameReply)CallBus("RequestName", new[] { typeof(string), typeof(uint) },
                new object[] { name, 0u }, typeof(RequestNameReply));
        }
    }

    /// <summary>An error reply (or a local failure) of a D-Bus method call.</summary>
    public class DBusException : Exception
    {
        public readonly string ErrorName;

        public DBusException(string errorName, string message) : base(errorName + ": " + message)
        {
            ErrorName = errorName;
        }
    }
}

namespace org.freedesktop.DBus
{
    public enum RequestNameReply : uint
    {
        PrimaryOwner = 1,
        InQueue,
        Exists,
        AlreadyOwner
    }
}
