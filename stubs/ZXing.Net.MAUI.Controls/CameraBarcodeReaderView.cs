// Stand-in for ZXing.Net.MAUI, which no package registry here serves: only the members this app calls.
using SkiaSharp;
using ZXing.Net.Maui;

namespace ZXing.Net.Maui.Controls;

/// <summary>
/// A camera view that reads barcodes. The camera is a device, so a frame comes in as an image file through
/// <see cref="ProcessFrame"/>; the real ZXing.Net decodes it and <see cref="BarcodesDetected"/> reports what
/// it found, as the camera would for each frame with a code in it.
/// </summary>
public class CameraBarcodeReaderView : View
{
    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    /// <summary>
    /// Decodes the barcodes in an image file (PNG, JPEG, ...) and raises <see cref="BarcodesDetected"/> when
    /// there is at least one. Returns what was found; an image that cannot be read finds nothing.
    /// </summary>
    public BarcodeResult[] ProcessFrame(byte[] imageFileBytes)
    {
        BarcodeResult[] results = Decode(imageFileBytes);
        if (results.Length > 0)
        {
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
        }

        return results;
    }

    private static BarcodeResult[] Decode(byte[] imageFileBytes)
    {
        if (imageFileBytes is null || imageFileBytes.Length == 0)
        {
            return [];
        }

        using var stream = new SKMemoryStream(imageFileBytes);
        using var codec = SKCodec.Create(stream);
        if (codec is null)
        {
            return [];
        }

        var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
        using var bitmap = SKBitmap.Decode(codec, info);
        if (bitmap is null)
        {
            return [];
        }

        // Rows are packed, four bytes a pixel, as RGBA32 expects.
        var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        var reader = new BarcodeReaderGeneric { AutoRotate = true };
        reader.Options.TryHarder = true;
        Result[] found = reader.DecodeMultiple(source) ?? [];
        return found.Select(r => new BarcodeResult { Value = r.Text }).ToArray();
    }
}
