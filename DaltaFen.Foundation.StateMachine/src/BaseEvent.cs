using System;

namespace DaltaFen.Foundation.StateMachine
{
	/// <summary>
	/// Базовый класс событий.
	/// </summary>
	public class BaseEvent : IEvent
	{
		/// <summary>
		/// Имя события.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Создает событие, храняющее свое имя и
		/// событие генерируемое в любом состоянии, 
		/// реализует равенство событий по имени.
		/// </summary>
		/// <param name="name"></param>
		public BaseEvent(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Хеш код.
		/// </summary>
		/// <returns>Хэш код.</returns>
		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		/// <summary>
		/// Возвращает true, если события равнены(по имени), иначе false.
		/// </summary>
		/// <param name="obj">Событие.</param>
		/// <returns>Возвращает true, если события равнены(по имени), иначе false.</returns>
		public override bool Equals(object obj)
		{
			BaseEvent baseEvent = obj as BaseEvent;
			if (baseEvent == null)
			{
				return false;
			}

			return Name.Equals(baseEvent.Name);
		}

		/// <summary>
		/// Конвертирует в строку(возвращет имя события). 
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Name;
		}
	}
}
