/*
 * Provides an operator console that drives games through the game launcher. It sets up the shared
 * ClientConnection like the controller does, but it fixes the client id to "docent" and publishes
 * no sensor data. While connected, each frame handles at most one queued server event and shows
 * the game phase as the camera colour. OnGUI draws buttons that build text events and dispatch
 * them to the launcher. Each event is logged to a console box, and Clear console resets that box
 * to its header.
 */
using UnityEngine;

public class RenbedorDocent : MonoBehaviour
{
  enum GameEngineStatus
  {
    connected = 0,
    disconnected = 5,
  }
  
  /// <summary>
  /// This prefix plays the role that "init" has on the controller: it turns the camera green.
  /// </summary>
  const string kDOCENTREGISTERED = "registered";
  const string kGAME_START = "gameStart";
  const string kGAME_END = "gameEnd";
  const string kROUND_START = "roundStart";
  const string kROUND_END = "roundEnd";

  Renbedor.ClientConnection conn;
  public GUISkin mySkin;
  string udid;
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
    // Red means not yet connected; Update switches to yellow once connected.
    camera.backgroundColor = Color.red;

    Renbedor.ClientConnection.SetServerAddress(customServerAddress);

    // Create or access existing network connection (Singleton)
    conn = Renbedor.ClientConnection.Instance;
    // Set the client's ID
    conn.SetUdid("docent");
    // The header logged below uses whatever Udid() returns after the SetUdid call above.
    udid = conn.Udid();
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
      // Update Renbedor Data if client is connected
      if (!clientConnected)
      {
        // The flag limits the yellow repaint to the transition into the connected state.
        clientConnected = true;
        camera.backgroundColor = Color.yellow;
      }

      // Only one event is handled per frame, so a backlog of 60 events drains in about one second
      // at 60 fps.
      if (conn.server.HasMoreEvents())
      {
        Renbedor.RenbedorEvent newMessage = conn.server.GetNextEvent();
        HandleNewMessage(newMessage);
      }
    }
    else
    {
      camera.backgroundColor = Color.red;
      clientConnected = false;
    }
  }
  
  void OnGUI()
  {
    GUI.skin = mySkin;
    // Each button parses text of the form name:key=value,...; the Start events carry only a
    // gameID, and the others add an option attribute.
    if (GUI.Button(new Rect(40,50,200,180),"Game 1: Start"))
    {
      Renbedor.RenbedorEvent newMessage = Renbedor.RenbedorEvent.FromString("game:gameID=game1");
      conn.DispatchEventToGameLauncher(newMessage);
      // The event is logged after it is dispatched.
      renbedorEventString += "\n" + newMessage;
    }
    if (GUI.Button(new Rect(40,240,200,180),"Game 1: Pause"))
    {
      Renbedor.RenbedorEvent newMessage = Renbedor.RenbedorEvent.FromString("game:gameID=game1,option=pause");
      conn.DispatchEventToGameLauncher(newMessage);
      renbedorEventString += "\n" + newMessage;
    }
    if (GUI.Button(new Rect(40,430,200,180),"Game 1: Restart"))
    {
      Renbedor.RenbedorEvent newMessage = Renbedor.RenbedorEvent.FromString("game:gameID=game1,option=restart");
      conn.DispatchEventToGameLauncher(newMessage);
      renbedorEventString += "\n" + newMessage;
    }
    if (GUI.Button(new Rect(250,240,200,180),"Game 1: Stop"))
    {
      Renbedor.RenbedorEvent newMessage = Renbedor.RenbedorEvent.FromString("game:gameID=game1,option=stop");
      conn.DispatchEventToGameLauncher(newMessage);
      renbedorEventString += "\n" + newMessage;
    }
    if (GUI.Button(new Rect(250,50,200,180),"Game 2: Start"))
    {
      Renbedor.RenbedorEvent newMessage = Renbedor.RenbedorEvent.FromString("game:gameID=game2");
      conn.DispatchEventToGameLauncher(newMessage);
      renbedorEventString += "\n" + newMessage;
    }
    if (GUI.Button(new Rect(250,430,200,180),"Clear console"))
    {
      // Clearing rebuilds the same header that Awake wrote.
      renbedorEventString = string.Empty;
      renbedorEventString += customServerAddress + "\n" + udid;
    }
    GUI.Box(new Rect(480,50,500,50),"*** Renbedor Docent ***");
    // Shows the whole log; in this class only Clear console shortens it.
    GUI.Box(new Rect(480,110,500,500),renbedorEventString);
  }
  
  /// <summary>
  /// Codes other than 0 and 5 are ignored, and the flags suppress duplicate log lines for repeated
  /// codes.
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
    // Every event is logged before prefix matching, even one that matches no prefix.
    renbedorEventString += "\nFrom Server: " + evt;
    if (evt.name.StartsWith(kDOCENTREGISTERED)) {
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
      // Both game end and round end turn the camera yellow.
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
