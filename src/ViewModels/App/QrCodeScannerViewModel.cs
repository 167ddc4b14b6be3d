/*
 * Turns a scanned QR code into a TBM configuration. Each detection is handled on the main thread.
 * A single result is read as JSON, the scanner page is left, and the text is deserialized into a
 * TbmConfigBase. A successful result is wrapped as a recently scanned TbmConfig and opened in the
 * detail view, which then saves it; deserialization errors show a failure dialog instead.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using ZXing.Net.Maui;
using CyveLia.Extensions;
using CyveLia.Service;
using CyveLia.Models;
using CyveLia.Views.Service;
using ErrorEventArgs = Newtonsoft.Json.Serialization.ErrorEventArgs;
using CyveLia.ViewModels.Service;

namespace CyveLia.ViewModels.App;

public class QrCodeScannerViewModel : ConnectedObservableObject
{
    private IViewProvider m_viewProvider;

    private readonly IDialogService m_dialogService;
    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public Command<BarcodeDetectionEventArgs> BarcodeDetectedCommand { get; }

    public QrCodeScannerViewModel(IWebSocketService webSocketService
                                 , IViewProvider viewProvider) : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        m_dialogService = DependencyRegistry.Services.GetService<IDialogService>();

        BarcodeDetectedCommand = new Command<BarcodeDetectionEventArgs>(HandleBarcode);

    }

    private void HandleBarcode( BarcodeDetectionEventArgs args )
    {
        // The handler navigates and shows dialogs, and that UI work belongs on the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // No result, or several codes in one detection, is ignored, so only a single
            // unambiguous code is used.
            if(null == args.Results || args.Results.Length != 1) return;

            var qrCode = args.Results.First().Value;

            var currentView = ViewProvider.CurrentView;
            // Both the navigation pop and the provider's GoBack run before parsing, so the scanner
            // is left even when the code turns out to be invalid.
            currentView.Navigation.PopAsync();
            ViewProvider.GoBack();

            // JSON errors are marked handled and show a message. Deserialization then continues,
            // so a partly filled config or null can come back; either is dropped.
            var failed = false;
            TbmConfigBase config = JsonConvert.DeserializeObject<TbmConfigBase>(qrCode, new JsonSerializerSettings
                                                                                           {
                                                                                               Error = (sender, errorArgs) => { failed = true; HandleDeserializationError(sender, errorArgs); }
                                                                                           });
            if (null == config || failed) return;
            
            var tbmConfig = new TbmConfig(config)
                            {
                                IsRecentlyScanned = true
                            };
            // IsRecentlyScanned makes the detail view model store the configuration as soon as it
            // initializes.
            ViewProvider.ChangeView(ViewModelLocator.TbmConfigDetailKey, tbmConfig);
        });
    }

    private void HandleDeserializationError(object sender, ErrorEventArgs errorArgs)
    {
        // The dialog is started without awaiting and its callback does nothing.
        _ = m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), LanguageHelper.GetStringFromKey("CyveLia.Core.Views.MenuPage.QRCodeScanFailure"), LanguageHelper.GetStringFromKey("CyveLia.Common.Dialogs.Buttons.Ok"), (returnValue) => { });

        // Without this, the error would propagate out of DeserializeObject as an exception.
        errorArgs.ErrorContext.Handled = true;
    }
}
