/*
 * Ensures the native SQLite library sits in the application base directory before any connection
 * opens. An existing file is left in place.
 */
using System;
using System.IO;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.Storage.SQL
{
    public static class SQLiteBootstrapper
    {
        public static readonly string SqliteDllName = "sqlite3.dll";

        public static void Bootstrap()
        {
            string dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SqliteDllName);

            // The DLL is extracted from this assembly's embedded resources only when it is absent.
            if (!File.Exists(dllPath))
            {
                ResourceHelper.WriteResourceTo(typeof(SQLiteBootstrapper), SqliteDllName, dllPath);
            }
        }
    }
}
