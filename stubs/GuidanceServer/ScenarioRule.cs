// A stand-in for the guidance server: it answers the app from a scenario and does no guidance.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GuidanceServer;

/// <summary>
/// One rule of a scenario. A received hub call matches when its method (case-insensitive), and
/// for <c>Command</c> its command string (exact), are the rule's, and the optional parameter and
/// state conditions hold. The first rule that matches answers the call: with an error, a result,
/// or plain success, and pushes its broadcasts to the caller.
/// </summary>
public sealed class ScenarioRule
{
  /// <summary>The received hub method, for example <c>Command</c>, <c>GetTbmId</c>, <c>Login</c>.</summary>
  [JsonProperty("method")]
  public string Method { get; set; } = "Command";

  /// <summary>For <c>Command</c>: the command string (<c>A[0].Command</c>); null matches any.</summary>
  [JsonProperty("command", NullValueHandling = NullValueHandling.Ignore)]
  public string? Command { get; set; }

  /// <summary>
  /// For <c>Command</c>, when <see cref="Command"/> is null: a regular expression the command
  /// string must match (for example <c>^FreeStationingWizardPage1(Set|Add)</c>).
  /// </summary>
  [JsonProperty("commandPattern", NullValueHandling = NullValueHandling.Ignore)]
  public string? CommandPattern { get; set; }

  /// <summary>
  /// Optional: the parameter must equal this JSON (for <c>Command</c> the message's
  /// <c>Parameter</c>, for another method its first argument). Absent matches any.
  /// </summary>
  [JsonProperty("parameter", NullValueHandling = NullValueHandling.Ignore)]
  public JToken? Parameter { get; set; }

  /// <summary>Optional: scenario state values that must hold (a missing key reads as "").</summary>
  [JsonProperty("when", NullValueHandling = NullValueHandling.Ignore)]
  public Dictionary<string, string>? When { get; set; }

  /// <summary>
  /// Optional: scenario state values to set when the rule matches (before its pushes are made);
  /// <c>"$parameter"</c> stores the call's parameter, "" removes the key.
  /// </summary>
  [JsonProperty("set", NullValueHandling = NullValueHandling.Ignore)]
  public Dictionary<string, string>? Set { get; set; }

  /// <summary>The error text to answer with (<c>{"I":n,"E":text}</c>); null answers without an error.</summary>
  [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
  public string? Error { get; set; }

  /// <summary>With <see cref="Error"/>: mark it a hub error (<c>"H":true</c>, a HubException in the client).</summary>
  [JsonProperty("hubError", DefaultValueHandling = DefaultValueHandling.Ignore)]
  public bool HubError { get; set; }

  /// <summary>The result to answer with (<c>{"I":n,"R":result}</c>); null answers <c>{"I":n}</c>.</summary>
  [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
  public JToken? Result { get; set; }

  /// <summary>The client method that <see cref="Broadcasts"/> are pushed to; default <c>Broadcast</c>.</summary>
  [JsonProperty("client", NullValueHandling = NullValueHandling.Ignore)]
  public string? Client { get; set; }

  /// <summary>
  /// Each element is pushed to the caller as the single argument of <see cref="Client"/>. A string
  /// value <c>"$parameter"</c> anywhere inside is replaced by the call's parameter, and
  /// <c>"$state:KEY|DEFAULT"</c> by a scenario state value (as JSON when it parses).
  /// </summary>
  [JsonProperty("broadcasts", NullValueHandling = NullValueHandling.Ignore)]
  public List<JToken>? Broadcasts { get; set; }

  /// <summary>Further pushes, each with its own client method, delay and audience; sent after <see cref="Broadcasts"/>.</summary>
  [JsonProperty("pushes", NullValueHandling = NullValueHandling.Ignore)]
  public List<ScenarioPush>? Pushes { get; set; }

  /// <summary>
  /// Command strings whose pushes are sent too, after this rule's own: for each, the pushes of
  /// the first <c>Command</c> rule with that exact command whose state conditions hold (after
  /// this rule's <see cref="Set"/>). So a <c>…Set…</c> command can re-send its page's GetState,
  /// and a wizard's Cancel can send every page's state (only the page on screen takes its own).
  /// </summary>
  [JsonProperty("sameAs", NullValueHandling = NullValueHandling.Ignore)]
  public List<string>? SameAs { get; set; }

  /// <summary>Milliseconds to wait after the answer before the pushes are sent; 0 sends them at once.</summary>
  [JsonProperty("delayMs", DefaultValueHandling = DefaultValueHandling.Ignore)]
  public int DelayMs { get; set; }

  /// <summary>
  /// When above 0, the pushes are sent again every so many milliseconds on the caller's link,
  /// until a call whose command (or method) is <see cref="Until"/> arrives there, or the link ends.
  /// </summary>
  [JsonProperty("repeatMs", DefaultValueHandling = DefaultValueHandling.Ignore)]
  public int RepeatMs { get; set; }

  /// <summary>With <see cref="RepeatMs"/>: the command string (or hub method) that ends the repetition.</summary>
  [JsonProperty("until", NullValueHandling = NullValueHandling.Ignore)]
  public string? Until { get; set; }

  /// <summary>Free text for the reader of a scenario; not used.</summary>
  [JsonProperty("comment", NullValueHandling = NullValueHandling.Ignore)]
  public string? Comment { get; set; }

  /// <summary>A rule answering <paramref name="method"/> (and <paramref name="command"/>) with success.</summary>
  public static ScenarioRule For(string method, string? command = null) =>
    new() { Method = method, Command = command };

  /// <summary>A rule answering the command with plain success and one <c>Object</c> broadcast whose Context is the command.</summary>
  public static ScenarioRule ObjectState(string command, object? payload) =>
    new()
    {
      Method = "Command",
      Command = command,
      Broadcasts = new List<JToken> { GuidanceServerHost.MakeBroadcast(command, payload) }
    };

  public override string ToString() =>
    Command == null ? Method : Method + " " + Command;
}

/// <summary>One push of a rule: a client method and its single argument.</summary>
public sealed class ScenarioPush
{
  /// <summary>The client method, for example <c>Broadcast</c> or <c>SendTbmId</c>; default <c>Broadcast</c>.</summary>
  [JsonProperty("client", NullValueHandling = NullValueHandling.Ignore)]
  public string? Client { get; set; }

  /// <summary>The single argument; <c>"$parameter"</c> inside is replaced by the call's parameter.</summary>
  [JsonProperty("argument")]
  public JToken? Argument { get; set; }

  /// <summary>Milliseconds to wait, after the rule's own delay, before this push.</summary>
  [JsonProperty("delayMs", DefaultValueHandling = DefaultValueHandling.Ignore)]
  public int DelayMs { get; set; }

  /// <summary>Push to every link instead of only the caller's.</summary>
  [JsonProperty("toAll", DefaultValueHandling = DefaultValueHandling.Ignore)]
  public bool ToAll { get; set; }
}
