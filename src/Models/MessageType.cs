namespace CyveLia.Models
{
    /// <summary>
    /// How a broadcast's payload is to be read; it goes over the wire by name.
    /// </summary>
    public enum MessageType
    {
        BasicString,
        Object
    }
}
