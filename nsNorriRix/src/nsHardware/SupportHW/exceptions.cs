/*
 * Exception types for the board driver layer. The PLX errors all derive from exPLXException, so
 * one catch handles any of them, and each carries a fixed message unless a constructor taking a
 * string is used. exIDMA derives directly from ApplicationException, so it is not caught as a PLX
 * error.
 */
using System;

namespace nsNorriRix.nsHardware.SupportHW
{
    // PLX Exceptions

	public class exPLXException : System.ApplicationException
	{
		public exPLXException() : base() {}
		public exPLXException(string s) : base(s) {}
	}
  
	public class exPLXNotFound : exPLXException
	{
		public exPLXNotFound() : base("PLX Driver or A/D Board Not Found") {}
	}

	public class exPLXOpenFailed : exPLXException
	{
		public exPLXOpenFailed() : base("PLX Driver Could not be Opened") {}
	}

	public class exPLXBarMapFailed : exPLXException
	{
		public exPLXBarMapFailed() : base("PLX BAR Port could not be Mapped") {}
	}

	public class exPLXResetFailed : exPLXException
	{
		public exPLXResetFailed() : base("PLX driver could not be Reset") {}
	}

	public class exPLXEEPROM : exPLXException
	{
		public exPLXEEPROM() : base("PlxSerialEeprom Failed") {}
		public exPLXEEPROM(string s) : base(s) {}
	}

	public class exIDMA : System.ApplicationException
	{
		public exIDMA() : base("IDMA Exception") {}
		public exIDMA(string s) : base(s) {}
	}
}
