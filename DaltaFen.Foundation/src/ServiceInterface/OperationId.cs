/*
 * Operation identifier wrapping a string. The parameterless constructor assigns a new GUID string,
 * and the other constructor accepts any string, including null. Equality and hashing depend only
 * on that string, which is compared ordinally, and ToString returns it.
 */
using System;

namespace DaltaFen.Foundation.ServiceInterface
{
    public class OperationId
    {
        public string Id;

        public OperationId()
        {
            Id = Guid.NewGuid().ToString();
        }

        public OperationId(string id)
        {
            Id = id;
        }

        #region Equality members

        public static bool operator ==(OperationId left, OperationId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OperationId left, OperationId right)
        {
            return !Equals(left, right);
        }

        public bool Equals(OperationId other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // object.Equals on two strings compares their contents ordinally, and two null Ids are
            // equal.
            return Equals(other.Id, Id);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != typeof(OperationId))
                return false;
            return Equals((OperationId) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0; otherwise the hash is the string's hash times 397, which
                // wraps on overflow.
                return ((Id != null ? Id.GetHashCode() : 0)*397);
            }
        }

        #endregion

        public override string ToString()
        {
            // string.Format writes a null Id as an empty string.
            return string.Format("{0}", Id);
        }
    }
}
