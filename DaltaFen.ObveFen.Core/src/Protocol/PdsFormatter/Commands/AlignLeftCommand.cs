/*
 * PDS command with empty data that left-aligns the text after it; the second constructor rewraps a
 * parsed command's code and data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignLeftCommand : PdsCommand
    {
        public AlignLeftCommand()
            : base((byte)PdsCommandCode.AlignLeft, new byte[0])
        {
        }

        public AlignLeftCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
