/*
 * Keeps a process-wide list of weak references to every GroupedSwitch built, so a switch that
 * turns on can find its peers without keeping them alive. A peer is turned off only if its
 * grouping is enabled, its GroupContext is equal to this one's, and its BindingContext differs
 * from this one's.
 */
using Microsoft.Maui.Controls;

namespace CyveLia.Extensions
{
    /// <summary>
    /// A switch of a group: with grouping enabled, turning one on turns off the other switches that
    /// share its GroupContext, so at most one of them is on.
    /// </summary>
    public class GroupedSwitch : Switch
    {
        /// <summary>
        /// Shared by all instances and guarded by a lock on itself, because switches may be built
        /// on more than one thread.
        /// </summary>
        static readonly List<WeakReference<GroupedSwitch>> s_switches = new List<WeakReference<GroupedSwitch>>();

        public static readonly BindableProperty GroupContextProperty =
            BindableProperty.Create(nameof(GroupContext), typeof(object), typeof(GroupedSwitch));

        /// <summary>
        /// This is a plain property, not a bindable one, so it can be set in code or XAML but not
        /// bound.
        /// </summary>
        public bool IsGroupingEnabled { get; set; }

        public object GroupContext
        {
            get => GetValue(GroupContextProperty);
            set => SetValue(GroupContextProperty, value);
        }

        public GroupedSwitch()
        {
            lock (s_switches)
            {
                // Dead references are pruned only here, when a new switch is built, so the list
                // can hold collected entries until then.
                s_switches.RemoveAll(w => !w.TryGetTarget(out _));
                s_switches.Add(new WeakReference<GroupedSwitch>(this));
            }
            Toggled += OnToggled;
        }

        void OnToggled(object sender, ToggledEventArgs e)
        {
            if (!e.Value || !IsGroupingEnabled || GroupContext is null)
            {
                return;
            }
            // Peers are copied out under the lock and turned off after it is released. Turning a
            // peer off raises its own Toggled, which returns at once because its value is false.
            List<GroupedSwitch> others;
            lock (s_switches)
            {
                // A peer with an equal BindingContext is skipped. For example, two switches bound
                // to the same item can both stay on.
                others = s_switches.Select(w => w.TryGetTarget(out var s) ? s : null)
                                   .Where(s => s != null && s != this && !Equals(s.BindingContext, BindingContext) && s.IsGroupingEnabled && Equals(s.GroupContext, GroupContext))
                                   .ToList();
            }
            foreach (var other in others)
            {
                other.IsToggled = false;
            }
        }
    }
}
