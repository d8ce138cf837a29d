/*
 * Loads key-to-action pairs from the "keybindings" XML file into a shared static list, and maps a
 * keyboard Event to the action whose key gives the same keyCode. createBindings must run before
 * getKeyBinding, because the list is only created there. A failed load logs an error and leaves
 * the list empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Renbedor;

public class KeyBinding{
	public KeyBinding(string action, string key){
		this.action = action;
		this.key = key;
	}
	public string action;
	public string key;
};

public static class KeyBindings {
	public static List<KeyBinding> keyBindings;
	public static string _action;

	public static bool createBindings(){
		keyBindings = new List<KeyBinding> ();

		// load XML document of sample key bind schema
		string xml = "keybindings";
		XMLConnect myXMLConnect = new XMLConnect ();
		bool xmlLoaded = myXMLConnect.load (xml);

		if (xmlLoaded) {
			XmlDocument xmlDoc = myXMLConnect.xmlDoc;
			XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName ("event");

			foreach (XmlNode xmlNode in xmlNodeList) {
				// A missing type or key attribute makes the indexer return null, so this line
				// throws.
				string keyBindingType = xmlNode.Attributes ["type"].InnerText;
				string keyBindingKey = xmlNode.Attributes ["key"].InnerText;
				KeyBinding bind = new KeyBinding (keyBindingType, keyBindingKey);
				keyBindings.Add (bind);
			}
		} else {
			Debug.LogError ("Could not load requested XML resource");
		}

		return true;
	}

	public static string getKeyBinding(Event keyEvent){
		// The first binding whose key string parses to the event's keyCode wins. Bindings that do
		// not match only set "none".
		foreach (KeyBinding keyBinding in keyBindings) {
			if(keyEvent.keyCode == Event.KeyboardEvent(keyBinding.key).keyCode){
				_action = keyBinding.action;
				return _action;
			}else{
				_action = "none";
			}
		}
		return _action;

	}
}
