/*
 * Localized strings for the coordinate manager, each looked up once through LanguageHelper and
 * then kept as static readonly values for the life of the process. ResIdentifier and ResAttributes
 * also form the sorting option labels, and SortCoordinates matches the selected option against
 * those labels by string equality.
 */
using CyveLia.Extensions;

namespace CyveLia.ViewModels.Pririzo.CoordinateManager
{
    internal static class CoordinateConstants
    {
        public static readonly string ResDeleteCoordinateTitle = LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.ToolbarDelete.Confirmation.Title");
        public static readonly string ResDeleteCoordinateText = LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.ToolbarDelete.Confirmation.Text");
        public static readonly string ResCommonButtonYes = LanguageHelper.GetStringFromKey("CyveLia.Common.Dialogs.Buttons.Yes");
        public static readonly string ResCommonButtonNo = LanguageHelper.GetStringFromKey("CyveLia.Common.Dialogs.Buttons.No");
        public static readonly string ResIdentifier = LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.List.ColumnHeaders.ID");
        public static readonly string ResAttributes = LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.List.ColumnHeaders.Attributes");
    }
}
