/*
 * Backs the last page of the same wizard, where two choices about creating prisms are made.
 * Ticking either box sends its own command at once. The page state comes back as a GetState
 * broadcast, which Handle deserializes and copies into both properties while m_isRemoteSet stops
 * them from being echoed. Navigation availability is read from the last DTO received, and
 * IsWaitingData stays true from initialization until a broadcast enables Next or Previous.
 */
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard;

public class NewSegmentReferencePrismWizardPage2VM : NewSegmentReferencePrismWizardPageBase
{
    #region Private Fields

    /// <summary>
    /// Null until the first state broadcast is handled, and both navigation checks return false
    /// meanwhile.
    /// </summary>
    private INewSegmentReferencePrismWizardPage2Dto m_newSegmentReferencePrismWizardPage2Dto;
    private bool m_isCreateBackSightPrism;
    private bool m_isCreateSegmentReferencePrism;

    #endregion Private Fields

    #region Public Constructors

    public NewSegmentReferencePrismWizardPage2VM(
        IWebSocketService webSocketService,
        IViewProvider viewProvider)
        : base(webSocketService, viewProvider) { }

    #endregion Public Constructors

    #region Public Properties

    public override bool IsLastPage => true;

    public INewSegmentReferencePrismWizardPage2Dto NewSegmentReferencePrismWizardPage2Dto
    {
        get => m_newSegmentReferencePrismWizardPage2Dto;
        set
        {
            m_newSegmentReferencePrismWizardPage2Dto = value;
            OnPropertyChanged(nameof(NewSegmentReferencePrismWizardPage2Dto));
        }
    }

    public bool IsCreateBackSightPrism
    {
        get => m_isCreateBackSightPrism;
        set
        {
            // Unchanged values and values copied in by Handle send nothing, so only user changes
            // go out as commands.
            if (!SetProperty(ref m_isCreateBackSightPrism, value))
                return;
            if (m_isRemoteSet)
                return;
            CreateBackSightPrism(m_isCreateBackSightPrism);
        }
    }

    public bool IsCreateSegmentReferencePrism
    {
        get => m_isCreateSegmentReferencePrism;
        set
        {
            if (!SetProperty(ref m_isCreateSegmentReferencePrism, value))
                return;
            if (m_isRemoteSet)
                return;
            CreateSegmentReferencePrism(m_isCreateSegmentReferencePrism);
        }
    }

    #endregion Public Properties

    /// <summary>
    /// Waiting starts before the state request and ends only in Handle.
    /// </summary>
    public override async void InitializeViewModel(
        object param)
    {
        IsWaitingData = true;

        base.InitializeViewModel(param);
        await GetPageState();
    }

    /// <summary>
    /// Here base runs before the state request, the reverse of page 1's go-back order.
    /// </summary>
    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;

        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    /// <summary>
    /// Clean-up on going back is allowed exactly when Previous is enabled.
    /// </summary>
    public override bool CleanUpOnGoBack()
        => IsPreviousCommandEnabled();

    public override bool IsNextCommandEnabled()
        => m_newSegmentReferencePrismWizardPage2Dto is not null && m_newSegmentReferencePrismWizardPage2Dto.NextCommandEnabled;

    public override bool IsPreviousCommandEnabled()
        => m_newSegmentReferencePrismWizardPage2Dto is not null && m_newSegmentReferencePrismWizardPage2Dto.PreviousCommandEnabled;

    /// <summary>
    /// Reacts only while this instance is the current view's binding context, and only to its own
    /// GetState context with an object payload.
    /// </summary>
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            return;

        if (message.Context.Equals(RemoteCommandPaths.NewSegmentReferencePrism.Page2.GetState, StringComparison.OrdinalIgnoreCase)
            && message.MessageType is MessageType.Object)
            Handle(message.Payload);
    }

    private async Task GetPageState()
        => await m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page2.GetState);

    /// <summary>
    /// Same flow as page 1. A payload that is not an object is ignored, a deserialization error is
    /// shown and the old DTO stays, and when CanBeCancel returns true the method stops before any
    /// property is copied.
    /// </summary>
    private void Handle(
        object messagePayload)
    {
        try
        {
            if (messagePayload is not JObject payload)
                return;
            NewSegmentReferencePrismWizardPage2Dto = payload.ToObject<NewSegmentReferencePrismWizardPage2Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }

        if (NewSegmentReferencePrismWizardPage2Dto is null)
            return;

        if (CanBeCancel(NewSegmentReferencePrismWizardPage2Dto))
            return;

        m_isRemoteSet = true;
        ViewProvider.CurrentViewDto = NewSegmentReferencePrismWizardPage2Dto;

        // Assigned while m_isRemoteSet is true, so the checkboxes update without sending either
        // create command back.
        IsCreateBackSightPrism = NewSegmentReferencePrismWizardPage2Dto.IsCreateBackSightPrism.Value;
        IsCreateSegmentReferencePrism = NewSegmentReferencePrismWizardPage2Dto.IsCreateSegmentReferencePrism.Value;

        OnPropertyChanged(nameof(NewSegmentReferencePrismWizardPage2Dto));

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        // Unlike page 1, the flag is cleared only after the commands requery.
        m_isRemoteSet = false;

        // Waiting ends as soon as either navigation command is enabled. Otherwise a later
        // broadcast has to end it.
        if (NewSegmentReferencePrismWizardPage2Dto.NextCommandEnabled
                || NewSegmentReferencePrismWizardPage2Dto.PreviousCommandEnabled)
            IsWaitingData = false;
    }

    /// <summary>
    /// The send is not awaited, so the setter returns before it finishes.
    /// </summary>
    private void CreateBackSightPrism(
        bool isCreateBackSightPrism)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page2.SetCreateBackSightPrism, isCreateBackSightPrism);

    private void CreateSegmentReferencePrism(
        bool isCreateSegmentReferencePrism)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page2.SetCreateSegmentReferencePrism, isCreateSegmentReferencePrism);
}
