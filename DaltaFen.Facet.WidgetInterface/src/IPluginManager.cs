/*
 * Contract for finding types by required type, constructor argument types and assembly search
 * patterns.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IPluginManager
    {
        Type[] GetTypes(Type requiredType, Type[] constructorArgs, params string[] assemblySearchPattern);
    }
}
