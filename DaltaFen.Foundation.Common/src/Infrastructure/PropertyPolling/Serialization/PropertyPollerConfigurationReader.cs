/*
 * Turns one XML "property" element into PropertyPollerSettings for a given object. The XmlElement
 * constructor checks the element up front. It rejects a missing name, handler or timeout, and any
 * unknown child element or attribute. ReadPropertySetting then reads the name and child elements
 * into ValueReaders and resolves them into fields. GetSettingsObject builds the settings from
 * those fields, so it must come after ReadPropertySetting. With the parameterless constructor, the
 * reader properties are set from outside, and ReadPropertySetting skips the XML pass but still
 * resolves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling.Serialization
{
    [Serializable]
    public class PropertyPollerConfigurationReader
    {
        private string propertyName;

        /// <summary>
        /// Starts as UnsetValue so GetSettingsObject can tell an absent fromValue from one whose
        /// value is null.
        /// </summary>
        private object expectedToChangeFromValue;

        private object expectedToChangeToValue;

        /// <summary>
        /// The timeout in milliseconds. It stays 0 until ReadPropertySetting runs.
        /// </summary>
        private int pollingTimeout;

        /// <summary>
        /// Stays true when no asyncHandling reader is present.
        /// </summary>
        private bool asyncEventHandling = true;

        /// <summary>
        /// Null with the parameterless constructor. ReadPropertySetting then uses only the reader
        /// properties.
        /// </summary>
        private XmlElement xmlNode;

        private string handlerMethodName;

        public PropertyPollerConfigurationReader()
        {
            expectedToChangeFromValue = new ValueReader.UnsetValue();
            expectedToChangeToValue = new ValueReader.UnsetValue();
        }

        public PropertyPollerConfigurationReader(XmlElement node)
        {
            expectedToChangeFromValue = new ValueReader.UnsetValue();
            expectedToChangeToValue = new ValueReader.UnsetValue();

            xmlNode = node;

            // Required parts are checked first. An element that lacks name and also has a stray
            // child reports only the missing name.
            var requiredElementCheckResults = CheckXmlNodeForRequiredElements();

            if(requiredElementCheckResults.Count > 0)
            {
                var message = new StringBuilder();

                message.Append("The given XML element does match the expected format: missing requied elements ");

                bool isFirstElement = true;

                // For example, when handler and timeout are both missing, the list ends
                // "'handler', 'timeout'." before the exception is thrown.
                foreach(string elementName in requiredElementCheckResults)
                {
                    if(isFirstElement)
                    {
                        message.AppendFormat("'{0}'", elementName);

                        isFirstElement = false;

                        continue;
                    }

                    message.AppendFormat(", '{0}'", elementName);
                }

                message.Append(".");

                throw new ArgumentException(message.ToString());
            }

            var identifierCheckResult = CheckXmlNodeForIdentifiers();

            if(identifierCheckResult.Count > 0)
            {
                var message = new StringBuilder();

                message.Append("The given XML element does match the expected format: unknown identifiers ");

                bool isFirstElement = true;

                foreach(var identifier in identifierCheckResult)
                {
                    if (isFirstElement)
                    {
                        message.AppendFormat("'{0}'", identifier);

                        isFirstElement = false;

                        continue;
                    }

                    message.AppendFormat(", '{0}'", identifier);
                }

                message.Append(".");

                throw new ArgumentException(message.ToString());
            }
        }

        #region Properties

        /// <summary>
        /// Устанавливает и читает имя метода обработчика события.
        /// </summary>
        [XmlElement("handler")]
        public string HandlerName
        {
            get { return handlerMethodName; }
            set { handlerMethodName = value; }
        }

        /// <summary>
        /// Устанавливает и читает имя опрашиваемого свойства.
        /// </summary>
        [XmlAttribute("name")]
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }

        /// <summary>
        /// Устанавливает и читает класс предоставляющий возможность извлечь одно из возможных значений свойства, при достижении которого
        /// должно вызываться событие.
        /// </summary>
        [XmlElement("fromValue")]
        public ValueReader ExpectedToChangeFromValueReader { get; set; }

        /// <summary>
        /// Устанавливает и читает класс предоставляющий возможность извлечь одно из возможных значений свойства, при достижении которого
        /// должно вызываться событие.
        /// </summary>
        [XmlElement("toValue")]
        public ValueReader ExpectedToChangeToValueReader { get; set; }

        /// <summary>
        /// Устанавливает и читает класс предоставляющий возможность извлечь таймаут проверки свойства.
        /// </summary>
        [XmlElement("timeout")]
        public ValueReader TimeoutReader { get; set; }

        /// <summary>
        /// Устанавливает и читает класс предоставляющий возможность однозначно определить как следует обрабатывать события по умолчанию
        /// асинхронно или нет.
        /// </summary>
        [XmlElement("asyncHandling")]
        public ValueReader AsyncEventHandlingReader { get; set; }

        /// <summary>
        /// Устанавливает и читает признак нахождения объекта в состоянии игнорирования ошибок свойства при опросе.
        /// </summary>
        [XmlElement("ignoreErrors")]
        public bool IgnoreErrors { get; set; } 
        #endregion

        #region Closed method

        /// <summary>
        /// GetElementsByTagName searches all descendants, not just direct children, so a nested
        /// handler or timeout also passes this check.
        /// </summary>
        private List<string> CheckXmlNodeForRequiredElements()
        {
            var results = new List<string>();

            // name must be an attribute, while handler and timeout must be elements.
            if(!xmlNode.HasAttribute("name"))
            {
                results.Add("name");
            }

            if(xmlNode.GetElementsByTagName("handler").Count == 0)
            {
                results.Add("handler");
            }

            if(xmlNode.GetElementsByTagName("timeout").Count == 0)
            {
                results.Add("timeout");
            }

            return results;
        }

        private List<string> CheckXmlNodeForIdentifiers()
        {
            var results = new List<string>();

            // Child nodes and attributes are checked in one pass. Text, comment and whitespace
            // children are neither elements nor attributes, so they pass.
            foreach (var node in xmlNode.ChildNodes.Cast<XmlNode>().Concat(xmlNode.Attributes.Cast<XmlNode>()))
            {
                if (node is XmlElement)
                {
                    var element = node as XmlElement;

                    if (element.Name != "fromValue" && element.Name != "toValue" && element.Name != "timeout" && element.Name != "handler" &&
                        element.Name != "asyncHandling" && element.Name != "ignoreErrors")
                    {
                        results.Add(element.Name);
                    }

                    continue;
                }

                if (node is XmlAttribute)
                {
                    var attribute = node as XmlAttribute;

                    // name is the only allowed attribute, so an attribute id="x" is reported as
                    // 'id'.
                    if (attribute.Name != "name")
                    {
                        results.Add(attribute.Name);
                    }
                }
            }

            return results;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Устанавливает свойства, которые требуются для создания конкретной модели.
        /// </summary>
        public void ReadPropertySetting()
        {
            // Without an XML element, the reader properties assigned from outside are used as they
            // are.
            if (xmlNode != null)
            {
                foreach (XmlAttribute attribute in xmlNode.Attributes)
                {
                    if (attribute.Name == "name")
                    {
                        PropertyName = attribute.Value;
                    }
                }

                // Only direct children are read here. If an element repeats, the last one wins.
                foreach (var node in xmlNode.ChildNodes)
                {
                    var element = node as XmlElement;

                    if (element == null)
                    {
                        continue;
                    }

                    if (element.Name == "fromValue")
                    {
                        // fromValue and toValue readers get no fixed type argument, unlike the
                        // other elements.
                        ExpectedToChangeFromValueReader = new ValueReader(element);
                    }

                    if (element.Name == "toValue")
                    {
                        ExpectedToChangeToValueReader = new ValueReader(element);
                    }

                    if(element.Name == "handler")
                    {
                        // The handler name is read at once. A non-string result becomes null
                        // through the as cast.
                        handlerMethodName = new ValueReader(element, typeof (string)).ReadValue() as string;
                    }

                    if (element.Name == "timeout")
                    {
                        // The timeout stays a reader here and is resolved after the loop.
                        TimeoutReader = new ValueReader(element, typeof (int));
                    }

                    if (element.Name == "asyncHandling")
                    {
                        AsyncEventHandlingReader = new ValueReader(element, typeof (bool));
                    }

                    if (element.Name == "ignoreErrors")
                    {
                        // ignoreErrors is read at once. The unboxing cast fails unless ReadValue
                        // returns a bool.
                        IgnoreErrors = (bool) new ValueReader(element, typeof (bool)).ReadValue();
                    }
                }
            }

            // The UnsetValue markers are replaced only when a reader exists, so an absent element
            // leaves the settings' defaults in place.
            if (ExpectedToChangeFromValueReader != null)
            {
                expectedToChangeFromValue = ExpectedToChangeFromValueReader.ReadValue();
            }

            if (ExpectedToChangeToValueReader != null)
            {
                expectedToChangeToValue = ExpectedToChangeToValueReader.ReadValue();
            }

            // TimeoutReader must be set by now. The constructor check ensures it for XML input,
            // but with the parameterless constructor it has to be assigned beforehand. A missing
            // type name defaults to "int".
            if (string.IsNullOrEmpty(TimeoutReader.ValueTypeName))
            {
                TimeoutReader.ValueTypeName = "int";
            }

            var value = TimeoutReader.ReadValue();

            if (value is int)
            {
                pollingTimeout = (int)value;
            }
            else if (value is TimeSpan)
            {
                // A TimeSpan of 2.5 seconds gives 2500. The cast drops fractions of a millisecond.
                pollingTimeout = (int)(((TimeSpan)value).TotalMilliseconds);
            }
            else
            {
                // Any other result type, a string for example, is rejected.
                throw new ArgumentException(string.Format("Invalid argument type: {0} excpected, but {1} given.", typeof(TimeSpan), value.GetType()));
            }

            if (AsyncEventHandlingReader != null)
            {
                if (string.IsNullOrEmpty(AsyncEventHandlingReader.ValueTypeName))
                {
                    // As with the timeout, a missing type name defaults to "bool".
                    AsyncEventHandlingReader.ValueTypeName = "bool";
                }

                asyncEventHandling = (bool) AsyncEventHandlingReader.ReadValue();
            }
        }

        /// <summary>
        /// creates setting object. Which could be used in machtype constructor.
        /// </summary>
        /// <param name="instance">instance of class with handling setting</param>
        /// <returns>PropertyPollerSettings instance</returns>
        public PropertyPollerSettings GetSettingsObject(object instance)
        {
            // An XML-built reader has no PropertyName until ReadPropertySetting has run, so
            // calling this first throws here.
            if (string.IsNullOrEmpty(PropertyName))
            {
                throw new Exception("Имя опрашиваемого свойства должно быть задано");
            }

            // The name-based PropertyPollerSettings constructor throws when the instance's type
            // has no public property by that name.
            var xmlExpectedSettings = new PropertyPollerSettings(instance, PropertyName) { IgnorePropertyReadingFailures = IgnoreErrors };

            // The Timeout setter is internal, so it can be assigned only within this assembly.
            xmlExpectedSettings.Timeout = pollingTimeout;

            // Expected values are assigned only when configured. Otherwise the settings keep their
            // UnspecifiedValue defaults. The setters check the value against the property type: a
            // string value for an int property throws ArgumentException.
            if (!(expectedToChangeFromValue is ValueReader.UnsetValue))
            {
                xmlExpectedSettings.ExpectedChangeFromValue = expectedToChangeFromValue;
            }

            if (!(expectedToChangeToValue is ValueReader.UnsetValue))
            {
                xmlExpectedSettings.ExpectedValue = expectedToChangeToValue;
            }

            xmlExpectedSettings.AsyncHandling = asyncEventHandling;

            return xmlExpectedSettings;
        }

        #endregion
    }
}
