/*
 * Describes what gets registered with the broker: exposed interface names, soft dependency names,
 * metadata, availability, bus name and path, and the callback for interest changes.
 */
using System.Collections.Generic;

namespace DaltaFen.ServiceBroker
{
    /// <summary>
    /// interfaceName is the dependency interface concerned and entryId is the other party's broker
    /// entry id.
    /// </summary>
    public delegate void InterestChanged(bool state, string interfaceName, int entryId);

    public interface IServiceEntry
    {
        InterestChanged OnInterestChanged { get; }

        IEnumerable<string> Interfaces { get; }

        IEnumerable<string> SoftDependencies { get; }

        IDictionary<string, string> Meta { get; }

        bool IsAvailable { get; }
        string BusName { get; }
        string BusPath { get; }
    }
}
