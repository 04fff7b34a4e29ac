/*
 * Widget that owns child widgets, exposed read-only, which can be added with or without a z-level
 * and removed one at a time or all at once.
 */
using System;
using System.Collections.ObjectModel;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IHostingWidget : IWidget, IDisposable
    {
        ReadOnlyCollection<IWidget> Children { get; }
        void AddChild(IWidget child);
        void AddChild(IWidget child, int zLevel);
        void RemoveChild(IWidget child);
        void RemoveChildren();
    }
}
