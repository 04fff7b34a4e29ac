/*
 * Forwards the range, current value and style of a circular progress indicator to a
 * CircleProgressBarView. The view holds all state except the style name, so reads always return
 * what the view currently stores.
 */
using System;
using System.Windows;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using DaltaFen.Facet.DefaultWidgetSet.ProgressBars;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class CircleProgressBar : WidgetBase<DefaultWidgetSet.ProgressBars.CircleProgressBarView>
  {
    private string style;

    public CircleProgressBar(IWidgetRepository repository, string name)
      : this(name)
    {
      
    }

    public CircleProgressBar(string name)
      : base(name, new CircleProgressBarView
      {
        Name = name,
      })
    {
    }

    public double Min
    {
      get { return WidgetControl.ProgressMin.Value; }
      set { WidgetControl.ProgressMin.Value = value; }
    }

    public double Max
    {
      get { return WidgetControl.ProgressMax.Value; }
      set { WidgetControl.ProgressMax.Value = value; }
    }

    public double Value
    {
      get { return WidgetControl.Progress.Value; }
      set { WidgetControl.Progress.Value = value; }
    }

    /// <summary>
    /// The view's SetStyle runs before the name is stored, so if it throws, the getter keeps the
    /// previous style. Before any set, the getter returns null.
    /// </summary>
    public string ProgressStyle
    {
      set
      {
        WidgetControl.SetStyle(value);
        style = value;
      }
      get { return style; }
    }
  }
}
