using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

/// <summary>
/// A menu entry button; its look comes from the platform.
/// </summary>
public class MenuButton : Button
{
}
