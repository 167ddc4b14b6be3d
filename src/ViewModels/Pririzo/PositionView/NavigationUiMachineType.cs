namespace CyveLia.ViewModels.Pririzo.PositionView
{
    /// <summary>
    /// Machine type of the navigation graphic as the server sends it; the arrow layer and the
    /// tendency bars name the same values differently.
    /// </summary>
    public enum NavigationUiMachineType
    {
        /// <summary>
        /// Tunnel boring machine, drawn with two points.
        /// </summary>
        TunnelBoringMachine = 0,
        Two = 0,

        /// <summary>
        /// Machine drawn with three points.
        /// </summary>
        ThreePoint = 1,
        Three = 1,

        /// <summary>
        /// Double-shield machine.
        /// </summary>
        DoubleShield = 2,
        Five = 2,
    }
}
