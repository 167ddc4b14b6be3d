/*
 * Drives the last relocation wizard page, which shows the relocation result sent by the remote
 * side. Opening or returning to the page sends GetState. The broadcast reply goes through
 * HandleBroadcastStream to Handle, which stores the state, refreshes the headers and updates the
 * Next and Previous commands. Repeat requests a new run followed by a fresh state. Because
 * IsLastPage is fixed to true, Next finishes the relocation and returns to the management menu.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using LanguageHelper = CyveLia.Extensions.LanguageHelper;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage7VM : RelocationWizardPageBase
{
    private IRelocationWizardPage7Dto m_relocationWizardPage7Dto;
    private ObservableList<PrismMeasurementListItemDto> m_prismList;

    /// <summary>
    /// Each header is the localized caption followed directly by the state's suffix, with no
    /// separator; before any state arrives only the caption remains.
    /// </summary>
    public string BeforeRelocationHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.Relocation.BeforeRelocation") + RelocationWizardPage7Dto?.BeforeRelocationHeader;

    public string AfterRelocationHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.Relocation.AfterRelocation") + RelocationWizardPage7Dto?.AfterRelocationHeader;

    public string DeviationHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.Relocation.Deviation") + RelocationWizardPage7Dto?.DeviationHeader;

    /// <summary>
    /// Fixed to true, so the inherited NextPage always sends Finish instead of Next.
    /// </summary>
    public override bool IsLastPage => true;

    public ICommand RepeatCommand { get; }

    public IRelocationWizardPage7Dto RelocationWizardPage7Dto
    {
        get => m_relocationWizardPage7Dto;
        set
        {
            m_relocationWizardPage7Dto = value;
            OnPropertyChanged(nameof(RelocationWizardPage7Dto));
            OnPropertyChanged(nameof(PrismList));
        }
    }
    public ObservableList<PrismMeasurementListItemDto> PrismList
    {
        get => m_prismList;
        set {
            m_prismList = value;
            OnPropertyChanged(nameof(PrismList));
        }
    }

    public RelocationWizardPage7VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base (webSocketService, viewProvider)
    {
        RepeatCommand = new RelayCommand(RepeatMeasurement, () => true);
        m_prismList = new ObservableList<PrismMeasurementListItemDto>();
        IsWaitingData = true;
    }

     

    public override async void InitializeViewModel(object param)
    {
        IsWaitingData = true;
        base.InitializeViewModel(param);
        await GetPageState();
    }

    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;
        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    /// <summary>
    /// Returns the same value as IsPreviousCommandEnabled, so it is false until a state has
    /// arrived.
    /// </summary>
    public override bool CleanUpOnGoBack()
    {
        return IsPreviousCommandEnabled();
    }

    public override bool IsNextCommandEnabled()
    {
        return m_relocationWizardPage7Dto != null && m_relocationWizardPage7Dto.NextCommandEnabled;
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage7Dto != null && m_relocationWizardPage7Dto.PreviousCommandEnabled;
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // States are ignored unless this page is the one on screen.
        if (ViewProvider.CurrentView?.BindingContext != this)
        {
            return;
        }

        if ((message.Context.Equals(RemoteCommandPaths.Relocation.Page7.GetState, StringComparison.OrdinalIgnoreCase)) && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async void RepeatMeasurement()
    {
        IsWaitingData = true;
        if (RelocationWizardPage7Dto != null)
        {
            // Clearing IsRepeatable on the held state stops it from counting as repeatable until a
            // fresh state replaces it.
            RelocationWizardPage7Dto.IsRepeatable = false;
        }
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page7.Repeat);
        await GetPageState();
    }

    private async Task GetPageState()
    { 
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page7.GetState);
    }

    private void Handle(object messagePayload)
    {
        try
        {
            // Set through the field, so the property's notifications are raised by hand below.
            m_relocationWizardPage7Dto = ((JObject)messagePayload).ToObject<RelocationWizardPage7Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }

        if (RelocationWizardPage7Dto == null)
        {
            return;
        }

        // A finished cancel has already navigated to the menu, so this state is dropped.
        if (CanBeCancel(RelocationWizardPage7Dto))
        {
            return;
        }

        

       // The prism list is emptied here and is not refilled from this state.
       m_prismList.Clear();
       ViewProvider.CurrentViewDto = RelocationWizardPage7Dto;
       OnPropertyChanged(nameof(RelocationWizardPage7Dto));
       // The three headers read the new state's suffixes, so they are refreshed only after it is
       // stored.
       RefreshGridHeader();
        
        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        // Waiting ends only when Next is allowed or the measurement can be repeated.
        if (RelocationWizardPage7Dto.NextCommandEnabled || RelocationWizardPage7Dto.IsRepeatable)
        {
            IsWaitingData = false;
        }
    }

    private void RefreshGridHeader()
    {
        OnPropertyChanged(nameof(BeforeRelocationHeader));
        OnPropertyChanged(nameof(AfterRelocationHeader));
        OnPropertyChanged(nameof(DeviationHeader));
    }
}
