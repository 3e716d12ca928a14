using System;
using nsNorriRix.nsHardware;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Provides a driver for the MAX5306 DAC. This class communicates negotiates with
	/// the RegDAC class which acts as a sort of transaction layer between this driver
	/// and the DAC programming register in the FPGA.
	/// </summary>
	[Serializable]
	public class Max5306 : IDAC
	{
		/// <summary>Holds a reference to the register.</summary>
		private IRegDAC			RegDac;
		/// <summary>Local copy of the DAC value</summary>
		private ushort[]		Value;
		/// <summary>States machine that defines the state of the DAC.</summary>
		private eDACState[]		State;
		/// <summary>Used to manage the settle delay forcing the host to wait the right amount of time.</summary>
		private int[]			SettleTimes;
		/// <summary>Accumulates the time that the host must wait until the next DAC
		/// channel has settled.</summary>
		private int				_SettleTime;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="RegDac"></param>
		public Max5306( ref IRegDAC RegDac )
		{
			this.RegDac = RegDac;
			Value = new ushort[8];
			State = new eDACState[8];
			SettleTimes = new int[8];
			for(int idx=0;idx<8;idx++)
			{
				State[idx] = eDACState.PoweredDown;
				SettleTimes[idx] = 80000;
			}
		}

		/// <summary>
		/// Returns and sets the amount of time the host system should wait
		/// before the DAC has settled.
		/// In units of microseconds.
		/// </summary>
		public int SettleTime
		{
			get { return _SettleTime; }
			set { _SettleTime = value; }
		}

		/// <summary>
		/// Sets the settle time for a given channel because we don't know which
		/// channels are active at which board.
		/// </summary>
		/// <param name="chan">0 to 7</param>
		/// <param name="value"></param>
		public void SetSettleTime(byte chan, int value)
		{
			if ((chan < 0) || (chan > 7))
				throw new exInvalidChannel(chan);
			SettleTimes[chan] = value;
		}

		/// <summary>
		/// Returns the maximum settable value of the DAC.
		/// </summary>
		public int MaxValue
		{
			get { return 4095; }
		}

		/// <summary>
		/// Returns the minimum settable value of the DAC.
		/// </summary>
		public int MinValue
		{
			get { return 0; }
		}

		/// <summary>
		/// The Max5306 has 4096 steps.
		/// </summary>
		public int Resolution
		{
			get { return 1; }
		}

		/// <summary>
		/// Powers up the MAX5306. There are no power savings because the MAX5306
		/// is already got a very low power draw. No channels are active.
		/// </summary>
		public void PowerUp()
		{
			do {} while(RegDac.Busy);
			RegDac.Data = 0xFFFF;					// WorkingMode(1) + PWRUP command(111) + channels(1111) + xxxx
			do {} while(RegDac.Busy);
			for (int ichan=0; ichan<8; ichan++)
				State[ichan] = eDACState.Uninitlized;	// All channels now uninitialized because PowerUp command inits all channels.
		}
		/// <summary>
		/// Powers down the MAX5306.
		/// </summary>
		public void PowerDown()
		{
			do {} while(RegDac.Busy);
			RegDac.Data = 0xFFF4;					// WorkingMode(1) + PWRDOWN command(100) + + channels(0000) + Enable HiZ outputs
			do {} while(RegDac.Busy);
			for (int ichan=0; ichan<8; ichan++)
				State[ichan] = eDACState.PoweredDown;
		}

		/// <summary>
		/// Sets the MAX5306 channel channel to the specified value.
		/// </summary>
		/// <param name="chan">Channel number to set: 0 to 7</param>
		/// <param name="data">Digital value from: 0 to 4095</param>
		public void SetDAC(byte chan, ushort data)
		{
			if ((chan < 0) || (chan > 7))
				throw new exInvalidChannel(chan);
			if (State[chan]==eDACState.PoweredDown)
				throw new exDACPoweredDown();
			if ((Value[chan]!=data) || (State[chan]!=eDACState.Ready))
			{
				Value[chan] = data;
				do {} while(RegDac.Busy);
				RegDac.Data = (ushort)((data & 0xFFF) | (chan+2)<<12);		// Prepare data write to DAC
				do {} while(RegDac.Busy);
				RegDac.Data = (ushort)(0xE000 | (1<<(chan+4)));				// LDAC command
				do {} while(RegDac.Busy);
				if (SettleTime<SettleTimes[chan])
					SettleTime=SettleTimes[chan];
				State[chan]=eDACState.Ready;
			}
		}

		/// <summary>
		/// Reads back the digital value from the MAX5306. This is a physical digital
		/// value read back from the hardware register and doesn't indicate what
		/// physical analog value is being output.
		/// </summary>
		/// <param name="chan">Channel number: 0 to 7</param>
		public ushort ReadDAC(byte chan)
		{
			if ((chan < 0) || (chan > 7))
				throw new exInvalidChannel(chan);
			if (State[chan]==eDACState.PoweredDown)
				throw new exDACPoweredDown();
			if (State[chan]==eDACState.Uninitlized)
				throw new exDACUninitlized();
			return Value[chan];
		}

		/// <summary>
		/// Sets or reads the DAC.
		/// </summary>
		public ushort this[byte index]
		{
			get { return ReadDAC(index); }
			set { SetDAC(index, value); }
		}

		/// <summary>
		/// Waits until the DAC has settled.
		/// </summary>
		public void WaitForSettle()
		{
			TimeSpan ts = new TimeSpan((Int64)(10*_SettleTime));
			Thread.Sleep(ts);
			_SettleTime = 0;
		}
	}
}
