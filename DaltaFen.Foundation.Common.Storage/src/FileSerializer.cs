/*
 * Saves and loads a T through caller-supplied callbacks around a sibling .tmp file. Both public
 * calls take the same per-instance lock, so within one instance a load cannot run while a save is
 * mid-swap, and each rewraps any failure as an ApplicationException.
 */
using System;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Foundation.Common.Storage
{
    public class FileSerializer<T> where T : new()
    {
        private readonly string fileName;
        private readonly string tmpFile;
        private readonly Action<IFileSystem, string, T> serialize;
        private readonly Func<IFileSystem, string, T> deserialize;
        private readonly IFileSystem fs = new FileSystem();
        private readonly object syncObj = new object();

        public FileSerializer(string fileName, Action<IFileSystem, string, T> serialize, Func<IFileSystem, string, T> deserialize)
        {
            this.serialize = serialize;
            this.deserialize = deserialize;
            this.fileName = fileName;
            // For example, data.bin gets data.bin.tmp beside it.
            tmpFile = this.fileName + ".tmp";
        }

        public void Serialize(T storageData)
        {
            lock (syncObj)
            {
                try
                {
                    serialize(fs, tmpFile, storageData);
                    CopyTmpFile();
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Storage saving error [" + fs.GetFullPath(fileName) + "]", e);
                }
            }
        }

        public T Deserialize()
        {
            lock (syncObj)
            {
                try
                {
                    // A leftover temporary file is promoted before reading, so a save that stopped
                    // after writing it is not lost; one that does not read back whole is dropped.
                    if (fs.Exists(tmpFile))
                    {
                        try
                        {
                            deserialize(fs, tmpFile);
                        }
                        catch (Exception)
                        {
                            fs.DeleteFile(tmpFile);
                        }
                    }
                    if (fs.Exists(tmpFile))
                    {
                        CopyTmpFile();
                    }
                    if (!fs.Exists(fileName))
                    {
                        return new T();
                    }
                    return deserialize(fs, fileName);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Storage [" + fs.GetFullPath(fileName) + "] loading error", e);
                }
            }
        }

        private void CopyTmpFile()
        {
            // Copying before deleting keeps the temporary file until the main file has been
            // replaced, so a stop between the two steps is redone on the next load.
            fs.CopyFile(tmpFile, fileName, true);
            fs.DeleteFile(tmpFile);
        }
    }
}
