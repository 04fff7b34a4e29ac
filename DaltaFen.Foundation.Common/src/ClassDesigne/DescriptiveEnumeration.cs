using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DaltaFen.Foundation.Common.ClassDesigne
{
	/// <summary>
	/// DescriptiveEnumeration
	/// Улучшенный вариант перечислений в .NET
	/// </summary>
	/// <typeparam name="TEnumType">Тип перечисления</typeparam>
	/// <typeparam name="TDataType">Тип значения элемента перечисления</typeparam>
	/// <remarks>
	/// Использование:
	/// public class AllPositiveNumbers : DescriptiveEnumeration&lt; AllPositiveNumbers, int &gt;
	///		{
	///			public static readonly AllPositiveNumbers One = new AllPositiveNumbers( "One", 1 ); 
	///			public static readonly AllPositiveNumbers Two = new AllPositiveNumbers( "Two", 2 ); 
	///			public static readonly AllPositiveNumbers Three = new AllPositiveNumbers( "Three", 
	///		3 ); 
	///			protected AllPositiveNumbers( string description, int value ) : base ( description, value ) { } 
	///		}
	///	</remarks>
	public abstract class DescriptiveEnumeration<TEnumType, TDataType> where TEnumType : DescriptiveEnumeration<TEnumType, TDataType>
	{
		#region Cache fields

		/// <summary>
		/// Указатели на все поля типа TEnumType
		/// </summary>
		private static IEnumerable<TEnumType> fields;

		/// <summary>
		/// Указатели на все поля типа TEnumType
		/// </summary>
		private static IEnumerable<TEnumType> Fields
		{
			get
			{
				if (fields == null)
				{
					// Забираем список всех публичных статичных полей указанного типа. В программе они представлены членами перечисления 
					fields = typeof(TEnumType).GetFields(BindingFlags.Public | BindingFlags.Static)
						.Where(x => x.FieldType == typeof(TEnumType))
						.Select(x => x.GetValue(null))
						.OfType<TEnumType>()
						.ToList();

					// Поверяем их уникальность
					if (fields.Any(x => fields.Where(y => y.Value.Equals(x.Value)).Count() > 1))
					{
						throw new ApplicationException(typeof(TEnumType).Name + " has not unique values");
					}
				}
				return fields;
			}
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Получить список членов всех членов перечисления
		/// </summary>
		/// <returns>Список всех членов перечисления</returns>
		public static IEnumerable<TEnumType> GetEnumMembers()
		{
			return Fields;
		}

		/// <summary>
		/// Получить член перечисления по значению
		/// </summary>
		/// <param name="value">Значение элемента перечисления</param>
		/// <returns>Член перечисления по значению</returns>
		public static TEnumType GetMemberByValue(TDataType value)
		{
			TEnumType enumValue = Fields.SingleOrDefault(x => x.Value.Equals(value));
			if (enumValue == null)
			{
				throw new ArgumentException("No member exists with value " + value, "value");
			}

			return enumValue;
		}

		/// <summary>
		/// Получить описание члена перечисления по значению
		/// </summary>
		/// <param name="value">Значение элемента перечисления</param>
		/// <returns>Описание члена перечисления по значению</returns>
		public static string GetMemberDescription(TDataType value)
		{
			return GetMemberByValue(value).Description;
		}

		/// <summary>
		/// Проверить есть ли в перечислении элемент по значению
		/// </summary>
		/// <param name="value">Значение элемента перечисления</param>
		/// <returns>Существует ли в перечислении элемент по значению</returns>
		public static bool HasMember(TDataType value)
		{
			return Fields.Any(x => x.Value.Equals(value));
		}

		/// <summary>
		/// Получить член перечисления по строковому представлению значения
		/// </summary>
		/// <param name="value">Строковое представление элемента перечисления</param>
		/// <returns>Член перечисления по атрибуту Value</returns>
		public static TEnumType GetMemberByStringValue(string value)
		{
			TEnumType member = Fields.SingleOrDefault(x => x.Value.ToString().Equals(value));
			if (member == null)
			{
				throw new ArgumentException("No member exists with value " + value, "value");
			}

			return member;
		}
		#endregion

		#region Properties

		public string Description { get; private set; }

		public TDataType Value { get; private set; }

		#endregion

		#region Ctor

		protected DescriptiveEnumeration(string description, TDataType value)
		{
			if (description == null)
			{
				throw new ArgumentNullException("description");
			}

			Description = description;
			Value = value;
		}

		#endregion

		/// <summary>
		/// Возвращает описание элемента перечисления.
		/// </summary>
		/// <returns>Описание элемента перечисления.</returns>
		public override string ToString()
		{
			return Description;
		}
	}
}
