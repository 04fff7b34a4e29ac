/*
 * Instance wrapper over System.IO file, directory, XML and assembly-loading calls. UTF-16
 * (Encoding.Unicode) is the default encoding for text reads and writes and for saved XML
 * declarations. Most members forward straight to File, Directory or Path. CopyDirectory, WriteXml
 * and EvaluateRelativePath carry their own logic. The static CreateTempDirectory and
 * EvaluateRelativePath can be used without an instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class FileSystem : IFileSystem
	{
		public static readonly Encoding DefaultEncoding = Encoding.Unicode;
		public static readonly string DefaultXmlEncoding = Encoding.Unicode.WebName;

		public string ReadAllText(string filePath)
		{
			return ReadAllText(filePath, DefaultEncoding);
		}

		public string ReadAllText(string filePath, Encoding encoding)
		{
			return File.ReadAllText(filePath, encoding);
		}

		public void WriteAllText(string fileName, string text)
		{
			WriteAllText(fileName, text, DefaultEncoding);
		}

		public void WriteAllText(string fileName, string text, Encoding encoding)
		{
			File.WriteAllText(fileName, text, encoding);
		}

		public StreamReader OpenRead(string fileName)
		{
			return OpenRead(fileName, DefaultEncoding);
		}

		public StreamReader OpenRead(string fileName, Encoding encoding)
		{
			return new StreamReader(fileName, encoding);
		}

		public StreamWriter OpenWrite(string fileName, bool append)
		{
			return OpenWrite(fileName, append, DefaultEncoding);
		}

		public StreamWriter OpenWrite(string fileName, bool append, Encoding encoding)
		{
			// A null encoding falls back to UTF-16 here.
			return new StreamWriter(fileName, append, encoding ?? DefaultEncoding);
		}

		public bool Exists(string fileName)
		{
			return File.Exists(fileName);
		}

		public bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public string GetFullPath(string relPath)
		{
			return Path.GetFullPath(relPath);
		}

		/// <summary>
		/// Folds any extra segments in from left to right, so ("a", "b", "c", "d") gives a\b\c\d on
		/// Windows.
		/// </summary>
		public string PathCombine(string path1, string path2, params string[] args)
		{
			return args.Aggregate(Path.Combine(path1, path2), Path.Combine);
		}

		public byte[] ReadAllBytes(string filePath)
		{
			return File.ReadAllBytes(filePath);
		}

		public void WriteAllBytes(string filePath, byte[] data)
		{
			File.WriteAllBytes(filePath, data);
		}

		public void CopyFile(string sourceFile, string destFile, bool overwrite)
		{
			File.Copy(sourceFile, destFile, overwrite);
		}

		public void MoveFile(string sourceFile, string destFile)
		{
			File.Move(sourceFile, destFile);
		}

		/// <summary>
		/// Copies files first, then recurses into subdirectories, creating destPath when missing
		/// and overwriting files that already exist there. Destination files that have no
		/// counterpart in the source are left in place.
		/// </summary>
		public void CopyDirectory(string sourcePath, string destPath)
		{
			if (!DirectoryExists(destPath))
			{
				CreateDirectory(destPath);
			}

			var files = GetFiles(sourcePath);
			foreach (var file in files)
			{
				string name = Path.GetFileName(file);
				string dest = PathCombine(destPath, name);
				CopyFile(file, dest, true);
			}

			var dirs = GetDirectories(sourcePath);
			foreach (var dir in dirs)
			{
				string name = Path.GetFileName(dir);
				string dest = PathCombine(destPath, name);
				CopyDirectory(dir, dest);
			}
		}

		public void MoveDirectory(string sourcePath, string destPath)
		{
			Directory.Move(sourcePath, destPath);
		}

		public void DeleteFile(string filePath)
		{
			File.Delete(filePath);
		}

		public void DeleteDirectory(string path)
		{
			Directory.Delete(path, true);
		}

		public XmlDocument OpenXml(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched
			// while loading.
			doc.XmlResolver = null;
			doc.Load(fileName);

			return doc;
		}

		/// <summary>
		/// Makes sure the document has an XML declaration and forces its encoding to UTF-16 before
		/// saving. Saving to a file uses the declaration's encoding, so the file is written as
		/// UTF-16 whatever the document declared before.
		/// </summary>
		public void WriteXml(string fileName, XmlDocument doc)
		{
			var xmlDeclaration = doc.ChildNodes.OfType<XmlDeclaration>().SingleOrDefault();
			if (xmlDeclaration == null)
			{
				xmlDeclaration = doc.CreateXmlDeclaration("1.0", DefaultXmlEncoding, string.Empty);
				// The declaration is inserted before the first child because it must be the
				// document's first node.
				doc.InsertBefore(xmlDeclaration, doc.FirstChild);
			}
			xmlDeclaration.Encoding = DefaultXmlEncoding;
			doc.Save(fileName);
		}

		public string[] GetFiles(string directory)
		{
			return Directory.GetFiles(directory);
		}

		/// <summary>
		/// This overload also searches subdirectories. The three-argument overload lets the caller
		/// choose a top-level-only search.
		/// </summary>
		public string[] GetFiles(string directory, string pattern)
		{
			return Directory.GetFiles(directory, pattern, SearchOption.AllDirectories);
		}

		public string[] GetFiles(string directory, string pattern, bool recursive)
		{
			return Directory.GetFiles(directory, pattern, (recursive) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}

		public string[] GetDirectories(string path)
		{
			return Directory.GetDirectories(path);
		}

		public void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		public Assembly LoadAssembly(string filePath)
		{
			return Assembly.LoadFrom(filePath);
		}

		public string CreateTempDir()
		{
			return CreateTempDirectory();
		}

		public static string CreateTempDirectory()
		{
			// Each call yields a new random directory name under the temp path. Nothing here
			// deletes the directory; CurrentDirectoryContext.CreateTmp removes it on Dispose.
			var dirName = Path.GetRandomFileName();
			var tmpDir = Path.Combine(Path.GetTempPath(), dirName);
			Directory.CreateDirectory(tmpDir);
			return tmpDir;
		}

		public string EvalRelativePath(string mainDirPath, string absoluteFilePath)
		{
			return EvaluateRelativePath(mainDirPath, absoluteFilePath);
		}

		/// <summary>
		/// Builds a path from mainDirPath to absoluteFilePath by comparing segments
		/// case-insensitively and always joining parts with "/". Example with '\' separators:
		/// "C:\a\b" and "C:\a\c\d.txt" share two segments, so one ".." is emitted for "b", then "c"
		/// and "d.txt" are appended, giving "../c/d.txt". Paths with no common first segment are
		/// returned unchanged, and identical paths give ".".
		/// </summary>
		public static string EvaluateRelativePath(string mainDirPath, string absoluteFilePath)
		{
			string[] firstPathParts = mainDirPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
			string[] secondPathParts = absoluteFilePath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

			int sameCounter = 0;
			for (int i = 0; i < Math.Min(firstPathParts.Length, secondPathParts.Length); i++)
			{
				if (!firstPathParts[i].ToLower().Equals(secondPathParts[i].ToLower()))
				{
					break;
				}
				sameCounter++;
			}
			if (sameCounter == 0)
			{
				return absoluteFilePath;
			}

			string separator = "/";
			string finalPath = String.Empty;
			// Emits one ".." for each remaining segment of mainDirPath.
			for (int i = sameCounter; i < firstPathParts.Length; i++)
			{
				if (i > sameCounter)
				{
					finalPath += separator;
				}
				finalPath += "..";
			}
			// Appends the unmatched tail of absoluteFilePath, using a separator whenever something
			// already precedes it.
			for (int i = sameCounter; i < secondPathParts.Length; i++)
			{
				if (!String.IsNullOrEmpty(finalPath))
				{
					finalPath += separator;
				}
				finalPath += secondPathParts[i];
			}
			return finalPath == String.Empty ? "." : finalPath;
		}
	}
}
