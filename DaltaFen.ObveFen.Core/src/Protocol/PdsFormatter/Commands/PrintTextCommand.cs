/*
 * PDS text command that stores its string as Windows-1251 (Cyrillic code page) bytes; GetText
 * decodes with the same page, and ToString shows the decoded text.
 */
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class PrintTextCommand : PdsCommand
    {
        public PrintTextCommand(string text)
            : base((byte)PdsCommandCode.Text, Encoding.GetEncoding(1251).GetBytes(text))
        {
        }

        public PrintTextCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public string GetText()
        {
            return Encoding.GetEncoding(1251).GetString(commandData);
        }

        public override string ToString()
        {
            return string.Format("Pds command: {0}, {1}", (PdsCommandCode)commandCode, this.GetText());
        }
    }
}
