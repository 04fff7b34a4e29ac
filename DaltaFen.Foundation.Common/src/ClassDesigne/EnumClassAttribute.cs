using System;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.ClassDesigne
{
	/// <summary>
	/// Классы, которым проставлен аттрибут проверяются на то:
	/// 
	/// - Все поля, определённые в этом классе статические
	/// - Все определённые в классе константы, имеют различные значения
	/// 
	/// Это позволяет ошибочные и константы продакшна отличить от констант тестов
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EnumClassAttribute : Attribute
	{
		public static void CheckAssemblyTypes(System.Reflection.Assembly assembly)
		{
			foreach (Type type in assembly.GetTypesMarkedWith<EnumClassAttribute>())
			{
				AssertHaveUniqueMemberVariables(type);
			}
		}

		public static void AssertHaveUniqueMemberVariables(Type type)
		{
			System.Reflection.FieldInfo[] fields = type.GetFields();
			foreach (var field in fields)
			{
				if(!field.IsStatic)
				{
					throw new ClassDesigneViolationException("Type [{0}]: Field [{1}] is not static".F(type.Name, field.Name));
				}

				foreach (var field2 in fields)
				{
					if(field != field2 && AreEqual(field.GetValue(null), field2.GetValue(null)))
					{
						throw new ClassDesigneViolationException("Type [{0}]: Field [{1}] and [{2}] have same value".F(type.Name, field.Name, field2.Name));
					}
				}
			}
		}

		private static bool AreEqual(object first, object second)
		{
			if(first == null && second == null)
			{
				return true;
			}

			if(first == null || second == null)
			{
				return false;
			}

			if(first.GetType() != second.GetType())
			{
				return false;
			}

			return first.Equals(second);
		}
	}
}
