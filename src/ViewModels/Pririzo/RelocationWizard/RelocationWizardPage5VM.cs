/*
 * Runs the relocation wizard's fifth page, where backsight prisms are chosen and two-face,
 * set-count and joystick options are set, all kept in step with a remote side over the web socket
 * service. InitializeViewModel marks the page as waiting and sends a GetState request. The reply
 * comes back later as a broadcast, which HandleBroadcastStream filters and Handle deserializes
 * into the DTO. Handle then rebuilds the bound prism list and copies the values into the
 * properties while m_isRemoteSetted is raised, so those copies are not echoed back. Afterwards,
 * user edits of the properties and of items in BacksightPrisms each go out as one command.
 * NextPage goes to page 5B when the joystick is used and to page 6 otherwise.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using CommunityToolkit.Mvvm.Input;

    using Newtonsoft.Json.Linq;

    using global::Pririzo.Web.WebSockets;

    using CyveLia.Extensions;
    using CyveLia.Extensions.PririzoDesktop;
    using CyveLia.Models;
    using CyveLia.Service;
    using CyveLia.ViewModels.Pririzo.OrientationWizard;
    using CyveLia.Views.Service;

    #endregion

    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public class RelocationWizardPage5VM : RelocationWizardPageBase
    {
        #region Commands

        public ICommand AddPrismCommand { get; }

        #endregion
        #region Members

        /// <summary>
        /// Last DTO received; Handle replaces it as a whole, and both IsNextCommandEnabled and
        /// IsPreviousCommandEnabled read their answers from it.
        /// </summary>
        private IRelocationWizardPage5Dto m_relocationWizardPage5Dto;
        /// <summary>
        /// Created once in the constructor and then cleared and refilled by Handle instead of
        /// replaced, so the OnItemModified subscription stays on a single instance.
        /// </summary>
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
        /// <summary>
        /// Kept as text for binding; the setter parses it to an int before sending it.
        /// </summary>
        private string m_numberSets;
        private bool m_isTwoFaces;
        private bool m_useJoystick;
        private PrismMeasurementListItemDto m_otherSelectedPrism;
        /// <summary>
        /// True only while Handle copies server values into the properties; the setters then update
        /// the field and notify bindings but send no command.
        /// </summary>
        private bool m_isRemoteSetted = false;

        #endregion
        #region Properties

        public IRelocationWizardPage5Dto RelocationWizardPage5Dto
        {
            get => m_relocationWizardPage5Dto;
            // Also raises BacksightPrisms because that list is rebuilt from the DTO.
            set
            {
                m_relocationWizardPage5Dto = value;
                OnPropertyChanged(nameof(RelocationWizardPage5Dto));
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
                // SetProperty returns false for an equal value, so re-setting the same value sends
                // nothing.
                if (!SetProperty(ref m_isTwoFaces, value))
                {
                    return;
                }

                if (m_isRemoteSetted)
                {
                    return;
                }

                SetTwoFace(m_isTwoFaces);
            }
        }

        public string NumberSets
        {
            get => m_numberSets;
            set
            {
                if (!SetProperty(ref m_numberSets, value))
                {
                    return;
                }

                if (m_isRemoteSetted)
                {
                    return;
                }

                // Text that int.TryParse rejects, such as "abc" or an empty string, is sent as 0;
                // " 03" parses to 3.
                var numberSets = int.TryParse(m_numberSets, out var parsed) ? parsed : 0;
                // SetNumberSets also rewrites the backing field to the invariant form, so " 03" is
                // stored as "3".
                SetNumberSets(numberSets);
            }
        }

        public bool UseJoystick
        {
            get => m_useJoystick;
            set
            {
                if (!SetProperty(ref m_useJoystick, value))
                {
                    return;
                }

                if (m_isRemoteSetted)
                {
                    return;
                }

                SetJoystickUsage(m_useJoystick);
                OnPropertyChanged(nameof(RelocationWizardPage5Dto));
            }
        }

        public PrismMeasurementListItemDto OtherSelectedPrism
        {
            get => m_otherSelectedPrism;
            set
            {
                // Assigning a prism makes AddPrismCommand re-check its condition, which only
                // allows adding while a prism is selected.
                m_otherSelectedPrism = value;
                ((RelayCommand)AddPrismCommand).NotifyCanExecuteChanged();
            }
        }

        #endregion

        #region Constructor

        public RelocationWizardPage5VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            // AddPrismMethod repeats the null check, so a stale CanExecute cannot add a null item.
            AddPrismCommand = new RelayCommand(AddPrismMethod, () => OtherSelectedPrism != null);
            m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();
        }

        #endregion

        #region Methods

        public override async void InitializeViewModel(object param)
        {
            // Stays true until Handle sees a MeasurementState above 0.
            IsWaitingData = true;
            base.InitializeViewModel(param);
            // Awaiting only covers sending the request; the state itself arrives later through
            // HandleBroadcastStream.
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            // Tells the remote side to cancel the relocation without awaiting the send, and always
            // allows going back.
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Cancel);
            return true;
        }

        public override bool IsNextCommandEnabled()
        {
            // A null DTO fails the pattern, so Next stays disabled until the first state has been
            // handled.
            return m_relocationWizardPage5Dto is { NextCommandEnabled: true };
        }

        public override void NextPage()
        {
            base.NextPage();
            // UseJoystick picks the joystick page 5B; otherwise the wizard jumps straight to page
            // 6.
            ViewProvider.ChangeView(UseJoystick ? VersionManager.PagesMapper[VersionManager.RelocationWizardPage5BKey] : VersionManager.PagesMapper[VersionManager.RelocationWizardPage6Key]);
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_relocationWizardPage5Dto is { PreviousCommandEnabled: true };
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Broadcasts are acted on only while this view model is the current view's binding
            // context.
            if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            {
                return;
            }

            // Only GetState replies for page 5 are handled, compared case-insensitively; other
            // contexts are ignored.
            if (!message.Context.Equals(RemoteCommandPaths.Relocation.Page5.GetState, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (message.MessageType != MessageType.Object)
            {
                return;
            }

            Handle(message.Payload);
        }

        /// <summary>
        /// Marks the selected prism for measurement, moves it from the DTO's OtherPrisms into
        /// BacksightPrisms and sends its PointID to the remote side.
        /// </summary>
        protected void AddPrismMethod()
        {
            if (OtherSelectedPrism == null)
            {
                return;
            }

            OtherSelectedPrism.IsToBeMeasured = true;

            BacksightPrisms.Add(OtherSelectedPrism);

            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.AddBacksightPrism,OtherSelectedPrism.PointID);

            // Removal uses the selected reference, so it must come before the selection is
            // cleared; clearing it also disables the command again.
            RelocationWizardPage5Dto.OtherPrisms.Remove(OtherSelectedPrism);
            OtherSelectedPrism = null;

            OnPropertyChanged(nameof(BacksightPrisms));
            OnPropertyChanged(nameof(RelocationWizardPage5Dto));
            
        }

        private void SetTwoFace(bool isTwoFaces)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.SetTwoFaces, isTwoFaces);
        }

        private void SetNumberSets(int numberSets)
        {
            // Normalises the stored text, e.g. "007" becomes "7", without raising a change
            // notification.
            m_numberSets = numberSets.ToInvariantString();
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.SetNumberSets, numberSets);
        }

        private void SetJoystickUsage(bool useJoystick)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.SetJoystickUsage, useJoystick);
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or one that fails to convert, is reported
                // through ShowErrorMessage and leaves the previous DTO in place.
                var payloadObject = (JObject)messagePayload;
                m_relocationWizardPage5Dto = payloadObject.ToObject<RelocationWizardPage5Dto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            if (RelocationWizardPage5Dto == null)
            {
                return;
            }

            if (CanBeCancel(RelocationWizardPage5Dto))
            {
                return;
            }

            // A MeasurementState of 0 or below keeps the page in its waiting state.
            if (RelocationWizardPage5Dto.MeasurementState > 0)
            {
                IsWaitingData = false;
            }

            // Detaching the item handler and raising the flag before rebuilding means neither the
            // list refill nor the property copies below send commands back.
            m_backsightPrisms.OnItemModified -= SightPrismsItemModified;
            m_isRemoteSetted = true;
            m_backsightPrisms.Clear();


            // The DTO's own item instances are added, so later edits of those items reach
            // SightPrismsItemModified once the handler is attached again.
            RelocationWizardPage5Dto.BacksightPrisms.ToList().ForEach(y => { m_backsightPrisms.Add(y); });
            ViewProvider.CurrentViewDto = RelocationWizardPage5Dto;
            OnPropertyChanged(nameof(RelocationWizardPage5Dto));
            OnPropertyChanged(nameof(BacksightPrisms));

            // Assigned through the setters so bindings get notified; m_isRemoteSetted stops them
            // from sending commands.
            IsTwoFaces = RelocationWizardPage5Dto.IsTwoFaces;
            NumberSets = RelocationWizardPage5Dto.NumberSets?.Value.ToInvariantString();
            UseJoystick = RelocationWizardPage5Dto.UseJoystick;

            // Reattached only after the copies, so from here on only user edits of list items
            // reach the remote side.
            m_backsightPrisms.OnItemModified += SightPrismsItemModified;
            m_isRemoteSetted = false;
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Turns item edits into commands: IsMeasuredFirst becoming true sends that point's id,
        /// while becoming false sends nothing. Every IsToBeMeasured change sends the id with its
        /// new value, e.g. unchecking sends (id, false).
        /// </summary>
        private void SightPrismsItemModified(object sender, System.ComponentModel.PropertyChangedEventArgs requestArgs)
        {
            if (sender is PrismMeasurementListItemDto item)
            {
                if (requestArgs.PropertyName == nameof(item.IsMeasuredFirst) && item.IsMeasuredFirst)
                {
                    m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.SetPointToIsMeasuredFirst, item.PointID);
                }

                if (requestArgs.PropertyName == nameof(item.IsToBeMeasured))
                {
                    m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5.SetPointWhetherMeasured, new KeyValuePair<string, bool>(item.PointID, item.IsToBeMeasured));
                }
            }
        }
        #endregion
    }
}
