/*
 * Builds D-Bus interface names, bus names and object paths from a type or a plain name, all under
 * the fixed Prefix. Interface and bus names are joined with dots, and paths with slashes. For a
 * Type, an interface whose name starts with "I" loses that first letter before joining. A string
 * argument is appended as it is.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.Dbus
{
    public class DbusNameBuilder
    {
        public static readonly string Prefix = "DaltaFen";

        public static string GetInterfaceNameFor<T>()
        {
            return GetInterfaceNameFor(typeof(T));
        }

        public static string GetInterfaceNameFor(Type type)
        {
            // Only interfaces lose the leading letter. Interface IFoo gives "DaltaFen.Foo", while
            // a class named IFoo keeps its full name and gives "DaltaFen.IFoo".
            if (type.IsInterface && type.Name.StartsWith("I"))
            {
                return Prefix + "." + type.Name.Substring(1);
            }
            return Prefix + "." + type.Name;
        }

        public static string GetInterfaceNameFor(string name)
        {
            return Prefix + "." + name;
        }

        public static string GetBusNameFor<T>()
        {
            return GetBusNameFor(typeof(T));
        }

        /// <summary>
        /// This uses the same rule as GetInterfaceNameFor(Type), so a type's bus name equals its
        /// interface name.
        /// </summary>
        public static string GetBusNameFor(Type type)
        {
            if (type.IsInterface && type.Name.StartsWith("I"))
            {
                return Prefix + "." + type.Name.Substring(1);
            }
            return Prefix + "." + type.Name;
        }

        public static string GetBusNameFor(string name)
        {
            return Prefix + "." + name;
        }

        public static string GetPathFor<T>()
        {
            return GetPathFor(typeof(T));
        }

        public static string GetPathFor(Type type)
        {
            // With the same rule, interface IFoo gives the path "/DaltaFen/Foo".
            if (type.IsInterface && type.Name.StartsWith("I"))
            {
                return "/" + Prefix + "/" + type.Name.Substring(1);
            }
            return "/" + Prefix + "/" + type.Name;
        }

        public static string GetPathFor(string name)
        {
            return "/" + Prefix + "/" + name;
        }
    }
}
