/*
 * Bindable mirror of the lead previous/next panel. RingViewerVM passes the LeadPrevNextDto from
 * each state response to ProcessDto, which copies the texts and the warning flag into properties
 * that raise change notifications through SetProperty. A missing DTO blanks every text and clears
 * the warning, so the panel keeps no values from an earlier response. IsLemMachine is not in the
 * DTO, and ProcessDto leaves it unchanged; the caller sets it right after.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class LeadPrevNextVM : ObservableObject
{
    private bool   m_showManualWarning;
    private string m_userControlTitle;
    private string m_unitToShow;
    private string m_leadHzPrevToShow;
    private string m_leadHzNextToShow;
    private string m_leadVtPrevToShow;
    private string m_leadVtNextToShow;
    private bool   m_isLemMachine;

    public bool ShowManualWarning
    {
        get => m_showManualWarning;
        set => SetProperty(ref m_showManualWarning, value);
    }

    public string UserControlTitle
    {
        get => m_userControlTitle;
        set => SetProperty(ref m_userControlTitle, value);
    }

    public string UnitToShow
    {
        get => m_unitToShow;
        set => SetProperty(ref m_unitToShow, value);
    }

    public string LeadHzPrevToShow
    {
        get => m_leadHzPrevToShow;
        set => SetProperty(ref m_leadHzPrevToShow, value);
    }

    public string LeadHzNextToShow
    {
        get => m_leadHzNextToShow;
        set => SetProperty(ref m_leadHzNextToShow, value);
    }

    public string LeadVtPrevToShow
    {
        get => m_leadVtPrevToShow;
        set => SetProperty(ref m_leadVtPrevToShow, value);
    }

    public string LeadVtNextToShow
    {
        get => m_leadVtNextToShow;
        set => SetProperty(ref m_leadVtNextToShow, value);
    }

    public bool IsLemMachine
    {
        get => m_isLemMachine;
        set => SetProperty(ref m_isLemMachine, value);
    }

    /// <summary>
    /// The ! operators only silence nullable warnings. A null field in a present DTO is stored as
    /// null, while a null DTO yields empty strings.
    /// </summary>
    public void ProcessDto(LeadPrevNextDto? leadPrevNextDto)
    {
        if (leadPrevNextDto != null)
        {
            ShowManualWarning   = leadPrevNextDto.ShowManualWarning;
            UserControlTitle         = leadPrevNextDto.UserControlTitle!;
            UnitToShow               = leadPrevNextDto.UnitToShow!;
            LeadHzPrevToShow         = leadPrevNextDto.LeadHzPrevToShow!;
            LeadHzNextToShow         = leadPrevNextDto.LeadHzNextToShow!;
            LeadVtPrevToShow         = leadPrevNextDto.LeadVtPrevToShow!;
            LeadVtNextToShow         = leadPrevNextDto.LeadVtNextToShow!;
        }
        else
        {
            ShowManualWarning   = false;
            UserControlTitle         = string.Empty;
            UnitToShow               = string.Empty;
            LeadHzPrevToShow         = string.Empty;
            LeadHzNextToShow         = string.Empty;
            LeadVtPrevToShow         = string.Empty;
            LeadVtNextToShow         = string.Empty;
        }
    }
}
