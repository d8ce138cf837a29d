using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Renbedor
{
/// <summary>
/// The game launcher's connection, one per app. Its games list (title -> game ID) comes from the
/// `games` file. The docent's arrival and its `game:gameID=X[,option=...]` commands raise the
/// OnDocent handlers; StartGame, PauseGame and QuitGame pass commands on to the game.
/// </summary>
public class LauncherConnection : Connection
{
  static LauncherConnection instance;

  public Dictionary<string, string> gamesList = new Dictionary<string, string>();

  public event Action<string> OnDocentInit;
  public event Action<string> OnDocentGameLoad;
  public event Action<string> OnDocentGameStart;
  public event Action<string> OnDocentGamePause;
  public event Action<string> OnDocentGameEnd;

  public static LauncherConnection Instance
  {
    get { return Get(ref instance); }
  }

  void Awake()
  {
    XMLConnect games = new XMLConnect();
    if (games.load("games"))
    {
      foreach (XmlNode game in games.xmlDoc.GetElementsByTagName("game"))
      {
        gamesList.Add(game.Attributes["title"].InnerText, game.Attributes["id"].InnerText);
      }
    }
  }

  public void InitializeDocent()
  {
    Send(kDOCENT, RenbedorEvent.FromString(kREGISTERED));
  }

  public void StartGame(string gameID)
  {
    Send(kGAME_ENGINE, RenbedorEvent.FromString(kGAME_START + ":gameID=" + gameID));
  }

  public void PauseGame(string gameID)
  {
    Send(kGAME_ENGINE, RenbedorEvent.FromString(kGAME_PAUSE + ":gameID=" + gameID));
  }

  public void QuitGame(string gameID)
  {
    Send(kGAME_ENGINE, RenbedorEvent.FromString(kGAME_END + ":gameID=" + gameID));
  }

  protected override string UserName()
  {
    return kLAUNCHER;
  }

  protected override void OnPresence(string user, int code)
  {
    if (user == kDOCENT && code == 0 && OnDocentInit != null) OnDocentInit(user);
  }

  /// <summary>No option loads the game; restart, pause and stop start, pause and end it; any other option is ignored.</summary>
  protected override void OnEvent(string from, RenbedorEvent evt)
  {
    string gameID;
    string option;
    if (evt.name != "game" || !evt.attributes.TryGetValue("gameID", out gameID)) return;
    evt.attributes.TryGetValue("option", out option);
    Action<string> handler = option == null ? OnDocentGameLoad
      : option == "restart" ? OnDocentGameStart
      : option == "pause" ? OnDocentGamePause
      : option == "stop" ? OnDocentGameEnd
      : null;
    if (handler != null) handler(gameID);
  }
}
}
