/*
 * Adds several items to any IList in one call and returns the same list, so calls can be chained.
 * Items go in the given order, and a null list throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace System
{
    public static class ListExtensions
    {
        public static IList<T> AddRange<T>(this IList<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            if (items == null)
                throw new ArgumentNullException("items");

            foreach (var item in items)
            {
                collection.Add(item);
            }

            return collection;
        }

        public static IList<T> AddMany<T>(this IList<T> collection, T item1, params T[] items)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            // item1 is added before items reaches AddRange, so a null items array throws only
            // after item1 is already in the list.
            collection.Add(item1);
            return collection.AddRange(items);
        }
    }
}
