using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

/// <summary>
/// An entry with rounded corners; the Android look is set in UI/EntryCustomization.cs.
/// </summary>
public class RoundedEntry : Entry
{
}
