/*
 * Fetches typed configuration sections with no name, by section name, or by section name from a
 * given configuration file.
 */
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
    public interface IConfigurationManager
    {
        T FetchConfigurationSection<T>() where T : class;

        T FetchConfigurationSection<T>(string sectionName) where T : class;

        T FetchConfigurationSection<T>(FileInfo configFile, string sectionName) where T : class;
    }
}
