/*
 * Lists an assembly's types that carry the attribute directly; because IsDefined gets false,
 * attributes inherited from base types do not count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class ReflectionExtensions
    {
        public static IEnumerable<Type> GetTypesMarkedWith<TAttribute>(this Assembly assembly) where TAttribute : Attribute
        {
            return assembly.GetTypes().Where(t => t.IsDefined(typeof(TAttribute), false));
        }
    }
}
