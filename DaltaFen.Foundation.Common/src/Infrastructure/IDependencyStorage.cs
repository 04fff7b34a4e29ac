/*
 * A type-keyed store of dependencies that gets, lists, sets and removes instances, and raises
 * events carrying the affected type.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure
{
    public interface IDependencyStorage
    {
        event Action<Type> DependencyChanged;
        event Action<Type> DependencyRemoved;
        T GetDependency<T>() where T : class;
        List<T> GetAll<T>() where T : class;
        void SetDependency<T>(T dependency) where T : class;
        void RemoveDependency<T>() where T : class;
    }
}
