/*
 * Wraps a PressableButton as a clickable widget with images, text styling and keyboard shortcuts.
 * A click in the view and a matching key both go through OnClick, which raises Click and then
 * calls the method named by OnPressEvent on the bound object by reflection. DoClick raises only
 * Click. Image and text properties keep their own values here and push converted copies to the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using Color = System.Drawing.Color;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class Button : WidgetBase<PressableButton>, IClickable
  {
    private ImageResourceBase normalImage;
    private ImageResourceBase pressedImage;
    private ImageResourceBase disabledImage;
    private ImageResourceBase logo;
    private Font textFont;
    private Color textColor;

    public Button(string name)
      : this(null, name)
    {
    }

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check even when nothing has
    /// subscribed.
    /// </summary>
    public event Action<object> Click = delegate { };

    public Button(IWidgetRepository repository, string name) : base(name, new PressableButton() { Name = name })
    {
      WidgetControl.Clicked += OnClick;
      ScanCodes = new List<ScanCode>();
      FontSize = 14;
      TextColor = Color.Black;
    }

    public bool Enabled
    {
      get { return Control.IsEnabled; }
      set { Control.IsEnabled = value; }
    }

    public ImageResourceBase NormalImage
    {
      get { return normalImage; }
      // A null resource clears the view's image; otherwise the view receives the converted image
      // source.
      set
      {
        normalImage = value;
        WidgetControl.NormalImage = value == null ? null : value.AsImageSource();
      }
    }

    public ImageResourceBase PressedImage
    {
      get { return pressedImage; }
      set
      {
        pressedImage = value;
        WidgetControl.PressedImage = value == null ? null : value.AsImageSource();
      }
    }

    public ImageResourceBase DisabledImage
    {
      get { return disabledImage; }
      set
      {
        disabledImage = value;
        WidgetControl.DisabledImage = value == null ? null : value.AsImageSource();
      }
    }

    public ImageResourceBase Logo
    {
      get { return logo; }
      set
      {
        logo = value;
        WidgetControl.LogoImage = value == null ? null : value.AsImageSource();
      }
    }

    [Obsolete("Use FontSize, FontFamily, FontWeight, FontStyle and TextDecorations instead")]
    public Font TextFont
    {
      get { return textFont; }
      // Only size, family, style and weight are copied to the view. Later changes through FontSize
      // or the other font properties do not update the stored Font.
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        textFont = value;

        WidgetControl.FontSize = textFont.GetSize();
        WidgetControl.FontFamily = textFont.GetFamily();
        WidgetControl.FontStyle = textFont.GetStyle();
        WidgetControl.FontWeight = textFont.GetWeight();
      }
    }

    public double FontSize
    {
      get { return WidgetControl.FontSize; }
      set { WidgetControl.FontSize = value; }
    }

    public string FontFamily
    {
      get { return WidgetControl.FontFamily.Source; }
      set { WidgetControl.FontFamily = new System.Windows.Media.FontFamily(value); }
    }

    public System.Windows.FontWeight FontWeight
    {
      get { return WidgetControl.FontWeight; }
      set { WidgetControl.FontWeight = value; }
    }

    public System.Windows.FontStyle FontStyle
    {
      get { return WidgetControl.FontStyle; }
      set { WidgetControl.FontStyle = value; }
    }

    public System.Windows.TextDecorationCollection TextDecorations
    {
      get { return WidgetControl.TextDecorations; }
      set { WidgetControl.TextDecorations = value; }
    }

    public Color TextColor
    {
      get { return textColor; }
      set
      {
        textColor = value;
        WidgetControl.Foreground = new SolidColorBrush(value.ToMediaColor()).FreezeIt();
      }
    }

    public string Text
    {
      get { return WidgetControl.Text; }
      set { WidgetControl.Text = value; }
    }

    /// <summary>
    /// true maps to Visible and false to Collapsed, so hidden text takes no layout space.
    /// </summary>
    public bool TextOverImages
    {
      get { return WidgetControl.TextOverImages == Visibility.Visible; }
      set { WidgetControl.TextOverImages = value ? Visibility.Visible : Visibility.Collapsed; }
    }

    public IList<ScanCode> ScanCodes
    {
      get;
      set;
    }

    public string OnPressEvent
    {
      get;
      set;
    }

    public void DoClick()
    {
      Click(this);
    }

    /// <summary>
    /// A key counts only while the button is visible and enabled and a ScanCode with the same code
    /// and shift, alt and ctrl flags is listed. Returning true tells the caller the key was
    /// handled.
    /// </summary>
    public override bool OnKeyDown(int code, bool shift, bool alt, bool ctrl)
    {
      if (Visible && Enabled && ScanCodes.Contains(new ScanCode(code, shift, alt, ctrl)))
      {
        OnClick();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Click subscribers run first. Then GetMethod looks up a public method with the OnPressEvent
    /// name on the bound object's type and invokes it with the button as its single argument. With
    /// no bound object, an empty name or no such method, only Click fires.
    /// </summary>
    private void OnClick()
    {
      Click(this);
      if (BindedObject.IsNotNull() &&
          OnPressEvent.IsNotNullNorEmpty())
      {
        MethodInfo eventMethodInfo = BindedObject.GetType().GetMethod(OnPressEvent);
        if (eventMethodInfo.IsNotNull())
        {
          eventMethodInfo.Invoke(BindedObject, new object[]{this});
        }
      }
    }
  }
}
