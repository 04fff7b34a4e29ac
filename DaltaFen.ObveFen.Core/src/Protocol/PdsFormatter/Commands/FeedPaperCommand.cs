/*
 * PDS command with empty data that feeds paper; the second constructor rewraps a parsed command's
 * code and data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class FeedPaperCommand : PdsCommand
    {
        public FeedPaperCommand()
            : base((byte)PdsCommandCode.Feed, new byte[0])
        {
        }

        public FeedPaperCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
