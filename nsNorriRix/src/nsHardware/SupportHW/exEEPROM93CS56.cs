using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Defines the EEPROM 93CS56 Exception class.
	/// </summary>
	public class exEEPROM93CS56: ApplicationException
	{
		public exEEPROM93CS56()
			: base("Unknown EEPROM 93CS56 Exception")
		{
		}
		
		public exEEPROM93CS56(string s)
			: base(s)
		{
		}
	}
}
