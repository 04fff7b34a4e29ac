/*
 * Immutable key press value: a code plus Shift, Alt and Ctrl flags. It is compared by value
 * through Equals, the equality operators and a matching hash.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public class ScanCode
    {
        public int Code { get; private set; }

        public bool Shift { get; private set; }

        public bool Alt { get; private set; }

        public bool Ctrl { get; private set; }

        public ScanCode(int code, bool shift, bool alt, bool ctrl)
        {
            Code = code;
            Shift = shift;
            Alt = alt;
            Ctrl = ctrl;
        }

        #region Operators

        public static bool operator ==(ScanCode left, ScanCode right)
        {
            // Casting to object makes the null checks compare references instead of calling this
            // operator again. Two nulls are equal; a single null is not.
            object o1 = left;
            object o2 = right;
            if ((o1 == null) && (o2 == null)) return true;
            if ((o1 == null) && (o2 != null)) return false;
            if ((o1 != null) && (o2 == null)) return false;
            return left.Equals(right);
        }

        public static bool operator !=(ScanCode left, ScanCode right)
        {
            return !(left == right);
        }
        #endregion
        
        #region Equals
        public override bool Equals(object obj)
        {
            // Any object that is not a ScanCode, null included, is unequal.
            if (obj == null)
                return false;

            var other = obj as ScanCode;
            if (other == null)
            {
                return false;
            }

            return Code == other.Code
                && Shift == other.Shift
                && Alt == other.Alt
                && Ctrl == other.Ctrl;
        }
        #endregion

        #region Misc

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 8 moves the code past three flag bits, so each flag has its own
                // bit: code 5 with Shift and Ctrl gives 40 ^ 4 ^ 1 = 45. Unchecked lets large
                // codes wrap instead of throwing.
                return (Code * 8) ^ (Shift ? 4 : 0) ^ (Alt ? 2 : 0) ^ (Ctrl ? 1 : 0);
            }
        }

        public override string ToString()
        {
            // Example: code 5 with only Shift set gives "5|True|False|False".
            return string.Format("{0}|{1}|{2}|{3}", Code, Shift, Alt, Ctrl);
        }

        #endregion
    }
}
