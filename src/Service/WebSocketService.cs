/*
 * Wraps a SignalR client hub connection, turning its state changes into a notifying
 * ConnectionState property and a ConnectionStream, and forwarding server "Broadcast" messages to
 * BroadcastStream. ConnectAsync must run first, because it creates the connection, the hub proxy
 * and the state subscription that the other methods use. Login restarts a connected connection
 * with credential headers before calling the hub's Login. SendCommand turns failures into
 * ServerRequestResult values. OpenModule, GetSystemState and LeaveSystemState return false when
 * not connected and let hub invocation exceptions reach the caller.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using JetBrains.Annotations;
using CyveLia.Models;
using ConnectionState = CyveLia.Models.ConnectionState;
using Connection = CyveLia.Models.Connection;

namespace CyveLia.Service;

public class WebSocketService : IWebSocketService, INotifyPropertyChanged
{
  private HubConnection m_connection;
  private IHubProxy m_hubProxy;
  /// <summary>
  /// Subscription to the connection's StateChanged event, created in ConnectAsync; disposing it
  /// stops ConnectionStateChangedHandler from running.
  /// </summary>
  private IDisposable m_stateChangeObserver;

  /// <summary>
  /// Plain subjects with no replay, so subscribers only see values emitted after they subscribe.
  /// </summary>
  private readonly Subject<Connection> m_connectionSubject;
  private readonly Subject<ServerBroadcast> m_broadcastSubject;

  /// <summary>
  /// Derived from the last state that was handled, not queried from the connection, so it lags
  /// until the state-change handler has run.
  /// </summary>
  private bool Connected => ConnectionState == ConnectionState.Connected;

  public event PropertyChangedEventHandler PropertyChanged;
    
  private ConnectionState m_connectionState;
  public ConnectionState ConnectionState
  {
    get => m_connectionState;
    // Raises PropertyChanged on every assignment, even when the value is unchanged.
    set
    {
      m_connectionState = value;
      OnPropertyChanged();
    }
  }

  public IObservable<Connection> ConnectionStream => m_connectionSubject.AsObservable();

  public IObservable<ServerBroadcast> BroadcastStream => m_broadcastSubject.AsObservable();

  private bool m_isLoggedIn;
  public bool IsLoggedIn
  {
    get => m_isLoggedIn;
    set
    {
      m_isLoggedIn = value;
      OnPropertyChanged();
    }
  }

  private string m_loggedUserUuid;
  public string LoggedUserUuid
  {
    get => m_loggedUserUuid;
    set
    {
      m_loggedUserUuid = value;
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Setting ConnectionState here notifies property listeners, but nothing is pushed to
  /// ConnectionStream, since only SetConnectionState emits.
  /// </summary>
  public WebSocketService()
  {
    m_connectionSubject = new Subject<Connection>();
    m_broadcastSubject = new Subject<ServerBroadcast>();
    ConnectionState = ConnectionState.Disconnected;
  }

  /// <summary>
  /// Connect to SignalR hub at given URI
  /// </summary>
  /// <param name="uri">Remote host URI</param>
  /// <returns>Task</returns>
  public async Task<ServerRequestResult> ConnectAsync(string uri)
  {
    m_connection = new HubConnection(uri);
    // The handler runs through ObserveOnCurrentSyncContext, so ConnectionState updates come from
    // whatever context that extension selects.
    m_stateChangeObserver = Observable.FromEvent<StateChange>(
      handler => m_connection.StateChanged += handler,
      handler => m_connection.StateChanged -= handler)
      .ObserveOnCurrentSyncContext().Subscribe(ConnectionStateChangedHandler);
    
    m_hubProxy = m_connection.CreateHubProxy("MobileAccessHub");
    // Registered before Start so that broadcasts arriving right after the connection opens reach
    // the subject.
    m_hubProxy.On<ServerBroadcast>("Broadcast", broadcast => m_broadcastSubject.OnNext(broadcast));

    try
    {
      await m_connection.Start();
      // A freshly constructed result is the success value here.
      return new ServerRequestResult();
    }
    catch (UriFormatException e)
    {
      // Gives the same result as the general catch below.
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageUserFriendly = "Common.RequestFailure.CommonRequestFailure",
        ErrorMessageForLog = e.Message
      };
    }
    catch (Exception e)
    {
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageUserFriendly = "Common.RequestFailure.CommonRequestFailure",
        ErrorMessageForLog = e.Message
      };
    }
  }

  public void Disconnect()
  {
    // The observer is disposed first, so the Disconnected event raised by Stop is not handled. The
    // state is published and the login flag cleared explicitly below instead.
    m_stateChangeObserver?.Dispose();
    // Skips Stop when ConnectAsync never ran or the connection has no token.
    if (m_connection != null && !string.IsNullOrWhiteSpace(m_connection.ConnectionToken))
    {
      m_connection.Stop();
    }
    
    SetConnectionState(ConnectionState.Disconnected);
    IsLoggedIn = false;
  }

  public async Task<ServerRequestResult> Login(TbmConfigBase conf)
  {
    // When not connected, credential setup is skipped and control falls through to the hub Login
    // call, and any failure there ends in the catch below.
    if (Connected)
    {
      if (IsLoggedIn)
      {
        return ServerRequestResult.DefaultSuccessResult();
      }

      // Headers and credentials are sent when the connection starts, so it is stopped,
      // reconfigured and started again. The Stop also passes through the state handler, which
      // publishes Disconnected and clears IsLoggedIn before Start publishes Connected.
      m_connection.Stop();
      m_connection.Credentials = new NetworkCredential(conf.Username, conf.UserUuid);
      // Updating or adding keeps a repeated login from throwing on a duplicate header key.
      if (m_connection.Headers.ContainsKey("AuthToken_Username"))
      {
        m_connection.Headers["AuthToken_Username"] = conf.Username;
      }
      else
      {
        m_connection.Headers.Add("AuthToken_Username", conf.Username);  
      }
      
      if (m_connection.Headers.ContainsKey("AuthToken_UserUuid"))
      {
        m_connection.Headers["AuthToken_UserUuid"] = conf.UserUuid;
      }
      else
      {
        m_connection.Headers.Add("AuthToken_UserUuid", conf.UserUuid);  
      }

      await m_connection.Start();
    }

    try
    {
      await m_hubProxy.Invoke("Login");
      // Only a successful hub Login call marks the user as logged in.
      IsLoggedIn = true;
      LoggedUserUuid = conf.UserUuid;
      return ServerRequestResult.DefaultSuccessResult();
    }
    catch
    {
      // Every exception, whatever its type, is reported as an authorization failure.
      IsLoggedIn = false;
      LoggedUserUuid = string.Empty;
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageUserFriendly = "CyveLia.Core.Connection.UserNotAuthorizedException"
      };
    }
  }

  public virtual async Task<ServerRequestResult> SendCommand(string command)
  {
    return await SendCommand(command, null);
  }

  public virtual async Task<ServerRequestResult> SendCommand(string command, object param)
  {
    if (!this.Connected)
    {
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageUserFriendly = "Common.RequestFailure.NotConnectedToTheServer"
      };
    }

    try
    {
      // With no parameter, the message is sent without Parameter being set.
      if (param == null)
      {
        await m_hubProxy.Invoke("Command", new CommandMessage(command));
      }
      else
      {
        var commandMessage = new CommandMessage(command) { Parameter = param };
        await m_hubProxy.Invoke("Command", commandMessage);
      }
      
      return ServerRequestResult.DefaultSuccessResult();
    }
    catch (HttpRequestException e)
    {
      // A transport-level HTTP failure is reported to the user as not connected.
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageForLog = e.Message,
        ErrorMessageUserFriendly = "Common.RequestFailure.NotConnectedToTheServer"
      };
    }
    catch (Microsoft.AspNet.SignalR.Client.HttpClientException e)
    {
      // A 403 response maps to the authorization message; any other status gives the generic
      // failure message.
      var message = e.Response.StatusCode == HttpStatusCode.Forbidden
        ? "CyveLia.Core.Connection.UserNotAuthorizedException"
        : "Common.RequestFailure.CommonRequestFailure";
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageForLog = e.Message,
        ErrorMessageUserFriendly = message
      };
    }
    catch (Exception e)
    {
      return new ServerRequestResult
      {
        IsFailed = true,
        ErrorMessageForLog = e.Message,
        ErrorMessageUserFriendly = "Common.RequestFailure.CommonRequestFailure"
      };
    }
  }

  public async Task<bool> OpenModule(string moduleId)
  {
    if (!Connected)
    {
      return false;
    }

    // The returned true only means the call was sent; exceptions from Invoke propagate.
    await m_hubProxy.Invoke("OpenModule", moduleId);
    return true;
  }

  public async Task<bool> GetSystemState()
  {
    if (!Connected)
    {
      return false;
    }

    if (IsLoggedIn)
    {
      // When logged in, the request goes through the command path and its result is discarded.
      await SendCommand(RemoteCommandPaths.Navigation.SystemStatus);
    }
    else
    {
      await m_hubProxy.Invoke("GetSystemState");
    }

    return true;
  }

  public async Task<bool> LeaveSystemState()
  {
    if (!Connected)
    {
      return false;
    }

    if (!IsLoggedIn)
    {
      // For a user who is not logged in, leaving the status screen also ends the connection
      // through Disconnect.
      await m_hubProxy.Invoke("LeaveSystemState");
      Disconnect();
    }
    else
    {
      await SendCommand(RemoteCommandPaths.Navigation.SystemStatusLeaving);
    }

    return true;
  }

  public async Task<ServerRequestResult> IncreaseActiveUserConnection()
  {
    // Sends this client's connection id as the command parameter; this relies on ConnectAsync
    // having created m_connection.
    return await SendCommand(RemoteCommandPaths.Common.IncreaseActiveUserConnection, m_connection.ConnectionId);
  }

  /// <summary>
  /// Reconnecting is treated like Connecting. On Disconnected the login flag is cleared, so the
  /// next Login call invokes the hub again instead of returning early.
  /// </summary>
  private void ConnectionStateChangedHandler(StateChange stateChange)
  {
    switch (stateChange.NewState)
    {
      case Microsoft.AspNet.SignalR.Client.ConnectionState.Connected:
        SetConnectionState(ConnectionState.Connected);
        break;
      case Microsoft.AspNet.SignalR.Client.ConnectionState.Connecting:
      case Microsoft.AspNet.SignalR.Client.ConnectionState.Reconnecting:
        SetConnectionState(ConnectionState.Connecting);
        break;
      case Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected:
        SetConnectionState(ConnectionState.Disconnected);
        IsLoggedIn = false;
        break;
    }
  }

  private void SetConnectionState(ConnectionState connectionState)
  {
    // The property is updated before the stream emits, so subscribers that read ConnectionState
    // see the new value.
    ConnectionState = connectionState;
    m_connectionSubject.OnNext(new Connection(connectionState));
  }

  [NotifyPropertyChangedInvocator]
  protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
  {
    // CallerMemberName supplies the calling property's name when none is passed.
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }
}
