// Stand-in for NDesk.DBus.Connection: one authenticated connection to dbus-daemon.
// Threading: a reader thread started with the connection reads every incoming message. Replies
// complete the blocking call waiting for them (by serial), so calls work from any thread, before
// or after an Iterate loop runs, and from inside signal handlers and exported methods. Signals are
// dispatched in arrival order on one signal thread, incoming method calls in arrival order on one
// call thread; both run whether or not anybody calls Iterate(). Sends are serialized by a lock.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NDesk.DBus
{
    public class Connection
    {
        internal const string DBusName = "org.freedesktop.DBus";
        private static readonly ObjectPath DBusPath = new ObjectPath("/org/freedesktop/DBus");

        private readonly Stream output;
        private readonly Stream input;
        private readonly object sendLock = new object();
        private uint lastSerial;
        private readonly Dictionary<uint, PendingCall> pending = new Dictionary<uint, PendingCall>();
        private readonly BlockingCollection<Action> signalQueue = new BlockingCollection<Action>();
        private readonly BlockingCollection<Action> callQueue = new BlockingCollection<Action>();
        private readonly Dictionary<string, ExportedObject> exports = new Dictionary<string, ExportedObject>();
        private readonly List<SignalListener> listeners = new List<SignalListener>();
        private readonly Dictionary<string, string> owners = new Dictionary<string, string>();
        private readonly object iterateGate = new object();
        private long dispatched;
        private volatile bool closed;
        private Exception closeReason;

        internal readonly string UniqueName;

        internal Connection(string address)
        {
            var stream = Open(address);
            output = stream;
            input = new BufferedStream(stream);
            StartThread("D-Bus reader", ReadLoop);
            StartThread("D-Bus signals", () => Drain(signalQueue));
            StartThread("D-Bus calls", () => Drain(callQueue));
            try
            {
                UniqueName = (string)CallBus("Hello", Type.EmptyTypes, new object[0], typeof(string));
            }
            catch (Exception ex)
            {
                Close(ex);
                throw;
            }
        }

        internal bool IsClosed
        {
            get { return closed; }
        }

        /// <summary>Exports every [Interface] interface of the object's class at the path.</summary>
        public void Register(ObjectPath path, object obj)
        {
            lock (exports)
            {
                if (exports.ContainsKey(path.Value))
                    throw new InvalidOperationException("An object is already registered at " + path);
                exports[path.Value] = new ExportedObject(this, path, obj);
            }
        }

        /// <summary>A proxy implementing T, or null when the bus name has no owner.</summary>
        public T GetObject<T>(string busName, ObjectPath path)
        {
            // NDesk.DBus returns a proxy without asking the bus whether the name has an owner.
            // This stub calls NameHasOwner first and returns null when the name is unowned.
            return HasOwner(busName) ? (T)ProxyBuilder.Create(typeof(T), this, busName, path) : default(T);
        }

        public object GetObject(string busName, ObjectPath path)
        {
            return HasOwner(busName) ? new BusObject(this, busName, path, null) : null;
        }

        /// <summary>Waits until one incoming message has been dispatched; throws once the connection is lost.</summary>
        public void Iterate()
        {
            // In NDesk.DBus, Iterate reads one message from the transport and dispatches it on the
            // calling thread. This stub only blocks until its own signal or call thread has
            // dispatched one, so handlers never run on the thread that calls Iterate.
            lock (iterateGate)
            {
                long seen = dispatched;
                while (dispatched == seen && !closed)
                    Monitor.Wait(iterateGate);
            }
            if (closed)
                throw new IOException("D-Bus connection closed", closeReason);
        }

        private bool HasOwner(string busName)
        {
            return (bool)CallBus("NameHasOwner", new[] { typeof(string) }, new object[] { busName }, typeof(bool));
        }

        internal object CallBus(string member, Type[] types, object[] args, Type returnType)
        {
            return Call(DBusName, DBusPath, DBusName, member, types, args, returnType);
        }

        internal object Call(string destination, ObjectPath path, string iface, string member, Type[] types, object[] args, Type returnType)
        {
            var call = new Message { Type = Message.MethodCall, Destination = destination, Path = path.Value, Interface = iface, Member = member };
            call.SetBody(types, args);
            Message reply = SendAndWait(call);
            return returnType == typeof(void) ? null : reply.ReadArgs(new[] { returnType })[0];
        }

        internal object GetProperty(string destination, ObjectPath path, string iface, string name, Type type)
        {
            var call = new Message
            {
                Type = Message.MethodCall, Destination = destination, Path = path.Value,
                Interface = "org.freedesktop.DBus.Properties", Member = "Get"
            };
            call.SetBody(new[] { typeof(string), typeof(string) }, new object[] { iface, name });
            Message reply = SendAndWait(call);
            if (reply.Signature != "v")
                throw new DBusException("org.freedesktop.DBus.Error.InvalidSignature", "Properties.Get replied '" + reply.Signature + "'");
            return new MessageReader(reply.Body, reply.BigEndian).ReadVariant(type);
        }

        private Message SendAndWait(Message call)
        {
            var waiter = new PendingCall();
            lock (sendLock)
            {
                call.Serial = ++lastSerial;
                lock (pending)
                {
                    if (closed)
                        throw new IOException("D-Bus connection closed", closeReason);
                    pending[call.Serial] = waiter;
                }
                Write(call);
            }
            Message reply = waiter.Wait();
            if (reply.Type == Message.Error)
                throw new DBusException(reply.ErrorName, reply.ErrorText());
            return reply;
        }

        internal void Send(Message message)
        {
            lock (sendLock)
            {
                message.Serial = ++lastSerial;
                Write(message);
            }
        }

        private void Write(Message message)
        {
            try
            {
                byte[] bytes = message.Serialize();
                output.Write(bytes, 0, bytes.Length);
                output.Flush();
            }
            catch (Exception ex)
            {
                Close(ex);
                throw new IOException("D-Bus connection closed", ex);
            }
        }

        internal void EmitSignal(ObjectPath path, string iface, string member, Type[] types, object[] args)
        {
            try
            {
                var signal = new Message { Type = Message.Signal, Flags = Message.NoReplyExpected, Path = path.Value, Interface = iface, Member = member };
                signal.SetBody(types, args);
                Send(signal);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("NDesk.DBus: cannot emit {0}.{1} at {2}: {3}", iface, member, path, ex.Message);
            }
        }

        internal void AddHandler(SignalListener listener, Delegate handler)
        {
            bool first;
            lock (listeners)
            {
                first = listener.Add(handler);
                if (first)
                    listeners.Add(listener);
            }
            if (!first)
                return;
            TrackOwner(listener.BusName);
            CallBus("AddMatch", new[] { typeof(string) }, new object[] { listener.Rule }, typeof(void));
        }

        internal void RemoveHandler(SignalListener listener, Delegate handler)
        {
            bool last;
            lock (listeners)
            {
                last = listener.Remove(handler);
                if (last)
                    listeners.Remove(listener);
            }
            if (last && !closed)
                CallBus("RemoveMatch", new[] { typeof(string) }, new object[] { listener.Rule }, typeof(void));
        }

        /// <summary>Keeps the unique name owning a well-known name, so signals can be matched by sender.</summary>
        private void TrackOwner(string busName)
        {
            if (busName.StartsWith(":") || busName == DBusName)
                return;
            lock (owners)
                if (owners.ContainsKey(busName))
                    return;
            CallBus("AddMatch", new[] { typeof(string) }, new object[]
            {
                "type='signal',sender='org.freedesktop.DBus',interface='org.freedesktop.DBus',member='NameOwnerChanged',arg0='" + busName + "'"
            }, typeof(void));
            string owner;
            try
            {
                owner = (string)CallBus("GetNameOwner", new[] { typeof(string) }, new object[] { busName }, typeof(string));
            }
            catch (DBusException)
            {
                owner = "";
            }
            lock (owners)
                owners[busName] = owner;
        }

        private bool SenderMatches(string busName, string sender)
        {
            if (busName == sender)
                return true;
            string owner;
            lock (owners)
                return owners.TryGetValue(busName, out owner) && owner == sender;
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    Message message = Message.Read(input);
                    switch (message.Type)
                    {
                        case Message.MethodReturn:
                        case Message.Error:
                            PendingCall waiter;
                            lock (pending)
                                if (pending.TryGetValue(message.ReplySerial, out waiter))
                                    pending.Remove(message.ReplySerial);
                            if (waiter != null)
                                waiter.Complete(message);
                            break;
                        case Message.Signal:
                            signalQueue.Add(() => DispatchSignal(message));
                            break;
                        case Message.MethodCall:
                            callQueue.Add(() => DispatchCall(message));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Close(ex);
            }
        }

        private void Close(Exception reason)
        {
            List<PendingCall> waiters;
            lock (pending)
            {
                if (closed)
                    return;
                closeReason = reason;
                closed = true;
                waiters = pending.Values.ToList();
                pending.Clear();
            }
            try
            {
                output.Close();
            }
            catch (Exception)
            {
            }
            var error = new Message { Type = Message.Error, ErrorName = "org.freedesktop.DBus.Error.Disconnected" };
            error.SetBody(new[] { typeof(string) }, new object[] { "D-Bus connection closed: " + reason.Message });
            foreach (PendingCall waiter in waiters)
                waiter.Complete(error);
            lock (iterateGate)
                Monitor.PulseAll(iterateGate);
        }

        private void Drain(BlockingCollection<Action> queue)
        {
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("NDesk.DBus: dispatch failed: " + ex);
                }
                lock (iterateGate)
                {
                    dispatched++;
                    Monitor.PulseAll(iterateGate);
                }
            }
        }

        private void DispatchSignal(Message signal)
        {
            if (signal.Sender == DBusName && signal.Member == "NameOwnerChanged" && signal.Signature == "sss")
            {
                object[] args = signal.ReadArgs(new[] { typeof(string), typeof(string), typeof(string) });
                lock (owners)
                    if (owners.ContainsKey((string)args[0]))
                        owners[(string)args[0]] = (string)args[2];
            }
            SignalListener[] current;
            lock (listeners)
                current = listeners.ToArray();
            foreach (SignalListener listener in current)
                if (listener.Accepts(signal) && SenderMatches(listener.BusName, signal.Sender))
                    listener.Deliver(signal);
        }

        private void DispatchCall(Message call)
        {
            Message reply;
            try
            {
                reply = HandleCall(call);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                var dbusError = ex as DBusException;
                reply = dbusError != null
                    ? Message.ErrorReply(call, dbusError.ErrorName, dbusError.Message)
                    : Message.ErrorReply(call, "org.freedesktop.DBus.Error.Failed", ex.GetType().FullName + ": " + ex.Message);
            }
            if ((call.Flags & Message.NoReplyExpected) == 0)
                Send(reply);
        }

        private Message HandleCall(Message call)
        {
            if (call.Interface == "org.freedesktop.DBus.Peer" && call.Member == "Ping")
                return Message.Reply(call);
            if (call.Interface == "org.freedesktop.DBus.Introspectable" && call.Member == "Introspect")
            {
                Message reply = Message.Reply(call);
                reply.SetBody(new[] { typeof(string) }, new object[] { Introspect(call.Path) });
                return reply;
            }
            ExportedObject target;
            lock (exports)
                exports.TryGetValue(call.Path, out target);
            if (target == null)
                return Message.ErrorReply(call, "org.freedesktop.DBus.Error.UnknownObject", "No object is registered at " + call.Path);
            return target.Handle(call);
        }

        private string Introspect(string path)
        {
            var xml = new StringBuilder("<!DOCTYPE node PUBLIC \"-//freedesktop//DTD D-BUS Object Introspection 1.0//EN\"\n"
                + " \"http://www.freedesktop.org/standards/dbus/1.0/introspect.dtd\">\n<node>\n");
            lock (exports)
            {
                ExportedObject target;
                if (exports.TryGetValue(path, out target))
                    target.Introspect(xml);
                string prefix = path == "/" ? "/" : path + "/";
                foreach (string child in exports.Keys.Where(k => k.StartsWith(prefix)).Select(k => k.Substring(prefix.Length).Split('/')[0]).Distinct())
                    xml.Append("  <node name=\"" + child + "\"/>\n");
            }
            return xml.Append("</node>\n").ToString();
        }

        private static void StartThread(string name, ThreadStart body)
        {
            new Thread(body) { IsBackground = true, Name = name }.Start();
        }

        private sealed class PendingCall
        {
            private Message reply;

            public void Complete(Message message)
            {
                lock (this)
                {
                    reply = message;
                    Monitor.PulseAll(this);
                }
            }

            public Message Wait()
            {
                lock (this)
                {
                    while (reply == null)
                        Monitor.Wait(this);
                    return reply;
                }
            }
        }

        // Transport and authentication (unix:path, unix:abstract, tcp; EXTERNAL, then ANONYMOUS).

        private static Stream Open(string addresses)
        {
            Exception failure = null;
            foreach (string address in addresses.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = address.IndexOf(':');
                if (colon < 0)
                    continue;
                string transport = address.Substring(0, colon);
                var keys = new Dictionary<string, string>();
                foreach (string pair in address.Substring(colon + 1).Split(','))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                        keys[pair.Substring(0, equals)] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
                try
                {
                    Socket socket;
                    string value;
                    if (transport == "unix" && (keys.TryGetValue("path", out value) || keys.TryGetValue("abstract", out value)))
                    {
                        socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                        socket.Connect(new UnixEndPoint(keys.ContainsKey("path") ? value : "\0" + value));
                    }
                    else if (transport == "tcp" && keys.ContainsKey("port"))
                    {
                        string host;
                        socket = new TcpClient(keys.TryGetValue("host", out host) ? host : "localhost", int.Parse(keys["port"])).Client;
                        socket.NoDelay = true;
                    }
                    else
                    {
                        continue;
                    }
                    var stream = new NetworkStream(socket, true);
                    Authenticate(stream);
                    return stream;
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            }
            throw new IOException("Cannot connect to the D-Bus address '" + addresses + "'", failure);
        }

        [DllImport("libc")]
        private static extern uint getuid();

        private static void Authenticate(Stream stream)
        {
            stream.WriteByte(0);
            string reply = null;
            try
            {
                reply = AuthCommand(stream, "AUTH EXTERNAL " + Hex(getuid().ToString()));
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            if (reply == null || !reply.StartsWith("OK "))
                reply = AuthCommand(stream, "AUTH ANONYMOUS " + Hex("NDesk.DBus"));
            if (!reply.StartsWith("OK "))
                throw new IOException("D-Bus authentication failed: " + reply);
            byte[] begin = Encoding.ASCII.GetBytes("BEGIN\r\n");
            stream.Write(begin, 0, begin.Length);
        }

        private static string AuthCommand(Stream stream, string command)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(command + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            var line = new StringBuilder();
            while (!line.ToString().EndsWith("\r\n"))
            {
                int next = stream.ReadByte();
                if (next < 0)
                    throw new EndOfStreamException("D-Bus connection closed during authentication");
                line.Append((char)next);
            }
            return line.ToString().TrimEnd();
        }

        private static string Hex(string text)
        {
            return string.Concat(Encoding.ASCII.GetBytes(text).Select(b => b.ToString("x2")));
        }

        private sealed class UnixEndPoint : EndPoint
        {
            private readonly byte[] path;

            public UnixEndPoint(string path)
            {
                this.path = Encoding.UTF8.GetBytes(path);
            }

            public override AddressFamily AddressFamily
            {
                get { return AddressFamily.Unix; }
            }

            public override SocketAddress Serialize()
            {
                bool isAbstract = path.Length > 0 && path[0] == 0;
                var address = new SocketAddress(AddressFamily.Unix, 2 + path.Length + (isAbstract ? 0 : 1));
                for (int i = 0; i < path.Length; i++)
                    address[2 + i] = path[i];
                return address;
            }

            public override EndPoint Create(SocketAddress address)
            {
                return this;
            }
        }
    }

    /// <summary>The handlers of one proxy event; matches signals by path, member, interface and sender.</summary>
    internal sealed class SignalListener
    {
        public readonly string BusName;
        public readonly string Rule;
        private readonly string path;
        private readonly string member;
        private readonly string[] interfaces;
        private readonly Type[] types;
        private Delegate[] handlers = new Delegate[0];

        public SignalListener(string busName, ObjectPath path, string member, string[] interfaces, Type[] types)
        {
            BusName = busName;
            this.path = path.Value;
            this.member = member;
            this.interfaces = interfaces;
            this.types = types;
            Rule = "type='signal',sender='" + busName + "',path='" + path.Value + "',member='" + member + "'";
        }

        /// <summary>Adds a handler; true when it is the first one.</summary>
        public bool Add(Delegate handler)
        {
            handlers = handlers.Concat(new[] { handler }).ToArray();
            return handlers.Length == 1;
        }

        /// <summary>Removes a handler; true when it was the last one.</summary>
        public bool Remove(Delegate handler)
        {
            int index = Array.IndexOf(handlers, handler);
            if (index < 0)
                return false;
            handlers = handlers.Where((h, i) => i != index).ToArray();
            return handlers.Length == 0;
        }

        public bool Accepts(Message signal)
        {
            return signal.Path == path && signal.Member == member && interfaces.Contains(signal.Interface);
        }

        public void Deliver(Message signal)
        {
            object[] args;
            try
            {
                args = signal.ReadArgs(types);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("NDesk.DBus: signal {0}.{1} dropped: {2}", signal.Interface, member, ex.Message);
                return;
            }
            foreach (Delegate handler in handlers)
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (TargetInvocationException ex)
                {
                    Console.Error.WriteLine("NDesk.DBus: handler of {0}.{1} failed: {2}", signal.Interface, member, ex.InnerException);
                }
            }
        }
    }
}
