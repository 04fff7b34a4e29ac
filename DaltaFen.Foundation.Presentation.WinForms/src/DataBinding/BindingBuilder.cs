/*
 * Starts a fluent binding chain on any object, each call with its own new DataBindings collection.
 */
namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public static class BindingBuilder
    {
        public static ControlBinder<T> Bind<T>(this T object_to_bind_to)
        {
            return new ControlBinder<T>(object_to_bind_to, new DataBindings());
        }
    }
}
