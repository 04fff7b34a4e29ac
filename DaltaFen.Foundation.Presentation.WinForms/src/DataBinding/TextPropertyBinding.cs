/*
 * Binds the Text of any control two-way to a named model property through a standard WinForms
 * Binding, which Dispose removes again.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class TextPropertyBinding<TypeToBindTo> : IControlBinding
    {
        private readonly Control control_to_bind_to;
        private readonly string name_of_the_propery_to_bind;
        private readonly TypeToBindTo instance_of_the_object_to_bind_to;
        private Binding binding;

        public TextPropertyBinding(Control control_to_bind_to, string name_of_the_propery_to_bind, TypeToBindTo instance_of_the_object_to_bind_to)
        {
            this.control_to_bind_to = control_to_bind_to;
            this.name_of_the_propery_to_bind = name_of_the_propery_to_bind;
            this.instance_of_the_object_to_bind_to = instance_of_the_object_to_bind_to;
        }

        public void Bind()
        {
            // Throws on a second Bind instead of adding a duplicate Binding.
            if (binding != null)
            {
                throw new InvalidOperationException("Already binded");
            }

            // OnPropertyChanged in both directions pushes each keystroke into the model at once,
            // rather than on leaving the field, and refreshes the text when the source reports a
            // change.
            binding = new Binding("Text", instance_of_the_object_to_bind_to, name_of_the_propery_to_bind)
                          {
                              ControlUpdateMode = ControlUpdateMode.OnPropertyChanged,
                              DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged
                          };
            control_to_bind_to.DataBindings.Add(binding);
        }

        public void Dispose()
        {
            // Only the Binding created by Bind is removed; other bindings on the control stay.
            control_to_bind_to.DataBindings.Remove(binding);
        }
    }
}
