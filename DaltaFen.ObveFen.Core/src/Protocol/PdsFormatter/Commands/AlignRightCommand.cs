/*
 * PDS command with empty data that right-aligns the text after it; the second constructor rewraps
 * a parsed command's code and data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignRightCommand : PdsCommand
    {
        public AlignRightCommand() :
            base((byte)PdsCommandCode.AlignRight, new byte[0])
        {
        }

        public AlignRightCommand(PdsCommand command) :
            base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
