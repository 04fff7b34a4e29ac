/*
 * Maps an appSettings XML element to a list of add entries, each with key and value attributes, so
 * XmlSerializer can read or write the whole list directly.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
   [XmlRoot(ElementName = "appSettings")]
   public sealed class AppSettings : List<AppSettings.add>
   {
      public AppSettings() {}

      [XmlRoot(ElementName = "add")]
      public sealed class add
      {
         [XmlAttribute("key")]
         public string Key { get; set; }

         [XmlAttribute("value")]
         public string Value { get; set; }

         public add() {}

         /// <summary>
         /// Copies one dictionary pair into an entry, so a dictionary can be turned into this
         /// serializable list.
         /// </summary>
         public add(KeyValuePair<string, string> pair)
         {
            Key = pair.Key;
            Value = pair.Value;
         }
      }
   }
}
