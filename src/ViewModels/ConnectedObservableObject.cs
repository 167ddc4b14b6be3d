/*
 * Base view model that mirrors a shared web socket connection and lets subclasses push property
 * edits to the server. The constructor seeds Connected from the service, then subscribes to the
 * service's connection stream, its broadcast stream and the ChangeLanguage message. Connection
 * updates go through HandleConnection, which sets the Connected/Connecting flags and re-publishes
 * the state through MessagingCenter. Broadcasts go to the virtual HandleBroadcastStream for
 * subclasses to filter. The SetRemote* helpers change a property locally and then send the new
 * value as a command, unless m_isRemoteSet is true.
 */
namespace CyveLia.ViewModels
{
    using CommunityToolkit.Mvvm.ComponentModel;

    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Maui.Controls;
    using SkiaSharp;
    using CyveLia.Interactions.App;
    using CyveLia.Models;
    using CyveLia.Extensions;
    using CyveLia.Extensions.PririzoDesktop;
    using CyveLia.Interactions;

    using Newtonsoft.Json.Linq;

    using System;
    using global::Pririzo.Web.WebSockets;
    using CyveLia.Service;
    using CyveLia.ViewModels.App;

    public class ConnectedObservableObject : ViewModelBase, IInitializeViewModel
    {
        private bool m_isBusy;
        protected readonly IWebSocketService m_webSocketService;
        private bool m_connecting;
        private bool m_connected;
        private bool m_isTryingToCancel;
        private string m_pageTitle;
        /// <summary>
        /// While true, the SetRemote* helpers still set the field and raise PropertyChanged, but
        /// send nothing to the server.
        /// </summary>
        protected bool m_isRemoteSet;

        private static readonly string DialogFailureKey = "Common.Dialogs.Failure";
        private static readonly string DialogOkButtonKey = "Common.Dialogs.Buttons.Ok";

        /// <summary>
        /// Always forwards to the shared Current instance; OnLanguageChanged raises PropertyChanged
        /// for this property so bindings through it re-read their localized strings.
        /// </summary>
        public LanguageHelper LanguageHelper => LanguageHelper.Current;

        public bool IsTryingToCancel
        {
            get
            {
                return m_isTryingToCancel;
            }
            set
            {
                SetProperty(ref m_isTryingToCancel, value);
            }
        }

        public virtual string PageTitle
        {
            get
            {
                return m_pageTitle;
            }
            set
            {
                SetProperty(ref m_pageTitle, value);
            }
        }

        public bool IsBusy
        {
            get
            {
                return m_isBusy;
            }
            set
            {
                SetProperty(ref m_isBusy, value);
            }
        }

        public bool Connecting
        {
            get
            {
                return m_connecting;
            }
            set
            {
                SetProperty(ref m_connecting, value);
            }
        }

        public bool Connected
        {
            get
            {
                return m_connected;
            }
            set
            {
                SetProperty(ref m_connected, value);
            }
        }

        /// <summary>
        /// Has no backing field: reads and writes go straight to the web socket service, so every
        /// view model given the same service instance sees one value, and setting it raises no
        /// PropertyChanged here.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return m_webSocketService.IsLoggedIn;
            }
            set
            {
                m_webSocketService.IsLoggedIn = value;
            }
        }

        /// <summary>
        /// Read live from the service rather than cached; HandleConnection raises PropertyChanged
        /// for it after each connection update.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return m_webSocketService.ConnectionState;
            }
        }

        public ConnectedObservableObject(IWebSocketService webSocketService) : base()
        {
            m_webSocketService = webSocketService;

            // Only Connected is seeded here; Connecting stays false until the connection stream
            // reports Connecting.
            Connected = m_webSocketService.ConnectionState == CyveLia.Models.ConnectionState.Connected;

            m_webSocketService.ConnectionStream.ObserveOnCurrentSyncContext()
                .Subscribe(HandleConnection);

            m_webSocketService.BroadcastStream.ObserveOnCurrentSyncContext()
                .Subscribe(HandleBroadcastStream);

            // Only ChangeLanguage messages sent by a ChangeLanguageViewViewModel reach
            // OnLanguageChanged; the language string itself is not used.
            MessagingCenter.Subscribe<ChangeLanguageViewViewModel, string>(this, Events.ChangeLanguage, OnLanguageChanged);
        }

        /// <summary>
        /// No-op by default. Every constructed instance receives every broadcast, so overrides have
        /// to check the message context themselves.
        /// </summary>
        public virtual void HandleBroadcastStream(ServerBroadcast streamMessage) { }

        public virtual void InitializeViewModel(object param) { }

        public virtual void InitializeOnGoBackViewModel() { }

        public virtual bool CleanUpOnGoBack()
        {
            return true;
        }

        /// <summary>
        /// Resolves IDialogService from DependencyRegistry on each call and uses localized title
        /// and OK texts. It is async void, so callers continue without waiting for the dialog.
        /// </summary>
        protected async void ShowErrorMessage(Exception exception, Action<bool> closeAction = null)
        {
            await DependencyRegistry.Services.GetService<IDialogService>().ShowErrorAsync(LanguageHelper.GetStringFromKey(DialogFailureKey), exception, LanguageHelper.GetStringFromKey(DialogOkButtonKey), closeAction);
        }

        /// <summary>
        /// The payload must be a JObject that maps to MessageBoxDto. A failed cast, a failed alert
        /// or a failed send is caught and shown through ShowErrorMessage.
        /// </summary>
        protected async void HandleMessageBox(object messagePayload)
        {
            try
            {
                var messageBoxDto = ((JObject)messagePayload).ToObject<MessageBoxDto>();

                // Stays true for the one-button alert, so dismissing it always sends MessageBoxOk;
                // only the Cancel choice in the two-button alert sends MessageBoxCancel.
                bool displayResult = true;
                if (!String.IsNullOrEmpty(messageBoxDto.CancelButtonText))
                {
                    displayResult = await Application.Current.MainPage.DisplayAlert(messageBoxDto.Caption, messageBoxDto.Text, messageBoxDto.OkButtonText, messageBoxDto.CancelButtonText);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(messageBoxDto.Caption, messageBoxDto.Text, messageBoxDto.OkButtonText);
                }

                if (displayResult)
                {
                    await m_webSocketService.SendCommand(RemoteCommandPaths.Common.UserNotification.MessageBoxOk);
                }
                else
                {
                    await m_webSocketService.SendCommand(RemoteCommandPaths.Common.UserNotification.MessageBoxCancel);
                }
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
            }
        }

        /// <summary>
        /// SetProperty returns false when the value is unchanged, so nothing is sent then. For
        /// example, setting 5 over 5 returns false with no command, while 5 over 3 notifies and
        /// sends remoteCommand with 5.
        /// </summary>
        protected bool SetRemoteValue<T>(ref T field, T newValue, string remoteCommand, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var result = SetProperty( ref field, newValue, propertyName);

            if (result && !m_isRemoteSet)
            {
                m_webSocketService.SendCommand(remoteCommand, newValue);
            }
            return result;
        }

        /// <summary>
        /// Sends the parsed double, not the text. For blank input it sends 0; for unparsable text
        /// nothing is sent and the result is false.
        /// </summary>
        protected bool SetRemoteValueAsDoubleFromString(ref double field, string newValue, string remoteCommand, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var result = SetValueAsDoubleFromString(ref field, newValue, out var doubleValue, propertyName);

            if (result && !m_isRemoteSet)
            {
                m_webSocketService.SendCommand(remoteCommand, doubleValue);
            }
            return result;
        }
        /// <summary>
        /// Blank or whitespace input stores 0.0. Text accepted by TryParseToDoubleFromSystem is
        /// stored. For any other text the field is kept, but PropertyChanged is still raised so a
        /// bound entry re-reads and shows the old value. For example, with the field at 3.5, typing
        /// "abc" leaves 3.5 and returns false.
        /// </summary>
        protected bool SetValueAsDoubleFromString(ref double field, string newValue, out double doubleValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                doubleValue = 0;
                return SetProperty(ref field, 0.0, propertyName);
            }

            if (newValue.TryParseToDoubleFromSystem(out doubleValue))
            {
                return SetProperty(ref field, doubleValue, propertyName);
            }

            OnPropertyChanged(propertyName);
            return false;
        }

        /// <summary>
        /// Same flow as the double variant, but blank input clears the field and sends null.
        /// </summary>
        protected bool SetRemoteValueAsNullableDoubleFromString(ref double? field, string newValue, string remoteCommand, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var result = SetValueAsNullableDoubleFromString(ref field, newValue, out var nullableDoubleValue, propertyName);

            if (result && !m_isRemoteSet)
            {
                m_webSocketService.SendCommand(remoteCommand, nullableDoubleValue);
            }
            return result;
        }

        /// <summary>
        /// parsedValue stays null both for blank input and for unparsable text. Unparsable text
        /// keeps the old field value and re-raises PropertyChanged, so the view reverts.
        /// </summary>
        protected bool SetValueAsNullableDoubleFromString(ref double? field, string newValue, out double? parsedValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            parsedValue = null;
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return SetProperty(ref field, null, propertyName);
            }

            if (newValue.TryParseToDoubleFromSystem(out var doubleValue))
            {
                parsedValue = doubleValue;
                return SetProperty(ref field, doubleValue, propertyName);
            }

            OnPropertyChanged(propertyName);
            return false;
        }

        private void OnLanguageChanged(ChangeLanguageViewViewModel changeLanguageViewViewModel, string language)
        {
            OnPropertyChanged(nameof(LanguageHelper));
        }

        /// <summary>
        /// Maps each of the three known states onto the two flags; any other state leaves both
        /// flags as they were but still publishes.
        /// </summary>
        private void HandleConnection(Connection connection)
        {
            switch (connection.ConnectionState)
            {
                case ConnectionState.Connecting:
                    Connected = false;
                    Connecting = true;
                    break;

                case ConnectionState.Connected:
                    Connected = true;
                    Connecting = false;
                    break;

                case ConnectionState.Disconnected:
                    Connected = false;
                    Connecting = false;
                    break;
            }

            // Sends the service's current State with this instance as sender, so one connection
            // update produces one message per subscribed view model.
            MessagingCenter.Send(this, Events.ConnectionStateChanged, State);

            OnPropertyChanged(nameof(State));
        }
    }
}
