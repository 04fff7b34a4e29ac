/*
 * A D-Bus interface attribute whose interface name is built from the given type.
 */
using System;
using NDesk.DBus;

namespace DaltaFen.Foundation.Common.Infrastructure.Dbus
{
    public class DaltaFenInterfaceAttribute : InterfaceAttribute
    {
        public DaltaFenInterfaceAttribute(Type type)
            : base(type.GetDaltaFenInterfaceName())
        {
        }
    }
}
