using CommunityToolkit.Mvvm.ComponentModel;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

/// <summary>
/// A prism row of page 5 with a check box; changes of IsChecked are notified, so the owning list
/// can send them to the server.
/// </summary>
public class CheckablePointId : ObservableObject
{
    private bool m_isChecked;

    public string PointId { get; set; }

    public bool IsChecked
    {
        get => m_isChecked;
        set => SetProperty(ref m_isChecked, value);
    }
}
