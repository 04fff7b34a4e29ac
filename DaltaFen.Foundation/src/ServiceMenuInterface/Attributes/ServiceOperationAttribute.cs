/*
 * Marks a public method for Properties.GetServiceProperties to expose as an operation; both values
 * are fixed by the constructor, and the one-argument form sets Availability to true.
 */
using System;

namespace DaltaFen.Foundation.ServiceMenuInterface.Attributes
{
    public class ServiceOperationAttribute : Attribute
    {
        public string Description { get; private set; }
        public bool Availability { get; private set; }

        public ServiceOperationAttribute(string description)
        {
            Description = description;
            Availability = true;
        }

        public ServiceOperationAttribute(string description, bool availability)
        {
            Description = description;
            Availability = availability;
        }
    }
}
