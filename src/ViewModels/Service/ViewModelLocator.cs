/*
 * Gives views one object to bind to for their view models and holds the view keys used for
 * navigation. Each view-model property resolves its type from the static
 * DependencyRegistry.Services provider at the moment a binding reads it, through the private Get
 * helper. Nothing is cached here, so whether two reads return the same object depends on how each
 * type is registered. DependencyRegistry.Services must be set before the first read.
 */
using Microsoft.Extensions.DependencyInjection;
using CyveLia.Service;
using CyveLia.ViewModels.App;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.CoordinateManager;
using CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage;
using CyveLia.ViewModels.Pririzo.DirectionControlWizard;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard;
using CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard;
using CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.ViewModels.Pririzo.PositionView;
using CyveLia.ViewModels.Pririzo.RelocationWizard;
using CyveLia.ViewModels.Pririzo.RingViewer;
using CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;
using CyveLia.ViewModels.Pririzo.TotalStation;
using CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard;
using global::Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Service
{
    /// <summary>
    /// The view keys and the view models that views bind to. Each view model is the one the
    /// dependency registry holds, read when the binding asks for it.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Static keys can be read without a locator instance, while the three instance keys below
        /// need one, such as a binding against the locator.
        /// </summary>
        public static string LandingPageKey => "LandingPage";
        public static string SystemStatusKey => "SystemStatus";
        public static string TbmConfigDetailKey => "TbmConfigDetail";
        /// <summary>
        /// Taken from the server's command-path name for free stationing page 1, so the view key
        /// and the server's page name are the same string.
        /// </summary>
        public static string FreeStationingWizardPage1Key => RemoteCommandPaths.FreeStationing.Page1.Name;

        public string QrCodeScannerKey => "QrCodeScanner";
        public string ChangeLanguageViewKey => "ChangeLanguageView";
        public string AboutPageKey => "AboutPage";

        /// <summary>
        /// GetService returns null for an unregistered type rather than throwing, so a missing
        /// registration shows up as a null binding source.
        /// </summary>
        static T Get<T>() => DependencyRegistry.Services.GetService<T>();

        /// <summary>
        /// Shell and menu view models, plus the landing, about, language and QR scanner pages whose
        /// keys are listed above.
        /// </summary>
        public MainViewModel MainVM => Get<MainViewModel>();
        public MenuPageViewModel MenuPageVM => Get<MenuPageViewModel>();
        public LandingPageViewModel LandingVM => Get<LandingPageViewModel>();
        public AboutPageViewModel AboutPageVM => Get<AboutPageViewModel>();
        public ChangeLanguageViewViewModel ChangeLanguageViewVM => Get<ChangeLanguageViewViewModel>();
        public QrCodeScannerViewModel QrCodeScannerVM => Get<QrCodeScannerViewModel>();
        /// <summary>
        /// View models for the Tbm configuration detail, reached by TbmConfigDetailKey, and for the
        /// Tbm management menu.
        /// </summary>
        public TbmConfigDetailViewModel TbmConfigDetailVM => Get<TbmConfigDetailViewModel>();
        public TbmManagementMenuViewModel TbmManagementMenuVM => Get<TbmManagementMenuViewModel>();
        /// <summary>
        /// The system status page, keyed by SystemStatusKey, followed by the position and joystick
        /// pages.
        /// </summary>
        public SystemStatusVM SystemStatusVM => Get<SystemStatusVM>();
        public PositionViewPageVM PositionViewPageVM => Get<PositionViewPageVM>();
        public JoystickPageVM JoystickPageVM => Get<JoystickPageVM>();
        /// <summary>
        /// The coordinate manager and its coordinate page.
        /// </summary>
        public CoordinateManagerVM CoordinateManagerVM => Get<CoordinateManagerVM>();
        public CoordinatePageVM CoordinatePageVM => Get<CoordinatePageVM>();
        /// <summary>
        /// The ring viewer group: the viewer, the TscReferenceRing page and the ring list.
        /// </summary>
        public RingViewerVM RingViewerVM => Get<RingViewerVM>();
        public TscReferenceRingVM TscReferenceRingVM => Get<TscReferenceRingVM>();
        public RingListVM RingListVM => Get<RingListVM>();
        /// <summary>
        /// The five numbered free stationing wizard pages, followed by that wizard's joystick page;
        /// page 1 is the one FreeStationingWizardPage1Key names.
        /// </summary>
        public FreeStationingWizardPage1VM FreeStationingWizardPage1VM => Get<FreeStationingWizardPage1VM>();
        public FreeStationingWizardPage2VM FreeStationingWizardPage2VM => Get<FreeStationingWizardPage2VM>();
        public FreeStationingWizardPage3VM FreeStationingWizardPage3VM => Get<FreeStationingWizardPage3VM>();
        public FreeStationingWizardPage4VM FreeStationingWizardPage4VM => Get<FreeStationingWizardPage4VM>();
        public FreeStationingWizardPage5VM FreeStationingWizardPage5VM => Get<FreeStationingWizardPage5VM>();
        public FreeStationingWizardJoystickPageVM FreeStationingWizardJoystickPageVM => Get<FreeStationingWizardJoystickPageVM>();
        /// <summary>
        /// Orientation wizard pages, with page 1b listed between pages 1 and 2.
        /// </summary>
        public OrientationWizardPage1VM OrientationWizardPage1VM => Get<OrientationWizardPage1VM>();
        public OrientationWizardPage1bVM OrientationWizardPage1bVM => Get<OrientationWizardPage1bVM>();
        public OrientationWizardPage2VM OrientationWizardPage2VM => Get<OrientationWizardPage2VM>();
        /// <summary>
        /// Relocation wizard pages 1 to 7, including the 3b and 5b variants.
        /// </summary>
        public RelocationWizardPage1VM RelocationWizardPage1VM => Get<RelocationWizardPage1VM>();
        public RelocationWizardPage2VM RelocationWizardPage2VM => Get<RelocationWizardPage2VM>();
        public RelocationWizardPage3VM RelocationWizardPage3VM => Get<RelocationWizardPage3VM>();
        public RelocationWizardPage3bVM RelocationWizardPage3bVM => Get<RelocationWizardPage3bVM>();
        public RelocationWizardPage4VM RelocationWizardPage4VM => Get<RelocationWizardPage4VM>();
        public RelocationWizardPage5VM RelocationWizardPage5VM => Get<RelocationWizardPage5VM>();
        public RelocationWizardPage5bVM RelocationWizardPage5bVM => Get<RelocationWizardPage5bVM>();
        public RelocationWizardPage6VM RelocationWizardPage6VM => Get<RelocationWizardPage6VM>();
        public RelocationWizardPage7VM RelocationWizardPage7VM => Get<RelocationWizardPage7VM>();
        /// <summary>
        /// Direction control wizard pages 1 and 2.
        /// </summary>
        public DirectionControlWizardPage1VM DirectionControlWizardPage1VM => Get<DirectionControlWizardPage1VM>();
        public DirectionControlWizardPage2VM DirectionControlWizardPage2VM => Get<DirectionControlWizardPage2VM>();
        /// <summary>
        /// New segment reference prism wizard: page 1, its joystick page, then page 2.
        /// </summary>
        public NewSegmentReferencePrismWizardPage1VM NewSegmentReferencePrismWizardPage1VM => Get<NewSegmentReferencePrismWizardPage1VM>();
        public NewSegmentReferencePrismWizardJoystickPageVM NewSegmentReferencePrismWizardJoystickPageVM => Get<NewSegmentReferencePrismWizardJoystickPageVM>();
        public NewSegmentReferencePrismWizardPage2VM NewSegmentReferencePrismWizardPage2VM => Get<NewSegmentReferencePrismWizardPage2VM>();
        /// <summary>
        /// New tunnel target prism wizard: page 1, its joystick page, then page 2.
        /// </summary>
        public NewTunnelTargetPrismWizardPage1VM NewTunnelTargetPrismWizardPage1VM => Get<NewTunnelTargetPrismWizardPage1VM>();
        public NewTunnelTargetPrismWizardJoystickPageVM NewTunnelTargetPrismWizardJoystickPageVM => Get<NewTunnelTargetPrismWizardJoystickPageVM>();
        public NewTunnelTargetPrismWizardPage2VM NewTunnelTargetPrismWizardPage2VM => Get<NewTunnelTargetPrismWizardPage2VM>();
        /// <summary>
        /// Segment reference prism measurement wizard. Page 2 reports itself as the last page and
        /// asks the server for its state each time it is initialised.
        /// </summary>
        public SegmentReferencePrismMeasurementWizardPage1VM SegmentReferencePrismMeasurementWizardPage1VM => Get<SegmentReferencePrismMeasurementWizardPage1VM>();
        public SegmentReferencePrismMeasurementWizardPage2VM SegmentReferencePrismMeasurementWizardPage2VM => Get<SegmentReferencePrismMeasurementWizardPage2VM>();
        /// <summary>
        /// Tunnel target prism measurement wizard. Page 1 reports itself as the first page and
        /// moves to page 2 through the VersionManager key, and page 2 reports itself as the last
        /// page.
        /// </summary>
        public TunnelTargetPrismMeasurementWizardPage1VM TunnelTargetPrismMeasurementWizardPage1VM => Get<TunnelTargetPrismMeasurementWizardPage1VM>();
        public TunnelTargetPrismMeasurementWizardPage2VM TunnelTargetPrismMeasurementWizardPage2VM => Get<TunnelTargetPrismMeasurementWizardPage2VM>();
    }
}
