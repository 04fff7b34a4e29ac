/*
 * Builds property pollers from configuration, binds each one to a handler method found by name on
 * an event-handler object, and then starts, stops and looks them up as a group. Each configuration
 * entry passes through a reader in a fixed order: ReadPropertySetting, then GetSettingsObject with
 * the event source, then AddPoller with a delegate from GetHandler. The entries come either from
 * the element children of an XML node or from a named config section. The controller keeps the
 * list of pollers and a name-to-PropertyInfo map that the string indexer depends on. The overloads
 * without onException hand the pollers a callback that ignores every exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using DaltaFen.Foundation.Common.Infrastructure.PropertyPolling;
using DaltaFen.Foundation.Common.Infrastructure.Configuration;
using DaltaFen.Foundation.Common.Infrastructure.PropertyPolling.Serialization;

namespace DaltaFen.FrPrinter.Core
{   
	public class PropertyPollingController
	{
        /// <summary>
        /// Holds every poller in the order it was added; several pollers may watch the same
        /// property or target.
        /// </summary>
        private List<PropertyPoller> pollers = new List<PropertyPoller>();
        /// <summary>
        /// Maps a property name to the first PropertyInfo registered under that name; later pollers
        /// whose property has the same name never replace it.
        /// </summary>
        private Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>();

        public void ReadConfiguration(object eventSource, object eventHandler, XmlElement root)
        {
            ReadConfiguration(eventSource, eventHandler, root, error => { });
        }

        public void ReadConfiguration(object eventSource, object eventHandler, XmlElement root, Action<Exception> onException)
        {
            // Only element children count, so text and comment nodes under root are skipped, and
            // each element yields exactly one poller.
            foreach (var element in root.ChildNodes.OfType<XmlElement>())
            {
                var reader = new PropertyPollerConfigurationReader(element);
                // The reader reads its setting before the settings object and handler name are
                // taken from it; Configure keeps the same order.
                reader.ReadPropertySetting();

                PropertyPollerSettings settings = reader.GetSettingsObject(eventSource);
                // If GetHandler throws for one element, the pollers from earlier elements stay
                // added and the later elements are never read.
                AddPoller(settings, GetHandler(eventHandler, reader.HandlerName), onException);
            }
        }

		public void ReadConfiguration(object eventSource, object eventHandler, string configSectionName)
		{
			ReadConfiguration(eventSource, eventHandler, configSectionName, e => {});
		}

        public void ReadConfiguration(object eventSource, object eventHandler, string configSectionName, Action<Exception> onException)
        {
            // The section is read as PollingSettings, whose Pollers collection holds the readers
            // that Configure walks.
            var settings = ConfigurationFetcher.FetchConfigurationSection<PollingSettings>(configSectionName);
            Configure(eventSource, eventHandler, settings, onException);
        }

        public void Configure(object eventSource, object eventHandler, PollingSettings pollingSettings, Action<Exception> onException)
        {
            foreach (PropertyPollerConfigurationReader reader in pollingSettings.Pollers)
            {
                reader.ReadPropertySetting();

                PropertyPollerSettings settings = reader.GetSettingsObject(eventSource);
                AddPoller(settings, GetHandler(eventHandler, reader.HandlerName), onException);
            }
        }

        /// <summary>
        /// Looks up a public method by name on the runtime type of eventHandler and binds it to that same
        /// instance, so the handler runs as an instance method of eventHandler.
        /// </summary>
        private PropertyValueChangedHandler GetHandler(object eventHandler, string name)
        {
            if (eventHandler.GetType().GetMethod(name) == null)
            {
                throw new Exception(string.Format("Method '{0}' in type '{1}' not foun", name, eventHandler.GetType()));
            }

            var methodInfo = eventHandler.GetType().GetMethod(name);

            PropertyValueChangedHandler handler = Delegate.CreateDelegate(typeof(PropertyValueChangedHandler), eventHandler,
                methodInfo) as PropertyValueChangedHandler;

            if (handler == null)
            {
                throw new Exception(string.Format("Unable to create an event handler from method '{0}' of type '{1}'",
                    name, eventHandler.GetType()));
            }

            return handler;
        }

        public void StartAll()
		{
			StartAll(false);
		}
		
		/// <summary>
		/// Pollers that are not Working are always started. Working pollers are started again only
		/// when enforceRestart is true.
		/// </summary>
		public void StartAll(bool enforceRestart)
        {
            foreach (PropertyPoller poller in pollers)
            {
                if (poller.PollerState != PropertyPollerState.Working)
                {
                    poller.Start();
                }
                else if (enforceRestart)
                {
                    poller.Start();
                }
            }
        }

        public void StopAll()
        {
            foreach (PropertyPoller poller in pollers)
            {
                // Only Working pollers are stopped; pollers in any other state are left alone.
                if (poller.PollerState == PropertyPollerState.Working)
                    poller.Stop();
            }
        }

        public IEnumerable<PropertyPoller> Pollers
        {
            // Returns a snapshot array, so callers cannot change the internal list, and pollers
            // added later do not show up in it.
            get { return pollers.ToArray(); }
        }

        public List<PropertyPoller> this[PropertyInfo property]
        {
            get
            {
                // Returns a new list, which is empty when no poller watches the property.
                return pollers.FindAll(poller => poller.Property == property);
            }
        }

        public List<PropertyPoller> this[string propertyName]
        {
            // An unknown name throws KeyNotFoundException. Otherwise the name resolves to the
            // first PropertyInfo stored under it, so pollers on a same-named property of another
            // type are not returned.
            get { return this[properties[propertyName]]; }
        }

        public List<PropertyPoller> this[object target]
        {
            // Both sides are typed object, so targets are matched by reference.
            get { return pollers.FindAll(poller => poller.Target == target); }
        }

        public void AddPoller(PropertyPollerSettings settings,
            PropertyValueChangedHandler handler, Action<Exception> onException)
        {
            PropertyPoller poller = new PropertyPoller(settings, handler, onException);
            pollers.Add(poller);

            // Only the first property seen under a given name is recorded.
            if (!properties.ContainsKey(settings.Property.Name))
            {
                properties.Add(settings.Property.Name, settings.Property);
            }
        }
    }
}
