/*
 * Turns bool and long values into the display words "да" and "нет", or into caller-supplied words;
 * any nonzero long, including -1, counts as true.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    public static class UserFriendlyHelper
    {
        public static string ToYesNo(this bool value)
        {
            return ToPrintable(value, "да", "нет");
        }

        public static string ToYesNo(this long value)
        {
            return ToPrintableBool(value, "да", "нет");
        }

        public static string ToPrintable(this bool value, string trueValue, string falseValue)
        {
            return value ? trueValue : falseValue;
        }

        public static string ToPrintableBool(this long value, string trueValue, string falseValue)
        {
            return ToPrintable(value != 0, trueValue, falseValue);
        }
    }
}
