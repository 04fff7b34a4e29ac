/*
 * Holds an application's identity: its name, full name, version, base directory and entry point
 * name. These are read either from an assembly or from explicit strings checked for null. ToString
 * returns the full name.
 */
using System;
using System.IO;
using System.Reflection;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class ServiceToken
	{
		public string ApplicationName { get; private set; }
		public string ApplicationFullName { get; private set; }
		public string ApplicationVersion { get; private set; }
		public string ApplicationBaseDirectory { get; private set; }
		public string ApplicationEntryPointName { get; private set; }

		public static ServiceToken ForExecutingAssembly()
		{
			// GetExecutingAssembly here yields the assembly that contains this class, not the
			// caller's.
			return new ServiceToken(Assembly.GetExecutingAssembly());
		}

		public static ServiceToken ForEntryAssembly()
		{
			// GetEntryAssembly can return null, for example under an unmanaged host, and the
			// constructor then throws ArgumentNullException.
			return new ServiceToken(Assembly.GetEntryAssembly());
		}

		public ServiceToken(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			ApplicationName = assembly.GetApplicationName();
			ApplicationFullName = assembly.GetName().ToString();
			ApplicationVersion = assembly.GetVersion().ToString();
			// Path.GetDirectoryName returns null for a root path, and in that case the app domain
			// base directory is used.
			ApplicationBaseDirectory = Path.GetDirectoryName(assembly.Location) ?? AppDomain.CurrentDomain.BaseDirectory;
			ApplicationEntryPointName = assembly.GetName().Name;
		}

		public ServiceToken(string applicationName, string executableFile, string version, string executableLocation)
		{
			if (applicationName == null)
			{
				throw new ArgumentNullException("applicationName");
			}
			if (executableFile == null)
			{
				throw new ArgumentNullException("executableFile");
			}
			if (version == null)
			{
				throw new ArgumentNullException("version");
			}
			if (executableLocation == null)
			{
				throw new ArgumentNullException("executableLocation");
			}

			ApplicationName = applicationName;
			// For example, "svc.exe" and version "1.2" give the full name "svc.exe 1.2".
			ApplicationFullName = String.Format("{0} {1}", executableFile, version);
			ApplicationVersion = version;
			ApplicationBaseDirectory = executableLocation;
			ApplicationEntryPointName = executableFile;
		}

		public override string ToString()
		{
			return ApplicationFullName;
		}
	}
}
