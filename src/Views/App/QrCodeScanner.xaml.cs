/*
 * Forwards each barcode detection from the camera reader view to the bound view model's command,
 * passing the event arguments unchanged.
 */
using CyveLia.ViewModels.App;
using ZXing.Net.Maui;

namespace CyveLia.Views.App;

public partial class QrCodeScanner : ContentView
{
    public QrCodeScanner()
    {
        InitializeComponent();
    }

    private void CameraBarcodeReaderView_OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        if (BindingContext is QrCodeScannerViewModel vm)
        {
            vm.BarcodeDetectedCommand?.Execute(e);
        }
    }
}
