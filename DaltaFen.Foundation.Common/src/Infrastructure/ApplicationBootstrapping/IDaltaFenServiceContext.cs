/*
 * A read-only view of product and service identity, with separate product-level and service-level
 * paths for settings, logs, resources and data.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
    public interface IDaltaFenServiceContext
    {
        string ProductName { get; }

        string ProductVersion { get; }

        string ProductInstallationPath { get; }

        string ProductSettingsPath { get; }

        string ProductLogsPath { get; }

        string ProductResourcesPath { get; }

        string ProductDataPath { get; }

        /// <summary>
        /// The service members give the same kinds of location as the product members, at the level
        /// of one service.
        /// </summary>
        string ServiceName { get; }

        string ServiceBaseDirectory { get; }

        string ServiceLogsPath { get; }

        string ServiceSettingsPath { get; }
                         
        string ServiceResourcesPath { get; }
                         
        string ServiceDataPath { get; }
    }
}
