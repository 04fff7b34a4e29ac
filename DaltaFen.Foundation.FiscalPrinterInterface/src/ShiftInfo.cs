using DaltaFen.Foundation.Common;

namespace DaltaFen.Foundation.FiscalPrinterInterface
{
    /// <summary>
    /// Информация об открытой смене
    /// </summary>
    public class ShiftInfo
    {
        public int Number;
        public bool IsOpened;
        public bool IsElapsed;
        public bool IsPaperEnded;
    }
}
