/*
 * Extension helpers that read an assembly's version and turn its simple name into a short
 * application name.
 */
using System;
using System.Reflection;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class AssemblyExtensions
	{
		public static Version GetVersion(this Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			return assembly.GetName().Version;
		}

		public static string GetApplicationName(this Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			return GetApplicationName(assembly.GetName().Name);
		}

		/// <summary>
		/// For names starting with "DaltaFen", returns the second dot-separated segment, so
		/// "DaltaFen.Foundation.Common" gives "Foundation". Other names, and a prefixed name with
		/// no dot, come back unchanged.
		/// </summary>
		public static string GetApplicationName(this string assemblyName)
		{
			if (!assemblyName.StartsWith("DaltaFen"))
			{
				return assemblyName;
			}
			var splitName = assemblyName.Split('.');
			if (splitName.Length > 1)
			{
				return splitName[1];
			}
			return assemblyName;
		}
	}
}
