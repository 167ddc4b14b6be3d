using CyveLia.DataController;
using CyveLia.UIControls;
using CyveLia.ViewModels.Pririzo.FreeStationing;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

public partial class FreeStationingWizardPage1
{
    public FreeStationingWizardPage1()
    {
        // InitializeComponent also sets BindingContext, resolved from the Locator resource in
        // XAML.
        InitializeComponent();
    }
}
