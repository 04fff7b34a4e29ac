/*
 * Widget whose displayed image is read and set as an ImageResourceBase.
 */
using System;

using DaltaFen.Facet.WidgetInterface.Resources;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IImageDisplay : IWidget, IDisposable
    {
        ImageResourceBase Source { get; set; }
    }
}
