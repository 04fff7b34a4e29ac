/*
 * Keeps a name-keyed cache of service properties, where each entry is a Property plus, for
 * operations, the Action to run, and reports changes through OnPropertiesChanged. Updates raise
 * the event immediately, one property at a time, unless they fall between BeginUpdate and
 * EndUpdate. Between those calls they collect into one set per name, which the outermost EndUpdate
 * publishes as a single array. Mutating members lock syncObject, but the readers ToArray, the
 * indexer, Contains and InvokeOperations do not. GetServiceProperties builds an instance by
 * reflecting over a service's attribute-marked methods and properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaltaFen.Foundation.ServiceMenuInterface.Attributes;

namespace DaltaFen.Foundation.ServiceInterface
{
    public class Properties
    {
        /// <summary>
        /// Некорректное значение свойства
        /// </summary>
        public const string InvalidMeta = "invalid";
        /// <summary>
        /// Целое число
        /// </summary>
        public const string IntMeta = "int";
        /// <summary>
        /// Длинное целое число
        /// </summary>
        public const string LongMeta = "long";
        /// <summary>
        /// Строка
        /// </summary>
        public const string StringMeta = "string";
        /// <summary>
        /// Дробное число, десятичный формат
        /// </summary>
        public const string DecimalMeta = "decimal";
        /// <summary>
        /// Булевское значение
        /// </summary>
        public const string BoolMeta = "bool";
        /// <summary>
        /// Метод(сервисная операция)
        /// </summary>
        public const string MethodMeta = "method";

        public delegate void PropertyChangedHandler(Property property);

        private readonly object syncObject = new object();

        /// <summary>
        /// Entries are only added or changed in place, never removed, so a Property object handed
        /// out earlier by ToArray or the indexer reflects later updates.
        /// </summary>
        private readonly Dictionary<string, PropertiesItem> cachedProperties = new Dictionary<string,
            PropertiesItem>();

        /// <summary>
        /// Nesting depth of BeginUpdate calls; zero means updates are published immediately.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// Null outside a batch. Keyed by name, so repeated changes to one property within a batch
        /// produce a single entry holding the latest values.
        /// </summary>
        private Dictionary<string, Property> dirtyProperties;
        
        /// <summary>
        /// The no-op initial handler lets the event be raised when nobody has subscribed.
        /// </summary>
        public event PropertiesChangedHandler OnPropertiesChanged = t => { };

        public Property[] ToArray()
        {
            return cachedProperties.Values.Select(t => t.Property).ToArray();
        }

        public Property this[string name]
        {
            get
            {
                // An unknown name yields a new placeholder with empty value and description and
                // InvalidMeta; it is not added to the cache, so Contains stays false.
                if (!cachedProperties.ContainsKey(name))
                    return new Property(name,string.Empty, string.Empty, Properties.InvalidMeta);
                return cachedProperties[name].Property;
            }
        }

        public bool Contains(string propertyName)
        {
            return cachedProperties.ContainsKey(propertyName);
        }

        public void InvokeOperations(string propertyName)
        {
            PropertiesItem item;
            // Only operation entries hold an Action; value entries store null in item.Action.
            if (cachedProperties.TryGetValue(propertyName, out item))
                item.Action.Invoke();
            else
                throw new KeyNotFoundException(string.Format(@"Ключ: {0}, не найден в словаре", propertyName));
        }

        public void BeginUpdate()
        {
            lock (syncObject)
            {
                // Calls may nest. Only the EndUpdate that brings the count from 1 to 0 publishes
                // anything.
                updateCount++;
            }
        }

        /// <summary>
        /// Закончить обновление свойств.
        /// </summary>
        /// <exception cref="ApplicationException">updateCount меньше единицы.</exception>
        public void EndUpdate()
        {
            lock (syncObject)
            {
                // At the outermost level, all collected changes go out in one event, while the
                // lock is still held. Example: Begin, Begin, set "a", End (count 2→1, no event),
                // End (event with ["a"], count 0).
                if (updateCount == 1)
                {
                    if (OnPropertiesChanged != null && dirtyProperties != null)
                        OnPropertiesChanged(dirtyProperties.Values.ToArray());
                    dirtyProperties = null;
                }
                // Calling EndUpdate with no matching BeginUpdate throws here and leaves the count
                // at 0.
                if (updateCount < 1)
                    throw new ApplicationException(@"updateCount меньше единицы!");
                updateCount--;
            }
        }

        public void EndUpdate(bool discardNotification)
        {
            if (discardNotification)
            {
                lock (syncObject)
                {
                    // Unlike the parameterless overload, this checks for an unmatched call before
                    // anything else; at the outermost level it drops the collected changes without
                    // raising the event.
                    if (updateCount < 1)
                        throw new ApplicationException(@"updateCount меньше единицы!");
                    if (updateCount == 1)
                        dirtyProperties = null;
                    updateCount--;
                }
            }
            else
                EndUpdate();
        }

        public void UpdateProperty(bool value, string name)
        {
            // Booleans are stored as the text "1" or "0".
            UpdateProperty(value ? "1" : "0", name, string.Empty, BoolMeta);
        }

        public void UpdateProperty(int value, string name)
        {
            UpdateProperty(value, name, string.Empty, IntMeta);
        }

        public void UpdateProperty(long value, string name)
        {
            UpdateProperty(value, name, string.Empty, LongMeta);
        }

        public void UpdateProperty(string value, string name)
        {
            UpdateProperty(value, name, string.Empty, StringMeta);
        }

        public void UpdateProperty(decimal value, string name)
        {
            // The value is turned into text with ToString, so a decimal uses the current culture's
            // decimal separator.
            UpdateProperty(value, name, string.Empty, DecimalMeta);
        }

        public void UpdateProperty(Action action, string name)
        {
            UpdateProperty(action, name, string.Empty, MethodMeta);
        }

        public void UpdateProperty(Action action, string name, string description)
        {
            UpdateProperty(action, name, description, MethodMeta);
        }

        public void UpdateProperty(string value, string name, string description)
        {
            UpdateProperty(value, name, description, StringMeta);
        }

        /// <summary>
        /// Shared implementation of every public UpdateProperty overload; the meta decides whether
        /// propertyValue is an Action or a value.
        /// </summary>
        private void UpdateProperty(object propertyValue, string propertyName, string propertyDescription, string meta)
        {
            lock (syncObject)
            {
                PropertiesItem newItem;
                Property newProp;
                if (meta == MethodMeta)
                {
                    newProp = new Property(propertyName, string.Empty, propertyDescription, meta);
                    newItem = new PropertiesItem(newProp, (Action) propertyValue);
                }
                else
                {
                    // A null value throws a NullReferenceException here, because ToString is
                    // called on it.
                    newProp = new Property(propertyName, propertyValue.ToString(), propertyDescription, meta);
                    newItem = new PropertiesItem(newProp, null);
                }

                // An empty description means "keep the cached one", so a value-only update does
                // not clear a description set earlier.
                if (propertyDescription != string.Empty)
                {
                    newProp.Description = propertyDescription;
                }
                else if (cachedProperties.ContainsKey(propertyName))
                {
                    newProp.Description = cachedProperties[propertyName].Property.Description;
                }

                // Every new Property starts with Available true, so an update re-enables a
                // property that SetPropertyAvailability had turned off, both in the batch and in
                // the cache.
                if (updateCount > 0)
                {
                    if (dirtyProperties == null)
                        dirtyProperties = new Dictionary<string, Property>();
                    if (!dirtyProperties.ContainsKey(propertyName))
                        dirtyProperties.Add(propertyName, newProp);
                    else
                    {
                        // Later changes in the same batch are copied onto the object stored first,
                        // so subscribers receive one Property per name.
                        dirtyProperties[propertyName].Available = newProp.Available;
                        dirtyProperties[propertyName].Value = newProp.Value;
                        dirtyProperties[propertyName].Description = newProp.Description;
                    }
                }
                else if (OnPropertiesChanged != null)
                {
                    // This event fires before the cache is written below, so a handler that reads
                    // through the indexer still sees the previous value.
                    OnPropertiesChanged(new[] {newProp});
                }
                if (!cachedProperties.ContainsKey(propertyName))
                {
                    cachedProperties.Add(propertyName, newItem);
                }
                else
                {
                    // An existing entry is updated in place and keeps its original Meta. Example:
                    // first set as a string, then UpdateProperty(5, name), gives Value "5" with
                    // Meta still "string". A value update on an operation's name also sets its
                    // Action to null.
                    cachedProperties[propertyName].Action = newItem.Action;
                    cachedProperties[propertyName].Property.Available = newItem.Property.Available;
                    cachedProperties[propertyName].Property.Value = newItem.Property.Value;
                    cachedProperties[propertyName].Property.Description = newItem.Property.Description;
                }
            }
        }

        public void SetPropertyAvailability(string propertyName, bool availability)
        {
            lock (syncObject)
            {
                Property property;
                if (cachedProperties.ContainsKey(propertyName))
                {
                    cachedProperties[propertyName].Property.Available = availability;
                    property = cachedProperties[propertyName].Property;
                }
                else
                {
                    // An unknown name throws; the second argument is the parameter name, filled
                    // with the property's name.
                    throw new ArgumentException(@"Элемент с таким ключом не существует", propertyName);
                }
                if (updateCount != 0)
                {
                    if (dirtyProperties == null)
                        dirtyProperties = new Dictionary<string, Property>();
                    if (dirtyProperties.ContainsKey(propertyName))
                        dirtyProperties[propertyName].Available = availability;
                    else
                        dirtyProperties.Add(propertyName, property);
                }
                else if (cachedProperties.ContainsKey(propertyName))
                {
                    OnPropertiesChanged(new[] {property});
                }
            }
        }

        /// <summary>
        /// Each public method marked with ServiceOperationAttribute becomes an operation invoked
        /// through reflection. Each public property marked with ServicePropertyAttribute becomes an
        /// entry with an empty value and a meta derived from its type. Availability comes from the
        /// attribute. A method and a property, or overloads, that share a name end up in the same
        /// entry, and the last one processed wins.
        /// </summary>
        public static Properties GetServiceProperties<T>(T service)
        {
            var result = new Properties();
            foreach (var method in service.GetType().GetMethods())
            {
                var attr = Attribute.GetCustomAttribute(method, typeof(ServiceOperationAttribute)) as ServiceOperationAttribute;
                if (attr != null)
                {
                    var name = method.Name;
                    var description = attr.Description;
                    // Copying the loop variable into a local gives each lambda its own MethodInfo,
                    // since older C# versions share one foreach variable across all iterations.
                    var info = method;
                    var action =
                        new Action(() => info.Invoke(service, null));
                    result.UpdateProperty(action, name, description, MethodMeta);
                    result.SetPropertyAvailability(name, attr.Availability);
                }
            }

            foreach (var property in service.GetType().GetProperties())
            {
                var attr = Attribute.GetCustomAttribute(property, typeof(ServicePropertyAttribute)) as ServicePropertyAttribute;
                if (attr != null)
                {
                    var name = property.Name;
                    var description = attr.Description;
                    // Only the metadata is registered; the property's current value is not read.
                    result.UpdateProperty(string.Empty, name, description,
                                                 GetMetaByPropertyType(property.PropertyType));
                    result.SetPropertyAvailability(name, attr.Availability);
                }
            }
            return result;
        }

        static string GetMetaByPropertyType(Type t)
        {
            if (typeof(int) == t)
                return IntMeta;
            if (typeof(long) == t)
                return LongMeta;
            if (typeof(decimal) == t)
                return DecimalMeta;
            if (typeof(bool) == t)
                return BoolMeta;
            if (typeof(string) == t)
                return StringMeta;
            // Any type other than these five, such as double, an enum or a nullable int, maps to
            // InvalidMeta.
            return Properties.InvalidMeta;
        }
    }
}
