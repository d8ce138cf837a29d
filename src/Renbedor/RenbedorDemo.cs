/*
 * Runs on the game host and keeps one Player per connected controller. Awake builds an init
 * payload from the inspector options. Start derives the game id from the app path and waits for
 * ServerConnection to connect. Only then does OnConnected load the game and subscribe to client
 * events. Those events create a Player with a cube, send it the payload, store its chosen option
 * and remove it on disconnect. Update feeds each client's accelerometer state to its Player, and
 * OnGUI lists ready clients coloured by option.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Renbedor
{
public class RenbedorDemo : MonoBehaviour {
  private string gameId;
  public GameObject playerCube;
  private Dictionary<string,Player> players;
  private ServerConnection serverConnection;
  public string[] controllerOptions;
  /// <summary>
  /// Holds keys "option1" to "optionN", or a single "option" = "ready" when no options are set.
  /// </summary>
  private Dictionary<string, string> initPayload;
  void Awake()
  {
    initPayload = new Dictionary<string, string>();
    if (controllerOptions.Length > 0)
    {
      int i = 0;
      foreach (string opt in controllerOptions)
      {
        // The counter is incremented before use, so {"jump","duck"} gives option1=jump and
        // option2=duck.
        i++;
        string key = "option" + i;
        initPayload.Add(key, opt);
      }
    }
    else
    {
      initPayload.Add("option", "ready");
    }
  }
  // Use this for initialization
  void Start () {
    // Game ID is the application's name taken from its data path
    string appPath = Application.dataPath;
    // For "/Apps/Foo.app/Contents", this gives "/Apps/Foo.app". The last segment is "Foo.app", and
    // splitting on ".app" leaves "Foo".
    appPath = appPath.Replace("/Contents",string.Empty); 
    string[] pathDelimiters = new string[]{"/"};
    string[] appPathArray = appPath.Split(pathDelimiters,StringSplitOptions.RemoveEmptyEntries);
    string appName = appPathArray[appPathArray.Length - 1];
    string[] delimiters = new string[]{".app"};
    string[] gameIDArray = appName.Split(delimiters,StringSplitOptions.RemoveEmptyEntries);
    // If the name has no ".app", the whole last segment becomes the id.
    gameId = gameIDArray[0];
    // Video device settings
    Screen.showCursor = false;
    players = new Dictionary<string, Player>();
    // server connection
    serverConnection = ServerConnection.Instance;
    // Client event handlers are attached only in OnConnected, so no client events are handled
    // before the connection exists.
    serverConnection.OnConnected += OnConnected;
  }

  void OnConnected()
  {
    // The game id derived in Start is loaded before the client handlers are attached.
    serverConnection.LoadGame(gameId);
    serverConnection.OnClientConnected += OnClientConnected;
    serverConnection.OnClientRegistered += OnClientRegistered;
    serverConnection.OnClientDisconnected += OnClientDisconnected;
    serverConnection.OnClientInitialized += OnClientInitialized;
    serverConnection.OnGameStart += OnGameStart;
    serverConnection.OnGamePause += OnGamePause;
    serverConnection.OnGameEnd += OnGameEnd;
  }

  void Update () {
    foreach (Client client in serverConnection.clients)
    {
      // The player entry is created by OnClientConnected under the same username.
      Player player = players[client.Username()];
      // Only the accelerometer keys are read here; the gyro values that the controller publishes
      // are not used.
      player.OnAccelerateX(client.GetStateVar("x-accel"));
      player.OnAccelerateY(client.GetStateVar("y-accel"));
      player.OnAccelerateZ(client.GetStateVar("z-accel"));
    }
  }

  void OnGUI()
  {
    if (serverConnection.IsConnected())
    {
      if (gameId != string.Empty)
      {
        GUI.Button(new Rect(10, 10, 250, 50), gameId);
      }
      if (serverConnection.gameStarted)
      {
        GUI.Button(new Rect(265, 10, 250, 50), "Game Started");
      }
      if (serverConnection.gamePaused)
      {
        GUI.Button(new Rect(265, 65, 250, 50), "Game Paused");
      }
      if (players.Count > -1)
      {
        // j starts at -1 and advances only for ready clients, so rows pack without gaps: the first
        // ready client is at y = 120 and the third at y = 180.
        int j = -1;
        foreach (Client client in serverConnection.clients)
        {
          if (client.IsReady())
          {
            j++;
            string username = client.Username();
            Player player = players[client.Username()];
            if (controllerOptions.Length > 0)
            {
              // The first option shows red and the second green; any other option, or no
              // configured options, shows black. The colour applies to the username button drawn
              // below.
              if (player.option.Equals(controllerOptions[0]))
              {
                GUI.backgroundColor = Color.red;
              }
              else if (controllerOptions.Length > 1 && player.option.Equals(controllerOptions[1]))
              {
                GUI.backgroundColor = Color.green;
              }
              else
              {
                GUI.backgroundColor = Color.black;
              }
            }
            else
            {
              GUI.backgroundColor = Color.black;
            }
            float rowY = (j * 30) + 120;
            // Username
            GUI.Button(new Rect(10, rowY, 450, 25), username);
          }
        }
      }
    }
  }

  void OnApplicationQuit()
  {
    serverConnection.EndGame();
  }

  void OnDestroy()
  {
  }

  void OnGameStart(string gameID)
  {
    Debug.Log("RenbedorDemo : OnGameStart = " + gameID);
  }

  void OnGamePause(string gameID)
  {
    Debug.Log("RenbedorDemo : OnGamePause = " + gameID);
  }

  void OnGameEnd(string gameID)
  {
    Debug.Log("RenbedorDemo : OnGameEnd = " + gameID);
    // A game-end event quits the host application.
    Application.Quit();
  }

  void OnPlayerScoreUp(Player player)
  {
    // Each call adds 100 to the player's score.
    player.score += 100;
  }

  void OnClientConnected(Client client)
  {
    Debug.Log("RenbedorDemo : OnClientConnected : " + client.Username());
    string username = client.Username();
    // The player starts with score 0 and gets its own instance of the playerCube prefab.
    Player player = new Player(0, username);
    player.cube = Instantiate(playerCube);
    players.Add(username, player);
  }

  void OnClientRegistered(Client client)
  {
    Debug.Log("RenbedorDemo : OnClientRegistered : " + client.Username());
    // Sends the payload that Awake built.
    serverConnection.InitializeController(client, initPayload);
  }

  void OnClientInitialized(Client client, RenbedorEvent initEvent)
  {
    Debug.Log("RenbedorDemo : OnClientInitialized : " + client.Username());
    string username = client.Username();
    // Each attribute overwrites option, so the last value enumerated wins.
    foreach (KeyValuePair<string, string> kvp in initEvent.attributes)
    {
      players[username].option = kvp.Value;
    }
  }

  void OnClientDisconnected(Client client)
  {
    Debug.Log("RenbedorDemo : OnClientDisconnected : " + client.Username());
    string username = client.Username();
    // Removing an absent username leaves the dictionary unchanged.
    players.Remove(username);
  }
}

}
