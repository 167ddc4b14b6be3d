namespace CyveLia.ViewModels.Pririzo
{
    /// <summary>
    /// The state every wizard page receives from the server.
    /// </summary>
    public interface IWizardPageDto
    {
        string CurrentPageTitle { get; set; }
        string PositionDescription { get; set; }
        string DialogTitle { get; set; }
        bool IsCancelling { get; set; }
        bool PreviousCommandEnabled { get; set; }
        bool NextCommandEnabled { get; set; }
        bool CancelCommandEnabled { get; set; }
    }
}
