#pragma warning disable
namespace CyveLia.Views.Pririzo.OrientationWizard {
    public partial class OrientationWizardPage1 : global::Microsoft.Maui.Controls.ContentView {
        private sealed partial class cu {
            internal object LoadDataTemplate() {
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
                groupedSwitch.SetBinding(global::CyveLia.Extensions.GroupedSwitch.GroupContextProperty, new global::Microsoft.Maui.Controls.Binding("ItemsSource", source: FindBacksightPrisms()));
                return groupedSwitch;
            }

            /// <summary>
            /// Returns the first element named "BacksightPrisms" in the listed scopes, checked in
            /// array order, or null if no scope has one.
            /// </summary>
            private object FindBacksightPrisms() {
                global::Microsoft.Maui.Controls.Internals.NameScope[] scopes = new global::Microsoft.Maui.Controls.Internals.NameScope[] {
                    _scope143,
                    _scope138,
                    _scope124,
                    _scope114,
                    _scope109,
                    _scope14,
                    _scope0
                };
                foreach (global::Microsoft.Maui.Controls.Internals.NameScope scope in scopes) {
                    // A null scope gives null here and is skipped instead of throwing.
                    object found = ((global::Microsoft.Maui.Controls.Internals.INameScope)scope)?.FindByName("BacksightPrisms");
                    if (found != null) {
                        return found;
                    }
                }
                return null;
            }
        }
    }
}
#pragma warning restore
