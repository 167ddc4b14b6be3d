/*
 * Shows the read-only fourth relocation wizard page, whose state lives on a remote server. On
 * entry or return it sends a GetState command, and the matching broadcast reaches Handle, which
 * deserialises the DTO, publishes it to the view and refreshes the navigation commands. There are
 * no editable fields here, so it needs no flag to suppress echoing commands back to the server.
 */
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage4VM : RelocationWizardPageBase
{   
    private IRelocationWizardPage4Dto m_relocationWizardPage4Dto;

    public IRelocationWizardPage4Dto RelocationWizardPage4Dto
    {
        get
        {
            return m_relocationWizardPage4Dto;
        }
        set
        {
            m_relocationWizardPage4Dto = value;
            OnPropertyChanged();
        }
    }
    
    public RelocationWizardPage4VM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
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
        // Unlike page 3, the base go-back initialisation runs before the state request is sent.
        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    public override bool CleanUpOnGoBack()
    {
        return IsPreviousCommandEnabled();
    }

    public override bool IsNextCommandEnabled()
    {
        // The property pattern yields false while no DTO has been received yet.
        return m_relocationWizardPage4Dto is { NextCommandEnabled: true }; 
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage4Dto is { PreviousCommandEnabled: true };
    }

    public override void NextPage()
    {
        base.NextPage();
        // Always moves on to page 5; there is no branch as on page 3.
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage5Key]);
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Only the view model bound to the current view processes broadcasts.
        if (ViewProvider.CurrentView?.BindingContext != this)
        {
            return; 
        }

        if (message.Context.Equals(RemoteCommandPaths.Relocation.Page4.GetState, StringComparison.OrdinalIgnoreCase) 
            && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page4.GetState);
    }

    private void Handle(object messagePayload)
    {
        try
        {
            // A payload that is not a JObject lands in the catch block, which shows the error and
            // leaves the state unchanged.
            JObject wizardDto = (JObject)messagePayload;
            m_relocationWizardPage4Dto = wizardDto.ToObject<RelocationWizardPage4Dto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
            return;
        }

        if (RelocationWizardPage4Dto == null)
        {
            return;
        }
        else if (CanBeCancel(RelocationWizardPage4Dto))
        {
            // When CanBeCancel reports true, the DTO is neither published nor used to update the
            // commands.
            return;
        }

        ViewProvider.CurrentViewDto = RelocationWizardPage4Dto;

        OnPropertyChanged(nameof(RelocationWizardPage4Dto));

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        if (RelocationWizardPage4Dto.NextCommandEnabled 
            || RelocationWizardPage4Dto.PreviousCommandEnabled)
        {
            // The waiting state is only ever cleared here, never set back to true, so it stays as
            // set by initialisation when neither command is enabled.
            IsWaitingData = false;
        }
    }
}
