/*
 * Reference-type outcome of an operation: an integer code and a description, where code 0 (the
 * NoError instance) means success. IsSuccessful and IsError check only the code, while equality,
 * hashing and the == and != operators compare the code and the description together.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    public class OperationExecutionResult
    {
        /// <summary>
        ///     Не ошибка
        /// </summary>
        public static readonly OperationExecutionResult NoError = new OperationExecutionResult(0, "Ошибок нет");

        public int ResultCode;
        public string ResultDescription;

        /// <summary>
        ///     Constructor exists only to fulfil dbus requirements
        /// </summary>
        [System.Obsolete("Constructor exists only to fulfil dbus requirements")]
        public OperationExecutionResult()
        {
        }

        public OperationExecutionResult(int resultCode, string resultDescription)
        {
            ResultCode = resultCode;
            ResultDescription = resultDescription;
        }

        public bool IsSuccessful()
        {
            // Only the code is compared, so a result made by the parameterless constructor (code
            // 0, null description) counts as successful.
            return NoError.ResultCode == ResultCode;
        }

        public bool IsError()
        {
            return !(NoError.ResultCode == ResultCode);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", ResultCode, ResultDescription);
        }

        #region Equality members

        /// <summary>
        /// Inside this method, other == null goes through the overloaded operator, which falls back
        /// to object.Equals and returns false for a single null.
        /// </summary>
        public bool Equals(OperationExecutionResult other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return other.ResultCode == ResultCode && Equals(other.ResultDescription, ResultDescription);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact-type test, so an instance of a derived class never equals an instance of this
            // class, even when their fields match.
            if (obj.GetType() != typeof(OperationExecutionResult))
                return false;
            return Equals((OperationExecutionResult) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (ResultCode*397) ^ (ResultDescription != null ? ResultDescription.GetHashCode() : 0);
            }
        }

        public static bool operator ==(OperationExecutionResult left, OperationExecutionResult right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is; otherwise it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(OperationExecutionResult left, OperationExecutionResult right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
