namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class FeedPaperCommand : PdsCommand
    {
        public FeedPaperCommand()
            : base(0x0C, new byte[0]) //12
        {
        }

        public FeedPaperCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
