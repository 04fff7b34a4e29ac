/*
 * Resolves a Money price for the current moment or for a given instant.
 */
using System;

namespace DaltaFen.Foundation.Common.BusinessObjects.PriceManagement
{
    public interface IPriceManager
    {
        Money GetCurrentPrice();

        Money GetPriceOn(DateTime dateTime);
    }
}
