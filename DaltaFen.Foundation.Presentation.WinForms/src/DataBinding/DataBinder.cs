using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class DataBinder<TModel>
    {
        public string Property { get; private set; }
        public ControlBinder<TModel> Binder { get; private set; }
        public DataBindings Bindings { get; private set; }

        public DataBinder(string property, ControlBinder<TModel> binder, DataBindings bindings)
        {
            Property = property;
            Binder = binder;
            Bindings = bindings;
        }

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

        public ControlBinder<TModel> To(RichTextBox box1)
        {
            var textPropertyBinding = new TextPropertyBinding<TModel>(box1, Property, Binder.Model);
            return Bind(textPropertyBinding);
        }

        public ControlBinder<TModel> To(ComboBox box1)
        {
            var b = new ComboBoxBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> To(DateTimePicker box1)
        {
            var b = new DatePickerBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> ToItemsOf(ComboBox box1)
        {
            var b = new ComboBoxItemsBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> ToNullable(DateTimePicker box1)
        {
            var b = new DatePickerNullableBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> To(NumericUpDown box1)
        {
            var b = new NumBoxBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> To(CheckBox box1)
        {
            var b = new CheckBoxBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> ToEnablinessOf(Control box1)
        {
            var b = new ControlEnablinessBinding<TModel>(box1, Property, Binder.Model);
            return Bind(b);
        }

        public ControlBinder<TModel> To(PictureBox pb)
        {
            var b = new PictureBoxBinding<TModel>(pb, Property, Binder.Model);
            return Bind(b);
        }

        private ControlBinder<TModel> Bind(IControlBinding controlBinding)
        {
            controlBinding.Bind();
            Bindings.AddBinding(controlBinding);
            return Binder;
        }
    }
}
