using System.Xml;

namespace zaltaRel
{
	/// <summary>
	/// Interface to an object that saves and restores its configuration as XML.
	/// </summary>
	public interface IXML
	{
		string ToXML();
		
		void FromXML(string Xml);
	}
	public interface IXMLConfig
	{
		string ConfigNodeName { get;set;}
		string ToXML();
		void FromXML(string XMLText);
	}
}
