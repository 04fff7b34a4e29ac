/*
 * Carries a DateTime as the long produced by ToBinary, which keeps its Kind, and rebuilds it with
 * FromBinary.
 */
using System;

namespace DaltaFen.Foundation.Common
{
    public struct DateTimeWrapper
    {
        public long dateTime;

        public DateTimeWrapper(DateTime dateTime)
        {
            this.dateTime = dateTime.ToBinary();
        }

        public DateTime ToDateTime()
        {
            return DateTime.FromBinary(dateTime);
        }
    }
}
