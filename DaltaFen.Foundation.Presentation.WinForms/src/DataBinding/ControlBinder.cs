/*
 * Entry point of a fluent binding chain for one model: Property picks a member by expression and
 * Action picks a command, each handing back a builder that shares the same DataBindings.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class ControlBinder<TModel>
    {
        public DataBindings Bindings { get; private set; }
        public TModel Model { get; private set; }

        public ControlBinder(TModel model, DataBindings bindings)
        {
            Bindings = bindings;
            Model = model;
        }

        public DataBinder<TModel> Property<TProperty>(Expression<Func<TModel, TProperty>> expr)
        {
            // Only the member name from the expression body is kept.
            return new DataBinder<TModel>(StaticReflection.GetMemberName(expr.Body), this, Bindings);
        }

        public ActionBinder<TModel> Action(Func<TModel, Action> action)
        {
            return new ActionBinder<TModel>(action, this, Bindings);
        }
    }
}
