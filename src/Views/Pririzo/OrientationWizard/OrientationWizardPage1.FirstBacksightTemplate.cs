#pragma warning disable
namespace CyveLia.Views.Pririzo.OrientationWizard {
    public partial class OrientationWizardPage1 : global::Microsoft.Maui.Controls.ContentView {
            /// <summary>
            /// Cell of the first-backsight column: a grouped switch bound to the row's IsMeasuredFirst,
            /// so at most one prism of the grid is measured first.
            /// </summary>
            private object LoadFirstBacksightTemplate() {
                global::CyveLia.Extensions.GroupedSwitch groupedSwitch = new global::CyveLia.Extensions.GroupedSwitch();
                global::Microsoft.Maui.Controls.Internals.NameScope nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
                // Each row gets its own name scope, so names in one row don't clash with other
                // rows.
                global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(groupedSwitch, nameScope);
                groupedSwitch.HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                groupedSwitch.IsGroupingEnabled = true;
                groupedSwitch.SetBinding(global::Microsoft.Maui.Controls.Switch.IsToggledProperty, new global::Microsoft.Maui.Controls.Binding("IsMeasuredFirst"));
                // Every row's switch binds to the same prism list's ItemsSource, so all switches
                // share one group context.
                groupedSwitch.SetBinding(global::CyveLia.Extensions.GroupedSwitch.GroupContextProperty, new global::Microsoft.Maui.Controls.Binding("ItemsSource", source: BacksightPrisms));
                return groupedSwitch;
            }
    }
}
#pragma warning restore
