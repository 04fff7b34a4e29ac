using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class PrintTextCommand : PdsCommand
    {
        public PrintTextCommand(string text)
            : base(0x0D, Encoding.GetEncoding(1251).GetBytes(text)) //13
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
