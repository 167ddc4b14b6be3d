/*
 * Registers the remote-controlled pages with dependency injection and builds a lookup from each
 * page's remote command key to a page name. Each key property reads a value from
 * RemoteCommandPaths on every access. RegisterViews uses the same property both as the service key
 * of a keyed View singleton and as the PagesMapper key, so a registered page and its mapped name
 * share one key. PagesMapper stays null until RegisterViews runs, and every key must be distinct
 * or Add throws.
 */
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Pririzo.Web.WebSockets;
using CyveLia.Views.Pririzo;
using CyveLia.Views.Pririzo.CoordinateManager;
using CyveLia.Views.Pririzo.DirectionControlWizard;
using CyveLia.Views.Pririzo.FreeStationingWizard;
using CyveLia.Views.Pririzo.NewSegmentReferencePrismWizard;
using CyveLia.Views.Pririzo.NewTunnelTargetPrismWizard;
using CyveLia.Views.Pririzo.OrientationWizard;
using CyveLia.Views.Pririzo.PositionView;
using CyveLia.Views.Pririzo.RelocationWizard;
using CyveLia.Views.Pririzo.RingViewer;
using CyveLia.Views.Pririzo.SegmentReferencePrismMeasurementWizard;
using CyveLia.Views.Pririzo.TotalStation;
using CyveLia.Views.Pririzo.TunnelTargetPrismMeasurementWizard;

namespace CyveLia.Service;

public class VersionManager
{
    /// <summary>
    /// Maps a remote command key to the page's class name, with a numeric suffix for the three free
    /// stationing joystick pages. It is static and assigned only in RegisterViews, which creates a
    /// fresh map on each call. A second call therefore drops the earlier entries, while the service
    /// registrations already made remain.
    /// </summary>
    public static Dictionary<string, string> PagesMapper { get; set; }

    /// <summary>
    /// Every key property is expression-bodied with no backing field, so it returns whatever
    /// RemoteCommandPaths holds at the time of the read. Lookups into PagesMapper or the container
    /// succeed only while these values equal the ones read during RegisterViews. Most keys read a
    /// Name member; this one reads Prefix, and PositionViewKey and CoordinatePageKey read PageName.
    /// </summary>
    public static string TbmManagementMenuKey => RemoteCommandPaths.TbmManagementMenu.Prefix;
    public static string PositionViewKey => RemoteCommandPaths.PositionView.PageName;
    public static string OrientationWizardPage1Key => RemoteCommandPaths.Orientation.Page1.Name;
    public static string OrientationWizardPage2Key => RemoteCommandPaths.Orientation.Page2.Name;
    public static string OrientationWizardPage1BKey => RemoteCommandPaths.Orientation.Page1b.Name;
    public static string JoystickPageKey => RemoteCommandPaths.Joystick.Name;
    public static string RelocationWizardPage1Key => RemoteCommandPaths.Relocation.Page1.Name;
    public static string RelocationWizardPage2Key => RemoteCommandPaths.Relocation.Page2.Name;
    public static string RelocationWizardPage3Key => RemoteCommandPaths.Relocation.Page3.Name;
    public static string RelocationWizardPage3BKey => RemoteCommandPaths.Relocation.Page3B.Name;
    public static string RelocationWizardPage4Key => RemoteCommandPaths.Relocation.Page4.Name;
    public static string RelocationWizardPage5Key => RemoteCommandPaths.Relocation.Page5.Name;
    public static string RelocationWizardPage5BKey => RemoteCommandPaths.Relocation.Page5B.Name;
    public static string RelocationWizardPage6Key => RemoteCommandPaths.Relocation.Page6.Name;
    public static string RelocationWizardPage7Key => RemoteCommandPaths.Relocation.Page7.Name;
    public static string DirectionControlWizardPage1Key => RemoteCommandPaths.DirectionControl.Page1.Name;
    public static string DirectionControlWizardPage2Key => RemoteCommandPaths.DirectionControl.Page2.Name;
    public static string NewSegmentReferencePrismWizardPage1Key => RemoteCommandPaths.NewSegmentReferencePrism.Page1.Name;
    public static string NewSegmentReferencePrismWizardJoystickPageKey => RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.Name;
    public static string NewSegmentReferencePrismWizardPage2Key => RemoteCommandPaths.NewSegmentReferencePrism.Page2.Name;
    public static string SegmentReferencePrismMeasurementWizardPage1Key => RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.Name;
    public static string SegmentReferencePrismMeasurementWizardPage2Key => RemoteCommandPaths.SegmentReferencePrismMeasurement.Page2.Name;
    public static string NewTunnelTargetPrismWizardPage1Key => RemoteCommandPaths.NewTunnelTargetPrism.Page1.Name;
    public static string NewTunnelTargetPrismWizardJoystickPageKey => RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.Name;
    public static string NewTunnelTargetPrismWizardPage2Key => RemoteCommandPaths.NewTunnelTargetPrism.Page2.Name;
    public static string TunnelTargetPrismMeasurementWizardPage1Key => RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.Name;
    public static string TunnelTargetPrismMeasurementWizardPage2Key => RemoteCommandPaths.TunnelTargetPrismMeasurement.Page2.Name;
    public static string FreeStationingWizardPage2Key => RemoteCommandPaths.FreeStationing.Page2.Name;
    public static string FreeStationingWizardPage3Key => RemoteCommandPaths.FreeStationing.Page3.Name;
    public static string FreeStationingWizardPage4Key => RemoteCommandPaths.FreeStationing.Page4.Name;
    public static string FreeStationingWizardPage5Key => RemoteCommandPaths.FreeStationing.Page5.Name;
    /// <summary>
    /// These three keys come from separate members of one JoystickPage node and all resolve to the
    /// same page class, so they must still differ from each other to keep both the service keys and
    /// the map entries apart.
    /// </summary>
    public static string FreeStationingWizardJoystickPage1Key => RemoteCommandPaths.FreeStationing.JoystickPage.NamePage1;
    public static string FreeStationingWizardJoystickPage2Key => RemoteCommandPaths.FreeStationing.JoystickPage.NamePage2;
    public static string FreeStationingWizardJoystickPage3Key => RemoteCommandPaths.FreeStationing.JoystickPage.NamePage3;
    public static string CoordinateManagerPageKey => RemoteCommandPaths.CoordinateManager.Name;
    public static string CoordinatePageKey => RemoteCommandPaths.CoordinateManager.CoordinatePage.PageName;
    public static string RingViewerPageKey => RemoteCommandPaths.RingViewer.Name;

    /// <summary>
    /// Pairs each of the 37 registrations with a PagesMapper entry under the same key property, so
    /// a key found in the map has a View registered under it. Singleton lifetime means each key
    /// yields one page instance that is reused on every resolution, so a page's state carries over
    /// between visits.
    /// </summary>
    public static void RegisterViews(IServiceCollection services)
    {
        // Created before any Add so the first insert has a map. A repeated key makes Add throw
        // ArgumentException, which also skips every registration after it and leaves the container
        // partly filled.
        PagesMapper = new Dictionary<string, string>();

        // Each page is registered under the View service type with a string key, so callers
        // resolve it by asking for a keyed View rather than by its concrete class.
        services.AddKeyedSingleton<View, TbmManagementMenu>(TbmManagementMenuKey);
        // These names are string literals, not nameof, so they must be edited by hand if a page
        // class is renamed.
        PagesMapper.Add(TbmManagementMenuKey, "TbmManagementMenu");

        services.AddKeyedSingleton<View, PositionViewPage>(PositionViewKey);
        PagesMapper.Add(PositionViewKey, "PositionViewPage");

        // The orientation wizard registers Page1, Page2 and Page1b; because each has its own key,
        // their order here does not affect which page a key resolves to.
        services.AddKeyedSingleton<View, OrientationWizardPage1>(OrientationWizardPage1Key);
        PagesMapper.Add(OrientationWizardPage1Key, "OrientationWizardPage1");

        services.AddKeyedSingleton<View, OrientationWizardPage2>(OrientationWizardPage2Key);
        PagesMapper.Add(OrientationWizardPage2Key, "OrientationWizardPage2");

        services.AddKeyedSingleton<View, OrientationWizardPage1b>(OrientationWizardPage1BKey);
        PagesMapper.Add(OrientationWizardPage1BKey, "OrientationWizardPage1b");

        services.AddKeyedSingleton<View, JoystickPage>(JoystickPageKey);
        PagesMapper.Add(JoystickPageKey, "JoystickPage");

        // The relocation wizard uses nine keys, including the b variants of pages 3 and 5, each
        // bound to its own page class.
        services.AddKeyedSingleton<View, RelocationWizardPage1>(RelocationWizardPage1Key);
        PagesMapper.Add(RelocationWizardPage1Key, "RelocationWizardPage1");

        services.AddKeyedSingleton<View, RelocationWizardPage2>(RelocationWizardPage2Key);
        PagesMapper.Add(RelocationWizardPage2Key, "RelocationWizardPage2");

        services.AddKeyedSingleton<View, RelocationWizardPage3>(RelocationWizardPage3Key);
        PagesMapper.Add(RelocationWizardPage3Key, "RelocationWizardPage3");

        services.AddKeyedSingleton<View, RelocationWizardPage3b>(RelocationWizardPage3BKey);
        PagesMapper.Add(RelocationWizardPage3BKey, "RelocationWizardPage3b");

        services.AddKeyedSingleton<View, RelocationWizardPage4>(RelocationWizardPage4Key);
        PagesMapper.Add(RelocationWizardPage4Key, "RelocationWizardPage4");

        services.AddKeyedSingleton<View, RelocationWizardPage5>(RelocationWizardPage5Key);
        PagesMapper.Add(RelocationWizardPage5Key, "RelocationWizardPage5");

        services.AddKeyedSingleton<View, RelocationWizardPage5b>(RelocationWizardPage5BKey);
        PagesMapper.Add(RelocationWizardPage5BKey, "RelocationWizardPage5b");

        services.AddKeyedSingleton<View, RelocationWizardPage6>(RelocationWizardPage6Key);
        PagesMapper.Add(RelocationWizardPage6Key, "RelocationWizardPage6");

        services.AddKeyedSingleton<View, RelocationWizardPage7>(RelocationWizardPage7Key);
        PagesMapper.Add(RelocationWizardPage7Key, "RelocationWizardPage7");

        services.AddKeyedSingleton<View, DirectionControlWizardPage1>(DirectionControlWizardPage1Key);
        PagesMapper.Add(DirectionControlWizardPage1Key, "DirectionControlWizardPage1");

        services.AddKeyedSingleton<View, DirectionControlWizardPage2>(DirectionControlWizardPage2Key);
        PagesMapper.Add(DirectionControlWizardPage2Key, "DirectionControlWizardPage2");

        // Both new-prism wizards follow the same pattern of first page, joystick page and second
        // page, each with its own class and instance, separate from the JoystickPage registered
        // above.
        services.AddKeyedSingleton<View, NewSegmentReferencePrismWizardPage1>(NewSegmentReferencePrismWizardPage1Key);
        PagesMapper.Add(NewSegmentReferencePrismWizardPage1Key, "NewSegmentReferencePrismWizardPage1");

        services.AddKeyedSingleton<View, NewSegmentReferencePrismWizardJoystickPage>(NewSegmentReferencePrismWizardJoystickPageKey);
        PagesMapper.Add(NewSegmentReferencePrismWizardJoystickPageKey, "NewSegmentReferencePrismWizardJoystickPage");

        services.AddKeyedSingleton<View, NewSegmentReferencePrismWizardPage2>(NewSegmentReferencePrismWizardPage2Key);
        PagesMapper.Add(NewSegmentReferencePrismWizardPage2Key, "NewSegmentReferencePrismWizardPage2");

        services.AddKeyedSingleton<View, SegmentReferencePrismMeasurementWizardPage1>(SegmentReferencePrismMeasurementWizardPage1Key);
        PagesMapper.Add(SegmentReferencePrismMeasurementWizardPage1Key, "SegmentReferencePrismMeasurementWizardPage1");

        services.AddKeyedSingleton<View, SegmentReferencePrismMeasurementWizardPage2>(SegmentReferencePrismMeasurementWizardPage2Key);
        PagesMapper.Add(SegmentReferencePrismMeasurementWizardPage2Key, "SegmentReferencePrismMeasurementWizardPage2");

        services.AddKeyedSingleton<View, NewTunnelTargetPrismWizardPage1>(NewTunnelTargetPrismWizardPage1Key);
        PagesMapper.Add(NewTunnelTargetPrismWizardPage1Key, "NewTunnelTargetPrismWizardPage1");

        services.AddKeyedSingleton<View, NewTunnelTargetPrismWizardJoystickPage>(NewTunnelTargetPrismWizardJoystickPageKey);
        PagesMapper.Add(NewTunnelTargetPrismWizardJoystickPageKey, "NewTunnelTargetPrismWizardJoystickPage");

        services.AddKeyedSingleton<View, NewTunnelTargetPrismWizardPage2>(NewTunnelTargetPrismWizardPage2Key);
        PagesMapper.Add(NewTunnelTargetPrismWizardPage2Key, "NewTunnelTargetPrismWizardPage2");
        
        services.AddKeyedSingleton<View, TunnelTargetPrismMeasurementWizardPage1>(TunnelTargetPrismMeasurementWizardPage1Key);
        PagesMapper.Add(TunnelTargetPrismMeasurementWizardPage1Key, "TunnelTargetPrismMeasurementWizardPage1");

        services.AddKeyedSingleton<View, TunnelTargetPrismMeasurementWizardPage2>(TunnelTargetPrismMeasurementWizardPage2Key);
        PagesMapper.Add(TunnelTargetPrismMeasurementWizardPage2Key, "TunnelTargetPrismMeasurementWizardPage2");

        services.AddKeyedSingleton<View, FreeStationingWizardPage2>(FreeStationingWizardPage2Key);
        PagesMapper.Add(FreeStationingWizardPage2Key, "FreeStationingWizardPage2");

        services.AddKeyedSingleton<View, FreeStationingWizardPage3>(FreeStationingWizardPage3Key);
        PagesMapper.Add(FreeStationingWizardPage3Key, "FreeStationingWizardPage3");

        services.AddKeyedSingleton<View, FreeStationingWizardPage4>(FreeStationingWizardPage4Key);
        PagesMapper.Add(FreeStationingWizardPage4Key, "FreeStationingWizardPage4");

        services.AddKeyedSingleton<View, FreeStationingWizardPage5>(FreeStationingWizardPage5Key);
        PagesMapper.Add(FreeStationingWizardPage5Key, "FreeStationingWizardPage5");

        // The same class FreeStationingWizardJoystickPage is registered under three keys. Keyed
        // singletons are cached per registration, so each key gets its own instance. The map
        // appends a digit to nameof, giving FreeStationingWizardJoystickPage1, 2 and 3, so the
        // three names stay apart even though they share a class.
        services.AddKeyedSingleton<View, FreeStationingWizardJoystickPage>(FreeStationingWizardJoystickPage1Key);
        PagesMapper.Add(FreeStationingWizardJoystickPage1Key, nameof(FreeStationingWizardJoystickPage) + "1");


        // A separate key gives this instance state apart from the first joystick page.
        services.AddKeyedSingleton<View, FreeStationingWizardJoystickPage>(FreeStationingWizardJoystickPage2Key);
        PagesMapper.Add(FreeStationingWizardJoystickPage2Key, nameof(FreeStationingWizardJoystickPage) + "2");


        services.AddKeyedSingleton<View, FreeStationingWizardJoystickPage>(FreeStationingWizardJoystickPage3Key);
        PagesMapper.Add(FreeStationingWizardJoystickPage3Key,nameof(FreeStationingWizardJoystickPage) + "3");

        // Coordinate Manager
        services.AddKeyedSingleton<View, CoordinateManagerPage>(CoordinateManagerPageKey);
        PagesMapper.Add(CoordinateManagerPageKey, "CoordinateManagerPage");

        // CoordinatePageKey reads PageName under the CoordinateManager node and must differ from
        // CoordinateManagerPageKey, or the Add below throws.
        services.AddKeyedSingleton<View, CoordinatePage>(CoordinatePageKey);
        PagesMapper.Add(CoordinatePageKey, "CoordinatePage");

        // A page added after this one needs the same two steps: a keyed singleton and a matching
        // map entry under one key property.
        services.AddKeyedSingleton<View, RingViewerPage>(RingViewerPageKey);
        PagesMapper.Add(RingViewerPageKey, "RingViewerPage");
    }
}
