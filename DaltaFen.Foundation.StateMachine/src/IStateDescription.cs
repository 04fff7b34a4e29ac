using System;

namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Дескриптор состояния.
	/// </summary>
	/// <remarks>
	/// Дескриптора описывает состояния, в которых находится мащина, какие действия происходят в данных состояниях,
	/// какие условия выполняются при переходе в новое состояние и какие действия выполняются при переходе в новое состояние.
	/// </remarks>
	public interface IStateDescription
	{
		/// <summary>
		/// Состояние.
		/// </summary>
		IState State { get; }

		/// <summary>
		/// Имя состояния.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Действие вызывается при поступлении события,
		/// Осуществляет поиска ребра перехода которое подходит по условиям. Если подходящих рёбер больше одного, выбрасывается исключение.
		/// </summary>
		/// <param name="evnt">Событие.</param>
		/// <returns>Ребро на котоырй нужно перейти по данному событию или null если такого ребра нет.</returns>
		Edge OnEvent(IEvent evnt);

		/// <summary>
		///  Возвращает парт для перехода в новое состояние при наступлении исключения.
		/// </summary>
		/// <param name="exceptionType"></param>
		/// <returns></returns>
		Edge OnException(Type exceptionType);
	}
}
