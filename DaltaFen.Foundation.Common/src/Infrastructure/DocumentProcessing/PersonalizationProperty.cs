/*
 * Immutable token, value and description triple with value equality over all three fields.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public class PersonalizationProperty
    {
      public string Token { get; private set; }
      public string Value { get; private set; }
      public string Description { get; private set; }

      public PersonalizationProperty(string token, string value, string description)
      {
         Token = token;
         Value = value;
         Description = description;
      }

      protected bool Equals(PersonalizationProperty other)
      {
         return string.Equals(Token, other.Token)
            && string.Equals(Value, other.Value)
            && string.Equals(Description, other.Description);
      }

      public override bool Equals(object obj)
      {
         if (ReferenceEquals(null, obj))
         {
            return false;
         }
         if (ReferenceEquals(this, obj))
         {
            return true;
         }
         // The exact type check means a subclass instance never equals a base instance, even with
         // identical fields.
         return obj.GetType() == GetType()
             && Equals((PersonalizationProperty)obj);
      }

      public override int GetHashCode()
      {
         int hashCode = Token != null ? Token.GetHashCode() : 0;
         // Fields are folded in with the multiplier 397 and XOR, and a null field contributes 0.
         // For example, all three null gives 0.
         hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
         hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
         return hashCode;
      }

      public override string ToString()
      {
         // Token is labelled "Name" in this text.
         return string.Format("Name = [{0}]; Value = [{1}]; Description = [{2}]", Token, Value, Description);
      }
   }
}
