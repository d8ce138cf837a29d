/*
 * Runs a phone controller scene. It connects to a game server through ClientConnection and, while
 * connected, sends accelerometer and gyroscope readings every frame. Server events become lobby
 * option buttons and camera background colours. Update passes incoming events to HandleNewMessage,
 * which fills optionsArray and showInitButtons. OnGUI reads both to draw buttons that send the
 * chosen option back. Presence callbacks arrive through HandlePresenceEvent, and the background
 * colour shows the current state throughout.
 */
using UnityEngine;
using Renbedor;
using System;
using System.Collections;
using System.Collections.Generic;

public class RenbedorControllerGame1 : MonoBehaviour
{
	//create sensor variables
	Vector3 accelerometerVar;
	Vector3 gyroscopeVar;
	 
	//create server reference var
	ClientConnection conn;
	string udid;
	
	public GUISkin mySkin;
	string customServerAddress = "renbedor-game-server.local";

	public string newControllerURL = "escmariokart"; //use to load new List
	public string intermediateURL = "RenbedorIntermediate";
	
	string gameSceneName;
	
	//strings for the server messages
	
	private const string kGAME_READY = "init";
	private const string kGAME_START = "gameStart";
	private const string kGAME_PAUSE = "gamePause";
	private const string kGAME_END = "gameEnd";
	private const string kROUND_START = "roundStart";
	private const string kROUND_END = "roundEnd";
	private const string kNEW_GAME = "game:";

	string renbedorEventString = string.Empty;
	/// <summary>
	/// Option labels from the latest init event, one lobby button each. HandleNewMessage clears and
	/// refills the list.
	/// </summary>
	public ArrayList optionsArray = new ArrayList();

	/// <summary>
	/// Lobby options are drawn while this is true. Init, roundEnd and gameEnd events set it;
	/// gameStart, gamePause and roundStart clear it.
	/// </summary>
	bool showInitButtons;
	
	/// <summary>
	/// Remembers the last connection state, so the yellow connect colour is applied once per
	/// reconnect and not every frame.
	/// </summary>
	bool clientConnected;
	/// <summary>
	/// Lets the engine log lines and colours appear once per transition.
	/// </summary>
	bool gameEngineConnected;
	/// <summary>
	/// Flipped by every gamePause event, so pausing and resuming share one event name.
	/// </summary>
	bool gamePaused;
	
	/// <summary>
	/// Presence codes as delivered to HandlePresenceEvent. Any other value is ignored there.
	/// </summary>
	private enum GameEngineStatus {
		connected = 0,
		disconnected = 5
	}

	void Awake () {
		Application.targetFrameRate = 60;
		Input.gyro.enabled = true;
		camera.backgroundColor = Color.red;
		ClientConnection.SetServerAddress(customServerAddress);
		conn = ClientConnection.Instance;
		// Subscribing in Awake, before the first Update, catches presence changes from the start.
		conn.OnHandlePresence += HandlePresenceEvent;
	}
	void Start () {
		udid = conn.Udid ();
		gameSceneName = conn.GameSceneName();
		Debug.Log ("this.udid = " + udid);
		// Udid and scene name head the on-screen log. The Clear console button rebuilds this
		// header from the same fields.
		renbedorEventString += customServerAddress + "\n" + udid + "\n" + gameSceneName;
		
		GAEvent tempGAEvent = new GAEvent("MyCategory", "MyAction", "Renbedor Duck Hunt");
		GoogleAnalyticsWeb.instance.Add(tempGAEvent);
		GoogleAnalyticsWeb.instance.Dispatch();
	}

	void Update () {

		// While connected, all six sensor values are set as client state variables every frame.
		if(conn.IsConnected ()){
			if(!clientConnected){
				clientConnected = true;
				camera.backgroundColor = Color.yellow;
				
			}
			//saving our accelerometer variables
			accelerometerVar.x = Input.acceleration.x;
			accelerometerVar.y = Input.acceleration.y;
			accelerometerVar.z = Input.acceleration.z;
			//sending our accelerometer variables to remote client
			conn.client.SetStateVar ("x-accel", accelerometerVar.x);
			conn.client.SetStateVar ("y-accel", accelerometerVar.y);
			conn.client.SetStateVar ("z-accel", accelerometerVar.z);
			
			//saving our gyroscope variables
			gyroscopeVar.x = Input.gyro.rotationRate.x;
			gyroscopeVar.y = Input.gyro.rotationRate.y;
			gyroscopeVar.z = Input.gyro.rotationRate.z;
			//sending our gyroscope variables to remote client
			conn.client.SetStateVar ("x-gyro", gyroscopeVar.x);
			conn.client.SetStateVar ("y-gyro", gyroscopeVar.y);
			conn.client.SetStateVar ("z-gyro", gyroscopeVar.z);
			
			// Only one queued event is taken per frame, so a burst of events is handled over
			// several frames.
			if (conn.server.HasMoreEvents()) {
				RenbedorEvent renbedorEvent = conn.server.GetNextEvent();
				HandleNewMessage(renbedorEvent);
			}
			
		}else{
			// Runs on every disconnected frame. It resets clientConnected so the next connect
			// repaints yellow once.
			camera.backgroundColor = Color.red;
			clientConnected = false;
		}
	}
	
	
	void OnGUI(){
		GUI.skin = mySkin;

		if(GUI.Button(new Rect(250, 50, 200, 180), "Send message")) {
			RenbedorEvent message = RenbedorEvent.FromString("eventName:key1=A,key2=B,key3=C");
			conn.DispatchEventToClient(message, conn.server);
			Debug.Log ("Sent message to server: " + message);
			renbedorEventString += "\n" + message;
		}
		
		//clear console
		if(GUI.Button(new Rect(250, 240, 200, 180), "Clear console")) {
			renbedorEventString = string.Empty;
			renbedorEventString += customServerAddress + "\n" + udid + "\n" + gameSceneName;
		}
		
		//show options in game lobby
		if (showInitButtons) {
			int count = 0;
			
			foreach (string item in optionsArray) {
				// Buttons stack 190 pixels apart from y=50, so the option with count 2 sits at
				// y=430.
				if(GUI.Button(new Rect(40, 50+190*count, 200, 180), item)){
					Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add ("option", item);
					// The chosen label goes back as an init event carrying option=label. The
					// buttons stay up until a later event hides them.
					RenbedorEvent message = new RenbedorEvent(kGAME_READY, dict);
					conn.DispatchEventToClient (message, conn.server);
					renbedorEventString += "\n" + message;
					camera.backgroundColor = Color.blue;
				}
				count++;
			}
		}
		
		GUI.Box(new Rect(480, 50, 500, 50), "*** Renbedor Duck Hunt ***");
		GUI.Box(new Rect(480, 110, 500, 500), renbedorEventString);

	}
	
	
	void HandlePresenceEvent(int pEvent) {
		// Only a change of state logs and recolours; repeated reports of the same state do
		// nothing.
		if (pEvent == (int)GameEngineStatus.connected) {
			if (!gameEngineConnected) {
				renbedorEventString += "\nGame Engine connected";
				gameEngineConnected = true;
				camera.backgroundColor = Color.cyan;
			}
		} else if (pEvent == (int)GameEngineStatus.disconnected) {
			if (gameEngineConnected) {
				renbedorEventString += "\nGame Engine not connected";
				gameEngineConnected = false;
				camera.backgroundColor = Color.magenta;			
			}
		}
	}
	
	void HandleNewMessage(RenbedorEvent evt) {
		renbedorEventString += "\nFrom Server: " + evt;
		// Names are matched by prefix in this order, and the first match decides the branch. Names
		// matching none are only logged above.
		if (evt.name.StartsWith (kGAME_READY)) {
			camera.backgroundColor = Color.green;
			showInitButtons = true;
			string mssgInitButtons = evt.ToString();
			// For a string such as "init:a=X,b=Y", the text after "init" is split on ',' then '=',
			// giving "X" and "Y". A pair without exactly one '=' is skipped. A new init event
			// replaces the options of the last one.
			string options = mssgInitButtons.Substring(kGAME_READY.Length);	
			
			//fill array with options
			optionsArray.Clear();
			
			string[] pairs = options.Split (',');
			foreach (string pair in pairs) {
				string[] values = pair.Split ('=');
				if(values.Length == 2){
					optionsArray.Add(values[1]);	
				}
			}
		} else if (evt.name.StartsWith (kGAME_START)) {
			camera.backgroundColor = Color.blue;
			showInitButtons = false;
		} else if (evt.name.StartsWith(kGAME_PAUSE)){
			if(!gamePaused){
				camera.backgroundColor = Color.gray;
				showInitButtons = false;
				gamePaused = true;
				
			}else{
				camera.backgroundColor = Color.blue;
				showInitButtons = false;
				gamePaused = false;
			}
		} else if (evt.name.StartsWith (kGAME_END)) {
			camera.backgroundColor = Color.yellow;
			// A gameEnd event sends the device to the RenbedorIntermediate scene.
			Application.LoadLevel ("RenbedorIntermediate");
			showInitButtons = true;
		} else if (evt.name.StartsWith (kROUND_START)) {
			camera.backgroundColor = Color.gray;
			showInitButtons = false;
		} else if (evt.name.StartsWith (kROUND_END)) {
			camera.backgroundColor = Color.yellow;
			showInitButtons = true;
		} else if (evt.name.StartsWith (kNEW_GAME)) {
		} 
	}
}
