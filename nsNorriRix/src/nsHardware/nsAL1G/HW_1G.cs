using System;

namespace nsNorriRix.nsHardware.nsAL1G
{
	/// <summary>
	/// Summary description for HW_1G.
	/// </summary>
	public class HW_1G
	{
		public SupportHW.EEPROM_93CS56 userEEPROM;
		public DACS_1G dacs;
		public FPGA_1G FPGA;
		public ALFeatureMap featureMap;	
	
		public HW_1G (long BoardNumber) : this (BoardNumber, false) {}
		public HW_1G (long BoardNumber, bool LoadRBF) 
		{

			try {
				CreateFPGA (BoardNumber, LoadRBF);
				
				userEEPROM = new SupportHW.EEPROM_93CS56 (FPGA);
				featureMap = new ALFeatureMap(userEEPROM.Data);

				FPGA.PCBREV = userEEPROM.Data[9];
				
				//AL DLL Checks the Serial Number here but we cannot as the board is not generated yet.
				//USE ALFeatureMap.GetBoardName method when the board needs to tell you its name.
				
				if (!CheckCustomerNumber()) 
					throw new exHardware ("The Customer Number is invalid for this Board.");

				dacs = new DACS_1G (FPGA.RegDac1, FPGA.RegDac2, FPGA.RegDac3);
			} catch (Exception e) {
				throw (e);
			}
		}
        
		protected virtual void CreateFPGA (long BoardNumber, bool LoadRBF)
		{ 
			FPGA = new FPGA_1G (BoardNumber, LoadRBF); 
		}

		public double ReadTestAD (int channel) 
		{
			double[] ScaleFactor = new double[] { 10.0, 4.21, 3.21, 2.0, 1.0, 1.0, 3.21, 1.0, 2.0 , 3.21, 3.21, 10.0, 1.1, 2.0, 4.21 };
			if (channel > 15) throw new exHardware("Invalid Test A/D Channel Number");
			
			FPGA.ADCMD = (byte)channel;
			
			double RetVal;
			int TimeoutCount = 0;
			while (FPGA.ADS == 1) {
				TimeoutCount ++;
				if (TimeoutCount > 1000000) throw new exHardware("Timeout Waiting for Test A/D");
			}
            
			if (channel != 15)
				RetVal = ((((double)FPGA.ADRD)/2048.0) * 2.5 * ScaleFactor[channel]);
			else 
				RetVal = ((((double)FPGA.ADRD)/2048.0) * 2.5 * 135.75) + 27.0;
            
			return RetVal;
		}

		protected virtual bool CheckCustomerNumber() { return true; }
		/// <summary>
		/// ProTree and AlnInstr_NET call this function after making afer profile change,
		/// if the DAC settle time is greater than 0 it updates the fpga and sleeps
		/// for the required time.
		/// </summary>
		public void WaitForDACSettle () { dacs.WaitForDACSettle(); }

		public class DACS_1G
		{

			SupportHW.IDAC[] adacs;
			public DACS_1G (SupportHW.IRegDAC RegDac1, SupportHW.IRegDAC RegDac2, SupportHW.IRegDAC RegDac3) {
			
				adacs = new SupportHW.IDAC [3];
				adacs[0] = new SupportHW.Max504 (ref RegDac1);
				adacs[1] = new SupportHW.Max504 (ref RegDac2);
				adacs[2] = new SupportHW.Max504 (ref RegDac3);

				foreach (SupportHW.IDAC dac in adacs)
					dac.PowerUp ();
			}

			/// <summary>
			/// ProTree and AlnInstr_NET call this function after making afer profile change,
			/// if the DAC settle time is greater than 0 it updates the fpga and sleeps
			/// for the required time.
			/// </summary>
			public void WaitForDACSettle () {

				//if the max value is 0 then no settle has occured.
				
				int MaxSettleTime = 0;
				foreach (SupportHW.IDAC dac in adacs) {
					if (dac.SettleTime > MaxSettleTime) MaxSettleTime = dac.SettleTime;
					dac.SettleTime = 0;
				}
				
				if (MaxSettleTime > 0) {
					TimeSpan TS = new TimeSpan (10* MaxSettleTime);
					System.Threading.Thread.Sleep (TS);
				}
			}

			public int MaxValue(byte chan) {
				if (chan > 2) throw new SupportHW.exInvalidChannel(chan);
				return adacs[chan].MaxValue;
			}

			public int MinValue(byte chan) {
				if (chan > 2) throw new SupportHW.exInvalidChannel(chan);
				return adacs[chan].MinValue;
			}

			public void SetDAC(byte chan, ushort value) {
				if (chan > 2) throw new SupportHW.exInvalidChannel(chan);
				adacs[chan][0] = value;
			}

			public ushort ReadDAC(byte chan) {
				if (chan > 2) throw new SupportHW.exInvalidChannel(chan);
				return adacs[chan][0];
			}

			public ushort this[byte index] {
				get { return ReadDAC(index); }
				set { SetDAC(index, value); }
			}

			public ushort this[string sindex] { 
				get {
					ushort val = 0 ;
					switch (sindex) {
						case "Offset": val = ReadDAC(0); break;
						case "Gain": val = ReadDAC(1); break;
						case "ThresholdTrigRef": val = ReadDAC(2); break;
						default : throw new SupportHW.exDACException("Invalid DAC Name");
					}
					return val;
				}
				set {
					switch (sindex) {
						case "Offset": SetDAC(0, value); break;
						case "Gain": SetDAC(1, value); break;
						case "ThresholdTrigRef": SetDAC(2, value); break;
						default : throw new SupportHW.exDACException("Invalid DAC Name");
					}
				}
			}
		}
 
	}
}
