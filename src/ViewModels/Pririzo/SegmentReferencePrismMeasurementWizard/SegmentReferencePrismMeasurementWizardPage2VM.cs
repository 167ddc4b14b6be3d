/*
 * Runs the last page of a prism measurement whose state is kept on a server. On initialisation or
 * on return the page sends a GetState command, and the reply arrives later as a broadcast.
 * HandleBroadcastStream passes that reply to Handle only while this view model is the visible
 * view's binding context. Handle deserialises the payload into the page DTO, takes the grid-header
 * suffix once, refills the bound prism list in place, publishes the DTO as the current view DTO
 * and lets Next and Previous re-query the server's enabled flags. After that, ticking a prism's
 * IsToBeSaved flag sends a SetPointWhetherSaved command with the point ID and the new value.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;
using System.Collections.Generic;
namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

public class SegmentReferencePrismMeasurementWizardPage2VM : SegmentReferencePrismMeasurementWizardPageBase
{
    #region Fields
    /// <summary>
    /// Written only by Handle, straight into the field, so the property setter's change notices are
    /// not raised. It stays null until the first reply, which keeps Next and Previous disabled.
    /// </summary>
    private ISegmentReferencePrismMeasurementWizardPage2Dto m_segmentReferencePrismMeasurementWizardPage2Dto;
    /// <summary>
    /// Created once and then refilled in place by Handle, so the view binds to the same collection
    /// instance across all replies.
    /// </summary>
    private ObservableCollectionExt<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto> m_prismList;
    #endregion
    #region Properties
    public override bool IsLastPage => true;
    public ISegmentReferencePrismMeasurementWizardPage2Dto SegmentReferencePrismMeasurementWizardPage2Dto
    {
        get => m_segmentReferencePrismMeasurementWizardPage2Dto;
        // Also announces PrismList. Handle writes the backing field instead and raises only the
        // DTO notice itself.
        set
        {
            m_segmentReferencePrismMeasurementWizardPage2Dto = value;
            OnPropertyChanged(nameof(SegmentReferencePrismMeasurementWizardPage2Dto));
            OnPropertyChanged(nameof(PrismList));
        }
    }
    /// <summary>
    /// Suffix added to the three deviation headers. It is filled from the first reply whose value
    /// is not blank and then kept for all later replies.
    /// </summary>
    public string NfDeviation { get; set; }
    /// <summary>
    /// Builds a localised label, a space, then NfDeviation: a label L with NfDeviation D gives "L
    /// D". A blank NfDeviation leaves just "L " until a reply fills it.
    /// </summary>
    public string DeviationYHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.Y") + " " + NfDeviation;
    public string DeviationXHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.X") + " " + NfDeviation;
    public string DeviationZHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.Z") + " " + NfDeviation;
    public ObservableCollectionExt<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto> PrismList
    {
        get => m_prismList;
        set
        {
            m_prismList = value;
            OnPropertyChanged(nameof(PrismList));
        }
    }
    #endregion
    public SegmentReferencePrismMeasurementWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
    {
        m_prismList = new ObservableCollectionExt<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto>();
    }
    /// <summary>
    /// The await covers only sending the request; the state itself comes later through
    /// HandleBroadcastStream. IsWaitingData is raised before base runs and is lowered by Handle
    /// once a reply enables a button.
    /// </summary>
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
    /// Returns the same flag as IsPreviousCommandEnabled. It is therefore false before any reply
    /// and whenever the server disables Previous.
    /// </summary>
    public override bool CleanUpOnGoBack()
    {
        return IsPreviousCommandEnabled();
    }
    public override bool IsNextCommandEnabled()
    {
        return m_segmentReferencePrismMeasurementWizardPage2Dto is not null && m_segmentReferencePrismMeasurementWizardPage2Dto.NextCommandEnabled;
    }
    public override bool IsPreviousCommandEnabled()
    {
        return m_segmentReferencePrismMeasurementWizardPage2Dto is not null && m_segmentReferencePrismMeasurementWizardPage2Dto.PreviousCommandEnabled;
    }
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Broadcasts reach every page view model; only the one bound to the visible view reacts to
        // them.
        if (ViewProvider.CurrentView?.BindingContext != this) return;
        // Accepts only object-typed GetState replies for this page, and the context path is
        // matched ignoring case.
        if (message.Context.Equals(
            RemoteCommandPaths.SegmentReferencePrismMeasurement.Page2.GetState,
            StringComparison.OrdinalIgnoreCase) && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
            return;
        }
    }
    /// <summary>
    /// get page state from server that operates the station
    /// </summary>
    /// <returns></returns>
    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page2.GetState);
    }
    private void Handle(object messagePayload)
    {
        try
        {
            // If the payload is not a JObject, the cast throws here. That failure, like a failed
            // conversion, goes to ShowErrorMessage, and the previous DTO is kept.
            JObject result = (JObject)messagePayload;
            m_segmentReferencePrismMeasurementWizardPage2Dto = result.ToObject<SegmentReferencePrismMeasurementWizardPage2Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }
        if (this.SegmentReferencePrismMeasurementWizardPage2Dto is null)
        {
            return;
        }
        // When CanBeCancel returns true for the DTO, the headers, the list and the commands are
        // left as they were.
        if (CanBeCancel(this.SegmentReferencePrismMeasurementWizardPage2Dto))
        {
            return;
        }
        // Example: a first reply carrying D sets the headers to "L D". A later reply carrying E
        // leaves them at D, because NfDeviation is no longer blank.
        if (string.IsNullOrWhiteSpace(NfDeviation))
        {
            NfDeviation = this.SegmentReferencePrismMeasurementWizardPage2Dto.NfDeviation;
            RefreshGridHeader();
        }
        // Detaching first keeps a single subscription across repeated replies, since removing an
        // absent handler does nothing. It also keeps SightPrismsItemModified from running while
        // rows are replaced.
        m_prismList.OnItemModified -= this.SightPrismsItemModified;
        m_prismList.Clear();
        this.SegmentReferencePrismMeasurementWizardPage2Dto.PrismList.ToList().ForEach(y => m_prismList.Add(y));
        OnPropertyChanged(nameof(SegmentReferencePrismMeasurementWizardPage2Dto));
        // The view provider receives this reply's DTO before the commands re-query their enabled
        // state.
        ViewProvider.CurrentViewDto = this.SegmentReferencePrismMeasurementWizardPage2Dto;
        m_prismList.OnItemModified += this.SightPrismsItemModified;
        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
        // Waiting ends only when the server enables Next or Previous. A reply with both disabled
        // keeps the page waiting.
        if (this.SegmentReferencePrismMeasurementWizardPage2Dto.NextCommandEnabled || this.SegmentReferencePrismMeasurementWizardPage2Dto.PreviousCommandEnabled)
        {
            IsWaitingData = false;
        }
    }
    private void RefreshGridHeader()
    {
        OnPropertyChanged(nameof(DeviationYHeader));
        OnPropertyChanged(nameof(DeviationXHeader));
        OnPropertyChanged(nameof(DeviationZHeader));
    }
    /// <summary>
    /// is called if any of member item has changed, onetime for every item, usually used modified by server
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="requestArgs"></param>
    private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
    {
        // Only IsToBeSaved changes are forwarded, as a pair of point ID and new flag. Other
        // property changes are ignored, and the send is not awaited.
        if (sender is PrismMeasurementListItemDto dto && requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsToBeSaved))
        {
            m_webSocketService.SendCommand(
                RemoteCommandPaths.SegmentReferencePrismMeasurement.Page2.SetPointWhetherSaved,
                new KeyValuePair<string, bool>(dto.PointID, dto.IsToBeSaved));
        }
    }
}
