/*
 * PDS command carrying a font id as ASCII text with no terminator; GetFontId decodes the whole
 * data array, and CheckConverter uses the result to pick a font size.
 */
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetFontIdCommand : PdsCommand
    {
        public SetFontIdCommand(string font) :
            base((byte)PdsCommandCode.SetFontIdNumber, Encoding.ASCII.GetBytes(font))
        {
        }

        public SetFontIdCommand(PdsCommand command) : base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public string GetFontId()
        {
            return Encoding.ASCII.GetString(commandData);
        }
    }
}
