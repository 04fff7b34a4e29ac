namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class TailCommand : PdsCommand
    {
        public TailCommand()
            : base(0x04, new byte[0]) //4
        {
        }

        public TailCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
