using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace System
{
	/// <summary>
	/// Provides readable equality, membership and null tests as extension methods, so a condition
	/// can be written as value.Is(x) or value.IsIn(a, b, c). Each negative form calls its positive
	/// form and inverts the result, so every pair always agrees.
	/// </summary>
	public static class CommonDslExtensions
	{
        #region(Is methods)
        /// <summary>
        /// Compares two elements of type ushort
        /// </summary>
        /// <param name="original">Value</param>
        /// <param name="other">Value</param>
        /// <returns>True if the elements are equal</returns>
        public static bool Is(this ushort original, ushort other)
        {
            // Plain ==, given a name so it can be chained in condition expressions.
            return original == other;
        }

        /// <summary>
        /// Compares two elements of type byte
        /// </summary>
        /// <param name="original">Value</param>
        /// <param name="other">Value</param>
        /// <returns>True if the elements are equal</returns>
        public static bool Is(this byte original, byte other)
        {
            return original == other;
        }

        /// <summary>
        /// Compares two elements of type byte
        /// </summary>
        /// <param name="original">Value</param>
        /// <param name="other">Value</param>
        /// <returns>True if the elements are not equal</returns>
        public static bool IsNot(this byte original, byte other)
        {
            // Inverts Is instead of using != directly, so the two methods cannot drift apart.
            return !original.Is(other);
        }

        /// <summary>
        /// Checks if the element is in the set of arguments
        /// </summary>
        /// <param name="value">Element, which will be checked</param>
        /// <param name="other1">First element in the check set</param>
        /// <param name="other2">Second element in the check set</param>
        /// <param name="others">Other elements of the check set</param>
        /// <returns>True if the element is in the set</returns>
        public static bool IsIn(this byte value, byte other1, byte other2, params byte[] others)
        {
            // The two fixed candidates before params mean a call needs at least two values. Any
            // runs only when neither of them matches, and it throws ArgumentNullException if
            // others is null.
            return value == other1 || value == other2 || others.Any(x => x == value);
        }

        public static bool IsIn(this byte value, IEnumerable<byte> others)
        {
            // An empty sequence gives false, and a null one throws from Any.
            return others.Any(x => x == value);
        }

        /// <summary>
        /// Checks if the element is not in the set of arguments
        /// </summary>
        /// <param name="value">Element, which will be checked</param>
        /// <param name="other1">First element in the check set</param>
        /// <param name="other2">Second element in the check set</param>
        /// <param name="others">Other elements of the check set</param>
        /// <returns>True if the element is not in the set</returns>
        public static bool IsNotIn(this byte value, byte other1, byte other2, params byte[] others)
        {
            // Passes the same candidates on to IsIn and only inverts the result.
            return !value.IsIn(other1, other2, others);
        }

        /// <summary>
        /// Compares two elements of type int
        /// </summary>
        /// <param name="original">Value</param>
        /// <param name="other">Value</param>
        /// <returns>True if the elements are equal</returns>
        public static bool Is(this int original, int other)
        {
            return original == other;
        }

        /// <summary>
        /// Compares two elements of type int
        /// </summary>
        /// <param name="original">Value</param>
        /// <param name="other">Value</param>
        /// <returns>True if the elements are not equal</returns>
        public static bool IsNot(this int original, int other)
        {
            return !original.Is(other);
        }

        /// <summary>
        /// Checks if the element is in the set of arguments
        /// </summary>
        /// <param name="value">Element, which will be checked</param>
        /// <param name="other1">First element in the check set</param>
        /// <param name="other2">Second element in the check set</param>
        /// <param name="others">Other elements of the check set</param>
        /// <returns>True if the element is in the set</returns>
        public static bool IsIn(this int value, int other1, int other2, params int[] others)
        {
            // For example, 5.IsIn(1, 2, 5) fails on 1 and 2, then finds 5 in others and returns
            // true.
            return value == other1 || value == other2 || others.Any(x => x == value);
        }

        /// <summary>
        /// Checks if the element is not in the set of arguments
        /// </summary>
        /// <param name="value">Element, which will be checked</param>
        /// <param name="other1">First element in the check set</param>
        /// <param name="other2">Second element in the check set</param>
        /// <param name="others">Other elements of the check set</param>
        /// <returns>True if the element is not in the set</returns>
        public static bool IsNotIn(this int value, int other1, int other2, params int[] others)
        {
            // For example, 3.IsNotIn(1, 2) is true and 1.IsNotIn(1, 2) is false.
            return !value.IsIn(other1, other2, others);
        }

        /// <summary>
        /// Is null
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>True if it is null</returns>
        [ContractAnnotation("null => true")]
        public static bool IsNull(this Object obj)
        {
            // Extension methods are static calls, so x.IsNull() does not throw when x is null. A
            // boxed value type is never null, so for value types the result is always false. The
            // ContractAnnotation tells analysis tools that a null argument yields true.
            return obj == null;
        }


        /// <summary>
        /// Is not null
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>True if it is not null</returns>
        [ContractAnnotation("null => false")]
        public static bool IsNotNull(this Object obj)
        {
            // Safe on a null receiver for the same reason as IsNull; the annotation states that a
            // null argument yields false.
            return obj != null;
        }
        #endregion
    }
}
