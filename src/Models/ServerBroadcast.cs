/*
 * Immutable broadcast record combining a message type, an untyped payload and a context string,
 * all fixed at construction.
 */
namespace CyveLia.Models
{
    public class ServerBroadcast
    {
        public MessageType  MessageType { get; }
        public object Payload { get; }
        public string Context { get; }

        public ServerBroadcast(MessageType messageType, object payload, string context)
        {
            MessageType = messageType;
            Payload = payload;
            Context = context;
        }
    }
}
