/*
 * Exception raised for an invalid PCI bus register address, optionally naming it in hex.
 */
using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	public class exBadAddress : System.ApplicationException
	{
		public exBadAddress() : base("Bad PCIBus Register Address.") {}
		/// <summary>
		/// Uppercase hex without padding: address 255 yields "Bad PCIBus Register Address 0xFF".
		/// </summary>
		public exBadAddress(int address) : base("Bad PCIBus Register Address 0x" + address.ToString("X")) {}
	}
	
}
