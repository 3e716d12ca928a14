using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL8xGT {
    /// <summary>
    /// This is the Hardware Control Ojbect for a single AL8xGT NorriRix board
    /// </summary>
	[Serializable]
	public class AL8xGT : IALBoard, IProcessingCaps
	{
		/// <summary>
		///  NorriRix hardware object.  NorriRix hides all board specific stuff. This object is put right in for development purposes.
		/// At some point it will be made protected.
		/// </summary>
		public HW_8xGT hardware; 
		/// <summary>
		/// Contains all board specific constants and formulas that can be used in calculations
		/// in the hardware processing.
		/// </summary>
		public Constants_AL8xGT Constants;

		Calibration_8xGT cal8xgt;
		/// <summary>
		/// Holds a cache of results in case we have to store them until ALPROC can run on them.
		/// </summary>
		Result[] ResultCache;
		/// <summary>
		/// Keeps track of the sample rate the board is running at
		/// </summary>
		protected int SampleRate;
		/// <summary>
		/// memory that a minimum board is equipped with.
		/// </summary>
		protected Int64 AmountOfMemory = (long)0;
		/// <summary>
		/// Keeps track of whether it is a highspeed or low speed due to the clock speed. 1.5 Ghz board has this as true.
		/// </summary>
		protected bool highSpeed;
		/// <summary>
		/// Trace switch for looking at main trace switches in the debugger or log files.
		/// </summary>
		public TraceSwitch tsMainTrace  = new TraceSwitch("ALNHardware", "ALN Hardware");
		/// <summary>
		/// TraceSwitch to look at main data dump in log files or debugger.  Does not do Burst.
		/// </summary>
		public TraceSwitch tsDataTrace = new TraceSwitch("ALNHardwareData","ALN Hardware Data");
		/// <summary>
		/// Most NorriRix Boards to not have a method for setting or getting the board number directly.  therefore
		/// we cache the return value by RTD Shell on Board Type Create.  This allows any of the rest of the HW
		/// classes to know which Board they are talking about.
		/// </summary>
		protected Int64 boardNumber;
		int WhichGateCache; // util vairable for Processing need for low level speed
		int NumGatesCache; // util variable for passing num of gates to results.
		/// <summary>
		/// Number of DMA tansfers that Timed out since the last ClearDiagCounters.
		/// </summary>
        protected Int64 DMATimeouts;
		/// <summary>
		/// Number of Marker errors that occurred since last ClearDiagCounters.
		/// </summary>
        protected Int64 MarkerErrors;
		/// <summary>
		/// Trigger Overruns seen since lass ClearDiagCounters.
		/// </summary>
        protected Int64 TriggerOverRuns;
		/// <summary>
		/// Hardware averaging manager, created when averaging is requested.
		/// </summary>
		protected HWAvg_8xGT HWAvgMgr;
		/// <summary>
		/// When this object is created there is a guarantee that TDC is working.
		/// This flag indicates whether it started working or not during Create
		/// </summary>
		protected bool TDCInited = false;
		/// <summary>
		/// HW Create Time Diagnostics Flag that shows true is all tests passed.
		/// </summary>
		bool _diagnosticsFlag = true;
		/// <summary>
		/// Local Flag that lets us know if we have already logged this error once so
		/// We don't log every read error if it occurs.
		/// </summary>
		bool SignalingPLLError = false;

		uint[] GateDataCache = new uint[5];

		/// <summary>
		/// Buffer reused between DMA transfers.
		/// </summary>
		byte[] cacheDMABuffer = new byte[0];
		/// <summary>
		/// Indicates whether the TDC runs in calibrated mode.
		/// </summary>
		bool TDCCalibrated = false;
		/// <summary>
		/// Smallest and largest TDC readings seen by ReadTDCResult.
		/// </summary>
		double Tmin = 100.0;
		double Tmax = 0.0;

		/// <summary>
		/// Creates the board object, loading the FPGA and using the low speed clock.
		/// </summary>
		/// <param name="BoardNumber">The Board Number as shown by acqlogconfig is is specified here</param>
		public AL8xGT(Int64 BoardNumber) : this(BoardNumber, true, false)
		{
		}

		/// <summary>
		/// <b>Constructor for a HWBoard Processing Object</b>
		/// <code>
        /// // Example Hardware Case: 
		/// using System;
		/// using System.Collections.Generic;
		/// using System.Text;
		/// using nsNorriRix.nsHardware.nsAL8xGT;
		/// using nsNorriRix.nsHardwareTools;
		/// 
		/// namespace AL8xGT
		/// {
		///     class Program
		///     {
		///         static void Main(string[] args)
		///         {
		///             // put the constructor for board 1 here.
		///         }
		///     }
		/// }
		/// </code>
		/// </summary>
		/// <param name="BoardNumber">The Board Number as shown by acqlogconfig is is specified here</param>
        /// <param name="LoadRBF">should the FPGA be loaded.  False is for flash based cards.  Microcontroller must have already been prepared.</param>
        /// <param name="HighSpeed">Force this board to low speed or high speed initially.</param>
        public AL8xGT(Int64 BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			LogMessage(tsMainTrace.TraceInfo,
				string.Format("Board {0}",BoardNumber),
				"Creating 8xGT");
			DisplayLogLevels();

			bool StatementGuard = false;
            highSpeed = HighSpeed;
			boardNumber = BoardNumber;
            DMATimeouts = 0;
			while (!StatementGuard)
			{
				// block of statements that are always reached
				// but we can break out of any time we need to.
				CreateHardware(BoardNumber, LoadRBF, HighSpeed);
				StatementGuard = true;
			}

			AmountOfMemory = hardware.AmountOfMemory;
			CreateConstants(AmountOfMemory);

			if (hardware.boardStyle == eBoardStyle.D1500)
			{
				if (HighSpeed) SampleRate = 1500; else SampleRate = 1000;
			}
            else if(hardware.boardStyle == eBoardStyle.D500)
            {
                SampleRate = 500;
            }
			

            try
            {
                CalibrateTDCRange();
                TDCInited = true;
            }
            catch
            {
                TDCInited = false;
            }

			hardware.FPGA.INTERLEAVEW = 1;
			cal8xgt = new Calibration_8xGT(this);
			EncCount = 0;
			LogMessage(tsMainTrace.TraceInfo, Diagnostics, "Diagnostics");
		}

		/// <summary>
		/// Breaking this off into its own method allows other board sub objects to 
		/// be used.
		/// </summary>
		/// <param name="MemoryAmount">Amount of Waveform Memory the Board has loaded</param>
		protected void CreateConstants(Int64 MemoryAmount)
		{ 
			Constants = new Constants_AL8xGT(MemoryAmount);
		}

		/// <summary>
		/// Creates the HW_8xGT or HW_8xGTe based hardware object.
		/// </summary>
		/// <param name="BoardNumber">NorriRix assigned board number from 0 to 15</param>
		/// <param name="LoadRBF">Should the FPGA be loaded or is it already on board.</param>
		/// <param name="HighSpeed">should the hardware be loaded to a 1.5Ghz based Clock System, or low speed based system.</param>
		protected virtual void CreateHardware(Int64 BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			hardware = new HW_8xGT(BoardNumber, LoadRBF, HighSpeed); 
		}

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public virtual string BoardType { get { return "AL8xGT"; } }

		/// <summary>
		/// This is the command if a class is being used as opposed to casting up.
		/// </summary>
		public int BaseRate { get { return this.SampleRate; } }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public IProcessingCaps PC { get { return this; } }

		/// <summary>
		/// Allows a user to get the serial number from the EEprom on the board.
		/// </summary>
		public int SerialNumber
		{
			get
			{
				int serialnum = 
					hardware.userEEPROM.Data[8]<<24 |
					hardware.userEEPROM.Data[7]<<16 |
					hardware.userEEPROM.Data[6]<<8 |
					hardware.userEEPROM.Data[5];
				return serialnum;
			}
		}

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public double SamplingRate { get { return (double)this.BaseRate; }
        }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public int FPGAVersion { get { return (int)hardware.FPGA.FPGAVERSION; } }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public int OEMNumber { get { return hardware.FPGA.OEMNumber; } set { hardware.FPGA.OEMNumber = value; } }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public int subSystemID { get { return hardware.FPGA.subSystemID; } set { hardware.FPGA.subSystemID = (ushort)value; } }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public int subVendorID { get { return hardware.FPGA.subVendorID; } set { hardware.FPGA.subVendorID = (Int16)value; } }

        /// <summary>
        /// This is the command if a class is being used as opposed to casting up
        /// </summary>
        public int CustomerNumber { get { return 0; } set { ; } }

		/// <summary>
		/// Provides a full dump of the FPGA registers.
		/// </summary>
		/// <returns>String that is formatted for easy reading.</returns>
        public string DumpFPGARegs()
        {
            return hardware.FPGA.DumpRegsFull(true);
        }

        /// <summary>
        /// Provides direct access to the PLX registers.
        /// </summary>
        /// <returns>String that is formatted for easy reading.</returns>
        public string DumpPLXRegs()
        {
            return hardware.FPGA.PLXDumpRegs();
        }

        /// <summary>
        /// Provides access to the PCI Config Registers
        /// </summary>
        /// <returns>All are listed with address and word count, then each word is printed in Hex on seperate lines.</returns>
        public string DumpPciConfig()
        {
            return hardware.FPGA.DumpPciConfig();
        }

		/// <summary>
		///  Boolean indicating whether the diagnostic tests passed during HW Create time, and which can be run again if needed.
		/// </summary>
        public bool DiagnosticsFlag
        {
            get
            {
                return _diagnosticsFlag;
            }
        }

		/// <summary>
		/// <b>String (readonly)</b> Should be nice and low level and long winded.
		/// </summary>
		public string Diagnostics 
		{	
			get
			{
				string ret = BoardType + " Diagnostics\n";
                ret += "------------------\n";
#if DEBUG
                ret += "   DEBUG Build\n";
#else
                ret += "   RELEASE Build\n";
#endif
                ret += "------------------\n";
				Version verCtrl = new Version();
				string verstr = verCtrl.FullName();
				string[] versplit = verstr.Split(new char[] {','}, 4);
				ret += string.Format("ALN_Hardware{0}\n\n",versplit[1]);
				ret += string.Format(" ALPLX Type:\n  {0}\n\n",hardware.FPGA.P.ToString());
				ret += "Serial Number : " + SerialNumber.ToString() + "\n";
				ret += "Customer #    : " + CustomerNumber.ToString() + "\n";
				ret += "FPGA Version  : " + FPGAVersion.ToString("X6") + "\n";
				ret += "Memory Size   : " + string.Format("{0:#,#}\n",hardware.AmountOfMemory);
				ret += "Memory Ver/Smp: " + string.Format("0x{0:X2}/0x{1:X2}\n",hardware.MemoryVersion, hardware.MemoryStamp);
				ret += "TDC Init      : " + TDCInited.ToString() + "\n";
				ret += "FB Revision   : ";
				for (int i=0; i<8; i++) 
				{
					ret += string.Format("{0:X2}",hardware.Features.Map[i]);
				}
				ret += "\n";

				if (hardware.boardStyle == eBoardStyle.D1500)
				{
					if (this.highSpeed)
					{
						ret += "PLL Speed     : 1.5 GHz\n";
					}
					else
					{
						ret += "PLL Speed     : 1.0 GHz\n";
					}
				}
                else if (hardware.boardStyle == eBoardStyle.D500)
                {
                    ret += "PLL Speed     : 0.5 GHz\n";
                }
				if (!hardware.extClock)
				{
					ret += "Clock Type    : Internal\n";
				}
				else
				{
					ret += "Clock Type    : External\n";
				}
				if (hardware.FPGA.PLLSTATUS != 1) 
				{ 
					ret += "PLL Status    : UNLOCKED\n";
					_diagnosticsFlag = false;
				}
				if (hardware.FPGA.ADATALOCK != 1)
				{
					ret += "RX Clk A Pll  : UNLOCKED\n";
					_diagnosticsFlag = false;
				}
				if (hardware.FPGA.BDATALOCK != 1)
				{
					ret += "RX Clk B Pll  : UNLOCKED\n";
					_diagnosticsFlag = false;
				}
				if (hardware.FPGA.MEMORYLOCK != 1)
				{
					ret += "Memory Clk Pll: UNLOCKED\n";
					_diagnosticsFlag = false;
				}

				ret += "PCB Rev       : "+hardware.cal.pcBoardRevision.ToString()+"\n";
				ret += "Component Rev : "+hardware.cal.componentRevision.ToString()+"\n";
				if(hardware.isxGTe) ret += "Bus Type      : PCI Express\n";
				else ret += "Bus Type      : PCI\n";
				
				if((hardware.FPGA.pciEEPROM[29]&0x01)>0) ret += "PCI 2.2 EEPROM: Enabled\n";
				else ret += "PCI 2.2 EEPROM: Disabled\n";
				
				if((hardware.FPGA.P.Get_PLX_uint(8)&0x01000000)!=0) ret += "PCI 2.2 Reg   : Enabled\n";
				else ret += "PCI 2.2 Reg   : Disabled\n";


				ret += "-------Hardware Supported Features-------\n";
				ret += string.Format("subSystemID   : 0x{0:X4} \n",hardware.FPGA.subSystemID);
				ret += "minSRD is "+hardware.Features.MinSRD.ToString()+"\n";
				if(hardware.Features.RelativeThresholdGates) ret += "Relative Threshold Gates\n";
				if(hardware.Features.LinearGates) ret += "Linear Gates\n";
				if(hardware.Features.CustomThresholdGates) ret += "Custom Threshold Gates\n";
				if(hardware.Features.Interleave) ret += "Interleave\n";
				if(hardware.Features.DualChannel) ret += "Dual Channel\n";
				if(hardware.boardStyle == eBoardStyle.D1500)
				{
                    if (hardware.Features.PLL10) ret += "PLL 1.0 GHz\n";
                    if (hardware.Features.PLL15) ret += "PLL 1.5 GHz\n";
				}
				ret += "-----------------------------------------\n";
				for (byte i = 0; i < 24; i++) 
				{
					if (i == 8 && hardware.isxGTe) continue;
					string temp;
					temp = hardware.testads.GetADString(i);
					if (temp.Contains("*")) _diagnosticsFlag = false;
					ret += temp + "\n";
				}
				ret += "-----------------------------------------\n";

                ret += string.Format("FPGA Temperature : {0:d} deg C\n", hardware.TempMonitorFPGA.Ext_Temp);
                ret += string.Format("A/D  Temperature : {0:d} deg C\n", hardware.TempMonitorADC.Ext_Temp);
                ret += string.Format("Osc  Temperature : {0:d} deg C\n", hardware.TempMonitorFPGA.Int_Temp);
                ret += string.Format("Brd  Temperature : {0:d} deg C\n", hardware.TempMonitorADC.Int_Temp);

                ret += "-----------------------------------------\n";
                ret += string.Format("Trigger Timeouts : {0:d}\n", DMATimeouts);
                ret += string.Format("Trigger OverRuns : {0:d}\n", TriggerOverRuns);
                ret += string.Format("Marker DWords    : {0:d}\n", MarkerErrors);

                ret += "-----------------------------------------\n";
                ret += DumpFPGARegs();

				return ret;
			}

		}

        /// <summary>
        /// <b>String (readonly)</b> Zero'es in on things BURNIN might catch. To Init Test pass we cannot have any devices in red X state.
        /// </summary>
        public string DiagnosticsBurnIn
        {
            get
            {
                _diagnosticsFlag = true;
                string ret;
                if (hardware.isxGTe)
                {
                    ret = BoardType + "e Burnin\n";
                }
                else
                {
                    ret = BoardType + " Burnin\n";
                }
                ret += "------------------\n";
                ret += string.Format("subSystemID      : 0x{0:X4} \n",hardware.FPGA.subSystemID);
				ret += "Memory Size (MB) : " + string.Format("{0:#,#}\n",hardware.AmountOfMemory/(1024*1024));
                ret += "Memory Ver/Stamp : " + string.Format("0x{0:X2} / 0x{1:X2}\n",hardware.MemoryVersion,hardware.MemoryStamp);
                ret += "TDC Init         : " + this.TDCInited.ToString() + "\n";
                ret += "FB Revision      : ";
                for (int i = 0; i < 8; i++)
                {
                    ret += string.Format("{0:X2}", hardware.Features.Map[i]);
                }
                ret += "\n";

                if (hardware.FPGA.PLLSTATUS != 1)
                {
                    ret += "PLL Status       : UNLOCKED\n";
                    _diagnosticsFlag = false;
                }

                ret += string.Format("A/D  Temperature : {0:d} deg C\n", hardware.TempMonitorADC.Ext_Temp);

                ret += "\n";
                for (byte i = 0; i < 24; i++)
                {
                    if (i == 8 && hardware.isxGTe) continue;
                    string temp;
                    temp = hardware.testads.GetADString(i);
                    if (temp.Contains("*")) _diagnosticsFlag = false;
                    ret += temp + "\n";
                }
                return ret;
            }
        }

		/// <summary>
		/// Most processing cards have four follower channels, and this query allows that to be polled.
		/// </summary>
		public int NumFollowers
		{
			get
			{
				return 4;
			}
		}

		/// <summary>
		/// GetNumPeakDetectors can be used to ask the card how many peak detectors it has.
		/// </summary>
		/// <returns>Number of Peak Detectors</returns>
		public int NumPeakDetectors
		{
			get
			{
				return hardware.FPGA.NGPR & 0x0F;
			}
		}

		/// <summary>
		/// GetNumSPPeakDetectors can be used to ask the card how many peak detectors it has.
		/// </summary>
		/// <returns>Number of Peak Detectors</returns>
		public int NumSPPeakDetectors
		{
			get
			{
				return (hardware.FPGA.NGPR & 0xF0) >> 4;
			}
		}

		/// <summary>
		/// NumGatesPerPD can be used to ask the card how many gates are supported per PD.
		/// </summary>
		/// <returns>Gates per PD</returns>
		public int NumGatesPerPeakDetector
		{
			get
			{
				return hardware.FPGA.PDGATENUM;
			}
		}

		/// <summary>
		/// Helper function that takes a voltage in mV (+/-2000mV) and converts that to the charge
		/// value by the formula (2031-(mV/.9776/3.2)). If T3 triggering will be used, this function
		/// can help calculate the DAC value to a voltage.  The goal of the function is 1 DAC value
		/// per 3.132 mV.
		/// This function clips at 0 or 4095 since the DAC is a 12 bit DAC.
		/// </summary>
		/// <param name="mV">Desired mV +/-2000mV</param>
		/// <returns>Number to be used for BNCThreshold</returns>
		public int CalcBNCTriggerRange(int mV)
		{
			int ret=0;
			ret = 2031 - ((int)((double)mV/3.132));
			if (ret < 0) ret = 0;
			if (ret > 4095) ret = 4095;
			return ret;
		}

		/// <summary>
		/// Helper function that takes a value in mV and the DR in mV and returns
		/// an inernal number that can be passed to A or B Threshold
		/// </summary>
		/// <param name="Thres_mV">Defined the signal level trigger value</param>
		/// <param name="inRange_mV">Is ignored for 8xGT</param>
		/// <returns>Ignored for 8xGT</returns>
		public int CalcThresholdTriggerRange(int Thres_mV, double inRange_mV)
		{
			int ret = (int)((Thres_mV/inRange_mV)*256);
			if(ret > 127) {
				ret = 127;
			} else if (ret < -128) {
				ret = -128;
			}
			return ret;
		}

		/// <summary>
		/// A helper function used internally to round int values to a granularity that the hardware
		/// can support
		/// </summary>
		/// <param name="Value">Value to be rounded</param>
		/// <param name="Gran">Granulatiry to use value is to be rounded to</param>
		/// <returns>Result of the rounding of Value to the nearest granularity</returns>
		private int RoundInt(int Value, int Gran)
		{
			int med = Value % Gran;
			if (med > 0) 
			{
				return Value + Gran - med;
			}
			else return Value;
		}

		/// <summary>
		/// Trigger source programs the hardware from a setting found in the AcqParams Object.
		/// </summary>
		eTriggerMode TriggerSource
		{
			get
			{
				return eTriggerMode.Undefined;
			}
			set
			{

				// Burnin Code here, but also might be useful for future features.
				// Since this is virtualized then the user wont be able to do the wrong
				// thing since they cant access hardware directly in release mode.
				switch (value) 
				{
					case eTriggerMode.InternalRepRate:
					case eTriggerMode.Software:
						hardware.FPGA.TRIGSRC    = 0;
						hardware.FPGA.BNCSRC     = 0;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1;
						hardware.FPGA.SMCSRC     = 0;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
						break;

					case eTriggerMode.ManualSoftware:
						hardware.FPGA.TRIGSRC    = 0;
						hardware.FPGA.BNCSRC     = 0;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1;
						hardware.FPGA.SMCSRC     = 0;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
						break;

					case eTriggerMode.SoftwareSMCOutDisable:
						hardware.FPGA.TRIGSRC    = 0;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCSRC     = 0;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCPOL     = 1;
						hardware.FPGA.SMCSRC     = 0;
						hardware.FPGA.SMCOUT     = 0;
						hardware.FPGA.SMCPOL     = 1;
						break;

					case eTriggerMode.SMC:
						hardware.FPGA.TRIGSRC    = 1;
						hardware.FPGA.BNCSRC     = 7;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1;
						hardware.FPGA.SMCSRC     = 0;
						hardware.FPGA.SMCOUT     = 0;
						hardware.FPGA.SMCPOL     = 1;
						break;

					case eTriggerMode.BNC:
						hardware.FPGA.TRIGSRC    = 2;
						hardware.FPGA.BNCSRC     = 0;
						hardware.FPGA.BNCOUT     = 0;
						hardware.FPGA.BNCOUTPUT  = 0;
						hardware.FPGA.SMCSRC     = 2;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
                        hardware.FPGA.BNC50OHMS  = 1;
						break;
          
					case eTriggerMode.Encoder:
						hardware.FPGA.TRIGSRC    = 3;
						hardware.FPGA.BNCSRC     = 3;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1; 
						hardware.FPGA.SMCSRC     = 3;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
						break;
               
					case eTriggerMode.A_Threshold:
						hardware.FPGA.TRIGSRC    = 4;
						hardware.FPGA.BNCSRC     = 4;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1; 
						hardware.FPGA.SMCSRC     = 4;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
						break;
               
					case eTriggerMode.B_Threshold:
						hardware.FPGA.TRIGSRC    = 5;
						hardware.FPGA.BNCSRC     = 5;
						hardware.FPGA.BNCOUT     = 3;
						hardware.FPGA.BNCOUTPUT  = 1;
						hardware.FPGA.BNCPOL     = 1; 
						hardware.FPGA.SMCSRC     = 5;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
						break;

					case eTriggerMode.BNC_QTRIGtoSMC:
						hardware.FPGA.TRIGSRC    = 2;
						hardware.FPGA.BNCSRC     = 0;
						hardware.FPGA.BNCOUT     = 0;
						hardware.FPGA.BNCOUTPUT  = 0;
						hardware.FPGA.SMCSRC     = 3;
						hardware.FPGA.SMCOUT     = 3;
						hardware.FPGA.SMCPOL     = 1;
                        hardware.FPGA.BNC50OHMS  = 1;
						break;

                    case eTriggerMode.BNC_wSMC_Enable:
                        hardware.FPGA.TRIGSRC = 2;
                        hardware.FPGA.BNCSRC = 0;
                        hardware.FPGA.BNCOUT = 0;
                        hardware.FPGA.BNCOUTPUT = 0;

                        hardware.FPGA.BNC50OHMS = 0;

                        hardware.FPGA.SMCSRC = 5;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;

                    case eTriggerMode.Advanced:
                        break;

					default:
						throw new ApplicationException("Invalid Trigger Mode for this Board Type");
				}
			}
		}


		// Here is where all the "what if" code goes for processing.
		// Allows us to do things like calculate what offsets we would have if
		// interleave or SRD were invoked.


		/// <summary>
		/// Calculates the delay settings needed for the number of Extra Pre Trigger DDR write clocks that need to
		/// be performed before wating for the trigger condition to be met to begin writing the memory.
		/// Also calculates all delay lengths needed for the rest of the hardware and returns this information
		/// in the passed in AcqParams object appended to pertinent variables.
		/// </summary>
		/// <param name="ap">AP Object to work with</param>
		protected virtual void CalculateISvars(AcqParams_AL8xGT ap)
		{
			//- Variable Naming Conventions - vars that use these naming conventions are for UI Only that is 
			// intended ot make the debug process visible.  Each section beginning with a capital letter corresponds
			// to the clock domain referenced, for example the sample rate divider settings that are AR_SR, AsyncRead - SampleRate
			//
			// The prefix is
			// is = InternalScan (this is used to indicate which vars are internal ones that the
			//                    hardware uses.  The user already has settings for these vars 
			// Next is the structure name.  this is the name of the structure that this
			//                            value is pertinent to.  Some variables are used in more than one structure.
			//                            therefore we only work in one structure at a time to keep the math even.
			// Next is the "units" or "scale" - These are the end result prefixes.  In summary we have (for is prefixed
			//                                  calculations.
			//         is                              User
			//       AcqStart ->  isAStart_AR and isDStart_DR and isIStart_SR
			//       AcqLength -> isALength and isDLength and isILength
			//       WaveformStart long string     isExtraStartSample_SR and isWaveformStart_SR
  
			//   Structure Name   Internal Prefix  UserPrefix   postfix domain

			// AcqParams                isAStart_AR   AcqStart    AR  (for calculating pre trigger memory offset into DDR)
			// AcqParams                isDStart_DR   AcqStart    DR  (for calculating FPGA core starting address create in DDR).
			// AcqParams                isIStart_SR   AcqStart    SR  (for keeping track of what to add back in at the end for the end time result).
			// AcqParams                isALength     AcqLength   AR  Used to calc isDLength so needs to be in AR domain
			// AcqParams                isDLength     AcqLength   DR  (for calculated initial length in FPGA in DR domain, basicaly CAcqLen
																	// which takes a chunk and rounds it to 16 sample or the current resolution which would be a smaller number of
																	// samples).
			// AcqParams                isILength     AcqLength   SR  (So that we can calculate the end of time which will be the
																	// DR offset after all the processing is said and done, basically
																	// should satisfy.  isIStart_SR + isILength_SR - A/D Trigger Offset (TDC Offset).
			// AcqParams                isExtraStartSample_SR         WaveformStart (See Waveform.FWDExtraSamplesAtStart)
			//   

			// These are the internal settings that the user never touches and we as developers
			// can base our calculations off of.
			int isAStart = ap.AcqStart; // pre trigger A/D clocks;
			int isALength = ap.AcqLength;
			int isWaveformStart = ap.WaveformStart; // post start of hardware processing
			int isWaveformLength = ap.WaveformLength; // 
			eTriggerMode TriggerMode = ap.TriggerMode;
			int wdec = ap.SampleRateDivisor + 1; // really just trying to mirror the way the hardware works here or it gets confusing.
			int SampleRateDivisor = wdec;
			int numInterpSamples = ap.InterpolationFactor;
			int isNumChannels = ap.Interleave ? 0 : ap.numChannels;

			//   This is where you might want to look at wdec before it is tampered with to see if you can optimized ANDs and
			// ors instead of deci filter.
			int divnua = SampleRateDivisor; // temp variable;

			int isPriDeci = 0; // indicate primary decimation count.
			if (ap.DecimationMode == AcqParams_AL8xGT.eDecimationMode.Primary)
			{
				while (
					(divnua) > 1 &&
					((divnua)%2 == 0) &&
					(isPriDeci < 2))
				{
					isPriDeci++;
					divnua = divnua / 2;
				}
			}
			ap.isPriDeci = isPriDeci; // store this somewhere cause we will need it later again.

			// Since primary Decimation has already been deducted from a chunk of the AR clock domain
			// lets calculate the divisor that needs to be taken account for on every clock in SR going forward
			ap.isSRD = divnua;
			SampleRateDivisor = divnua;

			// AR - A/D A/D Domain
			// Calculate the beginning of acquisiton in A/D Domain clock units
			int isAR_AcqStart = isAStart;
			isAR_AcqStart += Constants.AcqOffsetCorrection_AR(TriggerMode, isNumChannels, this.highSpeed) * numInterpSamples / SampleRateDivisor;
			isAR_AcqStart += Constants.PrimaryDecimationCorrection_AR(isPriDeci);

			// DR - FPGA Core Clock Domain
			// Calculate the DR location by dividing ar by C - making sure we always have a multiple of interp divisors in both domains.
			int isDR_AcqStart = isAR_AcqStart>=0 ? 
				isAR_AcqStart/numInterpSamples *SampleRateDivisor : 
				(isAR_AcqStart-numInterpSamples+1)/numInterpSamples *SampleRateDivisor;

			// DR Domain Starting Adjustment
			isDR_AcqStart -= Constants.IntOffset_AR(numInterpSamples);

			// SR - Final Domain Calculate the end of time SR
			int isSR_AcqStart = isDR_AcqStart + Constants.IntOffset_AR(numInterpSamples);
			isSR_AcqStart *= numInterpSamples;
			isSR_AcqStart /= SampleRateDivisor;

			// Calcuate the Extra start amount
			int isExtraStartSamples = isAR_AcqStart - isSR_AcqStart;


			//
			// ok now we can do all the length processing cause this is where the hardware can
			// change the output that the user gets.  So before now, we were only working on
			// the DDR to SR portion of the hardware and the user might still miss a trigger with
			// our processing say in Interpolation or Full Waveform situation, but the raw data may
			// have been fully captured.
			//
			int isSG = Constants.ILengthCorrection_SR(numInterpSamples);
			int extra = (isALength + isExtraStartSamples + isSG);
			int isAR_AcqLength = (extra + (numInterpSamples-1))/numInterpSamples*SampleRateDivisor;


			int isDR_AcqLength = (isAR_AcqLength - 1)/SampleRateDivisor +1;

			// AR Domain Push Back Length Adjustment
			int isSR_AcqLength =  isDR_AcqLength*numInterpSamples - Constants.ILengthCorrection_SR(numInterpSamples);
			

			// Now Store and return the internal variables.
			ap.isExtraStartSamples_SR = isExtraStartSamples;
			ap.isAStart_AR = isDR_AcqStart;
			ap.isDStart_DR = isDR_AcqStart;
			ap.isIStart_SR = isSR_AcqStart;
			ap.isALength = isAR_AcqLength;
			ap.isDLength = isDR_AcqLength;
			ap.isILength = isSR_AcqLength;

            Debug.Assert(isAR_AcqStart - isSR_AcqStart >= 0, "AcqStart - isIStart is Negative", "In CalcISvars the Calculation (AcqStart - isIStart)  is Negative. This will cause incorrect Data and DMA Timeouts.");
            // End of accepted variables, below this line the code assumes that the user cannot access memory
            // in the structures, or has already passed the given structures through this method
            // anyay.

		}

		/// <summary>
		/// Program Acquisition Section passes the AcqParams in and it protgrams the hardware accordingly
		/// It calls some virtualized methods so that method should be used if needed and not this one directly.
		/// </summary>
		/// <param name="ap">Validated on the deci.card boundaries to ensure no internal structure changes.</param>
		protected virtual void ProgramAcqSection(AcqParams_AL8xGT ap)
		{
			//--------------------------------
			// ACQUISITION AND PROCESSING LOGIC
			//--------------------------------
			
		 
			// here we calculate all the values based on the parameters passed in that the 
			// ACQUISITION Section of the hardware needs to begin acquiring data.

			// Set up the decimation count
			int isAStart = ap.WaveformStart;
			int isALength = ap.WaveformLength;
			int FullWaveFormDownloads = ap.FullWaveFormDownloads;
			int isSRD = ap.isSRD;
			eTriggerMode TriggerMode = ap.TriggerMode;
			int interp = ap.InterpolationFactor;
			int mtCount = ap.MultiTriggerCount;
			int mtHoldoff = ap.MultiTriggerHoldoff;
			int isAStart_AR = ap.isAStart_AR;
			int isIStart_SR = ap.isIStart_SR;
			int isALength_AR = ap.isALength;
			int isILength_SR = ap.isILength;
			int isExtraStartSamples_SR = ap.isExtraStartSamples_SR;

			int BlockSize = Constants.BlockSize;

			// check feature map with the API parameters
			if (hardware.Features.ValidFearuteMap)
			{
				if ((ap.numChannels == 2) && !hardware.Features.DualChannel)
				{
					throw new exHardware("This board does not support dual Channel Mode.");
				}

				if (ap.Interleave && !hardware.Features.Interleave)
				{
					throw new exHardware("This board does not support Interleave Mode.");
				}
			}
			if (ap.numChannels == 1)
			{
				// this is the same as before 
				BlockSize = BlockSize * 2;
			}

			int PPb;
			ushort PostDelay;
			bool isPreTrigger;
			uint CACQLEN;
			uint CPOSTDELAY;
			if (isAStart_AR >= Constants.PrePostBoundary_AR)
			{
				isPreTrigger = false;
				PPb = (int)(isAStart_AR - Constants.PrePostBoundary_AR);
				PostDelay = (ushort)(PPb % BlockSize);
				CPOSTDELAY = (uint)(PPb / BlockSize);

				CACQLEN = (uint)(((isALength_AR + PostDelay + BlockSize*2-1)+16*isSRD)/BlockSize);
			}
			else
			{
				isPreTrigger = true;
				PPb = (int)(Constants.PrePostBoundary_AR - 1 - isAStart_AR);
				PostDelay = (ushort)(PPb % BlockSize);

				CPOSTDELAY = (uint)(PPb/BlockSize);

				CACQLEN = (uint)(((isALength_AR + PostDelay + BlockSize*2-1)+16*isSRD+256)/BlockSize);

				// The 256 in the above line is to nail a bug that was found at the DDR to Core
				// Transfer.  If PreTrigger write address are used, the DDR core 
				// bursts without saving program the address offsets to disk.
				// we compensate by adding 256+16 samples.
				// The 16*isSRD is to always read extra samples that will be processed away
				// to compensate for rounding in the hardware.  This will not ALTER the
				// final result though as the hardware will just ignore when for the length.
				if (CACQLEN <= CPOSTDELAY+1)
				{
					CACQLEN = CPOSTDELAY+2;
				}

				// Minimum DMA transfer must be 4 plus the hardware lands on a bad thing with pretrigger.
				if (CACQLEN < 4) CACQLEN = 4;
			}
			
			hardware.FPGA.WDEC = (byte)ap.isPriDeci;
			hardware.FPGA.SAMPLERATE = (byte)(isSRD - 1);
            if (hardware.FPGA.SAMPLERATE != (byte)(isSRD - 1)) throw new exHardware("Invalid Sample Rate");
			

			// No decimation initially as it would throw off rest of my offsetting processing, have to complete
			// the samples first as multiples of 2 of the acqstart samples.
			// Also to work better with SR and the interleave mode that will have to be different to be correct
			// Also the feedback on the logic for fourier transforms, they prefer to process all the 
			// pre trigger samples as part of the main feedback.
			if (isPreTrigger) 
				hardware.FPGA.PRETRIGGER = 1;
			else
				hardware.FPGA.PRETRIGGER = 0;

			hardware.FPGA.ACQLEN = (uint)(isALength_AR+Constants.ALengthCorrection_AR); 
			hardware.FPGA.CACQLEN = CACQLEN;
			if (ap.numChannels == 1)
			{
				hardware.FPGA.FPOSTDELAY   = (ushort)(PostDelay);
			}
			else
			{
				hardware.FPGA.FPOSTDELAY   = (ushort)(PostDelay*2);
			}
			hardware.FPGA.CPOSTDELAY   = (uint)(CPOSTDELAY);
			hardware.FPGA.NUMWF = (uint)(Constants.AmountOfMemory/(2*Constants.BlockSize)/(CACQLEN+1))-1;

			// Physically trigger in the hardware (the hardware knows the pre and post delay to add to this value) we don't.
			hardware.FPGA.WDGOFF = (uint)(isAStart+isExtraStartSamples_SR);
			hardware.FPGA.WDGLEN = (uint)(isALength+Constants.WFLengthCorrection_SR);
		    if (hardware.FPGA.WDGLEN < 2)
		        hardware.FPGA.WDGLEN = 2;

			hardware.FPGA.WDGNA = (uint)FullWaveFormDownloads;
			

			// Processing logic here dependent on above calculations and some style-based settings
			int triggersPerSec = highSpeed?(int)(128):(int)(151);
			if (mtHoldoff > 0) // setup internal repetition rate 
			{
				if (mtCount == 0) mtCount = 1;
				int MTtoPass;
				if (ap.numChannels == 2)
				{
					MTtoPass = (int)(triggersPerSec * (CPOSTDELAY+CACQLEN+1+2));
				}
				else
				{
					MTtoPass = (int)(triggersPerSec * (CPOSTDELAY+(CACQLEN*2)+1+2));
				}
				if (mtHoldoff < MTtoPass) mtHoldoff = MTtoPass; // hardware limiting factor
			}
			else
			{
				mtCount = 1;
			}
			// hardware programming
			if (ap.TriggerMode == eTriggerMode.InternalRepRate)
			{
				hardware.FPGA.MTCNT = 0xFF; // overrides the averages that we would do for featuremap below.
			}
			else
			{
				hardware.FPGA.MTCNT = (byte)(mtCount-1);
			}
			if (mtHoldoff > 2) 
				hardware.FPGA.MTHOLDOFF = (uint)(mtHoldoff-2); 
			else
				hardware.FPGA.MTHOLDOFF = 0;

			// Interpolation Settings and interpolation factor knowledge.
			switch(ap.InterpolationFactor)
			{
				case 2:
					hardware.FPGA.INTPMODE = 1;
					break;
				case 4:
					hardware.FPGA.INTPMODE = 2;
					break;
				case 3:
				default:
					hardware.FPGA.INTPMODE = 0;
					break;
			}

			TriggerSource = ap.TriggerMode;

			hardware.FPGA.TRIGPOL = ap.TriggerPol;

            if (ap.TriggerMode == eTriggerMode.Advanced)
            {
                byte ATC = (byte)(ap.AdvancedTriggerValue & 0x0F);
                byte BNCCON = (byte)((ap.AdvancedTriggerValue>>8) & 0x3F);
                byte SMCCON = (byte)((ap.AdvancedTriggerValue>>16) & 0x3F);
                hardware.FPGA.ATC = ATC;
                hardware.FPGA.BNCCON = BNCCON;
                hardware.FPGA.SMCCON = SMCCON;
            }

            hardware.FPGA.TRIGWIDTH = 1;

			int ALROUND;
			if (ap.numChannels == 1)
			{
				ALROUND = 4;
			}
			else
			{
				ALROUND = 2;
			}
			ap.isDMAWaveformLength = RoundInt(isALength, ALROUND)*ap.numChannels;
			if (ap.isDMAWaveformLength < 4) ap.isDMAWaveformLength = 4;
			// this calculates the corrected number of samples to transfer (the hardware is nice, but just doesn't transfer the numbers 
			//  that it should internally according to internal logic
			ap.isDMAFullWaveformLength = RoundInt(isILength_SR, ALROUND)*ap.numChannels;
			if (ap.isDMAFullWaveformLength < 4) ap.isDMAFullWaveformLength = 4;

			//  Interleave and single channel applies to the hardware clock settings
			if ((ap.numChannels == 1) && (!ap.Interleave))
			{
				hardware.FPGA.SINGLE_CHAN = 1;
			}
			else
			{
				hardware.FPGA.SINGLE_CHAN = 0;
			}
			if (!ap.Interleave)
			{
				hardware.ADChip.Interleave = 0;
				hardware.FPGA.INTERLEAVEW = 0;
			}
			else
			{
				hardware.ADChip.Interleave = 1;
				hardware.FPGA.INTERLEAVEW = 1;
			}

			if ((ap.numChannels == 1) && (!ap.Interleave))
			{
				hardware.FPGA.SINGLE_CHAN = 1;
			}
			else
			{
				hardware.FPGA.SINGLE_CHAN = 0;
			}

		}

		/// <summary>
		/// ProgramProcessingSection accepts Follower, FeatureGate and PeakDetectors and can properly 
		/// set them up for use.  It calls some virtualized methods then that should be used if needed.
		/// </summary>
		/// <param name="ap">Validated on the deci.card boundaries to ensure no internal structure changes.
		/// HWBoard objects receive and properly set up the hardware for use.</param>
		protected virtual void ProgramProcessingSection(AcqParams_AL8xGT ap)
		{
            hardware.FPGA.TESTSEL = ap.TestSel;

			// backup stuff that was programmed into registers
			uint WDGOFF = hardware.FPGA.WDGOFF;
			uint WDGLEN = hardware.FPGA.WDGLEN;
			uint WDGNA = hardware.FPGA.WDGNA;

			ProcessingSetup ps;
			ps = ap.Processing;

			// default going to be false
			hardware.FPGA.PDENABLE = 0;
			ap.isDMAResultSize = 4; // trigger count take up some space and typically from a creation time the system guarantees that there is at least one
									// one trigger time per buffer that gets returned to user.

			if (ap.Processing.Enable)
			{
				hardware.FPGA.PDADDCLR = 1;

				hardware.FPGA.FOLNEGOFF = (ushort)(ap.Processing.NegativeOffsetDelay);

				hardware.FPGA.FOL1OFF = (uint)(ps.Followers[0].Offset + ap.GranularityOffset);
				hardware.FPGA.FOL1LEN = (uint)ps.Followers[0].Length;
				hardware.FPGA.FOL1THRES = (ushort)ps.Followers[0].Threshold;
				hardware.FPGA.FOL1MODEA = (byte)((ps.Followers[0].AbsValue)?1:0);
				hardware.FPGA.FOL1MODEPT = (byte)((ps.Followers[0].PosThresCross)?1:0);
				hardware.FPGA.FOL1CHAN = (byte)ps.Followers[0].Channel;

				if (ps.Followers[1].Reference == 0)
					hardware.FPGA.FOL2OFF = (uint)(ps.Followers[1].Offset + ap.GranularityOffset);
				else
					hardware.FPGA.FOL2OFF = (uint)(ps.Followers[1].Offset); // offset should not be corrected when ref is FSF1
				hardware.FPGA.FOL2LEN = (uint)ps.Followers[1].Length;
				hardware.FPGA.FOL2THRES = (ushort)ps.Followers[1].Threshold;
				hardware.FPGA.FOL2MODEA = (byte)((ps.Followers[1].AbsValue)?1:0);
				hardware.FPGA.FOL2MODEPT = (byte)((ps.Followers[1].PosThresCross)?1:0);
				hardware.FPGA.FOL2CHAN = (byte)ps.Followers[1].Channel;
				hardware.FPGA.FOL2REF = (byte)ps.Followers[1].Reference;

				hardware.FPGA.FOL3OFF = (uint)(ps.Followers[2].Offset + ap.GranularityOffset);
				hardware.FPGA.FOL3LEN = (uint)ps.Followers[2].Length;
				hardware.FPGA.FOL3THRES = (ushort)ps.Followers[2].Threshold;
				hardware.FPGA.FOL3MODEA = (byte)((ps.Followers[2].AbsValue)?1:0);
				hardware.FPGA.FOL3MODEPT = (byte)((ps.Followers[2].PosThresCross)?1:0);
				hardware.FPGA.FOL3CHAN = (byte)ps.Followers[2].Channel;

				if (ps.Followers[3].Reference == 0)
					hardware.FPGA.FOL4OFF = (uint)(ps.Followers[3].Offset + ap.GranularityOffset);
				else
					hardware.FPGA.FOL4OFF = (uint)(ps.Followers[3].Offset); // offset should not be corrected when ref is FSF2
				hardware.FPGA.FOL4LEN = (uint)ps.Followers[3].Length;
				hardware.FPGA.FOL4THRES = (ushort)ps.Followers[3].Threshold;
				hardware.FPGA.FOL4MODEA = (byte)((ps.Followers[3].AbsValue)?1:0);
				hardware.FPGA.FOL4MODEPT = (byte)((ps.Followers[3].PosThresCross)?1:0);
				hardware.FPGA.FOL4CHAN = (byte)ps.Followers[3].Channel;
				hardware.FPGA.FOL4REF = (byte)ps.Followers[3].Reference;
				
				for ( int pd = 0; pd < ps.PeakDetectors.Length; pd++)
				{
					hardware.FPGA.SetReference(pd,(byte)ps.PeakDetectors[pd].Reference);
				}

				for (int pd = 0; pd < ps.PeakDetectors.Length; pd++)
				{
					for (int gates = 0; gates < ps.PeakDetectors[pd].Gates.Length; gates++)
					{
						// Programming the Peak Detect Engine here.
						if (ps.PeakDetectors[pd].Gates[gates] != null) 
						{	
							if ((gates==0)&&(ps.PeakDetectors[pd].Reference == eReference.Absolute )) 
							{
								hardware.FPGA.PDOFF = (uint)(ps.PeakDetectors[pd].Gates[gates].Offset + ap.GranularityOffset-1);
							}
							else
							{
								hardware.FPGA.PDOFF = (uint)(ps.PeakDetectors[pd].Gates[gates].Offset-1);
							}
							hardware.FPGA.PDGLEN = (uint)ps.PeakDetectors[pd].Gates[gates].Length;
							hardware.FPGA.PDTHRES = (ushort)ps.PeakDetectors[pd].Gates[gates].Threshold;
							hardware.FPGA.PDMODEABS = (byte)((ps.PeakDetectors[pd].Gates[gates].Absmode)?1:0);
							hardware.FPGA.PDMODEEN = (byte)((ps.PeakDetectors[pd].Gates[gates].Enable)?1:0);
							hardware.FPGA.PDCHAN = (byte)ps.PeakDetectors[pd].Gates[gates].Channel;
							hardware.FPGA.PDTRANS = (byte)pd;
						}
						else
						{
							break;
						}
					}
					hardware.FPGA.PDOFF = 0;
					hardware.FPGA.PDMODEEN = 0;
					hardware.FPGA.PDTRANS = (byte)pd;
				}

				hardware.FPGA.PDENABLE = 1;
				ap.isDMAResultSize +=  16 + ap.Processing.NumberOfTotalGates*(4+16);
				hardware.FPGA.EXTFORMAT = (byte)1;

				if (hardware.FPGA.EXTFORMAT == 1)
				{
					ap.isExtendedFormat = true;
					ap.isDMAResultSize += 12; // add extra for the 3 extra doubles
				}
				else
				{
					ap.isExtendedFormat = false;
				}
				
			}
			//end if enable processing = true
	 
			// reset temporary buffers back to what they were at the start of this method.
			hardware.FPGA.WDGOFF = WDGOFF;
			hardware.FPGA.WDGLEN = WDGLEN;
			hardware.FPGA.WDGNA = WDGNA;

		}

		/// <summary>
		/// Accepts the channel and adcalibrate settings and programs the hardware accordingly.
		/// It calls some virtualized methods then that should be used if needed.
		/// </summary>
		/// <param name="ap">Validated on the deci.card boundaries to ensure no internal structure changes.
		/// HWBoard objects receive and properly set up the hardware for use.</param>
		protected virtual void ProgramChannelParams(AcqParams_AL8xGT ap)
		{
			int inrange_A = ap.ChanParams[0].InputRange;
			int inrange_B = ap.ChanParams[1].InputRange;
			int offset_A = ap.ChanParams[0].InputOffset;
			int offset_B = ap.ChanParams[1].InputOffset;
			int adoffset_A = ap.ChanParams[0].ADOffset;
			int adoffset_B = ap.ChanParams[1].ADOffset;

			if (ap.numChannels == 1)
			{
				inrange_B = inrange_A;
				offset_B = offset_A;
				adoffset_B = adoffset_A;
			}

			Calibration cCal, dCal;
			if (!ap.Interleave)
			{
				cCal = (Calibration)hardware.cal.GetChanA(inrange_A);
				dCal = (Calibration)hardware.cal.GetChanB(inrange_B);
			} 
			else 
			{
				cCal = (Calibration)hardware.cal.GetInterleaveChanA(inrange_A);
				dCal = (Calibration)hardware.cal.GetInterleaveChanB(inrange_B);
			}

			// NorriRix hardware programming functions.

			if (ap.InputChannel == eInputChannel.A)
			{
				hardware.FPGA.CHANNEL_B = 0; 
				hardware.ADChip.InputSelect = 0;
			}
			else 
			{
				hardware.FPGA.CHANNEL_B = 1; 
				hardware.ADChip.InputSelect = 1;
			}

			// A Channel Programming
			if (!ap.Interleave)
			{
				hardware.dacs["A_INPUTOFFSET"] = (ushort)(cCal.In_Offset + offset_A);
				hardware.dacs["A_FINEOFFSET"]  = (ushort)(cCal.AD_Offset + adoffset_A);

				if (!ap.ChanParams[0].UsedBGain)
				{
					hardware.FPGA.AGAIN = (byte)cCal.StepGain;
					hardware.dacs["A_FINEGAIN"] = cCal.Gain;
				}
				else
				{
					hardware.FPGA.AGAIN = (byte)ap.ChanParams[0].StepGain;
					hardware.dacs["A_FINEGAIN"] = (ushort)ap.ChanParams[0].FineGain;
				}

				hardware.dacs["B_INPUTOFFSET"] = (ushort)(dCal.In_Offset + offset_B);
				hardware.dacs["B_FINEOFFSET"]  = (ushort)(dCal.AD_Offset + adoffset_B);

				if (!ap.ChanParams[1].UsedBGain)
				{
					hardware.FPGA.BGAIN = (byte)dCal.StepGain;
					hardware.dacs["B_FINEGAIN"] = dCal.Gain;
				}
				else
				{
					hardware.FPGA.BGAIN = (byte)ap.ChanParams[1].StepGain;
					hardware.dacs["B_FINEGAIN"] = (ushort)ap.ChanParams[1].FineGain;
				}
			}
			else
			{
				// Interleave: both A/D halves follow the selected input channel.
				if (ap.InputChannel == eInputChannel.A)
				{
					hardware.dacs["A_INPUTOFFSET"] = (ushort)(cCal.In_Offset + offset_A);
					hardware.dacs["A_FINEOFFSET"]  = (ushort)(cCal.AD_Offset + adoffset_A);
					hardware.dacs["B_FINEOFFSET"]  = (ushort)(cCal.AD_Offset + adoffset_A);

					if (!ap.ChanParams[0].UsedBGain)
					{
						hardware.FPGA.AGAIN = (byte)cCal.StepGain;
						hardware.dacs["A_FINEGAIN"] = cCal.Gain;
						hardware.dacs["B_FINEGAIN"] = cCal.Gain;
					}
					else
					{
						hardware.FPGA.AGAIN = (byte)ap.ChanParams[0].StepGain;
						hardware.dacs["A_FINEGAIN"] = (ushort)ap.ChanParams[0].FineGain;
						hardware.dacs["B_FINEGAIN"] = (ushort)ap.ChanParams[0].FineGain;
					}
				}
				else
				{
					hardware.dacs["B_INPUTOFFSET"] = (ushort)(dCal.In_Offset + offset_B);
					hardware.dacs["B_FINEOFFSET"]  = (ushort)(dCal.AD_Offset + adoffset_B);
					hardware.dacs["A_FINEOFFSET"]  = (ushort)(dCal.AD_Offset + adoffset_B);

					if (!ap.ChanParams[0].UsedBGain)
					{
						hardware.FPGA.BGAIN = (byte)dCal.StepGain;
						hardware.dacs["B_FINEGAIN"] = dCal.Gain;
						hardware.dacs["A_FINEGAIN"] = (ushort)dCal.Gain;
					}
					else
					{
						hardware.FPGA.BGAIN = (byte)ap.ChanParams[0].StepGain;
						hardware.dacs["B_FINEGAIN"] = (ushort)ap.ChanParams[0].FineGain;
						hardware.dacs["A_FINEGAIN"] = (ushort)ap.ChanParams[0].FineGain;
					}
				}

			}
			
			hardware.dacs["BNCTHRESHOLD"] = (ushort)ap.BNCThreshold;
			if (ap.TriggerMode == eTriggerMode.A_Threshold)
			{
				hardware.FPGA.THRESHOLD = (byte)ap.ChanParams[0].SignalThreshold;
			}
			else if (ap.TriggerMode == eTriggerMode.B_Threshold)
			{
				hardware.FPGA.THRESHOLD = (byte)ap.ChanParams[1].SignalThreshold;
			}
			else
			{
				hardware.FPGA.THRESHOLD = (byte)ap.ChanParams[0].SignalThreshold;
			}
		}

		/// <summary>
		/// Takes the EncoderProperties found in the AcqParams object and translates them into FPGA register settings
		/// </summary>
		/// <param name="ap">Validated Acquistion Parameters normally passed to Hardware Create Object wrapper.</param>
		protected virtual void ProgramEncoderParams(AcqParams_AL8xGT ap)
		{
			hardware.FPGA.ENCINC = (ushort)ap.EncTrigger.Increment;
			hardware.FPGA.ENCLLP = (uint)ap.EncTrigger.LowerLimitPosition;
			hardware.FPGA.ENCULP = (uint)ap.EncTrigger.UpperLimitPosition;
      
			switch (ap.EncTrigger.Mode) 
			{
       
				case eEncoderMode.Quadrature:
					hardware.FPGA.ENCSDMODE = 0;
					break;
				case eEncoderMode.StepDirection:
					hardware.FPGA.ENCSDMODE = 1;
					hardware.FPGA.ENCCWMODE = 0;
					break;
        
				case eEncoderMode.CWCCW:
					hardware.FPGA.ENCSDMODE = 1;
					hardware.FPGA.ENCCWMODE = 1;
					break;
        
			}
      
			hardware.FPGA.ENCSELECT = (byte)ap.EncTrigger.Select;
			if (ap.EncTrigger.UpdateDigitalIO)
			{
				hardware.FPGA.ENCLOWDIR = (byte)((ap.EncTrigger.DigitalIO_Dir0)?1:0);
				hardware.FPGA.ENCHIDIR = (byte)((ap.EncTrigger.DigitalIO_Dir1)?1:0);
				hardware.FPGA.ENCDATA = (ushort)ap.EncTrigger.DigitalIO;
			}
      
			if (ap.EncTrigger.EnableDualTrigger)
			{
				hardware.FPGA.ENCHIDIR = 0x01;

				hardware.FPGA.DUALTRIGGERENABLE = 0x01;
				hardware.FPGA.DUALTRIGGERDELAY1 = ap.EncTrigger.DualTriggerDelay1;
				hardware.FPGA.DUALTRIGGERDELAY2 = ap.EncTrigger.DualTriggerDelay2;
				hardware.FPGA.DUALTRIGGERDELAY3 = ap.EncTrigger.DualTriggerDelay3;
				hardware.FPGA.DUALTRIGGERDELAY4 = ap.EncTrigger.DualTriggerDelay4;

			}
			else
			{
				hardware.FPGA.DUALTRIGGERENABLE = 0x00;
			}

			if (ap.TriggerMode == eTriggerMode.Encoder) 
			{
				hardware.FPGA.ENCTRIGEN = 0x01;
			}
			else
			{
				hardware.FPGA.ENCTRIGEN = 0x00;
			}

			if (ap.EncTrigger.ClearCounters)
				hardware.FPGA.ENCCLRCNT = 0x01;
			else
				hardware.FPGA.ENCSLSTART = 0x01;
		}

		/// <summary>
		/// This is hardware interface function that takes in AcqParams structure and programs the hardware through calls to other methods in the hierarchy.
		/// </summary>
		/// <param name="ap">Acq Params to be used to program the hardware.  If edited new ones will need to be retrieved.</param>
		protected virtual void ProgramAcqParams(AcqParams_AL8xGT ap)
		{

			if ((ap.Interleave) && (ap.numChannels == 2))
			{
				throw new exHardware("<ProgramAcqParams> Interleave must have numChannels of 1.");
			}

			CalculateISvars(ap);

			ProgramAcqSection(ap);
			ProgramProcessingSection(ap);
			if (ap.SetAllAcqParameters)
			{
				ProgramChannelParams(ap);
				ProgramEncoderParams(ap);
				hardware.WaitForDACSettle();
			}

		}

		/// <summary>
		/// Validates an AcqParams Object for the currently loaded card.  When more features exist
		/// the sub class will need to make formula decisions based on settings and feature map.
		/// </summary>
		/// <param name="ap">AcquisitionParms object that contains the built and presumeably it is a valid configuration for this board.
		/// This acqparms object may have been handed off as a resource-less copy before this method is called via CopyWithoutResources().</param>
		/// <returns>Returns a deep copy of acquisition parameters that has been tested for proper values.  It will not change
		/// if it is not correct.</returns>
		protected virtual AcqParams_AL8xGT validate(AcqParams_AL8xGT ap)
		{
			AcqParams_AL8xGT ValidAP = (AcqParams_AL8xGT)ap.Clone();
			if (ValidAP.FullWaveFormDownloads > 254)
			{
				throw new exInvalidAcqParam("<AL8xGT.validate> FullWaveFormDownloads must be less than 255");
			}
			
			return ValidAP;
		}

		/// <summary>
		/// Takes the hardware parameters stuiff the PeakDetector and Follower properties to 
		/// pass into its own SP Property as far as the DMA transfer size goes.  Uses
		/// CalcDMASize to determine the number of DMA transfers.
		/// </summary>
		/// <param name="ap">Acq Params to be used for PD Processing.</param>
		/// <returns>The number of bytes needed to transfer the entire PD and or ALN data
		/// back to the user.</returns>
		protected virtual int CalcDMASize(AcqParams_AL8xGT ap, int numTriggers)
		{
			// currently doesn't depend on the AcqParams The AcqParams_AL8xGT Class deduces this value 
			// for each trigger and the hardware object buildsthe dma transfer size client and
			// the hardware levels from calling CalcCounts with the correct value.
			// Therefore for this one we need to calculate some buffer space for 
			// allowing ALN hardware to trail behind the FPGA processor and still
			// be channel-sync'ed (IE Follower0 and Triggertime DWords should be
			// just before the SP space in the returned DMA results.
			int bigone = ap.isDMAWaveformLength + ap.isDMAResultSize;
			int ret = bigone * numTriggers;
			if (ap.FullWaveFormDownloads > 0)
			{
				// compute normal triggers
				int tCount = ap.ProcessedTriggers; // where we are now in the ALN process.
				int BigTriggers = 0;
				for (int i =0; i < numTriggers; i++) // for each trigger at our offset.
				{
					tCount++;
					if (tCount % ap.FullWaveFormDownloads == 0)
					{
						BigTriggers++; // how many trigger are large.	
					}
				}
				// how extra samples (all samples at fwd download over normal download)
				int diff = ap.isDMAFullWaveformLength - ap.isDMAWaveformLength;
				// total the number of extra sample for the big triggers back into the total.
				ret += (BigTriggers * diff);
			}
			return ret;
		}

		/// <summary>
		/// Indicates that this object supports Hardware Averaging.
		/// </summary>
		/// <returns>False if this object, true if it does</returns>
		public virtual bool SupportHWAveraging()
		{
			if(hardware.boardStyle == eBoardStyle.D500)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This method can be used to init the HW averaging objects when needed. (Use SupportHWAveraging
		/// to determine if a board has this internal object).
		/// </summary>
		/// <param name="ValidAP"></param>
		public virtual void InitHWAveraging(AcqParams_AL8xGT ValidAP)
		{
			if (!SupportHWAveraging())
			{
				throw new exHardware("Hardware Averaging is not support on this Board.");
			}
			HWAvgMgr = new HWAvg_8xGT(ValidAP);
		}

		/// <summary>
		/// This method is used to transfer the DMA buffer from FPGA to Client PC
		/// I broke it out so that it is more modular and can be interchanged easier.
		/// </summary>
		/// <param name="ptr"></param>
		/// <param name="size"></param>
		public unsafe void DoDMATransfer(void * ptr, int size)
		{
			hardware.FPGA.MAXDMATFERCNT = size/4;
			hardware.FPGA.DoDMATransferWithSize(ptr, size);
			if(tsDataTrace.TraceVerbose)
			{
				this.LogDataBlock((byte*)ptr,0,size);
			}
		}

		/// <summary>
		/// DMA transfer followed by the averaging of the results that the transfer holds.
		/// </summary>
		public unsafe void DoHWAveragedDMATransfer(void * ptr, int size)
		{
			DoDMATransfer(ptr, size);
			AcqParams_AL8xGT ap = HWAvgMgr.AP;
			HWAvgMgr.doHWAveraging(ptr, ptr, size / (ap.isDMAWaveformLength + ap.isDMAResultSize));
		}

		/// <summary>
		/// Function that given some information, parses out the waveforms. called from the base-class implementation
		/// of ParseReturnData
		/// It can be overridden in any for of a derived class.
		/// </summary>
		/// <param name="data">Byte array that contains all the data.  Easier to process passed in rather than from DMA Buffer.</param>
		/// <param name="Offset">Offset into the DMA buffer for where to start reading.</param>
		/// <param name="Len">Length in samples for each waveform</param>
		/// <param name="GranOff">Number of samples to subtract off for granularity correction, sometimes has to be rolled in here</param>
		/// <param name="r">The result object that is being built.  Add the data to this one. Becomes out.</param>
		/// <param name="ap">AP so that values can be set up correctly in the waveform.</param>
		/// <param name="FullDownload">Flag indicating that this is a full download trigger.  Value set here if so.</param>
		protected virtual void ParseWaveformData(byte[] data, int Offset, int Len, int GranOff, Result r, AcqParams_AL8xGT ap, bool FullDownload)
		{
			byte[] wfm0;
			byte[] wfm1;

			if (ap.numChannels == 1)
			{
				wfm0 = r.Waveforms[0].Data;
				r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
				for (int j = 0; j < Len; j++)
				{
					wfm0[j] = (byte)(data[j + Offset + GranOff]);
				}
			}
			else
			{
				wfm0 = r.Waveforms[0].Data;
				wfm1 = r.Waveforms[1].Data;
				r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
				r.Waveforms[1].DataType = Waveform.eDataType.Signed8Bit;
				for (int j = 0; j < Len; j++)
				{
					
					wfm0[j] = (byte)(data[j * 2 + Offset + GranOff]);
					wfm1[j] = (byte)(data[j * 2 + Offset + GranOff + 1]);
				}
			}

			for (int i = 0; i < r.Waveforms.Length; i++)
			{
				if (FullDownload)
				{
					r.Waveforms[i].FullWaveform = true;
					r.Waveforms[i].WaveformDataStartFromTrigger = ap.AcqStart;
					r.Waveforms[i].FWDExtraSamplesAtStart = ap.WaveformStart;
				}
				else
				{
					r.Waveforms[i].FullWaveform = false;
					r.Waveforms[i].WaveformDataStartFromTrigger = ap.AcqStart + ap.WaveformStart;
					r.Waveforms[i].FWDExtraSamplesAtStart = 0;
				}
			}
		}

		/// <summary>
		/// Allocates the correct Result with waveforms according to the AcqParams resource free copy of what has been validated.
		/// Just to make sure for the user we calculate how much data we should get from the hardware and allocate the right
		/// number of result objects, and the correct number of byte[] buffers in result.waveforms[x].data[y]
		/// </summary>
		/// <param name="ap">AP validated for use by HWObject.  This may or may not be immediately destroyed.  So don't store
		/// structures.  They should have all been resources released on before this hardware object gets the copy.</param>
		/// <returns>Returns a copy of Result that is an inherited from the calling paramter.  Could be a AL8xGTResult? 
		/// We don't currently have Attnenuators on gating anyway so not sure if we
		/// need to extend this one.</returns>
		protected virtual Result BuildNewResult(AcqParams_AL8xGT ap, int WaveformLength, int NumGates)
		{
			if (ap.numChannels == 1)
			{
				return new Result(ap, WaveformLength, 4, NumGates, 1);
			}
			else
			{
                return new Result(ap, WaveformLength, 4, NumGates, 2);
			}
		}

 		/// <summary>
		/// ParseReturnData is used to convert information from the byte[] that is returned to hardware into 
		/// meaningful information for the user in the Result object.
		/// </summary>
		/// <param name="data">This is the DMA buffer whole from the board</param>
		/// <param name="Offset">index marking where in the data this Result should come from</param>
		/// <param name="ap">AP structure that was used for the last acq and is needed to parse out the
		/// return data correctly.</param>
		/// <param name="Overruns">Overruns are added into the result since they are post trigger.  Scale this
		/// with the trigger count to get a number that is meaningful</param>
		/// <param name="SizeOfResult">The return parameter indicating how much data was taken from the data buffer.</param>
		/// <param name="Result">The created waveform is set into this param's memory from the caller who provides this</param>
		/// <returns>The result newly constructed from the one passed into the param size.  It is accurate in both base and
		/// derived clsss land. The SizeOfResult param has the total bytes used from passed in DMA buffer.</returns>
		protected virtual void ParseReturnData(byte[] data, int Offset, 
			AcqParams_AL8xGT ap, int Overruns, 
			out int SizeOfResult, ref Result Result)
		{
			int Size;
			int Marker;
			bool FullDownload; // flag for if we did a full download with this trigger.

			if ((ap.FullWaveFormDownloads > 0) && ((ap.ProcessedTriggers)%(ap.FullWaveFormDownloads) == 0))
			{
				Size = ap.AcqLength;
				Marker = ap.isDMAFullWaveformLength;
				int extraOff = ap.isExtraStartSamples_SR;
				FullDownload = true;
			}
			else
			{	
				Size = ap.WaveformLength;
				Marker = ap.isDMAWaveformLength;
				FullDownload = false;
			}
			int MarkerOffset;

            MarkerOffset = Marker * Constants.NumBytesPerSample + Offset;
            int UIMarker = 0;
            UIMarker = (data[MarkerOffset + 3] << 24);
            UIMarker += (data[MarkerOffset + 2] << 16);
            UIMarker += (data[MarkerOffset + 1] << 8);
            UIMarker += (data[MarkerOffset]);

            if ((UIMarker & 0x00FFFF00) != 0x00447B00)
			{
				SetProfile(eProfileRegister.MarkerError);
				MarkerErrors++;
				int TriggerMarker = (int)(data[MarkerOffset+4+3] << 24);
				TriggerMarker += (int)(data[MarkerOffset+4+2] << 16);
				TriggerMarker += (int)(data[MarkerOffset+4+1] << 8);
				TriggerMarker += (int)(data[MarkerOffset+4]);
				string s = UIMarker.ToString("X8")+" <-> "+
					data[MarkerOffset-4].ToString("X2") + data[MarkerOffset-3].ToString("X2") +
					data[MarkerOffset-2].ToString("X2") + data[MarkerOffset-1].ToString("X2") + " - " +
					data[MarkerOffset+4].ToString("X2") + data[MarkerOffset+5].ToString("X2") +
					data[MarkerOffset+6].ToString("X2") + data[MarkerOffset+7].ToString("X2");
				if (tsMainTrace.TraceError)
				{
					LogMessage(true,s,"Invalid Marker DWord");
					LogMessage(true,"\n"+hardware.FPGA.DumpRegs(true),"Invalid Marker DWord");
					LogAcqParams(ap);
				}
				if (tsDataTrace.TraceInfo)
				{
					LogMessage(true,Offset.ToString(),"Offset=");
					LogMessage(true,MarkerOffset.ToString(),"MDOffset=");
					LogDataBlock(data,0,data.Length);
				}
				else if (tsDataTrace.TraceError)
				{
					LogMessage(true,Offset.ToString(),"Offset=");
					LogMessage(true,MarkerOffset.ToString(),"MDOffset=");
					LogDataBlock(data,Offset, MarkerOffset-Offset+4);
				}
                hardware.FPGA.AENABLE = 0;
                hardware.FPGA.GENABLE = 0;
				throw new exInvalidMarkerDWord(s);
			}

            if ((UIMarker >> 24) > 1)
            {
                hardware.FPGA.LED3 = LedColors.Yellow;
            }

            // The top byte of the marker holds the overrun count.

			if (Result == null || Result.Waveforms[0].Data.Length != Size) 
			{
				SetProfile(eProfileRegister.S1);
				Result = BuildNewResult(ap, Size, NumGatesCache);
			}
			WhichGateCache = 0;

			// Create a temporary reference to speed up survey of results.
			Result o;
			o = Result;

			// set sample rate
			if (ap.Interleave)
			{
				o.SampleRate = ((decimal)(BaseRate*2) * ((decimal)ap.InterpolationFactor))/((decimal)ap.SampleRateDivisor+1);
			}
			else
			{
				o.SampleRate = ((decimal)BaseRate * (decimal)ap.InterpolationFactor)/((decimal)ap.SampleRateDivisor+1);
			}

			// waveform building
            ParseWaveformData(data, Offset, Size, 0, o, ap, FullDownload);

			// return the hardware status dword created by FPGA
			o.Status = UIMarker;
			// return Num Overruns.
			o.NumberOfTriggerOverruns = Overruns;

			int runcosum;
			runcosum = Marker + 4; // index is on marker dword

			// if processing enable
			// read back from FPGA
			if (ap.Processing.Enable)
			{
				if (ap.isExtendedFormat)
				{
					int EncoderValue;
					int High;
					int Low;
					EncoderValue = (data[runcosum+3+Offset] << 24);
					EncoderValue += (data[runcosum+2+Offset] << 16);
					EncoderValue += (data[runcosum+1+Offset] << 8);
					EncoderValue += (data[runcosum+Offset]);
					runcosum += 4;

					High = (data[runcosum+3+Offset] << 24);
					High += (data[runcosum+2+Offset] << 16);
					High += (data[runcosum+1+Offset] << 8);
					High += (data[runcosum+Offset]);
					runcosum += 4;
				
					Low = (data[runcosum+3+Offset] << 24);
					Low += (data[runcosum+2+Offset] << 16);
					Low += (data[runcosum+1+Offset] << 8);
					Low += (data[runcosum+Offset]);
					runcosum += 4;
				
					o.EncoderValue = EncoderValue;
					o.HighTime = High;
					o.LowTime = Low;
				}
				else
				{
					o.EncoderValue = int.MinValue;
					o.HighTime = int.MinValue;
					o.LowTime = int.MinValue;
				}

				ProcessingSetup ps = ap.Processing;
				o.Followers[0].SetData( (uint)((data[runcosum+3+Offset] << 24) + (data[runcosum+2+Offset] << 16) + (data[runcosum+1+Offset] << 8) + (data[runcosum+Offset])));
				o.Followers[1].SetData( (uint)((data[runcosum+7+Offset] << 24) + (data[runcosum+6+Offset] << 16) + (data[runcosum+5+Offset] << 8) + (data[runcosum+4+Offset])));
				o.Followers[2].SetData( (uint)((data[runcosum+11+Offset] << 24) + (data[runcosum+10+Offset] << 16) + (data[runcosum+9+Offset] << 8) + (data[runcosum+8+Offset])));
				o.Followers[3].SetData( (uint)((data[runcosum+15+Offset] << 24) + (data[runcosum+14+Offset] << 16) + (data[runcosum+13+Offset] << 8) + (data[runcosum+12+Offset])));
				if (o.Followers[0].TOF > 0) o.Followers[0].TOF -= ap.GranularityOffset;
				if (o.Followers[1].TOF > 0) o.Followers[1].TOF -= ap.GranularityOffset;
				if (o.Followers[2].TOF > 0) o.Followers[2].TOF -= ap.GranularityOffset;
				if (o.Followers[3].TOF > 0) o.Followers[3].TOF -= ap.GranularityOffset;
				for (int k=0; k<o.Followers.Length; k++) o.Followers[k].Name=ps.Followers[k].GateName;
				
				runcosum += 16;
				// peak detectors
				
				HWGateResult gg = null;
				int Start = 0;

				SetProfile(eProfileRegister.S2);
				int lenPD = ps.PeakDetectors.Length;
				for (int i = 0; i < lenPD; i++)
				{
					
					int lenPDi = ps.PeakDetectors[i].NumberOfEnabledGates;
					for (int j = 0; j < lenPDi; j++)
					{
						for (int k = 0; k < 5; k++)
						{
							GateDataCache[k] = (uint)((data[runcosum + k * 4 + 3+Offset] << 24) + 
								(data[runcosum + k * 4 + 2+Offset] << 16) + 
								(data[runcosum + k * 4 + 1+Offset] << 8) + 
								(data[runcosum + k * 4+Offset]));
						}
						HWGateResult hwg = o.Gates[WhichGateCache];
						if (hwg == null)
						{
							hwg = new HWGateResult(GateDataCache);
						}
						else
						{
							hwg.SetData(GateDataCache);
						}
						hwg.Enabled = true;
						hwg.Name = ps.PeakDetectors[i].Gates[j].GateName;
						hwg.ParentName = ps.PeakDetectors[i].Gates[j].ParentGateName;
						hwg.Channel = ps.PeakDetectors[i].Gates[j].Channel;

						int ToStart = 0;
						if (j == 0)
						{
							switch (ps.PeakDetectors[i].Reference)
							{
								case eReference.FSF1:
									Start = ps.NegativeOffsetDelay;
									if (o.Followers[0].Found) ToStart = o.Followers[0].TOF;
									else ToStart = ps.Followers[0].Offset;
									break;
								case eReference.FSF2:
									Start = ps.NegativeOffsetDelay;
									if (o.Followers[1].Found) ToStart = o.Followers[1].TOF;
									else
									{
										if (ps.Followers[1].Reference == 0)
										{
											if (o.Followers[0].Found) ToStart = o.Followers[0].TOF + ps.Followers[1].Offset;
											else ToStart = ps.Followers[0].Offset + ps.Followers[1].Offset;
										}
										else
										{
											ToStart = ps.Followers[1].Offset;
										}
									}
									break;
								case eReference.FSF3:
									Start = ps.NegativeOffsetDelay;
									if (o.Followers[2].Found) ToStart = o.Followers[2].TOF;
									else ToStart = ps.Followers[2].Offset;
									break;
								case eReference.FSF4:
									Start = ps.NegativeOffsetDelay;
									if (o.Followers[3].Found) ToStart = o.Followers[3].TOF;
									else if (ps.Followers[3].Reference == 0)
									{
										if (o.Followers[2].Found) ToStart = o.Followers[2].TOF + ps.Followers[3].Offset;
										else ToStart = ps.Followers[2].Offset + ps.Followers[3].Offset;
									}
									else
									{
										ToStart = ps.Followers[3].Offset;
									}
									break;
								default:
									Start = 0;
									ToStart = 0;
									break;
							}
							hwg.Start = ps.PeakDetectors[i].Gates[j].Offset + ToStart - Start;
						}
						else // not the first gate
						{
							ToStart = gg.Start + gg.Length;
							hwg.Start = ps.PeakDetectors[i].Gates[j].Offset + ToStart;
						}
						hwg.Length = ps.PeakDetectors[i].Gates[j].Length;
						hwg.Threshold = ps.PeakDetectors[i].Gates[j].Threshold;
						if (hwg.TOFPP > 0) hwg.TOFPP -= ap.GranularityOffset;
						if (hwg.TOFNP > 0) hwg.TOFNP -= ap.GranularityOffset;
						if (hwg.TOFFE > 0) hwg.TOFFE -= ap.GranularityOffset;
						if (hwg.TOFRE > 0) hwg.TOFRE -= ap.GranularityOffset;
						o.Gates[WhichGateCache] = hwg;
						gg = hwg;
						runcosum += Constants.TotalResultsSize;
						WhichGateCache++;
					}
				}
			}
			// Make the  integer that was just read the size that was used from the result here.
			SizeOfResult = runcosum;

            o.BackReference = new object[6];
			o.BackReference[1] = ap;
            if (ap.UseTDC)
            {
                o.BackReference[3] = null;
                o.BackReference[4] = hardware.FPGA.TDCREADDATA & 0x0000FFFF; // tof in TDC counts.
            }
            else
            {
                o.BackReference[3] = null;
                o.BackReference[4] = null;
            }
            
		}

		/// <summary>
		/// Prepares the hardware to go into acquisition mode and collect data.
		/// </summary>
		/// <remarks>This method must be paired with StopCollection</remarks>
		/// <param name="ap">Acquisition Parameters to prepare the board with.</param>
		/// <returns>The accepted and validated structure that was used to initialize the board.</returns>
		public virtual AcqParams_AL8xGT StartCollection(AcqParams_AL8xGT ap)
		{
			LogMessage(tsMainTrace.TraceInfo,"","Start Collection");
			// reset debug lights to black
			hardware.FPGA.LED3 = LedColors.Black;

			AcqParams_AL8xGT ValidAP = validate(ap);
			if(ap.NumberOfResultsToHWAverage>0)
			{
				// Init now if needed.
				InitHWAveraging(ValidAP);
			}

			this.ResultCache = null;

			NumGatesCache = ValidAP.Processing.NumberOfTotalGates; // avoid the overhead later
			hardware.FPGA.AENABLE = 0;
			hardware.FPGA.GENABLE = 0;
			hardware.FPGA.GENCLR = 0x01;
			hardware.FPGA.GENCLR = 0x00;
			hardware.FPGA.FIFOCLR = 0x01;
			hardware.FPGA.FIFOCLR = 0x00;
			hardware.FPGA.PDENABLE = 0;
			hardware.FPGA.FOVERRUN = 0x01;
			hardware.FPGA.AOFOVERFLOW = 1;
			hardware.FPGA.TRANSFERCNT = 0;
			ProgramAcqParams(ValidAP);
			if(tsMainTrace.TraceVerbose)
			{
				this.LogAcqParams(ValidAP);
			}
			hardware.FPGA.SLICEENABLE = (byte)(ap.SliceEnable?1:0);
			hardware.FPGA.SLICECONT = (byte)(ap.SliceContinous?1:0);
			hardware.FPGA.SLICEFIFO = (byte)(ap.SliceFIFO?1:0);
			hardware.FPGA.SLICEFIFOLENGTH = ap.SliceFIFOLength;
			hardware.FPGA.SLICETHRESHOLD = (byte)((ap.SliceThreshold)?1:0);
            hardware.FPGA.SLICETHRESCHAN = ap.SliceThresChan; 
			hardware.FPGA.SLICETHRESPOL = (byte)(ap.SliceThresPol?1:0);
			hardware.FPGA.SLICE_THRESSIZE = ap.SliceThresLength;
			hardware.FPGA.SLICE_WINSTART_1 = ap.SliceWinStart_1;
			hardware.FPGA.SLICE_WINSIZE_1 = ap.SliceWinSize_1;
			hardware.FPGA.SLICE_WINSTART_2 = ap.SliceWinStart_2;
			hardware.FPGA.SLICE_WINSIZE_2 = ap.SliceWinSize_2;
			hardware.FPGA.SLICE_WINSTART_3 = ap.SliceWinStart_3;
			hardware.FPGA.SLICE_WINSIZE_3 = ap.SliceWinSize_3;
			hardware.FPGA.SLICE_WINSTART_4 = ap.SliceWinStart_4;
			ValidAP.ProcessedTriggers = 0;
            hardware.FPGA.TRIGCNT = 0;

			hardware.FPGA.FREEZE = 0;
			hardware.FPGA.GENABLE = 1;
			hardware.FPGA.AENABLE = 1;

			// issue software trigger for internal reprate only
			System.TimeSpan st = new TimeSpan(50);
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (sw.Elapsed < st) ;
			if (ap.TriggerMode == eTriggerMode.InternalRepRate)
			{
				hardware.FPGA.SWTRIG = 1;
			}

			return ValidAP;
		}

		/// <summary>
		/// Once StartCollection has been called by client this routine will move data from the hardware.
		/// </summary>
        public Result[] CollectFreeRunData(AcqParams_AL8xGT ValidAP, int numTriggers)
		{
			if(tsMainTrace.TraceVerbose)
			{
				int TrigCnt = (int)hardware.FPGA.TRIGCNT;
				int numProcessedTrigs = ValidAP.ProcessedTriggers;
				int onBoard = TrigCnt-numProcessedTrigs;
				LogMessage(tsMainTrace.TraceVerbose, string.Format("numTriggers={0}",numTriggers), "Collect Free Run Data");
				LogMessage(true, string.Format("TrigCnt={0}, numProcessedTriggers={1}, OnBoard={2}",TrigCnt,numProcessedTrigs,onBoard), "Trigger Counts");
			}
			if (hardware.FPGA.PCR_OVERTEMP == 1)
			{
				hardware.FPGA.AENABLE = 0;
				hardware.FPGA.GENABLE = 0;
				throw new exHardware("A/D Thermal Protection showing Over Temperature.");
			}
			if (hardware.FPGA.PCR_POWERON == 0)
			{
				hardware.FPGA.AENABLE = 0;
				hardware.FPGA.GENABLE = 0;
				throw new exHardware("A/D Power is Turned Off.");
			}

			int size = CalcDMASize(ValidAP, numTriggers);
			if(tsMainTrace.TraceVerbose)
			{
				LogMessage(tsMainTrace.TraceVerbose, string.Format("SizeofDMA={0}",size), "DMA Size");
			}

			if (cacheDMABuffer.Length < size)
				cacheDMABuffer = new byte[size];
			byte[] TheResults = cacheDMABuffer;
			for (int i = 0; i < size; i++)
				TheResults[i] = 0xAD; // a bogus value we will never see unless hw forgets to writ it.

			if(tsMainTrace.TraceVerbose)
			{
				LogMessage(true, string.Format("\n{0}",hardware.FPGA.DumpRegs(true)), "Register MaxDMATFERCNT Write");
			}
			hardware.FPGA.MAXDMATFERCNT = size/4;

			if(tsMainTrace.TraceVerbose)
			{
				LogMessage(true, string.Format("\n{0}",hardware.FPGA.DumpRegs(true)), "Register Dump Before DMA");
			}

			if ((ValidAP.TriggerMode == eTriggerMode.Software)||(ValidAP.TriggerMode == eTriggerMode.SoftwareSMCOutDisable))
			{
				// This setting kicks us over the time that we need to wait to get a good read on a trigger.
				// We are doing this now because it doesn't appear we have any other way to tell when say
				// internal repetition rate could actually accept the command.
				hardware.FPGA.TIMER = 500000;

				if (hardware.FPGA.PRETRIGGER == 1)
				{
					while(hardware.FPGA.ARM == 0)
					{
						if (hardware.FPGA.TIMER < 0)
						{
							hardware.FPGA.AENABLE = 0;
							hardware.FPGA.GENABLE = 0;
							throw new exHardware("Timeout Waiting for PreTrigger Fill. ARM");
						}
					}
					while(hardware.FPGA.ACS != 0xB)
					{
						if (hardware.FPGA.TIMER < 0) 
						{ 
							hardware.FPGA.AENABLE = 0;
							hardware.FPGA.GENABLE = 0;
							throw new exHardware("Timeout Waiting for PreTrigger Fill. STATUS");
						}
					}
				}

				LogMessage(tsMainTrace.TraceVerbose, "", "SoftwareTrigger");
				hardware.FPGA.SWTRIG = 1;

				// This is for software trigger only
				if (ValidAP.MultiTriggerCount == 0) 
				{
					for (int i = 0; i < numTriggers - 1; i++) 
					{
						hardware.FPGA.TIMER = 50000;
						// sit here and wait until the processing is done, everything depends on it.
						while(hardware.FPGA.TIMER > 0); 
						hardware.FPGA.SWTRIG = 1;
					}
				}
				// end internal trigger only.
			}

			if (hardware.FPGA.PLLSTATUS != 1)
			{
				hardware.FPGA.LED4 = LedColors.Red;
				SignalingPLLError = true;
			}
			else
			{
				if (SignalingPLLError)
				{
					SignalingPLLError = false;
					if (!hardware.extClock)
					{
						hardware.FPGA.LED4 = LedColors.Green;
					}
					else
					{
						hardware.FPGA.LED4 = LedColors.Yellow;
					}
				} 
			}

			try
			{
                // Transfer the buffer
                SetProfile(eProfileRegister.DMAInProgress);

				hardware.FPGA.DoDMATransfer(TheResults);
			}
			catch (Exception e) 
			{

				string temp; 
				temp = hardware.FPGA.DumpRegs(true);
                SetProfile(eProfileRegister.DMATimeout);
				DMATimeouts++;
				hardware.FPGA.LED3 = LedColors.Red;
				if (tsMainTrace.TraceError)
				{
					LogMessage(true, string.Format("\n{0}",hardware.FPGA.DumpRegs(true)), "DMA Timeout");
					LogMessage(true, e.Message, "DMA Timeout exception detail");
				}
				if (tsDataTrace.TraceError)
				{
					LogDataBlock(TheResults,0,TheResults.Length);
				}

				hardware.FPGA.AENABLE = 0;
				hardware.FPGA.GENABLE = 0;

				if (hardware.FPGA.OVERRUNCNT != 0)
				{
					TriggerOverRuns++;
				}
				throw new exDMATimeout(e.Message+"\n"+temp);
			}

            // now any averaging is done within the hardware.
			int numResults = numTriggers;
			if(ValidAP.NumberOfResultsToHWAverage>0)
			{
				numResults = numTriggers / ValidAP.NumberOfResultsToHWAverage;
				unsafe { fixed (byte* p = TheResults) this.HWAvgMgr.doHWAveraging(p,p,numTriggers); }
			}

			if(tsMainTrace.TraceVerbose)
			{
				LogMessage(true, string.Format("\n{0}",hardware.FPGA.DumpRegs(true)), "Register Dump After DMA");
			}
			if(tsDataTrace.TraceVerbose)
			{
				LogDataBlock(TheResults,0,TheResults.Length);
			}

			// odd results that the dma did what it was supposed to.
			SetProfile(eProfileRegister.DMADoneALNProcessing);
            
            // We can't use newresults here because that is the number of results in the DMA transfer
            // however it is still what throws the check for overflows off if we use it.
			int numOverrun = (int)hardware.FPGA.OVERRUNCNT;
            if (numOverrun > 0)
            {
                SetProfile(eProfileRegister.OverRuns);
				TriggerOverRuns++;
            }
            
			int RunCursor = 0;
			int SRC;

			if(this.ResultCache==null || ResultCache.Length != numResults)
			{
				this.ResultCache = new Result[numResults];
			}

			Result[] r = this.ResultCache;
			for (int i = 0; i < numResults; i++)
			{
                // bump the processed trigger count, used for keeping track of huge fwds everywhere.
				// this is at the "last" and the "first" places in a series of fwds
				// it would be better to keep isProcessingFWD In the HW API and not in ap but
				// there is a ResultCache issue that needs to be factored for in.
				ValidAP.ProcessedTriggers++;

				ParseReturnData(TheResults, RunCursor, ValidAP, numOverrun, out SRC, ref r[i]);
				RunCursor += SRC;
			}
            SetProfile(eProfileRegister.ALNDone);
			return r;
		}

		/// <summary>
		/// Stops the Acquisition hardware setup by StartCollection.
		/// </summary>
		public void StopCollection()
		{
			LogMessage(tsMainTrace.TraceInfo,"","Stop Collection");
			hardware.FPGA.AENABLE = 0;
			hardware.FPGA.GENABLE = 0;
			cacheDMABuffer = new byte[0];
		}

		/// <summary>
		/// Aquires data from the hardware using StartCollection, CollectFreeRunData and StopCollection.
		/// </summary>
        public Result[] CollectData(AcqParams_AL8xGT ap, int numTriggers)
		{
			LogMessage(tsMainTrace.TraceVerbose,"","CollectData");
            Result[] r;
            AcqParams_AL8xGT ValidAP = StartCollection(ap);
            r = CollectFreeRunData(ValidAP, numTriggers);
            StopCollection();

			return r;
		}

		/// <summary>
		/// Direct method for pulling data off the FPGA without doing the format and validation step.
		/// </summary>
		/// <param name="data">Buffer to put the raw data in from the DMA transfer</param>
		/// <param name="Amount">The size in bytes the user is requesting be returned</param>
		public virtual void CollectRawData(byte[] data, int Amount)
		{
			LogMessage(tsMainTrace.TraceInfo,"","CollectRawData");

			hardware.FPGA.MAXDMATFERCNT= Amount/4; 

            try
            {
                hardware.FPGA.DoDMATransferWithSize(data, Amount);
            }
			catch
			{
                hardware.FPGA.AENABLE = 0;
                hardware.FPGA.GENABLE = 0;
                throw new exDMATimeout("\n"+hardware.FPGA.DumpRegs(true));
			}
		}

		/// <summary>
		/// Used internally
		/// </summary>
		/// <param name="Amount"></param>
		/// <returns></returns>
		public virtual byte[] CollectRawData(int Amount)
		{
			LogMessage(tsMainTrace.TraceVerbose,"","CollectRawData");

			byte[] data = new byte[Amount];
			CollectRawData(data,data.Length);

			return data;
		}

		/// <summary>
		/// Does the setup of AcqParams and also issues the hardware transfer from FPGA.
		/// Implies HW Averaging. No longer used because it was found not to be stable.
		/// </summary>
		/// <param name="ValidAP"></param>
		/// <param name="numTriggers"></param>
		/// <returns></returns>
		public byte[] CollectFreeRunRawData(AcqParams_AL8xGT ValidAP, int numTriggers)
		{
			int size = CalcDMASize(ValidAP, numTriggers);
			if (cacheDMABuffer.Length < size)
				cacheDMABuffer = new byte[size];
			CollectRawData(cacheDMABuffer, size);
			return cacheDMABuffer;
		}

		/// <summary>
		/// Takes the current reading of the encoder position and resets it to zero.
		/// </summary>
		public void EncTriggerScanLineStart()
		{
			LogMessage(tsMainTrace.TraceInfo,"","EncTriggerScanLineStart");
			hardware.FPGA.ENCSLSTART = 1;
		}
		/// <summary>
		/// Hardware provides a method to bring a software based trigger into the circuit.  It works
		/// and is employed by the hardware if we specify. But this method could also possibly be useful to
		/// the End user if they know what they are doing.  Its cool we have it, don't see the need to abstract it
		/// at this time, haven't found a need to be worried about making it virtual yet.
		/// </summary>
		public void IssueSoftwareTrigger()
		{
			LogMessage(tsMainTrace.TraceInfo,"","IssueSoftwareTrigger");
			hardware.FPGA.SWTRIG = 1;
		}

		/// <summary>
		/// Get Returns the Encoder Current count. You can write a 32bit int to this property too to update
		/// it directly.
		/// </summary>
		public int EncCount
		{
			get
			{
				int arg = (int)hardware.FPGA.ENCCP;
				return arg;
			}
			set
			{
				hardware.FPGA.ENCCP = (uint)value;
			}
		}
		/// <summary>
		/// Clears the encoder counter
		/// </summary>
		public void ClearEncCount()
		{
			hardware.FPGA.ENCCLRCNT = 0x01;
		}

		// Hardware Object Acquisition Method

		/// <summary>
		/// This command sets up FPGA states to read a given profile across the front side of the board.
		/// The MUX Selection has to be in the right spot to read on the trace out headers. This method
		/// is not intended to be manipulated by the end user but it is public.
		/// </summary>
		/// <param name="Val">An exact state that the hardware can set once the FPGA has been programmed for it.</param>
		public void SetProfile(eProfileRegister Val)
		{
			hardware.FPGA.PROFILE = (byte)Val;
		}

		/// <summary>
		/// This routine enables the board to employ a 10Mhz or other external clock.
		/// </summary>
		/// <param name="FrequencyInHz">Frequency the board will clock to from external clock source.</param>
		public void UseExternalClock(long FrequencyInHz)
		{
			hardware.UseExternalClock(highSpeed,FrequencyInHz);
			int count = 10;
			while ((hardware.FPGA.MEMORYLOCK != 1) && (count > 0))
			{
				count--;
				hardware.UseExternalClock(highSpeed,FrequencyInHz);
			}
			if (hardware.FPGA.PLLSTATUS != 1)
			{
				throw new exHardware("After Clock switch, PLL failed to lock,  Check external Clock source and retry Switch.");
			}
			else if (hardware.FPGA.MEMORYLOCK != 1)
			{
				throw new exHardware("After Clock switch, Memory PLL failed to lock.  Retry Switch");
			}
		}
		/// <summary>
		/// This routine enables returning to board from an external clock. (See UseExternalClock)
		/// or returns the board hardware to an interanally driven clock source.
		/// </summary>
		public void UseInternalClock()
		{
			hardware.UseInternalClock(highSpeed);
			int count = 10;
			while ((hardware.FPGA.MEMORYLOCK != 1) && (count > 0))
			{
				count--;
				hardware.UseInternalClock(highSpeed);
			}
			if (hardware.FPGA.PLLSTATUS != 1)
			{
				throw new exHardware("After Clock switch, PLL failed to lock, Retry Switch");
			}
			else if (hardware.FPGA.MEMORYLOCK != 1)
			{
				throw new exHardware("After Clock switch, Memory PLL failed to lock.  Retry Switch");
			}
		}
		/// <summary>
		/// The 3500 Board can not have its demux clocks aligned, this method would if the hardware
		/// has that capability.
		/// </summary>
		public void AlignDeMux()
		{

            // This should see if clocks are aligned or not, in this case they always are
        }

		/// <summary>
		/// Very poor idea, but allows someone to put the board into calibrate more of all offsets to
		/// be delayed versus being adjusted via hardware.
		/// </summary>
		/// <param name="onoff">Turns calibration mode on or off.</param>
		public void CalibrateSignal(bool onoff)
		{
			hardware.FPGA.CALIBRATE = (byte)((onoff) ? 1 : 0);
		}

		/// <summary>
		/// Do not use by end user, should not have been made to make anyone have any usage
		/// for this method, but it was useful adjusting the boards for testability.
		/// </summary>
		/// <param name="A">AVR register value for FPGA to translate into PWM Signal for Channel A</param>
		/// <param name="B">AVR register value for FPGA to translate into PWM Signal for Channel B</param>
		public void SetOffsets(byte A, byte B)
		{
			hardware.FPGA.A_OFFSET = A;
			hardware.FPGA.B_OFFSET = B;
		}

		/// <summary>
		/// Takes two ushorts as parameters that set the delays associated with the IODelay perform on the deMux
		/// data coming from the A/D Converter.
		/// </summary>
		/// <param name="A">IODelay value for Input A as passed to IODelay Control Mux.</param>
		/// <param name="B">IODelay value for Input B as passed to IODelay Control Mux.</param>
		public void SetDelays(ushort A, ushort B)
		{
			hardware.FPGA.IODELAYA = A;
			hardware.FPGA.IODELAYB = B;
		}
		/// <summary>
		/// Takes two ushorts as parameters that set the DAC settings associated with the Gains accomodating
		/// either Channel A input or Channel B input.
		/// </summary>
		/// <param name="A">FineGain DAC value for Input A</param>
		/// <param name="B">FineGain DAC value for Input B</param>
		public void SetGains(ushort A, ushort B)
		{
			hardware.dacs["A_FINEGAIN"] = A;
			hardware.dacs["B_FINEGAIN"] = B;
		}
		/// <summary>
		/// Takes two ushorts as parameters that set the DAC settings associated with the Offsets accomodating
		/// either Channel A input or Channel B input.
		/// </summary>
		/// <param name="A">FineOffset DAC value for Input A</param>
		/// <param name="B">FineOffset DAC value for Input B</param>
		public void SetFOffsets(ushort A, ushort B)
		{
			hardware.dacs["A_FINEOFFSET"] = A;
			hardware.dacs["B_FINEOFFSET"] = B;
		}

		/// <summary>
		/// This method is obsolete or no longer used.  It was replaced by routines that accomodated
		/// the connector difference for 1.0 and 1.5 ghz speed cards.
		/// </summary>
		public void Calibrate()
		{
			Calibration_8xGT c = new Calibration_8xGT(this);
			hardware.FPGA.A_OFFSET = 0;
			hardware.FPGA.B_OFFSET = 0;
			double x = c.Calibrate();
			double temp = x;
			byte tb;
			if (x > 1.0)
			{
				tb = (byte)(x);
				hardware.FPGA.A_OFFSET = tb;
				x = x - tb;
			}
			else if (x < 0.0)
			{
				tb = (byte)(1 - x);
				hardware.FPGA.B_OFFSET = tb;
				x = x + tb;
			}
			
			double period = 216000.0/this.Constants.SamplingRate;
			int cmd = (int)((x - 0.5)*period+0.5);
			if (cmd < 0)
			{
				hardware.FPGA.IODELAYB = (ushort)(-cmd);
			}
			else
			{
				hardware.FPGA.IODELAYA = (ushort)(cmd);
			}
		}
		/// <summary>
		/// This method is obsolete or no longer used because the threading mechanism in the signal source
		/// was too unstable to do this during the receive of data.
		/// </summary>
		/// <returns></returns>
		public double ReturnPhase()
		{
			Calibration_8xGT c = new Calibration_8xGT(this);

			return c.ReturnPhase();
		}

		/// <summary>
		/// Provides information from the PIC microcontroller that monitors ADC Temperature.
		/// Internal Temp 0-6 deg C, External between 25-34 deg C
		/// </summary>
		public int ADCTemperature
		{
			get
			{
				return hardware.TempMonitorADC.Ext_Temp;
			}
		}
		/// <summary>
		/// Provides information from the PIC microcontroller that monitors FPGA Temperature
		/// Internal Temp 0-6 deg C, External between 25-34 deg C
		/// </summary>
		public int FPGATemperature
		{
			get
			{
				return hardware.TempMonitorFPGA.Ext_Temp;
			}
		}

		/// <summary>
		/// This was used when production was building boards and only it should use this one
		/// consider isolating this and renaming appropriately.  It is used for calibrating errors
		/// in the Offset setting for the A/D DACs being slightly off internally.
		/// </summary>
		/// <param name="A_DAC">DAC Channel to adjust test samples</param>
		/// <param name="B_DAC">Companion DAC (not used) just makes so the same calibration can occur 
		/// for both +5 and -5 DACs on different channels.> </param>
		public void Adjustoffsets(string A_DAC, string B_DAC)
		{
			cal8xgt.AdjustOffsets(A_DAC, B_DAC, -0.5);
		}
		/// <summary>
		/// This was used when production was building boards and only it should use this one
		/// consider isolating this and renaming appropriately.  It is used for calibrating errors
		/// in the Offset setting for the A/D DACs being slightly off internally.
		/// </summary>
		/// <param name="DAC">DAC offset to calibrate.</param>
		public void Adjustoffsets(string DAC)
		{
			cal8xgt.AdjustOffsets(DAC, -0.5);
		}
        /// <summary>
        /// This method is used in manufacturing to calibrate the gain.
        /// </summary>
        public void AdjustGain()
        {
            cal8xgt.AdjustGain();
        }

        /// <summary>
        /// Similair to the Adjust All Method this one allows Gain Adjustment for A or B
        /// input channels separatley
        /// </summary>
        /// <param name="IsChannelA"></param>
        public void AdjustGain(bool IsChannelA)
        {
            cal8xgt.AdjustGain(IsChannelA);
        }

		/// <summary>
		/// This routine clears the counters that log Firmware states such as TimeOuts, TriggerOverFlows and MarkerErrors.
		/// </summary>
		public void ClearDiagCounters()
		{
            DMATimeouts = 0;
            MarkerErrors = 0;
			TriggerOverRuns = 0;
		}

		/// <summary>
		/// For developer purposes only
		/// </summary>
		/// <param name="type"></param>
		public void DiagFunction(int type)
		{
			if (type > 0 && hardware.FPGA.AENABLE == 1)
			{
				throw new ApplicationException("Can't Use DiagFunction with Acquisition Enabled");
			}
			switch (type)
			{
				case 0:
					ClearDiagCounters();
					break;
				case 1:
					// hold memory in reset
					hardware.FPGA.MEMORYEN = 0;
					hardware.FPGA.PCR_MRESET = 0x01;
					int count = 0;
					int countmax = 50000;
					hardware.FPGA.PCR_MRESET = 0x00;
					count = 0;
					hardware.FPGA.TIMER = 50000; // was inside of while loop.
					while ((hardware.FPGA.TIMER > -1) && (count < countmax))
					{
						count++;
					}
					hardware.FPGA.MEMORYEN = 0x01;
					count = 0;
					while ((hardware.FPGA.MEMORYREADY == 0) && (count < countmax))
					{
						count++;
					}
					break;
				case 2:
					hardware.FPGA.MEMPLLRST = 0x01;
					hardware.FPGA.MEMPLLRST = 0x00;
					break;
				case 3:
					hardware.FPGA.RXPLLRST = 0x01;
					hardware.FPGA.RXPLLRST = 0x00;
					break;
				case 4:
					hardware.FPGA.PLLCHIPENABLE = 0x00;
					hardware.FPGA.SELECT_3G = (byte)(highSpeed?0x01:0x00);
					hardware.FPGA.PLLCHIPENABLE = 0x01;
					hardware.ProgrammPLLLoop(hardware.boardStyle,5000000);
					break;
				case 5:
					hardware = new HW_8xGT(boardNumber,true,false);
					break;
				case 6:
					hardware.FPGA.ADSYNC = 1;
					break;
				case 7:
					hardware.DiagGP2();
					break;
				case 8:
					// This dismisses the one-time static calibration at creation time and does it again.
					PlayWithTDC();
					break;
				case 9:
					hardware.DiagADC08();
					break;
			}
		}


        #region TDC GP2 Implementation

		/// <summary>
		/// All NorriRix Boards contain the ability to measure triggers accurately on board with a
		/// Time to Digital Converter. This Object StartTDC will start a reading and then it
		/// can be retrieved further along with this object using CheckTDC and ReadTDC.
		/// </summary>
		public void StartTDC()
		{
			if (!TDCCalibrated)
			{
				hardware.gp2.WriteRegister(0,0x00000650);
				hardware.gp2.WriteRegister(1,0x00014140);
				hardware.gp2.WriteRegister(2,0x00200000);
				hardware.gp2.WriteRegister(3,0x00200000);
				hardware.gp2.WriteRegister(4,0x00200000);
				hardware.gp2.WriteRegister(5,0x00080000);
			}
			else
			{
				hardware.gp2.WriteRegister(0,0x00000660);
				hardware.gp2.WriteRegister(1,0x00014140);
				hardware.gp2.WriteRegister(2,0x00E00000);
				hardware.gp2.WriteRegister(3,0x00200000);
				hardware.gp2.WriteRegister(4,0x00200000);
				hardware.gp2.WriteRegister(5,0x00080000);
			}
			hardware.gp2.Init();
		}

		/// <summary>
		/// This method does not setup the TDCLookUpTableLoads so that the TOFs that are read back
		/// are not useful. for use in measuring trigger counts in sky jumper and measure timing locks.
		/// </summary>
		public void StartTDC_Only()
		{
			// Non Calibrating version is 0x00
			hardware.gp2.WriteRegister(0,0x00000650);
			hardware.gp2.WriteRegister(1,0x0001C100);
			hardware.gp2.WriteRegister(2,0x00200000);
			hardware.gp2.WriteRegister(3,0x00380000);
			hardware.gp2.WriteRegister(4,0x00200000);
			hardware.gp2.WriteRegister(5,0x00080000);
			hardware.gp2.Init();
		}

		/// <summary>
		/// This method reads back the TDC Results.  This routine is only to be used if this board
		/// is checked to see if it is TDCCalibrated = false and is also not running in a free run
		/// mode such as Software triggered, or Internal Repetition Rate. If this condition is
		/// not met, This method will be very slow as it will have to transfer the result itself.
		/// Check out GetTDCResult(bool) with the parameter being true.
		/// </summary>
		/// <seealso cref="GetTDCResult(bool)"/>
		/// <returns>This method returns a string formatted to three decimal places without
		/// any exponential notation.( 10.199ns ) 
		/// Please do any calculations or operations on the value that you would like before
		/// this step on the double floating point instead of the string.</returns>
		public string ReadTDCResult()
		{
			bool result = false;
			result = ((hardware.gp2.Status & 0x20) > 0) ? true : false;
			if (!TDCCalibrated)
			{
				hardware.gp2.WriteRegister(1,0x00060000);
				hardware.gp2.WaitForInterrupt();
				hardware.gp2.WriteRegister(1,0x00070000);
				hardware.gp2.WaitForInterrupt();
				uint r0 = hardware.gp2.ReadRegister(0) >> 16; // get count of clock cycles for
				uint r1 = hardware.gp2.ReadRegister(1) >> 16; // get count of clock cycles for
				uint r2 = hardware.gp2.ReadRegister(2) >> 16;
				int r12 = (int)(2*r1 - r2);
				ushort resReg = (ushort)(hardware.gp2.ReadRegister(4));
				if ((resReg & 0x08) == 0x08)
				{
					double A250 =  (double)250 / (r2-r1);
					double d = (double)r0 * A250;
					if (d < Tmin)
					{
						Tmin = d;
					}
					if (d > Tmax)
					{
						Tmax = d;
					}

					return string.Format("{0:F3}", d);
				}
				else
				{
					return "No Result";
				}
			}
			else // TDCCalibrated True.
			{
				ushort resReg = (ushort)(hardware.gp2.ReadRegister(4));
				if ((resReg & 0x08) == 0x08)
				{
					// Single Shot We just look at the result if its there.
					uint resVal = (uint)(hardware.gp2.ReadRegister(0));
					double res = (double)resVal/65536.0;
					double d = (double)res * 250.0;
					if (d < Tmin)
					{
						Tmin = d;
					}
					if (d > Tmax)
					{
						Tmax = d;
					}
					return string.Format("{0:F3}", d);
				}
				else
				{
					return "No Result";
				}
			}
		}

		/// <summary>
		/// This method returns the result of a TDCResult from the FPGA that was just read.  No Error
		/// checking is performed beforehand.  Make sure that the TDC has settled before calling this method.
		/// During valid use this method is called internally on an asynchronous trigger event . . .
		/// </summary>
		/// <param name="transfer">Set to true if calling start
		/// TDC and not waiting. This allows the method hardware to 
		/// automatically go obtain a TDC measurement from 
		/// the TDCGP2.</param>
		/// <returns>Returns the TDCOffset.</returns>
		public double GetTDCResult(bool transfer)
		{
			if (!TDCCalibrated)
			{
				if (transfer)
				{
					hardware.gp2.WriteRegister(1,0x00060000);
					hardware.gp2.WaitForInterrupt();
					hardware.gp2.WriteRegister(1,0x00070000);
					hardware.gp2.WaitForInterrupt();
				}
				uint r0 = hardware.gp2.ReadRegister(0);
				return (double)r0;
			}
			else
			{
				ushort resReg = (ushort)(hardware.gp2.ReadRegister(4));
				if ((resReg & 0x08) == 0x08)
				{
					uint resVal = (uint)(hardware.gp2.ReadRegister(0));
					double res = (double)resVal/65536.0;
					double d = (double)res * 250.0;
					return d;
				}
				else
				{
					return 0.0;
				}
			}
		}
		/// <summary>
		/// This method reads back the TDC register value from the FPGA.  This likely will not be
		/// used by anyone else; This is a formatted text representation of the register val read.
		/// </summary>
		/// <returns></returns>
		public string ReadTDC()
		{
			string ret = "";
			ret += string.Format("Status = 0x{0:X2} ",hardware.gp2.Status);
			ret += string.Format("R0 = 0x{0:X8} ",hardware.gp2.ReadRegister(0));
			ret += string.Format("R1 = 0x{0:X8} ",hardware.gp2.ReadRegister(1));
			ret += string.Format("R2 = 0x{0:X8} ",hardware.gp2.ReadRegister(2));
			ret += string.Format("R3 = 0x{0:X8} ",hardware.gp2.ReadRegister(3));
			ret += string.Format("R4 = 0x{0:X4} ",hardware.gp2.ReadRegister(4));
			ret += string.Format("R5 = 0x{0:X2} ",hardware.gp2.ReadRegister(5));
            return ret;
		}

		/// <summary>
		/// Defined for test purposes only.
		/// </summary>
		/// <returns></returns>
		public string PlayWithTDC()
		{
			string s = "";
			CalibrateTDCRange();
			return s;
		}

		/// <summary>
		/// During use of the TDC this method will clear the max and min registers on the FPGA which
		/// are not likely to be used by any other object.  Can do this before a hardware acquisition
		/// to "reinitialize" for the next acquisition.
		/// </summary>
		public void ClearTDCMinMax()
		{
			hardware.FPGA.TDCMIN = 0xffff;
			hardware.FPGA.TDCMAX = 0x0000;
		}
    #endregion

        #region Logging Helpers
        /// <summary>
        /// (Tracing)LogMessage is a wrapper that puts a prefix like 
        /// AL8xGT:Verbose:Dday mmm dd yy: hh:mm:ss.mma-->Message
        /// as the log with the "Verbose"
        /// replaced with Info, Error and Warning for the other tracing switches equivalents
        /// </summary>
        /// <param name="Log">flag indicating whether this message should really be logged or not.</param>
        /// <param name="Message">This is what will appear after the --> of the trace.</param>
        /// <param name="Title">This is what will appear after the date time stamp in parens.</param>
        protected void LogMessage(bool Log, string Message, string Title)
        {
            if (Log)
            {
                Trace.WriteLine(Message,
                    string.Format("{0}:{1}", DateTime.Now.ToString(), Title));
            }
        }

        /// <summary>
        /// This method logs a serialized AcqParams object to trace outs for logging and debugging
        /// into files through dbgView.exe.
        /// </summary>
        /// <param name="ap">AcqParams_AL8xGT structure to log</param>
        protected void LogAcqParams(AcqParams_AL8xGT ap)
        {
            MemoryStream ms = new MemoryStream();
            SoapFormatter fmt = new SoapFormatter();
            fmt.Serialize(ms, ap);
            byte[] b = ms.ToArray();
            ms.Close();

            // The important thing is that this SOAP Serilization is that there are no bytes with 00. SOAP will not serialize nulls.
            char[] c = new char[b.Length];
            for (int i = 0; i < c.Length; i++) c[i] = (char)b[i];
            string s = new string(c);

            Trace.Write(s,
                string.Format("{0}:{1}\n",DateTime.Now.ToString(),"AcqParams"));
        }

        /// <summary>
        /// LogDataBlock creates a data dump with pointer dereference math in an unsafe block pointing to a byte array.  Pointer
        /// is not checked for valid address but start is referenced from the primitive array pointer.
        /// The format is 16 bytes up to 256 lines.  Spaced at 8 bytes with a - character.
        /// </summary>
        /// <param name="data">Pointer to an array of bytes.</param>
        /// <param name="start">start location to from by dereferencing [].</param>
        /// <param name="length">length to read</param>
        unsafe protected void LogDataBlock(byte * data, int start, int length)
        {
            Trace.WriteLine(string.Format("Start={0}, Length={1}", start, length), "DataBlock");
            string dump = "000000: ";
            for (int line = 0; line < length; line++)
            {
                dump += data[line + start].ToString("X2") + " ";
                if ((line + 1) % 8 == 0 && (line + 1) % 16 != 0)
                    dump += "- ";
                if ((line + 1) % 16 == 0)
                {
                    Trace.WriteLine(dump, "Data Dump");
                    dump = (line + 1).ToString("X6") + ": ";
                }
            }
            if (length % 16 != 0)
                Trace.WriteLine(dump, "Data Dump");

        }

        /// <summary>
        /// LogDataBlock acts the same but provides a formatting method to log otherwise unavailable buffers to disk.
        /// </summary>
        /// <param name="data">The buffer to log</param>
        /// <param name="start">Optionally you can provide an offset into the buffer</param>
        /// <param name="length">Optionally you can provide a limit to the end of the buffer you want dumped to disk</param>
        protected void LogDataBlock(byte[] data, int start, int length)
        {
            Trace.WriteLine(string.Format("Start={0}, Length={1}", start, length), "DataBlock");
            string dump = "000000: ";
            for (int line = 0; line < length; line++)
            {
                dump += data[line + start].ToString("X2") + " ";
                if ((line + 1) % 8 == 0 && (line + 1) % 16 != 0)
                    dump += "- ";
                if ((line + 1) % 16 == 0)
                {
                    Trace.WriteLine(dump, "Data Dump");
                    dump = (line + 1).ToString("X6") + ": ";
                }
            }
            if (length % 16 != 0)
                Trace.WriteLine(dump, "Data Dump");

        }
        /// <summary>
        /// This method logs the trace switch settings
        /// </summary>
        public void DisplayLogLevels()
        {
			if (tsMainTrace.TraceVerbose) 
			{
				LogMessage(true, "Verbose", "tsMainTrace");
			}
			else if (tsMainTrace.TraceInfo) 
			{
				LogMessage(true, "Info", "tsMainTrace");
			}
			else if (tsMainTrace.TraceWarning) 
			{
				LogMessage(true, "Warning", "tsMainTrace");
			}
			else if (tsMainTrace.TraceError) 
			{
				LogMessage(true, "Error", "tsMainTrace");
			}
			if (tsDataTrace.TraceVerbose) 
			{
				LogMessage(true, "Verbose", "tsDataTrace");
			}
			else if (tsDataTrace.TraceInfo) 
			{
				LogMessage(true, "Info", "tsDataTrace");
			}
			else if (tsDataTrace.TraceWarning) 
			{
				LogMessage(true, "Warning", "tsDataTrace");
			}
			else if (tsDataTrace.TraceError) 
			{
				LogMessage(true, "Error", "tsDataTrace");
			}
        }
        #endregion

        #region TimeToMeasure Triggering Helpers

        /// <summary>
        /// This method is used internally by ALN_Hardware but it can be used by the user if a
        /// custom lookup table is needed (most of the time it wont be).
        /// </summary>
        /// <param name="data">Array to upload to the Block Ram in the FPGA.</param>
        protected void LoadPositioningLUT(uint[] data)
        {
            if (data.Length != hardware.FPGA.TDCLUTSIZE) throw new System.ApplicationException("Wrong size of data for TDC lookup table load, expected size: " + hardware.FPGA.TDCLUTSIZE.ToString());

            hardware.gp2.WaitBusy(false);

            hardware.FPGA.TDCCONTROL &= 0xFE;
            hardware.FPGA.TDCCONTROL |= 0x01;
            for (int i = 0; i < data.Length; i++)
            {
                hardware.FPGA.TDCLUTLOAD = (byte)data[i];
            }
            hardware.FPGA.TDCCONTROL &= 0xFE;
        }

        /// <summary>
        /// This method will build a Lookup table for the FPGA to use in order to determine
        /// the A/D Clock offset that a signal should register on.  This method is also called one
        /// time for each HW Create call during CalibrateTDCRanges.  This method is used
        /// by LoadPositioningLUT and CalibrateTDCRange.
        /// </summary>
        /// <param name="min">The minimum value gotten from the TDCGP2 circuit.</param>
        /// <param name="max">the maximum value gotten from the TDCGP2 circuit.</param>
        /// <param name="BinSize">This is the smallest offset the TDC can measure defined
        /// by the current sample rate and the TDCGP2's measurement capabilities.</param>
        /// <returns>Returns an array of unsigned 32 bit integers that is compatible with LoadPositioningLUT.
        /// </returns>
        private uint[] BuildTDCTable(ushort min, ushort max, decimal BinSize)
        {
            if (min >= max) throw new System.ApplicationException("Invalid min and max during call to BuildTDCTable");

            // The hardware is currently organized to clock off the datardy signal from the AD Chip.  Therefore if used 
            // i245 requires 10 test cases to see if the operations are valid relative this clock:
            // -1, 0, +1, +2, +3, +4, +5, +6, +7, +8 (AD Chip Clock Tics (even though its a delay no signalR36 signal is half the ad clock.))
            // So if the TOF For the board is "60" which is between 50 and 70, then the following cases should occur.
            // -1: 40--50
            //  0: 50-60
            // +1: 60-70
            // +2: 70-80
            // etc.
            // Because a negative value cannot be a true offset isDefined, only +1-0=1 and -1 comprise the delay. This reduces
            // the the possibilities to eight cases.
            //
            // However at a 1Ghz clockrate there are about 37 TDC clocks per 250ns if we use the 0.25ns setting
            // 
            // That leads to the realization that there are 37 distinct TDC clock segments available per clock and there are only
            // 8 available ad clocks to capture the signal.  With 37 segments that leaves 37*8=296 offsets that need to be positioned
            // into the LUT.  296 > 256 (512 for SpeedGT).  
            //
            // What is done to further divide the signals up is to predict the relative size of the segment versus the size of the amount of
            // total table space on the FPGA.  If that is bigger then the table space is split
            // across the three 37 unit segments that are possible first.  Then if there is space remaining, the remaining
            // data which has already been generically calibrated to these elements on the board.
            // 
            // The Lookuptable is a 9 bit storage that contains 4 bits of cycle count (CLockDelay in this object), and 
            // 5 bits of time info (Milisegment in this object).
            // The 4 bits of cycle count should be between -1 and 5 in the reference example.
            // The 5 bits of time info should be between 0 and 31 in this example.

            uint[] ret = new uint[hardware.FPGA.TDCLUTSIZE];
            int[] LowerBndr = new int[17];
            decimal CellSize = ((decimal)1000000 / (((decimal)2 * BinSize * (decimal)this.SampleRate)));

            if (CellSize > ((decimal)hardware.FPGA.TDCLUTSIZE / 17)) throw new System.ApplicationException("Trigger positioning bin size reported by TDC-GP2 exceeds limit");

            LowerBndr[8] = (max + min) / 2;
            LowerBndr[0] = LowerBndr[8] - (hardware.FPGA.TDCLUTSIZE / 2);
            LowerBndr[16] = LowerBndr[0] + hardware.FPGA.TDCLUTSIZE - 1;

            for (int i = 7; i > 0; i--)
            {
                LowerBndr[i] = (int)((decimal)LowerBndr[8] - CellSize * (8 - i) + (decimal)0.5);
            }

            for (int i = 9; i < 16; i++)
            {
                LowerBndr[i] = (int)((decimal)LowerBndr[8] + CellSize * (i - 8) + (decimal)0.5);
            }

            ret[(LowerBndr[0] % hardware.FPGA.TDCLUTSIZE)] = 0x0000000F;

            for (int i = 0; i < 16; i++)
            {
                for (int j = LowerBndr[i] + 1; j <= LowerBndr[i + 1]; j++)
                {
                    ret[(j % hardware.FPGA.TDCLUTSIZE)] = (uint)(15 - i);
                }
            }
            return ret;
        }

        /// <summary>
        /// Measures the range of TDC readings and loads the trigger positioning lookup table from it.
        /// </summary>
        protected void CalibrateTDCRange()
        {
            try
            {
                hardware.gp2.SetAutomaticMode(false);
                decimal bs = hardware.gp2.GetBinSize();

                StartTDC_Only();
                hardware.gp2.SetAutomaticMode(true);

                hardware.FPGA.AENABLE = 0;
                hardware.FPGA.GENABLE = 0;
                hardware.FPGA.GENCLR = 0x01;
                hardware.FPGA.GENCLR = 0x00;
                hardware.FPGA.FIFOCLR = 0x01;
                hardware.FPGA.FIFOCLR = 0x00;
                hardware.FPGA.PDENABLE = 0;
                hardware.FPGA.FOVERRUN = 0x01;
                hardware.FPGA.WDEC = 0;
                hardware.FPGA.PRETRIGGER = 0;
                hardware.FPGA.ACQLEN = 100;
                hardware.FPGA.CACQLEN = 3;
                hardware.FPGA.FPOSTDELAY = 0;
                hardware.FPGA.CPOSTDELAY = 0x00;
                hardware.FPGA.NUMWF = 10000;
                hardware.FPGA.BNCSRC = 0;
                hardware.FPGA.SMCSRC = 0;
                hardware.FPGA.TRIGSRC = 7;
                ClearTDCMinMax();

                hardware.FPGA.AENABLE = 1;
                hardware.FPGA.TIMER = 2500000;
                while (hardware.FPGA.TIMER > -1) { ; }

                hardware.FPGA.AENABLE = 0;

                hardware.gp2.SetAutomaticMode(false);
                ushort min = hardware.FPGA.TDCMIN;
                ushort max = hardware.FPGA.TDCMAX;

                uint[] table = this.BuildTDCTable(min, max, bs);
                this.LoadPositioningLUT(table);

                this.StartTDC_Only();

                hardware.FPGA.TDCCONTROL &= 0xFD;

                hardware.gp2.SetAutomaticMode(true);
            }
            catch
            {
                hardware.gp2.SetAutomaticMode(false);
                hardware.FPGA.TDCCONTROL &= 0xFD;
                throw;
            }
        }
        #endregion
    }
}
