using System;
using System.IO;
using System.Text;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;

namespace DaltaFen.Tests.Foundation
{
    /// <summary>
    /// A fresh product tree per test: the Product.* variables point into it, as a caller sets them,
    /// and the service "Svc" runs from Root/bin. Classes using it share the "Foundation" collection,
    /// so they never run side by side (the variables, SystemTime and LogManager are process-wide).
    /// </summary>
    public abstract class TempRoot : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "dfen-" + Guid.NewGuid().ToString("N"));
        protected readonly DaltaFenServiceContext Context;

        protected TempRoot()
        {
            Directory.CreateDirectory(In("bin"));
            ApplicationEnvironment.ProductInstallationPath = Root;
            ApplicationEnvironment.ProductConfigsPath = In("config");
            ApplicationEnvironment.ProductLogsPath = In("logs");
            ApplicationEnvironment.ProductDataPath = In("data");
            ApplicationEnvironment.ProductResourcesPath = In("resources");
            Context = new DaltaFenServiceContext(new ServiceToken("Svc", "Svc.exe", "1.0", In("bin")));
        }

        protected string In(string relative)
        {
            return Path.Combine(Root, relative);
        }

        protected string Write(string relative, string text)
        {
            string path = In(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, Encoding.Unicode);
            return path;
        }

        public void Dispose()
        {
            foreach (var name in new[] { "InstallationPath", "ConfigsPath", "LogsPath", "DataPath", "ResourcesPath" })
            {
                Environment.SetEnvironmentVariable("Product." + name, null);
            }
            Directory.Delete(Root, true);
        }
    }
}
