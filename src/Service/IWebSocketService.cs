using CyveLia.Models;

namespace CyveLia.Service;

/// <summary>
/// The SignalR link to the guidance server: its state, the pushed broadcasts and the hub calls.
/// </summary>
public interface IWebSocketService
{
  ConnectionState ConnectionState { get; }
  IObservable<Connection> ConnectionStream { get; }
  IObservable<ServerBroadcast> BroadcastStream { get; }
  bool IsLoggedIn { get; set; }

  Task<ServerRequestResult> ConnectAsync(string uri);
  void Disconnect();
  Task<ServerRequestResult> Login(TbmConfigBase conf);
  Task<ServerRequestResult> SendCommand(string command);
  Task<ServerRequestResult> SendCommand(string command, object param);
  Task<ServerRequestResult> IncreaseActiveUserConnection();
  Task<bool> OpenModule(string moduleId);
  Task<bool> GetSystemState();
  Task<bool> LeaveSystemState();
}
