/*
 * List cell renderer that shows a selection color. Each IsSelected change toggles its own flag.
 * The first change applies the ExtendedViewCell's SelectedBackgroundColor, and the next one
 * restores the background captured when the view was created.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Compatibility;
using System.ComponentModel;

namespace CyveLia.UI
{
    public class ExtendedViewCellRenderer : ViewCellRenderer
    {
        global::Android.Views.View? m_cellCore;
        Drawable? m_unselectedBackground;
        bool m_selected;

        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, global::Android.Content.Context context)
        {
            // The background is captured right after the base builds or reuses the view, so the
            // original drawable can be restored later. The flag is reset because a reused view
            // starts a new cell unselected.
            m_cellCore = base.GetCellCore(item, convertView, parent, context);
            m_selected = false;
            // tricky line, get unselectedBackground!
            m_unselectedBackground = m_cellCore.Background;
            return m_cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);
            if (args.PropertyName == nameof(Cell.IsSelected))
            {
                // Toggles instead of reading Cell.IsSelected, so each notification alternates
                // between the selected color and the saved background.
                m_selected = !m_selected;
                if (m_selected)
                {
                    // Other cell types get no color here, but the flag has still flipped.
                    var extendedViewCell = (sender as UIControls.ExtendedViewCell);
                    if (extendedViewCell != null)
                    {
                        // Switch off when selected
                        m_cellCore.SetBackgroundColor(extendedViewCell.SelectedBackgroundColor.ToAndroid());
                    }
                }
                else
                {
                    // Turn back on after second selection
                    m_cellCore.SetBackground(m_unselectedBackground);
                }
            }
        }
    }
}
