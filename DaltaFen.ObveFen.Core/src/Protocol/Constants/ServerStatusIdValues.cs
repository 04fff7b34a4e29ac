/*
 * Numeric status identifiers running from 0 to 11 without gaps, one per named terminal state; they
 * are long constants, so they compare with long values without a cast.
 */
namespace DaltaFen.ObveFen.Core.Protocol.Constants
{
    public class ServerStatusIdValues
    {
        public const long InsertContactCard = 0;
        public const long InsertChipCard = 1;
        public const long InsertChipCardError = 2;
        public const long WaitRollCard = 3;
        public const long PinCodeRequest = 4;
        public const long SelectApplication = 5;
        public const long ServerConnection = 6;
        public const long InitialState = 7;
        public const long WaitTakeCard = 8;
        public const long WaitData = 9;
        public const long PinProcessing = 10;
        public const long InsertContactlessCard = 11;
    }
}
