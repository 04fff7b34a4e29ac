/*
 * Pairs deviceId with a session number; ToString puts the number first, so 5 and "T1" print as "5,
 * T1".
 */
namespace DaltaFen.Foundation.Common
{
    public struct SessionId
    {
        public string deviceId;
        public int sessionId;

        public SessionId(string deviceId, int sessionId)
        {            
            this.deviceId = deviceId;
            this.sessionId = sessionId;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", sessionId, deviceId);
        }
    }
}
