/*
 * Runs a service's main function after creating the application folders and setting up logging.
 * Any exception from these steps or from the main function is written, formatted, to standard
 * error, and the method returns 1. Success returns 0.
 */
using System;
using System.Reflection;
using LoggingFoundation;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class DaltaFenServiceBootstrapper
	{
		public static int Run(Action mainFunc, IDaltaFenServiceContext context)
		{
			return Run(mainFunc, context, Assembly.GetEntryAssembly());
		}

		public static int Run(Action mainFunc, IDaltaFenServiceContext context, Assembly assembly)
		{
			try
			{
				new CreateApplicationFoldersCommand().Execute(context);
				ConfigureLogging(context, assembly);

				mainFunc();
				return 0;
			}
			catch (Exception ex)
			{
				string exMessage = ex.GetFormattedExceptionMessage();
				Console.Error.Write(exMessage);
				return 1;
			}
		}

		private static void ConfigureLogging(IDaltaFenServiceContext serviceContext, Assembly assembly)
		{
			string configureInfo = new Log4NetConfigurator().ConfigureFor(serviceContext, assembly.GetName().Name);

			// The logger is taken only after ConfigureFor has set the default factory, so these
			// lines use the configured output.
			ILog log = LogManager.GetLogger(typeof(DaltaFenServiceBootstrapper).Name);
			log.Debug("Starting [" + assembly.GetName() + "]");
			log.Debug(configureInfo);

			// The handler is added on every Run call, so calling Run twice logs each unhandled
			// exception twice.
			AppDomain.CurrentDomain.UnhandledException += (o, e) =>
			{
				log.ErrorFormat("UNHANDLED EXCEPTION:{0}{1}", Environment.NewLine, e.ExceptionObject as Exception);
			};
		}
	}
}
