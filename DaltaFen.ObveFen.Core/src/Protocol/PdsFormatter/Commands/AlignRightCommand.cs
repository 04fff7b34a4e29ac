namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class AlignRightCommand : PdsCommand
    {
        public AlignRightCommand() :
            base(0x13, new byte[0]) //19
        {
        }

        public AlignRightCommand(PdsCommand command) :
            base(command.GetCommandCode(), command.GetCommandData())
        {
        }
    }
}
