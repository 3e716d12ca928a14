/*
 * Drives one board through an FPGA object that exposes the I2C bus, the register-mapped DAC ports,
 * the PLL serial pins, the test A/D and a hardware timer. The constructor runs in a fixed order:
 * it creates the FPGA, reads the EEPROM into a feature map, checks the customer number, records
 * the board revision, builds the DAC bank and programs the PLL before enabling ENCPOWER. The
 * nested DAC bank maps 25 flat channel numbers, and a set of named settings, onto five DAC
 * devices. Settle times build up on each device until WaitForDACSettle sleeps for the largest and
 * clears them all.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using nsNorriRix.nsHardware.nsAL1G;
using nsNorriRix.nsHardware.SupportHW;


namespace nsNorriRix.nsHardware.nsAL4108
{
	/// <summary>
	/// Owns the FPGA, the EEPROM, the feature map and the DAC bank for one board, all created in
	/// the constructor.
	/// </summary>
	[Serializable]
	public class HW_4108
	{
		/// <summary>
		/// EEPROM read over the FPGA's I2C bus; its Data feeds featureMap.
		/// </summary>
		public EEPROM_24xx64 userEEPROM;
		public DACS_4108 dacs;
		public FPGA_4108 FPGA;
		public ALFeatureMap featureMap;

		/// <summary>
		/// Holds the five DAC devices and translates channels 0 to 24 into a device and a channel
		/// on that device.
		/// </summary>
		[Serializable]
		public class DACS_4108
		{
			/// <summary>
			/// Index 0 and 1 are the Max5306 parts on RegDac1 and RegDac2, index 2 and 3 are the
			/// Max5841 parts at I2C addresses 184 and 186, and index 4 is the Max504 part on
			/// RegDac3.
			/// </summary>
			private IDAC[] adacs;
			/// <summary>
			/// Selects which channel the BNCTriggerRef name uses in the string indexer.
			/// </summary>
			private int BoardRevision;
			public DACS_4108(II2C i2c, IRegDAC RegDac1, IRegDAC RegDac2, IRegDAC RegDac3, int board_rev)
			{
				adacs = new IDAC[5];
				adacs[0] = new Max5306(ref RegDac1);//max5306
				adacs[1] = new Max5306(ref RegDac2);//max5306
				adacs[2] = new Max5841(ref i2c,184);//dac 0, resides on i2c
				adacs[3] = new Max5841(ref i2c,186);//dac 1, resides on i2c
				adacs[4] = new Max504(ref RegDac3);
				BoardRevision = board_rev;
				// Every device gets PowerUp before any channel can be written through this object.
				foreach (IDAC dac in adacs)
				{
					dac.PowerUp();
				}
			}
			/// <summary>
			/// Finds the largest settle time across all devices, sets each device's settle time
			/// back to 0, then sleeps only if something was pending.
			/// </summary>
			public void WaitForDACSettle()
			{
				int MaxSettleTime = 0; 
                foreach (IDAC dac in adacs)
                {
                    if (dac.SettleTime > MaxSettleTime)
                    {
                        MaxSettleTime = dac.SettleTime;
                    }
                    dac.SettleTime = 0;
                }
				if (MaxSettleTime > 0)
				{
					// TimeSpan counts 100 ns ticks, so 10 ticks per unit treats SettleTime as
					// microseconds; a SettleTime of 50 gives 500 ticks, or 50 µs.
					TimeSpan wait = new TimeSpan(10 * MaxSettleTime);
					Thread.Sleep(wait);
				}
			}
			/// <summary>
			/// Uses the same channel-to-device split as SetDAC but returns the device's limit, so
			/// channels on one device share a maximum.
			/// </summary>
			public int MaxValue(byte chan)
			{
				// Channels above 24 throw; 24 is the single channel of the Max504.
				if (chan > 24) { throw new exInvalidChannel(chan); }
				byte DACNum = 0;
				if (chan < 8){DACNum = 0;}
				else if (chan < 16){DACNum = 1;}
				else if (chan < 20){DACNum = 2;}
				else if (chan < 24){DACNum = 3;}
				else {DACNum = 4;}
				
				return adacs[DACNum].MaxValue;
			}
			public int MinValue(byte chan)
			{
				if (chan > 24) { throw new exInvalidChannel(chan); }
				byte DACNum = 0;
				if (chan < 8){DACNum = 0;}
				else if (chan < 16){DACNum = 1;}
				else if (chan < 20){DACNum = 2;}
				else if (chan < 24){DACNum = 3;}
				else {DACNum = 4;}
				
				return adacs[DACNum].MinValue;
			}
			/// <summary>
			/// Channels 0-7 go to device 0 and 8-15 to device 1, each using chan % 8; 16-19 go to
			/// device 2 and 20-23 to device 3, each using chan % 4; channel 24 goes to device 4,
			/// channel 0.
			/// </summary>
			public void SetDAC(byte chan, ushort value)
			{
				if (chan > 24) { throw new exInvalidChannel(chan); }
				byte DACNum = 0;
				byte ChanNum = 0;
				// For example chan 18 falls in the 16-19 band, so it is written to device 2 at
				// channel 18 % 4 = 2.
				if (chan < 8){DACNum = 0; ChanNum = (byte)(chan % 8);}
				else if (chan < 16){DACNum = 1; ChanNum = (byte)(chan % 8);}
				else if (chan < 20){DACNum = 2; ChanNum = (byte)(chan % 4);}
				else if (chan < 24){DACNum = 3; ChanNum = (byte)(chan % 4);}
				else {DACNum = 4; ChanNum = 0;}

				adacs[DACNum][ChanNum] = value;
			}
			/// <summary>
			/// Reads back through the device indexer, using the same mapping as SetDAC.
			/// </summary>
			public ushort ReadDAC(byte chan)
			{
				if (chan > 24) { throw new exInvalidChannel(chan); }
				byte DACNum = 0;
				byte ChanNum = 0;
				if (chan < 8){DACNum = 0; ChanNum = (byte)(chan % 8);}
				else if (chan < 16){DACNum = 1; ChanNum = (byte)(chan % 8);}
				else if (chan < 20){DACNum = 2; ChanNum = (byte)(chan % 4);}
				else if (chan < 24){DACNum = 3; ChanNum = (byte)(chan % 4);}
				else {DACNum = 4; ChanNum = 0;}
				
				return adacs[DACNum][ChanNum];
 
			}
			/// <summary>
			/// A byte channel number is routed straight through SetDAC and ReadDAC, so the same 0
			/// to 24 range check applies.
			/// </summary>
			public ushort this[byte index]
			{
				set { SetDAC(index, value); }
				get { return ReadDAC(index); }
			}                       
			/// <summary>
			/// Maps named settings for sections A to D onto channel numbers. A name that matches no
			/// case reads as 0, and writing to it does nothing.
			/// </summary>
			public ushort this[String sindex]
			{
				get
				{
					ushort r = 0;
					switch(sindex)
					{ 
						case "A_InputOffset":
							r = ReadDAC(0);
							break;
						case "A_VideoBalance":
							r = ReadDAC(1);
							break;
						case "A_ADOffset":
							r = ReadDAC(2);
							break;
						case "A_ThresholdTrigRef":
							r =	ReadDAC(3);
							break;

						case "B_InputOffset":
							r = ReadDAC(4);
							break;
						case "B_VideoBalance":
							r = ReadDAC(5);
							break;
						case "B_ADOffset":
							r = ReadDAC(6);
							break;
						case "B_ThresholdTrigRef":
							r = ReadDAC(7);
							break;

						case "C_InputOffset":
							r = ReadDAC(8);
							break;
						case "C_VideoBalance":
							r = ReadDAC(9);
							break;
						case "C_ADOffset":
							r = ReadDAC(10);
							break;
						case "C_ThresholdTrigRef":
							r = ReadDAC(11);
							break;
						case "D_InputOffset":
							r = ReadDAC(12);
							break;
						case "D_VideoBalance":
							r = ReadDAC(13);
							break;
						case "D_ADOffset":
							r = ReadDAC(14);
							break;
						case "D_ThresholdTrigRef":
							r = ReadDAC(15);
							break;
						case "BNCTriggerRef":
						// On board revision 0 this name shares channel 15 with D_ThresholdTrigRef,
						// so writing either one changes both; other revisions use channel 24.
						if (BoardRevision == 0) { r = ReadDAC(15);}
							else {r = ReadDAC(24);}
							break;
						case "D_ClockSkew":
							r = ReadDAC(16);
							break;
						case "C_ClockSkew":
							r = ReadDAC(17);
							break;
						case "B_ClockSkew":
							r = ReadDAC(18);
							break;
						case "A_ClockSkew":
							r = ReadDAC(19);
							break;
						case "A_FineGain":
							r = ReadDAC(20);
							break;
						case "B_FineGain":
							r = ReadDAC(21);
							break;
						case "C_FineGain":
							r = ReadDAC(22);
							break;
						case "D_FineGain":
							r = ReadDAC(23);
							break;
					}
					return r;
				}
				set 
				{
					switch(sindex)
					{
						case "A_InputOffset":
							SetDAC(0, value);
							break;
						case "A_VideoBalance":
							SetDAC(1, value);
							break;
						case "A_ADOffset":
							SetDAC(2, value);
							break;
						case "A_ThresholdTrigRef":
							SetDAC(3, value);
							break;											   
						case "B_InputOffset":
							SetDAC(4, value);
							break;
						case "B_VideoBalance":
							SetDAC(5, value);
							break;
						case "B_ADOffset":
							SetDAC(6, value);
							break;
						case "B_ThresholdTrigRef":
							SetDAC(7, value);
							break;											   
						case "C_InputOffset":
							SetDAC(8, value);
							break;
						case "C_VideoBalance":
							SetDAC(9, value);
							break;
						case "C_ADOffset":
							SetDAC(10, value);
							break;
						case "C_ThresholdTrigRef":
							SetDAC(11, value);
							break;
						case "D_InputOffset":
							SetDAC(12, value);
							break;
						case "D_VideoBalance":
							SetDAC(13, value);
							break;
						case "D_ADOffset":
							SetDAC(14, value);
							break;
						case "D_ThresholdTrigRef":
							SetDAC(15, value);
							break;
						case "BNCTriggerRef":
							if(BoardRevision == 0) { SetDAC(15, value);}
							else {SetDAC(24, value);}
							break;
						case "D_ClockSkew":
							SetDAC(16, value);
							break;
						case "C_ClockSkew":
							SetDAC(17, value);
							break;
						case "B_ClockSkew":
							SetDAC(18, value);
							break;
						case "A_ClockSkew":
							SetDAC(19, value);
							break;
						case "A_FineGain":
							SetDAC(20, value);
							break;
						case "B_FineGain":
							SetDAC(21, value);
							break;
						case "C_FineGain":
							SetDAC(22, value);
							break;
						case "D_FineGain":
							SetDAC(23, value);
							break;
					}
				}
			}                
		}

		/// <summary>
		/// Loads the FPGA image by default.
		/// </summary>
		public HW_4108(long BoardNumber) : this(BoardNumber, true){}
		/// <summary>
		/// The steps run in order because each one uses the one before it: the EEPROM and the DAC
		/// bank need FPGA.i2c, and the DAC bank needs the board revision.
		/// </summary>
		public HW_4108(long BoardNumber, bool LoadRBF)
        {
            try
            {
                CreateFPGA(BoardNumber, LoadRBF);
                // get our informational eeprom
                userEEPROM = new EEPROM_24xx64(FPGA.i2c);
                featureMap = new ALFeatureMap(userEEPROM.Data);

                if (!CheckCustomerNumber())
                {
                    throw new exHardware("The Customer Number is invalid for this Board.");
                }

                int RevNum = FPGA.BoardRevision;
                // A revision above 250 is treated as 1, and both PCBREV and the DAC bank get that
                // value.
                if (RevNum > 250) { RevNum = 1; } 
                FPGA.PCBREV = (byte)RevNum;
                // initialize our objects
                dacs = new DACS_4108(FPGA.i2c, FPGA.RegDac1, FPGA.RegDac2, FPGA.RegDac3, RevNum);
                // program our pll.
                ProgramPLL();
                // Set only after the PLL programming has passed its status checks.
                FPGA.ENCPOWER = 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
		/// <summary>
		/// Subclasses can override this to supply a different FPGA object; the constructor calls it
		/// before anything else touches FPGA.
		/// </summary>
		protected virtual void CreateFPGA(long BoardNumber, bool LoadRBF)
		{
			FPGA = new FPGA_4108(BoardNumber, LoadRBF);
		}
		/// <summary>
		/// Returns true here, so the constructor's exception is only reachable through an override.
		/// </summary>
		protected virtual bool CheckCustomerNumber() { return true;}

		/// <summary>
		/// Returns a scaled voltage for test channels 0 to 15, from a per-channel factor in the
		/// scale table.
		/// </summary>
		public double ReadTestAD(int channel)
		{
			double [] scale = {11.2, 11.2, 1.665, 1.0, 1.0, 1.0, 1.665, 4.65, 1.0, 1.665, 
								  1.665, 2.458, 1.35, 1.665, 0.0, 0.0};
			// Revision 0 boards use a different factor for channel 13.
			if (FPGA.BoardRevision == 0) {scale[13] = 1.142;}

			if (channel > 15) {throw new exHardware("Invalid Test A/D Channel Number");}

			// The channel is selected and waited on twice, and only ADCDATA read after the second
			// wait is used. Each wait throws after 1,000,000 polls that see ADCBUSY still at 1.
			FPGA.ADCSEL = (byte)channel;
			double retval;
			int loopCnt = 0;
			while (FPGA.ADCBUSY == 1)
			{
				loopCnt++;
				if (loopCnt > 1000000) {throw new exHardware("Timeout Waiting for Test A/D");}
			}
			
			FPGA.ADCSEL = (byte)channel;
			loopCnt = 0;
			while (FPGA.ADCBUSY == 1)
			{
				loopCnt++;
				if (loopCnt > 1000000) {throw new exHardware("Timeout Waiting for Test A/D");}
			}
			// For example, ADCDATA of 100 on channel 0 gives 100 × 11.2 / 1000 + 2.048 = 3.168;
			// channels 14 and 15 have a factor of 0 and always return 2.048.
			retval = ((double)FPGA.ADCDATA)* (scale[channel] / 1000.0) + 2.048;
			return retval;
		}


		/// <summary>
		/// Shifts the low 24 bits of data into the PLL serial port, most significant bit first,
		/// then pulses PLLCILE to latch the word; bits above 23 are ignored.
		/// </summary>
		protected void pll_set(long data)
		{
			FPGA.PLLCILE = 0;
			FPGA.PLLSC = 0;
			// Each bit is placed on PLLSD before PLLSC is pulsed high and low, so the clock edge
			// sees a stable data bit.
			for(int j=23; j >= 0; j--) 
			{
				FPGA.PLLSD = (byte)((data >> j) & 1);
				FPGA.PLLSC = 1;
				FPGA.PLLSC = 0;
			}
			FPGA.PLLCILE = 1;
			FPGA.PLLCILE = 0;
		}

		/// <summary>
		/// Sends a fixed series of 24-bit words to the PLL and checks PLLSTATUS after the first
		/// two. The constructor calls this once, after the DAC bank has been created.
		/// </summary>
		protected void ProgramPLL()
		{
			pll_set(0x32);//      /* Load CR3 */

			// After the first word PLLSTATUS must read 1 and after the second it must read 0;
			// otherwise an exception stops construction.
			if (!(FPGA.PLLSTATUS == 1)) {throw new exHardware("Communications with the PLL could not be established");}

			pll_set(0x72);//      /* Load CR2 */
			if (FPGA.PLLSTATUS != 0) {throw new exHardware("Communications with the PLL could not be established");}

			pll_set(0x1A);// /* Load CR1 = 0 */
			pll_set(0x93);//* Load CR4 */
			pll_set(0x100028);

			// Assembly revisions 9 and 10 get a different final word from all other assemblies.
			if (FPGA.AssemblyRevision == 9 || FPGA.AssemblyRevision == 10)
			{
				pll_set(0x1901);
			}
			else
			{
				pll_set(0x6401);
			}


			// Polls PLLSTATUS until it reads 1, the FPGA timer started at 500000 drops below 0, or
			// 50000 polls pass; the method returns without error in each case.
			int loopCnt = 0;
			int timeout = 50000;
			FPGA.TIMER = 500000;
			bool tm = false;
			while ((!tm) && (FPGA.TIMER > -1) && (loopCnt < timeout))
			{
				tm = (FPGA.PLLSTATUS == 1);
				loopCnt ++;
			}
		}
		
		/// <summary>
		/// Sleeps for the longest pending settle time among the DACs.
		/// </summary>
		public void WaitForDACSettle()
		{
			dacs.WaitForDACSettle();
		}

		/// <summary>
		/// Busy-waits on the FPGA's own countdown timer until it reads below 0, so the delay is in
		/// that timer's units.
		/// </summary>
		public void HWWait(int delay)
		{
			FPGA.TIMER = delay;
			while (FPGA.TIMER > -1){}
		}

		
		/// <summary>
		/// Returns Gains.Length + 1 values. Each step writes an overshoot of 10.5 times the
		/// distance to the target, clamped to 0..255. The tracked gain then moves one
		/// tenth-and-a-half of the way toward the written value, and the extra last slot holds the
		/// final requested gain.
		/// </summary>
		public short[] CorrectedGains(short InitialGain, short[] Gains)
		{
			double Ratio = 10.5;
			short MaxGain = 255, MinGain = 0;
			double CurGain;
			short[] retval = new short[Gains.Length + 1];

			CurGain = InitialGain;

			for (int channel = 0; channel < Gains.Length; channel ++) {
				// For example, InitialGain 100 and Gains {110} give 10 × 10.5 + 100 + 0.5 = 205.5,
				// truncated to 205; CurGain becomes 100 + 105 / 10.5 = 110, and the returned array
				// is {205, 110}.
				retval[channel] = (short)((Gains[channel] - CurGain) * Ratio + CurGain + 0.5);
				if (retval[channel] > MaxGain) retval[channel] = MaxGain;
				if (retval[channel] < MinGain) retval[channel] = MinGain;
				//* Set actual gain, & keep track of where we are for use in next iteration */
				CurGain += (retval[channel] - CurGain)/Ratio;
			}
			// With an empty Gains array the result is a single element left at 0.
			if (Gains.Length > 0) retval[Gains.Length] = Gains[Gains.Length-1];
			return retval;
		}
	}
	
}
