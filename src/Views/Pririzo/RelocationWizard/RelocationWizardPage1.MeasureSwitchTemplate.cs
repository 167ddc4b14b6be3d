namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1 : ContentView
{
    private static DataTemplate CreateMeasureSwitchTemplate()
    {
        // Runs once per row, so each item gets its own Switch.
        // Resolved against each row's item; IsToggled binds two-way by default, so toggling
        // updates IsToBeMeasured.
        return new DataTemplate(() => PrismGridCells.Toggle("IsToBeMeasured"));
    }
}
