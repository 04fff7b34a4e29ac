/*
 * Wraps file and directory work behind an interface. It covers text, byte and stream access with
 * optional encoding, XML load and save, listing, copying, moving and deleting, assembly loading,
 * temporary directories and path helpers.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DaltaFen.Foundation.Common.Infrastructure
{
    public interface IFileSystem
    {
        string ReadAllText(string filePath);

        string ReadAllText(string filePath, Encoding encoding);

        void WriteAllText(string fileName, string text);

        void WriteAllText(string fileName, string text, Encoding encoding);

        byte[] ReadAllBytes(string filePath);

        void WriteAllBytes(string filePath, byte[] data);

        /// <summary>
        /// The readers and writers returned here are owned by the caller, who must dispose them.
        /// </summary>
        StreamReader OpenRead(string fileName);

        StreamReader OpenRead(string fileName, Encoding encoding);

        /// <summary>
        /// append selects whether writes extend the existing file or replace its content.
        /// </summary>
        StreamWriter OpenWrite(string fileName, bool append);

        StreamWriter OpenWrite(string fileName, bool append, Encoding encoding);

        bool Exists(string fileName);

        bool DirectoryExists(string path);

        /// <summary>
        /// Получение консистентного AbsolutePath
        /// </summary>
        string GetFullPath(string relPath);

        /// <summary>
        /// Joins at least two path parts, taking any further parts from args.
        /// </summary>
        string PathCombine(string path1, string path2, params string[] args);
        
        XmlDocument OpenXml(string fileName);
        
        void WriteXml(string fileName, XmlDocument doc);
        
        string[] GetFiles(string directory);
        /// <summary>
        /// The overloads narrow the listing by a search pattern and, in the three-argument form, by
        /// whether subdirectories are searched.
        /// </summary>
        string[] GetFiles(string directory, string pattern);
        
        string[] GetFiles(string directory, string pattern, bool recursive);
        
        string[] GetDirectories(string path);
        
        void CreateDirectory(string path);
        
        Assembly LoadAssembly(string filePath);

        /// <summary>
        /// overwrite decides whether an existing destination file is replaced; MoveFile takes no
        /// such flag.
        /// </summary>
        void CopyFile(string sourceFile, string destFile, bool overwrite);

        void MoveFile(string sourceFile, string destFile);

        void CopyDirectory(string sourcePath, string destPath);

        void MoveDirectory(string sourcePath, string destPath);

        void DeleteFile(string filePath);

        void DeleteDirectory(string path);

        /// <summary>
        /// Создает пустую временную директорию в текущей папке
        /// </summary>
        /// <returns>Путь к созданной директории</returns>
        string CreateTempDir();

        /// <summary>
        /// Преобразует абсолютный путь файла в относительный путь в пределах главной директории
        /// </summary>
        /// <param name="mainDirPath">Главная директория</param>
        /// <param name="absoluteFilePath">Абсолютный путь файла</param>
        /// <returns>Относительный путь файла в пределах главной директории</returns>
        string EvalRelativePath(string mainDirPath, string absoluteFilePath);
    }
}
