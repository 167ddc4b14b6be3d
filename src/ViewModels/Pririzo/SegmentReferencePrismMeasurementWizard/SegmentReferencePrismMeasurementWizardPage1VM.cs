/*
 * Drives the first page of the segment reference prism measurement wizard over a WebSocket link to
 * the station server. Opening or returning to the page sends a GetState request. The server's
 * reply arrives as a broadcast, which is deserialized into the page DTO and copied into bindable
 * properties. User edits to the face mode, set count, per-prism measure flag or added prisms are
 * each sent back as separate commands. A flag raised while server state is being applied stops the
 * property setters from echoing those values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using CyveLia.Views.Pririzo.SegmentReferencePrismMeasurementWizard;
using Pririzo.Web.WebSockets;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

public class SegmentReferencePrismMeasurementWizardPage1VM : SegmentReferencePrismMeasurementWizardPageBase
{
    #region Fields
    /// <summary>
    /// Server state for the page; null until the first GetState reply is handled, which keeps Next
    /// and Previous disabled.
    /// </summary>
    private ISegmentReferencePrismMeasurementWizardPage1Dto m_segmentReferencePrismMeasurementWizardPage1Dto;
    /// <summary>
    /// Bindable copy of the DTO's backsight list; its items are copied in on each state update so
    /// this collection's item-modified event can report user changes.
    /// </summary>
    private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
    /// <summary>
    /// Text form of the set count as bound to the view; parsed to an int before it is sent.
    /// </summary>
    private string m_numberSets;
    private bool m_isTwoFaces;
    /// <summary>
    /// True only while Handle applies server values, so the IsTwoFaces and NumberSets setters skip
    /// sending them back.
    /// </summary>
    private bool m_isRemoteSetted;
    private PrismMeasurementListItemDto m_otherSelectedPrism;
    #endregion
    #region Commands
    public ICommand AddPrismCommand { get; }
    #endregion
    #region Properties

    public ISegmentReferencePrismMeasurementWizardPage1Dto SegmentReferencePrismMeasurementWizardPage1Dto
    {
        get => m_segmentReferencePrismMeasurementWizardPage1Dto;
        set
        {
            m_segmentReferencePrismMeasurementWizardPage1Dto = value;
            OnPropertyChanged(nameof(SegmentReferencePrismMeasurementWizardPage1Dto));
            OnPropertyChanged(nameof(BacksightPrisms));
        }
    }
    public override bool IsFirstPage => true;
    public PrismMeasurementListItemDto OtherSelectedPrism
    {
        get => m_otherSelectedPrism;
        set
        {
            if (SetProperty(ref m_otherSelectedPrism, value))
            {
                OnPropertyChanged(nameof(IsOtherPrismSelected));
            }
        }

    }
    public bool IsOtherPrismSelected => OtherSelectedPrism != null;
    public ObservableCollectionExt<PrismMeasurementListItemDto> BacksightPrisms
    {
        get => m_backsightPrisms;
        set
        {
            m_backsightPrisms = value;
            OnPropertyChanged(nameof(BacksightPrisms));
        }
    }
    public bool AreThereOtherPrisms => SegmentReferencePrismMeasurementWizardPage1Dto?.OtherPrisms?.Count > 0;
    public bool IsTwoFaces
    {
        get => m_isTwoFaces;
        set
        {
            // A command is sent only when the value actually changes and the change did not come
            // from the server.
            if (SetProperty(ref m_isTwoFaces, value) && !m_isRemoteSetted)
            {
                SetTwoFace(m_isTwoFaces);
            }
        }
    }
    public string NumberSets
    {
        get => m_numberSets;
        set
        {
            if (SetProperty(ref m_numberSets, value) && !m_isRemoteSetted)
            {
                int numberSets;
                // Text that is not an integer is sent as 0; for example "abc" sends 0 and "3"
                // sends 3.
                SetNumberSets(int.TryParse(m_numberSets, out numberSets) ? numberSets : 0);
            }
        }
    }
    #endregion
    public SegmentReferencePrismMeasurementWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
    {
        AddPrismCommand = new RelayCommand(AddPrismMethod);
        // Created up front so Handle can unhook, clear and refill it without a null check.
        m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();
    }
    public override async void InitializeViewModel(object param)
    {
        IsWaitingData = true;
        base.InitializeViewModel(param);
        // Sending GetState does not return the state; it arrives later through
        // HandleBroadcastStream.
        await GetPageState();
    }
    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;
        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }
    public override bool IsNextCommandEnabled()
    {
        return m_segmentReferencePrismMeasurementWizardPage1Dto is not null && m_segmentReferencePrismMeasurementWizardPage1Dto.NextCommandEnabled;
    }
    public override void NextPage()
    {
        base.NextPage();
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.SegmentReferencePrismMeasurementWizardPage2Key]);
    }
    public override bool IsPreviousCommandEnabled()
    {
        return m_segmentReferencePrismMeasurementWizardPage1Dto is not null && m_segmentReferencePrismMeasurementWizardPage1Dto.PreviousCommandEnabled;
    }
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Messages are dropped unless this page is the binding context of the current view, so a
        // page that is no longer shown does not apply state.
        if (ViewProvider.CurrentView?.BindingContext != this) return;

        if (message.Context.Equals(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.GetState, StringComparison.OrdinalIgnoreCase)
            && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
            return;
        }
    }
    /// <summary>
    /// method to add reference prism to be measured.
    /// </summary>
    protected void AddPrismMethod()
    {
        // Does nothing without a selection; IsOtherPrismSelected tells the view the same thing.
        if (OtherSelectedPrism is null) return;
        OtherSelectedPrism.IsToBeMeasured = true;
        BacksightPrisms.Add(OtherSelectedPrism);
        // The server is told by point ID; the selection is still read here and at the removal
        // below, so it must be cleared last.
        m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.AddSegmentReferencePrism, OtherSelectedPrism.PointID);
        this.SegmentReferencePrismMeasurementWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
        OtherSelectedPrism = null;
        OnPropertyChanged(nameof(BacksightPrisms));
        OnPropertyChanged(nameof(SegmentReferencePrismMeasurementWizardPage1Dto));
        // Refreshes both lists and AreThereOtherPrisms, which turns false once the last other
        // prism has been moved.
        OnPropertyChanged(nameof(AreThereOtherPrisms));
    }
    /// <summary>
    /// change the sight prism measurement used mode by sending ws command
    /// </summary>
    /// <param name="isTwoFaces">true for two faces, false for a single face</param>
    private void SetTwoFace(bool isTwoFaces)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.SetTwoFaces, isTwoFaces);
    }
    /// <summary>
    /// change the number of sets of the sight prism measurement by sending ws command, NumberOfRepetitions
    /// </summary>
    /// <param name="numberSets"></param>
    private void SetNumberSets(int numberSets)
    {
        // Writes the field directly rather than through NumberSets, so the setter is not
        // re-entered; text "abc" thus becomes "0".
        m_numberSets = numberSets.ToInvariantString();
        m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.SetNumberSets, numberSets);
    }
    /// <summary>
    /// get page state from server that operates the station
    /// </summary>
    /// <returns></returns>
    private async Task GetPageState()
    {
        await this.m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.GetState);
    }
    /// <summary>
    /// handler for ws command
    /// </summary>
    /// <param name="messagePayload"></param>
    private void Handle(object messagePayload)
    {
        try
        {
            // A payload that is not a JObject or does not fit the DTO shows an error and leaves
            // the stored state unchanged.
            JObject result = (JObject)messagePayload;
            // Writes the field directly; change notifications are raised below once the list is
            // rebuilt.
            m_segmentReferencePrismMeasurementWizardPage1Dto = result.ToObject<SegmentReferencePrismMeasurementWizardPage1Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }
        if (this.SegmentReferencePrismMeasurementWizardPage1Dto is null) return;
        // When CanBeCancel returns true, the rest of the state is not applied.
        if (CanBeCancel(this.SegmentReferencePrismMeasurementWizardPage1Dto)) return;
        // The item handler is unhooked and the flag raised while the list is rebuilt, so server
        // values are not sent back as user edits.
        m_backsightPrisms.OnItemModified -= this.SightPrismsItemModified;
        m_isRemoteSetted = true;
        m_backsightPrisms.Clear();
        // Items are copied into the existing bindable collection rather than replacing it, so the
        // view keeps the same collection instance.
        this.SegmentReferencePrismMeasurementWizardPage1Dto.BacksightPrisms.ToList().ForEach(y => m_backsightPrisms.Add(y));
        OnPropertyChanged(nameof(SegmentReferencePrismMeasurementWizardPage1Dto));
        OnPropertyChanged(nameof(this.BacksightPrisms));
        OnPropertyChanged(nameof(AreThereOtherPrisms));
        IsTwoFaces = this.SegmentReferencePrismMeasurementWizardPage1Dto.IsTwoFaces;
        NumberSets = this.SegmentReferencePrismMeasurementWizardPage1Dto.NumberSets.Value.ToInvariantString();
        // Hooked again only after the list is filled, so only later changes to IsToBeMeasured
        // reach the server.
        m_backsightPrisms.OnItemModified += this.SightPrismsItemModified;
        ViewProvider.CurrentViewDto = this.SegmentReferencePrismMeasurementWizardPage1Dto;
        // Cleared last so later user edits are sent again; the Next command then re-evaluates
        // against the new server state.
        m_isRemoteSetted = false;
        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
    }
    /// <summary>
    /// is called if any of member item has changed, onetime for every item, usually used modified by server
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="requestArgs"></param>
    private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
    {
        // Only the IsToBeMeasured flag is forwarded, as a point ID and flag pair; other item
        // property changes are ignored.
        if (sender is PrismMeasurementListItemDto dto && requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsToBeMeasured))
        {
            m_webSocketService.SendCommand(
                RemoteCommandPaths.SegmentReferencePrismMeasurement.Page1.SetPointWhetherUsed,
                new KeyValuePair<string, bool>(dto.PointID, dto.IsToBeMeasured));
        }
    }
}
