/*
 * Answers price queries from a PriceConfiguration, which is validated once in the constructor so
 * that bad settings fail at construction rather than on lookup.
 */
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Foundation.Common.BusinessObjects.PriceManagement
{
    public class PriceManager : IPriceManager
    {
        private readonly PriceConfiguration model;

        public PriceManager(PriceConfiguration model)
        {
            this.model = model;
            this.model.Validate();
        }

        public Money GetCurrentPrice()
        {
            return GetPriceOn(SystemTime.Now());
        }

        public Money GetPriceOn(System.DateTime dateTime)
        {
            // The first interval in list order that contains the instant wins; with no match,
            // including an empty list, DeafaultValue is returned.
            var foundInterval = model.Intervals.FirstOrDefault(x => x.IsIn(dateTime));
            if (foundInterval != null)
            {
                return foundInterval.Price;
            }

            return model.DeafaultValue;
        }
    }
}
