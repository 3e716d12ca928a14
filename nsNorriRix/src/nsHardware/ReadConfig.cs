/*
 * Reads the ALN_Hardware section of AL.NET.config, looked up relative to the current directory,
 * into a dictionary once at construction. Any failure while reading leaves no settings. A missing
 * file, a missing key or a non-string value all read as an empty string.
 */
using System.Collections;
using System.Configuration;
using System.Xml;
using System.IO;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for ReadConfig.
	/// </summary>
	
	public class ReadConfig {

		#region Constructor
		public ReadConfig()
		{
			settings = null;
            
			try {
				string filename = "AL.NET.config";
				if (File.Exists(filename)) {

					XmlDocument doc=new XmlDocument();
					XmlTextReader reader = new XmlTextReader(filename);
					// With no resolver, the reader does not fetch external entities or DTD
					// references.
					reader.XmlResolver = null;
					try {
						doc.Load(reader);
					} finally {
						reader.Close();
					}
					XmlNodeList nodes=doc.GetElementsByTagName("ALN_Hardware");

					// If several ALN_Hardware elements exist, each one replaces the dictionary, so
					// the last one wins.
					foreach (XmlNode node in nodes) {

						if (node.LocalName == "ALN_Hardware") {

							DictionarySectionHandler handler = new DictionarySectionHandler();
							settings = (IDictionary)handler.Create(null, null, node);
						}
					}
				}
			} catch {}
		}
		#endregion

		#region Property
		public string this[string key] {
			get {
				string val=null;
				if (settings != null) {

					val = settings[key] as string;
				}

				return (val == null) ? "" : val;
			}
		}
		#endregion

		#region Private Member(s)
		private IDictionary settings;
		#endregion
	}
}
