/*
 * Cache entry pairing a Property with the Action that runs it; the Action is null for value
 * entries.
 */
using System;

namespace DaltaFen.Foundation.ServiceInterface
{
    public class PropertiesItem
    {
        public Property Property;
        public Action Action;

        public PropertiesItem(Property property, Action action)
        {
            Property = property;
            Action = action;
        }
    }
}
