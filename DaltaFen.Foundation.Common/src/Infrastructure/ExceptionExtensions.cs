using System;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Получить отформатированное сообщение для вывода в консоль.
		/// </summary>
		/// <remarks>Полезно для XML-ансепшенов, где стандартный ToString не дает полной информации об ошибке.</remarks>
		/// <param name="exc">Исключение.</param>
		/// <returns>Отформатированное сообщение.</returns>
		public static string GetFormattedExceptionMessage(this Exception exc)
		{
			if (exc == null)
				return string.Empty;

			string formattedExc = GetFormattedExceptionMessage(exc.InnerException);
			if (!string.IsNullOrEmpty(formattedExc))
				return string.Format("{0}:{1}{1}{2}", exc.Message, Environment.NewLine, formattedExc);
			return exc.Message;
		}
	}
}
