/*
 * Groups a deposit's money amounts with its type, its descriptor, an adjustability flag and its
 * session.
 */
using System;

namespace DaltaFen.Foundation.Common
{
    public class Deposit
    {
        public Money[] moneys;
        public string type;
        public string descriptor;
        public bool isAdjustable;
        public SessionId sessionId;

        public Money GetTotalSum()
        {
            if(moneys == null || moneys.Length == 0)
            {
                throw new InvalidOperationException("Невозможно подсичтать итоговую сумму депозита. Список денег пуст.");
            }

            // Sums from the first entry onward using Money addition, so mixed currencies throw. A
            // null or empty array throws instead of returning zero.
            Money totalSum = moneys[0];
            for(int i = 1; i < moneys.Length; i++)
            {
                totalSum += moneys[i];
            }
            return totalSum; 
        }
    }
}
