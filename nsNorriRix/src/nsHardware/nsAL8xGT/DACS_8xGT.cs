/*
 * Presents eight DAC channels that are spread across three devices: an I2C AD5315 for channels
 * 0–3, ADC08D1500 offset control for 4–5, and ADC08D1500 full-scale control for 6–7. A channel is
 * addressed by number or by name. A name is first mapped to a number, then GetDacNumber picks the
 * device and GetDacChannelNumber picks its sub-channel. WaitForDACSettle sleeps for the longest
 * settle time any device reports and then clears those times.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;
namespace nsNorriRix.nsHardware.nsAL8xGT
{
	/// <summary>
	/// Summary description for DACS_8xGT.
	/// </summary>
	/// 


	[Serializable()]
	public class DACS_8xGT
	{
		/// <summary>
		/// Array index matches the value returned by GetDacNumber.
		/// </summary>
		IDAC[] adacs;

		#region Construction
		public DACS_8xGT(II2C pi2c,ADC08D1500Type Chip)
		{

			adacs = new IDAC[3];
			// The AD5315 sits at address 26 on the I2C bus.
			adacs[0]=new AD5315(ref pi2c,26);
			adacs[1]= new ADC08D1500_OFFSET(Chip);
			adacs[2] = new ADC08D1500_FSVA(Chip);
			foreach(IDAC d in adacs)
				d.PowerUp();
		}
		#endregion
		#region Public Methods

		public void WaitForDACSettle()
		{
			int SettleTime = 0;
			foreach(IDAC d in adacs)
			{
				if (d.SettleTime>SettleTime)
					SettleTime = d.SettleTime;
				// Cleared so the next wait covers only writes made after this call.
				d.SettleTime = 0;
			}
			//Dac SettleTime is in us
			if (SettleTime>0)
			{
				// A TimeSpan tick is 100 ns, so 10 ticks make 1 us. For example, 500 us becomes
				// 5000 ticks, which is 0.5 ms.
				TimeSpan ts = new TimeSpan(10*SettleTime);
				System.Threading.Thread.Sleep(ts);
			}
		}

		#endregion
		#region Helper Functions
		int GetDacNumber (byte chan)
		{
			// Valid channels are 0–7; anything higher throws exInvalidChannel.
			if (chan > 7 )
				throw new exInvalidChannel(chan);
			byte ret = 0;
			if (chan < 4 )
				ret = 0;
			else
				if (chan < 6)
				ret = 1;
			else
				ret = 2;
			return ret;
		}
		byte GetDacChannelNumber(byte chan)
		{
			if (GetDacNumber(chan) == 0)
			{
				// Channel 2 maps to AD5315 output 2. Channel 5 maps to device 1, sub-channel 1,
				// and channel 6 to device 2, sub-channel 0.
				return (byte)(chan % 4);
			}
			else
			{
				return (byte)(chan % 2);
			}
		}
		#endregion
		//RO
		public int MaxValue(byte chan)
		{
			return adacs[GetDacNumber(chan)].MaxValue;
		}
		public int MaxValue(string sindex)
		{
			return adacs[GetDacNumber(StringNameToInt(sindex))].MaxValue;
		}
		//RO
		public int MinValue(byte chan)
		{
			return adacs[GetDacNumber(chan)].MinValue;
		}
		public int MinValue(string sindex)
		{
			return adacs[GetDacNumber(StringNameToInt(sindex))].MinValue;
		}
		//RO
		public int Resolution(byte chan)
		{
			return adacs[GetDacNumber(chan)].Resolution;
		}
		public int Resolution(string sindex)
		{
			return adacs[GetDacNumber(StringNameToInt(sindex))].Resolution;
		}
		public void SetDAC(byte chan,ushort value)
		{
			adacs[GetDacNumber(chan)][GetDacChannelNumber(chan)] = value;
		}

		public ushort ReadDAC(byte chan)
		{
			return adacs[GetDacNumber(chan)][GetDacChannelNumber(chan)];
		}
		public ushort this[byte index]
		{
			get{ return ReadDAC(index);}
			set { SetDAC(index,value);}
		}

		byte StringNameToInt(string s)
		{
			byte i;
			// Maps each DAC name to its channel number. An unknown name throws exHardware.
			switch(s)
			{
				case "A_INPUTOFFSET" : i = 0;break;
				case "B_INPUTOFFSET" : i = 1;break;
				case "UNUSED_1" : i  = 2;break;
				case "BNCTHRESHOLD" : i = 3;break;
				case "A_FINEOFFSET" : i = 4;break;
				case "B_FINEOFFSET" : i = 5;break;
				case "A_FINEGAIN" : i  = 6;break;
				case "B_FINEGAIN" : i  = 7;break;
				default: throw new exHardware("<AL8xGT> invalid DAC Name");
			}
			return i;
		}
		public ushort this[string sindex]
		{
			get { return this[StringNameToInt(sindex)];}
			set {this[StringNameToInt(sindex)]=value;}
		}


	}
}
