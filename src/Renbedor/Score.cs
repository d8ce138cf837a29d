using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Renbedor {
	public class Score
	{
		private string _playerName;
		private int _score;
		private int _datetimeSeconds;
		private int _id;

		public Score(string playerName, int score)
		{
			_playerName = playerName;
			_score = score;
		}
		
		public string playerName {
			set {
				_playerName = value;
			}
			get {
				return _playerName;
			}
		}
		
		public int score {
			set {
				_score = value;
			}
			get {
				return _score;
			}
		}
		
		/// <summary>
		/// addPlayerScore stores whole seconds since a fixed epoch here; 90 minutes after it gives
		/// 5400.
		/// </summary>
		public int datetimeSeconds{
			set {
				_datetimeSeconds = value;
			}
			get {
				return _datetimeSeconds;
			}
		}
		
		public int id {
			set {
				_id = value;
			}
			get {
				return _id;
			}
		}
	}
	
	public class Scoreboard {
		public String gameName;
		public List<Score> scoresList;
		XMLConnect xmlConnection;
		XmlDocument xmlDoc;
		XmlNodeList xmlNodeList;
		
		public Scoreboard(String gameName) {
			this.gameName = gameName;
			scoresList = new List<Score>();
			loadScores();
		}
		
		/*
		 * load file based on gameName
		 * ex, gameName = "Test Game"
		 * game file = "testgame"
		 */
		public void loadScores(){
			// get correct filename, as above
			string xmlFile = gameName.ToLower ().Trim ();
			xmlFile = System.Text.RegularExpressions.Regex.Replace(xmlFile, @"\s", String.Empty);
			xmlConnection = new XMLConnect ();
			bool xmlLoaded = xmlConnection.load (xmlFile);
			
			if (xmlLoaded) {
				xmlDoc = xmlConnection.xmlDoc;
				xmlNodeList = xmlDoc.GetElementsByTagName ("score");
				foreach (XmlNode xmlNode in xmlNodeList) {
					// loop through all of the save score elements
					string nodeName = xmlNode.Attributes ["name"].InnerText;
					int nodePoints = int.Parse (xmlNode.Attributes ["score"].InnerText);
					int nodeDatetime = int.Parse (xmlNode.Attributes ["datetime"].InnerText);
					this.addScoreRow(nodeName, nodePoints, nodeDatetime);
				}
			} else {
				Debug.LogError ("Could not load requested XML resource");
				xmlDoc = new XmlDocument ();
				xmlDoc.AppendChild (xmlDoc.CreateElement ("scores"));
			}
		}
		
		/// <summary>
		/// Without a score file, load starts an empty document for this to write. RemoveAll drops every
		/// child and attribute of the root before rewriting it from scoresList, so the file mirrors
		/// the list.
		/// </summary>
		public void saveScores(){

			XmlElement root = xmlDoc.DocumentElement; 
			root.RemoveAll ();

			foreach(Score score in scoresList){
				XmlElement xe = xmlDoc.CreateElement("score");
				
				string name = score.playerName;
				string points = score.score.ToString();
				string datetime = score.datetimeSeconds.ToString ();
				
				xe.SetAttribute("name",name);
				xe.SetAttribute("score",points);
				xe.SetAttribute("datetime", datetime);
				root.AppendChild(xe);
			}
			
			bool savedXML = xmlConnection.save(xmlDoc);

			if(savedXML){
				Debug.Log ("Saved Scoreboard for " + gameName);
			}else{
				Debug.Log ("Could not save Scoreboard to XML");
			}
		}
		
		/// <summary>
		/// Rows loaded from file keep the default id 0, so updatePlayerScore for a player with id 0
		/// also changes them.
		/// </summary>
		public void addScoreRow(String name, int scoreValue, int datetime){
			Score score = new Score(name, scoreValue);
			score.datetimeSeconds = datetime;
			scoresList.Add(score);
		}
		
		/*
		 * adds a player to the current game session
		 */
		public void addPlayerScore(Player player){
			Score score = new Score(player.name, player.score);
			score.id = player.id;
			TimeSpan t = DateTime.UtcNow - new DateTime(2014,1,1,0,0,0);
			// An int holds about 68 years of seconds before the cast overflows.
			int secondsSince2014 = (int)t.TotalSeconds;
			score.datetimeSeconds = secondsSince2014;
			scoresList.Add(score);
		}

		public void updatePlayerScore(Player player){
			// Every score with the matching id is updated, not just the first.
			foreach (Score score in scoresList) {
				if(score.id == player.id){
					score.score = player.score;
				}
			}
		}
		
		public void resetScores(){
			scoresList.Clear ();
		}

		void sortScores() {

		}

		public bool hasNextScore () {
			return false;
		}

		public bool nextScore () {
			return false;
		}
		
		/// <summary>
		/// The only path that writes scores to disk; nothing here calls it automatically.
		/// </summary>
		public void Destroy () {
			saveScores();
		}
	}
}
