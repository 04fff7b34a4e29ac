/*
 * Adds typed and fallback helpers on top of ISettingsManager. The value helpers parse the string
 * from ValueFor and return the default only when the key is missing, so a present but malformed
 * value throws a parse exception. LoadOrDefault repeats Load's search order (instance, shared,
 * local, config) but returns a default instead of throwing when nothing is found. SharedOrDefault
 * checks only the shared folder.
 */
using System;
using System.Globalization;
using System.Xml;
using DaltaFen.Foundation.Common.Infrastructure.SettingsManagement;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public static class SettingsManagerExtensions
	{
		public static XmlDocument LoadAsXml(this ISettingsManager settingsManager, string fileName)
		{
			return XmlHelper.ToXmlDocument(settingsManager.LoadRawText(fileName));
		}

		public static bool BoolValueFor(this ISettingsManager settingsManager, string keyName, bool defaultValue)
		{
			string value = settingsManager.ValueFor(keyName);

			// Boolean.Parse accepts only true or false, in any letter case.
			return value != null
				? Boolean.Parse(value)
				: defaultValue;
		}

		public static double DoubleValueFor(this ISettingsManager settingsManager, string keyName, double defaultValue)
		{
			// With a dot as the decimal separator, "1.5" parses as 1.5 whatever the machine
			// culture is.
			var numberFormatInfo = new NumberFormatInfo
			                       	{
			                       		NumberGroupSeparator = ".",
			                       		NumberDecimalSeparator = ".",
			                       	};

			string value = settingsManager.ValueFor(keyName);

			return value != null
				? Double.Parse(value, numberFormatInfo)
				: defaultValue;
		}

		public static int IntValueFor(this ISettingsManager settingsManager, string keyName, int defaultValue)
		{
			string value = settingsManager.ValueFor(keyName);

			return value != null
				? Int32.Parse(value)
				: defaultValue;
		}

		public static T LoadOrDefault<T>(this ISettingsManager settingsManager) where T : class, new()
		{
			// A new T is built on every call, even when a stored file is found and the new object
			// is discarded.
			return settingsManager.LoadOrDefault(new T());
		}

		public static T LoadOrNull<T>(this ISettingsManager settingsManager) where T : class
		{
			// The cast selects the overload that takes a T, so when nothing is found the result is
			// null.
			return settingsManager.LoadOrDefault((T) null);
		}

		public static T LoadOrDefault<T>(this ISettingsManager settingsManager, T defaultSettings) where T : class
		{
			if (settingsManager.IsInstanceExists<T>())
			{
				return settingsManager.LoadInstance<T>();
			}

			if (settingsManager.IsSharedExists<T>())
			{
				return settingsManager.LoadShared<T>();
			}

			if (settingsManager.IsLocalExists<T>())
			{
				return settingsManager.LoadLocal<T>();
			}

			if (settingsManager.IsConfigExists<T>())
			{
				return settingsManager.LoadConfig<T>();
			}

			return defaultSettings;
		}

		public static T SharedOrDefault<T>(this ISettingsManager settingsManager) where T : class, new()
		{
			return settingsManager.SharedOrDefault(new T());
		}

		public static T SharedOrDefault<T>(this ISettingsManager settingsManager, T defaultSettings) where T : class
		{
			if (settingsManager.IsSharedExists<T>())
			{
				return settingsManager.LoadShared<T>();
			}

			return defaultSettings;
		}
	}
}
