/*
 * Loads, saves and looks up settings objects serialized as XML, using folders from the service
 * context. Load tries the instance settings folder, then the shared product settings folder, then
 * the service base directory, then a config file section. If none of them exists, it throws
 * SettingsLoadException. The file name defaults to the type name plus .xml. Single key values come
 * from ApplicationSettings.xml in the instance folder, then the base folder, and finally from the
 * config file's appSettings.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DaltaFen.Foundation.Common.Infrastructure.Configuration;
using DaltaFen.Foundation.Common.Infrastructure.SettingsManagement;
using DaltaFen.Foundation.Common.Utils;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class SettingsManager : ISettingsManager
	{
		public static readonly string ApplicationSettingsFile = "ApplicationSettings.xml";

		private readonly IDaltaFenServiceContext serviceContext;
		/// <summary>
		/// Both collaborators are created here and not passed in, so every manager uses the
		/// concrete ConfigurationManager and FileSystem.
		/// </summary>
		private readonly IConfigurationManager configurationManager = new ConfigurationManager();
		private readonly IFileSystem fileSystem = new FileSystem();

		public SettingsManager(IDaltaFenServiceContext serviceContext)
		{
			if (serviceContext == null)
			{
				throw new ArgumentNullException("serviceContext");
			}

			this.serviceContext = serviceContext;
		}

		public T Load<T>() where T : class
		{
			return Load<T>(GetFileName<T>());
		}

		private static string GetFileName<T>()
		{
			// For example, type ServiceSettings maps to ServiceSettings.xml. The namespace is
			// ignored, so types with the same name share one file.
			return typeof(T).Name + ".xml";
		}

		public T Load<T>(string fileName) where T : class
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			// Only existence is checked before choosing a source. A file that exists but fails to
			// parse throws instead of falling through to the next source.
			if (IsInstanceExists<T>(fileName))
			{
				return LoadInstance<T>(fileName);
			}

			if (IsSharedExists<T>(fileName))
			{
				return LoadShared<T>(fileName);
			}

			if (IsLocalExists<T>(fileName))
			{
				return LoadLocal<T>(fileName);
			}

			if (IsConfigExists<T>())
			{
				return LoadConfig<T>();
			}

			throw new SettingsLoadException(String.Format("Не удалось загрузить настройки [{0}], ни локально, ни обще, ни сервиса, ни из конфига", typeof (T).Name));
		}

		public bool IsInstanceExists<T>() where T : class
		{
			return IsInstanceExists<T>(GetFileName<T>());
		}

		public bool IsInstanceExists<T>(string fileName) where T : class
		{
			string file = Path.Combine(serviceContext.ServiceSettingsPath, fileName);
			return fileSystem.Exists(file);
		}

		public T LoadInstance<T>() where T : class
		{
			return LoadInstance<T>(GetFileName<T>());
		}

		public T LoadInstance<T>(string fileName) where T : class
		{
			string settingsFilePath = Path.Combine(serviceContext.ServiceSettingsPath, fileName);

			try
			{
				// Any read or deserialization error is wrapped with the type name and the path,
				// and the original is kept as the inner exception.
				return LoadSettingsFrom<T>(fileSystem, settingsFilePath);
			}
			catch (Exception ex)
			{
				throw new SettingsLoadException(String.Format("Ошибка загрузки настроек [{0}] из файла [{1}]", typeof(T).Name, settingsFilePath), ex);
			}
		}

		public bool IsSharedExists<T>() where T : class
		{
			return IsSharedExists<T>(GetFileName<T>());
		}

		public bool IsSharedExists<T>(string fileName) where T : class
		{
			string file = Path.Combine(serviceContext.ProductSettingsPath, fileName);
			return fileSystem.Exists(file);
		}

		public T LoadShared<T>() where T : class
		{
			return LoadShared<T>(GetFileName<T>());
		}

		public T LoadShared<T>(string fileName) where T : class
		{
			string settingsFilePath = Path.Combine(serviceContext.ProductSettingsPath, fileName);

			try
			{
				return LoadSettingsFrom<T>(fileSystem, settingsFilePath);
			}
			catch (Exception ex)
			{
				throw new SettingsLoadException(String.Format("Ошибка загрузки настроек [{0}] из файла [{1}]", typeof(T).Name, settingsFilePath), ex);
			}
		}

		public bool IsLocalExists<T>() where T : class
		{
			return IsLocalExists<T>(GetFileName<T>());
		}

		public bool IsLocalExists<T>(string fileName) where T : class
		{
			string file = Path.Combine(serviceContext.ServiceBaseDirectory, fileName);
			return fileSystem.Exists(file);
		}

		public T LoadLocal<T>() where T : class
		{
			return LoadLocal<T>(GetFileName<T>());
		}

		public T LoadLocal<T>(string fileName) where T : class
		{
			string settingsFilePath = Path.Combine(serviceContext.ServiceBaseDirectory, fileName);

			try
			{
				return LoadSettingsFrom<T>(fileSystem, settingsFilePath);
			}
			catch (Exception ex)
			{
				throw new SettingsLoadException(String.Format("Ошибка загрузки настроек [{0}] из файла [{1}]", typeof(T).Name, settingsFilePath), ex);
			}
		}

		public bool IsConfigExists<T>() where T : class
		{
			try
			{
				// Fetching the section is the only test for it, so the section is fully loaded
				// here and then thrown away.
				configurationManager.FetchConfigurationSection<T>();
				return true;
			}
			catch (CustomConfigurationException)
			{
				// The section is there but fails to load: LoadConfig reports the cause.
				return true;
			}
			catch (Exception)
			{
				// Every other exception type counts as no section, which lets Load throw its
				// combined not-found error.
				return false;
			}
		}

		public T LoadConfig<T>() where T : class
		{
			try
			{
				return configurationManager.FetchConfigurationSection<T>();
			}
			catch (CustomConfigurationNotFoundException)
			{
				// A missing section gives a SettingsLoadException with no inner exception, while
				// other failures keep their cause as the inner exception.
				throw new SettingsLoadException(String.Format("Не удалось загрузить настройки [{0}] из конфига", typeof(T).Name));
			}
			catch (Exception e)
			{
				throw new SettingsLoadException(String.Format("Ошибка загрузки настроек [{0}] конфигурационного файла приложения", typeof(T).Name), e);
			}
		}

		/// <summary>
		/// Unlike Load, this skips the shared folder and the config file. It returns the first file
		/// found in the instance folder or the base directory, and throws, naming both paths, if
		/// neither exists.
		/// </summary>
		public string LoadRawText(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			string instanceFile = Path.Combine(serviceContext.ServiceSettingsPath, fileName);
			string localFileName = Path.Combine(serviceContext.ServiceBaseDirectory, fileName);

			string result;
			if (fileSystem.Exists(instanceFile))
			{
				try
				{
					result = fileSystem.ReadAllText(instanceFile);
				}
				catch (Exception e)
				{
					throw new SettingsLoadException("Ошибка загрузки файла [" + instanceFile + "]", e);
				}
			}
			else if (fileSystem.Exists(localFileName))
			{
				try
				{
					result = fileSystem.ReadAllText(localFileName);
				}
				catch (Exception e)
				{
					throw new SettingsLoadException("Ошибка загрузки файла [" + localFileName + "]", e);
				}
			}
			else
			{
				throw new SettingsLoadException("Настройки не найдены. Пути поиска:{0}{1}{0}{2}".F(Environment.NewLine, instanceFile, localFileName));
			}

			return result;
		}

		private T LoadSettingsFrom<T>(IFileSystem fs, string filePath)
		{
			// The whole file is read into text first, then deserialized from that text.
			string xml = fs.ReadAllText(filePath);
			return XmlSerializationHelper.XmlDeserialize<T>(xml);
		}

		public void Save<T>(T settings)
		{
			// Save writes to the instance folder, the first place Load looks, so a saved object
			// wins over shared and local copies on the next load.
			SaveInstance(settings);
		}

		public void SaveShared<T>(T settings)
		{
			XmlDocument xmlDocument = XmlHelper.ToXmlDocument(XmlSerializationHelper.XmlSerialize(settings));

			// The folder is created before the write so the target directory exists. Saves always
			// use the type-name file, never a custom name passed to Load<T>(fileName).
			fileSystem.CreateDirectory(serviceContext.ProductSettingsPath);
			string targetPath = Path.Combine(serviceContext.ProductSettingsPath, GetFileName<T>());
			fileSystem.WriteXml(targetPath, xmlDocument);
		}

		public void SaveInstance<T>(T settings)
		{
			XmlDocument xmlDocument = XmlHelper.ToXmlDocument(XmlSerializationHelper.XmlSerialize(settings));

			fileSystem.CreateDirectory(serviceContext.ServiceSettingsPath);
			string targetPath = Path.Combine(serviceContext.ServiceSettingsPath, GetFileName<T>());
			fileSystem.WriteXml(targetPath, xmlDocument);
		}

		public void SaveLocal<T>(T settings)
		{
			XmlDocument xmlDocument = XmlHelper.ToXmlDocument(XmlSerializationHelper.XmlSerialize(settings));

			fileSystem.CreateDirectory(serviceContext.ServiceBaseDirectory);
			string targetPath = Path.Combine(serviceContext.ServiceBaseDirectory, GetFileName<T>());
			fileSystem.WriteXml(targetPath, xmlDocument);
		}

		public string ValueFor(string keyName)
		{
			if (keyName == null)
			{
				throw new ArgumentNullException("keyName");
			}

			string instanceSettingsFile = Path.Combine(serviceContext.ServiceSettingsPath, ApplicationSettingsFile);
			string localSettingsFile = Path.Combine(serviceContext.ServiceBaseDirectory, ApplicationSettingsFile);

			// The chain stops at the first source that has the key. For example, if only the
			// base-directory file has the key, its value is returned and the config file is never
			// read.
			return ValueFor(keyName, instanceSettingsFile)
				?? ValueFor(keyName, localSettingsFile)
				?? System.Configuration.ConfigurationManager.AppSettings[keyName];
		}

		private string ValueFor(string keyName, string filePath)
		{
			// A missing file returns null, so the caller moves on to the next source.
			if (fileSystem.Exists(filePath))
			{
				// The file is read and deserialized again on every call, with no caching.
				string xml = fileSystem.ReadAllText(filePath);

				// SingleOrDefault throws if the same key appears twice in one file.
				AppSettings.add appSettings = XmlSerializationHelper.XmlDeserialize<AppSettings>(xml).SingleOrDefault(x => x.Key == keyName);
				if (appSettings != null)
				{
					return appSettings.Value;
				}
			}

			return null;
		}
	}
}
