/*
 * Process-wide singleton that owns the D-Bus session connection and the background thread that
 * pumps it. Default bus addresses are put in the environment, when unset, before any connection is
 * opened. The bus is opened lazily, and the pump thread is started once. If pumping fails, both
 * are cleared so a later access reconnects and RunIterations can start again, and DBusError
 * reports the exception.
 */
using System;
using System.Threading;
using NDesk.DBus;

namespace DaltaFen.ServiceBroker
{
    public class SessionBusInitializer
    {
        public static SessionBusInitializer Instance
        {
            // The nested holder's static constructor keeps the instance from being created until
            // Instance is first read.
            get { return Nested.instance; }
        }

        private Bus sessionBus;

        public event Action<Exception> DBusError = p => { };
        private Thread busThread;
        private object syncObj = new object();

        public Bus SessionBus
        {
            get
            {
                if (sessionBus == null)
                {
                    lock (syncObj)
                    {
                        // Checked again inside the lock so that concurrent first callers open only
                        // one connection.
                        if (sessionBus == null)
                        {
                            sessionBus = Bus.GetSessionBus();
                        }
                    }
                }

                return sessionBus;
            }
            set { sessionBus = value; }
        }

        private SessionBusInitializer()
        {
            ConfigureEnvironment();
        }

        private void ConfigureEnvironment()
        {
            // Only unset variables are filled in, and existing values are left alone. Both
            // variables get the same local TCP default.
            if (Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS").IsNull())
            {
                Environment.SetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS", "tcp:host=localhost,port=12434");
            }
            if (Environment.GetEnvironmentVariable("DBUS_SYSTEM_BUS_DEFAULT_ADDRESS").IsNull())
            {
                Environment.SetEnvironmentVariable("DBUS_SYSTEM_BUS_DEFAULT_ADDRESS", "tcp:host=localhost,port=12434");
            }
        }

        public void RunIterations()
        {
            if (busThread != null)
                return;

            lock (syncObj)
            {
                if (busThread == null)
                {
                    // The thread is a background thread, so it does not keep the process alive.
                    busThread = new Thread(BusThreadMethod) { IsBackground = true };
                    busThread.Start();
                    // The caller waits 500 ms while holding the lock before returning.
                    Thread.Sleep(TimeSpan.FromMilliseconds(500));
                }
            }
        }

        private void BusThreadMethod()
        {
            try
            {
                // The loop has no exit other than an exception from Iterate.
                while (true)
                    SessionBus.Iterate();
            }
            catch (Exception ex)
            {
                // Clearing both lets a later SessionBus read reconnect and a later RunIterations
                // start a new thread. Publishers that already hold the old Bus keep using it.
                sessionBus = null;
                busThread = null;

                DBusError(ex);
            }
        }

        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly SessionBusInitializer instance = new SessionBusInitializer();
        }
    }
}
