/*
 * Shortcuts over IPluginManager.GetTypes that fill in the required type and the constructor
 * argument types.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public static class PluginManagerExtensions
    {
        /// <summary>
        /// Passes an empty array of constructor argument types; the generic overload below does the
        /// same with its type argument.
        /// </summary>
        public static Type[] GetTypesWithDefaultConstructor(this IPluginManager pluginManager, Type requiredType, params string[] assemblySearchPattern)
        {
            return pluginManager.GetTypes(requiredType, new Type[0], assemblySearchPattern);
        }

        public static Type[] GetTypesWithDefaultConstructor<TRequiredType>(this IPluginManager pluginManager, params string[] assemblySearchPattern)
        {
            return pluginManager.GetTypes(typeof(TRequiredType), new Type[0], assemblySearchPattern);
        }

        /// <summary>
        /// Passes null, not an empty array, for the constructor argument types, leaving what that
        /// means to the IPluginManager implementation.
        /// </summary>
        public static Type[] GetTypes<TRequiredType>(this IPluginManager pluginManager, params string[] assemblySearchPattern)
        {
            return pluginManager.GetTypes(typeof(TRequiredType), null, assemblySearchPattern);
        }
    }
}
