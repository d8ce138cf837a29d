/*
 * The game's side of the relay: presence lines add and remove controllers in `clients`, a
 * controller's events are matched to its Client by user name and update it or raise handlers, and
 * launcher commands set `gameStarted` and `gamePaused` before being forwarded. A name is listed at
 * most once, since a second arrival under a listed name is ignored. All of these handlers run on
 * the main thread, from Connection.Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Renbedor
{
/// <summary>
/// The game's connection, under the game engine's name, one per app. Each controller that comes is
/// a Client in `clients` and is sent `registered`; its answer, its init choice and its state vars
/// come back here. The launcher's commands reach the game and start and pause pass on to every
/// controller. The docent and the launcher are not controllers.
/// </summary>
public class ServerConnection : Connection
{
  const string kINIT = "init";

  static ServerConnection instance;

  public List<Client> clients = new List<Client>();
  public bool gameStarted;
  public bool gamePaused;

  public event Action<Client> OnClientConnected;
  public event Action<Client> OnClientRegistered;
  public event Action<Client> OnClientDisconnected;
  public event Action<Client, RenbedorEvent> OnClientInitialized;
  public event Action<string> OnGameStart;
  public event Action<string> OnGamePause;
  public event Action<string> OnGameEnd;

  public static ServerConnection Instance
  {
    get { return Get(ref instance); }
  }

  public void LoadGame(string gameId)
  {
    Debug.Log("ServerConnection : LoadGame = " + gameId);
  }

  public void InitializeController(Client client, Dictionary<string, string> payload)
  {
    Send(client.Username(), new RenbedorEvent(kINIT, payload));
  }

  public void EndGame()
  {
    foreach (Client client in clients)
    {
      Send(client.Username(), RenbedorEvent.FromString(kGAME_END));
    }
  }

  protected override string UserName()
  {
    return kGAME_ENGINE;
  }

  protected override void OnPresence(string user, int code)
  {
    // Launcher and docent presences are skipped so neither becomes a Client; the launcher's events
    // still arrive through OnEvent.
    if (user == kLAUNCHER || user == kDOCENT) return;
    Client client = clients.Find(c => c.Username() == user);
    // A repeated arrival for a listed name, or a departure for an unknown one, changes nothing.
    // The OnClientConnected handlers see the new client before `registered` is sent to it.
    if (code == 0 && client == null)
    {
      client = new Client(user);
      clients.Add(client);
      if (OnClientConnected != null) OnClientConnected(client);
      Send(user, RenbedorEvent.FromString(kREGISTERED));
    }
    else if (code == 5 && client != null)
    {
      clients.Remove(client);
      if (OnClientDisconnected != null) OnClientDisconnected(client);
    }
  }

  protected override void OnEvent(string from, RenbedorEvent evt)
  {
    if (from == kLAUNCHER)
    {
      OnLauncherEvent(evt);
      return;
    }
    Client client = clients.Find(c => c.Username() == from);
    // Events from users that are not listed, such as the docent, are dropped here.
    if (client == null) return;
    if (evt.name == kREGISTERED)
    {
      if (OnClientRegistered != null) OnClientRegistered(client);
    }
    else if (evt.name == kINIT)
    {
      client.ready = true;
      if (OnClientInitialized != null) OnClientInitialized(client, evt);
    }
    else if (evt.name == kSTATE)
    {
      foreach (KeyValuePair<string, string> kvp in evt.attributes)
      {
        // Values are parsed in the invariant culture to match the "R" format ClientConnection
        // sends; a value that is not a number throws here.
        client.SetStateVar(kvp.Key, float.Parse(kvp.Value, CultureInfo.InvariantCulture));
      }
    }
    else
    {
      Debug.Log("ServerConnection : " + from + " : " + evt);
    }
  }

  void OnLauncherEvent(RenbedorEvent evt)
  {
    string gameID;
    // When the command has no gameID, gameID stays null and the handlers receive null.
    evt.attributes.TryGetValue("gameID", out gameID);
    if (evt.name == kGAME_START)
    {
      gameStarted = true;
      if (OnGameStart != null) OnGameStart(gameID);
    }
    else if (evt.name == kGAME_PAUSE)
    {
      // Pause toggles, so a second gamePause resumes the game.
      gamePaused = !gamePaused;
      if (OnGamePause != null) OnGamePause(gameID);
    }
    else
    {
      // gameEnd, and any other launcher event name, is never forwarded to the controllers; EndGame
      // is what sends gameEnd to them.
      if (evt.name == kGAME_END && OnGameEnd != null) OnGameEnd(gameID);
      return;
    }
    // The command goes out unchanged, so a controller receives, for example,
    // "gameStart:gameID=game1".
    foreach (Client client in clients)
    {
      Send(client.Username(), evt);
    }
  }
}
}
