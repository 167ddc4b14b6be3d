/*
 * Holds one wizard page's title parts, cancelling flag and button states, and combines the titles
 * into a single display title.
 */
namespace CyveLia.ViewModels.Pririzo
{
    public class WizardPageDto : IWizardPageDto
    {
        public string CurrentPageTitle { get; set; }
        public string PositionDescription { get; set; }
        public string DialogTitle { get; set; }
        public bool IsCancelling { get; set; }
        public bool PreviousCommandEnabled { get; set; }
        public bool NextCommandEnabled { get; set; }
        public bool CancelCommandEnabled { get; set; }

        /// <summary>
        /// DialogTitle "A", CurrentPageTitle "B" and PositionDescription "2/5" give "AB (2/5)". No
        /// separator follows DialogTitle.
        /// </summary>
        public string FullTitle => DialogTitle
            + (string.IsNullOrEmpty(CurrentPageTitle) ? string.Empty : CurrentPageTitle)
            + (string.IsNullOrEmpty(PositionDescription) ? string.Empty : " (" + PositionDescription + ")");

        /// <summary>
        /// Each access builds a new instance.
        /// </summary>
        public static WizardPageDto EmptyDto => new WizardPageDto { IsCancelling = false };
    }
}
