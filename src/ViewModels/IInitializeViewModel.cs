namespace CyveLia.ViewModels
{
    /// <summary>
    /// A view model that the view provider prepares when its view is shown or shown again.
    /// </summary>
    public interface IInitializeViewModel
    {
        void InitializeViewModel(object param);
        void InitializeOnGoBackViewModel();
        bool CleanUpOnGoBack();
    }
}
