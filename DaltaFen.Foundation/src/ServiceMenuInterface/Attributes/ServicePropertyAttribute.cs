/*
 * Marks a public property for Properties.GetServiceProperties to expose as a value entry; both
 * values are fixed by the constructor, and the one-argument form sets Availability to true.
 */
using System;

namespace DaltaFen.Foundation.ServiceMenuInterface.Attributes
{
    public class ServicePropertyAttribute : Attribute
    {
        public string Description { get; private set; }
        public bool Availability { get; private set; }

        public ServicePropertyAttribute(string description)
        {
            Description = description;
            Availability = true;
        }

        public ServicePropertyAttribute(string description, bool availability)
        {
            Description = description;
            Availability = availability;
        }
    }
}
