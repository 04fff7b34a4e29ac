/*
 * Names a session by a description and a number, with value equality over both fields.
 */
namespace DaltaFen.Foundation.Common
{
    /// <summary>
    /// Identifies a session
    /// </summary>
    public class SessionIdentifier
    {
        /// <summary>
        /// Short description of service and it's instance
        /// </summary>
        public string Description;

        /// <summary>
        /// Individual number for every running instance of service
        /// </summary>
        public int Id;

        public SessionIdentifier()
        {
            // Starts with id 0 and an empty description rather than null.
            Id = 0;
            Description = string.Empty;
        }

        /// <summary>
        /// Constructor for a new SessionIdentifier data 
        /// </summary>
        /// <param name="description">Short description of service</param>
        /// <param name="id">Individual number for every running instance of service</param>
        public SessionIdentifier(string description, int id)
        {
            Id = id;
            Description = description;
        }

        public override bool Equals(object obj)
        {
            SessionIdentifier anotherIdentifier = obj as SessionIdentifier;

            if (anotherIdentifier == null)
                return false;

            // Compares the same key that GetHashCode is built from, so Equals and the hash always
            // agree.
            return string.Format("{0}|{1}", Id, Description) == string.Format("{0}|{1}", anotherIdentifier.Id, anotherIdentifier.Description);
        }

        public override int GetHashCode()
        {
            // A null description formats as empty text, so a null description and an empty one
            // give the same key.
            return string.Format("{0}|{1}", Id, Description).GetHashCode();
        }

        public static bool operator ==(SessionIdentifier operand1, SessionIdentifier operand2)
        {
            // Two nulls are equal, and exactly one null is unequal before Equals is reached.
            if (ReferenceEquals(operand1, operand2))
                return true;
            if (ReferenceEquals(operand1, null) || ReferenceEquals(operand2, null))
                return false;
            return operand1.Equals(operand2);
        }

        public static bool operator !=(SessionIdentifier operand1, SessionIdentifier operand2)
        {
            return !(operand1 == operand2);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", Id, Description);
        }
    }
}
