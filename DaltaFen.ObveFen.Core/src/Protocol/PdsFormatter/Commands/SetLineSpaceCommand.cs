/*
 * PDS line-spacing command carrying one value byte; GetSpaceValue reads it back and throws on
 * empty data, and ToString shows the value as a number after the command name.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands
{
    public class SetLineSpaceCommand : PdsCommand
    {
        public SetLineSpaceCommand(byte space) :
            base((byte)PdsCommandCode.SetLineSpace, new[] {space})
        {
        }

        public SetLineSpaceCommand(PdsCommand command) :
            base(command.GetCommandCode(), command.GetCommandData())
        {
        }

        public byte GetSpaceValue()
        {
            return commandData[0];
        }

        public override string ToString()
        {
            return string.Format("Pds command: {0}, {1}", (PdsCommandCode)commandCode, this.GetSpaceValue());
        }
    }
}
