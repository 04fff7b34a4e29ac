/*
 * Plain data record for one closed shift; GetClosedShiftsAfter on the technical printer interface
 * returns an array of these.
 */
using DaltaFen.Foundation.Common;

namespace DaltaFen.Foundation.FiscalPrinterInterface
{
    /// <summary>
    /// Информация о закрытой смене.
    /// </summary>
    public class ShiftCloseInfo
    {
        public int Number;
        public int DocumentNumber;
        public string SerialNumber;
        public DateTimeWrapper ClosedAt;
    }
}
