/*
 * Reads a named section from an application configuration file and deserializes its raw XML into T
 * through ConfigSectionHandler. The public overloads open either the running executable's
 * configuration or a given file, and then call the private overload. That overload checks that the
 * file exists, finds the section, and wraps any deserialization failure with the section's name.
 * The framework class is written with its full name because this namespace declares its own
 * ConfigurationManager.
 */
using System;
using System.IO;
using System.Configuration;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
	/// <summary>
	/// Класс-помощник для получения секции 'section' из конфигурационного файла приложения.
	/// </summary>
	public class ConfigurationFetcher
	{
		/// <overloads>
		/// Cтатический метод для получения 'section' в формате object из конфигурационного файла приложения.
		/// <ul>
		///	<li>Если имя секции конфигурационного файла не указано, то попытка получения происходит по имени .NET-класса 'T'.</li>
		///	</ul>
		/// </overloads>
		/// <exception cref="CustomConfigurationNotFoundException">Секции не найдена или является пустой.</exception>
		/// <remarks>'section' - имя секции в конфигурационном файле приложения.</remarks>
		/// <example>
		/// Пример использования данного класса для чтения секции конфигурации с именем '<configSections>' конфигурационного XML файла приложения:
		/// <code>
		/// <configSections>
		///		<section name="section" type="System.Configuration.DictionarySectionHandler" />
		///	</configSections>
		/// </code>
		/// конфигурационного файла приложения:
		/// <code>
		/// Dictionary<string, string> values = ConfigurationFetcher.FetchConfigurationSection<Dictionary<string, string>>();
		/// </code>
		/// </example>
		public static T FetchConfigurationSection<T>() where T : class
		{
			// The section name is the short class name without a namespace. For example, T =
			// Dictionary<string,string> looks for a section named "Dictionary`2".
			return FetchConfigurationSection<T>(System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), typeof(T).Name);
		}

		/// <summary>
		/// Cтатический метод для получения 'section' в формате object из конфигурационного файла приложения.
		/// </summary>
		/// <param name="sectionName">Имя секции конфигурационного файла приложения.</param>
		/// <exception cref="CustomConfigurationNotFoundException">Секции не найдена или является пустой.</exception>
		/// <remarks>'section' - имя секции в конфигурационном файле приложения.</remarks>
		/// <example>
		/// Пример использования данного класса для чтения секции конфигурации с именем 'section'
		/// <code>
		/// [Serializable]
		/// public class SectionHandler
		/// {
		///    public List<LogEventRetranslatorElement> Elements
		///    {
		///        get { return GetElements(); }
		///    }
		/// }
		/// 
		/// [Serializable]
		/// public class LogEventRetranslatorElement 
		/// {
		///   public string Name { get; set; }
		///   public LogEventRetranslatorParameters Parameters { get; set; }
		///   public string Status { get; set; }	
		/// }
		/// </code>
		/// конфигурационного файла приложения:
		/// <code>
		///  ConfigurationFetcher.FetchConfigurationSection<SectionHandler>("section");
		/// </code>
		/// </example>
		public static T FetchConfigurationSection<T>(string sectionName) where T : class
		{
			// The section is read from the configuration file of the running executable, not from
			// a file the caller chooses.
			return FetchConfigurationSection<T>(System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), sectionName);
		}

		/// <summary>
		/// Cтатический метод для получения 'section' в формате object из конфигурационного файла 'configFile'.
		/// </summary>
		/// <param name="configFile">Конфигурационный файл для парсинга.</param>
		/// <param name="sectionName">Имя секции конфигурационного файла приложения.</param>
		/// <exception cref="ConfigurationErrorsException">Конфигурационного файла не существует.</exception>
		/// <exception cref="CustomConfigurationNotFoundException">Секции не найдена или является пустой.</exception>
		/// <remarks>'section' - имя секции конфигурационного файла 'configFile'.</remarks>
		/// <example>
		/// Пример использования данного класса для чтения секции конфигурации с именем 'section'
		/// <code>
		/// [Serializable]
		/// public class SectionHandler
		/// {
		///    public List<Alert> Alerts
		///    {
		///        get { return GetAlerts(); }
		///    }
		/// }
		/// 
		/// [Serializable]
		/// public class Alert 
		/// {
		///   public string Name { get; set; }
		///   public string Active { get; set; }
		/// }
		/// </code>
		/// конфигурационного файла приложения:
		/// <code>
		/// <pre>
		/// ConfigurationFetcher.FetchConfigurationSection<SectionHandler>(new FileInfo("HardwareAgent.exe.config"), "section");
		/// </pre>
		/// </code>
		/// </example>
		public static T FetchConfigurationSection<T>(FileInfo configFile, string sectionName) where T : class
		{
			// The path is made absolute from the FileInfo and mapped as an executable's
			// configuration file. A file that is not there is reported by the HasFile check below.
			var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile.FullName };
			return FetchConfigurationSection<T>(System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None), sectionName);
		}

		private static T FetchConfigurationSection<T>(System.Configuration.Configuration configuration, string sectionName) where T : class
		{
			// This is checked first, so a missing file is reported as a
			// ConfigurationErrorsException naming the path, rather than as a missing section.
			if (!configuration.HasFile)
			{
                throw new ConfigurationErrorsException("Configuration file not found: " + configuration.FilePath);
			}

            // GetSection returns null when the section name is not declared in the configuration.
            var section = configuration.GetSection(sectionName);
			if (section == null)
			{
				throw new CustomConfigurationNotFoundException(sectionName);
			}
			try
			{
				// The section's XML text is deserialized with ConfigSectionHandler.ReadFrom,
				// rather than used as the section object the configuration system built. Mono's
				// GetRawXml gives null for a section read from the file, so the element is then
				// taken from the file itself.
				string xml = section.SectionInformation.GetRawXml() ?? ReadSectionXml(configuration.FilePath, sectionName);
				return ConfigSectionHandler<T>.ReadFrom(xml);
			}
			catch(Exception ex)
			{
				// Every failure during deserialization becomes a CustomConfigurationException. It
				// keeps the original exception as the inner one and states the section's name.
				throw new CustomConfigurationException(ex, sectionName);
			}
		}

		internal static string ReadSectionXml(string filePath, string sectionName)
		{
			var document = new System.Xml.XmlDocument();
			document.Load(filePath);
			return document.SelectSingleNode("/configuration/" + sectionName).OuterXml;
		}
	}
}
