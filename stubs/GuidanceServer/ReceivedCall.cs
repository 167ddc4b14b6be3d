// A stand-in for the guidance server: it answers the app from a scenario and does no guidance.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GuidanceServer;

/// <summary>One hub call as the stand-in received it, with the request headers of its link.</summary>
public sealed class ReceivedCall
{
  /// <summary>Running number of the call in this host, from 1.</summary>
  [JsonProperty("sequence")]
  public long Sequence { get; init; }

  /// <summary>When the call arrived (UTC).</summary>
  [JsonProperty("time")]
  public DateTime Time { get; init; }

  /// <summary>The ConnectionId of the link the call came on.</summary>
  [JsonProperty("connectionId")]
  public string ConnectionId { get; init; } = "";

  /// <summary>The hub named in the call (<c>H</c>).</summary>
  [JsonProperty("hub")]
  public string Hub { get; init; } = "";

  /// <summary>The hub method (<c>M</c>), for example <c>Command</c>.</summary>
  [JsonProperty("method")]
  public string Method { get; init; } = "";

  /// <summary>The call's arguments (<c>A</c>).</summary>
  [JsonProperty("args")]
  public JArray Args { get; init; } = new();

  /// <summary>For <c>Command</c>: <c>A[0].Command</c>; otherwise null.</summary>
  [JsonProperty("command")]
  public string? Command { get; init; }

  /// <summary>For <c>Command</c>: <c>A[0].Parameter</c>; otherwise the first argument; null when absent.</summary>
  [JsonProperty("parameter")]
  public JToken? Parameter { get; init; }

  /// <summary>The request headers of the link (the WebSocket upgrade, completed by those of its start request).</summary>
  [JsonProperty("headers")]
  public IReadOnlyDictionary<string, string> Headers { get; init; } = new Dictionary<string, string>();

  /// <summary>A header of the link by name (case-insensitive), or null.</summary>
  public string? Header(string name) =>
    Headers.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

  /// <summary>The <c>AuthToken_Username</c> header, or null.</summary>
  [JsonIgnore]
  public string? Username => Header("AuthToken_Username");

  /// <summary>The <c>AuthToken_UserUuid</c> header, or null.</summary>
  [JsonIgnore]
  public string? UserUuid => Header("AuthToken_UserUuid");

  public override string ToString() =>
    Command == null ? $"{Method}({Args.ToString(Formatting.None).Trim('[', ']')})"
                    : $"Command {Command}" + (Parameter == null ? "" : " " + Parameter.ToString(Formatting.None));
}

/// <summary>A link (one WebSocket connection of a client) as the control endpoints show it.</summary>
public sealed class LinkInfo
{
  [JsonProperty("connectionId")]
  public string ConnectionId { get; init; } = "";

  [JsonProperty("path")]
  public string Path { get; init; } = "";

  [JsonProperty("headers")]
  public IReadOnlyDictionary<string, string> Headers { get; init; } = new Dictionary<string, string>();
}
