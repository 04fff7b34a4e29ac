/*
 * Holds one named style parsed from an XML element, whose child elements are its property
 * definitions keyed by element name. A style can name a parent in its extends attribute.
 * Initialize looks that parent up in a given StyleSource, falls back to the source the style was
 * built with, and lays the style's own properties over the parent's. Apart from the XML
 * properties, a style keeps a cache of arbitrary objects per property through
 * Get/SetPropertyValue, and a merge with a parent trims that cache to the keys the style defines
 * itself.
 */
using System.Collections.Generic;
using System.Xml;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Facet.WidgetInterface
{
    public class Style
    {
        /// <summary>
        /// Cache of arbitrary objects keyed by property name; MergeProperties replaces it whenever
        /// a parent exists.
        /// </summary>
        private IDictionary<string, object> propertyValues = new Dictionary<string, object>();

        public static readonly string StyleNameAttribute = "name";
        public static readonly string StyleExtendsAttribute = "extends";

        /// <summary>
        /// The order matters: the name is needed by the parent-lookup error message, and the
        /// defined properties must exist before Initialize merges them.
        /// </summary>
        public Style(XmlElement node, StyleSource styleSource)
        {
            InitialStyleSource = styleSource;
            OriginalNode = node;
            GetName();
            ParseDefinedProperties();
            Initialize(styleSource);
        }

        /// <summary>
        /// Can be called again with another StyleSource to resolve the parent again and rebuild
        /// Properties. The parent's Properties are copied, so a parent that is re-initialized later
        /// is seen only after this style is initialized again.
        /// </summary>
        public void Initialize(StyleSource styleSource)
        {
            this.CurrentStyleSource = styleSource;
            GetParent(styleSource);
            MergeProperties();
        }

        /// <summary>
        /// Resolves again against the source the style was built with.
        /// </summary>
        public void ResetToDefault()
        {
            Initialize(InitialStyleSource);
        }

        public Style Parent { get; private set; }
        public string Name { get; private set; }
        public XmlElement OriginalNode { get; private set; }
        /// <summary>
        /// Base URI of the XML document that owns the node; StyleSource compares it for imported
        /// styles.
        /// </summary>
        public string FilePath { get { return OriginalNode.OwnerDocument.BaseURI; } }

        public IEnumerable<KeyValuePair<string, XmlElement>> DefinedProperties { get; private set; }
        public IEnumerable<KeyValuePair<string, XmlElement>> Properties { get; private set; }
        public bool IsImported { get; set; }
        public StyleSource InitialStyleSource { get; private set; }
        public StyleSource CurrentStyleSource { get; private set; }

        private void GetName()
        {
            // Throws ApplicationException when the name attribute is missing.
            if (OriginalNode.Attributes[StyleNameAttribute] == null)
            {
                throw new System.ApplicationException("У стиля не задан обязательный атрибут [name]");
            }
            Name = OriginalNode.Attributes[StyleNameAttribute].InnerText;
        }

        private void GetParent(StyleSource styleSource)
        {
            // Without an extends attribute, Parent keeps whatever value it already has.
            if (OriginalNode.Attributes[StyleExtendsAttribute] == null) return;
            string parentName = OriginalNode.Attributes[StyleExtendsAttribute].InnerText;
            // The given source wins over the original one. If neither holds the named style,
            // construction or Initialize fails with ApplicationException.
            Parent = styleSource.GetStyle(parentName) ?? InitialStyleSource.GetStyle(parentName);
            if (Parent == null)
            {
                throw new System.ApplicationException("Не найден стиль " + parentName + " расширяемый стилем " + Name);
            }
        }

        private void ParseDefinedProperties()
        {
            var properties = new Dictionary<string, XmlElement>();
            foreach (XmlElement property in XmlHelper.GetElements(OriginalNode))
            {
                // When element names repeat, the last element wins.
                properties[property.Name] = property;
            }
            DefinedProperties = properties;
        }

        /// <summary>
        /// The parent's properties go in first and the style's own overwrite them. Example: parent
        /// {Font, Color} and own {Color, Width} give Font from the parent and Color and Width from
        /// this style, and cached values survive only for Color and Width.
        /// </summary>
        private void MergeProperties()
        {
            if (Parent == null)
            {
                // A style with no parent reports its original source as current, whatever source
                // Initialize was given, and keeps its cache untouched.
                CurrentStyleSource = InitialStyleSource;
                Properties = DefinedProperties;
                return;
            }
            var primitiveProperties = new Dictionary<string, XmlElement>();
            var keptPropertyValues = new Dictionary<string, object>();
            foreach (var property in Parent.Properties)
            {
                primitiveProperties[property.Key] = property.Value;
            }

            foreach (var property in DefinedProperties)
            {
                primitiveProperties[property.Key] = property.Value;
                if (propertyValues.ContainsKey(property.Key))
                {
                    keptPropertyValues[property.Key] = propertyValues[property.Key];
                }
            }
            Properties = primitiveProperties;
            propertyValues = keptPropertyValues;
        }

        public bool ContainsProperty(string name)
        {
            // The cast holds because both places that set Properties store a Dictionary.
            return ((Dictionary<string,XmlElement>) Properties).ContainsKey(name);
        }

        public XmlElement PropertyValue(string name)
        {
            // Throws KeyNotFoundException when the property is absent; check ContainsProperty
            // first.
            return ((Dictionary<string, XmlElement>)Properties)[name];
        }

        public override string ToString()
        {
            return Name;
        }

        public object GetPropertyValue(string propertyName)
        {
            // Returns null both for a missing entry and for a stored null.
            if (propertyValues.ContainsKey(propertyName))
            {
                return propertyValues[propertyName];
            }
            return null;
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            propertyValues[propertyName] = value; 
        }
    }
}
