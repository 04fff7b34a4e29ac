/*
 * Key for Publisher's proxy cache. Two addresses are equal when type, bus and path all match, and
 * GetHashCode agrees with that so dictionary lookups work.
 */
using System;

namespace DaltaFen.ServiceBroker
{
    public class ServiceAddress
    {
        public readonly Type Type;
        public readonly string Bus;
        public readonly string Path;

        public ServiceAddress(string bus, string path, Type type)
        {
            Type = type;
            Bus = bus;
            Path = path;
        }

        protected bool Equals(ServiceAddress other)
        {
            return object.Equals(Type, other.Type) && string.Equals(Bus, other.Bus) 
                   && string.Equals(Path, other.Path);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a subclass never equals a
            // base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ServiceAddress) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the fields with multiplier 397 and XOR, with a null field contributing
                // 0. unchecked lets overflow wrap instead of throwing.
                int hashCode = (Type != null ? Type.GetHashCode() : 0);

                hashCode = (hashCode*397) ^ (Bus != null ? Bus.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Path != null ? Path.GetHashCode() : 0);

                return hashCode;
            }
        }

        public static bool operator ==(ServiceAddress left, ServiceAddress right)
        {
            // Two nulls are equal and a single null is unequal. Otherwise value equality decides.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(ServiceAddress left, ServiceAddress right)
        {
            return !(left == right);
        }
    }
}
