/*
 * Helpers that find a named child widget, cast it to the widget interface they need and act on it.
 * A child that is missing or of another type is skipped silently; in the first RenderTemplatedText
 * overload, the skip happens in the ITextDisplay overload it calls. Templated rendering keeps the
 * raw template in the widget's Tag, so every render starts from that template.
 */
using System;

using DaltaFen.Facet.WidgetInterface.Resources;

namespace DaltaFen.Facet.WidgetInterface
{
    public static class WidgetExtensions
    {
        public static void RenderTemplatedText(this IWidget widget, string elementName,
                                               Func<string, string> templateProcessor)
        {
            // A null display is passed on, and the extension method it calls checks for it.
            var display = widget.GetChildWidget(elementName) as ITextDisplay;
            display.RenderTemplatedText(templateProcessor);
        }

        public static void RenderTemplatedText(this ITextDisplay display, Func<string, string> templateProcessor)
        {
            if (display.IsNull())
            {
                return;
            }

            // The first call copies the current Text into Tag, and later calls read the template
            // from Tag, so the processor never sees text it already rendered. A Tag holding a
            // value that is not a string is overwritten this way. Example: Text "Hi {0}" is stored
            // and the processed result is shown; the next call processes "Hi {0}" again.
            var rawText = display.Tag as string;
            if (rawText.IsNull())
            {
                rawText = display.Text ?? string.Empty;
                display.Tag = rawText;
            }
            display.Text = templateProcessor(rawText);
        }

        public static void SetRenderedText(this IWidget widget, string elementName, object value)
        {
            var display = widget.GetChildWidget(elementName) as ITextDisplay;
            if (display.IsNotNull())
            {
                display.RenderTextFrom(value);
            }
        }

        public static void SetRenderedText(this IWidget widget, string elementName, params object[] value)
        {
            // Passes the array on, so the RenderTextFrom overload for several values is chosen.
            var display = widget.GetChildWidget(elementName) as ITextDisplay;
            if (display.IsNotNull())
            {
                display.RenderTextFrom(value);
            }
        }

        public static void RenderText(this IWidget widget, string elementName, object value)
        {
            // Behaves the same as the single-value SetRenderedText.
            var display = widget.GetChildWidget(elementName) as ITextDisplay;
            if (display.IsNotNull())
            {
                display.RenderTextFrom(value);
            }
        }

        public static void SetVisibility(this IWidget widget, string elementName, bool value)
        {
            var child = widget.GetChildWidget(elementName);
            if (child.IsNotNull())
            {
                child.Visible = value;
            }
        }

        public static void SetEnabliness(this IWidget widget, string elementName, bool value)
        {
            // Only IClickable children are enabled or disabled; others are skipped.
            var button = widget.GetChildWidget(elementName) as IClickable;
            if (button.IsNotNull())
            {
                button.Enabled = value;
            }
        }

        /// <summary>
        /// Accepts only ImageResource, not other ImageResourceBase kinds.
        /// </summary>
        public static void SetImage(this IWidget widget, string elementName, ImageResource image)
        {
            var display = widget.GetChildWidget(elementName) as IImageDisplay;
            if (display.IsNotNull())
            {
                display.Source = image;
            }
        }
    }
}
