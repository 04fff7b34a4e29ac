/*
 * Identifies one operation by pairing the owning ServiceIdentifier with a fresh GUID string. The
 * parameterless constructor leaves both fields null so that D-Bus can fill them in. Equality, the
 * == and != operators and the hash all use the same two fields, Id and ServiceId.
 */
using System;

namespace DaltaFen.Foundation.Common
{
    /// <summary>
    /// Uniquely determines an operation in a service
    /// </summary>
    public class OperationIdentifier
    {
        /// <summary>
        /// Service identifier
        /// </summary>
        public ServiceIdentifier ServiceId;
        /// <summary>
        /// Identifier of the operation
        /// </summary>
        public string Id;

        /// <summary>
        /// Used for deserialization when recieving data through D-Bus
        /// </summary>
        [Obsolete("Constructor exists only to fulfil dbus requirements", false)]
        public OperationIdentifier()
        {
            
        }

        /// <summary>
        /// Creates a new operation identifier for the given service
        /// </summary>
        /// <param name="serviceId">Identifier of the service that owns the operation</param>
        public OperationIdentifier(ServiceIdentifier serviceId)
        {
            ServiceId = serviceId;
            // Each instance gets a new GUID, so two identifiers created for the same service are
            // never equal unless their fields are copied over.
            Id = Guid.NewGuid().ToString();
        }

		public static bool operator ==(OperationIdentifier left, OperationIdentifier right)
		{
			// Object.Equals handles nulls: two nulls are equal, one null is unequal, and otherwise
			// the overridden Equals decides.
			return Object.Equals(left, right);
		}

		public static bool operator !=(OperationIdentifier left, OperationIdentifier right)
		{
			return !Object.Equals(left, right);
		}

        /// <summary>
        /// Checks two objects of type OperationIdentifier for equality
        /// </summary>
        /// <param name="other"> Another object</param>
        /// <returns>True if objects are equal</returns>
        public bool Equals(OperationIdentifier other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static Equals lets a null Id or a null ServiceId compare without throwing;
            // ServiceId is then compared with its own Equals.
            return Equals(other.Id, Id) && Equals(other.ServiceId, ServiceId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type must match exactly, so an instance of a subclass never equals a base
            // instance.
            if (obj.GetType() != typeof (OperationIdentifier)) return false;
            return Equals((OperationIdentifier) obj);
        }

        public override int GetHashCode()
        {
            // Id's hash is multiplied by 397 before the XOR, and a null field contributes zero.
            return ((Id != null ? Id.GetHashCode() : 0)*397) ^ (ServiceId != null ? ServiceId.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return string.Format("ServiceId: {0}, Id: {1}", ServiceId, Id);
        }
    }
}
