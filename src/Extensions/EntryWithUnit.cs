/*
 * Builds a two-column grid in code: a numeric Entry that takes the spare width, and a label on the
 * right sized to its text. Both controls bind to this view's own properties, with the view itself
 * as the binding source, so the view's BindingContext never reaches them.
 */
using Microsoft.Maui.Controls;

namespace CyveLia.Extensions
{
    /// <summary>
    /// An entry with its number format (unit) shown beside it.
    /// </summary>
    public class EntryWithUnit : ContentView
    {
        /// <summary>
        /// The binding mode defaults to two-way, so text typed here flows back to whatever Text is
        /// bound to without the caller asking for it.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryWithUnit), null, BindingMode.TwoWay);

        public static readonly BindableProperty NumberFormatProperty =
            BindableProperty.Create(nameof(NumberFormat), typeof(string), typeof(EntryWithUnit));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string NumberFormat
        {
            get => (string)GetValue(NumberFormatProperty);
            set => SetValue(NumberFormatProperty, value);
        }

        public EntryWithUnit()
        {
            var entry = new Entry { Keyboard = Keyboard.Numeric };
            // Binding both ways links the entry to Text: typing updates Text, and setting Text
            // from outside updates the entry.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            var unit = new Label { VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center };
            // The unit label binds one way only; it just shows NumberFormat and never writes back
            // to it.
            unit.SetBinding(Label.TextProperty, new Binding(nameof(NumberFormat), source: this));
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
            grid.Add(entry, 0);
            grid.Add(unit, 1);
            Content = grid;
        }
    }
}
