/*
 * A content widget with a background image, an optional sound played each time it is shown, and an
 * optional FrameTimer. OnShown plays the sound and then starts the timer against the bound object
 * on the view's dispatcher; UnbindObject stops the timer.
 */
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class Frame : ContentWidget<FrameView>
  {
    private ImageResourceBase backgroundimage;
    private string showSound;
    private SoundPlayer showSoundPlayer;

    public Frame(IWidgetRepository repository, string name)
      : base(name, new FrameView
      {
        Name = name,
      })
    {
      this.Dimentions = new Size(0, 0);
      this.Position = new Point(0, 0);
    }

    public Frame(string name)
      : this(null, name)
    {

    }

    public Frame(string name, FrameView view)
      : base(name, view)
    {

    }

    public virtual ImageResourceBase BackgroundImage
    {
      get { return backgroundimage; }
      set
      {
        backgroundimage = value;
        WidgetControl.Background = value == null ? null : new ImageBrush(value.AsImageSource());
      }
    }

    /// <summary>
    /// A relative path is resolved against the current working directory. The file is checked
    /// before the old player is disposed, and Load reads it synchronously here rather than when the
    /// frame is shown. A null or empty value just drops the player.
    /// </summary>
    public string ShowSound
    {
      get
      {
        return showSound;
      }
      set
      {
        string fullname = null;

        if (!string.IsNullOrEmpty(value))
        {
          fullname = Path.GetFullPath(value);

          if (!File.Exists(fullname))
          {
            throw new FileNotFoundException("Не найден звуковой файл '" + value + "' по полному адресу '" + fullname + "'");
          }
        }

        showSound = value;

        if (showSoundPlayer != null)
        {
          showSoundPlayer.Dispose();
          showSoundPlayer = null;
        }

        if (fullname != null)
        {
          showSoundPlayer = new SoundPlayer(fullname);
          showSoundPlayer.Load();
        }
      }
    }

    public override void OnShown()
    {
      base.OnShown();

      if (showSoundPlayer != null)
      {
        // Play starts asynchronously, and any exception it throws is swallowed so a bad sound
        // cannot stop the frame from showing.
        try
        {
          showSoundPlayer.Play();
        }
        catch
        {
        }
      }

      if (BindedObject != null && Timer != null)
      {
        Timer.Start(BindedObject, WidgetControl.Dispatcher, this);
      }
    }

    public override void UnbindObject()
    {
      base.UnbindObject();
      if (Timer != null)
      {
        Timer.Stop();
      }
    }

    public FrameTimer Timer
    {
      get; set;
    }
  }
}
