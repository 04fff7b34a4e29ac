namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter {
    public enum PdsCommandCode : byte {
        /// <summary>
        /// Вывод текста. Формат: [Len Text]
        /// </summary>
        Text = 0x0D,

        //Символы [ESC] = 0x1B (кроме вывода картинок и вывода текста), всегда означают перенос строчки.

        /// <summary>
        /// Tail spiters are sent if command [18]Form Feed received 90 bytes - 20 symbols
        /// </summary>
        Tail = 0x04,

        /// <summary>
        /// #define CMD_CONTRAST    0x0B
        /// </summary>
        Contrast = 0x0B,

        /// <summary>
        /// #define CMD_FEED        0x0C
        /// </summary>
        Feed = 0x0C,

        /// <summary>
        /// #define CMD_FONT        0x0E
        /// USER_FONT
        /// </summary>
        EditFontTable = 0x0E,

        /// <summary>
        /// #define CMD_POSLEFT     0x11
        /// </summary>
        AlignLeft = 0x11,

        /// <summary>
        /// #define CMD_POSCENTER   0x12
        /// </summary>
        AlignCenter = 0x12,

        /// <summary>
        /// #define CMD_POSRIGHT    0x13
        /// </summary>
        AlignRight = 0x13,

        /// <summary>
        /// #define CMD_LEFT_INDENTATION    0x14
        /// </summary>
        SetLeftIndentation = 0x14,

        /// <summary>
        /// #define CMD_RIGHT_INDENTATION   0x15
        /// </summary>
        SetRightIndentation = 0x15,

        /// <summary>
        /// #define CMD_CUT         0x18
        /// </summary>
        CutPaper = 0x18,

        /// <summary>
        /// #define CMD_FONTID      0x1A
        /// </summary>
        SetFontIdNumber = 0x1A,

        /// <summary>
        /// PDS Image
        /// </summary>
        PrintImage = 0x1D,

        /// <summary>
        /// #define CMD_SETLINESPACE       0x1E
        /// </summary>
        SetLineSpace = 0x1E,
    }
}
