using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// DAC interface based on the Max5825
	/// </summary>
	public interface IDAC
	{
		/// <summary>
		/// the amount of time to wait after a DAC write until the output settles
		/// </summary>
		int SettleTime { get; set;}

		int MaxValue {get;}
		int MinValue {get;}
		int Resolution {get;}   // number of bits

		UInt16 this[byte index] {get; set;}

		// Power control
		void PowerUp();
		void PowerDown();

		void SetDAC(byte chan, UInt16 data);
		UInt16 ReadDAC(byte chan);

		/// <summary>
		/// This routine waits for the DAC to settle
		/// </summary>
		void WaitForSettle(); 

		void SetSettleTime(byte chan, int value);
	}
}
