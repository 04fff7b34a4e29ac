/*
 * Holds a default price and a list of priced time intervals, and checks that the list is usable.
 * Validate first checks each interval on its own, then checks that neighbouring intervals do not
 * overlap, throwing ApplicationException on the first problem found.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.BusinessObjects.PriceManagement
{
    public class PriceConfiguration
    {
        public PriceConfiguration()
        {
            Intervals = new List<PriceInterval>();
        }

        /// <summary>
        /// PriceManager returns this value when no interval contains the requested instant.
        /// </summary>
        public Money DeafaultValue { get; set; }

        public List<PriceInterval> Intervals { get; set; }

        public void Validate()
        {
            // Each interval is checked alone first, and its error becomes the inner exception of a
            // message that names its index.
            for (int i = 0; i < Intervals.Count; i++)
            {
                try
                {
                    Intervals[i].Validate();
                }
                catch (Exception exception)
                {
                    throw new ApplicationException("Interval with index [" + i + "] is invalid", exception);
                }
            }

            // With zero or one interval there is no pair to compare.
            if (Intervals.Count < 2)
            {
                return;
            }

            // Only adjacent pairs are compared, so the list is expected to be in ascending order
            // of From.
            for (int index = 1; index < Intervals.Count; index++)
            {
                PriceInterval previous = Intervals[index - 1];
                PriceInterval current = Intervals[index];

                if (previous.To > current.From)
                {
                    throw new ApplicationException("Interval [" + (index - 1) + "] and [" + index + "] are intersected");
                }

                // Touching ends clash only when both sides include the shared instant: [1..5] with
                // (5..9] passes, but [1..5] with [5..9] throws.
                if (previous.To == current.From && previous.IncludeUpperBound && current.IncludeLowerBound)
                {
                    throw new ApplicationException("Interval [" + (index - 1) + "] and [" + index + "] are intersected");
                }
            }
        }
    }
}
