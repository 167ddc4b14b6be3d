using Maui.DataGrid;
using CyveLia.Classes;
using CyveLia.ViewModels.Pririzo.MembershipBilling;

namespace CyveLia.Views.Pririzo.OrientationWizard;

public partial class OrientationWizardPage1 : ContentView
{
	public OrientationWizardPage1()
	{
		// Sets no BindingContext and posts no page status.
		InitializeComponent();

	}

    private DataGridRow _previousTappedRow;
    private Color _originalColor;
    bool isFirstTimeVisisted1 = true;
    public OrientationWizardPage1(OrientationWizardViewModel viewModel)
    {
        InitializeComponent();
        // Set before posting the page status.
        this.BindingContext = viewModel;
        //check if first time visited on current page

        if (isFirstTimeVisisted1 == true)
        {
            // Call your method after InitializeComponent() and BindingContext have been set
            viewModel.PostPageStatus(viewModel.NavigationService.currentPage);
            isFirstTimeVisisted1 = false;
        }


    }

    /// <summary>
    /// Each read builds a new template, so every cell gets its own centred Switch bound to that row
    /// item's IsToBeMeasured.
    /// </summary>
    public object LoadDataTemplate => new DataTemplate(() =>
    {

        Switch warningIconImage = new Switch { HorizontalOptions = LayoutOptions.Center };

        warningIconImage.SetBinding(Switch.IsToggledProperty, new Binding("IsToBeMeasured"));

        return warningIconImage;

    });
}
