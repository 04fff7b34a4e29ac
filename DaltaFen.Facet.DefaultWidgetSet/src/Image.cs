/*
 * Shows an image resource in a WPF Image aligned to the top-left corner. The resource is kept for
 * the getter, while the view receives its converted image source.
 */
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using System.Windows;
using System.Windows.Controls;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class Image : WidgetBase<System.Windows.Controls.Image>, IImageDisplay
  {
    protected ImageResourceBase source;

    public Image(IWidgetRepository repository, string name)
      : base(name, new System.Windows.Controls.Image()
      {
        Name = name,
        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        VerticalAlignment = System.Windows.VerticalAlignment.Top,
      })
    {
    }

    public virtual ImageResourceBase Source
    {
      get { return source; }
      // Null clears the displayed image.
      set
      {
        source = value;
        WidgetControl.Source = value == null ? null : value.AsImageSource();
      }
    }
  }
}
