/*
 * Runs a method of a bound object, named by Action, after a delay, once or repeatedly, on a WPF
 * dispatcher. Start creates the DispatcherTimer; each tick resolves the name by reflection and
 * invokes the method with the sender.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class FrameTimer
  {
    private DispatcherTimer timer;

    public int Interval
    {
      get;
      private set;
    }

    public bool Repeat
    {
      get;
      private set;
    }

    public string Action
    {
      get;
      private set;
    }

    public FrameTimer(int interval, string action, bool repeat)
    {
      Action = action;
      Repeat = repeat;
      // Zero or negative intervals become 1 ms; for example, -5 gives 1.
      Interval = Math.Max(1, interval);
    }

    public void Start(object bindedObject, Dispatcher dispatcher, object sender)
    {
      // Restarting replaces any running timer, so repeated shows never stack timers.
      if (timer != null)
      {
        timer.Stop();
        timer = null;
      }

      timer = new DispatcherTimer(TimeSpan.FromMilliseconds(Interval), DispatcherPriority.DataBind, (o, e) => OnTimer(bindedObject, sender), dispatcher);
      timer.Start();
    }

    private void OnTimer(object bindedObject, object sender)
    {
      // A one-shot timer stops before invoking, so the action may call Start again.
      if (!Repeat)
      {
        timer.Stop();
        timer = null;
      }

      MethodInfo eventMethodInfo = bindedObject.GetType().GetMethod(Action);
      if (eventMethodInfo != null)
      {
        eventMethodInfo.Invoke(bindedObject, new object[] { sender });
      }
    }

    public void Stop()
    {
      if (timer != null)
      {
        timer.Stop();
        timer = null;
      }
    }
  }
}
