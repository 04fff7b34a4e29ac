/*
 * A priced time range whose ends can each be open or closed. IsIn tests whether an instant falls
 * inside it, and Validate rejects ranges that are reversed or empty.
 */
using System;

namespace DaltaFen.Foundation.Common.BusinessObjects.PriceManagement
{
    public class PriceInterval
    {
        public bool IncludeLowerBound { get; set; }

        public DateTime From { get; set; }

        public bool IncludeUpperBound { get; set; }

        public DateTime To { get; set; }

        public Money Price { get; set; }

        /// <summary>
        /// Closed ends are matched first, then only strictly inner instants. So with From equal to
        /// To and one bound included, only that exact instant matches.
        /// </summary>
        public bool IsIn(DateTime dateTime)
        {
            if (IncludeLowerBound && dateTime == From)
            {
                return true;
            }

            if (IncludeUpperBound && dateTime == To)
            {
                return true;
            }

            return dateTime > From && dateTime < To;
        }

        public void Validate()
        {
            if (From > To)
            {
                throw new ApplicationException("From = [" + From + "] is more then To = [" + To + "]");
            }

            // From equal to To with both ends open would contain no instant at all.
            if ((From == To) && !IncludeLowerBound && !IncludeUpperBound)
            {
                throw new ApplicationException("Boundaries are not included and From and To are equal");
            }
        }
    }
}
