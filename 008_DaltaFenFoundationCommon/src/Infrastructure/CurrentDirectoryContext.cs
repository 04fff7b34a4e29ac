using System;
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class CurrentDirectoryContext: IDisposable
	{
		private readonly string cwd;
		public string CurrentDir { get; private set; }

		public static CurrentDirectoryContext CreateTmp()
		{
			return new CurrentDirectoryContext(FileSystem.CreateTempDirectory());
		}

		public static CurrentDirectoryContext Create(string directory)
		{
			return new CurrentDirectoryContext(directory);
		}

		private CurrentDirectoryContext(string directory)
		{
			CurrentDir = directory;
			cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = CurrentDir;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = cwd;
			Directory.Delete(CurrentDir, true);
		}
	}
}
