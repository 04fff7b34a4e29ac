/*
 * Tests a collection's Count for empty, non-empty and exactly one element, through extension
 * methods on ICollection<T>.
 */
using System.Collections.Generic;

namespace System
{
	public static class CollectionDslExtensions
	{
        /// <summary>
        /// Empty
        /// </summary>
        /// <param name="collection">Collection</param>
        /// <returns>True if empty</returns>
		public static bool IsEmpty<T>(this ICollection<T> collection)
		{
			// A null collection throws NullReferenceException here, because Count is read without
			// a null check.
			return collection.Count == 0;
		}

        /// <summary>
        /// Collection has items
        /// </summary>
        /// <param name="collecion">Collection</param>
        /// <returns>True if it has items</returns>
        public static bool HasItems<T>(this ICollection<T> collecion)
		{
			return !collecion.IsEmpty();
		}

        /// <summary>
        /// Collection has one item
        /// </summary>
        /// <param name="collection">Collection</param>
        /// <returns>True if it has one item</returns>
        public static bool HasSingleItem<T>(this ICollection<T> collection)
		{
			// Checks Count directly, so a collection with two or more items gives false.
			return collection.Count == 1;
		}
	}
}
