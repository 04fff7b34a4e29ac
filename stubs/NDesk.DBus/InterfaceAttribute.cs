// Stand-in for the NDesk.DBus library (no registry serves it): the members this project calls,
// speaking the D-Bus wire protocol to Debian's dbus-daemon.
using System;

namespace NDesk.DBus
{
    /// <summary>Gives the D-Bus interface name of a .NET interface or class.</summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class InterfaceAttribute : Attribute
    {
        public string Name;

        public InterfaceAttribute(string name)
        {
            Name = name;
        }
    }
}
