/*
 * PDS right-indentation command carrying one value byte; GetIndantationValue reads it back and
 * throws if a rewrapped command has empty data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetRightIndentationCommand : PdsCommand
    {
        public SetRightIndentationCommand(byte value) :
            base((byte)PdsCommandCode.SetRightIndentation, new[] {value})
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
