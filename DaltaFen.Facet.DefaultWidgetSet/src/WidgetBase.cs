/*
 * Base of the widgets: a named IWidget around its WPF control. The control is anchored top-left;
 * Position becomes its margin and Dimentions its size. SetProperty sets the public property of
 * that name by reflection; the other virtual members do nothing until a widget overrides them.
 */
using System.Windows;
using DaltaFen.Facet.WidgetInterface;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public abstract class WidgetBase<T> : IWidget where T : FrameworkElement
    {
        private Point position;
        private Size dimentions;

        protected WidgetBase(string name, T control)
        {
            Name = name;
            WidgetControl = control;
            control.HorizontalAlignment = HorizontalAlignment.Left;
            control.VerticalAlignment = VerticalAlignment.Top;
        }

        public T WidgetControl { get; private set; }

        public FrameworkElement Control
        {
            get { return WidgetControl; }
        }

        public string Name { get; set; }
        public int ZOrder { get; set; }
        public IWidget Parent { get; set; }
        public object Tag { get; set; }
        public object BindedObject { get; protected set; }
        public WidgetInterface.Style Style { get; set; }

        public Point Position
        {
            get { return position; }
            set
            {
                position = value;
                WidgetControl.Margin = new Thickness(value.X, value.Y, 0, 0);
            }
        }

        public int X
        {
            get { return (int)position.X; }
        }

        public int Y
        {
            get { return (int)position.Y; }
        }

        /// <summary>
        /// A zero side means no fixed size (Frame starts at Size(0, 0)), so the control sizes to
        /// its content.
        /// </summary>
        public Size Dimentions
        {
            get { return dimentions; }
            set
            {
                dimentions = value;
                WidgetControl.Width = value.Width > 0 ? value.Width : double.NaN;
                WidgetControl.Height = value.Height > 0 ? value.Height : double.NaN;
            }
        }

        public int Height
        {
            get { return (int)dimentions.Height; }
        }

        public int Width
        {
            get { return (int)dimentions.Width; }
        }

        public bool Visible
        {
            get { return WidgetControl.Visibility == Visibility.Visible; }
            set { WidgetControl.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public virtual void BindObject(object obj)
        {
            BindedObject = obj;
        }

        public virtual void UnbindObject()
        {
            BindedObject = null;
        }

        public virtual void SetProperty(string name, object value)
        {
            GetType().GetProperty(name).SetValue(this, value, null);
        }

        public virtual IWidget GetChildWidget(string name)
        {
            return null;
        }

        public virtual bool OnKeyDown(int code, bool shift, bool alt, bool ctrl)
        {
            return false;
        }

        public virtual void OnShown()
        {
        }

        public void Dispose()
        {
        }
    }
}
