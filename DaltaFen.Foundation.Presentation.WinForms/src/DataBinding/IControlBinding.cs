/*
 * One control binding: Bind attaches it and Dispose detaches it.
 */
using System;

namespace DaltaFen.Foundation.Presentation.WinForms.DataBinding
{
    public interface IControlBinding : IDisposable
    {
        void Bind();
    }
}
