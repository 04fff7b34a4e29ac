/*
 * Owns a list of bindings and disposes them together; Bind starts a fluent chain that registers
 * into this same collection.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public class DataBindings : IDisposable
    {
        private readonly List<IDisposable> bindings = new List<IDisposable>();

        public void AddBinding(IDisposable binding)
        {
            bindings.Add(binding);
        }

        public ControlBinder<TModel> Bind<TModel>(TModel model)
        {
            return new ControlBinder<TModel>(model, this);
        }

        public void Clear()
        {
            // Disposes in the order added, then empties the list, so calling Clear or Dispose
            // again does nothing.
            foreach (var binding in bindings)
            {
                binding.Dispose();
            }
            bindings.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
