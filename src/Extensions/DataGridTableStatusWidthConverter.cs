namespace CyveLia.Extensions
{
    /// <summary>
    /// The status dot is square: its width follows the same rule as its height.
    /// </summary>
    public class DataGridTableStatusWidthConverter : DataGridTableStatusHeightConverter
    {
    }
}
