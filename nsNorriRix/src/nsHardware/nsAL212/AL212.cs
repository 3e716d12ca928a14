using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;


namespace nsNorriRix.nsHardware.nsAL212
{
	/// <summary>
	/// Class to provide an interface to the Hardware for the AL12250 and AL12200
	/// </summary>
	public class AL212 : IALBoard, nsNorriRix.nsHardware.SupportHW.IProcessingCaps
	{
		#region Trace Switches 

		/// <summary>
		/// Trace Switch for General Tracing
		/// </summary>
		public TraceSwitch tsMainTrace = new TraceSwitch("ALNHardware", "ALN Hardware");

		/// <summary>
		/// Trace Switch for Tracing often
		/// Tracing for:
		///		All Dump Routines
		///		Dump Data Blocks
		/// </summary>
		public TraceSwitch tsDataTrace = new TraceSwitch("ALNHardwareData", "ALN Hardware Data");

		/// <summary>
		/// Internal Method to Tracing
		/// </summary>
		/// <param name="Log"></param>
		/// <param name="Message"></param>
		/// <param name="Title"></param>
		protected void LogMessage (bool Log, string Message, string Title)
		{
			if (Log)
			{
                Trace.WriteLine(Message, string.Format("{0}:{1}", DateTime.Now.ToString(), Title));			
			}
		}

		/// <summary>
		/// Internal Method to Dump The AcqParams Structure as SOAP XML
		/// </summary>
		/// <param name="ap">The AcqParams Structure</param>
		protected void LogAcqParams(AcqParams_AL212 ap)
		{
			MemoryStream stream = new MemoryStream();
			SoapFormatter formatter = new SoapFormatter();
			formatter.Serialize(stream, ap);
			byte[] data = stream.ToArray();
			stream.Close();
			char[] cdata = new char[data.Length];
			for (int i=0; i<cdata.Length; i++)
			{
				cdata[i] = (char)data[i];
			}
			string sdata = new string(cdata);
			Trace.Write(sdata, string.Format("{0}:{1}\n", DateTime.Now.ToString(), "AcqParams"));
		}

		/// <summary>
		/// Internal Method to Dump A Block of Data as Hex
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <param name="length"></param>
		protected void LogDataBlock(byte[] data, int start, int length)
		{
			Trace.WriteLine(string.Format("Start={0}, Length={1}", start, length), "DataBlock");
			String DumpString = "000000: ";
			for(int i=0; i<length; i++)
			{
				DumpString=DumpString+data[i+start].ToString("X2")+ " ";
				if (((i+1) % 8 == 0)&&((i+1)%16 != 0))
				{
					DumpString += "- ";
				}
				if((i+1)%16==0)
				{
					Trace.WriteLine(DumpString, "Data Dump");
					DumpString=(i+1).ToString("X6")+": ";
				}
			}
			if (length % 16 != 0)
			{
				Trace.WriteLine(DumpString, "Data Dump");
			}
		}

		/// <summary>
		/// Method to decode the current trace settings and update the tracelevels
		/// </summary>
		public void DisplayLogLevels()
		{
			// Main Switch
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

		#region Constructors
		/// <summary>
		/// Constructor to create an AL12x00 Object
		/// Uses DeviceID to Find the Board using userEEPROM Serial Number
		/// </summary>
		public AL212() : this(0,true)
		{

		}

		/// <summary>
		/// Class to create an AL12x00 Object
		/// Uses DeviceID to Find the Board using userEEPROM Serial Number
		/// </summary>
		/// <param name="BoardNumber">Serial Number of the Board</param>
		public AL212 (long BoardNumber) : this(BoardNumber,true)
		{

		}
		
		/// <summary>
		/// Class to create an AL12x00 Object
		/// Uses DeviceID to Find the Board using userEEPROM Serial Number
		/// </summary>
		/// <param name="BoardNumber">Serial Number of the Board</param>
		/// <param name="LoadRBF">Whether or Not to Load the FPGA</param>
		public AL212(long BoardNumber, bool LoadRBF) : this(BoardNumber, LoadRBF, eBaseRate_AL212.Default)
		{
		}

		/// <summary>
		/// Class to create an AL12x00 Object
		/// Uses DeviceID to Find the Board using userEEPROM Serial Number
		/// </summary>
		/// <param name="BoardNumber">Serial Number of the Board</param>
		/// <param name="rate">Base Rate to use for the AL212</param>
		public AL212(long BoardNumber, eBaseRate_AL212 rate): this(BoardNumber, true, rate)
		{
		}
		/// <summary>
		/// Class to create an AL12x00 Object
		/// </summary>
		/// <param name="BoardNumber">Serial Number of the Board</param>
		/// <param name="LoadRBF">Whether or Not to Load the FPGA</param>
		/// <param name="rate">Base Rate to use for the AL212</param>
		public AL212(long BoardNumber, bool LoadRBF, eBaseRate_AL212 rate)
		{
			CreateHardware(BoardNumber, LoadRBF, rate);
			CreateConstants();
			LogMessage(tsMainTrace.TraceInfo, Diagnostics, "Diagnostics");
		}

		/// <summary>
		/// Override to Create a phsically different Hardware Type
		/// </summary>
		protected virtual void CreateHardware(long BoardNumber, bool LoadRBF, eBaseRate_AL212 rate)
		{
			LogMessage(tsMainTrace.TraceInfo, string.Format("Board {0}", BoardNumber), "Creating 12200");
			DisplayLogLevels();
			hardware = new HW_212(BoardNumber, LoadRBF, rate);
		}

		/// <summary>
		/// Override to Create a subtly different Constant Type
		/// </summary>
		protected virtual void CreateConstants()
		{
			Constants = new Constants_AL212();
			uint mem = (uint)Math.Pow(2.0, (double)hardware.userEEPROM.Data[15]);
			if (mem>0x08000000)
			{
				Constants.SetAmountOfMemory(mem);
			}
		}

		/// <summary>
		/// Class exposing Hardware Class Functionality
		/// </summary>
		public HW_212 hardware;

		/// <summary>
		/// Class exposing Constants Functionality
		/// </summary>
		public Constants_AL212 Constants;

		/// <summary>
		/// Class for Board Level Constants
		/// </summary>
		public class Constants_AL212
		{
			/// <summary>
			/// Backing value for the Amount of Memory
			/// </summary>
			private int realAmountofMemory = 524288;

			/// <summary>
			/// Amount of Memory on the Board
			/// </summary>
			public virtual int AmountOfMemory
			{
				get {return realAmountofMemory;}
			}

			/// <summary>
			/// Set Amount of memory
			/// </summary>
			/// <param name="Amount"></param>
			public void SetAmountOfMemory(uint Amount)
			{
				int newAmount = (int)(Amount / 256);
				realAmountofMemory = newAmount;
			}

			/// <summary>
			/// Number of samples to buffer from Trigger Point.
			/// When this is reached in Acq, it is treated as the Trigger Point
			/// Samples are then collected from Ignition point for Acqlength
			/// </summary>
			public virtual int PrePostBoundary_AR
			{
				get {return 130;}
			}

			/// <summary>
			/// Adjust Length to Fix Alignment of the Buffers with Actual Trigger Point.
			/// </summary>
			public virtual int ALengthCorrection_AR
			{
				get {return -2;}
			}

			/// <summary>
			/// Adjust Length to Fix Alignment of the Buffers with Actual Trigger Point.
			/// </summary>
			public virtual int WFLengthCorrection_SR
			{
				get {return 0;}
			}

			/// <summary>
			/// Number of Bytes per sample Read by the hardware
			/// </summary>
			public virtual int NumBytesPerSample
			{
				get {return 2;}
			}

			/// <summary>
			/// Number of samples in a Dword
			/// </summary>
			public virtual int SamplesPerDWord
			{
				get {return 2;}
			}

			/// <summary>
			/// Number of bytes in each Amount Readback
			/// Must be modified or Calc Method overloaded if any different
			/// </summary>
			public virtual int BlockSize
			{
				get { return 128; }
			}

			/// <summary>
			/// Some Modes do software scheme to get sync with input
			/// Adjust this when AL212 modes are changed
			/// </summary>
			/// <param name="mode">Given Trigger Mode</param>
			/// <returns></returns>
			public virtual int AcqOffsetCorrection_AR(eTriggerMode mode)
			{
				switch(mode)
				{
					case eTriggerMode.Software: return -3;
					case eTriggerMode.ManualSoftware: return -3;
					case eTriggerMode.SoftwareSMCOutDisable: return -3;
					case eTriggerMode.SMC: return -17;
					case eTriggerMode.SMC_Sync: return -2;	//Fixed at 1.0.0.33
					case eTriggerMode.BNC: return -23;
					case eTriggerMode.BNC_Sync: return -2;
					case eTriggerMode.Encoder: return 0;
					case eTriggerMode.Threshold: return -20;	// -20 value changed (was -22) in 1.0.0.39
					case eTriggerMode.BNC_QTRIGtoSMC: return -2;
					default: throw new exHardware("<AcqOffsetCorrection> Invalid Trigger Mode");
				}
			}

			/// <summary>
			/// Integration can cause a different alignment of the wavefrom block from the ignition point.
			/// </summary>
			/// <param name="InterpFactor">Factor to change the sample rate</param>
			/// <returns></returns>
			public virtual int IntOffset_AR (int InterpFactor)
			{
				switch(InterpFactor)
				{
					case 1: return 0;
					default: throw new exHardware("<IntOffset_AR> Invalid IntFactor");
				}
			}

			/// <summary>
			/// Integration can cause a different alignment of the wavefrom block from the ignition point.
			/// </summary>
			/// <param name="InterpFactor">Factor to change the sample rate</param>
			/// <returns></returns>
			public virtual int ILengthCorrection_SR(int InterpFactor)
			{
				switch(InterpFactor)
				{
					case 1: return 0;
					default: throw new exHardware("<ILengthCorrection_SR> Invalid IntFactor");
				}
			}
			
			/// <summary>
			/// Integration can cause a different alignment of the wavefrom block from the ignition point.
			/// </summary>
			/// <param name="InterpFactor">Factor to change the sample rate</param>
			/// <returns></returns>
			public virtual int ILengthCorrection2_SR(int InterpFactor)
			{
				switch(InterpFactor)
				{
					case 1: return 0;
					default: throw new exHardware("<ILengthCorrection2_SR> Invalid IntFactor");
				}
			}
		}
		#endregion

		#region DiagnosticsInfo

		/// <summary>
		/// Count of Number of processed Triggers
		/// </summary>
		private int numProcessedTriggers = 0;

		/// <summary>
		/// Plugin Property, Flag to keep track of Failed Diagnostics
		/// </summary>
		private bool _diagnosticsFlag = true;

		#region Oscillator Frequency Functionality
		/// <summary>
		/// Oscillator Values V1.7 and V2.7
		/// </summary>
		private double[] minRangeRevB = new double[]{11.0,-12.7,4.75,3.1,1.9,1.7,4.0,-6.0,2.4,6.8,3.1,0.0,-0.2,0.0,0.0};
		private double[] maxRangeRevB = new double[]{12.5,-11.0,5.1,3.5,3.1,1.9,5.0,-4.5,2.6,7.6,3.5,5.0,0.2,1.0,0.5};
		#endregion
		#endregion

		#region Interface Methods - IALBoard
		/// <summary>
		/// Serial Number from userEEPROM
		/// </summary>
		public int SerialNumber
		{
			get
			{
				int sn = ((int)hardware.userEEPROM.Data[8]<<24)|((int)hardware.userEEPROM.Data[7]<<16)|
					((int)hardware.userEEPROM.Data[6]<<8)|((int)hardware.userEEPROM.Data[5]);
				return sn;
			}
		}

		/// <summary>
		/// Return the Board Name String
		/// </summary>
		public virtual string BoardType
		{
			get
			{ 
				if (hardware.IsRevB_Board) {return "AL12250";} else {return "AL12200";}
			}
		}

		/// <summary>
		/// Gets the FPGA Version ID
		/// </summary>
		public int FPGAVersion
		{
		    get { return (int)hardware.FPGA.FPGAVERSION; }
		}

		/// <summary>
		/// Gets or Sets the OEM Board Number
		/// </summary>
		public int OEMNumber
		{
		    get { return hardware.FPGA.OEMNumber; }
		    set { hardware.FPGA.OEMNumber = value; }
		}

		/// <summary>
		/// Gets or sets the PCI subsystem ID
		/// </summary>
		public int subSystemID
		{
			get { return hardware.FPGA.subSystemID; }
			set { hardware.FPGA.subSystemID = (ushort)value; }
		}

		/// <summary>
		/// Gets or sets the PCI subsystem vendor ID
		/// </summary>
		public int subVendorID
		{
			get { return hardware.FPGA.subVendorID; }
			set { hardware.FPGA.subVendorID = (short)value; }
		}

		/// <summary>
		/// Gets or Sets the Customer Number
		/// </summary>
		public int CustomerNumber
		{
			get 
			{
				return hardware.userEEPROM.Data[12] + (hardware.userEEPROM.Data[13]<<8);
			}
			set 
			{ 
				hardware.userEEPROM.Data[12] = (byte)(value & 0xFF);
				hardware.userEEPROM.Data[13] = (byte)(value>>8);
				hardware.FPGA.oldCustomerNumber = (ushort)value;
			}
		}

		/// <summary>
		/// Returns String Suitable for Debug File
		/// </summary>
		/// <returns></returns>
		public string DumpFPGARegs()
		{
			return hardware.FPGA.DumpRegs(true);
		}

		/// <summary>
		/// Returns String Suitable for Debug File
		/// </summary>
		/// <returns></returns>
		public string DumpPLXRegs()
		{
			return hardware.FPGA.PLXDumpRegs();
		}

		/// <summary>
		/// Returns a String contain various diagnostics readback from the board
		/// </summary>
		/// <returns></returns>
		public string Diagnostics
		{
			get
			{
				_diagnosticsFlag = true;
				string ret = BoardType + " Hardware Diagnostics\n";
				ret += "------------------\n";
			
				ret += "   DEBUG Build\n";
				ret += "------------------\n";
				Version v = new Version();
				string ss = v.FullName();
				string[] s = ss.Split(new char[]{','}, 4);
				ret += string.Format("ALN_Hardware{0}\n\n", s[1]);

				ret += string.Format(" ALPLX Type:\n  {0}\n\n", hardware.FPGA.P.ToString());

				ret += "Serial Number : " + SerialNumber.ToString() + "\n";
				ret += "Customer #    : " + CustomerNumber.ToString() + "\n";
				ret += "FPGA Version  : " + FPGAVersion.ToString("X6") + "\n";
				if (hardware.FPGA.PLLSTATUS != 1)
				{
					ret+= "PLL Status    : UNLOCKED\n";
					_diagnosticsFlag = false;
				}
				ret += "\n        Voltages\n";
				ret +=   "----------------------------\n";
				ret += getDiagString(0);
				ret += getDiagString(1);
				ret += getDiagString(2);
				ret += getDiagString(3);
				ret += getDiagString(4);
				ret += getDiagString(5);
				ret += getDiagString(6);
				ret += getDiagString(7);
				ret += getDiagString(8);
				ret += getDiagString(9);
				ret += getDiagString(10);
				ret += getDiagString(11);
				ret += getDiagString(12);
				ret += getDiagString(13);
				ret += getDiagString(14);
				hardware.ReadTestAD(15); //read calibration channel
				ret += "-----------------------------------------\n";
				ret += DumpFPGARegs();
				return ret;
			}
		}

		/// <summary>
		/// Returns a String contain various diagnostics readback from the board for
		/// the Burn In Testing Diagnostic Screen
		/// </summary>
		/// <returns></returns>
		public string DiagnosticsBurnIn
		{
			get
			{
				_diagnosticsFlag = true;
				string ret = BoardType + " Burnin\n";
				ret += "------------------\n";
			   
				ret += "\n        Voltages\n";
				ret +=   "----------------------------\n";
				ret += getDiagString(0);
				ret += getDiagString(1);
				ret += getDiagString(2);
				ret += getDiagString(3);
				ret += getDiagString(4);
				ret += getDiagString(5);
				ret += getDiagString(6);
				ret += getDiagString(7);
				ret += getDiagString(8);
				ret += getDiagString(9);
				ret += getDiagString(10);
				ret += getDiagString(11);
				ret += getDiagString(12);
				ret += getDiagString(13);
				hardware.ReadTestAD(15); //read calibration channel
				return ret;
			}
		}

		/// <summary>
		/// Internal Method used by the Diagnostics Property
		/// </summary>
		/// <param name="ad">Channel From 0 to 15 to Read</param>
		/// <returns></returns>
		private string getDiagString(int ad)
		{
			string ret="";
			string flag="";
			double val = hardware.ReadTestAD(ad);
			if (hardware.IsRevB_Board)
			{
				if (ad<=10)
				{
					if(val<minRangeRevB[ad] || val>maxRangeRevB[ad]) 
					{
						_diagnosticsFlag = false;
						flag="*";
					}
				}

			}

			switch(ad)
			{
				case 0:
					ret += string.Format("+12V Bus supply      {0, 5:F1}"+flag+"\n", val);
					break;
				case 1:
					ret += string.Format("-12V Bus supply      {0, 5:F1}"+flag+"\n", val);
					break;
				case 2:
					ret += string.Format("+5.0V Bus supply     {0, 5:F1}"+flag+"\n", val);
					break;
				case 3:
					ret += string.Format("+3.3V Bus supply     {0, 5:F1}"+flag+"\n", val);
					break;
				case 4:
					if (hardware.IsRevB_Board)
						{ret += string.Format("+2.5V analog supply  {0, 5:F1}"+flag+"\n", val);}
					else
						{ret += string.Format("+3.3V analog supply  {0, 5:F1}"+flag+"\n", val);}

					break;
				case 5:
					ret += string.Format("+1.8V FPGA supply    {0, 5:F1}"+flag+"\n", val);
					break;
				case 6:
					if (hardware.IsRevB_Board)
					{ret += string.Format("+4.5V analog supply  {0, 5:F1}"+flag+"\n", val);}
					else
					{ret += string.Format("+5V analog supply    {0, 5:F1}"+flag+"\n", val);}

					break;
				case 7:
					ret += string.Format("-5V analog supply    {0, 5:F1}"+flag+"\n", val);
					break;
				case 8:
					ret += string.Format("+2.5V DAC reference  {0, 5:F1}"+flag+"\n", val);
					break;
				case 9:
					ret += string.Format("+7.2V PLL supply     {0, 5:F1}"+flag+"\n", val);
					break;
				case 10:
					ret += string.Format("+3.3V PLL supply     {0, 5:F1}"+flag+"\n", val);
					break;
				case 11:
					ret += string.Format("PLL tune voltage     {0, 5:F1}"+flag+"\n", val);
					break;
				case 12:
					ret += string.Format("Trigger threshold    {0, 5:F1}"+flag+"\n", val);
					break;
				case 13:
					ret += string.Format("BNC trigger ref      {0, 5:F1}"+flag+"\n", val);
					break;
				case 14:
					ret += string.Format("Gain DAC output      {0, 5:F1}"+flag+"\n", val);
					break;
			}
			return ret;
		}
		#endregion

		#region ProcessingInterface
		/// <summary>
		/// Returns an instance of this object as a IProcessingCaps
		/// </summary>
		public nsNorriRix.nsHardware.SupportHW.IProcessingCaps PC
		{
			get { return this; }
		}

		/// <summary>
		/// Boolean for the Status of the Diagnostics - Failed or Passed
		/// </summary>
		public bool DiagnosticsFlag
		{
			get {return _diagnosticsFlag;}
		}

		/// <summary>
		/// Returns 4 Followers
		/// </summary>
		public int NumFollowers
		{
			get { return 4; }
		}

		/// <summary>
		/// Returns the number of PeakDetectors reported by the FPGA
		/// </summary>
		public int NumPeakDetectors
		{
			get { return hardware.FPGA.NGPR; }
		}

		/// <summary>
		/// Returns 0 PeakDetectors
		/// </summary>
		public int NumSPPeakDetectors
		{
			get {return 0; }
		}
		/// <summary>
		/// Number of Gates on each PeakDetector
		/// </summary>
		public int NumGatesPerPeakDetector
		{
			get { return hardware.FPGA.PDGATENUM; }
		}
		#endregion

		#region internal Helper Methods
		/// <summary>
		/// Round the Value up to the nearest msut of Gran
		/// </summary>
		/// <param name="Value">Original Value</param>
		/// <param name="Gran">Rounding Multiple</param>
		/// <returns></returns>
		private int RoundInt(int Value, int Gran)
		{
			{
				int Remainder = Value%Gran;
				if (Remainder>0)
				{
					return Value + Gran - Remainder;
				}
				return Value;
			}
		}

		/// <summary>
		/// Calculate Trigger Dac needed to provide this threshold
		/// </summary>
		/// <param name="Thres_mV">The Threshold for which to Calc</param>
		/// <param name="inOffset_cnt">the Input Offset currently in use</param>
		/// <param name="inRange_mV">The Input Range currently in use</param>
		/// <returns></returns>
		public int CalcThresholdTriggerRange(int Thres_mV, int inOffset_cnt, double inRange_mV)
		{
			double oldTOffset = 0.0;
			oldTOffset = inOffset_cnt*-0.43;  //Old Formula based on Info from PCB Group
			if (hardware.IsRevB_Board)
			{
				return (int)((((Thres_mV+10)-oldTOffset)/inRange_mV)*1925 + 2048);
			}
			else
			{
				return (int)((((Thres_mV)-oldTOffset)/inRange_mV)*819 + 2408);
			}
		}

		/// <summary>
		/// Calculates the BNC TriggerRef
		/// </summary>
		/// <param name="mV"></param>
		/// <returns></returns>
		public int CalcBNCTriggerRange(int mV)
		{
			return (int)((mV)/.98 + 2048);
		}

		/// <summary>
		/// Convert Input Range in mV to Gain Dac Counts
		/// </summary>
		/// <param name="chan"></param>
		/// <param name="video"></param>
		/// <param name="mV"></param>
		/// <returns></returns>
		public short CalcInputRange(bool chan, bool video, short mV)
		{
			short[] InputRange = 
				{ 50,  54,  58,  62,  67,  72,  78,  83,  90,  97,
				  104, 112, 120, 129, 139, 150, 161, 173, 186, 201, 
				  216, 232, 250, 269, 289, 311, 334, 360, 387, 416, 
				  448, 482, 519, 558, 600, 646, 695, 747, 804, 865, 
				  931, 1000,1080,1160,1250,1340,1440,1550,1670,1800, 
				  1930,2080,2240,2410,2590,2790,3000,3220,3470,3730,
				  4020,4320,4650,5000 };
			
			short[] DacValue = new short[64];

			int i;
			int Flash_Page = 0x0118;

			if (!video)
			{
				Flash_Page = 0x0118; //INPUT RANGE
				if (!chan) 
				{
					Flash_Page += 128;  //BCHANNEL
				}
			}
			else
			{
				if (chan) 
				{
					Flash_Page = 0x0240;  //VIDEO A
				}
				else
				{
					Flash_Page = 0x0640;  //VIDEO B
				}
			}

			for (i=0;i<64;i++)
			{
				DacValue[i]=(short)((hardware.userEEPROM.Data[Flash_Page+i*2+1]<<8)+hardware.userEEPROM.Data[Flash_Page+i*2]);
			}

			if (mV<InputRange[0] || mV > InputRange[63])
			{
				throw new exHardware("Invalid InputRange");
			}

			i=0;
			while (mV>InputRange[i])
			{
				i++;
				if (i>=64)
				{
					throw new exHardware("index reduced to below zero in CalcInputRange");
				}
			}
			if (mV==InputRange[i])
			{
				return DacValue[i];
			}
			else
			{
				double Xmin = InputRange[i-1];
				double Xmax = InputRange[i];
				double Ymin = DacValue[i-1];
				double Ymax = DacValue[i];
				double m = (Ymax - Ymin)/(Xmax - Xmin);
				double b = Ymin-Xmin*(Ymax - Ymin)/(Xmax - Xmin);
				short res = (short)(m*mV + b);
				return res;
			}
		}

		/// <summary>
		/// Fast Offset Calculation.  Takes a GainValue and returns a Fast Offset Value for it.
		/// Gain Profile is interpolated by 16 and then rounded down to 64.
		/// </summary>
		/// <param name="chan"></param>
		/// <param name="gain"></param>
		/// <returns></returns>
		protected short CalcFastOffset(bool chan, int gain)
		{
			short calcFO = 0;
			short[] DacValue = new short[64];
	
			int Flash_Page = 0x18;

			if (!chan) Flash_Page +=128;  //BCHANNEL

			for (int i=0;i<64;i++)
			{
				DacValue[i]=(short)((hardware.userEEPROM.Data[Flash_Page+i*2+1]<<8)+hardware.userEEPROM.Data[Flash_Page+i*2]);
			}

			int interpFactor = 256; //AL212 only
			int sg = gain/interpFactor;
			if (sg*interpFactor==gain) 
			{
				calcFO = DacValue[sg];
			}
			else
			{
				int v1 = DacValue[sg];  
				int v2;
				int next = sg+1;
				if (next == 64) v2 = DacValue[0]; else v2 = DacValue[next];  //The next highest value
				calcFO = (short)(((v1*(interpFactor-(gain%interpFactor)) + 
							v2*(gain%interpFactor))*64)/(16384));
			} 
			return calcFO;
		}
		#endregion

		#region Acquisition Methods
		
		/// <summary>
		/// Helpful shortcut to flip all the trigger source parameters at once
		/// </summary>
		private eTriggerMode TriggerSource
		{
			get { return eTriggerMode.Undefined;}
			set
			{
				switch(value)
				{
					case eTriggerMode.Software:
						hardware.FPGA.TRIGSRC=0x0;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;	
						break;
					case eTriggerMode.ManualSoftware:
						hardware.FPGA.TRIGSRC=0x0;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.SoftwareSMCOutDisable:
						hardware.FPGA.TRIGSRC=0x0;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 0;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.SMC:
						hardware.FPGA.TRIGSRC=0x1;
						hardware.FPGA.BNCSRC = 1;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 0;	
						hardware.FPGA.SMCOUT = 0;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.SMC_Sync:
						hardware.FPGA.TRIGSRC=0x1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 0;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.BNC:
						hardware.FPGA.TRIGSRC=0x2;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCOUTEN = 0; 
						hardware.FPGA.BNCOUT = 0;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 2;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.BNC_Sync:
						hardware.FPGA.TRIGSRC=0x2;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCOUTEN = 0; 
						hardware.FPGA.BNCOUT = 0;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.Encoder:
						hardware.FPGA.TRIGSRC=0x3;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 3;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 7;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.Threshold:
						hardware.FPGA.TRIGSRC=0x4;
						hardware.FPGA.BNCSRC = 4;
						hardware.FPGA.BNCOUTEN = 1; 
						hardware.FPGA.BNCOUT = 1;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 4;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.BNC_QTRIGtoSMC:
						hardware.FPGA.TRIGSRC = 0x2;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCOUTEN = 0; 
						hardware.FPGA.BNCOUT = 0;		
						hardware.FPGA.BNCPOL = 1;	
						hardware.FPGA.SMCSRC = 3;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.BNC_wSMC_Enable:
						hardware.FPGA.TRIGSRC = 0x2;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCOUTEN = 0; 
						hardware.FPGA.BNCOUT = 0;
						hardware.FPGA.BNCTERM = 0;
						hardware.FPGA.SMCSRC = 5;	
						hardware.FPGA.SMCOUT = 3;	
						hardware.FPGA.SMCPOL = 1;		
						break;
					case eTriggerMode.Advanced:
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Method to calculate parameters used by the Method
		/// </summary>
		protected virtual void CalculateISvars(AcqParams_AL212 ap)
		{
			int aStart = (int)ap.AcqStart;
			int aLength = (int)ap.AcqLength;
			int wStart = (int)ap.WaveformStart;
			int wLength = (int)ap.WaveformLength;
			eTriggerMode mode = ap.TriggerMode;
			int SR = ap.SampleRateDivisor + 1;
			int IntFactor = ap.InterpolationFactor;
			
			
			aLength += 8;	

			//Calculate the Start of the Acq Block (aStart)
			int temp = aStart + Constants.AcqOffsetCorrection_AR(mode)*IntFactor/SR;  //get sample number of aiready
			int isAStart = temp >= 0 ? (temp/IntFactor*SR) : ((temp-(IntFactor-1))/IntFactor*SR);  //first DDR location needed
			isAStart = isAStart - Constants.IntOffset_AR(IntFactor);

			//Calculate the Start of the Digital Processing Block (isDStart)
			int isDStart = isAStart;
			
			//Calculate the Start of the Dig Raw Data (isIStart)
			int isIStart = (isDStart+Constants.IntOffset_AR(IntFactor))*IntFactor/SR;
			
			//Calculate Shift from Last IntBlock to aStart
			int isExtraStartSamples = temp-isIStart;
			
			//Calculate the Total Length of Analog Block (IDDR)
			int isALength = ((aLength + isExtraStartSamples+
				Constants.ILengthCorrection_SR(IntFactor)+ //Changed From aLength
				(IntFactor-1))/IntFactor*SR);			// 1.0.0.36, this length corrections moved out of Interp fact block
														// since there are uniform for any sample rate
			//Calc Length of Analog Block (IRAW)
			int isDLength = (isALength-1)/SR + 1; 
			
			//Calculate the Length of the Interpolated Block = Sample or Analog length if none
			int isILength = isDLength*IntFactor + Constants.ILengthCorrection2_SR(IntFactor);

			#region Comments for internal vars;
			/* 
				aStart      - requested acq point
				aLength     - length of acq
				wStart      - requested waveform point relative to acq
				wLength     - length of acq
				mode        - trigger mode
				SR          - rate divisor
				IntFactor   - interpolation factor

						isAStart    - actual acq point
						isDStart    - start of dig block
						isIStart    - start of interpolated block
						isIStart2   - adjusted start after moving acq point
						isDLength   - length of dig block
						isILength   - length of interpolated block
						isALength   - length of analog block
						isAWStart   - location of wf withing acq block

						isExtraStartSamples - ammount we had to shift to avoid interpolation buffer

				A----------------I-------------D---------------------------W 
				|                |             |                           |
				aStart-isExtraStart  isIStart2    isDStart					isALength															
						|
									  aStart
			*/
			#endregion

			ap.isExtraStartSamples_SR = isExtraStartSamples;  
			ap.isAStart_AR = isAStart;
			ap.isDStart_DR = isDStart;
			ap.isIStart_SR = isIStart;
			ap.isALength = isALength;
			ap.isDLength = isDLength;
			ap.isILength = isILength;

			Debug.Assert((temp-isIStart)>=0, "AcqStart-isIStart is Negative",
				"In CalcISvars the Calculation (AcqStart - isIStart)  is Negative. This will cause incorrect Data and DMA Timeouts.");
		}
	
		/// <summary>
		/// Internal Method to Program the Acquisition Section
		/// </summary>
		protected virtual void ProgramAcqSection(AcqParams_AL212 ap)
		{
			int aStart = (int)ap.AcqStart;
			int aLength = (int)ap.AcqLength;
			int wStart = (int)ap.WaveformStart;
			int wLength = (int)ap.WaveformLength;
			if (wLength < 8)
			{
				wLength = 8;
			}
			int FullWaveFormDownloads = (int)ap.FullWaveFormDownloads;
			eTriggerMode mode = ap.TriggerMode;
			int SR = ap.SampleRateDivisor + 1;
			int IntFactor = ap.InterpolationFactor;
			int MultiCount = (int)ap.MultiTriggerCount;
			int MultiHoldoff = (int) ap.MultiTriggerHoldoff;

			int isAStart = ap.isAStart_AR;
			int isIStart = ap.isIStart_SR;
			int isALength = ap.isALength;
			int isILength = ap.isILength;
			int isExtraStartSamples = ap.isExtraStartSamples_SR;
		
			//PreBlockSize is the amount of buffers of block size (128) that tells the Acqtime when to check acq hardware
			//and when to finish.  The PreBlockSize will be PrePostBoundaryLimit if we are before the Ext Start else the SamplesBackFromLastBlock will-
			//  be PrePostBoundary after Ext Start.
			uint SamplesBackFromLastBlock;
			byte FirstPostDelay;
			bool BeforeExtStart;

  			//Calculate the Cont Preblock
			//From post delay point
			if (isAStart>=Constants.PrePostBoundary_AR)
			{
				BeforeExtStart = false;
				SamplesBackFromLastBlock = (uint)(isAStart-Constants.PrePostBoundary_AR);
				FirstPostDelay = (byte)(SamplesBackFromLastBlock%Constants.BlockSize);
			}
			//From external trigger
			else 
			{
				BeforeExtStart = true;
				SamplesBackFromLastBlock = (uint)(Constants.PrePostBoundary_AR-1-isAStart);  //ACQ
				FirstPostDelay = (byte)(Constants.BlockSize-1-SamplesBackFromLastBlock%Constants.BlockSize);
			}

			//Samples Backwards from the ST in the buffer that contain posttrigger samples
			uint PreBlockSize = (uint)(SamplesBackFromLastBlock/Constants.BlockSize);

			//Calculate the Length to Download from the Board
			uint DownloadLength = (uint)((isALength+FirstPostDelay+(Constants.BlockSize*2-1)+16*SR)/Constants.BlockSize);
			if (BeforeExtStart)
			{
				if (DownloadLength<=(PreBlockSize+1)) //not enough prior to ST
				{
					DownloadLength = PreBlockSize+2;  //so download entire thing (two extra blocks for rounding and pretriggering)
				}
			}
			
			//Program FPGA
			hardware.FPGA.SAMPLERATE = (byte)(SR-1);
			if (BeforeExtStart)
			{
				hardware.FPGA.PRETRIGGER = 1;
			}
			else
			{
				hardware.FPGA.PRETRIGGER = 0;
			}
			
			hardware.FPGA.ACQLEN = (uint)(isALength+Constants.ALengthCorrection_AR);  

			hardware.FPGA.CACQLEN = DownloadLength;
			hardware.FPGA.FPOSTDELAY = FirstPostDelay;
			hardware.FPGA.CPOSTDELAY = PreBlockSize;
			hardware.FPGA.NUMWF = (uint)(Constants.AmountOfMemory/(DownloadLength+1));
			hardware.FPGA.WDGOFF = (uint)(wStart+isExtraStartSamples);
			hardware.FPGA.WDGLEN = (uint)(wLength+Constants.WFLengthCorrection_SR);
			hardware.FPGA.WDGNA = (uint)FullWaveFormDownloads;
   			if (MultiHoldoff > 0)
 			{
				if (MultiCount == 0) MultiCount = 1;  //  applictation sets count.  We set holdoff.
				if (MultiHoldoff < (32*(PreBlockSize+DownloadLength+3)+10))  //blank out stuff in the way
				{
					MultiHoldoff = (32*((int)(PreBlockSize+DownloadLength)+3)+10);
				}
			}
			else   //  MulitTrigger hardware DISABLED.  We must decide
			{
				MultiCount = 1;  //this will not cause blanking since no holdoff
			}
 			hardware.FPGA.MTCNT = (byte)(MultiCount - 1);
			hardware.FPGA.MTHOLDOFF = (uint)(MultiHoldoff - 2);

			switch (ap.InterpolationFactor)
			{
				case 1:
					hardware.FPGA.INTPMODE = 0;
					break;
				case 2:
					hardware.FPGA.INTPMODE = 1;
					break;
				case 4:
					hardware.FPGA.INTPMODE = 2;
					break;
				case 8:
					hardware.FPGA.INTPMODE = 3;
					break;
				default:
					throw new exInvalidAcqParam("Interpolation Factor Invalid");
			};

			hardware.FPGA.CMS = (byte)ap.ClockSource;

			//Calculate needed DMASize
			ap.isDMAWaveformLength = RoundInt(wLength, Constants.SamplesPerDWord)*Constants.NumBytesPerSample;
			ap.isDMAFullWaveformLength = RoundInt(isILength, Constants.SamplesPerDWord)*Constants.NumBytesPerSample;
		}

		/// <summary>
		/// Internal Method to Program the Processing Section
		/// </summary>
		protected virtual void ProgramProcessingSection(AcqParams_AL212 ap)
		{
			//stash Window values (this is now an ACQ param, we should be sure it doesn't get wiped)
			uint WindowOffset = hardware.FPGA.WDGOFF;  
			uint WindowLength = hardware.FPGA.WDGLEN;
			uint SkipTrigger = hardware.FPGA.WDGNA;

			//DigitalStuff
			ProcessingSetup setup = ap.Processing;
			int extraSamples = (int)ap.isExtraStartSamples_SR;

			//Turn Off Processing
			hardware.FPGA.PDENABLE = 0x00;

			//Clear Data
			hardware.FPGA.PDADDCLR = 0x01;

			//Setup Follower Block
			hardware.FPGA.FOLNEGOFF = (ushort)ap.Processing.NegativeOffsetDelay;
			hardware.FPGA.FOL1OFF = (uint)(setup.Followers[0].Offset + extraSamples);
			hardware.FPGA.FOL1LEN = (uint)setup.Followers[0].Length; 
			hardware.FPGA.FOL1THRES = (ushort)setup.Followers[0].Threshold;
			hardware.FPGA.FOL1MODEA = setup.Followers[0].AbsValue ? (byte)1 : (byte)0;
			hardware.FPGA.FOL1MODEPT = setup.Followers[0].PosThresCross ? (byte)1 : (byte)0;

			hardware.FPGA.FOL2OFF = (uint)(setup.Followers[1].Offset + (setup.Followers[1].Reference == 1 ? extraSamples : 0));
			hardware.FPGA.FOL2LEN = (uint)setup.Followers[1].Length; 
			hardware.FPGA.FOL2THRES = (ushort)setup.Followers[1].Threshold;
			hardware.FPGA.FOL2MODEA = setup.Followers[1].AbsValue ? (byte)1 : (byte)0;
			hardware.FPGA.FOL2MODEPT = setup.Followers[1].PosThresCross ? (byte)1 : (byte)0;
			hardware.FPGA.FOL2REF = setup.Followers[1].Reference;

			hardware.FPGA.FOL3OFF = (uint)(setup.Followers[2].Offset + extraSamples);
			hardware.FPGA.FOL3LEN = (uint)setup.Followers[2].Length; 
			hardware.FPGA.FOL3THRES = (ushort)setup.Followers[2].Threshold;
			hardware.FPGA.FOL3MODEA = setup.Followers[2].AbsValue ? (byte)1 : (byte)0;
			hardware.FPGA.FOL3MODEPT = setup.Followers[2].PosThresCross ? (byte)1 : (byte)0;

			hardware.FPGA.FOL4OFF = (uint)(setup.Followers[3].Offset + (setup.Followers[3].Reference == 1 ? extraSamples : 0));
			hardware.FPGA.FOL4LEN = (uint)setup.Followers[3].Length; 
			hardware.FPGA.FOL4THRES = (ushort)setup.Followers[3].Threshold;
			hardware.FPGA.FOL4MODEA = setup.Followers[3].AbsValue ? (byte)1 : (byte)0;
			hardware.FPGA.FOL4MODEPT = setup.Followers[3].PosThresCross ? (byte)1 : (byte)0;
			hardware.FPGA.FOL4REF = setup.Followers[3].Reference;

			//PD Reference Configuration
			for (int pd = 0; pd< setup.PeakDetectors.Length; pd++)
			{
				switch (pd)
				{
					case 0: hardware.FPGA.GPRS0 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 1: hardware.FPGA.GPRS1 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 2: hardware.FPGA.GPRS2 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 3: hardware.FPGA.GPRS3 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 4: hardware.FPGA.GPRS4 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 5: hardware.FPGA.GPRS5 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 6: hardware.FPGA.GPRS6 = (byte)setup.PeakDetectors[pd].Reference; break;
					case 7: hardware.FPGA.GPRS7 = (byte)setup.PeakDetectors[pd].Reference; break;
				}
			}
			//Gates Configuration
			for (int pd = 0; pd < setup.PeakDetectors.Length; pd++)
			{
				for (int g = 0; g < setup.PeakDetectors[pd].Gates.Length; g++)
				{
					if (setup.PeakDetectors[pd].Gates[g] != null)
					{
						//subtract one from sample display tof to avoid mid flight changes
						if (g == 0 && setup.PeakDetectors[pd].Reference == eReference.Absolute) 
						{
							hardware.FPGA.PDOFF = (uint)(setup.PeakDetectors[pd].Gates[g].Offset - 1 + extraSamples);
						}
						else
						{
							hardware.FPGA.PDOFF = (uint)(setup.PeakDetectors[pd].Gates[g].Offset - 1);
						}
						hardware.FPGA.PDGLEN = (uint)setup.PeakDetectors[pd].Gates[g].Length;
						hardware.FPGA.PDTHRES = (ushort)setup.PeakDetectors[pd].Gates[g].Threshold;
						hardware.FPGA.PDMODEABS = setup.PeakDetectors[pd].Gates[g].Absmode ? (byte)1 : (byte)0;
						hardware.FPGA.PDMODEEN = setup.PeakDetectors[pd].Gates[g].Enable? (byte)1 : (byte)0; 
						hardware.FPGA.PDTRANS = (byte)pd;
					}
					else
					{
						break;
					}
				}
				//Gate Off
				hardware.FPGA.PDOFF = (uint)0;
				hardware.FPGA.PDMODEEN = (byte)0;
				hardware.FPGA.PDTRANS = (byte)pd;
			}

			//Turn on Processing
			hardware.FPGA.PDENABLE = 0x1;

			//restore Windows
			hardware.FPGA.WDGOFF = WindowOffset;
			hardware.FPGA.WDGLEN = WindowLength;
			hardware.FPGA.WDGNA = SkipTrigger;

			//Calculate or Reset Fields dependent on processing
			ap.isDMAResultSize = (int)(20+(ap.Processing.NumberOfTotalGates*20));
			
			hardware.FPGA.EXTFORMAT = 1;
			if (hardware.FPGA.EXTFORMAT == 1)
			{
				ap.isExtendedFormat = true;
				ap.isDMAResultSize +=12;
			}
			else
			{
				ap.isExtendedFormat = false;
			}
		}

		/// <summary>
		/// Internal Method to Setup the Various Board Level Channel Parameters
		/// </summary>
		protected virtual void ProgramChannelParams(AcqParams_AL212 ap)
		{
			ChanParams_AL212 cp = ap.ChanParams[0];
			
			//Setup Channel Selection Hardware
			if (cp.InputChannel == eInputChannel.A)
			{
				hardware.FPGA.CHANNELSEL = 0;
				if (cp.Term50Ohm) hardware.FPGA.A50TERM = 1; else hardware.FPGA.A50TERM = 0;
				if (cp.ACCoupled) hardware.FPGA.ADCCOUPLE = 0; else hardware.FPGA.ADCCOUPLE = 1;
			}
			else
			{
				hardware.FPGA.CHANNELSEL = 1;
				if (cp.Term50Ohm) hardware.FPGA.B50TERM = 1; else hardware.FPGA.B50TERM = 0;
				if (cp.ACCoupled) hardware.FPGA.BDCCOUPLE = 0; else hardware.FPGA.BDCCOUPLE = 1;
			}
			
			if (cp.VideoENA) hardware.FPGA.VIDEOENA = 1; else hardware.FPGA.VIDEOENA = 0;
			
			ushort videoBal, videoBias;
			if (!hardware.IsRevB_Board)  //Old AL212
			{
				//Set up Input Offset
				hardware.dacs["A_InputOffset"] =
					(ushort)(ap.ChanParams[0].InputOffset+(ushort)((hardware.userEEPROM.Data[21]<<8)+hardware.userEEPROM.Data[20]));
				hardware.dacs["B_InputOffset"] =
					(ushort)(ap.ChanParams[0].InputOffset+(ushort)((hardware.userEEPROM.Data[23]<<8)+hardware.userEEPROM.Data[22]));

				if (cp.InputChannel == eInputChannel.A)
				{
					hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
						(ushort)((hardware.userEEPROM.Data[17]<<8)+hardware.userEEPROM.Data[16]));
				}
				else
				{
					hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
						(ushort)((hardware.userEEPROM.Data[19]<<8)+hardware.userEEPROM.Data[18]));
				}

				hardware.dacs["ThresholdTrigRef"] = (ushort)ap.ChanParams[0].SignalThreshold;
				hardware.dacs["BNCTriggerRef"] = (ushort)ap.BNCThreshold;

				hardware.dacs["ADVernierGain"] = 0x800;

				if(!ap.ChanParams[0].VideoENA)
				{
					hardware.dacs["VideoBalance"] = 0x800;
					hardware.dacs["VideoBias"] = 0x800;
				}
				else
				{
					if (cp.InputChannel == eInputChannel.A)
					{
						videoBal = (ushort)((hardware.userEEPROM.Data[537]<<8)+hardware.userEEPROM.Data[536]);
						videoBias = (ushort)((hardware.userEEPROM.Data[569]<<8)+hardware.userEEPROM.Data[568]);
						hardware.dacs["VideoBalance"] = videoBal;
						hardware.dacs["VideoBias"] = videoBias;
					}
					else
					{
						videoBal = (ushort)((hardware.userEEPROM.Data[553]<<8)+hardware.userEEPROM.Data[552]);
						videoBias = (ushort)((hardware.userEEPROM.Data[571]<<8)+hardware.userEEPROM.Data[570]);
						hardware.dacs["VideoBalance"] = videoBal;
						hardware.dacs["VideoBias"] = videoBias;
					}
					if (cp.InputChannel == eInputChannel.A)
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[573]<<8)+hardware.userEEPROM.Data[572]));
					}
					else
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[575]<<8)+hardware.userEEPROM.Data[574]));
					}
				}
			}
			else //New AL212
			{
				//Dacs for Both
				hardware.dacs["ThresholdTrigRef"] = (ushort)ap.ChanParams[0].SignalThreshold;
				hardware.dacs["BNCTriggerRef"] = (ushort)ap.BNCThreshold;

				//Setup ADC Scaling
				if (!ap.ChanParams[0].RevB_DirectMode)
				{
					hardware.FPGA.MAXDirect = 0;

					hardware.dacs["ADVernierGain"] = 0xFFF;

					hardware.dacs["A_InputOffset"] =
						(ushort)(ap.ChanParams[0].InputOffset+(ushort)((hardware.userEEPROM.Data[21]<<8)+hardware.userEEPROM.Data[20]));
					hardware.dacs["B_InputOffset"] =
						(ushort)(ap.ChanParams[0].InputOffset+(ushort)((hardware.userEEPROM.Data[23]<<8)+hardware.userEEPROM.Data[22]));

					if (cp.InputChannel == eInputChannel.A)
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[17]<<8)+hardware.userEEPROM.Data[16]));
					}
					else
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[19]<<8)+hardware.userEEPROM.Data[18]));
					}
				}
				else
				{
					hardware.FPGA.MAXDirect = 1;

					int address = 0xA40;
					if (!cp.RevB_Attenuate)
					{
						address += 6;
					}

					hardware.dacs["A_InputOffset"] =
						(ushort)(ap.ChanParams[0].InputOffset + hardware.userEEPROM.GetShort(address));

					hardware.dacs["ADOffset"] = 
                        (ushort)(ap.ChanParams[0].ADOffset + hardware.userEEPROM.GetShort(address + 2));

					hardware.dacs["ADVernierGain"] = hardware.userEEPROM.GetShort(address + 4);

					if (!ap.ChanParams[0].RevB_Attenuate)
					{
						hardware.FPGA.MAXDirectAtt = 0;
					}
					else
					{
						hardware.FPGA.MAXDirectAtt = 1;
					}
				}
			
				//Setup Video Settings
				if(!ap.ChanParams[0].VideoENA)
				{
					hardware.dacs["VideoBalance"] = 0x800;
					hardware.dacs["VideoBias"] = 0x800;
				}
				else
				{
					if (cp.InputChannel == eInputChannel.A)
					{
						videoBal = (ushort)((hardware.userEEPROM.Data[537]<<8)+hardware.userEEPROM.Data[536]);
						videoBias = (ushort)((hardware.userEEPROM.Data[569]<<8)+hardware.userEEPROM.Data[568]);
						hardware.dacs["VideoBalance"] = videoBal;
						hardware.dacs["VideoBias"] = videoBias;
					}
					else
					{
						videoBal = (ushort)((hardware.userEEPROM.Data[553]<<8)+hardware.userEEPROM.Data[552]);
						videoBias = (ushort)((hardware.userEEPROM.Data[571]<<8)+hardware.userEEPROM.Data[570]);
						hardware.dacs["VideoBalance"] = videoBal;
						hardware.dacs["VideoBias"] = videoBias;
					}
					if (cp.InputChannel == eInputChannel.A)
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[573]<<8)+hardware.userEEPROM.Data[572]));
					}
					else
					{
						hardware.dacs["ADOffset"] = (ushort)(ap.ChanParams[0].ADOffset+
							(ushort)((hardware.userEEPROM.Data[575]<<8)+hardware.userEEPROM.Data[574]));
					}
					hardware.dacs["ADVernierGain"] = 0x800;
				}
				
				//Channel Alternating
				hardware.FPGA.AUTOCHANGEINPUT = 0;
				if (ap.ChanParams[0].RevB_AlternateChannels)
				{
					hardware.FPGA.AUTOCHANGEINPUT = 1;
				}
			}
		}

		/// <summary>
		/// Internal Method to Setup the Various Board Level ThresholdGate Parameters
		/// </summary>
		/// <param name="ap"></param>
		protected virtual void ProgramThresholdParams(AcqParams_AL212 ap)
		{
		}

		/// <summary>
		/// Internal Method to Setup the Various Board Level TGC Parameters
		/// </summary>
		protected virtual void ProgramTGC(AcqParams_AL212 ap)
		{
			bool chan = ap.ChanParams[0].InputChannel == eInputChannel.A ? true : false;
			bool doFilter = (ap.ChanParams[0].TGC.GainProfile.Length > 0);

			//Primary Profile:
			short[] gpf = ap.ChanParams[0].TGC.ApplyFilter && doFilter ?
				hardware.CorrectedGains((short)ap.ChanParams[0].InputRange, ap.ChanParams[0].TGC.GainProfile)
				:ap.ChanParams[0].TGC.GainProfile;
			short[] fastOffset = new short[gpf.Length];  //get consistant type and length
			for (int f=0; f<fastOffset.Length; f++)
			{
				fastOffset[f] = CalcFastOffset(chan, gpf[f]);
			}
		
			//Setup the Settings
			hardware.FPGA.SetTGC((short)ap.ChanParams[0].InputRange, 
				gpf,
				CalcFastOffset(chan, (short)ap.ChanParams[0].InputRange),
				fastOffset,
				ap.ChanParams[0].TGC.Mode,
				(ushort)ap.ChanParams[0].TGC.GateStart,
				(ushort)ap.ChanParams[0].TGC.Holdoff,
				false);

			//Dual TGC Mode 
			if (ap.ChanParams[0].RevB_DualProfile) 
			{
				hardware.FPGA.TGCDUALPROFILE = 0;
				hardware.FPGA.TGCPROFILESELECT = 0;
				//Secondary is required to be ABSOLUTE triggered
				bool dualProfile = (ap.ChanParams[0].RevB_SecondaryTGCProfile.GainProfile.Length > 0);

				//Secondary Profile Information
				gpf = ap.ChanParams[0].RevB_SecondaryTGCProfile.ApplyFilter && dualProfile ?
					hardware.CorrectedGains((short)ap.ChanParams[0].InputRange, ap.ChanParams[0].RevB_SecondaryTGCProfile.GainProfile)
					:ap.ChanParams[0].RevB_SecondaryTGCProfile.GainProfile;
				fastOffset = new short[gpf.Length];  //get consistant type and length
				for (int f=0; f<fastOffset.Length; f++)
				{
					fastOffset[f] = CalcFastOffset(chan, gpf[f]);
				}

				//Setup the Settings
				hardware.FPGA.SetTGC((short)ap.ChanParams[0].InputRange, 
					gpf,
					CalcFastOffset(chan, (short)ap.ChanParams[0].InputRange),
					fastOffset,
					eTGCMode.Absolute,
					0,
					0,
					true);

			//Dual Profile:
			hardware.FPGA.TGCDUALPROFILE = 1;

				
				
			}
			else //Single Profile Mode
			{
				hardware.FPGA.TGCDUALPROFILE = 0;
				hardware.FPGA.TGCPROFILESELECT = 0;
			}

		}

		/// <summary>
		/// Internal Method to Setup the Various Board Level Encoder Parameters
		/// </summary>
		protected virtual void ProgramEncoderParams(AcqParams_AL212 ap)
		{
			hardware.FPGA.ENCTRIGEN = 0;  //Turn Off
			
			hardware.FPGA.ENCINC = (ushort)ap.EncTrigger.Increment;

			hardware.FPGA.ENCLLP = (uint)ap.EncTrigger.LowerLimitPosition;
			hardware.FPGA.ENCULP = (uint)ap.EncTrigger.UpperLimitPosition;

			switch (ap.EncTrigger.Mode)
			{
				case eEncoderMode.Quadrature: 
					hardware.FPGA.ENCSDMODE = 0x0;
					break;
				case eEncoderMode.StepDirection: 
					hardware.FPGA.ENCSDMODE = 0x1;
					hardware.FPGA.ENCCWMODE = 0x0;
					break;
				case eEncoderMode.CWCCW: 
					hardware.FPGA.ENCSDMODE = 0x1;
					hardware.FPGA.ENCCWMODE = 0x1;
					break;
			}

			hardware.FPGA.ENCSELECT = (byte)ap.EncTrigger.Select;

			if (ap.EncTrigger.UpdateDigitalIO)
			{
				hardware.FPGA.ENCLOWDIR = (byte)(ap.EncTrigger.DigitalIO_Dir0 ? 1:0);
				hardware.FPGA.ENCHIDIR = (byte)(ap.EncTrigger.DigitalIO_Dir1 ? 1:0);
				hardware.FPGA.ENCDATA = (ushort)ap.EncTrigger.DigitalIO;
			}

			if (ap.EncTrigger.EnableDualTrigger)
			{
				hardware.FPGA.ENCHIDIR = 1;
				hardware.FPGA.DUALTRIGGERENABLE = 1;
				hardware.FPGA.DUALTRIGGERDELAY1 = ap.EncTrigger.DualTriggerDelay1;
				hardware.FPGA.DUALTRIGGERDELAY2 = ap.EncTrigger.DualTriggerDelay2;
				hardware.FPGA.DUALTRIGGERDELAY3 = ap.EncTrigger.DualTriggerDelay3;
				hardware.FPGA.DUALTRIGGERDELAY4 = ap.EncTrigger.DualTriggerDelay4;
			}
			else
			{
				hardware.FPGA.DUALTRIGGERENABLE = 0;
			}

			hardware.FPGA.ENCTRIGEN = 1;  
			if (ap.EncTrigger.ClearCounters) hardware.FPGA.ENCCLRCNT = 1; else hardware.FPGA.ENCSLSTART = 1;
		}

		/// <summary>
		/// Internal method to call programming of various sections of the acq setup
		/// </summary>
		/// <param name="ap"></param>
		protected virtual void ProgramAcqParams(AcqParams_AL212 ap)
		{
			CalculateISvars(ap);
			ProgramAcqSection(ap);
			ProgramProcessingSection(ap);
   			if (ap.SetAllAcqParameters)
   			{
   				ProgramChannelParams(ap);
   			}

			hardware.FPGA.TRIGPOL = ap.TriggerPol;
			TriggerSource = ap.TriggerMode;

			if (ap.TriggerMode == eTriggerMode.Threshold) ProgramThresholdParams(ap);
				
			if (ap.TriggerMode == eTriggerMode.Advanced)
			{
				byte ATC = (byte)(ap.AdvancedTriggerValue & 0x0F);
				byte BNC = (byte)((ap.AdvancedTriggerValue & 0xFF00)>>8);
				byte SMC = (byte)((ap.AdvancedTriggerValue & 0x003F0000)>>16);
				hardware.FPGA.ATC=ATC;
				hardware.FPGA.BNCCON = BNC;
				hardware.FPGA.SMCCON = SMC;
			}
			
			if (ap.SetAllAcqParameters) 
			{
                ProgramTGC(ap);
            }
		    
            //////////////////////////////////////// encoder programming /////////////////////////////
		    if (ap.SetAllAcqParameters)
		    {
                 ProgramEncoderParams(ap);
                 hardware.WaitForDACSettle();
             
		    }
        }

		/// <summary>
		/// Method to modify the given structure to our requirements
		/// </summary>
		/// <param name="ap"></param>
		/// <returns></returns>
		protected virtual AcqParams_AL212 validate(AcqParams_AL212 ap)
		{
			AcqParams_AL212 newAp = (AcqParams_AL212)ap.Clone();
			if(newAp.FullWaveFormDownloads>0xFE)
			{
				throw new exInvalidAcqParam("<AL212.validate> FullWaveFormDownloads must be less than 255");
			}

			return newAp;
		}

		/// <summary>
		/// Internal Method to Parse the Waveform Data
		/// </summary>
		protected virtual void ParseWaveformData(byte[] data, int Offset, int Len, Result r, AcqParams_AL212 ap, bool FullDownload)
		{
			byte[] tempData = r.Waveforms[0].Data;
			r.Waveforms[0].DataType = Waveform.eDataType.Signed16Bit;

			for (int i=0; i<Len*2; i++)
			{
				tempData[i]=data[i+Offset];
			}
			for (int i=0; i< r.Waveforms.Length; i++)
			{
				if (FullDownload)
				{
					r.Waveforms[i].FullWaveform = true;
					r.Waveforms[i].WaveformDataStartFromTrigger = (int)ap.AcqStart;
					r.Waveforms[i].FWDExtraSamplesAtStart = (int)ap.WaveformStart;
				}
				else
				{
					r.Waveforms[i].FullWaveform = false;
					r.Waveforms[i].WaveformDataStartFromTrigger = (int)(ap.AcqStart+ap.WaveformStart);
					r.Waveforms[i].FWDExtraSamplesAtStart = 0;
				}
			}
		}

		/// <summary>
		/// Internal method for Initializing Result Objects
		/// </summary>
		protected virtual Result BuildNewResult(AcqParams_AL212 ap, int WaveformLength, int NumGates)
		{
			return new Result(ap, WaveformLength*2, 4, NumGates, 1);
		}

		/// <summary>
		/// Internal method for Creating Results Array when Collecting
		/// </summary>
		protected virtual Result[] CreateResultArray(int numTriggers)
		{
			return new Result[numTriggers];
		}

		/// <summary>
		/// Parse the Data into a Readable Result Object
		/// </summary>
		/// <param name="data"></param>
		/// <param name="Offset">Beginning Offset to Parse</param>
		/// <param name="SizeOfResult">Number of bytes the parsed Result takes up</param>
		/// <returns></returns>
		protected virtual Result ParseReturnData(byte[] data, int Offset, AcqParams_AL212 ap, out int SizeOfResult)
		{
			Result r;
			int FullDownloadLen =0;
			int FullDownloadSize =0;
			int FullDownloadOffset =0;
			bool FullDownload;
			int shift = ap.isExtraStartSamples_SR;

			if (ap.FullWaveFormDownloads>0 && ap.ProcessedTriggers % ap.FullWaveFormDownloads == 0)
			{
				FullDownloadLen = (int)ap.AcqLength;
				FullDownloadSize = (int)ap.isDMAFullWaveformLength;
				FullDownloadOffset = shift;
				FullDownload = true;
			}
			else
			{
				FullDownloadLen = (int)ap.WaveformLength;
				FullDownloadSize = (int)ap.isDMAWaveformLength;
				FullDownload = false;
			}

			int md = FullDownloadSize+Offset;
			int MarkerDword = (int)(data[md+3]<<24);
			MarkerDword += data[md+2]<<16;
			MarkerDword += data[md+1]<<8;
			MarkerDword += data[md];

			//Test for Results or Crash
			if (!((MarkerDword & 0xFFFF00) == 0x440900))
			{
				string s = MarkerDword.ToString("X8") +" <-> "+ 
					data[md-4].ToString("X2") + 
					data[md-3].ToString("X2") + 
					data[md-2].ToString("X2") + 
					data[md-1].ToString("X2") + 
					" - " +
					data[md+4].ToString("X2") +
					data[md+5].ToString("X2") +
					data[md+6].ToString("X2") +
					data[md+7].ToString("X2");
				if (tsMainTrace.TraceError)
				{
					LogMessage (true, s, "Invalid Marker DWord");
					LogMessage(true, "\n"+hardware.FPGA.DumpRegs(true) , "Invalid Marker DWord");
					LogAcqParams(ap);
				}
				if (tsDataTrace.TraceVerbose)
				{
					LogMessage(true, Offset.ToString() , "Offset=");
					LogMessage(true, md.ToString() , "MDOffset=");
					LogDataBlock(data, 0, data.Length);
				}
				else if (tsDataTrace.TraceInfo)
				{
					LogMessage(true, Offset.ToString() , "Offset=");
					LogMessage(true, md.ToString() , "MDOffset=");
					LogDataBlock(data, Offset, md-Offset+4);
				}
				throw new exInvalidMarkerDWord(s);
			}
			
			
			//Create New Result
			r = BuildNewResult(ap, FullDownloadLen, ap.Processing.NumberOfGatesOnChannel(0));

			//Add Waveform Data
			ParseWaveformData(data, Offset+FullDownloadOffset, FullDownloadLen, r, ap, FullDownload);

			//Add Additional Data from Registers
			r.SampleRate = (decimal)hardware.BaseRate*
				((decimal)ap.InterpolationFactor/((decimal)ap.SampleRateDivisor+1));
			r.Status = MarkerDword;
			
			//Add Extended Data if Present
			int FPGA_FollowerOffset =FullDownloadSize+4;
			
			if (ap.isExtendedFormat)	//Extra Encoder Data
			{
				int tempEncoderValue =  (data[FPGA_FollowerOffset+3+Offset]<<24)
					+ (data[FPGA_FollowerOffset+2+Offset]<<16)
					+ (data[FPGA_FollowerOffset+1+Offset]<<8)
					+ (data[FPGA_FollowerOffset+0+Offset]);
				FPGA_FollowerOffset += 4;
				
				int tempHighTime =	 (data[FPGA_FollowerOffset+3+Offset]<<24)
					+ (data[FPGA_FollowerOffset+2+Offset]<<16)
					+ (data[FPGA_FollowerOffset+1+Offset]<<8)
					+ (data[FPGA_FollowerOffset+0+Offset]);
				FPGA_FollowerOffset += 4;

				int tempLowTime =	 (data[FPGA_FollowerOffset+3+Offset]<<24)
					+ (data[FPGA_FollowerOffset+2+Offset]<<16)
					+ (data[FPGA_FollowerOffset+1+Offset]<<8)
					+ (data[FPGA_FollowerOffset+0+Offset]);
				FPGA_FollowerOffset += 4;

				r.EncoderValue = tempEncoderValue;
				r.HighTime = tempHighTime;
				r.LowTime = tempLowTime;
			}
			else
			{
				r.EncoderValue = int.MinValue;
				r.HighTime = int.MinValue;
				r.LowTime = int.MinValue;
			}
			
			//Follower Data ***
			
			r.Followers[0].SetData(
				(uint)(
				((uint)(data[FPGA_FollowerOffset+3+Offset])<<24)+
				((uint)(data[FPGA_FollowerOffset+2+Offset])<<16)+
				((uint)(data[FPGA_FollowerOffset+1+Offset])<<8)+
				((uint)(data[FPGA_FollowerOffset+0+Offset]))
				));


			r.Followers[1].SetData((uint)(
				((uint)(data[FPGA_FollowerOffset+7+Offset])<<24)+
				((uint)(data[FPGA_FollowerOffset+6+Offset])<<16)+
				((uint)(data[FPGA_FollowerOffset+5+Offset])<<8)+
				((uint)(data[FPGA_FollowerOffset+4+Offset]))
				));

			r.Followers[2].SetData((uint)(
				((uint)(data[FPGA_FollowerOffset+11+Offset])<<24)+
				((uint)(data[FPGA_FollowerOffset+10+Offset])<<16)+
				((uint)(data[FPGA_FollowerOffset+9+Offset])<<8)+
				((uint)(data[FPGA_FollowerOffset+8+Offset]))
				));
			
			r.Followers[3].SetData((uint)(
				((uint)(data[FPGA_FollowerOffset+15+Offset])<<24)+
				((uint)(data[FPGA_FollowerOffset+14+Offset])<<16)+
				((uint)(data[FPGA_FollowerOffset+13+Offset])<<8)+
				((uint)(data[FPGA_FollowerOffset+12+Offset]))
				));
			FPGA_FollowerOffset += 16;

			//Fix Follower TOF If using extended Negative Buffer
			if (r.Followers[0].TOF > shift) r.Followers[0].TOF -= shift;
			if (r.Followers[1].TOF > shift) r.Followers[1].TOF -= shift;
			if (r.Followers[2].TOF > shift) r.Followers[2].TOF -= shift;
			if (r.Followers[3].TOF > shift) r.Followers[3].TOF -= shift;


			//Gate Data ***
			int GateNumber = 0;
			uint[] GateData = new uint[5];
			HWGateResult PrevGate = new HWGateResult();
			ProcessingSetup ps = ap.Processing;
			
			for(int pd=0; pd<ps.PeakDetectors.Length; pd++)
			{
				for(int g=0; g<ps.PeakDetectors[pd].NumberOfEnabledGates; g++)
				{
					for (int d=0; d<5; d++)
					{
						GateData[d] =(
							(uint)(data[FPGA_FollowerOffset+d*4+3+Offset]<<24)+
							(uint)(data[FPGA_FollowerOffset+d*4+2+Offset]<<16)+
							(uint)(data[FPGA_FollowerOffset+d*4+1+Offset]<<8)+
							(uint)(data[FPGA_FollowerOffset+d*4+0+Offset]));

					}
					//Public name for the Gate
					HWGateResult hwg = new HWGateResult(GateData);
					hwg.Enabled = true;
					hwg.Name = ps.PeakDetectors[pd].Gates[g].GateName;
					hwg.ParentName = ps.PeakDetectors[pd].Gates[g].ParentGateName;
					int channel = ps.PeakDetectors[pd].Gates[g].Channel;
					int start = 0;

					//Gate Ref Offset
					if (g == 0)
					{
						switch (ps.PeakDetectors[pd].Reference)
						{
							case eReference.FSF1:
								if (r.Followers[0].Found) start = r.Followers[0].TOF;
								else start = ps.Followers[0].Offset;
								break;
							case eReference.FSF2:
								if (r.Followers[1].Found) start = r.Followers[1].TOF;
								else 
								{
									if (ps.Followers[1].Reference == 0)
									{
										if (r.Followers[0].Found) start = r.Followers[0].TOF + ps.Followers[1].Offset ;
										else start = ps.Followers[0].Offset + ps.Followers[1].Offset;
									}
									else
									{
										start = ps.Followers[1].Offset;
									}
								}
								break;
							case eReference.FSF3:
								if (r.Followers[2].Found) start = r.Followers[2].TOF;
								else start = ps.Followers[2].Offset;
								break;
							case eReference.FSF4:
								if (r.Followers[3].Found) start = r.Followers[3].TOF;
								else if (ps.Followers[3].Reference == 0)
								{
									if (r.Followers[2].Found) start = r.Followers[2].TOF + ps.Followers[3].Offset;
									else start = ps.Followers[2].Offset + ps.Followers[3].Offset;
								}
								else
								{
									start = ps.Followers[3].Offset;
								}
								break;
							default:
								start = 0;
								break;
						}
						
						//Added for Negative Gates
						hwg.Start = ps.PeakDetectors[pd].Gates[g].Offset + start - ps.NegativeOffsetDelay;
					}
					else
					{
						start = PrevGate.Start + PrevGate.Length;
						hwg.Start = ps.PeakDetectors[pd].Gates[g].Offset + start;
					}

					hwg.Length = ps.PeakDetectors[pd].Gates[g].Length;
					hwg.Threshold = ps.PeakDetectors[pd].Gates[g].Threshold;

					//Fix Gate Data If using extended Negative Buffer
					if (hwg.TOFRE > shift) hwg.TOFRE -= shift;
					if (hwg.TOFFE > shift) hwg.TOFFE -= shift;
					if (hwg.TOFPP > shift) hwg.TOFPP -= shift;
					if (hwg.TOFNP > shift) hwg.TOFNP -= shift;

					r.Gates[GateNumber++] = hwg;
					PrevGate = hwg;
					FPGA_FollowerOffset+=20;
				}
			}

			SizeOfResult = FPGA_FollowerOffset;
			return r;
		}

		/// <summary>
		/// Public Interface to Start Acquisition
		/// </summary>
		/// <param name="ap"></param>
		/// <returns></returns>
		public virtual AcqParams_AL212 StartCollection(AcqParams_AL212 ap)
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "Start Collection");	

			AcqParams_AL212 dataAp = validate(ap);
			//clear out the count
			hardware.FPGA.TRANSFERCNT = 0;

			hardware.FPGA.AENABLE = 0;  
			hardware.FPGA.GENABLE = 0;
			//reset the generator
			hardware.FPGA.GENCLR=1;
			hardware.FPGA.GENCLR=0;
			//reset the input buffer
			hardware.FPGA.FIFOCLR=1;
			hardware.FPGA.FIFOCLR=0;
			//reset the overrun flag
			hardware.FPGA.FOVERRUN=1;
			//reset encoder FIFO overflow and sync pulse
			hardware.FPGA.AOFOVERFLOW = 1; // + encoder sync start

			ProgramAcqParams(dataAp);
			if (tsMainTrace.TraceVerbose)
			{
				LogAcqParams(dataAp);
			}

			dataAp.ProcessedTriggers = 0;
			hardware.FPGA.TRIGCNT = 0;

			hardware.FPGA.LED1 = 1;

			hardware.FPGA.GENABLE = 1;
			hardware.FPGA.AENABLE = 1; //Turn Acquisition on at this point
            
            System.TimeSpan ts = new TimeSpan(50);
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed < ts) ;

			return dataAp;
		}

		/// <summary>
		/// Internal Method to Calculate the Total Size of the Dma
		/// </summary>
		protected virtual int CalcDMASize(AcqParams_AL212 ap, int numTriggers)
		{
			int FBYTES = ap.isDMAWaveformLength + ap.isDMAResultSize;
			int dmaSize = FBYTES * numTriggers;

			if (ap.FullWaveFormDownloads > 0)
			{
				int tmpProcessedTriggers = ap.ProcessedTriggers;
				//figure number of memory fills needed
				int FFBNUM = 0;
				for (int i=0; i<numTriggers; i++)
				{
					tmpProcessedTriggers++;
					if (tmpProcessedTriggers % ap.FullWaveFormDownloads == 0)
					{
						FFBNUM++;
					}
				}

				int FFBDIFFBYTES = ap.isDMAFullWaveformLength - ap.isDMAWaveformLength;
				dmaSize += (FFBDIFFBYTES * FFBNUM);
			}

			return dmaSize;
		}

		/// <summary>
		/// Internal Method to break all the data up into usable chunks
		/// </summary>
		protected virtual Result[] SplitData(AcqParams_AL212 ap, int numTriggers, byte[] data)
		{
			int offset =0;
			int size =0;
			Result[] r = CreateResultArray(numTriggers);
			for (int i=0; i<numTriggers; i++)
			{
				ap.ProcessedTriggers++;
				r[i]=ParseReturnData(data, offset, ap, out size);
				offset += size;
			}
			return r;
		}

		/// <summary>
		/// VHF Method for Collecting Data With certain delays in the Burst Mode
		/// </summary>
		/// <param name="ValidAP"></param>
		/// <param name="numTriggers"></param>
		/// <returns></returns>
		public virtual Result[] CollectFreeRunData(AcqParams_AL212 ValidAP, int numTriggers)
		{
			if (tsMainTrace.TraceVerbose)
			{
				int trigCnt = (int)hardware.FPGA.TRIGCNT;
				int newTriggers = trigCnt - numProcessedTriggers;
				LogMessage(tsMainTrace.TraceVerbose, string.Format("numTriggers={0}", numTriggers), "Collect Free Run Data");
				LogMessage(true, string.Format("TrigCnt={0}, numProcessedTriggers={1}, OnBoard={2}", trigCnt, numProcessedTriggers, newTriggers)
					, "Trigger Counts");;
			}
			
			int SizeofDMA = CalcDMASize(ValidAP, numTriggers);
			LogMessage(tsMainTrace.TraceVerbose, string.Format("SizeofDMA={0}", SizeofDMA), "DMA Size");
			byte [] data = new byte[SizeofDMA];
			
			//fill with 0xAD for debugging
			for (int i=0; i<SizeofDMA; i++)
			{
				data[i]=0xAD;
			}
			if (tsMainTrace.TraceVerbose)
			{
				LogMessage(true, string.Format("\n{0}", hardware.FPGA.DumpRegs(true)), "Register Dump Before DMA");
			}
            // Unless multi-hardtrigger enabled, we need to issue 1 SWTRIG per trigger requested
            if ((ValidAP.TriggerMode == eTriggerMode.Software) || (ValidAP.TriggerMode == eTriggerMode.SoftwareSMCOutDisable))
			{
 				hardware.FPGA.TIMER = 500000;
				if (hardware.FPGA.PRETRIGGER == 1)
				{
					while(hardware.FPGA.ACS == 0x09)
					{
						//wait for prefire to get set
						// we do not check encoder...
						if (hardware.FPGA.TIMER < 0)
						{
							throw new exHardware("Timeout Waiting for PreTrigger Fill");
						}
					}
				}
				LogMessage(tsMainTrace.TraceVerbose, "", "SoftwareTrigger");
                hardware.FPGA.SWTRIG = 1;

 				if (ValidAP.MultiTriggerCount == 0)
 				{
 					for (int i=0; i<numTriggers-1; i++)
 					{
 						System.Threading.Thread.Sleep(new TimeSpan(10000));//Hardware can do 1000 soft trigs./sec so don't advance faster
 						hardware.FPGA.SWTRIG = 1;
 					}
 				}
            }
		    try
		    {
			    hardware.FPGA.DoDMATransfer(data);
		    }
		    catch
		    {
				if (tsMainTrace.TraceError)
				{
					LogMessage(true, string.Format("\n{0}\n", hardware.FPGA.DumpRegs(true)), "DMA Timeout");
				}
				if (tsDataTrace.TraceVerbose)
				{
					LogDataBlock(data, 0, data.Length);
				}
				throw new exDMATimeout("\n"+hardware.FPGA.DumpRegs(true));
		    }
			if (tsMainTrace.TraceVerbose)
			{
				LogMessage(true, string.Format("\n{0}", hardware.FPGA.DumpRegs(true)), "Register Dump After DMA");
			}
			if (tsDataTrace.TraceVerbose)
			{
				LogDataBlock(data, 0, data.Length);
			}

			return SplitData(ValidAP, numTriggers, data);
		}

		/// <summary>
		/// Public Interface to Stop Collection
		/// </summary>
		public virtual void StopCollection()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "Stop Collection");	

			hardware.FPGA.AENABLE = 0;  //Acquisition must be turned off for the FIFO to flush
			hardware.FPGA.GENABLE = 0;
			hardware.FPGA.LED1 = 0;
		}

		/// <summary>
		/// Public Interface to Collect Data
		/// </summary>
		public virtual Result[] CollectData(AcqParams_AL212 ap, int numTriggers)
		{
			LogMessage(tsMainTrace.TraceVerbose, string.Format("NumTrigs={0}", numTriggers), "CollectData");	
			
			Result[] r = CreateResultArray(numTriggers);
			
			try
			{
				hardware.FPGA.LED0 = 1;
				AcqParams_AL212 dataAp;
				dataAp = StartCollection(ap);
				r=CollectFreeRunData(dataAp, numTriggers);
				StopCollection();
				hardware.FPGA.LED0 = 0;
			}
			catch (Exception e)
			{
				StopCollection();
				throw e;
			}
			return r;
		}

		/// <summary>
		/// Typical Usage Method to collect data
		/// </summary>
		public virtual Result CollectData(AcqParams_AL212 ap)
		{
			Result[] r = CollectData(ap, 1);
			return r[0];
		}

		/// <summary>
		/// Read Back the raw data
		/// </summary>
		public virtual byte[] CollectRawData(int Amount)
		{
			byte[] data = new byte[Amount];
			CollectRawData(data, data.Length);
			return data;
		}

		/// <summary>
		/// Read Back raw data
		/// </summary>
		public virtual void CollectRawData(byte[] data, int Amount)
		{
			bool acquired = false;
			try
			{
				if (hardware.FPGA.registerMutex != null)
				{
					if (!hardware.FPGA.registerMutex.WaitOne(2000, false))
					{
						throw new ApplicationException("Timeout Waiting for registerMutex");
					}
					acquired = true;
				}
				hardware.FPGA.DoDMATransferWithSize(data, Amount);
				if (hardware.FPGA.registerMutex != null)
				{
					hardware.FPGA.registerMutex.Set();
				}
			}
			catch
			{
				if (acquired && hardware.FPGA.registerMutex != null)
				{
					hardware.FPGA.registerMutex.Set();
				}
				throw new exDMATimeout("\n"+hardware.FPGA.DumpRegs(true));
			}
		}
		#endregion

		#region Encoder Methods

		/// <summary>
		/// Used to clear the scanline counter in track mode
		/// </summary>
		public void EncTriggerScanLineStart()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "EncTriggerScanLineStart");
			hardware.FPGA.ENCSLSTART = 0x1;
		}
		
		/// <summary>
		/// Issue A Software Trigger if The Board is in SW Trigger Mode
		/// </summary>
		public void IssueSoftwareTrigger()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "IssueSoftwareTrigger");
			hardware.FPGA.SWTRIG = 0x1;
		}

		/// <summary>
		/// Read the Current Encoder Count
		/// </summary>
		public int EncCount
		{
			get
			{
				int retVal = (int)hardware.FPGA.ENCCP;
				LogMessage(tsMainTrace.TraceVerbose, string.Format("{0}", retVal), "Read EncCount");
				return retVal;
			}
		}

		/// <summary>
		/// Clear the Encoder Counter
		/// </summary>
		public void ClearEncCount()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "ClearEncCount");
			hardware.FPGA.ENCCLRCNT = 0x1;
		}
		#endregion

	}
}
