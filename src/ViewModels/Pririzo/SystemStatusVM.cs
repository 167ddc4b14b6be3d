/*
 * Page view model that loads and shows the system status of a selected TBM configuration.
 * InitializeViewModel stores the TbmConfig passed in, then GetPageState connects to its default
 * endpoint if not logged in and asks the service for the system state. The answer arrives as a
 * broadcast. HandleBroadcastStream accepts it only while this view model is the current view's
 * binding context and the message is an object for the SystemStatus context. Handle then
 * deserializes it into SystemStatusDto and notifies. Cleanup tells the service to leave the system
 * state.
 */
namespace CyveLia.ViewModels.Pririzo
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Maui.Controls;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Pririzo.Web.WebSockets;
    using CyveLia.Extensions;
    using CyveLia.Interactions;
    using CyveLia.Models;
    using CyveLia.Service;
    using CyveLia.Views.Service;

    public class SystemStatusVM : ConnectedObservableObject
    {
        private IViewProvider m_viewProvider;

        private TbmConfig m_selectedTbm;

        /// <summary>
        /// Captured on the constructing thread and set again as the current context right before
        /// ConnectAsync.
        /// </summary>
        private readonly SynchronizationContext m_currentSynchronizationContext;

        /// <summary>
        /// Derived from SelectedTbm, so the inherited setter's stored value is ignored, and
        /// InitializeViewModel raises the change by hand.
        /// </summary>
        public override string PageTitle => SelectedTbm?.ConfigBase.TbmName;

        public SystemStatusDto SystemStatusDto { get; set; }

        public IViewProvider ViewProvider
        {
            get
            {
                return m_viewProvider;
            }
            set
            {
                SetProperty(ref m_viewProvider, value);
            }
        }

        public TbmConfig SelectedTbm
        {
            get
            {
                return m_selectedTbm;
            }
            set
            {
                SetProperty(ref m_selectedTbm, value);
            }
        }

        public SystemStatusVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;
            m_currentSynchronizationContext = SynchronizationContext.Current;
        }

        public async override void InitializeViewModel(object param)
        {
            if (param is TbmConfig tbm)
            {
                SelectedTbm = tbm;
                OnPropertyChanged(nameof(PageTitle));
            }

            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            return true;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Drops broadcasts while another view model's page is shown.
            if (this.ViewProvider.CurrentView?.BindingContext != this)
            {
                return;
            }

            if (message.Context.Equals(RemoteCommandPaths.Navigation.SystemStatus, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        public override void Cleanup()
        {
            m_webSocketService.LeaveSystemState();
        }

        private async Task GetPageState()
        {
            if(!IsLoggedIn)
            {
                var connectResult = await ConnectToTbm();
                // A failed connection ends here without requesting the system state.
                if (connectResult.IsFailed)
                {
                    return;
                }
            }
            await m_webSocketService.GetSystemState();
        }

        private async Task<ServerRequestResult> ConnectToTbm()
        {
            // Only the endpoint flagged IsDefault is tried; without one, the default failed result
            // stops GetPageState.
            var endpoint = SelectedTbm.EndPoints.FirstOrDefault(ep => ep.IsDefault);
            if (endpoint == null)
            {
                return ServerRequestResult.DefaultFailedResult();
            }

            SynchronizationContext.SetSynchronizationContext(m_currentSynchronizationContext);
            return await m_webSocketService.ConnectAsync(endpoint.url);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                var jsonToken = (JObject)messagePayload;

                this.SystemStatusDto = jsonToken.ToObject<SystemStatusDto>();
            }
            catch (Exception e)
            {
                // Cast or deserialization errors are written to the console and rethrown to
                // HandleBroadcastStream.
                Console.WriteLine(e);
                throw;
            }

            // No PropertyChanged is raised when deserialization yields null.
            if (this.SystemStatusDto == null)
            {
                return;
            }
            OnPropertyChanged(nameof(SystemStatusDto));
        }
    }
}
