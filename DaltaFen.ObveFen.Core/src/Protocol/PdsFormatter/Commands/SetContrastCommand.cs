/*
 * PDS contrast command carrying one value byte; GetContrastValue reads it back and throws if a
 * rewrapped command has empty data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetContrastCommand : PdsCommand
    {
        public SetContrastCommand(byte contrast)
            : base((byte)PdsCommandCode.Contrast, new[] {contrast})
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
