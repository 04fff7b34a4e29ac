/*
 * Contract with a single Post method that accepts an Action to run.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IFacetSynchronizationContext
    {
        void Post(Action action);
    }
}
