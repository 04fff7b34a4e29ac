namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignLeftCommand : PdsCommand
    {
        public AlignLeftCommand()
            : base(0x11, new byte[0]) //17
        {
        }

        public AlignLeftCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
