using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Summary description for IGenericPLX.
	/// </summary>
	public interface IGenericALPLX : IDisposable
	{
		void Reset();
		void SerialEepromRead(byte[] buffer);
		void SerialEepromWrite(byte[] buffer);
		void ReloadConfigRegisters();
	}
}
