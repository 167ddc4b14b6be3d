/*
 * Drives the first direction-control wizard page. It requests the page state, mirrors it into
 * bindable properties, and sends each user edit (two faces, number of sets, added backsight
 * prisms, measure flags) back to the server as its own command. State arrives as a Page1 GetState
 * broadcast and is applied only while this page is the current view. While server state is being
 * applied, m_isRemoteSetted stops the setters from sending commands and the item-modified handler
 * is detached, so loaded values are not sent back. Because this is the first page, Previous
 * cancels the wizard, and Next moves on to page two.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard
{
    public class DirectionControlWizardPage1VM : DirectionControlWizardPageBase
    {
        private IDirectionControlWizardPage1Dto m_directionControlWizardPage1Dto;
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
        private string m_numberSets;
        private bool m_isTwoFaces;
        /// <summary>
        /// True only inside Handle while server values are copied into IsTwoFaces and NumberSets;
        /// the setters check it so those values are not echoed back.
        /// </summary>
        private bool m_isRemoteSetted;
        private bool m_otherPrismsExist;
        private PrismMeasurementListItemDto m_otherSelectedPrism;

        public override bool IsFirstPage => true;

        public ICommand AddPrismCommand { get; }
      
        public IDirectionControlWizardPage1Dto DirectionControlWizardPage1Dto
        {
            get => m_directionControlWizardPage1Dto;
            set
            {
                // Also raises BacksightPrisms, so bindings on both refresh together.
                m_directionControlWizardPage1Dto = value;
                OnPropertyChanged(nameof(DirectionControlWizardPage1Dto));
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
                // Only a real change made outside Handle reaches the server.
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
                    // Text that does not parse as an int is sent as 0. For example, typing "abc"
                    // sends 0, and SetNumberSets then rewrites the field to "0".
                    SetNumberSets(int.TryParse(m_numberSets, out var intValue) ? intValue : 0);
                }
            }
        }

        public PrismMeasurementListItemDto OtherSelectedPrism
        {
            get => m_otherSelectedPrism;
            set
            {
                // No property change is raised here; the value only drives AddPrismCommand, whose
                // CanExecute needs it to be non-null.
                m_otherSelectedPrism = value;
                (AddPrismCommand as RelayCommand)?.NotifyCanExecuteChanged();
            }
        }
        
        public bool OtherPrismsExist
        {
            get => m_otherPrismsExist;
            set
            {
                SetProperty(ref m_otherPrismsExist, value);
                OnPropertyChanged(nameof(OtherPrismsExist));
            }
        }
       
        public DirectionControlWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            // Enabled once a prism is picked: the OtherSelectedPrism setter re-evaluates it.
            AddPrismCommand = new RelayCommand(AddPrismMethod, () => OtherSelectedPrism != null);
            // Handle clears and refills this same instance instead of replacing it.
            m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();
        }

        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            // Going back from this page asks the server to cancel the direction control, and
            // navigation is always allowed to proceed.
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Cancel);
            return true;
        }

        public override bool IsNextCommandEnabled()
        {
            // A null DTO, before the first state arrives, keeps Next disabled; the same holds for
            // Previous below.
            return m_directionControlWizardPage1Dto is {NextCommandEnabled: true};
        }

        public override void NextPage()
        {
            base.NextPage();
            // The base call sends Next to the server, because this page is not the last one, and
            // the view then moves to page two without waiting for a reply.
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.DirectionControlWizardPage2Key]);
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_directionControlWizardPage1Dto is {PreviousCommandEnabled: true};
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            //The ViewModel can Receive a Broadcast message even in case that the it is not the current page 
            if (ViewProvider.CurrentView?.BindingContext != this) return;

            if (message.Context.Equals(RemoteCommandPaths.DirectionControl.Page1.GetState, StringComparison.OrdinalIgnoreCase) && message.MessageType == MessageType.Object)
                Handle(message.Payload);
        }
    
        private void SetTwoFace(bool isTwoFaces)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page1.SetTwoFaces, isTwoFaces);
        }
        
        private void SetNumberSets(int numberSets)
        {
            // The field is written directly, so the setter does not run again; the change is then
            // raised so the view shows the normalised text.
            m_numberSets = numberSets.ToInvariantString();
            OnPropertyChanged(nameof(NumberSets));
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page1.SetNumberSets, numberSets);
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page1.GetState);
        }

        /// <summary>
        /// Moves the selected prism from OtherPrisms into BacksightPrisms, marked for measurement,
        /// and sends its PointID to the server. The command is sent before OtherSelectedPrism is
        /// cleared, because the PointID is read from it. Clearing the selection then disables
        /// AddPrismCommand, and OtherPrismsCheck refreshes OtherPrismsExist.
        /// </summary>
        protected void AddPrismMethod()
        {
            if (OtherSelectedPrism == null) return;

            OtherSelectedPrism.IsToBeMeasured = true;
            BacksightPrisms.Add(OtherSelectedPrism);
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page1.AddBacksightPrism, OtherSelectedPrism.PointID);
            DirectionControlWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
            OtherSelectedPrism = null;
            OtherPrismsCheck();
            OnPropertyChanged(nameof(BacksightPrisms));
            OnPropertyChanged(nameof(DirectionControlWizardPage1Dto));
        }

        private void OtherPrismsCheck()
        {
            // False for a null DTO, a null OtherPrisms list or an empty one; a list of 2 prisms
            // gives true.
            OtherPrismsExist = m_directionControlWizardPage1Dto?.OtherPrisms is {Count: > 0};
        }
        /// <summary>
        /// Applies a GetState object. It returns early on a null DTO, or when CanBeCancel has
        /// finished a cancel and already navigated away. Otherwise it rebuilds the backsight list
        /// in place, publishes the DTO, and copies the two-face and set-count values through their
        /// setters while m_isRemoteSetted is raised.
        /// </summary>
        private void Handle(Object messagePayload)
        {
            try
            {
                var pageContent = (JObject) messagePayload;
                // Stored in the field, not the property, so change notifications are raised once,
                // after the list has been rebuilt.
                m_directionControlWizardPage1Dto = pageContent.ToObject<DirectionControlWizardPage1Dto>();
            }
            catch (Exception exception)
            {
                // On a bad payload the previous state is kept and no further step runs.
                ShowErrorMessage(exception);
                return;
            }

            // Runs before the null check, so a null DTO also sets OtherPrismsExist to false.
            OtherPrismsCheck();

            if (DirectionControlWizardPage1Dto == null) return;

            // While a cancel is pending, the state is still applied; CanBeCancel returns true only
            // once the server stops reporting IsCancelling, after it has navigated back to the
            // menu.
            if (CanBeCancel(DirectionControlWizardPage1Dto)) return;

            // The handler is detached before the rebuild and re-attached after the remote values
            // are set. This keeps SightPrismsItemModified quiet during the sync and leaves a
            // single subscription however many states arrive.
            m_backsightPrisms.OnItemModified -= SightPrismsItemModified;
            m_isRemoteSetted = true;
            m_backsightPrisms.Clear();
            DirectionControlWizardPage1Dto.BacksightPrisms.ToList().ForEach(y => m_backsightPrisms.Add(y));
            ViewProvider.CurrentViewDto = m_directionControlWizardPage1Dto;
            OnPropertyChanged(nameof(DirectionControlWizardPage1Dto));
            OnPropertyChanged(nameof(BacksightPrisms));

            IsTwoFaces = m_directionControlWizardPage1Dto.IsTwoFaces;
            // The number from the server becomes invariant text for the string property, and with
            // m_isRemoteSetted raised the setter does not send it back.
            NumberSets = m_directionControlWizardPage1Dto.NumberSets.Value.ToInvariantString();

            m_backsightPrisms.OnItemModified += SightPrismsItemModified;
            
            m_isRemoteSetted = false;

            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Forwards only IsToBeMeasured changes on a prism, as a pair of PointID and flag; other
        /// properties and senders that are not prisms are ignored.
        /// </summary>
        private void SightPrismsItemModified(object sender, System.ComponentModel.PropertyChangedEventArgs requestArgs)
        {
            var point = sender as PrismMeasurementListItemDto;
            if(point != null && requestArgs.PropertyName == "IsToBeMeasured")
                m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page1.SetPointWhetherMeasured, new KeyValuePair<string, bool>(point.PointID, point.IsToBeMeasured));
        }
    }
}
