/*
 * Turns an XML value element, or a type name and text set through its serializable properties,
 * into a typed .NET value. A type is found either from a short name such as "int" or "guid" or
 * from a full type name, and otherwise from the default type given to the constructor. The
 * constructors only check the element's attributes. The element is parsed on the first ReadValue
 * call, and the result is cached in cachedValue so that later calls return the same object. The number
 * parsing uses a fixed invariant-style format, so a value reads the same under any current
 * culture.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling.Serialization
{

    /// <summary>
    /// Класс-помощник для чтения стандартных типов из xml-атрибутов в типизированные стандартные типы.
    /// </summary>
    /// <example>
    /// Пример xml-атрибута:
    /// \code
    /// <Connectors>
    ///    <Connector id="COMPORT" type="double">
    ///    </Connector>
    /// </Connectors>
    /// \endcode
    /// \code
    /// <root xmlns="urn://x-artefacts-cxtp-dialog-config">
    ///     <service-connector counter-device-id="item_pickup_scale">
    ///         <parameter name="zero_value" type="int">99</parameter>
    ///     </service-connector>
    /// </root>
    /// \endcode
    /// В файле конфигурации может присутствовать атрибут 'defaultObjectType'. Он указывает тип параметра 
    /// по умолчанию, в случае когда не указано никаких типов.
    /// \code
    /// <Connectors defaultObjectType="string">
    ///    <Connector id="COMPORT">
    ///    </Connector>
    /// </Connectors>
    /// \endcode
    /// Можно хранить любые типы:
    /// \code
    /// <Connectors>
    ///    <Connector id="COMPORT" type="InstanceApplicationService.Station.Status.connectors.IConnector, InstanceApplicationService, Version=0.97.6470.2959, Culture=neutral, PublicKeyToken=null">
    ///    </Connector>
    /// </Connectors>
    /// \endcode
    /// Атрибут \c type знает следующие xsd-типы:
    /// <list type="bullet">
    ///     <item><description><B>\c string</B></description></item>
    ///     <item><description><B>\c byte</B></description></item>
    ///     <item><description><B>\c int</B></description></item>
    ///     <item><description><B>\c bool</B></description></item>
    ///     <item><description><B>\c datetime</B></description></item>
    ///     <item><description><B>\c double</B></description></item>
    ///     <item><description><B>\c uint</B></description></item>
    ///     <item><description><B>\c float</B></description></item>
    ///     <item><description><B>\c decimal</B></description></item>
    ///     <item><description><B>\c timespan</B></description></item>
    ///     <item><description><B>\c guid</B></description></item>
    ///     <item><description><B>\c uid</B></description></item>
    /// </list>
    /// </example>
    [Serializable]
    public class ValueReader
    {
        /// <summary>
        /// Класс-маркер для переменных, в которые ничего не прочитано.
        /// </summary>
        internal class UnsetValue
        {
        }

        /// <summary>
        /// objectType and objectTypeName are resolved from the element's "type" attribute or from
        /// ValueTypeName. defaultObjectType is used when no type is named. cachedValue holds the cached
        /// result, or an UnsetValue until a read succeeds. valueElement is null when values come
        /// through the serializable properties instead.
        /// </summary>
        private Type objectType;
        private Type defaultObjectType;
        private object cachedValue;
        private XmlElement valueElement;
        private string objectTypeName;
        private string valueString;

        /// <summary>
        /// По умолчанию конструктор класса создает объект типа string, и выставляет ему значение в null.
        /// </summary>
        public ValueReader()
        {
            // cachedValue starts as an UnsetValue so that the first ReadValue call parses ValueTypeName
            // and ValueString.
            ValueString = null;
            cachedValue = new UnsetValue();
        }

        /// <summary>
        /// Создает ValueReader из xml-XmlElement без типа объекта по умолчанию.
        /// </summary>
        /// <param name="valueElement">Элемент xml-документа, содержащий значение характеристики.</param>
        /// <exception cref="ArgumentException">При неверном XML-атрибуте.</exception>	
        public ValueReader(XmlElement valueElement)
            : this(valueElement, null)
        {
        }

        /// <summary>
        /// Создает ValueReader из xml-XmlElement, с типом объекта, заданным параметром.
        /// </summary>
        /// <param name="valueElement">Элемент xml-документа, содержащий значение характеристики.</param>
        /// <param name="defaultType">Тип, который будет создаваться по умолчанию.</param>
        /// <exception cref="ArgumentException">При неверном XML-атрибуте.</exception>
        public ValueReader(XmlElement valueElement, Type defaultType)
        {
            // The default type must be stored before Check runs, because Check skips all attribute
            // rules when a default type exists.
            defaultObjectType = defaultType;
            cachedValue = new UnsetValue();

            // The element is only validated here. Its type and text are read later, in ReadValue.
            this.valueElement = valueElement;
            var checkResult = Check();
            if (!string.IsNullOrEmpty(checkResult))
            {
                throw new ArgumentException(checkResult);
            }
        }

        /// <summary>
        /// Проверка полученного XMLAttribute (XmlElement).
        /// </summary>
        /// <returns>Строку, описывающую ошибку. Если ошибки нет - \a null.</returns>
        private string Check()
        {
            if (defaultObjectType == null)
            {
                if (valueElement.Attributes.Count != 1)
                {
                    return string.Format(
                        "Value node has invalid attribute count ({0}); only one attribute, 'type', is allowed", 
                        valueElement.Attributes.Count);
                }

                // One attribute with a different name, such as name="x", falls through to the
                // "type not found" message.
                if ((valueElement.Attributes.Count == 1) &&
                    valueElement.Attributes[0].Name == "type")
                {
                    return null;
                }
                
                return "Invalid value node: attribute 'type' not found";
            }
            else
            {
                // With a default type, any attributes are accepted, including none at all.
                return null;
            }
        }

        /// <summary>
        /// Свойство для сериализации xml.
        /// </summary>
        [XmlAttribute("type")]
        public string ValueTypeName
        {
            get
            {
                return objectTypeName;
            }

            set
            {
                // The type is resolved on every assignment, but ReadValue resolves objectTypeName
                // again anyway.
                objectTypeName = value;
                objectType = GetTypeByName(objectTypeName);
            }
        }

        /// <summary>
        /// Свойство для сериализации xml.
        /// </summary>
        [XmlText]
        public string ValueString
        {
            get
            {
                return valueString;
            }

            set
            {
                valueString = value;
            }
        }

        /// <summary>
        /// Читает значение, которое хранится в создаваемом объекте.
        /// </summary>
        /// <returns>Объект с типом и значением, которые читаются из XmlElement, переданного в конструктор.</returns>
        public object ReadValue()
        {
            // The cache is tested through the marker type, because a cached value may itself be
            // null, for example a string element with no text.
            if (!(cachedValue is UnsetValue))
            {
                return cachedValue;
            }

            // The group separator is empty and the decimal separator is ".", so for example "2.5"
            // reads as 2.5 even where the current culture uses a comma.
            var numberFormatInfo = new NumberFormatInfo { NumberGroupSeparator = string.Empty, NumberDecimalSeparator = "."};

            // When an element was given, its attribute and text replace anything set through
            // ValueTypeName or ValueString. A missing "type" attribute makes GetAttribute return
            // an empty string.
            if (valueElement != null)
            {
                objectTypeName = valueElement.GetAttribute("type");
                valueString = GetNodeValue(valueElement);
            }

            var localValueString = valueString;

            // An empty or unknown type name resolves to null, and the default type is used
            // instead. For example, <Connector id="COMPORT"> read with a default type of string
            // yields the text as a string. If neither exists, an UnsetValue is returned and
            // nothing is cached.
            objectType = GetTypeByName(objectTypeName) ?? defaultObjectType;
            if (objectType == null)
            {
                //// Отсутствие типа означает, что присутствует атрибут type со значением null, т.е. структура не несет ValueString (допускается в 1.9)
                return new UnsetValue();
            }

            if (objectType == typeof(string))
            {
                return cachedValue = localValueString;
            }

            if (objectType == typeof(byte))
            {
                return cachedValue = byte.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(int))
            {
                return cachedValue = int.Parse(localValueString, numberFormatInfo);
            }

            // short, long, ushort and ulong have no short names in GetTypeByName. They are reached
            // only through full names such as "System.Int16", which go through the default branch
            // there.
            if (objectType == typeof(short))
            {
                return cachedValue = short.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(long))
            {
                return cachedValue = long.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(uint))
            {
                return cachedValue = uint.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(ushort))
            {
                return cachedValue = ushort.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(ulong))
            {
                return cachedValue = ulong.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(Guid))
            {
                return cachedValue = new Guid(localValueString);
            }

            if (objectType == typeof(float))
            {
                return cachedValue = float.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(double))
            {
                return cachedValue = double.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(decimal))
            {
                return cachedValue = decimal.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(DateTime))
            {
                return cachedValue = DateTime.Parse(localValueString, numberFormatInfo);
            }

            if (objectType == typeof(TimeSpan))
            {
                // TimeSpan and bool are parsed without the format provider. bool.Parse accepts
                // "True" or "false" in any letter case.
                return cachedValue = TimeSpan.Parse(localValueString);
            }

            if (objectType == typeof(bool))
            {
                return cachedValue = bool.Parse(localValueString);
            }

            if (objectType.IsEnum)
            {
                // Enum.Parse is called without ignoreCase, so the member name must match its
                // letter case exactly.
                return cachedValue = Enum.Parse(objectType, localValueString);
            }

            if (objectType.IsArray)
            {
                throw new NotImplementedException("Array values are not supported");
            }

            // This catches a generic type with one type argument that implements IList of that
            // argument, such as List<int>.
            if (objectType.IsGenericType &&
                objectType.GetGenericArguments().Length == 1 &&
                typeof(IList<>).MakeGenericType(objectType.GetGenericArguments()).IsAssignableFrom(objectType))
            {
                throw new NotImplementedException("List values are not supported");
            }

            // Any other type is built by calling its public constructor that takes one string,
            // passing the raw text.
            ConstructorInfo constructor = objectType.GetConstructor(new[] { typeof(string) });
            if (constructor != null)
            {
                return cachedValue = constructor.Invoke(new object[] { localValueString });
            }

            throw new Exception("");
        }

        /// <summary>
        /// Получение System.Type по строковому обозначению \a name. 
        /// </summary>
        /// <param name="name">Строка, которая может содержать одно из стандартных xsd имен типов,
        /// или же полностью квалифицированное имя пользовательского типа.</param>
        /// <returns>Тип объекта, если всё ок. В случае ошибки - \a null.</returns>
        public static Type GetTypeByName(string name)
        {
            if (name == null)
            {
                return null;
            }

            // Only the short names are compared in lower case, so "INT" and "Int" both give Int32.
            // The default branch passes the name with its original letter case.
            switch (name.ToLower())
            {
                case "string":
                    return Type.GetType("System.String");
                case "byte":
                    return Type.GetType("System.Byte");
                case "int":
                    return Type.GetType("System.Int32");
                case "bool":
                    return Type.GetType("System.Boolean");
                case "float":
                    return Type.GetType("System.Single");
                case "double":
                    return Type.GetType("System.Double");
                case "datetime":
                    return Type.GetType("System.DateTime");
                case "uint":
                    return Type.GetType("System.UInt32");
                case "decimal":
                    return Type.GetType("System.Decimal");
                case "timespan":
                    return Type.GetType("System.TimeSpan");
                // "uid" and "guid" both map to Guid.
                case "uid":
                case "guid":
                    return Type.GetType("System.Guid");
                // An empty string maps to null, which lets ReadValue fall back to the default type
                // when the attribute is missing.
                case "":
                    return null;
                default:
                    // Type.GetType(string) returns null for a name it cannot resolve. A type
                    // outside the core library needs an assembly-qualified name.
                    return Type.GetType(name);
            }
        }

        /// <summary>
        /// Получение только значения указанной XML ноды. Дочерних нод у ноды node быть не должно.
        /// </summary>
        /// <returns>string value; null, если попытка считать аргумент завершилась неудачно.</returns>
        /// <param name="node">Нода для чтения.</param>
        private string GetNodeValue(XmlNode node)
        {
            // Only the first child is read, and only if it is a text node. For example, <p
            // type="int">99</p> gives "99". An empty element, or one whose first child is a
            // comment or an element, gives null.
            if ((node.HasChildNodes) && (node.ChildNodes[0] is XmlText))
            {
                return (node.ChildNodes[0] as XmlText).Value;
            }

            return null;
        }
    }
}
