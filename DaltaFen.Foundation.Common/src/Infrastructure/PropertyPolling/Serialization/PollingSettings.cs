/*
 * The XML root that holds the list of property poller readers, each mapped from a "property"
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling.Serialization
{
    [Serializable]
    public class PollingSettings
    {
        [XmlElement("property", typeof(PropertyPollerConfigurationReader))]
        public List<PropertyPollerConfigurationReader> Pollers { get; set; }
    }
}
