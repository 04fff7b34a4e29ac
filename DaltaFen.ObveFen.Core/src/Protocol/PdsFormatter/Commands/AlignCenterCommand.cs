namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignCenterCommand : PdsCommand
    {
        public AlignCenterCommand()
            : base(0x12, new byte[0]) //18
        {
        }

        public AlignCenterCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
