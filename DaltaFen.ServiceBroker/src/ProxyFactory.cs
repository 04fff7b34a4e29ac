/*
 * Wraps bus proxies in Castle DynamicProxy interface proxies that re-dispatch the target's events
 * asynchronously under a shared lock. Each interceptor subscribes once to every public event of
 * its target, using a compiled forwarder. It keeps its own per-event list of subscribers, and add_
 * and remove_ calls on the proxy change that list instead of the target. When the target raises an
 * event, the forwarder queues a background task that takes the shared lock and invokes a snapshot
 * of the subscribers. All other calls proceed to the target.
 */
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;
using System.Linq.Expressions;
using System;
using System.Reflection;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.ServiceBroker
{
    public class ProxyFactory
    {
        private readonly ProxyGenerator generator;

        public ProxyFactory()
        {
            var assemblyName = "CastleGenerated.DynamicProxies";
            var modulePath = "CastleGenerated.DynamicProxies.Module";

            // Generated proxy types go into a dynamic module with fixed strong and weak assembly
            // and module names.
            var proxyBuilder = new DefaultProxyBuilder(new ModuleScope(
                                                           false,
                                                           false,
                                                           assemblyName,
                                                           modulePath,
                                                           assemblyName + ".Weak",
                                                           modulePath + ".Weak"));

            generator = new ProxyGenerator(proxyBuilder);
        }

        /// <summary>
        /// Each call builds a new interceptor, which subscribes to the target's events again.
        /// Publisher caches the results so that one target gets one proxy. Proxy creation is
        /// serialized with the other users of syncObj.
        /// </summary>
        public T Create<T>(T target, object syncObj) where T : class
        {
            lock (syncObj) 
                return generator
                    .CreateInterfaceProxyWithTarget<T>(target, new DBusInterceptor(target, syncObj));
        }

        public class DBusInterceptor : IInterceptor
        {
            private readonly object syncObj;
            private readonly object target;

            /// <summary>
            /// Maps an event name to the delegates subscribed through the proxy. It is guarded by
            /// locking the dictionary itself.
            /// </summary>
            private readonly IDictionary<string, IList<Delegate>> map
                = new Dictionary<string, IList<Delegate>>();

            public DBusInterceptor(object target, object syncObj)
            {
                this.target = target;
                this.syncObj = syncObj;

                // Forwarding starts at construction. Until someone subscribes, RaiseEvent finds no
                // list for the event and does nothing.
                SubscribeToEvents();
            }

            public void Intercept(IInvocation invocation)
            {
                // Castle reports event accessors as add_Name and remove_Name methods with one
                // delegate argument. Handling them here means the caller's delegate is never
                // attached to the target directly.
                if (invocation.Arguments.Length == 1
                    && invocation.Method.Name.StartsWith("add_"))
                {
                    var del = invocation.Arguments[0] as Delegate;

                    if (del != null)
                    {
                        AddHandler(del, invocation);
                        return;
                    }
                }

                if (invocation.Arguments.Length == 1
                    && invocation.Method.Name.StartsWith("remove_"))
                {
                    var del = invocation.Arguments[0] as Delegate;

                    if (del != null)
                    {
                        RemoveHandler(del, invocation);
                        return;
                    }
                }

                invocation.Proceed();
            }

            private void AddHandler(Delegate del, IInvocation invocation)
            {
                lock (map)
                {
                    // Strips the four-character "add_" prefix, so add_Changed becomes Changed,
                    // which matches the EventInfo.Name that the forwarder passes.
                    var name = invocation.Method.Name.Substring(4);

                    if (!map.ContainsKey(name))
                        map[name] = new List<Delegate>();

                    map[name].Add(del);
                }
            }

            private void RemoveHandler(Delegate del, IInvocation invocation)
            {
                lock (map)
                {
                    // Strips the seven-character "remove_" prefix. List.Remove drops only the
                    // first occurrence, so a delegate added twice needs two removals, and an
                    // unknown delegate is ignored.
                    var name = invocation.Method.Name.Substring(7);

                    if (map.ContainsKey(name))
                        map[name].Remove(del);
                }
            }

            private void SubscribeToEvents()
            {
                foreach (var evt in target.GetType().GetEvents())
                {
                    var handler = CreateEventHandler(evt, RaiseEvent);

                    evt.AddEventHandler(target, handler);
                }
            }

            /// <summary>
            /// Handlers run later on a background task, under syncObj, so they are serialized with
            /// the publisher's other callbacks. The map lock is held only while copying the list,
            /// so handlers may subscribe or unsubscribe during dispatch. An exception from one
            /// handler skips the handlers after it in that snapshot.
            /// </summary>
            private void RaiseEvent(string eventName, object[] parameters)
            {
                AsyncRunner.Run(() =>
                                    {
                                        lock (syncObj)
                                        {
                                            IList<Delegate> eventHandlers;
                                            Delegate[] handlers;

                                            lock (this.map)
                                            {
                                                if (!this.map.TryGetValue(eventName, out eventHandlers)) return;
                                                handlers = eventHandlers.ToArray();
                                            }

                                            foreach (var del in handlers)
                                                del.DynamicInvoke(parameters);
                                        }
                                    });
            }

            /// <summary>
            /// Builds a delegate of the event's own handler type that packs its arguments into an
            /// object array. For a handler (int a, string b) on event Changed, it acts like (a, b)
            /// =&gt; target("Changed", new object[] { (object)a, (object)b }).
            /// </summary>
            private static Delegate CreateEventHandler(EventInfo evt, Action<string, object[]> target)
            {
                var handlerType = evt.EventHandlerType;

                var parameters = handlerType
                    .GetMethod("Invoke")
                    .GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType, "x"))
                    .ToArray();

                var convertedParameters = parameters
                    .Select(x => Expression.Convert(x, typeof (object)))
                    .ToArray();

                var paramsArray = Expression.NewArrayInit(typeof (object), convertedParameters);

                var eventNameExpression = Expression.Constant(evt.Name);

                var handlerConstantExpression = Expression.Constant(target);

                var methodCallExpression = Expression.Call(handlerConstantExpression,
                                                           target.GetType().GetMethod("Invoke"),
                                                           eventNameExpression, paramsArray);

                // The lambda is typed as the event's handler type so that AddEventHandler accepts
                // it. Expression parameters match by identity, so the repeated name "x" is
                // harmless.
                var lambdaExpression = Expression.Lambda(handlerType, methodCallExpression, parameters);

                return lambdaExpression.Compile();
            }
        }
    }
}
