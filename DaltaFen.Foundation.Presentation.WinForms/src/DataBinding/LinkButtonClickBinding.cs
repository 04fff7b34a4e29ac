/*
 * Runs a model action each time a LinkLabel is clicked, until disposed.
 */
using System;
using System.Windows.Forms;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class LinkButtonClickBinding<TypeToBindTo> : IControlBinding
    {
        private readonly LinkLabel button;
        private readonly Func<TypeToBindTo, Action> action;
        private readonly TypeToBindTo instance;

        public LinkButtonClickBinding(LinkLabel button, Func<TypeToBindTo, Action> action, TypeToBindTo instance)
        {
            this.button = button;
            this.action = action;
            this.instance = instance;
        }

        public void Bind()
        {
            // Each Bind adds one more subscription; binding twice runs the action twice per click.
            button.Click += ClickHandler;
        }

        private void ClickHandler(object sender, EventArgs e)
        {
            // The action is fetched from the delegate on every click, not once at bind time.
            action(instance)();
        }

        public void Dispose()
        {
            button.Click -= ClickHandler;
        }
    }
}
