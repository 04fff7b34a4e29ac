/*
 * Shows text in a row of cells, one character per cell, with an optional background image for the
 * cells. Setting Text, PasswordChar, Alignment, IntervalsPattern or the obsolete Font re-renders:
 * RenderText masks the text if needed, asks GetCellText for each cell and hands the array to the
 * view. The number of cells equals the number of intervals in the pattern. Font and color settings
 * go straight to the view.
 */
using System;
using System.Drawing;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using System.Windows.Media;
using System.Windows;
using Brush = System.Windows.Media.Brush;
using SysColor = System.Drawing.Color;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class NumBox : WidgetBase<NumBoxView>, ITextDisplay
  {
    private IntervalsContainer intervals;
    private ImageResourceBase cellImage;
    private Font font;
    private SysColor fontcolor;
    private string passwordChar;

    public NumBox(string name)
      : this(null, name)
    {
    }

    private string text = string.Empty;
    private Alignment alignment = Alignment.Right;

    public NumBox(IWidgetRepository repository, string name)
      : base(name, new NumBoxView
      {
        Name = name,
      })
    {
      // The container must exist before the setters below run, since several of them call
      // RenderText. With the empty pattern, it renders zero cells.
      intervals = new IntervalsContainer(string.Empty);

      CellImage = null;
      CellWidth = 0;
      CellHeight = 0;
      // Overrides the field's Right default, so a new box is left-aligned.
      Alignment = Alignment.Left;
      FontFamily = "Arial";
      FontSize = 21;
      FontColor = System.Drawing.Color.Black;
      Text = string.Empty;
    }

    public ImageResourceBase CellImage
    {
      get { return cellImage; }
      set
      {
        cellImage = value;
        if (value != null)
        {
          WidgetControl.SetCellImage(value.AsImageSource());
        }
        else
        {
          WidgetControl.SetCellImage(null);
        }
      }
    }

    public int CellWidth
    {
      get { return WidgetControl.CellWidth.Value; }
      set { WidgetControl.CellWidth.Value = value; }
    }

    public int CellHeight
    {
      get { return WidgetControl.CellHeight.Value; }
      set { WidgetControl.CellHeight.Value = value; }
    }

    public string IntervalsPattern
    {
      get { return intervals.Pattern; }
      set
      {
        // The view receives the new container before the text is split again over its cells.
        intervals = new IntervalsContainer(value);

        WidgetControl.SetIntervals(intervals);
        RenderText();
      }
    }

    public string Text
    {
      get { return text; }
      set
      {
        text = value;
        RenderText();
      }
    }

    public void RenderTextFrom(object value)
    {
      // HasDefaultValue chooses between NullFormat and Format; both are applied to the value
      // through F.
      if (value.HasDefaultValue())
      {
        string format = NullFormat ?? "<NullFormat> is not defined";
        Text = format.F(value);
      }
      else
      {
        string format = Format ?? "<Format> is not defined";
        Text = format.F(value);
      }
    }

    /// <summary>
    /// A null array shows NullFormat itself, unformatted; otherwise the whole array goes to F with
    /// Format. When a format is unset, its placeholder message becomes the displayed text.
    /// </summary>
    public void RenderTextFrom(params object[] value)
    {
      if (value.IsNull())
      {
        Text = NullFormat ?? "<NullFormat> is not defined";
      }
      else
      {
        string format = Format ?? "<Format> is not defined";
        Text = format.F(value);
      }
    }

    public string Format
    {
      get;
      set;
    }

    public string PasswordChar
    {
      get
      {
        return passwordChar;
      }
      set
      {
        passwordChar = value;
        RenderText();
      }
    }

    public string NullFormat
    {
      get;
      set;
    }

    public Alignment Alignment
    {
      get { return alignment; }
      set
      {
        alignment = value;
        RenderText();
      }
    }

    [Obsolete("Use FontSize, FontFamily, FontWeight and FontStyle instead")]
    public System.Drawing.Font Font
    {
      get { return font; }
      set
      {
        if (font != null && font != value)
        {
          font.Dispose();
        }

        font = value;

        WidgetControl.TextFontSize.Value = font.GetSize();
        WidgetControl.TextFontFamily.Value = font.GetFamily();
        WidgetControl.TextFontStyle.Value = font.GetStyle();
        WidgetControl.TextFontWeight.Value = font.GetWeight();

        RenderText();
      }
    }

    public SysColor FontColor
    {
      get { return fontcolor; }
      set
      {
        fontcolor = value;
        WidgetControl.SetColor(value.ToMediaColor());
      }
    }

    public double FontSize
    {
      get { return WidgetControl.TextFontSize; }
      set { WidgetControl.TextFontSize.Value = value; }
    }

    public string FontFamily
    {
      get { return WidgetControl.TextFontFamily.Value.Source; }
      set { WidgetControl.TextFontFamily.Value = new System.Windows.Media.FontFamily(value); }
    }

    public System.Windows.FontWeight FontWeight
    {
      get { return WidgetControl.TextFontWeight; }
      set { WidgetControl.TextFontWeight.Value = value; }
    }

    public System.Windows.FontStyle FontStyle
    {
      get { return WidgetControl.TextFontStyle; }
      set { WidgetControl.TextFontStyle.Value = value; }
    }

    private void RenderText()
    {
      RenderText(text);
    }

    private void RenderText(string txt)
    {
      if (intervals == null)
      {
        return;
      }

      // Only the first character of PasswordChar is used: "*" with text "1234" renders "****". The
      // masked text has the same length, so cell placement is unchanged.
      if (passwordChar.IsNotNullNorEmpty() && txt.IsNotNullNorEmpty())
      {
        txt = new string(passwordChar[0], txt.Length);
      }

      var texts = new string[intervals.Count];
      for (int i = 0; i < intervals.Count; i++)
        texts[i] = GetCellText(i, txt, alignment, intervals);

      WidgetControl.SetText(texts);
    }

    /// <summary>
    /// With Alignment.Left the text fills from cell 0. Any other alignment shifts it right by
    /// offset = cell count minus text length, so with 4 cells "12" fills cells 2 and 3. Longer text
    /// loses characters: left keeps "1234" of "123456", while right gives offset -2 and keeps
    /// "3456". Cells without a character get an empty string.
    /// </summary>
    private static string GetCellText(int index, string text, Alignment alignment, IntervalsContainer intervals)
    {
      if (text.IsNotNullNorEmpty())
      {
        int offset = 0;
        if (alignment != Alignment.Left)
          offset = intervals.Count - text.Length;

        if (index >= offset && index < text.Length + offset)
          return Convert.ToString(text[index - offset]);
      }

      return string.Empty;
    }
  }
}
