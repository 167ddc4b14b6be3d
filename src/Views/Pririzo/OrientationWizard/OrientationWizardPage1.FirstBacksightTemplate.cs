using Microsoft.Maui.Controls.Internals;
using CyveLia.Extensions;

namespace CyveLia.Views.Pririzo.OrientationWizard {
    public partial class OrientationWizardPage1 : ContentView {
            /// <summary>
            /// Cell of the first-backsight column: a grouped switch bound to the row's IsMeasuredFirst,
            /// so at most one prism of the grid is measured first.
            /// </summary>
            private object LoadFirstBacksightTemplate() {
                GroupedSwitch groupedSwitch = new GroupedSwitch();
                NameScope nameScope = new NameScope();
                // Each row gets its own name scope, so names in one row don't clash with other
                // rows.
                NameScope.SetNameScope(groupedSwitch, nameScope);
                groupedSwitch.HorizontalOptions = LayoutOptions.Center;
                groupedSwitch.IsGroupingEnabled = true;
                groupedSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsMeasuredFirst"));
                // Every row's switch binds to the same prism list's ItemsSource, so all switches
                // share one group context.
                groupedSwitch.SetBinding(GroupedSwitch.GroupContextProperty, new Binding("ItemsSource", source: BacksightPrisms));
                return groupedSwitch;
            }
    }
}
