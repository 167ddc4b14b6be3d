/*
 * Web view renderer that, on every touch it dispatches, asks its parent not to intercept touch
 * events. Scroll gestures then stay with the web content instead of being taken by an enclosing
 * scrolling container.
 */
using Android.Content;
using Android.Views;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;

namespace CyveLia.UI
{
    public class ScrollableWebViewRenderer : WebViewRenderer
    {
        public ScrollableWebViewRenderer(Context context) : base(context)
        {
        }

        public override bool DispatchTouchEvent(MotionEvent? e)
        {
            Parent?.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
