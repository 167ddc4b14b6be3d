/*
 * Bindable mirror of the TSC previous/next panel. RingViewerVM passes the TscPrevNextDto from each
 * state response to ProcessDto, which copies every text into a property that raises change
 * notification through SetProperty. A missing DTO blanks all six texts, so no values from an
 * earlier response remain. IsLemMachine is not in the DTO, and ProcessDto leaves it unchanged; the
 * caller sets it right after.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class TscPrevNextVM : ObservableObject
{
    private string m_userControlTitle;
    private string m_unitToShow;
    private string m_tscHzPrevToShow;
    private string m_tscHzNextToShow;
    private string m_tscVtPrevToShow;
    private string m_tscVtNextToShow;
    private bool   m_isLemMachine;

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

    public string TscHzPrevToShow
    {
        get => m_tscHzPrevToShow;
        set => SetProperty(ref m_tscHzPrevToShow, value);
    }

    public string TscHzNextToShow
    {
        get => m_tscHzNextToShow;
        set => SetProperty(ref m_tscHzNextToShow, value);
    }

    public string TscVtPrevToShow
    {
        get => m_tscVtPrevToShow;
        set => SetProperty(ref m_tscVtPrevToShow, value);
    }

    public string TscVtNextToShow
    {
        get => m_tscVtNextToShow;
        set => SetProperty(ref m_tscVtNextToShow, value);
    }

    public bool IsLemMachine
    {
        get => m_isLemMachine;
        set => SetProperty(ref m_isLemMachine, value);
    }

    /// <summary>
    /// Null fields in a present DTO are copied as null, while a null DTO yields empty strings.
    /// </summary>
    public void ProcessDto(TscPrevNextDto? tscPrevNextDto)
    {
        if (tscPrevNextDto != null)
        {
            UserControlTitle   = tscPrevNextDto.UserControlTitle;
            UnitToShow        = tscPrevNextDto.UnitToShow;
            TscHzPrevToShow   = tscPrevNextDto.TscHzPrevToShow;
            TscHzNextToShow   = tscPrevNextDto.TscHzNextToShow;
            TscVtPrevToShow   = tscPrevNextDto.TscVtPrevToShow;
            TscVtNextToShow   = tscPrevNextDto.TscVtNextToShow;
        }
        else
        {
            UserControlTitle = string.Empty;
            UnitToShow      = string.Empty;
            TscHzPrevToShow = string.Empty;
            TscHzNextToShow = string.Empty;
            TscVtPrevToShow = string.Empty;
            TscVtNextToShow = string.Empty;
        }
    }
}
