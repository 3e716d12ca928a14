using System;
using System.Collections.Specialized; // for NameValueCollection
using System.Text; // for StringBuilder
using System.Xml;
using System.Configuration; // for DictionarySectionHandler

namespace zaltaRel
{
	/// <summary>
	/// Key/value settings stored as XML.
	/// </summary>
	public class Config
	{
		public Config(string XMLText)
		{
			cfgFile = null;
			settings = null;

			try
			{
				// create the document
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(XMLText);
				// Read in the configuration file
				XmlNode node = doc.SelectSingleNode("/*");
				nodeName = node.LocalName;
				XmlNodeList list = doc.GetElementsByTagName(nodeName);
				foreach (XmlNode x in list)
				{
					if (x.LocalName == nodeName)
					{
						DictionarySectionHandler handler = new DictionarySectionHandler();
						settings = (System.Collections.IDictionary) handler.Create(null, null, x);
					}
				}
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		/// <summary>
		/// Initialize from file
		/// </summary>
		public Config(string filename, string nodeName)
		{
			cfgFile = filename;
			this.nodeName = nodeName;
			settings = null;

			try
			{
				// create the document
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				XmlTextReader reader = new XmlTextReader(cfgFile);
				reader.XmlResolver = null;
				try
				{
					doc.Load(reader);
				}
				finally
				{
					reader.Close();
				}

				// Read in the configuration file
				XmlNodeList list = doc.GetElementsByTagName(nodeName);
				foreach (XmlNode x in list)
				{
					if (x.LocalName == nodeName)
					{
						DictionarySectionHandler handler = new DictionarySectionHandler();
						settings = (System.Collections.IDictionary) handler.Create(null, null, x);
					}
				}
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		/// <summary>
		/// Save settings to the specified file in XML, if the filename is null then nothing is written
		/// </summary>
		/// <param name="filename">Name of the file to save to</param>
		public void Save(string filename)
		{
			// create the XML document that contains the settings
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(nodeName);
			doc.AppendChild(root);

			if (settings != null)
			foreach (System.Collections.DictionaryEntry o in settings)
			{
				XmlElement add = doc.CreateElement("add");
				add.SetAttribute("key", (string) o.Key);
				add.SetAttribute("value", (string) o.Value);
				root.AppendChild(add);
			}

			if (filename != null)
			{
				doc.Save(filename);
			}
		}

		/// <summary>
		///  Save to the last filename
		/// </summary> 
		public void Save() {Save(cfgFile);}

		/// <summary>
		/// Returns the file in xml form
		/// </summary>
		public string ToXML()
		{
			// create the XML document that contains the settings
			XmlDocument doc = new XmlDocument();

			XmlElement root = doc.CreateElement(nodeName);
			doc.AppendChild(root);

			if (settings != null)
			foreach (System.Collections.DictionaryEntry o in settings)
			{
				XmlElement add = doc.CreateElement("add");
				add.SetAttribute("key", (string) o.Key);
				add.SetAttribute("value", (string) o.Value);
				root.AppendChild(add);
			}
			return doc.InnerXml;
		}

		/// <summary>
		/// Returns the value of the specified key, or "" if the setting was not found. 
		/// Accessing a non-existant index will cause it to return "" (but not add it)
		/// If the config file was not loaded then ("" is returned) not an error.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string val = null;
				if (settings != null)
				{
					val = settings[key] as string;
				}
				return val == null ? "" : val;
			}
			set
			{
				if (settings != null)
				{
					settings[key] = value;
				}
			}
		}

		public string GetKey(string key, string defaultvalue)
		{
			string val = this[key];
			return val == "" ? defaultvalue : val;
		}

		// Private Functions and Members
		// *****************************************
		private System.Collections.IDictionary settings;
		private string cfgFile;
		private string nodeName;		
	}
}
