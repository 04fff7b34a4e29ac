/*
 * Pairs an entry id with a key string; CreateEntry issues it, and UpdateEntry and DeleteEntry take
 * it.
 */
namespace DaltaFen.ServiceBroker.Interface
{
    public class ServiceSecurityToken
    {
        public string Key;
        public int Id;
        
        public ServiceSecurityToken ()
        {
        }

        public ServiceSecurityToken (int id, string key)
        {
            Key = key;
            Id = id;
        }

    }
}
