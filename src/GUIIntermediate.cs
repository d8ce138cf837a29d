/*
 * Runs on a controller device and streams its motion sensors to a game server. Awake points the
 * shared ClientConnection at a server address, reads the device id and scene name, and subscribes
 * to presence events. While connected, each frame publishes six accelerometer and gyroscope state
 * variables and handles at most one queued server event. Connection state, game-engine presence
 * and game phase are shown only as the camera background colour.
 */
using UnityEngine;

public class GUIIntermediate : MonoBehaviour
{
  enum GameEngineStatus
  {
    connected = 0,
    disconnected = 5,
  }
  
  /// <summary>
  /// Event names are matched by prefix in HandleNewMessage, and the first match wins, so any name
  /// beginning with "init" counts as game-ready.
  /// </summary>
  const string kGAME_READY = "init";
  const string kGAME_START = "gameStart";
  const string kGAME_END = "gameEnd";
  const string kROUND_START = "roundStart";
  const string kROUND_END = "roundEnd";

  Renbedor.ClientConnection conn;
  public GUISkin mySkin;
  string udid;
  string gameSceneName;
  bool showInitButtons;
  bool clientConnected;
  bool gameEngineConnected;
  Vector3 accelerometerVar;
  Vector3 gyroscopeVar;
  string customServerAddress = "game-server.example";
  string renbedorEventString = string.Empty;



  // Use this for initialization
  void Awake ()
  {
    Application.targetFrameRate = 60;
    // Unity reports gyro rotation rates only while the gyro is enabled.
    Input.gyro.enabled = true;
    // Red means not yet connected; Update switches to yellow once the connection is up.
    camera.backgroundColor = Color.red;

    Renbedor.ClientConnection.SetServerAddress(customServerAddress);

    // Create or access existing network connection (Singleton)
    conn = Renbedor.ClientConnection.Instance;
    // Client properties
    udid = conn.Udid();
    gameSceneName = conn.GameSceneName();
    // The text log starts with the server address and the device id on separate lines, and later
    // entries are appended to it.
    renbedorEventString += customServerAddress + "\n" + udid;
    // Network delegates for receiving global events
    conn.OnHandlePresence += HandlePresenceEvent;
  }
  
  void Start ()
  {
  
  }
  
  void Update ()
  {
    if (conn.IsConnected())
    {
      // Update connection if client is connected
      if (!clientConnected)
      {
        // The flag makes the yellow repaint happen once per transition from disconnected, not
        // every frame.
        clientConnected = true;
        camera.backgroundColor = Color.yellow;
      }

      // set accelerometer readings as a state variable
      accelerometerVar.x = Input.acceleration.x;
      accelerometerVar.y = Input.acceleration.y;
      accelerometerVar.z = Input.acceleration.z;
      // RenbedorDemo.Update reads back the accel keys ("x-accel" and so on), so the keys must
      // match on both sides.
      conn.client.SetStateVar("x-accel", accelerometerVar.x);
      conn.client.SetStateVar("y-accel", accelerometerVar.y);
      conn.client.SetStateVar("z-accel", accelerometerVar.z);
      // set gyroscope readings as a state variable
      gyroscopeVar.x = Input.gyro.rotationRate.x;
      gyroscopeVar.y = Input.gyro.rotationRate.y;
      gyroscopeVar.z = Input.gyro.rotationRate.z;
      conn.client.SetStateVar("x-gyro", gyroscopeVar.x);
      conn.client.SetStateVar("y-gyro", gyroscopeVar.y);
      conn.client.SetStateVar("z-gyro", gyroscopeVar.z);

      // Only one event is taken per frame, so at 60 fps a backlog of 120 events takes two seconds
      // to drain.
      if (conn.server.HasMoreEvents())
      {
        Renbedor.RenbedorEvent newMessage = conn.server.GetNextEvent();
        HandleNewMessage(newMessage);
      }
    }
    else
    {
      camera.backgroundColor = Color.red;
      // Clearing the flag makes the next reconnect repaint the camera yellow.
      clientConnected = false;
    }
  }
  
  void OnGUI()
  {
    GUI.skin = mySkin;
    // Centres a 500x100 box; on a 1024-wide screen x = 512 - 250 = 262.
    GUI.Box(new Rect(Screen.width/2-250,Screen.height/2-50,500,100),"*** RENBEDOR Logo ***");
  }
  
  /// <summary>
  /// Presence codes other than 0 and 5 are ignored. The flag checks make repeated identical codes
  /// add no duplicate log lines or repaints.
  /// </summary>
  void HandlePresenceEvent(int pEvent)
  {
    if (pEvent == (int)GameEngineStatus.connected)
    {
      if (!gameEngineConnected)
      {
        renbedorEventString += "\n" + "Game Engine connected";
        gameEngineConnected = true;
        camera.backgroundColor = Color.cyan;
      }
    }
    else if (pEvent == (int)GameEngineStatus.disconnected)
    {
      if (gameEngineConnected)
      {
        renbedorEventString += "\n" + "Game Engine not connected";
        gameEngineConnected = false;
        camera.backgroundColor = Color.magenta;
      }
    }
  }
  
  void HandleNewMessage(Renbedor.RenbedorEvent evt)
  {
    // Every event is logged before its name is matched, including names that match no prefix.
    renbedorEventString += "\nFrom Server: " + evt;
    if (evt.name.StartsWith(kGAME_READY)) {
      print ("Game Ready");
      camera.backgroundColor = Color.green;
      showInitButtons = true;
    }
    else if (evt.name.StartsWith(kGAME_START))
    {
      camera.backgroundColor = Color.blue;
      showInitButtons = false;
    }
    else if (evt.name.StartsWith(kGAME_END))
    {
      camera.backgroundColor = Color.yellow;
      showInitButtons = true;
    }
    else if (evt.name.StartsWith(kROUND_START))
    {
      camera.backgroundColor = Color.gray;
      showInitButtons = false;
    }
    else if (evt.name.StartsWith(kROUND_END))
    {
      camera.backgroundColor = Color.yellow;
      showInitButtons = true;
    }
  }
}
