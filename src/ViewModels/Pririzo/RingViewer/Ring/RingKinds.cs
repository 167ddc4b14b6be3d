/*
 * Defines two ring kinds with explicit values zero and one.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
    public enum RingKinds
    {
        /// <summary>
        /// Zero is what an unset RingKinds field holds by default.
        /// </summary>
        OnlyBackground = 0,
        OnlyBorders = 1,
    }
}
