/*
 * Contract for reading Style definitions from XML elements or files into StyleSource sets, listing
 * styles, applying one to a widget by name or by instance, and setting or resetting a global style
 * source.
 */
using System.Collections.Generic;
using System.Xml;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IStyleRepository
    {
        string ImportedFile { get; }

        StyleSource ReadStyles(XmlElement node);

        StyleSource ImportFromFile(string filePath);

        IEnumerable<Style> GetStyles();

        void ApplyStyle(string styleName, IWidget widget);

        void ApplyStyle(Style style, IWidget widget);

        void SetGlobalStyle(StyleSource styleSource);

        void ResetGlobalStyle();
    }
}
