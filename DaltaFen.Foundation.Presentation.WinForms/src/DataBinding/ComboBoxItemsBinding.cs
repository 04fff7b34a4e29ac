/*
 * Fills a ComboBox's item list from a collection property on the model, and refills it whenever
 * that collection is an IBindingList raising ListChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class ComboBoxItemsBinding<TypeToBindTo> : IControlBinding
    {
        private readonly ComboBox comboBox;
        private readonly TypeToBindTo instance;
        private readonly PropertyInfo property;
        private IEnumerable boundCollection;

        public ComboBoxItemsBinding(ComboBox comboBox, string propertyName, TypeToBindTo instance)
        {
            this.comboBox = comboBox;
            this.instance = instance;
            property = typeof(TypeToBindTo).GetProperty(propertyName);
        }

        public void Bind()
        {
            // The as cast turns a value that is not IEnumerable into null.
            var collection = property.GetValue(instance, null) as IEnumerable;
            // Kept so Dispose unsubscribes from the same list that Bind subscribed to.
            boundCollection = collection;

            if (collection is IBindingList)
            {
                (collection as IBindingList).ListChanged += OnListChanged;
            }
            UpdateList(collection);
        }

        private void UpdateList(IEnumerable items)
        {
            // Every refresh clears and re-adds all items, so one addition to a three-item list
            // ends with four Add calls.
            comboBox.Items.Clear();
            if (items.IsNull())
            {
                return;
            }

            foreach (var item in items)
            {
                comboBox.Items.Add(item);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            // Reads the property again rather than using the sender, so the combo shows whatever
            // collection the property holds now.
            var collection = property.GetValue(instance, null) as IEnumerable;
            UpdateList(collection);
        }


        public void Dispose()
        {
            var collection = boundCollection;

            if (collection is IBindingList)
            {
                (collection as IBindingList).ListChanged -= OnListChanged;
            }
        }
    }
}
