/*
 * XML form of personalization properties. The list serializes as a PersonalizationProperties
 * element whose Property children carry Token, Value and Description as attributes.
 * PersonalizationProperty has no parameterless constructor, which XmlSerializer requires, so this
 * mirror type carries the data and converts in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
   [XmlRoot(ElementName = "PersonalizationProperties")]
   public sealed class SerializablePersonalizationProperties : List<SerializablePersonalizationProperties.Property>
   {
      /// <summary>
      /// Parameterless constructor required by XmlSerializer.
      /// </summary>
      public SerializablePersonalizationProperties() {}

      public SerializablePersonalizationProperties(PersonalizationProperty[] properties)
      {
         // Select throws ArgumentNullException when properties is null.
         AddRange(properties.Select(x => new Property(x)));
      }

      public PersonalizationProperty[] ToPropertiesArray()
      {
         return this.Select(x => x.ToProperty()).ToArray();
      }

      public string SerializeToString()
      {
         return XmlSerializationHelper
            .XmlSerialize(this);
      }

      [XmlRoot(ElementName = ("Property"))]
      public sealed class Property
      {
         [XmlAttribute]
         public string Token { get; set; }

         [XmlAttribute]
         public string Value { get; set; }

         [XmlAttribute]
         public string Description { get; set; }

         /// <summary>
         /// Parameterless constructor required by XmlSerializer.
         /// </summary>
         public Property() {}

         public Property(PersonalizationProperty property)
         {
            Token = property.Token;
            Value = property.Value;
            Description = property.Description;
         }

         public PersonalizationProperty ToProperty()
         {
            return new PersonalizationProperty(Token, Value, Description);
         }
      }
   }
}
