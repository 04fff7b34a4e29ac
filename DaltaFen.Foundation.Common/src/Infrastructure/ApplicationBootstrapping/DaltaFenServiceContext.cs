/*
 * Builds a per-service view of the product's directories. Product-level paths are copied from
 * ApplicationEnvironment at construction. The service settings, resources and data paths are
 * derived on each read by appending ServiceName to the matching product path and resolving the
 * result to an absolute path. Logs stay at product level. The two constructors differ only in
 * where ServiceName and ServiceBaseDirectory come from: a ServiceToken, or a bare name placed
 * under the installation path through For.
 */
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
   public class DaltaFenServiceContext : IDaltaFenServiceContext
   {
      public static DaltaFenServiceContext For(string serviceName)
      {
         return new DaltaFenServiceContext(serviceName);
      }

      public string ProductName { get; private set; }
      public string ProductVersion { get; private set; }
      public string ProductInstallationPath { get; private set; }
      public string ProductLogsPath { get; private set; }
      public string ProductSettingsPath { get; private set; }
      public string ProductResourcesPath { get; private set; }
      public string ProductDataPath { get; private set; }

      public string ServiceName { get; private set; }
      public string ServiceBaseDirectory { get; private set; }

      /// <summary>
      /// Logs are not split per service; this is the product logs folder itself.
      /// </summary>
      public string ServiceLogsPath
      {
         get { return ProductLogsPath; }
      }
      public string ServiceSettingsPath
      {
         // For example, a settings path "Configs" and service "Svc" combine to "Configs\Svc",
         // which GetFullPath then makes absolute.
         get { return CombineToFullPath(ProductSettingsPath, ServiceName); }
      }
      public string ServiceResourcesPath
      {
         get { return CombineToFullPath(ProductResourcesPath, ServiceName); }
      }
      public string ServiceDataPath
      {
         get { return CombineToFullPath(ProductDataPath, ServiceName); }
      }

      /// <summary>
      /// Path.Combine returns part2 unchanged when it is rooted. GetFullPath resolves a relative
      /// result against the process's current directory, so relative product paths depend on where
      /// the process runs.
      /// </summary>
      private string CombineToFullPath(string part1, string part2)
      {
         return Path.GetFullPath(Path.Combine(part1, part2));
      }

      public DaltaFenServiceContext(ServiceToken appToken)
      {
         // Product paths are read once here; the Service*Path getters build on these copies, not
         // on ApplicationEnvironment.
         ProductName = ApplicationEnvironment.ProductName;
         ProductVersion = ApplicationEnvironment.ProductVersion;
         ProductInstallationPath = ApplicationEnvironment.ProductInstallationPath;
         ProductLogsPath = ApplicationEnvironment.ProductLogsPath;
         ProductSettingsPath = ApplicationEnvironment.ProductConfigsPath;
         ProductResourcesPath = ApplicationEnvironment.ProductResourcesPath;
         ProductDataPath = ApplicationEnvironment.ProductDataPath;

         ServiceName = appToken.ApplicationName;
         ServiceBaseDirectory = appToken.ApplicationBaseDirectory;
      }

      private DaltaFenServiceContext(string serviceName)
      {
         ProductName = ApplicationEnvironment.ProductName;
         ProductVersion = ApplicationEnvironment.ProductVersion;
         ProductInstallationPath = ApplicationEnvironment.ProductInstallationPath;
         ProductLogsPath = ApplicationEnvironment.ProductLogsPath;
         ProductSettingsPath = ApplicationEnvironment.ProductConfigsPath;
         ProductResourcesPath = ApplicationEnvironment.ProductResourcesPath;
         ProductDataPath = ApplicationEnvironment.ProductDataPath;

         ServiceName = serviceName;
         // Unlike the derived service paths, this is combined but not passed through GetFullPath.
         ServiceBaseDirectory = Path.Combine(ApplicationEnvironment.ProductInstallationPath, serviceName);
      }
   }
}
