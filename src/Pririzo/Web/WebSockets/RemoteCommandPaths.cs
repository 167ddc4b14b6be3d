/*
 * Defines the fixed strings that name remote commands and pages, grouped into nested static
 * classes by screen: shared actions, the management menu, navigation, position view, a joystick
 * dialog, several multi-page wizards, a coordinate manager and a ring viewer. Most values are
 * built by joining a group prefix, often a page segment, and the field's own identifier taken with
 * nameof. The values are computed once, when each class's static fields are first initialized.
 * Nested classes read private segment fields declared in the outer class, so those outer fields
 * are initialized before any nested value that uses them is read. There are no methods and no
 * mutable state. Because of nameof, renaming a field can change the string it holds.
 */
using System.Reflection;

namespace Pririzo.Web.WebSockets
{
    /// <summary>
    /// Holds only nested static classes and static readonly string fields. None of the fields is
    /// const, so the strings are not compile-time constants and cannot appear in switch case labels
    /// or attribute arguments. Code that picks a command by value must compare against these
    /// runtime strings instead.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class RemoteCommandPaths
    {
        /// <summary>
        /// Private page segments shared by every nested wizard class; only code inside this class
        /// can reach them. A page class picks one of these for its command strings, and that is not
        /// always the segment matching its own class name (see Orientation and the prism-creation
        /// wizards). The letter in "Page3b" and "Page5b" is lower case, so every command built from
        /// them carries the lower-case letter.
        /// </summary>
        private static readonly string Page1Prefix = "Page1";
        private static readonly string Page2Prefix = "Page2";
        private static readonly string Page3Prefix = "Page3";
        private static readonly string Page3BPrefix = "Page3b";
        private static readonly string Page4Prefix = "Page4";
        private static readonly string Page5Prefix = "Page5";
        private static readonly string Page5BPrefix = "Page5b";
        private static readonly string Page6Prefix = "Page6";
        private static readonly string Page7Prefix = "Page7";
        /// <summary>
        /// Navigation suffixes that each wizard appends to its own WizardPrefix, giving one set of
        /// Cancel, Next, Finish and Previous commands per wizard; for example "RelocationWizard" +
        /// "Cancel" yields "RelocationWizardCancel".
        /// </summary>
        private static readonly string CancelSuffix = "Cancel";
        private static readonly string NextSuffix = "Next";
        private static readonly string PreviousSuffix = "Previous";
        private static readonly string FinishSuffix = "Finish";
        /// <summary>
        /// Appended by Common.UserNotification, Navigation, PositionView, Joystick, each wizard,
        /// CoordinateManager and RingViewer to form that group's disconnect notice; for example
        /// PositionView produces "PositionViewDisconnected".
        /// </summary>
        private static readonly string DisconnectedSuffix = "Disconnected";
        /// <summary>
        /// Read only by Common.GetCurrentPage. Because it is a literal rather than a nameof, the
        /// resulting string does not follow the name of the field that uses it.
        /// </summary>
        private static readonly string CurrentPage = "CurrentPage";

        /// <summary>
        /// Commands that are not tied to one screen.
        /// </summary>
        public static class Common
        {
            /// <summary>
            /// Prefix must stay above every field in this class that reads it. Static field
            /// initializers run in the order they are written, and a field read before its own
            /// initializer has run is still null. Concatenating null adds nothing, so if Prefix
            /// moved below CloseOverlayWindow, that field would quietly become "CloseOverlayWindow"
            /// with no error.
            /// </summary>
            public static readonly string Prefix = "Common";
            /// <summary>
            /// nameof returns the identifier of the field being declared, so the value is "Common"
            /// + "CloseOverlayWindow" = "CommonCloseOverlayWindow". Renaming the field changes the
            /// string.
            /// </summary>
            public static readonly string CloseOverlayWindow = Prefix + nameof(CloseOverlayWindow);
            public static readonly string ChangeLanguage = Prefix + nameof(ChangeLanguage);
            public static readonly string TerminateRemoteConnection = Prefix + nameof(TerminateRemoteConnection);
            public static readonly string IncreaseActiveUserConnection = nameof(IncreaseActiveUserConnection);
            /// <summary>
            /// The value is "Common" + "CurrentPage" = "CommonCurrentPage". It contains no "Get",
            /// because it uses the shared CurrentPage segment rather than nameof(GetCurrentPage).
            /// </summary>
            public static readonly string GetCurrentPage = Prefix + CurrentPage;

            public static class UserNotification
            {
                /// <summary>
                /// The qualified reference reads Common.Prefix, giving "CommonUserNotification".
                /// Every other field in this class starts with this value, so it must stay declared
                /// first.
                /// </summary>
                public static readonly string UserNotificationPrefix = RemoteCommandPaths.Common.Prefix + "UserNotification";
                /// <summary>
                /// Yields "CommonUserNotificationDisconnected".
                /// </summary>
                public static readonly string Disconnected = UserNotificationPrefix + DisconnectedSuffix;
                /// <summary>
                /// These three use literal endings instead of nameof, so renaming a field leaves
                /// its value alone. MessageBoxOk, for example, stays
                /// "CommonUserNotificationMessageBoxOk".
                /// </summary>
                public static readonly string MessageBox = UserNotificationPrefix + "MessageBox";
                public static readonly string MessageBoxOk = UserNotificationPrefix + "MessageBoxOk";
                public static readonly string MessageBoxCancel = UserNotificationPrefix + "MessageBoxCancel";
            }
        }

        /// <summary>
        /// Commands for the management menu. Each value is Prefix followed by the field's own
        /// identifier, and this group has no Disconnected entry.
        /// </summary>
        public static class TbmManagementMenu
        {
            public static readonly string Prefix = "TbmManagementMenu";
            /// <summary>
            /// Yields "TbmManagementMenuGetState". The same identifier in other groups yields
            /// different strings because their prefixes differ.
            /// </summary>
            public static readonly string GetState = Prefix + nameof(GetState);
            public static readonly string LaunchJoystickDialog = Prefix + nameof(LaunchJoystickDialog);
            public static readonly string OkResponseForDialog = Prefix + nameof(OkResponseForDialog);
            public static readonly string LaunchRelocationWizard = Prefix + nameof(LaunchRelocationWizard);
            public static readonly string LaunchOrientationWizard = Prefix + nameof(LaunchOrientationWizard);
            public static readonly string LaunchDirectionControlWizard = Prefix + nameof(LaunchDirectionControlWizard);
            public static readonly string LaunchDirectionControlWizardOld = Prefix + nameof(LaunchDirectionControlWizard);
            public static readonly string LaunchSegmentReferenceMeasurementWizard = Prefix + nameof(LaunchSegmentReferenceMeasurementWizard);
            public static readonly string LaunchNewSegmentReferencePrismWizard = Prefix + nameof(LaunchNewSegmentReferencePrismWizard);
            public static readonly string LaunchTunnelTargetMeasurementWizard = Prefix + nameof(LaunchTunnelTargetMeasurementWizard);
            public static readonly string LaunchNewTunnelTargetPrismWizard = Prefix + nameof(LaunchNewTunnelTargetPrismWizard);
            public static readonly string LaunchFreeStationWizard = Prefix + nameof(LaunchFreeStationWizard);
            public static readonly string LaunchNewBacksightPrismWizard = Prefix + nameof(LaunchNewBacksightPrismWizard);
            /// <summary>
            /// These start with "TbmManagementMenu", so they differ from the strings in the
            /// Navigation group even though the names overlap; for example
            /// "TbmManagementMenuNavigationStop".
            /// </summary>
            public static readonly string NavigationStop = Prefix + nameof(NavigationStop);
            public static readonly string NavigationStart = Prefix + nameof(NavigationStart);
        }

        /// <summary>
        /// Commands for the navigation screen, all starting with "Navigation".
        /// </summary>
        public static class Navigation
        {
            public static readonly string Prefix = "Navigation";
            public static readonly string Disconnected = Prefix + DisconnectedSuffix;
            public static readonly string SystemStatus = Prefix + nameof(SystemStatus);
            public static readonly string SystemStatusLeaving = Prefix + nameof(SystemStatusLeaving);
            /// <summary>
            /// Built from the shared suffix, so the value is "NavigationUiControlsDisconnected" and
            /// ends in "Disconnected", although the field name ends in "Disconnect".
            /// </summary>
            public static readonly string UiControlsDisconnect = Prefix + "UiControls" + DisconnectedSuffix;
        }

        /// <summary>
        /// Position view strings. The group-level PageName is "PositionViewPage", and page-level
        /// commands add a page segment after the group prefix.
        /// </summary>
        public static class PositionView
        {
            public static readonly string Prefix = "PositionView";
            public static readonly string Disconnected = Prefix + DisconnectedSuffix;
            public static readonly string PageName = Prefix + "Page";

            public static class Page1
            {
                /// <summary>
                /// A bare literal with no group prefix, so the page name is just "Page1". The
                /// commands below still carry "PositionView" in front.
                /// </summary>
                public static readonly string Name = "Page1";
                /// <summary>
                /// Page1Prefix here is the outer private segment "Page1", not this class's Name.
                /// The value is "PositionView" + "Page1" + "GetState" =
                /// "PositionViewPage1GetState".
                /// </summary>
                public static readonly string GetState = RemoteCommandPaths.PositionView.Prefix + Page1Prefix + nameof(GetState);
                public static readonly string Leaving = RemoteCommandPaths.PositionView.Prefix + Page1Prefix + nameof(Leaving);
            }
        }

        /// <summary>
        /// Orientation wizard. Each page class has a Name built from a literal page label, while
        /// its commands are built from one of the shared page segments. In this wizard the two do
        /// not always match.
        /// </summary>
        public static class Orientation
        {
            public static readonly string WizardPrefix = "OrientationWizard";
            /// <summary>
            /// Navigation commands for this wizard, for example "OrientationWizardCancel" and
            /// "OrientationWizardNext".
            /// </summary>
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                /// <summary>
                /// Here the Name and the command segment agree. Name is "OrientationWizardPage1"
                /// and SetTwoFaces is "OrientationWizardPage1SetTwoFaces".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Orientation.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(SetPointWhetherMeasured);
                public static readonly string SetJoystickUsage = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(SetJoystickUsage);
                public static readonly string SetPointToIsMeasuredFirst = RemoteCommandPaths.Orientation.WizardPrefix + Page1Prefix + nameof(SetPointToIsMeasuredFirst);
            }
            /// <summary>
            /// Name is "OrientationWizardPage1b", but its commands use the Page2 segment, so
            /// GetState is "OrientationWizardPage2GetState". Turning commands on this page likewise
            /// read, for example, "OrientationWizardPage2TurnToDirection".
            /// </summary>
            public static class Page1b
            {
                public static readonly string Name = RemoteCommandPaths.Orientation.WizardPrefix + "Page1b";
                public static readonly string GetState = RemoteCommandPaths.Orientation.WizardPrefix + Page2Prefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = RemoteCommandPaths.Orientation.WizardPrefix + Page2Prefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = RemoteCommandPaths.Orientation.WizardPrefix + Page2Prefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = RemoteCommandPaths.Orientation.WizardPrefix + Page2Prefix + nameof(SetTurningSpeed);
            }
            /// <summary>
            /// Name is "OrientationWizardPage2", but its commands use the Page3 segment: GetState
            /// is "OrientationWizardPage3GetState". It therefore differs from Page1b.GetState,
            /// which holds the Page2 segment.
            /// </summary>
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.Orientation.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.Orientation.WizardPrefix + Page3Prefix + nameof(GetState);
                public static readonly string SetPointWhetherSaved = RemoteCommandPaths.Orientation.WizardPrefix + Page3Prefix + nameof(SetPointWhetherSaved);
            }
        }

        /// <summary>
        /// Joystick dialog. Name ("JoystickPage") shares no prefix with the commands, which all
        /// start with DialogPrefix.
        /// </summary>
        public static class Joystick
        {
            public static readonly string Name = "JoystickPage";
            public static readonly string DialogPrefix = "JoystickDialog";
            public static readonly string Disconnected = DialogPrefix + DisconnectedSuffix;
            /// <summary>
            /// For example "JoystickDialog" + "TurnToDirectionStop" =
            /// "JoystickDialogTurnToDirectionStop".
            /// </summary>
            public static readonly string TurnToDirectionStop = DialogPrefix + nameof(TurnToDirectionStop);
            public static readonly string TurnToDirection = DialogPrefix + nameof(TurnToDirection);
            public static readonly string SetTurningSpeed = DialogPrefix + nameof(SetTurningSpeed);
            public static readonly string TurnLaserOn = DialogPrefix + nameof(TurnLaserOn);
            /// <summary>
            /// The field name already starts with the dialog prefix, so the value repeats it:
            /// "JoystickDialogJoystickDialogClose".
            /// </summary>
            public static readonly string JoystickDialogClose = DialogPrefix + nameof(JoystickDialogClose);
            public static readonly string GetState = DialogPrefix + nameof(GetState);
        }

        /// <summary>
        /// Relocation wizard with nine page classes. In each of them the Name literal and the
        /// command segment name the same page, so a page's Name is a prefix of its commands.
        /// </summary>
        public static class Relocation
        {
            public static readonly string WizardPrefix = "RelocationWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                /// <summary>
                /// Name is "RelocationWizardPage1" and GetState is "RelocationWizardPage1GetState".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.Relocation.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.Relocation.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = RemoteCommandPaths.Relocation.WizardPrefix + Page1Prefix + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = RemoteCommandPaths.Relocation.WizardPrefix + Page1Prefix + nameof(SetPointWhetherMeasured);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page2Prefix + nameof(GetState);
            }
            public static class Page3
            {
                /// <summary>
                /// The largest settings page. Each setter is WizardPrefix + "Page3" + identifier,
                /// for example "RelocationWizardPage3SetPosChainage".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page3";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetNumberSets);
                public static readonly string SetJoystickUsage = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetJoystickUsage);
                public static readonly string SetAimManually = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetAimManually);
                public static readonly string SetPointId = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetPointId);
                public static readonly string SetPrismType = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetPrismType);
                public static readonly string SetPosChainage = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetPosChainage);
                public static readonly string SetPosHor = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetPosHor);
                public static readonly string SetPosVert = RemoteCommandPaths.Relocation.WizardPrefix + Page3Prefix + nameof(SetPosVert);
            }
            public static class Page3B
            {
                /// <summary>
                /// The class name uses an upper-case B, but both the Name literal and the shared
                /// segment use lower case. Name is "RelocationWizardPage3b" and TurnToDirection is
                /// "RelocationWizardPage3bTurnToDirection".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page3b";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page3BPrefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = RemoteCommandPaths.Relocation.WizardPrefix + Page3BPrefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = RemoteCommandPaths.Relocation.WizardPrefix + Page3BPrefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = RemoteCommandPaths.Relocation.WizardPrefix + Page3BPrefix + nameof(SetTurningSpeed);
            }
            public static class Page4
            {
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page4";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page4Prefix + nameof(GetState);
            }
            public static class Page5
            {
                /// <summary>
                /// Holds the same setting identifiers as Page1 plus joystick and order settings.
                /// The Page5 segment keeps them apart, for example
                /// "RelocationWizardPage5SetTwoFaces" versus "RelocationWizardPage1SetTwoFaces".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page5";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(SetPointWhetherMeasured);
                public static readonly string SetJoystickUsage = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(SetJoystickUsage);
                public static readonly string SetPointToIsMeasuredFirst = RemoteCommandPaths.Relocation.WizardPrefix + Page5Prefix + nameof(SetPointToIsMeasuredFirst);
            }
            public static class Page5B
            {
                /// <summary>
                /// Name is "RelocationWizardPage5b" and the turning commands use the same "Page5b"
                /// segment.
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page5b";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page5BPrefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = RemoteCommandPaths.Relocation.WizardPrefix + Page5BPrefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = RemoteCommandPaths.Relocation.WizardPrefix + Page5BPrefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = RemoteCommandPaths.Relocation.WizardPrefix + Page5BPrefix + nameof(SetTurningSpeed);
            }
            public static class Page6
            {
                /// <summary>
                /// Repeat appears on both Page6 and Page7. The page segment keeps the two strings
                /// apart: "RelocationWizardPage6Repeat" and "RelocationWizardPage7Repeat".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page6";
                public static readonly string GetState = RemoteCommandPaths.Relocation.WizardPrefix + Page6Prefix + nameof(GetState);
                public static readonly string SetPointWhetherSaved = RemoteCommandPaths.Relocation.WizardPrefix + Page6Prefix + nameof(SetPointWhetherSaved);
                public static readonly string Repeat = RemoteCommandPaths.Relocation.WizardPrefix + Page6Prefix + nameof(Repeat);
            }
            public static class Page7
            {
                public static readonly string Name = RemoteCommandPaths.Relocation.WizardPrefix + "Page7";
                public static readonly string GetState =  RemoteCommandPaths.Relocation.WizardPrefix + Page7Prefix + nameof(GetState);
                public static readonly string Repeat = RemoteCommandPaths.Relocation.WizardPrefix + Page7Prefix + nameof(Repeat);
            }
        }

        /// <summary>
        /// Direction control wizard with two pages. Each page's Name and command segment agree, as
        /// in Relocation.
        /// </summary>
        public static class DirectionControl
        {
            public static readonly string WizardPrefix = "DirectionControlWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                /// <summary>
                /// For example SetNumberSets yields "DirectionControlWizardPage1SetNumberSets".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.DirectionControl.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.DirectionControl.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.DirectionControl.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.DirectionControl.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = RemoteCommandPaths.DirectionControl.WizardPrefix + Page1Prefix + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = RemoteCommandPaths.DirectionControl.WizardPrefix + Page1Prefix + nameof(SetPointWhetherMeasured);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.DirectionControl.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.DirectionControl.WizardPrefix + Page2Prefix + nameof(GetState);
            }
        }

        /// <summary>
        /// Recalibration wizard. Only Page1 carries settings; the other pages expose just a Name
        /// and GetState.
        /// </summary>
        public static class Recalibration
        {
            public static readonly string WizardPrefix = "RecalibrationWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page1";
                /// <summary>
                /// Yields "RecalibrationWizardPage1GetState".
                /// </summary>
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.Recalibration.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.Recalibration.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = RemoteCommandPaths.Recalibration.WizardPrefix + Page1Prefix + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = RemoteCommandPaths.Recalibration.WizardPrefix + Page1Prefix + nameof(SetPointWhetherMeasured);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page2Prefix + nameof(GetState);
            }
            public static class Page3
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page3";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page3Prefix + nameof(GetState);
            }
            public static class Page4
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix+ "Page4";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page4Prefix + nameof(GetState);
            }
            public static class Page5
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page5";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page5Prefix + nameof(GetState);
            }
            public static class Page5B
            {
                /// <summary>
                /// Name comes from the literal "Page5B", so it is "RecalibrationWizardPage5B".
                /// GetState comes from the shared segment, so it is
                /// "RecalibrationWizardPage5bGetState", and the two strings differ in the case of
                /// that letter.
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page5B";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page5BPrefix + nameof(GetState);
            }
            public static class Page6
            {
                public static readonly string Name = RemoteCommandPaths.Recalibration.WizardPrefix + "Page6";
                public static readonly string GetState = RemoteCommandPaths.Recalibration.WizardPrefix + Page6Prefix + nameof(GetState);
            }
        }

        /// <summary>
        /// Wizard for creating a segment reference prism. Its page Names use literal labels, while
        /// the commands of Page1 and JoystickPage are built from other page segments.
        /// </summary>
        public static class NewSegmentReferencePrism
        {
            public static readonly string WizardPrefix = "NewSegmentReferencePrismWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                /// <summary>
                /// Name is "NewSegmentReferencePrismWizardPage1", but every command here uses the
                /// Page3 segment. SetRingNumber, for example, is
                /// "NewSegmentReferencePrismWizardPage3SetRingNumber".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetNumberSets);
                public static readonly string SetJoystickUsage = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetJoystickUsage);
                public static readonly string SetAimManually = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetAimManually);
                public static readonly string SetPointId = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetPointId);
                public static readonly string SetPrismType = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetPrismType);
                public static readonly string SetPosChainage = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetPosChainage);
                public static readonly string SetPosHor = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetPosHor);
                public static readonly string SetPosVert = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetPosVert);
                public static readonly string SetRingNumber = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page3Prefix + nameof(SetRingNumber);
            }
            public static class JoystickPage
            {
                /// <summary>
                /// nameof(JoystickPage) inside this class gives "JoystickPage", so Name is
                /// "NewSegmentReferencePrismWizardJoystickPage". The commands use the "Page5b"
                /// segment instead, for example
                /// "NewSegmentReferencePrismWizardPage5bTurnToDirection".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + nameof(JoystickPage);
                public static readonly string GetState = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page5BPrefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page5BPrefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page5BPrefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page5BPrefix + nameof(SetTurningSpeed);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + "Page2";
                /// <summary>
                /// Here the Name and the command segment agree:
                /// "NewSegmentReferencePrismWizardPage2GetState".
                /// </summary>
                public static readonly string GetState = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page2Prefix + nameof(GetState);
                public static readonly string SetCreateBackSightPrism = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page2Prefix + nameof(SetCreateBackSightPrism);
                public static readonly string SetCreateSegmentReferencePrism = RemoteCommandPaths.NewSegmentReferencePrism.WizardPrefix + Page2Prefix + nameof(SetCreateSegmentReferencePrism);
            }
        }

        public static class SegmentReferencePrismMeasurement
        {
            /// <summary>
            /// Measurement wizard for segment reference prisms. Page1's commands use the Page1
            /// segment, for example
            /// "SegmentReferencePrismMeasurementWizardPage1AddSegmentReferencePrism".
            /// </summary>
            public static readonly string WizardPrefix = "SegmentReferencePrismMeasurementWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                public static readonly string Name = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddSegmentReferencePrism = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page1Prefix + nameof(AddSegmentReferencePrism);
                public static readonly string SetPointWhetherUsed = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetPointWhetherUsed);
            }

            public static class Page2
            {
                /// <summary>
                /// Name is "SegmentReferencePrismMeasurementWizardPage2" and GetState uses the same
                /// Page2 segment.
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page2Prefix + nameof(GetState);
                public static readonly string SetPointWhetherSaved = RemoteCommandPaths.SegmentReferencePrismMeasurement.WizardPrefix + Page3Prefix + nameof(SetPointWhetherSaved);
            }
        }

        /// <summary>
        /// Wizard for creating a tunnel target prism. It has the same layout as
        /// NewSegmentReferencePrism but a different WizardPrefix, so none of its strings repeat
        /// that wizard's.
        /// </summary>
        public static class NewTunnelTargetPrism
        {
            public static readonly string WizardPrefix = "NewTunnelTargetPrismWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                /// <summary>
                /// The commands use the Page3 segment, and SetDescription takes the place of
                /// SetRingNumber: "NewTunnelTargetPrismWizardPage3SetDescription".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + "Page1";
                public static readonly string GetState = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetNumberSets);
                public static readonly string SetJoystickUsage = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetJoystickUsage);
                public static readonly string SetAimManually = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetAimManually);
                public static readonly string SetPointId = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetPointId);
                public static readonly string SetPrismType = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetPrismType);
                public static readonly string SetPosChainage = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetPosChainage);
                public static readonly string SetPosHor = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetPosHor);
                public static readonly string SetPosVert = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetPosVert);
                public static readonly string SetDescription = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page3Prefix + nameof(SetDescription);
            }
            public static class JoystickPage
            {
                /// <summary>
                /// Name is "NewTunnelTargetPrismWizardJoystickPage", while the commands use the
                /// "Page5b" segment, for example "NewTunnelTargetPrismWizardPage5bSetTurningSpeed".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + nameof(JoystickPage);
                public static readonly string GetState = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page5BPrefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page5BPrefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page5BPrefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page5BPrefix + nameof(SetTurningSpeed);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + "Page2";
                /// <summary>
                /// Name and commands agree on the Page2 segment, for example
                /// "NewTunnelTargetPrismWizardPage2SetCreateTunnelTargetPrism".
                /// </summary>
                public static readonly string GetState = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page2Prefix + nameof(GetState);
                public static readonly string SetCreateBackSightPrism = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page2Prefix + nameof(SetCreateBackSightPrism);
                public static readonly string SetCreateTunnelTargetPrism = RemoteCommandPaths.NewTunnelTargetPrism.WizardPrefix + Page2Prefix + nameof(SetCreateTunnelTargetPrism);
            }
        }

        public static class TunnelTargetPrismMeasurement
        {
            /// <summary>
            /// Measurement wizard for tunnel target prisms, with two pages.
            /// </summary>
            public static readonly string WizardPrefix = "TunnelTargetPrismMeasurementWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;

            public static class Page1
            {
                public static readonly string Name = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + "Page1";
                /// <summary>
                /// Yields "TunnelTargetPrismMeasurementWizardPage1GetState". AddTunnelTargetPrism
                /// and SetPointWhetherUsed follow the same pattern.
                /// </summary>
                public static readonly string GetState = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page1Prefix + nameof(GetState);
                public static readonly string SetTwoFaces = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetNumberSets);
                public static readonly string AddTunnelTargetPrism = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page1Prefix + nameof(AddTunnelTargetPrism);
                public static readonly string SetPointWhetherUsed = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page1Prefix + nameof(SetPointWhetherUsed);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + "Page2";
                public static readonly string GetState = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page2Prefix + nameof(GetState);
                public static readonly string SetPointWhetherSaved = RemoteCommandPaths.TunnelTargetPrismMeasurement.WizardPrefix + Page3Prefix + nameof(SetPointWhetherSaved);
            }
        }

        public static class FreeStationing
        {
            /// <summary>
            /// Free stationing wizard. Unlike the other wizards, each page's Name is built from the
            /// shared segment, and each command is built on top of that Name, so the two always
            /// agree.
            /// </summary>
            public static readonly string WizardPrefix = "FreeStationingWizard";
            public static readonly string Cancel = WizardPrefix + CancelSuffix;
            public static readonly string Next = WizardPrefix + NextSuffix;
            public static readonly string Finish = WizardPrefix + FinishSuffix;
            public static readonly string Previous = WizardPrefix + PreviousSuffix;
            public static readonly string Disconnected = WizardPrefix + DisconnectedSuffix;
            /// <summary>
            /// Wizard-level commands beyond the usual four, for example
            /// "FreeStationingWizardGoToPage" and "FreeStationingWizardGetWizardMode".
            /// </summary>
            public static readonly string GetWizardMode = WizardPrefix + nameof(GetWizardMode);
            public static readonly string GoToPage = WizardPrefix + nameof(GoToPage);
            public static readonly string GoBackToPage = WizardPrefix + nameof(GoBackToPage);

            public static class Page1
            {
                /// <summary>
                /// Name must stay first in each page class, because every command below reads it
                /// and static initializers run in written order. Name is
                /// "FreeStationingWizardPage1", and SetMeasurementMode becomes
                /// "FreeStationingWizardPage1SetMeasurementMode".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.FreeStationing.WizardPrefix + Page1Prefix;
                public static readonly string GetState = Name + nameof(GetState);
                public static readonly string SetTwoFaces = Name + nameof(SetTwoFaces);
                public static readonly string SetNumberSets = Name + nameof(SetNumberSets);
                public static readonly string AddBacksightPrism = Name + nameof(AddBacksightPrism);
                public static readonly string SetPointWhetherMeasured = Name + nameof(SetPointWhetherMeasured);
                public static readonly string SetJoystickUsage = Name + nameof(SetJoystickUsage);
                public static readonly string SetMeasurementMode = Name + nameof(SetMeasurementMode);
            }
            public static class Page2
            {
                public static readonly string Name = RemoteCommandPaths.FreeStationing.WizardPrefix + Page2Prefix;
                public static readonly string GetState = Name + nameof(GetState);
            }
            public static class Page3
            {
                /// <summary>
                /// Yields "FreeStationingWizardPage3". RetryFailedMeasurements, for example,
                /// becomes "FreeStationingWizardPage3RetryFailedMeasurements".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.FreeStationing.WizardPrefix + Page3Prefix;
                public static readonly string GetState = Name + nameof(GetState);
                public static readonly string SetNewStationName = Name + nameof(SetNewStationName);
                public static readonly string SetPointWhetherCalculated = Name + nameof(SetPointWhetherCalculated);
                public static readonly string RetryFailedMeasurements = Name + nameof(RetryFailedMeasurements);
            }
            public static class Page4
            {
                public static readonly string Name = RemoteCommandPaths.FreeStationing.WizardPrefix + Page4Prefix;
                public static readonly string GetState = Name + nameof(GetState);
                public static readonly string SetSelectedPrismType = Name + nameof(SetSelectedPrismType);
                /// <summary>
                /// Uses a literal ending instead of nameof, so the value is
                /// "FreeStationingWizardPage4SetPrismUsageType" and does not follow the field's
                /// name.
                /// </summary>
                public static readonly string SetSelectedPrismUsageType = Name + "SetPrismUsageType";
                public static readonly string SetChainage = Name + nameof(SetChainage);
                public static readonly string SetNewBacksightPrismName = Name + nameof(SetNewBacksightPrismName);
                /// <summary>
                /// For example "FreeStationingWizardPage4SetDistanceToAlignmentHz"; the Vt variant
                /// differs only in its last two letters.
                /// </summary>
                public static readonly string SetDistanceToAlignmentHz = Name + nameof(SetDistanceToAlignmentHz);
                public static readonly string SetDistanceToAlignmentVt = Name + nameof(SetDistanceToAlignmentVt);
                public static readonly string SetJoystickUsage = Name + nameof(SetJoystickUsage);
                public static readonly string SetAimManually = Name + nameof(SetAimManually);
            }
            public static class Page5
            {
                /// <summary>
                /// Yields "FreeStationingWizardPage5", and MeasureAnotherPrism becomes
                /// "FreeStationingWizardPage5MeasureAnotherPrism".
                /// </summary>
                public static readonly string Name = RemoteCommandPaths.FreeStationing.WizardPrefix + Page5Prefix;
                public static readonly string GetState = Name + nameof(GetState);
                public static readonly string SetPointWhetherChecked = Name + nameof(SetPointWhetherChecked);
                public static readonly string MeasureAnotherPrism = Name + nameof(MeasureAnotherPrism);
            }
            public static class JoystickPage
            {
                /// <summary>
                /// Three page names share one command set. NamePage1 is
                /// "FreeStationingWizardJoystickPage1", and the other two end in "2" and "3".
                /// </summary>
                public static readonly string NamePage1 = RemoteCommandPaths.FreeStationing.WizardPrefix + nameof(JoystickPage) + "1";
                public static readonly string NamePage2 = RemoteCommandPaths.FreeStationing.WizardPrefix + nameof(JoystickPage) + "2";
                public static readonly string NamePage3 = RemoteCommandPaths.FreeStationing.WizardPrefix + nameof(JoystickPage) + "3";
                /// <summary>
                /// Private and declared after the three names, which do not read it, but before the
                /// commands, which do. It must stay above GetState for that reason. The value is
                /// "FreeStationingWizardJoystickPage".
                /// </summary>
                private static readonly string Prefix = RemoteCommandPaths.FreeStationing.WizardPrefix + nameof(JoystickPage);
                /// <summary>
                /// A single command string serves all three joystick pages, for example
                /// "FreeStationingWizardJoystickPageGetState". The command itself does not say
                /// which of the three pages is meant.
                /// </summary>
                public static readonly string GetState = Prefix + nameof(GetState);
                public static readonly string TurnToDirectionStop = Prefix + nameof(TurnToDirectionStop);
                public static readonly string TurnToDirection = Prefix + nameof(TurnToDirection);
                public static readonly string SetTurningSpeed = Prefix + nameof(SetTurningSpeed);
            }
        }

        public static class CoordinateManager
        {
            /// <summary>
            /// Coordinate manager. Name ("CoordinateManagerPage") and the manager-level commands,
            /// such as "CoordinateManagerOpenCoordinate", start with ManagerPrefix.
            /// </summary>
            public static readonly string ManagerPrefix = "CoordinateManager";
            public static readonly string Disconnected = ManagerPrefix + DisconnectedSuffix;
            public static readonly string Name = ManagerPrefix + "Page";
            public static readonly string GetState = ManagerPrefix + nameof(GetState);
            public static readonly string OpenCoordinate = ManagerPrefix + nameof(OpenCoordinate);
            public static readonly string NewCoordinate = ManagerPrefix + nameof(NewCoordinate);

            public static class CoordinatePage
            {
                /// <summary>
                /// PageName is just "CoordinatePage", with no manager prefix. PagePrefix, which all
                /// commands below use, is "CoordinateManagerCoordinatePage".
                /// </summary>
                public static readonly string PageName = nameof(CoordinatePage);
                public static readonly string PagePrefix = RemoteCommandPaths.CoordinateManager.ManagerPrefix + nameof(CoordinatePage);
                /// <summary>
                /// For example "CoordinateManagerCoordinatePageGetPageState". SetY, SetX and SetZ
                /// end in the single axis letter.
                /// </summary>
                public static readonly string GetPageState = PagePrefix + nameof(GetPageState);
                public static readonly string SetIdentifier = PagePrefix + nameof(SetIdentifier);
                public static readonly string SetY = PagePrefix + nameof(SetY);
                public static readonly string SetX = PagePrefix + nameof(SetX);
                public static readonly string SetZ = PagePrefix + nameof(SetZ);
                public static readonly string SetSelectedAttribute = PagePrefix + nameof(SetSelectedAttribute);
                public static readonly string SetSelectedPrismType = PagePrefix + nameof(SetSelectedPrismType);
                public static readonly string SaveCoordinate = PagePrefix + nameof(SaveCoordinate);
                public static readonly string CopyCoordinate = PagePrefix + nameof(CopyCoordinate);
                public static readonly string DeleteCoordinate = PagePrefix + nameof(DeleteCoordinate);
                public static readonly string CancelDialog = PagePrefix + nameof(CancelDialog);
            }
        }

        public static class RingViewer
        {
            /// <summary>
            /// Ring viewer. Module-level commands start with "RingViewer", for example
            /// "RingViewerBuildRing", and Name is "RingViewerPage".
            /// </summary>
            public static readonly string ModulePrefix = "RingViewer";
            public static readonly string Disconnected = ModulePrefix + DisconnectedSuffix;
            public static readonly string GetRingViewerState = ModulePrefix + nameof(GetRingViewerState);
            public static readonly string TriggerSlumMeasurement = ModulePrefix + nameof(TriggerSlumMeasurement);
            public static readonly string BuildRing = ModulePrefix + nameof(BuildRing);
            public static readonly string SetSelectedNextRing = ModulePrefix + nameof(SetSelectedNextRing);
            public static readonly string Name = ModulePrefix + "Page";
            
            public static class TscReferenceRing
            {
                /// <summary>
                /// SubPrefix is "RingViewerTscReferenceRing" and must stay above the commands that
                /// read it. SetTscTop, for example, becomes "RingViewerTscReferenceRingSetTscTop".
                /// </summary>
                public static readonly string SubPrefix = RemoteCommandPaths.RingViewer.ModulePrefix + nameof(TscReferenceRing);
                public static readonly string GetState = SubPrefix + nameof(GetState);
                public static readonly string SetTscTop = SubPrefix + nameof(SetTscTop);
                public static readonly string SetTscRight = SubPrefix + nameof(SetTscRight);
                public static readonly string SetTscBottom = SubPrefix + nameof(SetTscBottom);
                public static readonly string SetTscLeft = SubPrefix + nameof(SetTscLeft);
                public static readonly string Calculate = SubPrefix + nameof(Calculate);
                public static readonly string SendValidity = SubPrefix + nameof(SendValidity);
            }
            public static class RingList
            {
                /// <summary>
                /// SubPrefix holds "RingViewerRingList".
                /// </summary>
                public static readonly string SubPrefix = RemoteCommandPaths.RingViewer.ModulePrefix + nameof(RingList);
                public static readonly string GetRingListState = RemoteCommandPaths.RingViewer.ModulePrefix + nameof(GetRingListState);
            }
        }
    }
}
