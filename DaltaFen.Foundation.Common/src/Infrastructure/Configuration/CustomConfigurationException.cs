/*
 * Configuration error that states which section failed to read. Its messages are built from fixed
 * Russian templates that contain the section name. Because it derives from
 * ConfigurationErrorsException, code that catches configuration errors also catches it.
 */
using System;
using System.Configuration;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
	/// <summary>
	/// Класс-исключение для обработки исключительных ситуаций, связанных с обработкой секций конфигурационного файла приложения в классе ConfigurationFetcher.
	/// </summary>
	[Serializable]
	public class CustomConfigurationException : ConfigurationErrorsException
	{
		private const string ERROR_MESSAGE_FORMAT = "Ошибка при чтении секции с именем '{0}' конфигурационного файла приложения";
		private const string EXTENDED_ERROR_MESSAGE_FORMAT = "Ошибка при чтении секции с именем '{0}' конфигурационного файла приложения: {1}";

		protected CustomConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public CustomConfigurationException(string errorMessage) : base(errorMessage)
		{
		}

		public CustomConfigurationException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
		{
		}

		/// <summary>
		/// The message is the standard text for the section, followed by ": " and the given detail.
		/// </summary>
		public CustomConfigurationException(string configurationSectionName, string errorMessage) : base(GetErrorMessage(configurationSectionName) + ": " + errorMessage)
		{
		}

		/// <summary>
		/// The order of the arguments picks the meaning. With the exception first, the string is a
		/// section name and the message is built from the template. The constructor taking (string,
		/// Exception) uses the string as the whole message.
		/// </summary>
		public CustomConfigurationException(Exception innerException, string configurationSectionName) : base(GetErrorMessage(configurationSectionName), innerException)
		{
		}

		/// <summary>
		/// Here the extended template puts the section name and the extra information into one
		/// message, and keeps the inner exception.
		/// </summary>
		public CustomConfigurationException(string configurationSectionName, string additionalInfo, Exception innerException) : base(GetDetailedMessage(configurationSectionName, additionalInfo), innerException)
		{
		}

		private static string GetDetailedMessage(string configurationSectionName, string additionalInfo)
		{
			return string.Format(CustomConfigurationException.EXTENDED_ERROR_MESSAGE_FORMAT, configurationSectionName, additionalInfo);
		}

		private static string GetErrorMessage(string configurationSectionName)
		{
			return string.Format(CustomConfigurationException.ERROR_MESSAGE_FORMAT, configurationSectionName);
		}
	}
}
