/*
 * Link states that IWebSocketService reports; Unknown, as member 0, is the default value.
 */
namespace CyveLia.Models
{
    public enum ConnectionState
    {
        Unknown,
        Connecting,
        Connected,
        Disconnected
    }
}
