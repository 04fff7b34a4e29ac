/*
 * Names a running service instance by a description and a number, with value equality over both
 * fields.
 */
namespace DaltaFen.Foundation.Common
{
    /// <summary>
    /// A short introduction for service and it's instance
    /// </summary>
    public class ServiceIdentifier
    {
        /// <summary>
        /// Short description of service and it's instance
        /// </summary>
        public string Description;
        /// <summary>
        /// Individual number for every running instance of service
        /// </summary>
        public int Id;

        /// <summary>
        /// Starts with id 0 and an empty description rather than null.
        /// </summary>
        public ServiceIdentifier()
        {
            Id = 0;
            Description = string.Empty;
        }

        /// <summary>
        /// Constructor for a new ServiceIdentifier data 
        /// </summary>
        /// <param name="description">Short description of service</param>
        /// <param name="id">Individual number for every running instance of service</param>
        public ServiceIdentifier(string description, int id)
        {
            Id = id;
            Description = description;
        }

        public override bool Equals(object obj)
        {
            ServiceIdentifier anotherIdentifier = obj as ServiceIdentifier;

            if (anotherIdentifier == null) 
                return false;
         
            // Compares the same Id and Description texts that GetHashCode is built from, so Equals
            // and the hash always agree.
            return string.Format("{0}|{1}", Id, Description) == string.Format("{0}|{1}", anotherIdentifier.Id, anotherIdentifier.Description);
        }

        public override int GetHashCode()
        {
            // A null description formats as empty text, so a null description and an empty one
            // give the same string and therefore compare equal.
            return string.Format("{0}|{1}", this.Id, this.Description).GetHashCode();
        }

        public static bool operator ==(ServiceIdentifier operand1, ServiceIdentifier operand2)
        {
            // The reference check comes first, so two nulls are equal; if exactly one side is null
            // the result is false before Equals is ever called.
            if (ReferenceEquals(operand1, operand2))
                return true;
            if (ReferenceEquals(operand1, null) || ReferenceEquals(operand2, null))
                return false;
            return operand1.Equals(operand2);
        }

        public static bool operator !=(ServiceIdentifier operand1, ServiceIdentifier operand2)
        {
            return !(operand1 == operand2);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", this.Id, this.Description);
        }
    } 
}
