/*
 * Points the log file path property at the service logs folder. It then configures the default
 * logger from the first log4net.config found in the service settings folder, the service base
 * directory or the product installation path, in that order. If none is found, the application
 * config file is used. The returned text names the source for the startup log.
 */
using System.IO;
using LoggingFoundation;
using LoggingFoundation.Adapters.Log4Net;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class Log4NetConfigurator
	{
		public static readonly string Log4NetConfigFileName = "log4net.config";
		public static readonly string LogPathPropertyName = "LogPath";

		private readonly IFileSystem fs = new FileSystem();

		public string ConfigureFor(IDaltaFenServiceContext serviceContext, string entryPointName)
		{
			// For example, logs path /var/logs and entry point Svc give /var/logs/Svc.log. The
			// property is set before any configuration is loaded.
			string logFilePath = Path.Combine(serviceContext.ServiceLogsPath, entryPointName) + ".log";
			Log4NetFactory.SetProperty(LogPathPropertyName, logFilePath);

			string instanceLogConfig = Path.Combine(serviceContext.ServiceSettingsPath, Log4NetConfigFileName);
			string localLogConfig = Path.Combine(serviceContext.ServiceBaseDirectory, Log4NetConfigFileName);
			string etalonLogConfig = Path.Combine(serviceContext.ProductInstallationPath, Log4NetConfigFileName);
			
			if (fs.Exists(instanceLogConfig))
			{
				LogManager.SetAsDefault(Log4NetFactory.ConfigureFromFile(instanceLogConfig));
				return "Logging configured from [" + instanceLogConfig + "]";
			}

			if (fs.Exists(localLogConfig))
			{
				LogManager.SetAsDefault(Log4NetFactory.ConfigureFromFile(localLogConfig));
				return "Logging configured from [" + localLogConfig + "]";
			}

			if (fs.Exists(etalonLogConfig))
			{
				LogManager.SetAsDefault(Log4NetFactory.ConfigureFromFile(etalonLogConfig));
				return "Logging configured from [" + etalonLogConfig + "]";
			}

			LogManager.SetAsDefault(Log4NetFactory.ConfigureFromConfig());
			return "Logging configured from app config file";
		}
	}
}
