/*
 * Immutable wrapper around one connection state, fixed at construction.
 */
namespace CyveLia.Models
{
    public class Connection
    {
        public ConnectionState ConnectionState { get; }

        public Connection(ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }
    }
}
