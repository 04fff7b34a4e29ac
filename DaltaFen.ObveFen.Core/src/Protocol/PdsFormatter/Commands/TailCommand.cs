/*
 * PDS tail command with empty data; PdsFrame.Parse also adds one when a frame ends with a lone
 * tail code byte.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class TailCommand : PdsCommand
    {
        public TailCommand()
            : base((byte)PdsCommandCode.Tail, new byte[0])
        {
        }

        public TailCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
