/*
 * A hosting control that places child elements on a canvas and stacks them by Panel z-index.
 * AddChild sets the z-index even for an element that is already present, so adding it again with a
 * new level restacks it. RemoveChild ignores elements it does not hold, and IsShown reports
 * whether an element is on the canvas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaltaFen.Facet.WidgetInterface;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public partial class FrameView : UserControl, IHostingControl
    {
        public FrameView()
        {
            InitializeComponent();
        }

        public IEnumerable<FrameworkElement> GetChildren()
        {
            return canvas.Children.OfType<FrameworkElement>();
        }

        public void AddChild(FrameworkElement element, int zOrder)
        {
            Panel.SetZIndex(element, zOrder);
            if (canvas.Children.Contains(element))
            {
                return;
            }
            canvas.Children.Add(element);
        }

        public void RemoveChild(FrameworkElement element)
        {
            if (!canvas.Children.Contains(element))
            {
                return;
            }
            canvas.Children.Remove(element);
        }

        public bool IsShown(FrameworkElement widget)
        {
            return canvas.Children.Contains(widget);
        }
    }
}
