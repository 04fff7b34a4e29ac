/*
 * PDS left-indentation command carrying one value byte; GetIndantationValue reads it back and
 * throws if a rewrapped command has empty data.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetLeftIndentationCommand : PdsCommand
    {
        public SetLeftIndentationCommand(byte value) :
            base((byte)PdsCommandCode.SetLeftIndentation, new[] {value})
        {
        }

        public SetLeftIndentationCommand(PdsCommand command) :
            base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public byte GetIndantationValue()
        {
            return commandData[0];
        }
    }
}
