/*
 * Drives a relocation wizard page that shows prism measurements sent by the remote side over the
 * web socket. Opening or returning to the page sends GetState. The broadcast reply goes through
 * HandleBroadcastStream to Handle, which rebuilds the prism list, the headers and the command
 * states. Repeat asks for a new measurement and then a fresh state, and ticking a prism's
 * IsToBeSaved sends that choice back at once. NextPage either moves on to page 7 or finishes the
 * relocation, depending on whether the target prism check is active.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;


using System.ComponentModel;
using CyveLia.ViewModels.Pririzo.PositionView;
using CyveLia.Views;
using LanguageHelper = CyveLia.Extensions.LanguageHelper;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage6VM : RelocationWizardPageBase
{
    private IRelocationWizardPage6Dto m_relocationWizardPage6Dto;
    private ObservableCollectionExt<PrismMeasurementListItemDto> m_prismList;

    /// <summary>
    /// Taken from the first state that carries a non-blank value and then kept; it is appended to
    /// all three residual column headers.
    /// </summary>
    public string NfDeviation { get; set; }

    /// <summary>
    /// Built as the localized short label, one space, then NfDeviation; RefreshGridHeader raises
    /// the change once NfDeviation is first set.
    /// </summary>
    public string QCorrectionHeader => LanguageHelper.GetStringFromKey("Common.Residuals.Short.Hz") + " " + NfDeviation;

    public string HCorrectionHeader => LanguageHelper.GetStringFromKey("Common.Residuals.Short.E") + " " + NfDeviation;

    public string SCorrectionHeader => LanguageHelper.GetStringFromKey("Common.Residuals.Short.D") + " " + NfDeviation;

    public ICommand RepeatCommand { get; }

    public IRelocationWizardPage6Dto RelocationWizardPage6Dto
    {
        get => m_relocationWizardPage6Dto;
        set
        {
            m_relocationWizardPage6Dto = value;
            OnPropertyChanged(nameof(RelocationWizardPage6Dto));
            OnPropertyChanged(nameof(PrismList));
        }
    }
    public ObservableCollectionExt<PrismMeasurementListItemDto> PrismList
    {
        get => m_prismList;
        set {
            m_prismList = value;
            OnPropertyChanged(nameof(PrismList));
        }
    }

    public RelocationWizardPage6VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base (webSocketService, viewProvider)
    {
        RepeatCommand = new RelayCommand(RepeatMeasurement, () => true);
        m_prismList = new ObservableCollectionExt<PrismMeasurementListItemDto>();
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
    /// Returns the same value as IsPreviousCommandEnabled, so it is false until a state has been
    /// received.
    /// </summary>
    public override bool CleanUpOnGoBack()
    {
        return IsPreviousCommandEnabled();
    }

    public override bool IsNextCommandEnabled()
    {
        return m_relocationWizardPage6Dto != null && m_relocationWizardPage6Dto.NextCommandEnabled;
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage6Dto != null && m_relocationWizardPage6Dto.PreviousCommandEnabled;
    }

    public override void NextPage()
    {
        // With the target prism check active, Handle has set IsLastPage to false, so base.NextPage
        // sends Next and the view then switches to page 7. Otherwise the relocation is finished
        // and the app returns to the management menu once the Finish send completes, whatever its
        // outcome.
        if (RelocationWizardPage6Dto.IsTargetPrismCheckActive)
        {
            base.NextPage();
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage7Key]);
        }
        else
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Finish).ContinueWith((result) => 
            { 
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            });
        }
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // States are ignored unless this page is the one on screen.
        if (ViewProvider.CurrentView?.BindingContext != this)
        {
            return;
        }

        if ((message.Context.Equals(RemoteCommandPaths.Relocation.Page6.GetState, StringComparison.OrdinalIgnoreCase)) && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async void RepeatMeasurement()
    {
        // Waiting starts again, and clearing Failure first keeps the page waiting until a fresh
        // state reports success or failure again. Before the first state there is nothing to clear.
        IsWaitingData = true;
        if (RelocationWizardPage6Dto != null)
        {
            RelocationWizardPage6Dto.Failure = false;
        }
        // The Repeat send is awaited before GetState, so the state request always follows the
        // repeat.
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page6.Repeat);
        await GetPageState();
    }

    private async Task GetPageState()
    { 
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page6.GetState);
    }

    private void Handle(object messagePayload)
    {
        try
        {
            // The field is set directly rather than through the property, so change notifications
            // for the state are raised by hand further down.
            m_relocationWizardPage6Dto = ((JObject)messagePayload).ToObject<RelocationWizardPage6Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }

        if (RelocationWizardPage6Dto == null)
        {
            return;
        }

        // When a pending cancel has finished, CanBeCancel has already left for the menu and the
        // rest of this state is dropped.
        if (CanBeCancel(RelocationWizardPage6Dto))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(NfDeviation))
        {
            NfDeviation = RelocationWizardPage6Dto.NfDeviation;
            RefreshGridHeader();
        }


        ViewProvider.CurrentViewDto = RelocationWizardPage6Dto;

        // The handler is removed before the list is rebuilt and added back after, so it stays
        // attached exactly once however many states arrive.
        m_prismList.OnItemModified -= SightPrismsItemModified;

        m_prismList.Clear();
        RelocationWizardPage6Dto.PrismList.ToList().ForEach(y => m_prismList.Add(y));
        OnPropertyChanged(nameof(RelocationWizardPage6Dto));
        IsLastPage = !RelocationWizardPage6Dto.IsTargetPrismCheckActive;

        m_prismList.OnItemModified += SightPrismsItemModified;

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        // Waiting stops only once the state allows Next or reports a failure; a state with neither
        // keeps the page waiting.
        if (RelocationWizardPage6Dto.NextCommandEnabled || RelocationWizardPage6Dto.Failure)
        {
            IsWaitingData = false;
        }

        OnPropertyChanged(nameof(IsLastPage));
    }

    private void RefreshGridHeader()
    {
        OnPropertyChanged(nameof(QCorrectionHeader));
        OnPropertyChanged(nameof(HCorrectionHeader));
        OnPropertyChanged(nameof(SCorrectionHeader));
    }

    private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
    {
        var item = sender as PrismMeasurementListItemDto;
        // Only changes to IsToBeSaved are forwarded, sending the point ID together with its new
        // flag; the send is not awaited.
        if (item != null && requestArgs.PropertyName == "IsToBeSaved")
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page6.SetPointWhetherSaved, new KeyValuePair<string, bool>(item.PointID, item.IsToBeSaved));
        }
    }
}
