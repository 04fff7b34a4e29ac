/*
 * Value type pairing an integer error id with a message, where id 0 (the NoError instance) means
 * no error. IsOk and IsError look only at the id, while Equals, GetHashCode and the == and !=
 * operators compare the id and the message together.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    public struct ErrorDescription
    {
        /// <summary>
        ///     Не ошибка
        /// </summary>
        public static readonly ErrorDescription NoError = new ErrorDescription(0, "Ошибок нет");

        /// <summary>
        /// As a struct, default(ErrorDescription) has id 0 and a null message, so IsOk returns true
        /// for it even though it is not equal to NoError.
        /// </summary>
        public int id;
        public string message;

        public ErrorDescription(int id, string message)
        {
            this.id = id;
            this.message = message;
        }

        public bool IsOk()
        {
            return NoError.id == id;
        }

        public bool IsError()
        {
            return !(NoError.id == id);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", id, message);
        }

        #region Equality members

        public bool Equals(ErrorDescription other)
        {
            // The static object.Equals treats two null messages as equal and does not dereference
            // a null.
            return other.id == id && Equals(other.message, message);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != typeof (ErrorDescription))
                return false;
            return Equals((ErrorDescription) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets id*397 wrap on overflow instead of throwing; for example, id 2
                // with a null message hashes to 794.
                return (id*397) ^ (message != null ? message.GetHashCode() : 0);
            }
        }

        public static bool operator ==(ErrorDescription left, ErrorDescription right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ErrorDescription left, ErrorDescription right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
