/*
 * Saves and loads personalization properties as an XML file through IFileSystem. Saving writes to
 * the settings folder and creates that folder when it is absent. Loading prefers the
 * settings-folder copy, falls back to the copy in the installation folder, and returns an empty
 * array when neither exists. LoadProperties turns that result into a token-to-value dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
   public class PersonalizationPropertiesManager
   {
      public static readonly string PersonalizationPropertiesFileName = "PersonalizationProperties.xml";
      private readonly IFileSystem fileSystem;
      private readonly string productSettingsPath;
      private readonly string productInstallationPath;

      public PersonalizationPropertiesManager(IFileSystem fileSystem,
         string productSettingsPath,
         string productInstallationPath)
      {
         this.fileSystem = fileSystem;
         this.productSettingsPath = productSettingsPath;
         this.productInstallationPath = productInstallationPath;
      }

      public void Save(PersonalizationProperty[] properties)
      {
         var instanceFilePath = GetInstanceFilePath();
         // The installation-folder file is never written, so after the first save Load always
         // reads the settings-folder copy.
         if (!fileSystem.DirectoryExists(productSettingsPath))
         {
            fileSystem.CreateDirectory(productSettingsPath);
         }

         fileSystem.WriteAllText(instanceFilePath,
            new PersonalizationProperties(properties).Serialize());
      }

      public PersonalizationProperty[] Load()
      {
         var instanceFilePath = GetInstanceFilePath();
         if (fileSystem.Exists(instanceFilePath))
         {
            return new PersonalizationProperties(fileSystem.ReadAllText(instanceFilePath))
               .ToArray();
         }

         var productFilePath = GetProductFilePath();
         if (fileSystem.Exists(productFilePath))
         {
            return new PersonalizationProperties(fileSystem.ReadAllText(productFilePath))
               .ToArray();
         }

         // An empty array rather than null, so callers can enumerate without a check.
         return new PersonalizationProperty[0];
      }

      public IDictionary<string, string> LoadProperties()
      {
         // Descriptions are dropped. ToDictionary throws on a duplicate token or a null token.
         return Load()
            .ToDictionary(x => x.Token, x => x.Value);
      }

      private string GetInstanceFilePath()
      {
         return Path.Combine(productSettingsPath, PersonalizationPropertiesFileName);
      }

      private string GetProductFilePath()
      {
         return Path.Combine(productInstallationPath, PersonalizationPropertiesFileName);
      }
   }
}
