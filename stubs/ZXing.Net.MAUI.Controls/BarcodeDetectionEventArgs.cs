// Stand-in for ZXing.Net.MAUI, which no package registry here serves: only the members this app calls.
namespace ZXing.Net.Maui;

/// <summary>
/// The barcodes found in one frame.
/// </summary>
public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results)
    {
        Results = results;
    }

    public BarcodeResult[] Results { get; }
}
