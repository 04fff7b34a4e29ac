/*
 * Loads and saves typed settings objects and raw text across shared, instance, local and config
 * scopes. Each scope has existence checks and loads, either by default or by an explicit file
 * name.
 */
using System.Security.AccessControl;
using System.Xml.XPath;

namespace DaltaFen.Foundation.Common.Infrastructure.SettingsManagement
{
    public interface ISettingsManager
    {
        T Load<T>() where T : class;

        T Load<T>(string fileName) where T : class;

        string LoadRawText(string fileName);

        void Save<T>(T settings);

        /// <summary>
        /// Returns a single value looked up by key name rather than a whole settings object.
        /// </summary>
        string ValueFor(string keyName);

        void SaveShared<T>(T settings);

        void SaveInstance<T>(T settings);

        void SaveLocal<T>(T settings);

        /// <summary>
        /// Each scope pairs an existence check with a loader, so callers can test for a file before
        /// loading it.
        /// </summary>
        bool IsInstanceExists<T>() where T : class;

        bool IsInstanceExists<T>(string fileName) where T : class;

        T LoadInstance<T>() where T : class;

        T LoadInstance<T>(string fileName) where T : class;

        bool IsSharedExists<T>() where T : class;

        bool IsSharedExists<T>(string fileName) where T : class;

        T LoadShared<T>() where T : class;

        T LoadShared<T>(string fileName) where T : class;

        bool IsLocalExists<T>() where T : class;

        bool IsLocalExists<T>(string fileName) where T : class;

        T LoadLocal<T>() where T : class;

        T LoadLocal<T>(string fileName) where T : class;

        /// <summary>
        /// The config scope offers only the default-name check and load, with no file-name
        /// overloads.
        /// </summary>
        bool IsConfigExists<T>() where T : class;

        T LoadConfig<T>() where T : class;
    }
}
