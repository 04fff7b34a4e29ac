namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetContrastCommand : PdsCommand
    {
        public SetContrastCommand(byte contrast)
            : base(0x0B, new[] {contrast}) //11
        {
        }

        public SetContrastCommand(PdsCommand command)
            : base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public byte GetContrastValue()
        {
            return commandData[0];
        }
    }
}
