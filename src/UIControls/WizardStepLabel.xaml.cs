/*
 * Shows a wizard step as a count and a name, each held in a bindable string property. Whenever
 * either property changes, by binding or by direct set, its change callback copies the new string
 * into the matching label declared in the XAML, so the labels always follow the properties.
 */
using Microsoft.Maui.Graphics;

namespace CyveLia.UIControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WizardStepLabel : StackLayout
{
/// <summary>
/// Both properties default to two-way binding and route every change through their static callback.
/// </summary>
public static readonly BindableProperty StepCountTextProperty = BindableProperty.Create(nameof(StepCountText), typeof(string), typeof(WizardStepLabel), default(string), BindingMode.TwoWay, null, StepCountTextPropertyChanged);
public static readonly BindableProperty StepNameTextProperty = BindableProperty.Create(nameof(StepNameText), typeof(string), typeof(WizardStepLabel), default(string), BindingMode.TwoWay, null, StepNameTextPropertyChanged);

public WizardStepLabel()
{
// Builds the XAML tree that creates StepCountLabel and StepNameLabel, which the callbacks write
// to.
InitializeComponent();

}
public string StepCountText
{
get => (string)GetValue(StepCountTextProperty);
set => SetValue(StepCountTextProperty, value);
}
public string StepNameText
{
get => (string)GetValue(StepNameTextProperty);
set => SetValue(StepNameTextProperty, value);
}

private static void StepCountTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
{
var stepLabel = (WizardStepLabel)bindable;
if (stepLabel != null)
{
stepLabel.StepCountLabel.Text = (string)newValue;
}

}
private static void StepNameTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
{
var stepLabel = (WizardStepLabel)bindable;
if (stepLabel != null)
{
stepLabel.StepNameLabel.Text = (string)newValue;
}

}
}
