/*
 * An extension method that gives any Type the interface name DbusNameBuilder builds for it.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.Dbus
{
    public static class DaltaFenTypeExtension
    {
        public static string GetDaltaFenInterfaceName(this Type type)
        {
            return DbusNameBuilder.GetInterfaceNameFor(type);
        }
    }
}
