// Stand-in for NDesk.DBus.ObjectPath: a D-Bus object path (wire type 'o').
using System;

namespace NDesk.DBus
{
    public struct ObjectPath : IEquatable<ObjectPath>
    {
        public readonly string Value;

        public ObjectPath(string value)
        {
            Value = value;
        }

        public bool Equals(ObjectPath other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectPath && Equals((ObjectPath)obj);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public static bool operator ==(ObjectPath left, ObjectPath right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ObjectPath left, ObjectPath right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
