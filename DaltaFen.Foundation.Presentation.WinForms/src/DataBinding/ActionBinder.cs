/*
 * A step in a fluent binding chain: it holds a model-to-action factory, and ToClickOf wraps a
 * button or link label in a click binding, attaches it, records it in Bindings and returns the
 * ControlBinder so the chain can go on.
 */
using System;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class ActionBinder<TModel>
    {
        public Func<TModel, Action> Action { get; private set; }
        public ControlBinder<TModel> Binder { get; private set; }
        public DataBindings Bindings { get; private set; }

        public ActionBinder(Func<TModel, Action> action, ControlBinder<TModel> binder, DataBindings bindings)
        {
            Action = action;
            Binder = binder;
            Bindings = bindings;
        }

        public ControlBinder<TModel> ToClickOf(Button button)
        {
            var binding = new ButtonClickBinding<TModel>(button, Action, Binder.Model);
            return Bind(binding);
        }

        public ControlBinder<TModel> ToClickOf(LinkLabel button)
        {
            var binding = new LinkButtonClickBinding<TModel>(button, Action, Binder.Model);
            return Bind(binding);
        }

        private ControlBinder<TModel> Bind(IControlBinding propertyBinder)
        {
            // Bind runs before AddBinding, so if attaching throws, the binding is never recorded.
            propertyBinder.Bind();
            Bindings.AddBinding(propertyBinder);
            return Binder;
        }
    }
}
