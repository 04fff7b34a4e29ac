/*
 * Formats bytes as hex pairs split by spaces, so {0x1A, 0x2B} gives "1A 2B".
 */
using System;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class ByteHelper
    {
        public static string ToHexString(this byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", " ");
        }
    }
}
