// Stand-in for ZXing.Net.MAUI, which no package registry here serves: only the members this app calls.
namespace ZXing.Net.Maui;

/// <summary>
/// One barcode found in a frame.
/// </summary>
public class BarcodeResult
{
    /// <summary>
    /// The decoded text.
    /// </summary>
    public string Value { get; init; }
}
