/*
 * Builds a compiled delegate of the requested type that boxes its arguments into an object array
 * and hands them, with the wrapped delegate, to IMethodInvoker.Invoke.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DaltaFen.Foundation.Common.Utils
{
    /// <summary>
    /// Wraps a delegate in one of the same type whose calls go through an <see cref="IMethodInvoker"/>.
    /// </summary>
    public class DelegateWrapper
    {
        private readonly IMethodInvoker invoker;

        public DelegateWrapper(IMethodInvoker invoker)
        {
            this.invoker = invoker;
        }

        public TDelegate Create<TDelegate>(TDelegate d)
        {
            // The parameters copy the names and types of the delegate type's Invoke signature, so
            // the result can replace d wherever d was used.
            var parameters = typeof(TDelegate).GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            // Expression.Convert boxes value-type arguments, so an int argument reaches the
            // invoker as an object.
            var args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            var call = Expression.Call(Expression.Constant(invoker), typeof(IMethodInvoker).GetMethod("Invoke"),
                                       Expression.Constant(d, typeof(Delegate)), args);
            return Expression.Lambda<TDelegate>(call, parameters).Compile();
        }
    }
}
