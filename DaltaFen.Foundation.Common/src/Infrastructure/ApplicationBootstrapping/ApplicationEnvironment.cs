/*
 * Exposes the product name, version and folder paths as process environment variables. Each getter
 * reads its variable and returns a fallback when the variable is unset. Each setter writes the
 * variable for the current process, so later reads in the same process see the new value. The
 * folder fallbacks sit under the application base directory, except the installation path, which
 * is the base directory itself.
 */
using System;
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class ApplicationEnvironment
	{
		public static string ProductName
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductName, "DaltaFen");
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductName, value);
			}
		}

		public static string ProductVersion
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductVersion, "0.0.0.0");
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductVersion, value);
			}
		}

		public static string ProductInstallationPath
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductInstallationPath, AppDomain.CurrentDomain.BaseDirectory);
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductInstallationPath, value);
			}
		}

		public static string ProductConfigsPath
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductConfigsPath, DirAtBasePath("config"));
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductConfigsPath, value);
			}
		}

		public static string ProductResourcesPath
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductResourcesPath, DirAtBasePath("resources"));
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductResourcesPath, value);
			}
		}

		public static string ProductDataPath
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductDataPath, DirAtBasePath("data"));
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductDataPath, value);
			}
		}

		public static string ProductLogsPath
		{
			get
			{
				return GetEnvironmentVariable(WellKnownEnvironmentVariables.ProductLogsPath, DirAtBasePath("logs"));
			}
			set
			{
				SetEnvironmentVariable(WellKnownEnvironmentVariables.ProductLogsPath, value);
			}
		}

		/// <summary>
		/// For example, a base directory of C:\app\ and the name "logs" give C:\app\logs.
		/// </summary>
		private static string DirAtBasePath(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
		}

		/// <summary>
		/// Only a variable that returns null falls back to the default. Any value that comes back,
		/// even an odd one, is returned as is.
		/// </summary>
		private static string GetEnvironmentVariable(string name, string defaultValue)
		{
			return Environment.GetEnvironmentVariable(name) ?? defaultValue;
		}

		/// <summary>
		/// Without a target argument this changes only the current process environment. A null
		/// value removes the variable, after which the matching getter returns its default again.
		/// </summary>
		private static void SetEnvironmentVariable(string name, string value)
		{
			Environment.SetEnvironmentVariable(name, value);
		}
	}
}
