/*
 * Drives a single-channel 12-bit DAC through an IRegDAC register: SetDAC waits for the register to
 * go idle, writes the masked value and arms a settle time, and WaitForSettle sleeps for that time.
 * A cached value lets a repeated write of the same code skip the hardware, PowerUp forces the next
 * write through, and PowerDown blocks reads and writes until PowerUp is called.
 */
using System;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Summary description for Max504.
	/// </summary>
	[System.Serializable]
	public class Max504 : IDAC
	{
		private IRegDAC RegDac;
		private ushort Value;
		private eDACState State;
		/// <summary>
		/// Settle time in microseconds per channel; only index 0 exists, matching the channel
		/// checks.
		/// </summary>
		private int[] SettleTimes;
		private int _SettleTime;

		public Max504(ref IRegDAC RegDac)
		{
			this.RegDac	= RegDac;
			this.Value  = 0;
			SettleTimes = new int[1];
			SettleTimes[0] = 80000;  //in us
		}//	Max504

		public void		SetSettleTime(byte chan, int value)
		{
			if (chan > 0) throw new exInvalidChannel(chan);

			SettleTimes[chan] = value;
		}//	SetSettleTime

		#region IDAC Members

		public int SettleTime
		{
			get
			{
				return _SettleTime;
			}
			set
			{
				_SettleTime = value;
			}
		}

		public int MaxValue
		{
			get
			{
				return 0x0fff;
			}
		}

		public int MinValue
		{
			get
			{
				return 0;
			}
		}

		public int Resolution
		{
			get
			{
				return 4;
			}
		}

		public void PowerUp()
		{
			State = eDACState.Uninitlized;
		}//	PowerUp

		public void PowerDown()
		{
			State = eDACState.PoweredDown;
		}//	PowerDown

		public void SetDAC(byte chan, ushort data)
		{
			if (chan > 0) throw new exInvalidChannel(chan);
			if (State == eDACState.PoweredDown) throw new exDACPoweredDown();

			// Writes only when the code changed or after PowerUp, so a rewrite of the same code
			// leaves _SettleTime as it was.
			if (Value != data || State == eDACState.Uninitlized)
			{
				Value = data;
				while (RegDac.Busy) ;

				RegDac.Data = (ushort)(data & 0x0fff);

				_SettleTime = SettleTimes[0];
				State = eDACState.Ready;
			}

		}//	SetDAC

		public ushort ReadDAC(byte chan)
		{
			if (chan > 0) throw new exInvalidChannel(chan);
			if (State == eDACState.PoweredDown) throw new exDACPoweredDown();
			if (State == eDACState.Uninitlized) throw new exDACUninitlized();
			return Value;
		}//	ReadDAC

		public ushort this[byte index]
		{
			get
			{
				return ReadDAC(index);
			}
			set
			{
				SetDAC(index, value);
			}
		}

		public void WaitForSettle()
		{
			// A TimeSpan tick is 100 ns, so microseconds times 10 gives ticks: the default 80000
			// us becomes 800000 ticks, an 80 ms sleep.
			System.TimeSpan ts = new System.TimeSpan((long)(_SettleTime*10));

			System.Threading.Thread.Sleep(ts);
			_SettleTime = 0; //Done settling
		}//	WaitForSettle

		#endregion
	}//	Max504
}//	nsNorriRix.nsHardware.SupportHW
