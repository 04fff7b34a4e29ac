/*
 * Makes a service read its configuration file from the service settings folder instead of from
 * beside the executable. On the first pass there is no marker argument, so it copies the config
 * file there if needed and re-executes the entry assembly in a new AppDomain whose
 * ConfigurationFile points at that copy. In that child domain the marker is present, so the real
 * main function runs through DaltaFenServiceBootstrapper. The returned int is an exit code: the
 * child's result, 0 after a normal run, or 1 after an exception whose message chain was written to
 * standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class ConfigFilePathChanger
	{
		public static readonly string MarkerArgument = "--child-process";
		public static readonly string AppConfigFolderKey = "AppConfigFolder";

		public static int Change(string[] args, Action<string[]> mainFunc)
		{
			return Change(args, mainFunc, new DaltaFenServiceContext(ServiceToken.ForEntryAssembly()));
		}

		public static int Change(string[] args, Action<string[]> mainFunc, IDaltaFenServiceContext serviceContext)
		{
			try
			{
				// создаются недостающие дирректории, для дальнейшей работы сервиса
				new CreateApplicationFoldersCommand().Execute(serviceContext);

				// список аргументов для дочерних процессов (если они запускаются)
				var childArguments = ProcessArguments(args);

				// не был передан аргумент запуска дочерних доменов => необходимо запустить 
				if (!args.Contains(MarkerArgument))
				{
					// Example: args ["-v"] become ["-v", "--child-process"] for the child domain.
					// There Change runs again, strips the marker and calls mainFunc with ["-v"].
					return StartDomainWithChangedConfigPath(serviceContext, childArguments);
				}

				DaltaFenServiceBootstrapper.Run(
					() => mainFunc.Invoke(childArguments.ToArray()),
					serviceContext);
				return 0;
			}
			catch (Exception exc)
			{
				// Flattens the exception and all of its inner exceptions into one message, so
				// nested causes show on the console.
				var formattedMessage = exc.GetFormattedExceptionMessage();
				Console.Error.Write(formattedMessage);
				return 1;
			}
		}

		private static int StartDomainWithChangedConfigPath(IDaltaFenServiceContext serviceContext, List<string> childArguments)
		{
			// путь до конфигурационного файла в конечной папке
			string newConfigPath = GetConfigFilePath(serviceContext);

			// создание дочернего домена
			string mainDomainName = Assembly.GetExecutingAssembly().GetName().Name + ".MainDomain";
			Evidence evidence = AppDomain.CurrentDomain.Evidence;
			AppDomainSetup setup = new AppDomainSetup { ConfigurationFile = newConfigPath };

			AppDomain mainCaseDomain = AppDomain.CreateDomain(mainDomainName, evidence, setup);

			// The marker is added after ProcessArguments has removed every copy, so the child sees
			// it exactly once. It then takes the main-function branch instead of starting yet
			// another domain.
			childArguments.Add(MarkerArgument);

			// Runs the entry assembly's Main in the child domain and returns the value it returns.
			return mainCaseDomain.ExecuteAssembly(
				Assembly.GetEntryAssembly().Location,
				evidence, childArguments.ToArray());
		}

		private static string GetConfigFilePath(IDaltaFenServiceContext serviceContext)
		{
			if (!File.Exists(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile))
				throw new ApplicationException("Application configuration file is missing");

			string configFileName = Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

			// путь к конфигурационному файлу
			var newConfigPath = Path.Combine(serviceContext.ServiceSettingsPath, configFileName);

			// если файл не существует - копируем
			if (!File.Exists(newConfigPath))
			{
				// An existing copy is never overwritten, so edits made in the settings folder
				// persist. The copy relies on CreateApplicationFoldersCommand having created that
				// folder earlier in Change.
				File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, newConfigPath);
			}
			return newConfigPath;
		}

		/// <summary>
		/// Removes every occurrence of the marker and keeps the other arguments in their original
		/// order.
		/// </summary>
		private static List<string> ProcessArguments(string[] args)
		{
			List<string> childArguments = new List<string>();
			foreach (string arg in args)
			{
				if (!arg.Equals(MarkerArgument))
				{
					childArguments.Add(arg);
				}
			}
			return childArguments;
		}
	}

	public class CreateApplicationFoldersCommand
	{
		/// <summary>
		/// Runs at the start of every Change call, in both the parent domain and the child domain.
		/// </summary>
		public void Execute(IDaltaFenServiceContext context)
		{
			CreateFolderIfMissing(context.ServiceLogsPath);
			CreateFolderIfMissing(context.ServiceSettingsPath);
			CreateFolderIfMissing(context.ServiceDataPath);
		}

		private void CreateFolderIfMissing(string path)
		{
			if (Directory.Exists(path))
				return;

			Directory.CreateDirectory(path);
		}
	}
}
