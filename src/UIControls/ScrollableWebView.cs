using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

/// <summary>
/// A web view that scrolls inside a scrolling page; the Android part is UI/ScrollableWebViewRenderer.cs.
/// </summary>
public class ScrollableWebView : WebView
{
}
