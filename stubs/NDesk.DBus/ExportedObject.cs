// Stand-in for the export side of NDesk.DBus (Connection.Register): an object's [Interface]
// interfaces answer method calls and org.freedesktop.DBus.Properties.Get/GetAll, and their events
// go out as signals, each under the name of the interface that declares it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace NDesk.DBus
{
    internal sealed class ExportedObject
    {
        private const string PropertiesInterface = "org.freedesktop.DBus.Properties";
        private readonly object target;
        private readonly List<KeyValuePair<string, Type>> interfaces;

        public ExportedObject(Connection connection, ObjectPath path, object target)
        {
            this.target = target;
            interfaces = target.GetType().GetInterfaces()
                .Select(i => new KeyValuePair<string, Type>(InterfaceName(i), i))
                .Where(p => p.Key != null)
                .ToList();
            foreach (KeyValuePair<string, Type> exported in interfaces)
            {
                foreach (EventInfo e in exported.Value.GetEvents())
                {
                    string iface = exported.Key, member = e.Name;
                    Type[] types = ParameterTypes(e.EventHandlerType);
                    e.AddEventHandler(target, MakeHandler(e.EventHandlerType, args => connection.EmitSignal(path, iface, member, types, args)));
                }
            }
        }

        /// <summary>The D-Bus name given by the type's InterfaceAttribute (or a subclass of it), or null.</summary>
        internal static string InterfaceName(Type type)
        {
            var attribute = (InterfaceAttribute)Attribute.GetCustomAttribute(type, typeof(InterfaceAttribute), true);
            return attribute == null ? null : attribute.Name;
        }

        internal static Type[] ParameterTypes(Type delegateType)
        {
            return delegateType.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
        }

        private static Delegate MakeHandler(Type delegateType, Action<object[]> sink)
        {
            ParameterExpression[] parameters = ParameterTypes(delegateType).Select(t => Expression.Parameter(t)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            return Expression.Lambda(delegateType, Expression.Invoke(Expression.Constant(sink), args), parameters).Compile();
        }

        /// <summary>Answers a call; a member is found under any exported interface name, the named one first.</summary>
        public Message Handle(Message call)
        {
            if (call.Interface == PropertiesInterface)
                return HandleProperties(call);
            var candidates = interfaces
                .SelectMany(p => p.Value.GetMethods().Where(m => !m.IsSpecialName && m.Name == call.Member)
                    .Select(m => new KeyValuePair<string, MethodInfo>(p.Key, m)))
                .ToList();
            var matching = candidates
                .Where(c => DBusSignature.Of(c.Value.GetParameters().Select(p => p.ParameterType)) == call.Signature)
                .OrderBy(c => c.Key == call.Interface ? 0 : 1)
                .ToList();
            if (matching.Count == 0)
                return Message.ErrorReply(call,
                    candidates.Count > 0 ? "org.freedesktop.DBus.Error.InvalidArgs" : "org.freedesktop.DBus.Error.UnknownMethod",
                    "No method " + call.Member + "(" + call.Signature + ") at " + call.Path);
            MethodInfo method = matching[0].Value;
            object[] args = call.ReadArgs(method.GetParameters().Select(p => p.ParameterType).ToArray());
            object result = method.Invoke(target, args);
            Message reply = Message.Reply(call);
            if (method.ReturnType != typeof(void))
                reply.SetBody(new[] { method.ReturnType }, new[] { result });
            return reply;
        }

        private Message HandleProperties(Message call)
        {
            Message reply = Message.Reply(call);
            var writer = new MessageWriter();
            if (call.Member == "Get" && call.Signature == "ss")
            {
                object[] args = call.ReadArgs(new[] { typeof(string), typeof(string) });
                PropertyInfo property = Properties((string)args[0]).FirstOrDefault(p => p.Name == (string)args[1]);
                if (property == null)
                    return Message.ErrorReply(call, "org.freedesktop.DBus.Error.UnknownProperty", "No property " + args[0] + "." + args[1]);
                writer.WriteVariant(property.PropertyType, property.GetValue(target, null));
                reply.Signature = "v";
            }
            else if (call.Member == "GetAll" && call.Signature == "s")
            {
                int start;
                int lengthAt = writer.BeginArray(8, out start);
                foreach (PropertyInfo property in Properties((string)call.ReadArgs(new[] { typeof(string) })[0]))
                {
                    writer.Align(8);
                    writer.WriteString(property.Name);
                    writer.WriteVariant(property.PropertyType, property.GetValue(target, null));
                }
                writer.EndArray(lengthAt, start);
                reply.Signature = "a{sv}";
            }
            else
            {
                return Message.ErrorReply(call, "org.freedesktop.DBus.Error.UnknownMethod", "Properties." + call.Member + " is not supported");
            }
            reply.Body = writer.ToArray();
            return reply;
        }

        private IEnumerable<PropertyInfo> Properties(string iface)
        {
            return interfaces
                .Where(p => iface == "" || p.Key == iface)
                .SelectMany(p => p.Value.GetProperties())
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        public void Introspect(StringBuilder xml)
        {
            foreach (KeyValuePair<string, Type> exported in interfaces)
            {
                xml.Append("  <interface name=\"" + exported.Key + "\">\n");
                foreach (MethodInfo method in exported.Value.GetMethods().Where(m => !m.IsSpecialName))
                {
                    xml.Append("    <method name=\"" + method.Name + "\">\n");
                    foreach (ParameterInfo parameter in method.GetParameters())
                        xml.Append("      <arg name=\"" + parameter.Name + "\" type=\"" + DBusSignature.Of(parameter.ParameterType) + "\" direction=\"in\"/>\n");
                    if (method.ReturnType != typeof(void))
                        xml.Append("      <arg type=\"" + DBusSignature.Of(method.ReturnType) + "\" direction=\"out\"/>\n");
                    xml.Append("    </method>\n");
                }
                foreach (EventInfo e in exported.Value.GetEvents())
                {
                    xml.Append("    <signal name=\"" + e.Name + "\">\n");
                    foreach (Type type in ParameterTypes(e.EventHandlerType))
                        xml.Append("      <arg type=\"" + DBusSignature.Of(type) + "\"/>\n");
                    xml.Append("    </signal>\n");
                }
                foreach (PropertyInfo property in exported.Value.GetProperties().Where(p => p.CanRead))
                    xml.Append("    <property name=\"" + property.Name + "\" type=\"" + DBusSignature.Of(property.PropertyType) + "\" access=\"read\"/>\n");
                xml.Append("  </interface>\n");
            }
        }
    }
}
