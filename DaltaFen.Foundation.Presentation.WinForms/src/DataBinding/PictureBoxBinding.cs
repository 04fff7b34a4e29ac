/*
 * Shows an image held in a model property in a PictureBox, one way only: the picture is set when
 * bound and, if the model implements INotifyPropertyChanged, again whenever that property is
 * reported changed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class PictureBoxBinding<TypeToBindTo> : IControlBinding
    {
        private readonly PictureBox control_to_bind_to;
        private readonly string name_of_the_propery_to_bind;
        private readonly TypeToBindTo instance_of_the_object_to_bind_to;
        private readonly PropertyInfo property;

        public PictureBoxBinding(PictureBox control_to_bind_to, string name_of_the_propery_to_bind, TypeToBindTo instance_of_the_object_to_bind_to)
        {
            this.control_to_bind_to = control_to_bind_to;
            this.name_of_the_propery_to_bind = name_of_the_propery_to_bind;
            this.instance_of_the_object_to_bind_to = instance_of_the_object_to_bind_to;
            // Resolved once; the model type needs a public property with this name.
            property = typeof(TypeToBindTo).GetProperty(this.name_of_the_propery_to_bind);
        }

        public void Bind()
        {
            if (instance_of_the_object_to_bind_to is INotifyPropertyChanged)
            {
                (instance_of_the_object_to_bind_to as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            }
            // Without INotifyPropertyChanged this first call is the only update the picture ever
            // gets.
            UpdateValue();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == name_of_the_propery_to_bind)
            {
                UpdateValue();
            }
        }

        private void UpdateValue()
        {
            // Values that are not an Image become null, which clears the picture.
            var image = property.GetValue(instance_of_the_object_to_bind_to, null) as Image;
            control_to_bind_to.Image = image;
        }

        public void Dispose()
        {
            if (instance_of_the_object_to_bind_to is INotifyPropertyChanged)
            {
                (instance_of_the_object_to_bind_to as INotifyPropertyChanged).PropertyChanged -= OnPropertyChanged;
            }
        }
    }
}
