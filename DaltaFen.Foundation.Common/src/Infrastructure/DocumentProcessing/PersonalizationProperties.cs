/*
 * Wraps an array of personalization properties and converts it to and from XML through
 * SerializablePersonalizationProperties.
 */
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public class PersonalizationProperties
    {
      private readonly PersonalizationProperty[] properties;
      /// <summary>
      /// The array is stored as passed, without a copy.
      /// </summary>
      public PersonalizationProperties(PersonalizationProperty[] properties)
      {
         this.properties = properties;
      }

      public PersonalizationProperties(string xml)
      {
         var deserialized = XmlSerializationHelper.XmlDeserialize<SerializablePersonalizationProperties>(xml);
         properties = deserialized.ToPropertiesArray();
      }

      public string Serialize()
      {
         return new SerializablePersonalizationProperties(properties).SerializeToString();
      }

      /// <summary>
      /// Returns the held array itself, so changes made to it through the result are seen by this
      /// instance.
      /// </summary>
      public PersonalizationProperty[] ToArray()
      {
         return properties;
      }
   }
}
