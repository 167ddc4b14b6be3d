using CyveLia.Extensions;
using CyveLia.UIControls;
using Maui.DataGrid;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

public partial class FreeStationingWizardPage1
{
    public FreeStationingWizardPage1()
    {
        // InitializeComponent also sets BindingContext, resolved from the Locator resource in
        // XAML.
        InitializeComponent();
        // The XAML point column would show the row's ToString(); its cell shows PointID instead,
        // and a column of IsToBeMeasured switches lets each prism be used or left out.
        BacksightPrisms.Columns[0].CellTemplate = CreatePointIdTemplate();
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = "CyveLia.Core.Modules.Navigation.Assistants.Common.Use".GetStringFromKey(),
            SortingEnabled = false,
            Width = new GridLength(3, GridUnitType.Star),
            CellTemplate = CreateIsToBeMeasuredTemplate()
        });
    }
}
