/*
 * Shows the coordinate list and turns user actions into server commands, then reacts to server
 * broadcasts instead of to command results. Both first entry and returning to the page send
 * GetState. The reply arrives through HandleBroadcastStream, is deserialized into rows, and each
 * row gets an open command. The rows are then sorted by the selected option before the list is
 * published. Opening or adding a coordinate only sends a request: the view moves to the coordinate
 * page when the matching OpenCoordinate or NewCoordinate broadcast comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.CoordinateManager
{
    public partial class CoordinateManagerVM : ConnectedObservableObject 
    {
        private readonly IViewProvider m_viewProvider;
        private string m_selectedSortingOption;
        private IList<IListCoordinateDto> m_coordinates;
        private IListCoordinateDto m_selectedCoordinate;

        public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.CoordinateManager");

        /// <summary>
        /// Every new list clears SelectedCoordinate, including a re-sort of the same rows, because
        /// SortCoordinates always returns a new list instance.
        /// </summary>
        public IList<IListCoordinateDto> Coordinates
        {
            get => m_coordinates;
            set
            {
                if (SetProperty(ref m_coordinates, value))
                    SelectedCoordinate = null;
            }
        }

        public IList<string> AvailableSortingOptions { get; }
        
        public ICommand AddCoordinateCommand { get; }
        
        public string SelectedSortingOption
        {
            get => m_selectedSortingOption;
            set
            {
                // SetProperty returns false for an equal value, so picking the already selected
                // option does not re-sort.
                if (SetProperty(ref m_selectedSortingOption, value))
                {
                    Coordinates = SortCoordinates(Coordinates);
                }
            }
        }
        
        public IListCoordinateDto SelectedCoordinate
        {
            get => m_selectedCoordinate;
            set => SetProperty(ref m_selectedCoordinate, value);
        }

        public CoordinateManagerVM(IWebSocketService webSocketService, IViewProvider viewProvider): base(webSocketService)
        {
            m_viewProvider = viewProvider;

            AvailableSortingOptions = new List<string>
            {
                CoordinateSortingOptions.IdentifierAscending,
                CoordinateSortingOptions.IdentifierDescending,
                CoordinateSortingOptions.AttributesAscending,
                CoordinateSortingOptions.AttributesDescending
            };

            // At this point Coordinates is still null, so SortCoordinates returns null and the
            // Coordinates assignment changes nothing; the only effect is storing the default
            // identifier-ascending option.
            SelectedSortingOption = AvailableSortingOptions.First();
            AddCoordinateCommand = new AsyncRelayCommand(OnAddCoordinate);
        }

        public override async void InitializeViewModel(object param)
        {
            await GetPageState();
        }

        public override async void InitializeOnGoBackViewModel()
        {
            await GetPageState();
        }

        private async Task GetPageState()
        {
            // Only sends the request; the state comes back later as a GetState broadcast handled
            // in HandleBroadcastStream.
            await m_webSocketService.SendCommand(RemoteCommandPaths.CoordinateManager.GetState);
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Context matching ignores case and also requires the expected message type, so a
            // GetState message whose payload is not an object is ignored.
            if (message.Context.Equals(RemoteCommandPaths.CoordinateManager.GetState , StringComparison.OrdinalIgnoreCase) 
                && message.MessageType == MessageType.Object)
            {
                HandleGetStateResponse(message.Payload);
            } 
            else if (message.Context.Equals(RemoteCommandPaths.CoordinateManager.OpenCoordinate , StringComparison.OrdinalIgnoreCase) 
                     && message.MessageType == MessageType.BasicString)
            {
                // OpenCoordinate and NewCoordinate replies lead to the same page, and navigation
                // happens only when such a reply arrives, not when the button is pressed.
                OpenCoordinatePage();
            } 
            else if (message.Context.Equals(RemoteCommandPaths.CoordinateManager.NewCoordinate , StringComparison.OrdinalIgnoreCase) 
                     && message.MessageType == MessageType.BasicString)
            {
                OpenCoordinatePage();
            }
        }

        private void OpenCoordinatePage()
        {
            m_viewProvider.ChangeView(VersionManager.CoordinatePageKey);
        }

        /// <summary>
        /// The state payload is a JSON array of list rows.
        /// </summary>
        private void HandleGetStateResponse(object payload)
        {
            try
            {
                // A payload that is not a JArray, or rows that do not fit ListCoordinateDto, throw
                // here and are reported through ShowErrorMessage, and the current list stays as it
                // was.
                UpdateCoordinates(((JArray)payload).ToObject<List<ListCoordinateDto>>());
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
            }
        }

        private void UpdateCoordinates(IEnumerable<IListCoordinateDto> coordinates)
        {
            var openableCoordinates = new List<IListCoordinateDto>();
            
            foreach (var item in coordinates)
            {
                // Each row gets its own command bound to OnOpenCoordinate, which expects the row
                // as its parameter and sends that row's IdentifierId.
                item.OpenCoordinateCommand = new AsyncRelayCommand<IListCoordinateDto>(OnOpenCoordinate);
                openableCoordinates.Add(item);
            }
            
            // The list is sorted before it is assigned, so the published list is already ordered,
            // and the setter then clears the selection.
            Coordinates = SortCoordinates(openableCoordinates);
        }

        private async Task OnOpenCoordinate(IListCoordinateDto listCoordinate)
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.CoordinateManager.OpenCoordinate, listCoordinate.IdentifierId);
        }

        private async Task OnAddCoordinate()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.CoordinateManager.NewCoordinate);
        }

        /// <summary>
        /// Returns a new sorted list, or null for null input, and equal keys keep their input order
        /// because OrderBy is stable. For example, if ResIdentifier resolved to "ID",
        /// IdentifierDescending would be "▼ ID" and the rows would be ordered by Identifier from
        /// high to low. Any option outside the four known labels throws NotImplementedException.
        /// </summary>
        private IList<IListCoordinateDto> SortCoordinates(IList<IListCoordinateDto> coordinates)
        {
            if (coordinates == null) return null;

            if (SelectedSortingOption == CoordinateSortingOptions.AttributesAscending)
                return coordinates.OrderBy(x => x.AttributeString).ToList();

            if (SelectedSortingOption == CoordinateSortingOptions.AttributesDescending)
                return coordinates.OrderByDescending(x => x.AttributeString).ToList();

            if (SelectedSortingOption == CoordinateSortingOptions.IdentifierAscending)
                return coordinates.OrderBy(x => x.Identifier).ToList();

            if (SelectedSortingOption == CoordinateSortingOptions.IdentifierDescending)
                return coordinates.OrderByDescending(x => x.Identifier).ToList();

            throw new NotImplementedException("SortingOption " + SelectedSortingOption + " not implemented");
        }
    }

    /// <summary>
    /// The labels are shown to the user and are also the keys that SortCoordinates compares
    /// against, so the four values must stay distinct for each option to reach its own branch.
    /// </summary>
    public static class CoordinateSortingOptions
    {
        private static readonly string UnicodeArrowUp = "▲ ";
        private static readonly string UnicodeArrowDown = "▼ ";

        public static readonly string IdentifierAscending = UnicodeArrowUp + CoordinateConstants.ResIdentifier; 
        public static readonly string IdentifierDescending = UnicodeArrowDown + CoordinateConstants.ResIdentifier;
        public static readonly string AttributesAscending = UnicodeArrowUp + CoordinateConstants.ResAttributes;
        public static readonly string AttributesDescending = UnicodeArrowDown + CoordinateConstants.ResAttributes;
    }
}
