/*
 * Builds a data template that shows a centered switch whose toggled state is bound to each item's
 * IsToBeMeasured value.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;


namespace CyveLia.Views.Pririzo.FreeStationingWizard;

public partial class FreeStationingWizardPage1 : ContentView
{
	private static DataTemplate CreateIsToBeMeasuredTemplate()
	{
		// The factory runs on each template instantiation, so every item gets its own switch and
		// name scope.
		return new DataTemplate(() =>
		{
			var toBeMeasuredSwitch = new Switch();
			NameScope.SetNameScope(toBeMeasuredSwitch, new NameScope());
			toBeMeasuredSwitch.HorizontalOptions = LayoutOptions.Center;
			toBeMeasuredSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToBeMeasured"));
			return toBeMeasuredSwitch;
		});
	}
}
