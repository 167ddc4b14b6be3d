using Microsoft.Maui.Graphics;

namespace CyveLia.UIControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WizardStepLabel : StackLayout
{
/// <summary>
/// The XAML labels have no bindings of their own, so these changed callbacks copy each value into
/// its label.
/// </summary>
public static readonly BindableProperty StepCountTextProperty = BindableProperty.Create(nameof(StepCountText), typeof(string), typeof(WizardStepLabel), default(string), BindingMode.TwoWay, null, StepCountTextPropertyChanged);
public static readonly BindableProperty StepNameTextProperty = BindableProperty.Create(nameof(StepNameText), typeof(string), typeof(WizardStepLabel), default(string), BindingMode.TwoWay, null, StepNameTextPropertyChanged);

public WizardStepLabel()
{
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

/// <summary>
/// Runs only when the value actually changes, so the badge stays empty until StepCountText is first
/// set; null empties it again.
/// </summary>
private static void StepCountTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
{
var wstepLabel = (WizardStepLabel)bindable;
if (wstepLabel != null)
{
wstepLabel.StepCountLabel.Text = (string)newValue;
}

}
private static void StepNameTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
{
var wstepLabel = (WizardStepLabel)bindable;
if (wstepLabel != null)
{
wstepLabel.StepNameLabel.Text = (string)newValue;
}

}
}
