/*
 * Drives the phone controller for the second game over ClientConnection. Each connected frame it
 * sets six motion readings as client state variables and handles at most one queued server event.
 * Server events switch the camera colour and decide whether lobby option buttons are drawn.
 * HandleNewMessage fills optionsArray from init events, and OnGUI turns each entry into a button
 * that sends the choice back as an init event. HandlePresenceEvent tracks whether the game engine
 * side is present.
 */
using UnityEngine;
using Renbedor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RenbedorControllerGame2 : MonoBehaviour
{
	//create server reference var
	ClientConnection conn;
	
	//create sensor variables
	Vector3 accelerometerVar;
	Vector3 gyroscopeVar;
	
	public GUISkin mySkin;
	/// <summary>
	/// Read in Awake together with gameSceneName, so the log header exists before the first OnGUI
	/// call.
	/// </summary>
	string udid;
	
	string gameSceneName;
	
	public string newControllerURL = "escduckhunt"; //use to load new List
	public string intermediateURL = "RenbedorIntermediate";
	string customServerAddress = "renbedor-game-server.local";
	
	//strings for the server messages
	
	private const string kGAME_READY = "init";
	private const string kGAME_START = "gameStart";
	private const string kGAME_END = "gameEnd";
	private const string kGAME_PAUSE = "gamePause";
	private const string kROUND_START = "roundStart";
	private const string kROUND_END = "roundEnd";
	private const string kGAME_READY_OPTIONS = "option=";

	string renbedorEventString = string.Empty;
	/// <summary>
	/// Holds the option labels of the last init event. Each one becomes a lobby button in OnGUI.
	/// </summary>
	public ArrayList optionsArray = new ArrayList();

	/// <summary>
	/// True between init, roundEnd or gameEnd and the next gameStart, gamePause or roundStart
	/// event.
	/// </summary>
	bool showInitButtons;
	
	/// <summary>
	/// Keeps the yellow connect colour from being reapplied every frame while connected.
	/// </summary>
	bool clientConnected;
	/// <summary>
	/// Makes the engine connected and not connected log lines appear once per change.
	/// </summary>
	bool gameEngineConnected;
	/// <summary>
	/// One gamePause event name serves as both pause and resume; this flag chooses which one
	/// applies.
	/// </summary>
	bool gamePaused;
	
	/// <summary>
	/// Codes compared against the int passed to HandlePresenceEvent. Values other than 0 and 5 are
	/// ignored.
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
		udid = conn.Udid ();
		gameSceneName = conn.GameSceneName();
		renbedorEventString += customServerAddress + "\n" + udid + "\n" + gameSceneName;
		// Attached in Awake, so presence reports arriving before Start are still handled.
		conn.OnHandlePresence += HandlePresenceEvent;
	}

	
	void Start () {
		GAEvent tempGAEvent = new GAEvent("MyCategory", "MyAction", "Renbedor Mario Kart");
		GoogleAnalyticsWeb.instance.Add(tempGAEvent);
		GoogleAnalyticsWeb.instance.Dispatch();
	}

	void Update () {
		
		// The six SetStateVar calls repeat every connected frame, whether or not the values
		// changed.
		if(conn.IsConnected()){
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
			
			//check for RenbedorEvents coming from the server
			if (conn.server.HasMoreEvents()) {
				RenbedorEvent renbedorEvent = conn.server.GetNextEvent();
				HandleNewMessage(renbedorEvent);
			}
			
		}else{
			// Repeats on every frame without a connection and clears clientConnected for the next
			// connect.
			camera.backgroundColor = Color.red;
			clientConnected = false;
		}
	}
	
	
	void OnGUI(){
		GUI.skin = mySkin;
		
		//send message just for testing purposes (if the connection works)
		if(GUI.Button(new Rect(250, 50, 200, 180), "Send Message")) {
			RenbedorEvent message = RenbedorEvent.FromString("eventName:key1=A,key2=B,key3=C");
			conn.DispatchEventToClient(message, conn.server);
			Debug.Log ("Sent message to server: " + message);
			renbedorEventString += "\n" + message;
		}
		
		//clear console
		if(GUI.Button(new Rect(250, 240, 200, 180), "Clear console")) {
			// Rebuilds only the header of server address, udid and scene name. Earlier messages
			// are dropped.
			renbedorEventString = string.Empty;
			renbedorEventString += customServerAddress + "\n" + udid + "\n" + gameSceneName;
		}
		
		//show options in game lobby
		if (showInitButtons) {
			int count = 0;
			
			foreach (string item in optionsArray) {
				// Each button sits 190 pixels below the previous one, starting at y=50: counts 0,
				// 1 and 2 give y of 50, 240 and 430.
				if(GUI.Button(new Rect(40, 50+190*count, 200, 180), item)){
					Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add ("option", item);
					// The reply reuses the init name with option=label, sent to the server
					// connection.
					RenbedorEvent message = new RenbedorEvent(kGAME_READY, dict);
					conn.DispatchEventToClient (message, conn.server);
					renbedorEventString += "\n" + message;
					camera.backgroundColor = Color.blue;
				}
				count++;
			}
		}
		
		GUI.Box(new Rect(480, 50, 500, 50), "*** Renbedor Mario Kart ***");
		GUI.Box(new Rect(480, 110, 500, 500), renbedorEventString);
	}
	
	void HandlePresenceEvent(int pEvent) {
		if (pEvent == (int)GameEngineStatus.connected) {
			// A repeated connected report after the first changes nothing.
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
		// Prefix checks run in this order, and the first match decides the branch. Any other name
		// is only appended to the log.
		if (evt.name.StartsWith (kGAME_READY)) {
			camera.backgroundColor = Color.green;
			showInitButtons = true;
			string mssgInitButtons = evt.ToString();
			// With "init:a=X,b=Y" this yields ":a=X,b=Y", which becomes options "X" and "Y". Pairs
			// that do not have exactly one '=' are dropped. A new init event replaces the old
			// options.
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
			
			// The first pause event turns the background gray and the next one blue, because
			// gamePaused flips each time.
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
			Debug.Log ("Game End" + gameSceneName);
			camera.backgroundColor = Color.yellow;
			// Game end switches to the RenbedorIntermediate scene after logging the current scene
			// name.
			Application.LoadLevel ("RenbedorIntermediate");
			showInitButtons = true;
		} else if (evt.name.StartsWith (kROUND_START)) {
			camera.backgroundColor = Color.gray;
			showInitButtons = false;
		} else if (evt.name.StartsWith (kROUND_END)) {
			camera.backgroundColor = Color.yellow;
			showInitButtons = true;
		}
	}
}
