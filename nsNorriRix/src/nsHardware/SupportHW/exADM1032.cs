using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Defines the ADM1032 Exception class.
	/// </summary>
	public class exADM1032: ApplicationException
	{
		public exADM1032()
			: base("Unknown EEPROM SPD Exception")
		{
		}
		
		public exADM1032(string s)
			: base(s)
		{
		}
	}
}
