/*
 * Widget that shows text, set directly or rendered from one value or several.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface ITextDisplay : IWidget, IDisposable
    {
        string Text { get; set; }
        void RenderTextFrom(object value);
        void RenderTextFrom(params object[] value);
    }
}
