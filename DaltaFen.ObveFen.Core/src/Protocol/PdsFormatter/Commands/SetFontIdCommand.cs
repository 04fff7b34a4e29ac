using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetFontIdCommand : PdsCommand
    {
        public SetFontIdCommand(string font) :
            base(0x1A, Encoding.ASCII.GetBytes(font)) //26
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
