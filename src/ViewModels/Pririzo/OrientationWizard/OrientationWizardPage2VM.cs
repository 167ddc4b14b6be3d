/*
 * Drives the final orientation wizard page, which shows the measurement results from the server.
 * The page requests its state both on first entry and when returned to. Handle rebuilds the prism
 * list from each reply and rechecks Next and Previous. The only edit sent back is a prism's
 * IsToBeSaved switch, through SightPrismsItemModified. On this page Next means Finish, which the
 * base handles before returning to the management menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// Last page of the orientation wizard: the measurement state and log, and the residuals of the
    /// measured prisms with a switch for each whether it is saved.
    /// </summary>
    public class OrientationWizardPage2VM : OrientationWizardPageBase
    {
        private IOrientationWizardPage2Dto m_orientationWizardPage2Dto;
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_prismList;

        /// <summary>
        /// While this is still null, HCorrectionHeader ends with the separating space alone.
        /// </summary>
        public string NfDeviation { get; set; }

        /// <summary>
        /// NfDeviation is appended to the residual header; it is taken from the first state message
        /// that carries a non-blank value.
        /// </summary>
        public string HCorrectionHeader => LanguageHelper.GetStringFromKey("Common.Residuals.Short.E") + " " + NfDeviation;

        /// <summary>
        /// Being the last page makes the base NextPage send Finish and return to the management menu.
        /// </summary>
        public override bool IsLastPage => true;

        public IOrientationWizardPage2Dto OrientationWizardPage2Dto
        {
            get => m_orientationWizardPage2Dto;
            set
            {
                m_orientationWizardPage2Dto = value;
                OnPropertyChanged(nameof(OrientationWizardPage2Dto));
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

        public OrientationWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            m_prismList = new ObservableCollectionExt<PrismMeasurementListItemDto>();
            // Busy from construction, so the page shows waiting before the first reply.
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
            // Coming back to this page requests a fresh state, the same way as first entry.
            IsWaitingData = true;
            base.InitializeOnGoBackViewModel();
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            // Follows the server's PreviousCommandEnabled from the last reply, and is false before
            // any reply.
            return IsPreviousCommandEnabled();
        }

        public override bool IsNextCommandEnabled()
        {
            // Both checks are false until a reply has been stored.
            return m_orientationWizardPage2Dto != null && m_orientationWizardPage2Dto.NextCommandEnabled;
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_orientationWizardPage2Dto != null && m_orientationWizardPage2Dto.PreviousCommandEnabled;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            if (ViewProvider.CurrentView?.BindingContext != this)
            {
                return;
            }

            if (message.Context.Equals(RemoteCommandPaths.Orientation.Page2.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page2.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A failing cast or conversion shows the error and keeps the previous state.
                m_orientationWizardPage2Dto = ((JObject)messagePayload).ToObject<OrientationWizardPage2Dto>();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
                return;
            }

            if (OrientationWizardPage2Dto == null)
            {
                return;
            }

            if (CanBeCancel(OrientationWizardPage2Dto))
            {
                return;
            }

            // A blank first reply leaves the header without a unit; the next reply that carries
            // one sets it and refreshes the header.
            if (string.IsNullOrWhiteSpace(NfDeviation))
            {
                NfDeviation = OrientationWizardPage2Dto.NfDeviation;
                OnPropertyChanged(nameof(HCorrectionHeader));
            }

            ViewProvider.CurrentViewDto = OrientationWizardPage2Dto;

            // The handler is detached while the list is cleared and refilled, so the rebuild is
            // not taken for switch changes.
            m_prismList.OnItemModified -= SightPrismsItemModified;
            m_prismList.Clear();
            OrientationWizardPage2Dto.PrismList.ToList().ForEach(y => m_prismList.Add(y));
            OnPropertyChanged(nameof(OrientationWizardPage2Dto));
            m_prismList.OnItemModified += SightPrismsItemModified;

            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

            // The busy indicator clears once the server allows finishing or stepping back.
            if (OrientationWizardPage2Dto.NextCommandEnabled || OrientationWizardPage2Dto.PreviousCommandEnabled)
            {
                // A reply that allows neither step keeps the page waiting; for example,
                // NextCommandEnabled false with PreviousCommandEnabled true clears it.
                IsWaitingData = false;
            }
        }

        private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
        {
            if (sender is PrismMeasurementListItemDto item && requestArgs.PropertyName == nameof(item.IsToBeSaved))
            {
                // Sends the point ID and the new value on every change of the save switch, on or
                // off; other property changes are ignored.
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page2.SetPointWhetherSaved, new KeyValuePair<string, bool>(item.PointID, item.IsToBeSaved));
            }
        }
    }
}
