/*
 * Describes a registered service through its interfaces, description, metadata, dependencies and a
 * state flag. UpdateEntry receives it and GetServiceInfo returns it.
 */
using System.Collections.Generic;

namespace DaltaFen.ServiceBroker.Interface
{
    public class RegistryEntry
    {
        
        public string [] Interfaces;
        public string Description;
        public IDictionary <string, string> Meta;
        public string [] Dependencies;
        public bool State;
        
        public RegistryEntry ()
        {
            InitWithDefaultValues ();
        }

        public RegistryEntry (string [] interfaces)
        {
            InitWithDefaultValues ();
            Interfaces = interfaces;
        }
        
        /// <summary>
        /// Gives every reference field an empty, non-null value, while State keeps its default of
        /// false.
        /// </summary>
        void InitWithDefaultValues ()
        {
            Description  = string.Empty;
            Interfaces   = new string [0];
            Meta         = new Dictionary <string, string> ();
            Dependencies = new string [0];
        }

        
    }
}
