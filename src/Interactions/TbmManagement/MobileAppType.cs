namespace CyveLia.Interactions.TbmManagement
{
    /// <summary>
    /// The kind of machine a configuration belongs to; 0 is a tunnel boring machine.
    /// </summary>
    public enum MobileAppType
    {
        Roadheader = 1
    }
}
