/*
 * Android platform effect that routes native taps and long presses to the commands attached
 * through UIControls.LongPressedEffect. On attach, it makes the native control clickable and
 * long-clickable and subscribes both handlers. When there is no control, it uses the container
 * instead. Detach unsubscribes the same handlers. The m_attached flag keeps the two steps
 * balanced, so the handlers are never subscribed twice.
 */
using System;
using Microsoft.Maui.Controls.Platform;
using Android.Views;

namespace CyveLia.UI
{
    public class AndroidLongPressedEffect : PlatformEffect
    {
        private bool m_attached;

        public static void Initialize()
        {
        }

        protected override void OnAttached()
        {
            if (m_attached) return;

            if (Control != null)
            {
                Control.Clickable = true;
                Control.LongClickable = true;
                Control.LongClick += Control_LongClick;
                Control.Click += Control_Click;
            }
            else
            {
                Container.Clickable = true;
                Container.LongClickable = true;
                Container.LongClick += Control_LongClick;
                Container.Click += Control_Click;
            }

            m_attached = true;
        }

        /// <summary>
        /// Reads the command and its parameter at click time, so later changes to the attached
        /// values take effect; when no command is set, the tap is ignored.
        /// </summary>
        private void Control_Click(object sender, EventArgs e)
        {
            var command = UIControls.LongPressedEffect.GetTapCommand(Element);
            command?.Execute(UIControls.LongPressedEffect.GetTapCommandParameter(Element));
        }

        private void Control_LongClick(object sender, global::Android.Views.View.LongClickEventArgs e)
        {
            // The long-press command is looked up separately from the tap command, so the two
            // gestures can run different commands.
            var command = UIControls.LongPressedEffect.GetCommand(Element);
            command?.Execute(UIControls.LongPressedEffect.GetCommandParameter(Element));
        }

        protected override void OnDetached()
        {
            if (!m_attached) return;

            // Detach picks Control or Container by the same null test as attach, so it
            // unsubscribes from the view it subscribed to.
            if (Control != null)
            {
                Control.Clickable = true;
                Control.LongClickable = true;
                Control.LongClick -= Control_LongClick;
                Control.Click -= Control_Click;
            }
            else
            {
                Container.Clickable = true;
                Container.LongClickable = true;
                Container.LongClick -= Control_LongClick;
                Container.Click -= Control_Click;
            }

            m_attached = false;
        }
    }
}
