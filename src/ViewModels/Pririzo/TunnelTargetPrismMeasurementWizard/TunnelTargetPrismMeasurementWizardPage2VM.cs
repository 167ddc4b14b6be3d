/*
 * Runs the last page of the tunnel target prism measurement, whose state is kept by a server. Both
 * initialisation and return send a GetState command. HandleBroadcastStream picks up the reply only
 * while this view model is bound to the visible view and hands it to Handle. Handle converts it to
 * the page DTO, fixes the header suffix from the first non-blank value, refills the bound prism
 * list in place, publishes the DTO to the view provider and lets Next and Previous re-query the
 * server's flags. After that, a change to a listed prism's IsToBeSaved flag is sent to the server
 * as SetPointWhetherSaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using CyveLia.Extensions;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public class TunnelTargetPrismMeasurementWizardPage2VM : TunnelTargetPrismMeasurementWizardPageBase
    {
        /// <summary>
        /// Written directly by Handle for each reply. While it is null, IsNextCommandEnabled,
        /// IsPreviousCommandEnabled and CleanUpOnGoBack all return false.
        /// </summary>
        private ITunnelTargetPrismMeasurementWizardPage2Dto m_tunnelTargetPrismMeasurementWizardPage2Dto;
        /// <summary>
        /// One collection for the page's lifetime, emptied and refilled by Handle, so bindings
        /// never need to switch to a new instance.
        /// </summary>
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_prismList;

        public override bool IsLastPage => true;

        /// <summary>
        /// Once it is non-blank it stays fixed, and later replies do not change it.
        /// </summary>
        public string NfDeviation { get; set; }

        /// <summary>
        /// Builds a label from the language table, a space, then NfDeviation. Before the first
        /// reply with a suffix, the result ends in a bare space.
        /// </summary>
        public string DeviationYHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.Y") + " " + NfDeviation;

        public string DeviationXHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.X") + " " + NfDeviation;

        public string DeviationZHeader => LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Deviation.Short.Z") + " " + NfDeviation;

        public ITunnelTargetPrismMeasurementWizardPage2Dto TunnelTargetPrismMeasurementWizardPage2Dto
        {
            get => m_tunnelTargetPrismMeasurementWizardPage2Dto;
            // Also announces PrismList; Handle bypasses this setter.
            set
            {
                m_tunnelTargetPrismMeasurementWizardPage2Dto = value;
                OnPropertyChanged(nameof(TunnelTargetPrismMeasurementWizardPage2Dto));
                OnPropertyChanged(nameof(PrismList));
            }
        }
        
        public ObservableCollectionExt<PrismMeasurementListItemDto> PrismList
        {
            get => m_prismList;
            set
            {
                m_prismList = value;
                OnPropertyChanged(nameof(PrismList));
            }
        }

        public TunnelTargetPrismMeasurementWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            m_prismList = new ObservableCollectionExt<PrismMeasurementListItemDto>();
        }

        /// <summary>
        /// IsWaitingData stays true from here until a reply enables Next or Previous. The awaited
        /// call only sends the request.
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
        /// Mirrors IsPreviousCommandEnabled, so the server's PreviousCommandEnabled flag decides
        /// the result.
        /// </summary>
        public override bool CleanUpOnGoBack()
        {
            return IsPreviousCommandEnabled();
        }

        public override bool IsNextCommandEnabled()
        {
            return m_tunnelTargetPrismMeasurementWizardPage2Dto != null && m_tunnelTargetPrismMeasurementWizardPage2Dto.NextCommandEnabled;
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_tunnelTargetPrismMeasurementWizardPage2Dto != null && m_tunnelTargetPrismMeasurementWizardPage2Dto.PreviousCommandEnabled;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            if (ViewProvider.CurrentView?.BindingContext != this)
                return;
            
            // Only object-typed page 2 GetState replies pass, matched ignoring case.
            if (message.Context.Equals(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page2.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
                Handle(message.Payload);
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page2.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or that does not convert, is reported through
                // ShowErrorMessage. The earlier DTO and list stay as they were.
                var payload = (JObject)messagePayload;
                m_tunnelTargetPrismMeasurementWizardPage2Dto = payload.ToObject<TunnelTargetPrismMeasurementWizardPage2Dto>();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);

                return;
            }

            if (TunnelTargetPrismMeasurementWizardPage2Dto == null)
                return;

            // A DTO for which CanBeCancel returns true ends processing before any bound data
            // changes.
            if (CanBeCancel(TunnelTargetPrismMeasurementWizardPage2Dto))
                return;

            // Example: replies carrying D and then E leave the headers using D.
            if (string.IsNullOrWhiteSpace(NfDeviation))
            {
                NfDeviation = TunnelTargetPrismMeasurementWizardPage2Dto.NfDeviation;
                RefreshGridHeader();
            }

            // Removed before refilling so SightPrismsItemModified does not react to replaced rows,
            // and so the re-subscription below never stacks a second handler.
            m_prismList.OnItemModified -= SightPrismsItemModified;
            
            m_prismList.Clear();
            TunnelTargetPrismMeasurementWizardPage2Dto.PrismList.ToList().ForEach(y => m_prismList.Add(y));

            OnPropertyChanged(nameof(TunnelTargetPrismMeasurementWizardPage2Dto));
            // The view provider receives this reply's DTO before the commands re-query.
            ViewProvider.CurrentViewDto = TunnelTargetPrismMeasurementWizardPage2Dto;


            m_prismList.OnItemModified += SightPrismsItemModified;
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

            // A reply with both buttons disabled keeps the waiting indicator on until a later
            // reply enables one.
            if (TunnelTargetPrismMeasurementWizardPage2Dto.NextCommandEnabled || TunnelTargetPrismMeasurementWizardPage2Dto.PreviousCommandEnabled)
                IsWaitingData = false;
        }
        
        private void RefreshGridHeader()
        {
            OnPropertyChanged(nameof(DeviationYHeader));
            OnPropertyChanged(nameof(DeviationXHeader));
            OnPropertyChanged(nameof(DeviationZHeader));
        }

        /// <summary>
        /// Forwards only IsToBeSaved changes, as the point ID and the new value, without awaiting
        /// the send.
        /// </summary>
        private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
        {
            var item = sender as PrismMeasurementListItemDto;
            if (item != null)
            {
                if (requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsToBeSaved))
                    m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Page2.SetPointWhetherSaved,
                        new KeyValuePair<string, bool>(item.PointID, item.IsToBeSaved));
            }
        }
    }
}
