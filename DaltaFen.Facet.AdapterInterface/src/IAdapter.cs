/*
 * Contract for an adapter: Initialize receives the root frame, interface builder and action
 * logger, Start begins its work, and HandlerObject and Widgets expose the object it publishes and
 * the widgets it displays.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using DaltaFen.Facet.AdapterInterface.ActionLogging;
    using DaltaFen.Facet.WidgetInterface;

    public interface IAdapter
    {
        void Initialize(
            IRootFrame rootFrame,
            IInterfaceBuilder interfaceBuilder, 
            IActionLogger actionLogger);

        void Start();

        object HandlerObject
        {
            get;
        }

        IWidget[] Widgets
        {
            get;
        }
    }
}
