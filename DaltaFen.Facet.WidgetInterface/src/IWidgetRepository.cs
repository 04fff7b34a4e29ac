/*
 * Contract for creating widgets by type name or by generic type under a given widget name, listing
 * the available types and building a widget's full name.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IWidgetRepository
    {
        IEnumerable<Type> AvailableTypes { get; }
        IWidget CreateWidget(string typeName, string widgetName);
        T CreateWidget<T>(string widgetName);
        string GetWidgetFullName(IWidget widget);
    }
}
