/*
 * Backs the TSC reference ring page by exchanging state with the server through the web socket
 * service. Opening or returning to the page sends a GetState request. The server's GetState reply
 * fills in the four TSC values, the unit text, the regrip flag and the ring picture. The calculate
 * command is enabled only when all four values are present; it sets the shared waiting flag and
 * asks the server to calculate. A later validity message clears that flag when the result is
 * invalid, and in every case requests fresh state.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer
{
  public class TscReferenceRingVM : ConnectedObservableObject
  {
    #region Fields

    private double? m_tscTop;
    private double? m_tscRight;
    private double? m_tscBottom;
    private double? m_tscLeft;
    private double  m_textBoxValueWidth;
    private bool    m_textBoxEnabled;
    private TscReferenceRingDto m_tscReferenceRingDto;
    private bool                m_isNewPositionAfterRegripVisible;
    private RingUCVM            m_ringControlVM;
    private string              m_tscUnitText;

    #endregion

    #region Properties

    public override string PageTitle =>
      LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.TscReferenceRing");

    public TscReferenceRingDto TscReferenceRingDto
    {
      get => m_tscReferenceRingDto;
      set => SetProperty(ref m_tscReferenceRingDto, value);
    }

    public ICommand CalculateCommand { get; }

    public double? TscTop
    {
      get => m_tscTop;
      set
      {
        // Each TSC setter goes through SetRemoteValue. When that returns true, the setter
        // re-queries CanExecute, because the command depends on all four values.
        if (SetRemoteValue(ref m_tscTop, value, RemoteCommandPaths.RingViewer.TscReferenceRing.SetTscTop))
          ((RelayCommand)CalculateCommand).NotifyCanExecuteChanged();
      }
    }
    public double? TscRight
    {
      get => m_tscRight;
      set
      {
        if (SetRemoteValue(ref m_tscRight, value, RemoteCommandPaths.RingViewer.TscReferenceRing.SetTscRight))
          ((RelayCommand)CalculateCommand).NotifyCanExecuteChanged();
      }
    }
    public double? TscBottom
    {
      get => m_tscBottom;
      set
      {
        if (SetRemoteValue(ref m_tscBottom, value, RemoteCommandPaths.RingViewer.TscReferenceRing.SetTscBottom))
          ((RelayCommand)CalculateCommand).NotifyCanExecuteChanged();
      }
    }
    public double? TscLeft
    {
      get => m_tscLeft;
      set
      {
        if (SetRemoteValue(ref m_tscLeft, value, RemoteCommandPaths.RingViewer.TscReferenceRing.SetTscLeft))
          ((RelayCommand)CalculateCommand).NotifyCanExecuteChanged();
      }
    }

    public double TextBoxValueWidth
    {
      get => m_textBoxValueWidth;
      set => SetProperty(ref m_textBoxValueWidth, value);
    }
    public bool TextBoxEnabled
    {
      get => m_textBoxEnabled;
      set => SetProperty(ref m_textBoxEnabled, value);
    }
    
    public bool IsNewPositionAfterRegripVisible 
    {
      get => m_isNewPositionAfterRegripVisible;
      set => SetProperty(ref m_isNewPositionAfterRegripVisible, value);
    }

    public string TscUnitText
    {
      get => m_tscUnitText;
      set => SetProperty(ref m_tscUnitText, value);
    }

    public RingUCVM RingControlVM
    {
      get => m_ringControlVM;
      set => SetProperty(ref m_ringControlVM, value);
    }
    public RingViewerVM RingViewerVM { get; set; }
    /// <summary>
    /// Delegates to the parent RingViewerVM. It reads as false and ignores writes while no parent
    /// is attached.
    /// </summary>
    private bool   IsWaitingData
    {
      get => RingViewerVM?.IsWaitingData ?? false;
      set
      {
        if (RingViewerVM != null)
          RingViewerVM.IsWaitingData = value;
      }
    }

    #endregion

    #region Constructors

    public TscReferenceRingVM(IWebSocketService webSocketService) : base(webSocketService)
    {
      RingControlVM     = new RingUCVM();
      TextBoxValueWidth = 100d;
      TextBoxEnabled    = true;
      
      // The async lambda lets the non-generic RelayCommand run OnCalculateCommand. The TSC setters
      // cast CalculateCommand back to RelayCommand to refresh its enabled state.
      CalculateCommand = new RelayCommand(async () => await OnCalculateCommand(), CanExecute);
    }
    
    #endregion

    #region Methods

    private bool CanExecute() =>
      TscLeft.HasValue && TscTop.HasValue && TscRight.HasValue && TscBottom.HasValue;

    public override async void InitializeViewModel(object param)
    {
      base.InitializeViewModel(param);
      await GetState();
    }
    public override async void InitializeOnGoBackViewModel()
    {
      // Waits half a second before requesting state when the page is shown again.
      await Task.Delay(500);
      await GetState();
    }
    public async Task GetState()
    {
      await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.TscReferenceRing.GetState);
    }

    private async Task OnCalculateCommand()
    {
      IsWaitingData = true;
      await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.TscReferenceRing.Calculate);
    }

    public override async void HandleBroadcastStream(ServerBroadcast message)
    {
      // Context names are compared case-insensitively. A GetState reply is handled only when it
      // carries an object payload, and messages with any other context are ignored.
      if (message.Context.Equals(RemoteCommandPaths.RingViewer.TscReferenceRing.GetState, 
                                 StringComparison.OrdinalIgnoreCase) &&
          message.MessageType == MessageType.Object) {
        HandleGetStateResponse(message.Payload);
      }
      else if (message.Context.Equals( RemoteCommandPaths.RingViewer.TscReferenceRing.SendValidity,
                                      StringComparison.OrdinalIgnoreCase)) {
        // The payload is cast straight to bool, so a validity message must carry a boolean.
        await HandleSendValidity((bool)message.Payload);
      }
    }
    private async Task HandleSendValidity(bool isValid)
    {
      // Only an invalid result clears the waiting flag here; a valid one leaves it set. State is
      // requested again in either case.
      if (IsWaitingData && !isValid)
        IsWaitingData = false;

      await GetState();
    }
    
    private void HandleGetStateResponse(object messagePayload)
    {
      // The flag stays set while the received values are assigned. It is cleared after the try
      // block, including when an exception was caught and shown.
      m_isRemoteSet = true;

      try
      {
        TscReferenceRingDto = ((JObject)messagePayload).ToObject<TscReferenceRingDto>();

        // A reply missing any of these entries throws here and goes to ShowErrorMessage, leaving
        // the later properties unchanged.
        TscTop   = TscReferenceRingDto.TscTop.Value;
        TscRight = TscReferenceRingDto.TscRight.Value;
        TscBottom = TscReferenceRingDto.TscBottom.Value;
        TscLeft = TscReferenceRingDto.TscLeft.Value;

        IsNewPositionAfterRegripVisible = TscReferenceRingDto.IsNewPositionAfterRegripVisible;

        RingControlVM.ProcessDto(TscReferenceRingDto.RingUcDto);
        
        // TscUnitText comes from the top entry's unit only.
        TscUnitText = TscReferenceRingDto.TscTop.Unit;
        // An empty property name signals that every property changed, so all bindings re-read
        // their values.
        OnPropertyChanged(string.Empty);
      }
      catch (Exception exception)
      {
        ShowErrorMessage(exception);
      }

      m_isRemoteSet = false;
    }

    #endregion
  }
}
