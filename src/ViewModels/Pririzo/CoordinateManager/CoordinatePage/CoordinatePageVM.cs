/*
 * Mirrors a coordinate edit dialog held by the desktop side and forwards the user's edits and
 * actions to it over the web socket service. On start the page requests the page state. The reply
 * is deserialized into a dialog DTO, whose values are copied into the bound properties with
 * sending suppressed. Ordinary property edits are sent back through their remote command paths.
 * Save, copy and delete are enabled from flags in the last DTO received. Copy closes the current
 * dialog remotely and then waits for the copy broadcast, which makes the page request fresh state.
 */
using System;
using System.Windows.Input;
using CyveLia.Extensions;
using CyveLia.Service;
using CommunityToolkit.Mvvm.Input;
using CyveLia.Views.Service;
using System.Globalization;
using System.Linq;
using CyveLia.Extensions.PririzoDesktop;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.DependencyInjection;
using Web = Pririzo.Web;


namespace CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage
{
    /// <summary>
    /// One selectable attribute; Value is the key that the page-state payload's SelectedAttributes
    /// list refers to.
    /// </summary>
    public class AttributeDto
    {
        public int Value { get; set; }
        public string ValueString { get; set; }
        public bool IsErrorVisible { get; set; }
        public string ErrorString { get; set; }
    }

    /// <summary>
    /// Target type for the page-state payload; Newtonsoft fills it by matching JSON property names
    /// to these properties.
    /// </summary>
    class CoordinateDialogDto : ICoordinateDialogDto
    {
        public IEnumerable<AttributeDto> Attributes { get; set; }
        public IEnumerable<string> PrismTypes { get; set; }
        public Models.ExtendedValue<string> Identifier { get; set; }
        public Models.ExtendedValue<double> Y { get; set; }
        public Models.ExtendedValue<double> X { get; set; }
        public Models.ExtendedValue<double> Z { get; set; }
        public string PrismType { get; set; }
        public IEnumerable<int> SelectedAttributes { get; set; }
        public bool IsValid { get; set; }
        public long? IdentifierId { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class CoordinatePageVM : ConnectedObservableObject
    {
        private readonly IViewProvider m_viewProvider;

        private ICoordinateDialogDto m_coordinateDialogDto;
        private string m_identifier;
        private double m_y;
        private double m_x;
        private double m_z;
        private AttributeDto m_selectedAttribute;
        private string m_selectedPrismType;


        private static readonly string EmptyAttributeText = LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.EditDialog.EmptyAttribute");
        /// <summary>
        /// A single shared placeholder with Value -1 for "no attribute". Because every rebuild adds
        /// this same instance and also selects it when nothing is chosen, the selection is the very
        /// object in the list.
        /// </summary>
        private static readonly AttributeDto EmptyAttribute = new AttributeDto { IsErrorVisible = false, ErrorString = string.Empty, Value = -1, ValueString = EmptyAttributeText };

        public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Modules.CoordinatePersistence.Manager.EditDialog.Title");
        public ICommand ShowInfoCommand { get; }

        public ICommand CopyCoordinateCommand { get; }
        public ICommand DeleteCoordinateCommand { get; }
        public ICommand SaveCoordinateCommand { get; }
        public ICommand CancelCoordinateCommand { get; }

        public ICoordinateDialogDto CoordinateDialogDto
        {
            get => m_coordinateDialogDto;
            set => SetProperty(ref m_coordinateDialogDto, value);
        }
        public string Identifier { get => m_identifier; set => SetRemoteValue(ref m_identifier, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetIdentifier); }
        /// <summary>
        /// The getter formats with the invariant culture, so 12.5 shows as "12.5" whatever the
        /// device culture is.
        /// </summary>
        public string Y { get => m_y.ToInvariantString(); set => SetRemoteValueAsDoubleFromString(ref m_y, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetY); }
        public string X { get => m_x.ToInvariantString(); set => SetRemoteValueAsDoubleFromString(ref m_x, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetX); }
        public string Z { get => m_z.ToInvariantString(); set => SetRemoteValueAsDoubleFromString(ref m_z, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetZ); }

        public AttributeDto SelectedAttribute { get => m_selectedAttribute; set => SetRemoteValue(ref m_selectedAttribute, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetSelectedAttribute); }
        public string SelectedPrismType { get => m_selectedPrismType; set => SetRemoteValue(ref m_selectedPrismType, value, Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SetSelectedPrismType); }
        public IObservableList<AttributeDto> AvailableAttributes { get; set; } = new ObservableList<AttributeDto>();
        public IObservableList<string> AvailablePrismTypes { get; set; } = new ObservableList<string>();

        public CoordinatePageVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            ShowInfoCommand = new RelayCommand<object>(ShowInfo);

            CopyCoordinateCommand = new RelayCommand(CopyCoordinate, CanCopy);
            DeleteCoordinateCommand = new RelayCommand(DeleteCoordinate, CanDelete);
            SaveCoordinateCommand = new RelayCommand(SaveCoordinate, CanSave);
            CancelCoordinateCommand = new RelayCommand(CancelCoordinate);

            m_viewProvider = viewProvider;
        }

        /// <summary>
        /// The await only covers sending the request; the state itself arrives later through
        /// HandleBroadcastStream.
        /// </summary>
        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);

            await GetPageState();
        }

        public override void HandleBroadcastStream(Models.ServerBroadcast message)
        {
            // Context is compared without regard to case, and the message type must also match; a
            // GetPageState reply that is not an object, or any other context, is ignored.
            if (message.Context.Equals(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.GetPageState, StringComparison.OrdinalIgnoreCase) && message.MessageType == Models.MessageType.Object)
            {
                HandlePageStateResponse(message.Payload);
            }
            else if (message.Context.Equals(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.CopyCoordinate, StringComparison.OrdinalIgnoreCase) && message.MessageType == Models.MessageType.BasicString)
            {
                // A copy confirmation only triggers a new state request, so the page shows the
                // copied coordinate once that reply is handled.
                m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.GetPageState);
            }
        }

        public override bool CleanUpOnGoBack()
        {
            // Leaving the page cancels the remote dialog; returning true lets navigation go ahead.
            m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.CancelDialog);

            return true;
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.GetPageState);
        }

        private void HandlePageStateResponse(object messagePayload)
        {
            try
            {
                // The cast throws if the payload is not a JObject, and the catch below turns that
                // into an error message.
                var payload = (JObject)messagePayload;
                this.CoordinateDialogDto = payload.ToObject<CoordinateDialogDto>();

                UpdateLocalVariables();
            }
            catch (Exception e)
            {
                // A step of UpdateLocalVariables may have thrown with sending still suppressed.
                m_isRemoteSet = false;
                ShowErrorMessage(e);
            }
        }

        private void UpdateLocalVariables()
        {
            // Suppresses sending while the page mirrors the desktop state, so the property setters
            // below only update local fields and do not echo each value back as an edit; it is
            // reset at the end of this method, or by the catch in HandlePageStateResponse.
            m_isRemoteSet = true;

            Identifier = this.CoordinateDialogDto.Identifier.Value;
            Y = this.CoordinateDialogDto.Y.Value.ToInvariantString();
            X = this.CoordinateDialogDto.X.Value.ToInvariantString();
            Z = this.CoordinateDialogDto.Z.Value.ToInvariantString();

            AvailableAttributes.Clear();
            AvailableAttributes.Add(EmptyAttribute);
            // The placeholder is added first, so "no attribute" is always the first choice, ahead
            // of the server's attributes in their given order.
            this.CoordinateDialogDto.Attributes.ForEach(x => { AvailableAttributes.Add(x); });

            // Only the first selected id is used. For example, SelectedAttributes [3] selects the
            // attribute whose Value is 3, and an empty list selects the placeholder. If no
            // attribute has that value, First throws and the catch shows the error.
            SelectedAttribute = this.CoordinateDialogDto.SelectedAttributes.Any()
            ? this.CoordinateDialogDto.Attributes.First(x => x.Value == this.CoordinateDialogDto.SelectedAttributes.First())
            : EmptyAttribute;

            AvailablePrismTypes.Clear();
            this.CoordinateDialogDto.PrismTypes.ForEach(x => { AvailablePrismTypes.Add(x); });

            SelectedPrismType = this.CoordinateDialogDto.PrismType;

            // Command availability depends only on the DTO, which changes here, so the buttons are
            // re-evaluated after every state update.
            RaiseCanExecuteChangedAll();

            // If any step above throws, the catch in HandlePageStateResponse restores the flag.
            m_isRemoteSet = false;
        }

        private void RaiseCanExecuteChangedAll()
        {
            ((RelayCommand)SaveCoordinateCommand).NotifyCanExecuteChanged();
            ((RelayCommand)CopyCoordinateCommand).NotifyCanExecuteChanged();
            ((RelayCommand)DeleteCoordinateCommand).NotifyCanExecuteChanged();
        }

        private void ShowInfo(object param)
        {
            // Only string parameters are shown; any other parameter does nothing.
            if (param is string s)
            {
                DependencyRegistry.Services.GetService<IDialogService>().ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), s, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), null);
            }
        }

        private void CancelCoordinate()
        {
            CloseDialog();
        }

        private void SaveCoordinate()
        {
            // The save carries no values, because each edit was already sent when its property was
            // set.
            m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.SaveCoordinate);

            CloseDialog();
        }

        private bool CanSave()
        {
            // Saving needs a received state that the desktop marks valid and not read-only; before
            // the first reply the DTO is null, so Save stays disabled.
            return CoordinateDialogDto != null && CoordinateDialogDto.IsValid && !CoordinateDialogDto.ReadOnly;
        }

        private bool CanCopy()
        {
            // Copy and delete need an identifier id in the state, and that state must not be
            // read-only.
            return CoordinateDialogDto?.IdentifierId is not null &&
                !CoordinateDialogDto.ReadOnly;
        }

        private bool CanDelete()
        {
            return CoordinateDialogDto?.IdentifierId is not null &&
                !CoordinateDialogDto.ReadOnly;
        }

        private async void DeleteCoordinate()
        {
            // The coordinate's identifier text is inserted into the confirmation message using the
            // invariant culture.
            string messageText = string.Format(CultureInfo.InvariantCulture, CoordinateConstants.ResDeleteCoordinateText, CoordinateDialogDto.Identifier.Value);
            bool confirmed = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(CoordinateConstants.ResDeleteCoordinateTitle, messageText, CoordinateConstants.ResCommonButtonYes, CoordinateConstants.ResCommonButtonNo);
            if (confirmed)
            {
                // The remote dialog is cancelled before the delete is sent with the id. CanDelete
                // has already required the id to be present, so GetValueOrDefault passes the real
                // value.
                await m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.CancelDialog);
                await m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.DeleteCoordinate, CoordinateDialogDto.IdentifierId.GetValueOrDefault());

                // The page navigates back only after the user confirms; choosing No leaves the
                // page and the remote state unchanged.
                CloseDialog();
            }
        }

        private void CopyCoordinate()
        {
            // Unlike delete, this does not close the page; the page is refreshed when the
            // CopyCoordinate broadcast arrives.
            m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.CancelDialog);
            m_webSocketService.SendCommand(Web.WebSockets.RemoteCommandPaths.CoordinateManager.CoordinatePage.CopyCoordinate, CoordinateDialogDto.IdentifierId.GetValueOrDefault());
        }

        private void CloseDialog()
        {
            // Save, cancel and a confirmed delete all leave the page through this navigation.
            m_viewProvider.GoBack();
        }
    }
}
