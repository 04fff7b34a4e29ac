/*
 * Core widget contract: a named, z-ordered node in a parent tree that wraps a WPF
 * FrameworkElement. It carries a tag and a bound object, and has a position, size, style and
 * visibility. It finds children by name and receives key presses with modifier flags and a shown
 * notification.
 */
using System;
using System.Windows;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IWidget : IDisposable
    {
        string Name { get; set; }
        int ZOrder { get; set; }
        IWidget Parent { get; set; }
        FrameworkElement Control { get; }
        object Tag { get; set; }
        object BindedObject { get; }
        void BindObject(object obj);
        void UnbindObject();
        void SetProperty(string name, object value);
        Point Position { get; set; }
        int X { get; }
        int Y { get; }
        Size Dimentions { get; set; }
        int Height { get; }
        int Width { get; }
        Style Style { get; set; }
        bool Visible { get; set; }
        IWidget GetChildWidget(string name);
        bool OnKeyDown(int code, bool shift, bool alt, bool ctrl);
        void OnShown();
    }
}
