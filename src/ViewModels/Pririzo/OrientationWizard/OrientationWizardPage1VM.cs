/*
 * Drives the first orientation wizard page by mirroring state held on the server.
 * InitializeViewModel asks for that state with GetState, and the reply comes back through
 * HandleBroadcastStream. Handle then copies it into the dto, the backsight list, the other-prisms
 * flag and the option properties. Edits on the screen go the other way: the option setters,
 * AddPrismMethod and the list's item handler each send one command. m_isRemoteSet is set only
 * inside Handle and separates the two directions, so server values copied in are not sent straight
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// First page of the orientation wizard: the station, the backsight prisms to measure, the
    /// prisms that can still be added, and the measurement options.
    /// </summary>
    public class OrientationWizardPage1VM : OrientationWizardPageBase
    {
        /// <summary>
        /// Null until the first valid reply, which keeps Next and Previous disabled until then.
        /// </summary>
        private IOrientationWizardPage1Dto m_orientationWizardPage1Dto;
        /// <summary>
        /// Handle clears and refills this one instance instead of replacing it, detaching and
        /// reattaching SightPrismsItemModified around the refill.
        /// </summary>
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
        private string m_numberSets;
        private bool m_isTwoFaces;
        private bool m_useJoystick;
        private bool m_otherPrismsExist;
        private PrismMeasurementListItemDto m_otherSelectedPrism;

        public ICommand AddPrismCommand { get; }

        public OrientationWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            // Add is available only while a prism from the other list is selected; the
            // OtherSelectedPrism setter refreshes this check.
            AddPrismCommand = new RelayCommand(AddPrismMethod, () => OtherSelectedPrism != null);
            m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();
        }

        public override bool IsFirstPage => true;

        public IOrientationWizardPage1Dto OrientationWizardPage1Dto
        {
            get => m_orientationWizardPage1Dto;
            set
            {
                m_orientationWizardPage1Dto = value;
                OnPropertyChanged(nameof(OrientationWizardPage1Dto));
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
                // SetProperty returns false for an unchanged value, so only a real change is sent,
                // and never while Handle is copying server values.
                if (SetProperty(ref m_isTwoFaces, value) && !m_isRemoteSet)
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
                if (SetProperty(ref m_numberSets, value) && !m_isRemoteSet)
                {
                    // Text that does not parse is sent as 0, and SetNumberSets then rewrites the
                    // field to the number sent: "abc" becomes "0", and " 7" becomes "7".
                    SetNumberSets(int.TryParse(m_numberSets, out var numberSets) ? numberSets : 0);
                }
            }
        }

        public bool UseJoystick
        {
            get => m_useJoystick;
            set
            {
                if (SetProperty(ref m_useJoystick, value) && !m_isRemoteSet)
                {
                    SetJoystickUsage(m_useJoystick);
                    OnPropertyChanged(nameof(OrientationWizardPage1Dto));
                }
            }
        }

        public PrismMeasurementListItemDto OtherSelectedPrism
        {
            get => m_otherSelectedPrism;
            set
            {
                // No change event is raised here; the setter only refreshes AddPrismCommand so the
                // Add button follows the selection.
                m_otherSelectedPrism = value;
                ((RelayCommand)AddPrismCommand).NotifyCanExecuteChanged();
            }
        }

        public bool OtherPrismsExist
        {
            get => m_otherPrismsExist;
            set => SetProperty(ref m_otherPrismsExist, value);
        }

        public override async void InitializeViewModel(object param)
        {
            // The busy state stays on until Handle receives a reply whose MeasurementState is
            // above 0.
            IsWaitingData = true;
            base.InitializeViewModel(param);
            await GetPageState();
        }

        public override bool IsNextCommandEnabled()
        {
            return m_orientationWizardPage1Dto is { NextCommandEnabled: true };
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_orientationWizardPage1Dto is { PreviousCommandEnabled: true };
        }

        /// <summary>
        /// With the joystick the wizard continues at page 1b, otherwise at page 2.
        /// </summary>
        public override void NextPage()
        {
            base.NextPage();
            // base.NextPage has already sent Next because this is not the last page; the view then
            // changes locally to page 1b when the joystick option is on, otherwise to page 2.
            ViewProvider.ChangeView(UseJoystick ? VersionManager.PagesMapper[VersionManager.OrientationWizardPage1BKey] : VersionManager.PagesMapper[VersionManager.OrientationWizardPage2Key]);
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Replies are ignored unless this model is the binding context of the view currently
            // shown, so a page no longer on screen does not act on them.
            if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            {
                return;
            }

            if (message.Context.Equals(RemoteCommandPaths.Orientation.Page1.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        /// <summary>
        /// The prism moves from the other-prisms list into the backsight list on this screen at once,
        /// without waiting for the server to confirm it.
        /// </summary>
        protected void AddPrismMethod()
        {
            if (OtherSelectedPrism == null)
            {
                return;
            }

            // The prism is marked for measurement and listed at once; the server learns of it only
            // through AddBacksightPrism with its point ID.
            OtherSelectedPrism.IsToBeMeasured = true;
            BacksightPrisms.Add(OtherSelectedPrism);
            m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.AddBacksightPrism, OtherSelectedPrism.PointID);
            OrientationWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
            // Clearing the selection disables AddPrismCommand again, and OtherPrismsExist follows
            // what is left: adding the only remaining other prism sets it to false.
            OtherSelectedPrism = null;
            OtherPrismsExist = OrientationWizardPage1Dto.OtherPrisms.Any();

            OnPropertyChanged(nameof(BacksightPrisms));
            OnPropertyChanged(nameof(OrientationWizardPage1Dto));
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject or does not convert shows an error and leaves
                // the previous state in place.
                m_orientationWizardPage1Dto = ((JObject)messagePayload).ToObject<OrientationWizardPage1Dto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            if (OrientationWizardPage1Dto == null)
            {
                return;
            }

            // When the server confirms a cancel, CanBeCancel has already navigated to the
            // management menu, so the reply is not shown.
            if (CanBeCancel(OrientationWizardPage1Dto))
            {
                return;
            }

            // IsWaitingData is only cleared here, never set, so a later reply with state 0 does
            // not bring the busy indicator back.
            if (OrientationWizardPage1Dto.MeasurementState > 0)
            {
                IsWaitingData = false;
            }

            // Item change events are detached while the list is rebuilt, and the remote flag keeps
            // the setters below from sending the server's values back.
            m_backsightPrisms.OnItemModified -= SightPrismsItemModified;
            m_isRemoteSet = true;
            m_backsightPrisms.Clear();
            OrientationWizardPage1Dto.BacksightPrisms.ToList().ForEach(y => m_backsightPrisms.Add(y));
            // A null or an empty other-prism list both leave OtherPrismsExist false.
            OtherPrismsExist = OrientationWizardPage1Dto.OtherPrisms != null && OrientationWizardPage1Dto.OtherPrisms.Any();

            ViewProvider.CurrentViewDto = OrientationWizardPage1Dto;
            OnPropertyChanged(nameof(OrientationWizardPage1Dto));
            OnPropertyChanged(nameof(BacksightPrisms));

            // These run with m_isRemoteSet on, so they update the bound fields without sending
            // SetTwoFaces, SetNumberSets or SetJoystickUsage back to the server.
            IsTwoFaces = OrientationWizardPage1Dto.IsTwoFaces;
            NumberSets = OrientationWizardPage1Dto.NumberSets.Value.ToInvariantString();
            UseJoystick = OrientationWizardPage1Dto.UseJoystick;

            // Reattached only after the refill and the option copy, so later switch changes on
            // these items are sent; Next and Previous are then rechecked against the new state.
            m_backsightPrisms.OnItemModified += SightPrismsItemModified;
            m_isRemoteSet = false;
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }

        private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
        {
            if (sender is not PrismMeasurementListItemDto item)
            {
                return;
            }

            // Only setting a prism to measured-first is sent; the grouped switch clears the others.
            if (requestArgs.PropertyName == nameof(item.IsMeasuredFirst) && item.IsMeasuredFirst)
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.SetPointToIsMeasuredFirst, item.PointID);
            }

            if (requestArgs.PropertyName == nameof(item.IsToBeMeasured))
            {
                // Turning a prism both on and off is sent, as a pair of point ID and new value.
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.SetPointWhetherMeasured, new KeyValuePair<string, bool>(item.PointID, item.IsToBeMeasured));
            }
        }

        private void SetTwoFace(bool isTwoFaces)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.SetTwoFaces, isTwoFaces);
        }

        private void SetNumberSets(int numberSets)
        {
            m_numberSets = numberSets.ToInvariantString();
            m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.SetNumberSets, numberSets);
        }

        private void SetJoystickUsage(bool useJoystick)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1.SetJoystickUsage, useJoystick);
        }
    }
}
