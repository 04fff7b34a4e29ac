/*
 * Switches the process-wide current directory while the context is alive and restores the previous
 * directory on Dispose. The temporary variant works in a fresh directory under the system temp
 * path and deletes it recursively when disposed. Because Environment.CurrentDirectory is shared by
 * the whole process, other threads see the change too.
 */
using System;
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class CurrentDirectoryContext: IDisposable
	{
		private readonly string cwd;
		private readonly bool isTemporary;
		public string CurrentDir { get; private set; }

		public static CurrentDirectoryContext CreateTmp()
		{
			return new CurrentDirectoryContext(FileSystem.CreateTempDirectory(), true);
		}

		public static CurrentDirectoryContext Create(string directory)
		{
			return new CurrentDirectoryContext(directory, false);
		}

		private CurrentDirectoryContext(string directory, bool isTemporary)
		{
			CurrentDir = directory;
			this.isTemporary = isTemporary;
			cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = CurrentDir;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = cwd;
			if (isTemporary)
				Directory.Delete(CurrentDir, true);
		}
	}
}
