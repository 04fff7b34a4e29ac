/*
 * Returns the dotted version number of the assembly that defines the given type.
 */
using System;

namespace DaltaFen.Foundation.Common.Util
{
    public static class PrintingHelper
    {
        public static string GetPrintableVersion(Type type)
        {
            return type.Assembly.GetName().Version.ToString();
        }
    }
}
