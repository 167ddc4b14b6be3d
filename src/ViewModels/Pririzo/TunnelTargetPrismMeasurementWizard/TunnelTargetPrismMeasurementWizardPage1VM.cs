/*
 * Runs the first page of the tunnel target prism measurement, whose options are kept on a server.
 * On start or on return the page sends GetState. Handle takes the reply if this view model is
 * bound to the visible view, refills the backsight list in place and copies the two-face and
 * set-count values into the bound properties. User edits flow the other way: changing IsTwoFaces
 * or NumberSets, toggling a backsight prism's IsToBeMeasured, or adding a prism from the other
 * list each sends a command. The m_isRemoteSetted flag keeps the two directions apart, so server
 * values are not echoed back.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public class TunnelTargetPrismMeasurementWizardPage1VM : TunnelTargetPrismMeasurementWizardPageBase
    {
        /// <summary>
        /// Replaced by every successful reply through the field, not the setter. While it is null,
        /// Next and Previous stay disabled and AreThereOtherPrisms is false.
        /// </summary>
        private ITunnelTargetPrismMeasurementWizardPage1Dto m_tunnelTargetPrismMeasurementWizardPage1Dto;
        /// <summary>
        /// One instance for the page's lifetime: Handle clears and refills it, and AddPrismMethod
        /// appends to it.
        /// </summary>
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
        /// <summary>
        /// Text of the number of sets as the entry shows it; the server receives the parsed integer
        /// instead.
        /// </summary>
        private string m_numberSets;
        private bool m_isTwoFaces;
        /// <summary>
        /// True only while Handle copies server values into IsTwoFaces and NumberSets, so their
        /// setters store the value without sending a command.
        /// </summary>
        private bool m_isRemoteSetted;
        private PrismMeasurementListItemDto m_otherSelectedPrism;

        public override bool IsFirstPage => true;

        public ICommand AddPrismCommand { get; }
        
        public ITunnelTargetPrismMeasurementWizardPage1Dto TunnelTargetPrismMeasurementWizardPage1Dto
        {
            get => m_tunnelTargetPrismMeasurementWizardPage1Dto;
            set
            {
                m_tunnelTargetPrismMeasurementWizardPage1Dto = value;
                OnPropertyChanged(nameof(TunnelTargetPrismMeasurementWizardPage1Dto));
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
                // SetProperty reports false for an unchanged value, so assigning the same flag
                // again sends nothing.
                if (SetProperty(ref m_isTwoFaces, value))
                {
                    if (!m_isRemoteSetted)
                        SetTwoFace(m_isTwoFaces);
                }
            }
        }

        public string NumberSets
        {
            get => m_numberSets;
            set
            {
                if (SetProperty(ref m_numberSets, value))
                {
                    if (!m_isRemoteSetted)
                    {
                        // Text that does not parse becomes 0: "abc" or an empty entry sends 0,
                        // while "07" sends 7. SetNumberSets then rewrites the entry from the
                        // parsed number.
                        var isValid = int.TryParse(m_numberSets, out var intValue);
                        SetNumberSets(isValid ? intValue : 0);
                    }
                }
            }
        }

        public PrismMeasurementListItemDto OtherSelectedPrism
        {
            get => m_otherSelectedPrism;
            set
            {
                // Also raises IsOtherPrismSelected, so its bindings refresh when the selection
                // changes or when AddPrismMethod clears it.
                if (SetProperty(ref m_otherSelectedPrism, value))
                {
                    OnPropertyChanged(nameof(IsOtherPrismSelected));
                }
            }
        }

        public bool IsOtherPrismSelected => OtherSelectedPrism != null;

        /// <summary>
        /// A null DTO or a null list makes the lifted comparison false, so the page reports no
        /// other prisms before the first reply.
        /// </summary>
        public bool AreThereOtherPrisms => TunnelTargetPrismMeasurementWizardPage1Dto?.OtherPrisms?.Count > 0;

        public TunnelTargetPrismMeasurementWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            AddPrismCommand = new RelayCommand(AddPrismMethod);
            m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();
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

        public override bool IsNextCommandEnabled()
        {
            return m_tunnelTargetPrismMeasurementWizardPage1Dto != null && m_tunnelTargetPrismMeasurementWizardPage1Dto.NextCommandEnabled;
        }

        /// <summary>
        /// Runs the base step first, then switches to the view that VersionManager.PagesMapper
        /// holds under the page 2 key.
        /// </summary>
        public override void NextPage()
        {
            base.NextPage();
            
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager
                .TunnelTargetPrismMeasurementWizardPage2Key]);
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_tunnelTargetPrismMeasurementWizardPage1Dto != null && m_tunnelTargetPrismMeasurementWizardPage1Dto.PreviousCommandEnabled;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            if (ViewProvider.CurrentView?.BindingContext != this)
                return;

            // Reacts only to object-typed page 1 GetState replies, matched ignoring case.
            if (message.Context.Equals(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
                Handle(message.Payload);
        }

        /// <summary>
        /// Moves the selected other prism into the backsight list. It is marked for measuring,
        /// appended, announced to the server by point ID, removed from the DTO's OtherPrisms and
        /// then deselected. With no selection, nothing happens.
        /// </summary>
        protected void AddPrismMethod()
        {
            if (OtherSelectedPrism == null)
                return;
            
            OtherSelectedPrism.IsToBeMeasured = true;
            
            BacksightPrisms.Add(OtherSelectedPrism);
            // Not awaited, so the list change shows without waiting for the server.
            m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.AddTunnelTargetPrism, OtherSelectedPrism.PointID);
            // Both this removal and the command above read OtherSelectedPrism, so the selection
            // may only be cleared after them.
            TunnelTargetPrismMeasurementWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
            OtherSelectedPrism = null;
            
            OnPropertyChanged(nameof(BacksightPrisms));
            OnPropertyChanged(nameof(TunnelTargetPrismMeasurementWizardPage1Dto));
            // Refreshing AreThereOtherPrisms lets it turn false once the last other prism has been
            // moved.
            OnPropertyChanged(nameof(AreThereOtherPrisms));
        }

        private void SetTwoFace(bool isTwoFaces)
        {
            m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.SetTwoFaces, isTwoFaces);
        }

        private void SetNumberSets(int numberSets)
        {
            // Writes the field directly rather than through the property, so normalising the text
            // does not trigger the setter and send a second command; the view is told of the new text.
            m_numberSets = numberSets.ToInvariantString();
            OnPropertyChanged(nameof(NumberSets));
            // Sent after the text is normalised; the value is 0 whenever the entry did not parse.
            m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.SetNumberSets, numberSets);
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A non-JObject payload or a failed conversion goes to ShowErrorMessage and leaves
                // the previous DTO and list untouched.
                var payload = (JObject)messagePayload;
                m_tunnelTargetPrismMeasurementWizardPage1Dto = payload.ToObject<TunnelTargetPrismMeasurementWizardPage1Dto>();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);

                return;
            }

            if (TunnelTargetPrismMeasurementWizardPage1Dto == null)
                return;

            // When CanBeCancel returns true for the DTO, the rest is skipped, so the flag, the
            // list and the command state stay as before.
            if (CanBeCancel(TunnelTargetPrismMeasurementWizardPage1Dto))
                return;

            // Detached while the list is replaced, so SightPrismsItemModified does not run for
            // incoming rows. Detaching first also keeps a single subscription across replies.
            m_backsightPrisms.OnItemModified -= SightPrismsItemModified;

            // Must be set before IsTwoFaces and NumberSets are assigned below and reset only
            // afterwards. Otherwise those assignments would send the server's own values back as
            // commands.
            m_isRemoteSetted = true;

            m_backsightPrisms.Clear();
            TunnelTargetPrismMeasurementWizardPage1Dto.BacksightPrisms.ToList().ForEach(y => m_backsightPrisms.Add(y));

            OnPropertyChanged(nameof(TunnelTargetPrismMeasurementWizardPage1Dto));
            OnPropertyChanged(nameof(BacksightPrisms));
            OnPropertyChanged(nameof(AreThereOtherPrisms));

            IsTwoFaces = TunnelTargetPrismMeasurementWizardPage1Dto.IsTwoFaces;
            // Assigned through the property while m_isRemoteSetted is true, so the entry text
            // updates without a SetNumberSets command.
            NumberSets = TunnelTargetPrismMeasurementWizardPage1Dto.NumberSets.Value.ToInvariantString();

            m_backsightPrisms.OnItemModified += SightPrismsItemModified;
            ViewProvider.CurrentViewDto = TunnelTargetPrismMeasurementWizardPage1Dto;

            // From here on, user edits of the two options reach the server again.
            m_isRemoteSetted = false;
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Forwards only IsToBeMeasured changes, as a pair of point ID and new flag, and does not
        /// await the send.
        /// </summary>
        private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
        {
            var item = sender as PrismMeasurementListItemDto;
            if (item != null)
            {
                if (requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsToBeMeasured))
                m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page1.SetPointWhetherUsed,
                        new KeyValuePair<string, bool>(item.PointID, item.IsToBeMeasured));
            }
        }
    }
}
