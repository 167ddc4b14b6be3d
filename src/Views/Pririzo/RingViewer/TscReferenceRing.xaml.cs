/*
 * Code-behind for a grid that sets a warning image on an entry box each time the box's size
 * changes.
 */
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.RingViewer;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TscReferenceRing : Grid
{
    private static readonly string WarningImage = "status_warning";

    public TscReferenceRing()
    {
        InitializeComponent();
    }

    void OnExtendedEntryBoxSizeChanged(object sender, EventArgs e)
    {
        // Senders of any other type are ignored, and their images stay as they were.
        if (sender is ExtendedEntryBox extendedEntryBox)
        {
            extendedEntryBox.ImageSource = WarningImage;
        }
    }
}
