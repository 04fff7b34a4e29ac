/*
 * PDS command with empty data that centres the text after it; the second constructor rewraps a
 * parsed command's code and data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignCenterCommand : PdsCommand
    {
        public AlignCenterCommand()
            : base((byte)PdsCommandCode.AlignCenter, new byte[0])
        {
        }

        public AlignCenterCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
