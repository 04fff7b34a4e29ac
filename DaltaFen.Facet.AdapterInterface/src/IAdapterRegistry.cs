/*
 * Receives the outcome of loading each adapter by name: success, or failure with its exception.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;

    public interface IAdapterRegistry
    {
        void AdapterSuccessfulyLoaded(string adapterName);
        void AdapterLoadFailed(string adapterName, Exception exc);
    }
}
