/*
 * Instance form of the static ConfigurationFetcher. It lets callers that depend on
 * IConfigurationManager read configuration sections. Each method passes its arguments straight
 * through unchanged.
 */
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
    public class ConfigurationManager : IConfigurationManager
    {
        public T FetchConfigurationSection<T>() where T : class
        {
            return ConfigurationFetcher.FetchConfigurationSection<T>();
        }

        public T FetchConfigurationSection<T>(string sectionName) where T : class
        {
            return ConfigurationFetcher.FetchConfigurationSection<T>(sectionName);
        }

        public T FetchConfigurationSection<T>(FileInfo configFile, string sectionName) where T : class
        {
            return ConfigurationFetcher.FetchConfigurationSection<T>(configFile, sectionName);
        }
    }
}
