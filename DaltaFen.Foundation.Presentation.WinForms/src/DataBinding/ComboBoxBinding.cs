/*
 * Keeps a ComboBox's selected item and a model property in step by hand: selection changes are
 * written to the property through reflection, and, when the model implements
 * INotifyPropertyChanged, changes to that property are pushed back into the selection.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class ComboBoxBinding<TypeToBindTo> : IControlBinding
    {
        private readonly ComboBox comboBox;
        private readonly string propertyName;
        private readonly TypeToBindTo instance;
        private readonly PropertyInfo property;

        public ComboBoxBinding(ComboBox comboBox, string propertyName, TypeToBindTo instance)
        {
            this.comboBox = comboBox;
            this.propertyName = propertyName;
            this.instance = instance;
            // Resolved once here; the type must have a public property of this name, because every
            // handler relies on it.
            property = typeof(TypeToBindTo).GetProperty(this.propertyName);
        }

        public void Bind()
        {
            comboBox.SelectedIndexChanged += OnSelectedItemChanged;

            if (instance is INotifyPropertyChanged)
            {
                (instance as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            }

            // Runs after the handlers are attached, so the control shows the model's current value
            // from the start.
            UpdateValue();
        }

        private void OnSelectedItemChanged(object sender, EventArgs e)
        {
            property.SetValue(instance, comboBox.SelectedItem, null);
        }

        private void UpdateValue()
        {
            var value = property.GetValue(instance, null);
            comboBox.SelectedItem = value;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications for other property names are ignored.
            if (e.PropertyName == propertyName)
            {
                UpdateValue();
            }
        }


        public void Dispose()
        {
            comboBox.SelectedIndexChanged -= OnSelectedItemChanged;

            if (instance is INotifyPropertyChanged)
            {
                (instance as INotifyPropertyChanged).PropertyChanged -= OnPropertyChanged;
            }
        }
    }
}
