/*
 * Reads an XML file into an XmlDocument and writes a document back to the same path.
 */
using UnityEngine;
using System.IO;
using System.Xml;

namespace Renbedor {
	public class XMLConnect {

		public string filepath;
		public XmlDocument xmlDoc;
		
		public XMLConnect(){

		}
		
		public bool load(string xmlFile){
			// The path is kept even when the file is missing, so a later save creates the file
			// there.
			filepath = xmlFile;
			if(File.Exists (xmlFile)){
				StreamReader sr = new StreamReader(xmlFile);
				string xmlString = sr.ReadToEnd();
				sr.Close();
				
				XmlDocument xmlDocLoaded = new XmlDocument ();
				xmlDocLoaded.XmlResolver = null;
				xmlDocLoaded.LoadXml(xmlString);
				xmlDoc = xmlDocLoaded;
				return true;
			}else{
				Debug.LogError ("File doesn't exist: "+xmlFile);
			}
			return false;
		}
		
		public bool save(XmlDocument _xmlDoc) {
			//create xmlDoc file based on save
			xmlDoc = _xmlDoc;
			try{
				// save xml to filepath
				_xmlDoc.Save(filepath);
				return true;
			}catch{
				// Any exception while writing is reported only as false.
				return false;
			}
		}
	}
}
