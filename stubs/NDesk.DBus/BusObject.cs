// Stand-in for the proxies NDesk.DBus hands out from Connection.GetObject: a type built with
// Reflection.Emit that implements the interface and its base interfaces on top of BusObject.
// Methods are blocking calls under the declaring interface's name, property getters go through
// org.freedesktop.DBus.Properties.Get, and events subscribe to the object's signals. A signal is
// taken under the declaring interface's name or under any other interface name of the proxy's
// hierarchy that declares no event of that name, so inherited events reach a derived proxy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace NDesk.DBus
{
    public class BusObject
    {
        private readonly Connection connection;
        private readonly string busName;
        private readonly ObjectPath path;
        private readonly ProxyMember[] members;
        private readonly SignalListener[] listeners;

        protected internal BusObject(Connection connection, string busName, ObjectPath path, object members)
        {
            this.connection = connection;
            this.busName = busName;
            this.path = path;
            this.members = (ProxyMember[])members ?? new ProxyMember[0];
            listeners = new SignalListener[this.members.Length];
        }

        public override string ToString()
        {
            return busName + " " + path;
        }

        protected object Invoke(int index, object[] args)
        {
            ProxyMember member = members[index];
            switch (member.Kind)
            {
                case ProxyMemberKind.Method:
                    return connection.Call(busName, path, member.Interface, member.Name, member.Types, args, member.ReturnType);
                case ProxyMemberKind.Getter:
                    return connection.GetProperty(busName, path, member.Interface, member.Name, member.ReturnType);
                case ProxyMemberKind.AddHandler:
                    if (args[0] != null)
                        connection.AddHandler(Listener(member), (Delegate)args[0]);
                    return null;
                case ProxyMemberKind.RemoveHandler:
                    if (args[0] != null)
                        connection.RemoveHandler(Listener(member), (Delegate)args[0]);
                    return null;
                default:
                    // Writing a property through the proxy throws NotSupportedException in this
                    // stub, while NDesk.DBus proxies send the new value with
                    // org.freedesktop.DBus.Properties.Set.
                    throw new NotSupportedException("Setting the D-Bus property " + member.Name);
            }
        }

        private SignalListener Listener(ProxyMember member)
        {
            lock (listeners)
                return listeners[member.Event]
                    ?? (listeners[member.Event] = new SignalListener(busName, path, member.Name, member.Interfaces, member.Types));
        }
    }

    internal enum ProxyMemberKind
    {
        Method,
        Getter,
        Setter,
        AddHandler,
        RemoveHandler
    }

    internal sealed class ProxyMember
    {
        public ProxyMemberKind Kind;
        public string Interface;
        public string Name;
        public Type[] Types = Type.EmptyTypes;
        public Type ReturnType = typeof(void);
        public int Event;
        public string[] Interfaces;
    }

    internal static class ProxyBuilder
    {
        private static readonly ModuleBuilder module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("NDesk.DBus.Proxies"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("NDesk.DBus.Proxies");
        private static readonly Dictionary<Type, KeyValuePair<Type, ProxyMember[]>> proxies = new Dictionary<Type, KeyValuePair<Type, ProxyMember[]>>();
        private static readonly MethodInfo invoke = typeof(BusObject).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance);

        public static object Create(Type iface, Connection connection, string busName, ObjectPath path)
        {
            KeyValuePair<Type, ProxyMember[]> proxy;
            lock (proxies)
                if (!proxies.TryGetValue(iface, out proxy))
                    proxies[iface] = proxy = Build(iface);
            return Activator.CreateInstance(proxy.Key, connection, busName, path, proxy.Value);
        }

        private static KeyValuePair<Type, ProxyMember[]> Build(Type iface)
        {
            if (!iface.IsInterface)
                throw new ArgumentException("GetObject needs an interface type, not " + iface);
            TypeBuilder type = module.DefineType("NDesk.DBus.Proxies.Proxy" + proxies.Count + "_" + iface.Name,
                TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Class, typeof(BusObject), new[] { iface });
            Type[] ctorTypes = { typeof(Connection), typeof(string), typeof(ObjectPath), typeof(object) };
            ILGenerator il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, ctorTypes).GetILGenerator();
            for (short i = 0; i <= ctorTypes.Length; i++)
                il.Emit(OpCodes.Ldarg, i);
            il.Emit(OpCodes.Call, typeof(BusObject).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, ctorTypes, null));
            il.Emit(OpCodes.Ret);

            Type[] all = new[] { iface }.Concat(iface.GetInterfaces()).ToArray();
            string[] names = all.Select(i => ExportedObject.InterfaceName(i) ?? i.FullName).ToArray();
            var members = new List<ProxyMember>();
            var publicEvents = new HashSet<string>();
            int events = 0;
            for (int n = 0; n < all.Length; n++)
            {
                foreach (EventInfo e in all[n].GetEvents())
                {
                    bool isPublic = publicEvents.Add(e.Name);
                    string[] accepted = names.Where((name, k) => k == n || all[k].GetEvent(e.Name) == null).ToArray();
                    Type[] types = ExportedObject.ParameterTypes(e.EventHandlerType);
                    var add = new ProxyMember { Kind = ProxyMemberKind.AddHandler, Interface = names[n], Name = e.Name, Types = types, Event = events, Interfaces = accepted };
                    var remove = new ProxyMember { Kind = ProxyMemberKind.RemoveHandler, Interface = names[n], Name = e.Name, Types = types, Event = events++, Interfaces = accepted };
                    MethodBuilder addMethod = Implement(type, e.GetAddMethod(), isPublic, members, add);
                    MethodBuilder removeMethod = Implement(type, e.GetRemoveMethod(), isPublic, members, remove);
                    if (!isPublic)
                        continue;
                    EventBuilder builder = type.DefineEvent(e.Name, EventAttributes.None, e.EventHandlerType);
                    builder.SetAddOnMethod(addMethod);
                    builder.SetRemoveOnMethod(removeMethod);
                }
                foreach (PropertyInfo property in all[n].GetProperties())
                {
                    if (property.GetGetMethod() != null)
                        Implement(type, property.GetGetMethod(), false, members,
                            new ProxyMember { Kind = ProxyMemberKind.Getter, Interface = names[n], Name = property.Name, ReturnType = property.PropertyType });
                    if (property.GetSetMethod() != null)
                        Implement(type, property.GetSetMethod(), false, members,
                            new ProxyMember { Kind = ProxyMemberKind.Setter, Interface = names[n], Name = property.Name });
                }
                foreach (MethodInfo method in all[n].GetMethods().Where(m => !m.IsSpecialName))
                {
                    Implement(type, method, false, members, new ProxyMember
                    {
                        Kind = ProxyMemberKind.Method, Interface = names[n], Name = method.Name,
                        Types = method.GetParameters().Select(p => p.ParameterType).ToArray(), ReturnType = method.ReturnType
                    });
                }
            }
            return new KeyValuePair<Type, ProxyMember[]>(type.CreateType(), members.ToArray());
        }

        /// <summary>Implements the interface method as "return (R)Invoke(index, new object[] { args })".</summary>
        private static MethodBuilder Implement(TypeBuilder type, MethodInfo method, bool isPublic, List<ProxyMember> members, ProxyMember member)
        {
            int index = members.Count;
            members.Add(member);
            Type[] parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();
            MethodAttributes attributes = MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot
                | (isPublic ? MethodAttributes.Public | MethodAttributes.SpecialName : MethodAttributes.Private);
            MethodBuilder builder = type.DefineMethod(isPublic ? method.Name : method.DeclaringType.FullName + "." + method.Name,
                attributes, method.ReturnType, parameters);
            ILGenerator il = builder.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldc_I4, index);
            il.Emit(OpCodes.Ldc_I4, parameters.Length);
            il.Emit(OpCodes.Newarr, typeof(object));
            for (int i = 0; i < parameters.Length; i++)
            {
                il.Emit(OpCodes.Dup);
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldarg, (short)(i + 1));
                if (parameters[i].IsValueType)
                    il.Emit(OpCodes.Box, parameters[i]);
                il.Emit(OpCodes.Stelem_Ref);
            }
            il.Emit(OpCodes.Call, invoke);
            if (method.ReturnType == typeof(void))
                il.Emit(OpCodes.Pop);
            else if (method.ReturnType.IsValueType)
                il.Emit(OpCodes.Unbox_Any, method.ReturnType);
            else
                il.Emit(OpCodes.Castclass, method.ReturnType);
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(builder, method);
            return builder;
        }
    }
}
