/*
 * Binds a DateTimePicker to a nullable date property by hand, using the picker's Checked state to
 * mean a date is present: control changes are written through reflection, and model changes come
 * back through INotifyPropertyChanged when the model supports it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class DatePickerNullableBinding<TypeToBindTo> : IControlBinding
    {
        private readonly DateTimePicker control_to_bind_to;
        private readonly string name_of_the_propery_to_bind;
        private readonly TypeToBindTo instance_of_the_object_to_bind_to;
        /// <summary>
        /// Looked up once by name; the model type needs a public property of that name.
        /// </summary>
        private readonly PropertyInfo property;

        public DatePickerNullableBinding(DateTimePicker control_to_bind_to, string name_of_the_propery_to_bind, TypeToBindTo instance_of_the_object_to_bind_to)
        {
            this.control_to_bind_to = control_to_bind_to;
            this.name_of_the_propery_to_bind = name_of_the_propery_to_bind;
            this.instance_of_the_object_to_bind_to = instance_of_the_object_to_bind_to;
            property = typeof(TypeToBindTo).GetProperty(this.name_of_the_propery_to_bind);
        }

        public void Bind()
        {
            control_to_bind_to.ValueChanged += OnValueChanged;
            if (instance_of_the_object_to_bind_to is INotifyPropertyChanged)
            {
                (instance_of_the_object_to_bind_to as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            }

            UpdateValue();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == name_of_the_propery_to_bind)
            {
                UpdateValue();
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // A checked picker stores its Value and an unchecked one stores null, e.g. unchecking
            // writes null even though the picker still shows a date.
            if (control_to_bind_to.Checked)
            {
                property.SetValue(instance_of_the_object_to_bind_to, control_to_bind_to.Value, null);
            }
            else
            {
                property.SetValue(instance_of_the_object_to_bind_to, null, null);
            }
        }

        private void UpdateValue()
        {
            // The as cast yields null both for a null property and for any value that is not a
            // DateTime, and both leave the picker unchecked.
            var value = property.GetValue(instance_of_the_object_to_bind_to, null) as DateTime?;

            if (value != null)
            {
                control_to_bind_to.Value = value.Value;
                control_to_bind_to.Checked = true;
            }
            else
            {
                // Value is left as it was; only the check box shows that the date is missing.
                control_to_bind_to.Checked = false;
            }
        }

        public void Dispose()
        {
            control_to_bind_to.ValueChanged -= OnValueChanged;
            if (instance_of_the_object_to_bind_to is INotifyPropertyChanged)
            {
                (instance_of_the_object_to_bind_to as INotifyPropertyChanged).PropertyChanged -= OnPropertyChanged;
            }
        }
    }
}
