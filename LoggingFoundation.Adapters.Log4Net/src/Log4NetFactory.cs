/*
 * Locates the log4net assembly at run time and drives it only through reflection, so no log4net
 * type is named at compile time. Each public entry point calls LoadAssembly first. The two
 * Configure methods run log4net's XmlConfigurator before BuildFactory, so log4net is configured
 * before any logger is requested. BuildFactory resolves GetLogger(string) and the ILog type, and
 * returns a factory that wraps each named log4net logger in a Log4NetLogger.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LoggingFoundation.Loggers;

namespace LoggingFoundation.Adapters.Log4Net
{
    public static class Log4NetFactory
    {
        /// <summary>
        /// These names are looked up by reflection in the loaded assembly.
        /// GlobalContextPropertiesMethodName names a static property, not a method, and
        /// Log4NetDllName is both the file name in the base directory and the embedded resource
        /// name.
        /// </summary>
        public static readonly string Log4NetDllName = "log4net.dll";
        public static readonly string ConfiguratorTypeFullName = "log4net.Config.XmlConfigurator";
        public static readonly string ConfigureMethodName = "Configure";
        public static readonly string GlobalContextTypeFullName = "log4net.GlobalContext";
        public static readonly string GlobalContextPropertiesMethodName = "Properties";
        public static readonly string LogManagerTypeFullName = "log4net.LogManager";
        public static readonly string GetLoggerMethodName = "GetLogger";
        public static readonly string ILogTypeName = "log4net.ILog";

        public static ILogFactory ConfigureFromConfig()
        {
            var assembly = LoadAssembly();
            ConfigureLog4NetFromConfig(assembly);
            return BuildFactory(assembly);
        }

        public static ILogFactory ConfigureFromFile(string filePath)
        {
            var assembly = LoadAssembly();
            var fileInfo = new FileInfo(filePath);
            var type = GetType(assembly, ConfiguratorTypeFullName);
            // The Type array selects the Configure overload taking exactly one FileInfo; if there
            // is none, GetMehod throws a configuration exception before anything is invoked.
            var method = GetMehod(type, ConfigureMethodName, new [] { typeof(FileInfo) });
            method.Invoke(null, new object[]{fileInfo});
            return BuildFactory(assembly);
        }

        /// <summary>
        /// Sets a named value in log4net's global context by reflection. For example,
        /// SetProperty("env", "test") performs GlobalContext.Properties["env"] = "test". It loads
        /// the assembly itself, so it does not depend on either Configure method having run.
        /// </summary>
        public static void SetProperty(string name, string value)
        {
            var assembly = LoadAssembly();
            var type = GetType(assembly, GlobalContextTypeFullName);
            var properties = type.GetProperty(GlobalContextPropertiesMethodName, BindingFlags.Static | BindingFlags.Public).GetValue(null, null);
            // C# indexers appear to reflection as a property named Item, so the string key is
            // passed in the index argument array.
            var indexer = properties.GetType().GetProperty("Item");
            indexer.SetValue(properties, value, new object[]{name});
        }

        private static void ConfigureLog4NetFromConfig(Assembly assembly)
        {
            var type = GetType(assembly, ConfiguratorTypeFullName);
            var method = GetMehod(type, ConfigureMethodName, new Type[0]);
            method.Invoke(null, null);
        }

        private static Type GetType(Assembly assembly, string typeName)
        {
            var type = assembly.GetType(typeName, false);
            if(type == null)
            {
                throw new Log4NetLoggerConfigurationException(
                    "Could not find type ["+typeName+"] in assembly [" + assembly.GetName() + "]");
            }
            return type;
        }

        private static MethodInfo GetMehod(Type type, string methodName, Type[] args)
        {
            var method = type.GetMethod(methodName, args);
            if (method == null)
            {
                throw new Log4NetLoggerConfigurationException(
                    "Could not find method [" + methodName + "] in type [" + type.FullName + "]");
            }
            return method;
        }

        private static Assembly LoadAssembly()
        {
            // The order matters: a log4net already loaded in the AppDomain is reused first, so it
            // is not loaded a second time. The file beside the application comes next and the
            // embedded resource last.
            var assembly = TryGetAssemblyFromAppDomain() ??
                           TryLoadAssemblyFromFileSystem() ??
                           TryLoadAssemblyFromResource();
            if (assembly == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not locate log4net assembly");
            }
            return assembly;
        }

        private static Assembly TryLoadAssemblyFromResource()
        {
            // The resource name is scoped by this type's namespace, so it is expected as
            // LoggingFoundation.Adapters.Log4Net.log4net.dll; a missing resource throws here
            // instead of returning null.
            var stream = typeof (Log4NetFactory).Assembly.GetManifestResourceStream(typeof (Log4NetFactory), Log4NetDllName);
            if(stream == null)
            {
                throw new Log4NetLoggerConfigurationException("Resource [" + Log4NetDllName + "] was not found");
            }
            using (stream)
            {
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int) stream.Length);
                // The bytes are also written to the base directory, so a later run finds them in
                // the file system step and skips the resource.
                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Log4NetDllName);
                File.WriteAllBytes(filePath, bytes);
                return AppDomain.CurrentDomain.Load(bytes);
            }
        }

        private static Assembly TryLoadAssemblyFromFileSystem()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Log4NetDllName);
            if (!File.Exists(filePath)) return null;
            var bytes = File.ReadAllBytes(filePath);
            return AppDomain.CurrentDomain.Load(bytes);
        }

        private static Assembly TryGetAssemblyFromAppDomain()
        {
            // Only the simple name is compared, so any loaded version is accepted, and the first
            // match wins.
            return AppDomain.CurrentDomain.GetAssemblies()
                          .FirstOrDefault(x => x.GetName().Name == "log4net");
        }

        private static ILogFactory BuildFactory(Assembly assembly)
        {
            var type = assembly.GetType(LogManagerTypeFullName, false);
            if (type == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not find type ["+LogManagerTypeFullName+"] in assembly [" + assembly.GetName() + "]");
            }
            var getLogger = type.GetMethod(GetLoggerMethodName, new[] { typeof(string) });
            if (getLogger == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not find method [" + GetLoggerMethodName + "] in type [" + type.FullName + "]");
            }
            var logType = assembly.GetType(ILogTypeName);
            if(logType == null)
            {
                throw new Log4NetLoggerConfigurationException(
                    "Could not find type [" + ILogTypeName + "] in assembly [" + assembly.GetName() + "]");
            }
            // One MethodMap is built from the ILog type and shared by every logger this factory
            // produces, so its reflection lookups run once per factory.
            var methodMap = new MethodMap(logType);
            // Each request calls LogManager.GetLogger with the given name and hands the untyped
            // result to a new Log4NetLogger.
            Func<string, ILogger> provide = x => 
                new Log4NetLogger(methodMap, getLogger.Invoke(null, new object[]{x}));
            return new LambdaLogProvider(provide);
        }
    }
}
