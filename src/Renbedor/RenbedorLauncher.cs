using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Renbedor
{
public class RenbedorLauncher : MonoBehaviour
{
  const string applicationURLSuffix = "://";

  LauncherConnection launcherConnection;
  bool launcherConnected = false;
  bool ShowTitles;

	// Use this for initialization
	void Start ()
  {
    // Video device settings
    Screen.showCursor = false;
    ShowTitles = true;
    launcherConnection = LauncherConnection.Instance;
    launcherConnection.OnConnected += OnConnected;
	}

  void OnConnected()
  {
    launcherConnection.OnDocentInit += OnDocentInit;
    launcherConnection.OnDocentGameLoad += OnGameLoad;
    launcherConnection.OnDocentGameStart += OnGameStart;
    launcherConnection.OnDocentGamePause += OnGamePause;
    launcherConnection.OnDocentGameEnd += OnGameEnd;
    // The flag is set after the handlers are attached, so titles appear only once docent events
    // can be handled.
    launcherConnected = true;
  }
	
  void OnGUI()
  {
    if ((ShowTitles) && (launcherConnected))
    {
      int j = -1;
      foreach (KeyValuePair<string, string> kvp in launcherConnection.gamesList)
      {
        j++;
        string btnLabel = kvp.Key;
        // Tiles are 210 px apart, so the third game is drawn at x=430.
        int boxX = (j * 210) + 10;
        if (GUI.Button(new Rect(boxX, 10, 200, 200), btnLabel))
        {
        }
      }
    }
  }

  void OnApplicationQuit()
  {
    Debug.Log("RenbedorLauncher: OnApplicationQuit");
  }

  void OnDestroy()
  {
    Debug.Log("RenbedorLauncher: OnDestroy");
  }

  void OnDocentInit(string gameID)
  {
    launcherConnection.InitializeDocent();
  }

  // game app loaded
  void OnGameLoad(string gameID)
  {
    Debug.Log("RenbedorLauncher : OnGameLoad = " + gameID);
    // proactively quit any running instance
    OnGameEnd(gameID);
    ShowTitles = false;
    // A newer load replaces a launch that is still pending.
    StopAllCoroutines();
    StartCoroutine(LaunchGame(gameID));
  }

  void OnGameStart(string gameID)
  {
    Debug.Log("RenbedorLauncher : OnGameStart = " + gameID);
    launcherConnection.StartGame(gameID);
  }

  void OnGamePause(string gameID)
  {
    Debug.Log("RenbedorLauncher : OnGamePause = " + gameID);
    launcherConnection.PauseGame(gameID);
  }

  void OnGameEnd(string gameID)
  {
    // QUIT all game / launch state of docent; default state on boot
    launcherConnection.QuitGame(gameID);
    ShowTitles = true;
  }

  // Latency Manager: add latency to game app launch
  IEnumerator LaunchGame(string gameID)
  {
    // The half-second wait gives the quit request time to act before the new app is opened.
    yield return new WaitForSeconds(0.5F);
    if (IsUrlScheme(gameID))
    {
      string gameID_URL = gameID + applicationURLSuffix;
      Application.OpenURL(gameID_URL);
    }
    else
    {
      Debug.Log("RenbedorLauncher : invalid game ID = " + gameID);
    }
  }

  // A game ID names the game app's URL scheme: a letter followed by letters, digits, '+', '-' or '.'
  private static bool IsUrlScheme(string value)
  {
    if (string.IsNullOrEmpty(value)) return false;
    for (int i = 0; i < value.Length; i++)
    {
      char c = value[i];
      bool letter = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
      bool other = (c >= '0' && c <= '9') || c == '+' || c == '-' || c == '.';
      // The first character must be a letter. Later characters may also be digits, '+', '-' or
      // '.'. So "game1" passes, while "1game" and "my game" fail.
      if (!letter && (i == 0 || !other)) return false;
    }
    return true;
  }

}
}
