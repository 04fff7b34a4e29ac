/*
 * Narrows a list of plugin file paths to the names listed in AllowedPlugins.txt in the application
 * base directory. That file is read once, in the constructor, through IFileSystem. If the file is
 * missing or empty, Filter returns a copy of the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class PluginFilter
	{
		public static readonly string FilterFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllowedPlugins.txt");

		private readonly List<string> allowedFiles = new List<string>();

		public PluginFilter(IFileSystem fileSystem)
		{
			if (fileSystem.Exists(FilterFileName))
			{
				LoadAllowedPluginList(fileSystem);
			}
		}

		private void LoadAllowedPluginList(IFileSystem fs)
		{
			using (var reader = fs.OpenRead(FilterFileName))
			{
				string line = null;
				// Each line is kept exactly as read, without trimming.
				while ((line = reader.ReadLine()).IsNotNull())
				{
					allowedFiles.Add(line);
				}
			}
		}

		public string[] Filter(string[] files)
		{
			if (allowedFiles.IsEmpty())
				return files.ToArray();
			// Matches on the file name without its extension, case-sensitively. With "Foo"
			// allowed, "C:\p\Foo.dll" is kept and "C:\p\Bar.dll" is dropped.
			return files.Where(x => allowedFiles.Contains(Path.GetFileNameWithoutExtension(x))).ToArray();
		}
	}
}
