/*
 * Second step of the fluent chain: holds the chosen property name and maps each control type to
 * the binding class that handles it, binding it at once and registering it in the shared
 * DataBindings.
 */
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class DataBinder<TModel>
    {
        /// <summary>
        /// Member name taken from the expression given to ControlBinder.Property; every binding
        /// created here uses it for reflection or for a WinForms Binding.
        /// </summary>
        public string Property { get; private set; }
        public ControlBinder<TModel> Binder { get; private set; }
        public DataBindings Bindings { get; private set; }

        public DataBinder(string property, ControlBinder<TModel> binder, DataBindings bindings)
        {
            Property = property;
            Binder = binder;
            Bindings = bindings;
        }

        /// <summary>
        /// TextBox, Label and RichTextBox all go through TextPropertyBinding, which binds their
        /// Text property.
        /// </summary>
        public ControlBinder<TModel> To(TextBox control)
        {
            var textPropertyBinding = new TextPropertyBinding<TModel>(control, Property, Binder.Model);
            return Bind(textPropertyBinding);
        }

        public ControlBinder<TModel> To(Label control)
        {
            var textPropertyBinding = new TextPropertyBinding<TModel>(control, Property, Binder.Model);
            return Bind(textPropertyBinding);
        }

        public ControlBinder<TModel> To(RichTextBox control)
        {
            var textPropertyBinding = new TextPropertyBinding<TModel>(control, Property, Binder.Model);
            return Bind(textPropertyBinding);
        }

        public ControlBinder<TModel> To(ComboBox control)
        {
            var binding = new ComboBoxBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> To(DateTimePicker control)
        {
            var binding = new DatePickerBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        /// <summary>
        /// Binds the combo's item list rather than its selection; pair it with To(ComboBox) on
        /// another property to get both.
        /// </summary>
        public ControlBinder<TModel> ToItemsOf(ComboBox control)
        {
            var binding = new ComboBoxItemsBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        /// <summary>
        /// Meant for DateTime? properties; the picker's check box stands for whether a value is
        /// present.
        /// </summary>
        public ControlBinder<TModel> ToNullable(DateTimePicker control)
        {
            var binding = new DatePickerNullableBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> To(NumericUpDown control)
        {
            var binding = new NumBoxBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> To(CheckBox control)
        {
            var binding = new CheckBoxBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> ToEnablinessOf(Control control)
        {
            var binding = new ControlEnablinessBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> To(PictureBox control)
        {
            var binding = new PictureBoxBinding<TModel>(control, Property, Binder.Model);
            return Bind(binding);
        }

        /// <summary>
        /// Bind runs before registration, so a binding whose Bind throws is never added to
        /// Bindings; returning Binder lets calls chain, as in model.Bind().Property(m =&gt;
        /// m.Name).To(nameBox).Property(m =&gt; m.Age).To(ageBox).
        /// </summary>
        private ControlBinder<TModel> Bind(IControlBinding controlBinding)
        {
            controlBinding.Bind();
            Bindings.AddBinding(controlBinding);
            return Binder;
        }
    }
}
