/*
 * Collects named getters and operations, each with a description and an availability predicate.
 * UpdateProperties calls them and pushes the results into a private Properties instance inside one
 * BeginUpdate/EndUpdate batch. GetProperties and GetProperty therefore return values as of the
 * last UpdateProperties call. Before the first call they return an empty array and the invalid
 * placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DaltaFen.Foundation.Common.Infrastructure;
using LoggingFoundation;

namespace DaltaFen.Foundation.ServiceInterface
{
    public class PropertyController
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// For each name: First gives the current value as text, Second is the description, and
        /// Third decides whether the entry is published on this pass. Registering the same name
        /// again replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, Triple<Func<string>, string, Func<bool>>> propertyMapping =
            new Dictionary<string, Triple<Func<string>, string, Func<bool>>>();

        private readonly Dictionary<string, Triple<Action, string, Func<bool>>> operationMapping =
            new Dictionary<string, Triple<Action, string, Func<bool>>>();

        private readonly Properties properties = new Properties();
        private readonly object syncObj = new object();

        public void RegisterProperty(string name, Func<object> getValue)
        {
            // If no description is given, the name doubles as the description.
            RegisterProperty(name, getValue, name, () => true);
        }

        public void RegisterProperty(string name, Func<object> getValue, string description)
        {
            RegisterProperty(name, getValue, description, () => true);
        }

        public void RegisterProperty(string name, Func<object> getValue, Func<bool> isAvailable)
        {
            RegisterProperty(name, getValue, name, isAvailable);
        }

        public void RegisterProperty(string name, Func<object> getValue, string description, Func<bool> isAvailable)
        {
            // Null values are shown as the text "null".
            Func<string> getStringValue = () =>
            {
                var value = getValue();
                return value != null ? value.ToString() : "null";
            };
            // The value is later passed as a string, so every registered property is published
            // with StringMeta. For example, a getter returning 42 gives Value "42" and Meta
            // "string".
            propertyMapping[name] = Triple.Create(getStringValue, description, isAvailable);
        }

        public void RegisterOperation(string name, Action operation)
        {
            RegisterOperation(name, operation, name, () => true);
        }

        public void RegisterOperation(string name, Action operation, string description)
        {
            RegisterOperation(name, operation, description, () => true);
        }

        public void RegisterOperation(string name, Action operation, string description, Func<bool> isAvailable)
        {
            operationMapping[name] = Triple.Create(operation, description, isAvailable);
        }

        public Property[] GetProperties()
        {
            lock (syncObj)
            {
                return properties.ToArray();
            }
        }

        public Property GetProperty(string name)
        {
            lock (syncObj)
            {
                return properties[name];
            }
        }

        public void InvokeOperation(string operationName)
        {
            // An operation can be invoked only after UpdateProperties has published it; until then
            // this throws a KeyNotFoundException.
            properties.InvokeOperations(operationName);
        }

        public void UpdateProperties()
        {
            lock (syncObj)
            {
                try
                {
                    properties.BeginUpdate();
                    try
                    {
                        foreach (var mapping in propertyMapping)
                        {
                            var registration = mapping.Value;
                            // When the predicate is false, the entry is skipped rather than marked
                            // unavailable, so a property published earlier keeps its last value.
                            if (registration.Third())
                            {
                                properties.UpdateProperty(registration.First(), mapping.Key, registration.Second);
                                properties.SetPropertyAvailability(mapping.Key, true);
                            }
                        }

                        foreach (var mapping in operationMapping)
                        {
                            var registration = mapping.Value;
                            if (registration.Third())
                            {
                                // Passing the Action selects the operation overload, so the entry
                                // is stored with MethodMeta.
                                properties.UpdateProperty(registration.First, mapping.Key, registration.Second);
                                properties.SetPropertyAvailability(mapping.Key, true);
                            }
                        }
                    }
                    finally
                    {
                        // finally restores the batch depth to zero even if a getter or predicate
                        // throws; changes collected before the exception are still published.
                        properties.EndUpdate();
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged and not rethrown, and the entries after the failing one
                    // are not refreshed on this pass.
                    log.Error("Не удалось обновить свойства", e);
                }
            }
        }
    }
}
