/*
 * Drives the first relocation wizard page, where backsight prisms are chosen and the face mode and
 * number of sets are set. Opening the page sends a GetState request. The server's reply comes back
 * through HandleBroadcastStream to Handle, which rebuilds the view state from a
 * RelocationWizardPage1Dto. User edits travel the other way as WebSocket commands. The shared
 * m_isRemoteSetted flag keeps values written from a server reply from being sent back as commands.
 */
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions.PririzoDesktop;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage1VM : RelocationWizardPageBase
{
    /// <summary>
    /// Holds the last state received from the server. Handle writes this field directly and raises
    /// the change notices itself once the view is synced.
    /// </summary>
    private IRelocationWizardPage1Dto m_relocationWizardPage1Dto;
    /// <summary>
    /// Created once in the constructor and refilled in place by Handle, so the bound collection
    /// instance stays the same there.
    /// </summary>
    private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
    private string m_numberSets;
    private bool m_isTwoFaces;
    private bool m_isCheckTpActive;
    private PrismMeasurementListItemDto m_otherSelectedPrism;
    /// <summary>
    /// True only while Handle copies server values into properties; the IsTwoFaces and NumberSets
    /// setters check it so those values are not echoed back as commands.
    /// </summary>
    private bool m_isRemoteSetted;

    public override bool IsFirstPage => true;

    public ICommand AddPrismCommand { get; }

    public IRelocationWizardPage1Dto RelocationWizardPage1Dto
    {
        get => m_relocationWizardPage1Dto;
        set
        {
            m_relocationWizardPage1Dto = value;
            OnPropertyChanged(nameof(RelocationWizardPage1Dto));
            OnPropertyChanged(nameof(BacksightPrisms));
        }
    }

    public ObservableCollectionExt<PrismMeasurementListItemDto> BacksightPrisms
    {
        get => m_backsightPrisms;
        set
        {
            m_backsightPrisms = value;
            OnPropertyChanged(nameof(BacksightPrisms));
        }
    }

    public bool IsTwoFaces
    {
        get => m_isTwoFaces;
        set
        {
            // SetProperty returns false when the value is unchanged, so only real changes made
            // outside Handle reach the server.
            if (SetProperty(ref m_isTwoFaces, value) && !m_isRemoteSetted)
            {
                SetTwoFace(m_isTwoFaces);
            }
        }
    }

    public bool IsCheckTpActive
    {
        get => m_isCheckTpActive;
        set
        {
            m_isCheckTpActive = value;
            OnPropertyChanged(nameof(IsCheckTpActive));
        }
    }

    public string NumberSets
    {
        get => m_numberSets;
        set
        {
            if (SetProperty(ref m_numberSets, value) && !m_isRemoteSetted)
            {
                // Text that is not an integer is sent as 0; for example "abc" becomes 0 and "4"
                // becomes 4.
                var numberSets = int.TryParse(m_numberSets, out var parsed)
                    ? parsed
                    : 0;
                SetNumberSets(numberSets);
            }
        }
    }

    public PrismMeasurementListItemDto OtherSelectedPrism
    {
        get => m_otherSelectedPrism;
        set
        {
            // Re-evaluates AddPrismCommand, whose can-execute check needs a selected prism.
            m_otherSelectedPrism = value;
            ((RelayCommand)AddPrismCommand).NotifyCanExecuteChanged();
        }
    }

    public RelocationWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
        AddPrismCommand = new RelayCommand(
            AddPrismMethod,
            () => OtherSelectedPrism is not null);

        m_backsightPrisms = new();
    }

    /// <summary>
    /// The request is awaited only until it is sent; the page state itself arrives later through
    /// HandleBroadcastStream.
    /// </summary>
    public override async void InitializeViewModel(object param)
    {
        base.InitializeViewModel(param);    
        IsCheckTpActive = false;
        await GetPageState();
    }

    public override bool CleanUpOnGoBack()
    {
        // Going back from this page tells the server to cancel the relocation, and the return
        // value always allows the navigation.
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Cancel);
        return true;
    }

    public override bool IsNextCommandEnabled()
    {
        // Both navigation checks follow flags from the last server state and stay false until a
        // state has arrived.
        return m_relocationWizardPage1Dto != null && m_relocationWizardPage1Dto.NextCommandEnabled;
    }

    public override void NextPage()
    {
        base.NextPage();
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage2Key]);
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage1Dto != null && m_relocationWizardPage1Dto.PreviousCommandEnabled;
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Broadcasts reach every page, but only the page bound to the current view reacts.
        if (ViewProvider.CurrentView?.BindingContext != this)
            return;

        // Only object payloads for this page's GetState context, matched case-insensitively, are
        // applied.
        if (message.Context.Equals(RemoteCommandPaths.Relocation.Page1.GetState,
                StringComparison.OrdinalIgnoreCase) &&
            message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private void SetTwoFace(bool isTwoFaces)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page1.SetTwoFaces, isTwoFaces);
    }

    private void SetNumberSets(int numberSets)
    {
        // Stores the normalized number without a change notice, so after "abc" the field holds "0"
        // while this call does not refresh the displayed text.
        m_numberSets = numberSets.ToInvariantString();
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page1.SetNumberSets, numberSets);
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page1.GetState);
    }

    protected void AddPrismMethod()
    {
        // here is backselected point -> Send to server message for set this point as included
        if (OtherSelectedPrism is null)
        {
            return;
        }

        // The prism is marked for measurement before it joins the backsight list.
        OtherSelectedPrism.IsToBeMeasured = true;
        BacksightPrisms.Add(OtherSelectedPrism);
        // OtherSelectedPrism is still read here and in the Remove call below, so both must stay
        // before it is cleared.
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page1.AddBacksightPrism, OtherSelectedPrism.PointID);

        // Moving the item out of OtherPrisms means the same prism cannot be picked and added
        // again.
        this.RelocationWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
        OtherSelectedPrism = null;

        // Both lists were changed in place, so the bindings are told to refresh.
        OnPropertyChanged(nameof(BacksightPrisms));
        OnPropertyChanged(nameof(RelocationWizardPage1Dto));
    }

    private void Handle(object messagePayload)
    {
        try
        {
            // A payload that is not a JObject, or that fails to deserialize, lands in the catch;
            // the error is shown and the view is left as it was.
            var jObjectMessages = (JObject)messagePayload;
            m_relocationWizardPage1Dto = jObjectMessages.ToObject<RelocationWizardPage1Dto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
            return;
        }

        if (RelocationWizardPage1Dto == null)
        {
            return;
        }

        if (CanBeCancel(RelocationWizardPage1Dto))
        {
            return;
        }

        //data
        // Unregister the event handler
        m_backsightPrisms.OnItemModified -= SightPrismsItemModified;

        // Set before the property assignments below so their setters send nothing back.
        m_isRemoteSetted = true;

        // The existing collection is refilled rather than replaced, so the view stays bound to the
        // same instance.
        m_backsightPrisms.Clear();
        RelocationWizardPage1Dto.BacksightPrisms.ToList()
            .ForEach(y =>
            {
                m_backsightPrisms.Add(y);
            });

        ViewProvider.CurrentViewDto = RelocationWizardPage1Dto;
        IsCheckTpActive = RelocationWizardPage1Dto.IsCheckTpActive;
        IsTwoFaces = RelocationWizardPage1Dto.IsTwoFaces;
        // A missing NumberSets gives null text; a value of 3 gives "3".
        NumberSets = RelocationWizardPage1Dto.NumberSets?.Value.ToInvariantString();

        // Re-register the event handler
        m_backsightPrisms.OnItemModified += SightPrismsItemModified;

        OnPropertyChanged(nameof(RelocationWizardPage1Dto));
        OnPropertyChanged(nameof(BacksightPrisms));

        // Cleared only after every synced property has been set, so later user edits are sent
        // again.
        m_isRemoteSetted = false;

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
    }

    private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
    {
        if (sender is PrismMeasurementListItemDto senderPrism)
        {
            // Only IsToBeMeasured changes are sent, as the prism's PointID paired with its new
            // flag; other property changes are ignored.
            if (requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsToBeMeasured))
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page1.SetPointWhetherMeasured,
                    new KeyValuePair<string, bool>(senderPrism.PointID, senderPrism.IsToBeMeasured));
            }
        }
    }
}
