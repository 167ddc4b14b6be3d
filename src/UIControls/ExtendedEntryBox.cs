/*
 * Builds its look in code. The constructor puts an entry, a unit label and a warning image in a
 * grid and binds each one to this control's bindable properties with source this. The inner views
 * therefore follow the outer properties, whatever BindingContext a page gives the control.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

/// <summary>
/// An entry with its unit beside it; while the value is not valid a warning image shows, with the
/// validation error as its text.
/// </summary>
public class ExtendedEntryBox : ContentView
{
    /// <summary>
    /// Two-way by default, so a page that binds to EntryText gets the typed text back without
    /// naming a mode; the default value is null.
    /// </summary>
    public static readonly BindableProperty EntryTextProperty =
        BindableProperty.Create(nameof(EntryText), typeof(string), typeof(ExtendedEntryBox), null, BindingMode.TwoWay);

    public static readonly BindableProperty UnitTextProperty =
        BindableProperty.Create(nameof(UnitText), typeof(string), typeof(ExtendedEntryBox));

    /// <summary>
    /// Defaults to true, so the warning stays hidden until a binding sets it to false.
    /// </summary>
    public static readonly BindableProperty IsValidProperty =
        BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtendedEntryBox), true);

    public static readonly BindableProperty ValidationErrorTextProperty =
        BindableProperty.Create(nameof(ValidationErrorText), typeof(string), typeof(ExtendedEntryBox));

    /// <summary>
    /// Defaults to true and switches only the entry; the unit label and the warning stay as they
    /// are.
    /// </summary>
    public static readonly BindableProperty IsEntryEnabledProperty =
        BindableProperty.Create(nameof(IsEntryEnabled), typeof(bool), typeof(ExtendedEntryBox), true);

    public static readonly BindableProperty KeyboardProperty =
        BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(ExtendedEntryBox), Keyboard.Default);

    /// <summary>
    /// The warning picture has no default, so nothing is drawn for an invalid value unless a source
    /// is set.
    /// </summary>
    public static readonly BindableProperty ImageSourceProperty =
        BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ExtendedEntryBox));

    public string EntryText
    {
        get => (string)GetValue(EntryTextProperty);
        set => SetValue(EntryTextProperty, value);
    }

    public string UnitText
    {
        get => (string)GetValue(UnitTextProperty);
        set => SetValue(UnitTextProperty, value);
    }

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    public string ValidationErrorText
    {
        get => (string)GetValue(ValidationErrorTextProperty);
        set => SetValue(ValidationErrorTextProperty, value);
    }

    public bool IsEntryEnabled
    {
        get => (bool)GetValue(IsEntryEnabledProperty);
        set => SetValue(IsEntryEnabledProperty, value);
    }

    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty);
        set => SetValue(KeyboardProperty, value);
    }

    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    public ExtendedEntryBox()
    {
        var entry = new Entry();
        // The inner binding is also two-way, so typed text reaches EntryText and a value set on
        // EntryText reaches the entry.
        entry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
        entry.SetBinding(IsEnabledProperty, new Binding(nameof(IsEntryEnabled), source: this));
        entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));

        var unit = new Label { VerticalTextAlignment = TextAlignment.Center };
        unit.SetBinding(Label.TextProperty, new Binding(nameof(UnitText), source: this));

        var warning = new Image { WidthRequest = 24, HeightRequest = 24 };
        warning.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
        // Visibility is the inverse of IsValid: false shows the warning and true hides it.
        warning.SetBinding(IsVisibleProperty, new Binding(nameof(IsValid), source: this, converter: new Extensions.InverseBoolConverter()));
        warning.SetBinding(ToolTipProperties.TextProperty, new Binding(nameof(ValidationErrorText), source: this));

        // The entry's star column takes the width that the two auto columns leave over, so the
        // unit and the warning keep their natural size.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Each view goes into row 0 of its own column, 0 to 2.
        grid.Add(entry, 0);
        grid.Add(unit, 1);
        grid.Add(warning, 2);
        Content = grid;
    }
}
