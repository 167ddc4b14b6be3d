/*
 * Steps a wizard one page forward or back; neither call takes arguments.
 */
namespace CyveLia.ViewModels.Pririzo
{
    public interface IWizardPage
    {
        void NextPage();
        void PreviousPage();
    }
}
