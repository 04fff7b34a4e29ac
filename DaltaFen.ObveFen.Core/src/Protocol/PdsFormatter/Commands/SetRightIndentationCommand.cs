namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetRightIndentationCommand : PdsCommand
    {
        public SetRightIndentationCommand(byte value) :
            base(0x15, new[] {value}) //21
        {
        }

        public SetRightIndentationCommand(PdsCommand command) :
            base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public byte GetIndantationValue()
        {
            return commandData[0];
        }
    }
}
