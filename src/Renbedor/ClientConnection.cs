using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Renbedor
{
/// <summary>
/// A phone's connection (a controller's or the docent's), one per app. `server` is the game
/// engine's peer: every event received is queued on it. `client` is this phone, named by its udid:
/// its state vars go to the game engine when they change, at most once a frame, and all of them
/// again whenever the game engine comes.
/// </summary>
public class ClientConnection : Connection
{
  static ClientConnection instance;
  readonly Dictionary<string, float> sent = new Dictionary<string, float>();

  public Client server = new Client(kGAME_ENGINE);
  public Client client = new Client(Guid.NewGuid().ToString("N"));

  /// <summary>The game engine's presence: 0 present, 5 gone.</summary>
  public event Action<int> OnHandlePresence;

  public static ClientConnection Instance
  {
    get { return Get(ref instance); }
  }

  public string Udid()
  {
    return client.Username();
  }

  public void SetUdid(string udid)
  {
    client = new Client(udid);
  }

  public string GameSceneName()
  {
    return Application.loadedLevelName;
  }

  public void DispatchEventToClient(RenbedorEvent evt, Client peer)
  {
    Send(peer.Username(), evt);
  }

  public void DispatchEventToGameLauncher(RenbedorEvent evt)
  {
    Send(kLAUNCHER, evt);
  }

  protected override string UserName()
  {
    return Udid();
  }

  protected override void OnPresence(string user, int code)
  {
    if (user != kGAME_ENGINE) return;
    if (code == 0) sent.Clear();
    if (OnHandlePresence != null) OnHandlePresence(code);
  }

  protected override void OnEvent(string from, RenbedorEvent evt)
  {
    server.Receive(evt);
    if (from == kGAME_ENGINE && evt.name == kREGISTERED)
    {
      DispatchEventToClient(evt, server);
    }
  }

  protected override void Update()
  {
    base.Update();
    Dictionary<string, string> changed = new Dictionary<string, string>();
    foreach (KeyValuePair<string, float> stateVar in client.stateVars)
    {
      float last;
      if (!sent.TryGetValue(stateVar.Key, out last) || last != stateVar.Value)
      {
        changed.Add(stateVar.Key, stateVar.Value.ToString("R", CultureInfo.InvariantCulture));
      }
    }
    if (changed.Count > 0 && IsConnected())
    {
      Send(kGAME_ENGINE, new RenbedorEvent(kSTATE, changed));
      foreach (string name in changed.Keys) sent[name] = client.stateVars[name];
    }
  }
}
}
