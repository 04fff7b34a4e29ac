namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	/// <summary>
	/// Системные переменные окружения
	/// 
	/// Env.FullPath - соблюдаем стандарт именования Separated.With.Dots, не путаем плз с Path т.к. именно Path используется операционкой
	/// </summary>
	public static class WellKnownEnvironmentVariables
	{
		public static readonly string ProductName = "Product.Name";
		public static readonly string ProductVersion = "Product.Version";

		/// <summary>
		/// Полный путь в папку установки продукта.
		/// </summary>
		public static readonly string ProductInstallationPath = "Product.InstallationPath";

		public static readonly string ProductConfigsPath = "Product.ConfigsPath";

		public static readonly string ProductLogsPath = "Product.LogsPath";

		public static readonly string ProductResourcesPath = "Product.ResourcesPath";

		public static readonly string ProductDataPath = "Product.DataPath";
	}
}
