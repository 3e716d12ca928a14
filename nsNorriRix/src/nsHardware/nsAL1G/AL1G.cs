using System;
using System.Text;
using System.Diagnostics;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL1G
{
	/// <summary>
	/// AL1G provides the interface for the user application to use an AL1G board in their system
	/// </summary>
	/// *
	/// <para>Version 1.00 - Initial Release</para>
	/// <para>Version 1.01 - Added Increment to Quad Counter Reset Data</para>
	/// <para>Version 1.20 - Modified StartCollection to return AmountOfSamples Length <see cref="StartCollection"/></para>
	/// <para>Version 1.21 - Added Support for AL440</para>
	/// <para>Version 1.30 - Added Support for 16-bit peak detectors</para>
	/// <para>Version 1.31 - Modified BNC Trigger Level voltage range for new calibration</para>
	/// <para>Version 1.40 - Fixed Peak Detector offset when using Followers as references.  This version matches FW115</para>
	/// *
	/// \version 1.40
	public class AL1G : IALBoard, IProcessingCaps
	{
		#region internal variables and objects

		/// <summary>
		/// internal hardware object
		/// Exposed for testing and burnin programs only - not needed for customer application
		/// </summary>
		public nsNorriRix.nsHardware.nsAL1G.HW_1G hardware;

		internal nsNorriRix.nsHardware.nsAL1G.AL1G.Constants_AL81G Constants;
		#endregion
		#region Constructors

		/// <summary>
		/// The Collection constructor must be provided with the BoardNumber, which corresponds to
		/// the # provided when the device driver was installed.  The device driver sets up registry
		/// entries and control panels under the ALN_UT name.  By convention we always use zero for
		/// the board number, but it is not a requirement.
		/// </summary>
		/// <param name="BoardNumber">The parameter required by the PCITool.  0 is the default.</param>
		public AL1G(Int64 BoardNumber) : this(BoardNumber, true)
		{
		}

		#endregion

		#region LogMessage
		/// <summary>
		/// LogMessage is used for sending LogMessages if they are enabled
		/// </summary>
		/// <param name="Log">Specifies if this LogMessage should be sent or not</param>
		/// <param name="Message">Specifies Message to be deplayed</param>
		/// <param name="Title">Allows user to enter a Category tag</param>
		protected void LogMessage(bool Log, string Message, string Title)
		{
			if (Log)
			{
				Trace.WriteLine(Message, string.Format("{0}:{1}", DateTime.Now.ToString(), Title));
			}
		}

		#endregion
		#region LogAcqParams
		/// <summary>
		/// LogAcqParams is used to output the Acq Parameters
		/// </summary>
		/// <param name="ap">Acqusition Parameters structure</param>
		protected void LogAcqParams(AcqParams_AL1G ap)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter f = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
			f.Serialize(stream, ap);

			byte[] buffer = stream.ToArray();

			stream.Close();

			char[] b = new char[buffer.Length];
			for (int i = 0; i < b.Length; i++)
			{
				b[i] = (char)buffer[i];
			}

			string s = new string(b);

			Trace.Write(s, string.Format("{0}:{1}\n", DateTime.Now.ToString(), "AcqParams"));
		}
		#endregion
		#region LogDataBlock
		/// <summary>
		/// Used to dump raw data to log File
		/// </summary>
		/// <param name="data">Array of Bytes containing raw data</param>
		/// <param name="start">Starting position in array</param>
		/// <param name="length">Length of data to dump</param>
		protected void LogDataBlock(Byte[] data, int start, int length)
		{
			string s = "\n000: ";
			for (int i = 0; i < length; i++)
			{
				s += data[i + start].ToString("X2") + " ";
				if ((i + 1) % 8 == 0 && (i + 1) % 16 != 0) s += "- ";
				if ((i + 1) % 16 == 0)
				{
					s += "\n";
					if( i < length-1) s += (i+1).ToString("X3") + ": ";
				}
			}

			Trace.Write(s, "Data Dump");
		}
		#endregion

		#region Protected Constant Variables
		/// <summary>
		/// Defines local variable to be used internally
		/// </summary>
		protected UInt32 AmountOfMemory = 0;
	
		/// <summary>
		/// Defines the Boards trace Switch category name "ALNHardWare", which
		/// can be set in ALNhardware.dll.config.
		/// tsMainTrace is the main Switch variable of this board.
		/// Use <code>if( tsMainTrace.TraceInfo){....}</code> in the code to test this switch.
		/// </summary>
		public System.Diagnostics.TraceSwitch tsMainTrace = new TraceSwitch("ALNHardware","ALN Hardware");

		/// <summary>
		/// Defines the Data Dump trace Switch variable.
		///  Can be changed to provide more detailed data dumps.
		/// In addition to normal switch values, ( <code>TraceInfo, TraceWarning, TraceError, TraceVerbose</code>)
		/// User defined values are also avaliable:
		/// 
		///  <code> Off - No Data in ALNHardware.log </code>
		///	<code> DataOnly - Dump Raw Data to ALNHardware.log </code>
		///	<code> HeaderAndData - Adds ACQParam Header in each record to ALNHardware.log </code>
		///	<code> Full - Adds Offsets in Hex and all Words. Also Adds marker Word </code>
		/// </summary>
		public System.Diagnostics.TraceSwitch tsDataTrace = new TraceSwitch("ALNHardwareData","ALN Hardware Data");

		
		#endregion

		#region Internal Routines
		/// <summary>
		/// CreateHardware creates the hardware container object.  Derived classes may
		/// override this method to create their own Hardware layer.
		/// </summary>
		/// <param name="BoardNumber">Zero based board number used by device driver</param>
		/// <param name="LoadRBF">True to load the RBF file, or false to inhibit the RBF from loading.</param>
		protected virtual void CreateHardware(Int64 BoardNumber, bool LoadRBF)
		{
			hardware = new HW_1G(BoardNumber, LoadRBF);
			if (hardware.FPGA.DeviceID != 0x90A8 && hardware.FPGA.DeviceID != 0x10A8)
			{
				throw new exHardware("DeviceID does not match an AL1G or AL1G4");
			}
		}
		/// <summary>
		/// CreateConstants stores the board type specific constants in its own object of type
		/// Constants_AL81G, a derived object of the Constants_AL8x object.  AL405 is a derived class
		/// which overrides this method to create its own Constants package.
		/// </summary>
		protected virtual void CreateConstants(UInt32 MemoryAmount)
		{
			Constants = new Constants_AL81G(MemoryAmount);
		}
		#endregion
		#region Constructors

		/// <summary>
		/// The Collection constructor must be provided with the BoardNumber, which corresponds to
		/// the # provided when the device driver was installed.  The device driver sets up registry
		/// entries and control panels under the ALN_UT name.  By convention we always use zero for
		/// the board number, but it is not a requirement.
		/// </summary>
		/// <param name="BoardNumber">Zero based board number used by device driver</param>
		/// <param name="LoadRBF">True to load the RBF file, or false to inhibit the RBF from loading.</param>
		public AL1G(Int64 BoardNumber, bool LoadRBF)
		{
			LogMessage(tsMainTrace.TraceInfo, string.Format("Board {0}",BoardNumber), "Creating AL1G") ;
			CreateHardware(BoardNumber, LoadRBF);
			UInt32 am = (UInt32)Math.Pow(2, hardware.userEEPROM.Data[12]);
			if (am < 0x4000000) am = 0x4000000;
			CreateConstants(am);

			LogMessage(tsMainTrace.TraceInfo, Diagnostics, "Diagnostics");
		}

		#endregion

		#region Public Properties
		#endregion

		#region IProcessingCaps Members
		/// <summary>
		/// Returns a writable reference for common Hardware Specific Processing capabilities.
		/// </summary>
		public IProcessingCaps PC
		{
			get { return this; }
		}

		#endregion

		#region IALBoard Members

		/// <summary>
		/// Reads the serial number of the board.  This serial number is programmed at the Factory.
		/// </summary>
		public int SerialNumber
		{
			get
			{
				int s = (hardware.userEEPROM.Data[5] << 24)
					| (hardware.userEEPROM.Data[6] << 16)
					| (hardware.userEEPROM.Data[7] << 8)
					| (hardware.userEEPROM.Data[8]);

				return s;
			}
		}

		/// <summary>
		/// Read only string containing the Board Type.
		/// </summary>
		public virtual string BoardType
		{
			get 
			{
				return "AL81G";
			}
		}

		/// <summary>
		/// Gets the version of locally running FPGA program in the format of "0xDDMMYY".
		/// </summary>
		public int FPGAVersion
		{
			get
			{
				return (int)hardware.FPGA.FPGAVERSION;
			}
		}

		/// <summary>
		/// Reads or Writes the OEMNumber.
		/// </summary>
		public int OEMNumber
		{
			get
			{
				return (int)hardware.FPGA.OEMNumber;
			}
			set
			{
				hardware.FPGA.OEMNumber = (int)value;
			}
		}

		public int subSystemID
		{
			get
			{
				return (int)hardware.FPGA.subSystemID;
			}
			set
			{
				hardware.FPGA.subSystemID = (ushort)value;
			}
		}

		public int subVendorID
		{
			get
			{
				return (int)hardware.FPGA.subVendorID;
			}
			set
			{
				hardware.FPGA.subVendorID = (short)value;
			}
		}

		/// <summary>
		/// Reads or Writes the Customer Number
		/// </summary>
		public int CustomerNumber	// R/W 16 bits
		{
			get
			{
				return (hardware.userEEPROM.Data[13] + (hardware.userEEPROM.Data[14] << 8));
			}
			set
			{
				hardware.userEEPROM.Data[13] = (byte)(value & 0xFF);
				hardware.userEEPROM.Data[14] = (byte)(value >> 8);
				hardware.FPGA.oldCustomerNumber = (ushort)(value);
			}
		}

		/// <summary>
		/// DumpFPGARegs - Returns string containing the FPGA Register values.
		/// </summary>
		/// <returns>string containing register values</returns>
		public string DumpFPGARegs()
		{
			uint encoderPosition = hardware.FPGA.ENCCP;
			return hardware.FPGA.DumpRegs(true);
		}

		/// <summary>
		/// DumpPLXRegs - Returns string containing the PLX Chip Register values.
		/// </summary>
		/// <returns>string containing register values</returns>
		public string DumpPLXRegs()
		{
			return hardware.FPGA.PLXDumpRegs();
		}

		/// <summary>
		/// Returns the Temperature of the board
		/// </summary>
		public double Temperature	// RO
		{ 
			get { return hardware.ReadTestAD(15); }
		}

		/// <summary>
		/// Diagnostics - Returns a report of board identity, supported features, temperature and voltages.
		/// </summary>
		public string Diagnostics
		{
			get
			{
				string d = this.BoardType + " Diagnostics\n";
				d += "------------------\n";
				d += "   DEBUG Build\n";
				d += "------------------\n";
				Version v = new Version();
				string[] fullname = v.FullName().Split(new char[] { ',' }, 4);
				d += string.Format("ALN_Hardware{0}\n\n", fullname[1]);
				d += string.Format(" ALPLX Type:\n  {0}\n\n", hardware.FPGA.P);
				d += "Serial Number : " + this.SerialNumber + "\n";
				d += "Customer #    : " + this.CustomerNumber + "\n";
				d += "FPGA Version  : " + this.FPGAVersion.ToString("X6") + "\n";
				d += "FB Revision   : ";
				for (int i = 0; i < 8; i++)
				{
					d += string.Format("{0:X2}", hardware.featureMap.Map[i]);
				}
				d += "\n";
				d += "\n        Hardware Supported Features\n";
				d += "-----------------------------------------\n";
				d += "minSRD is " + hardware.featureMap.MinSRD + "\n";
				if (hardware.featureMap.RelativeThresholdGates)
					d += "Relative Threshold Gates\n";
				if (hardware.featureMap.LinearGates)
					d += "Linear Gates\n";
				if (hardware.featureMap.CustomThresholdGates)
					d += "Custom Threshold Gates\n";
				if (hardware.featureMap.Interleave)
					d += "Interleave\n";
				if (hardware.featureMap.DualChannel)
					d += "Dual Channel\n";
				d += "\n      Temperature\n";
				d += "-----------------------\n";
				d += string.Format("Main A/D Temperature {0, 3:F0} deg C\n", hardware.ReadTestAD(15));
				d += "\n        Voltages\n";
				d += "----------------------------\n";
				d += string.Format("+12V Bus supply      {0, 5:F1} V\n", hardware.ReadTestAD(0));
				d += string.Format("+7.2V PLL supply     {0, 5:F1} V\n", hardware.ReadTestAD(1));
				d += string.Format("+5.0V Bus supply     {0, 5:F1} V\n", hardware.ReadTestAD(2));
				d += string.Format("+3.3V Bus supply     {0, 5:F1} V\n", hardware.ReadTestAD(3));
				d += string.Format("+1.8V FPGA supply    {0, 5:F1} V\n", hardware.ReadTestAD(4));
				d += string.Format("+1.3V termination    {0, 5:F1} V\n", hardware.ReadTestAD(5));
				d += string.Format("Offset DAC output    {0, 5:F1} V\n", hardware.ReadTestAD(6));
				d += string.Format("A/D Converter in     {0, 5:F1} V\n", hardware.ReadTestAD(7));
				d += string.Format("LVDS Threshold       {0, 5:F1} V\n", hardware.ReadTestAD(8));
				d += string.Format("-5.0V A/D supply     {0, 5:F1} V\n", hardware.ReadTestAD(9));
				d += string.Format("-5.0V analog supply  {0, 5:F1} V\n", hardware.ReadTestAD(10));
				d += string.Format("-12V Bus supply      {0, 5:F1} V\n", hardware.ReadTestAD(11));
				d += string.Format("Trigger threshold    {0, 5:F1} V\n", hardware.ReadTestAD(12));
				d += string.Format("Gain DAC output      {0, 5:F1} V\n", hardware.ReadTestAD(13));
				d += string.Format("PLL tune voltage     {0, 5:F1} V\n", hardware.ReadTestAD(14));
				return d;
			}
		}
		/// <summary>
		/// Not Relaesed - Variant of Diagnostics method for burnin results.
		/// </summary>
		public string DiagnosticsBurnIn
		{
			get
			{
				string d = this.BoardType + " Burnin\n";
				d += "------------------\n";
				d += "\n        Voltages\n";
				d += "----------------------------\n";
				d += string.Format("+12V Bus supply      {0, 5:F1} V\n", hardware.ReadTestAD(0));
				d += string.Format("+7.2V PLL supply     {0, 5:F1} V\n", hardware.ReadTestAD(1));
				d += string.Format("+5.0V Bus supply     {0, 5:F1} V\n", hardware.ReadTestAD(2));
				d += string.Format("+3.3V Bus supply     {0, 5:F1} V\n", hardware.ReadTestAD(3));
				d += string.Format("+1.8V FPGA supply    {0, 5:F1} V\n", hardware.ReadTestAD(4));
				d += string.Format("+1.3V termination    {0, 5:F1} V\n", hardware.ReadTestAD(5));
				d += string.Format("Offset DAC output    {0, 5:F1} V\n", hardware.ReadTestAD(6));
				d += string.Format("A/D Converter in     {0, 5:F1} V\n", hardware.ReadTestAD(7));
				d += string.Format("-3.3V ECL supply     {0, 5:F1} V\n", hardware.ReadTestAD(8));
				d += string.Format("-5.0V A/D supply     {0, 5:F1} V\n", hardware.ReadTestAD(9));
				d += string.Format("-5.0V analog supply  {0, 5:F1} V\n", hardware.ReadTestAD(10));
				d += string.Format("-12V Bus supply      {0, 5:F1} V\n", hardware.ReadTestAD(11));
				d += string.Format("Trigger threshold    {0, 5:F1} V\n", hardware.ReadTestAD(12));
				d += string.Format("Gain DAC output      {0, 5:F1} V\n", hardware.ReadTestAD(13));
				d += string.Format("PLL tune voltage     {0, 5:F1} V\n", hardware.ReadTestAD(14));
				return d;
			}
		}

		/// <summary>
		/// Read-only property that returns the number of Follower Channels.
		/// </summary>
		public int NumFollowers
		{
			get { return 4; }
		}
		/// <summary>
		/// Read-Only property that returns the number of Peak Detector Chains available for the board.
		/// </summary>
		public int NumPeakDetectors
		{
			get { return (int) hardware.FPGA.NGPR; }
		}
		/// <summary>
		/// Read-Only property that returns the number of Sparsify Peak Detector Chains available for the board.
		/// </summary>
		public virtual int NumSPPeakDetectors
		{
			get { return (int) 0; }
		}
		/// <summary>
		/// Read-Only property that returns the number of gates per Peak Detector.
		/// Can be used to size the Gates array.
		/// </summary>
		public int NumGatesPerPeakDetector
		{
			get { return (int) hardware.FPGA.PDGATENUM; }
		}


		#endregion

		private int RoundInt(int Value, int Gran)
		{
			int rem = Value % Gran;
			if (rem > 0)
			{
				return Value + Gran - rem;
			}
			return Value;
		}


		/// <summary>
		/// Converts a voltage range in millivolts into the trigger threshold range units that the
		/// FPGA uses.
		/// </summary>
		/// <param name="Thres_mV"></param>
		/// <param name="inRange_mV"></param>
		/// <returns></returns>
		public int CalcThresholdTriggerRange(int Thres_mV, double inRange_mV)		// note order of parameters
		{
			// Note: This range is not what the front uses - but what the real dac
			// translates applied voltages to.
			return (int)((Thres_mV / inRange_mV)*1000 + 2048);
		}


		/// <summary>
		/// Converts XMC trigger voltage level, in millivolts, into BNC units
		/// </summary>
		/// <param name="mV">Voltage in millivolts</param>
		/// <returns>Integer containing voltage point to be used by hardware</returns>
		public int CalcBNCTriggerRange(int mV)
		{
			return (int)((double)mV/3 +2048);
		}


		/// <summary>
		/// Read Property for [SMC|BNC|Internal]
		/// </summary>
		protected eTriggerMode TriggerSource
		{
			get
			{
				switch (hardware.FPGA.TRIGSRC)
				{
					case 0:
						return eTriggerMode.Software;
					case 1:
						return eTriggerMode.SMC;
					case 2:
						return eTriggerMode.BNC;
					case 3:
						return eTriggerMode.Encoder;
					case 4:
						return eTriggerMode.Threshold;
					default:
						return eTriggerMode.Undefined;
				}
			}
			set
			{
				switch (value)
				{
					case eTriggerMode.Software:
						hardware.FPGA.TRIGSRC = 0;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.ManualSoftware:
						hardware.FPGA.TRIGSRC = 0;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.SoftwareSMCOutDisable:
						hardware.FPGA.TRIGSRC = 0;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 0; //0v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.InternalRepRate:
						hardware.FPGA.TRIGSRC = 0;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.SMC:
						hardware.FPGA.TRIGSRC = 1;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 1;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 0;
						hardware.FPGA.SMCOUT = 0; //0v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.SMC_Sync:
						hardware.FPGA.TRIGSRC = 1;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 0;
						hardware.FPGA.SMCOUT = 0; //0v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.BNC:
						hardware.FPGA.TRIGSRC = 2;
						hardware.FPGA.BNCOUTEN = 0;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCPOL = 0;
						hardware.FPGA.BNCOUT = 0; //0v
						hardware.FPGA.SMCSRC = 2;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.BNC_Sync:
						hardware.FPGA.TRIGSRC = 2;
						hardware.FPGA.BNCOUTEN = 0;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCPOL = 0;
						hardware.FPGA.BNCOUT = 0; //0v
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.Encoder:
						hardware.FPGA.TRIGSRC = 3;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 7;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 7;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.Threshold:
						hardware.FPGA.TRIGSRC = 4;
						hardware.FPGA.BNCOUTEN = 1;
						hardware.FPGA.BNCSRC = 4;
						hardware.FPGA.BNCPOL = 1;
						hardware.FPGA.BNCOUT = 3; //3v
						hardware.FPGA.SMCSRC = 4;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.BNC_QTRIGtoSMC:
						hardware.FPGA.TRIGSRC = 2;
						hardware.FPGA.BNCOUTEN = 0;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCPOL = 0;
						hardware.FPGA.BNCOUT = 0; //0v
						hardware.FPGA.SMCSRC = 3;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.BNC_wSMC_Enable:
						hardware.FPGA.TRIGSRC = 2;
						hardware.FPGA.BNCSRC = 0;
						hardware.FPGA.BNCOUTEN = 0;
						hardware.FPGA.BNCOUT = 0; //0v
						hardware.FPGA.BNCTERM = 0;
						hardware.FPGA.SMCSRC = 5;
						hardware.FPGA.SMCOUT = 3; //3v
						hardware.FPGA.SMCPOL = 1;
						break;
					case eTriggerMode.Advanced:
						break;
				}
			}
		}

		/// <summary>
		/// CalculateISvars calculates all the minimum start positions and lengths for the RBF
		/// file, so that we do not acquire unneccessary  samples.
		/// </summary>
		/// <param name="ap">AcqParams structure that contains all relavent parameters for
		/// the acquisition.</param>
		protected virtual void CalculateISvars(AcqParams_AL1G ap)
		{
			int origAcqStart = ap.AcqStart;
			int AcqLength = ap.AcqLength;
			int origWFStart = ap.WaveformStart;
			int WFLength = ap.WaveformLength;
			eTriggerMode TM = ap.TriggerMode;
			int SRD = ap.SampleRateDivisor + 1;
			int IntFactor = ap.InterpolationFactor;

			// Shift origAcqStart to compensate for trigger latency
			int NewAcqStart = origAcqStart + Constants.AcqOffsetCorrection_AR(TM) * IntFactor / SRD;			// The ad843 is SRD dependent

			// Integer divide, use - side calc to keep buttons on boundary
			int A_iStart;
			if (NewAcqStart >= 0)
			{
				A_iStart = (NewAcqStart / IntFactor) * SRD;
			}
			else
			{
				A_iStart = ((NewAcqStart - IntFactor + 1) / IntFactor) * SRD;
			}

			A_iStart -= Constants.IntOffset_AR(IntFactor);

			// use - side calc to keep buttons on boundary

			int D_iStart = A_iStart;

			// Calculate Coarse offset into Intrerpolater stream
			int I_iStart = ( D_iStart + Constants.IntOffset_AR(IntFactor)) * IntFactor / SRD;

			// Calculate the Fine Offset
			int extraStartSamples = (NewAcqStart - I_iStart);

			//Calculate ALength
			int A_iLength;
			A_iLength = ((AcqLength + extraStartSamples + Constants.ILengthCorrection_SR(IntFactor) + (IntFactor-1)) / IntFactor) * SRD;

			int D_iLength = ((A_iLength - 1) / SRD) + 1;



			// Gates
			int I_iLength = D_iLength * IntFactor + Constants.ILengthCorrection2_SR(IntFactor);

			ap.isExtraStartSamples_SR = extraStartSamples;
			ap.isAStart_AR = A_iStart;
			ap.isDStart_DR = D_iStart;
			ap.isIStart_SR = I_iStart;
			ap.isALength = A_iLength;
			ap.isDLength = D_iLength;
			ap.isILength = I_iLength;
			Debug.Assert((NewAcqStart - I_iStart) >= 0, "AcqStart-isIStart is Negative", "In CalcISvars the Calculation (AcqStart - isIStart)  is Negative. This will cause incorrect Data and DMA Timeouts.");
		}

		/// <summary>
		/// ProgramAcqSection converts the AcqParams structure into relavent register
		/// values to configure the hardware to collect data.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection.</param>
		protected virtual void ProgramAcqSection(AcqParams_AL1G ap)
		{
			int AcqStart = ap.AcqStart;
			int AcqLength = ap.AcqLength;
			int WaveformStart = ap.WaveformStart;
			int WaveformLength = ap.WaveformLength;
			int FWD = ap.FullWaveFormDownloads;
			eTriggerMode TriggerMode = ap.TriggerMode;
			int SampleRateDivisor = ap.SampleRateDivisor + 1;
			int InterpolationFactor = ap.InterpolationFactor;
			int MultiTriggerCount = ap.MultiTriggerCount;
			int MultiTriggerHoldoff = ap.MultiTriggerHoldoff;


			int isAStart = ap.isAStart_AR;
			int isIStart = ap.isIStart_SR;
			int isALength = ap.isALength;
			int isILength = ap.isILength;
			int extraStart = ap.isExtraStartSamples_SR;

			ushort FPOSTDELAY;
			bool PreTriggers;

			// Calculate different delay (boundary) params and PreTrigger
			int clocks;
			if (isAStart >= Constants.PrePostBoundary_AR)
			{
				PreTriggers = false;
				clocks = isAStart - Constants.PrePostBoundary_AR;
				FPOSTDELAY = (ushort)(clocks % Constants.BlockSize);
			}
			else
			{
				PreTriggers = true;
				clocks = Constants.PrePostBoundary_AR - 1 - isAStart;
				FPOSTDELAY = (ushort)(Constants.BlockSize - 1 - (clocks % Constants.BlockSize));
			}

			uint CPOSTDELAY = (uint)(clocks / Constants.BlockSize);
			// work to add another 512 byte block to hopefully to take care of really short waveforms
			// really short waveforms generate a DMA timout

			uint CACQLEN_tmp = (uint)((isALength + FPOSTDELAY + (Constants.BlockSize * 2 -1) + 16 * SampleRateDivisor) / Constants.BlockSize );

			if(PreTriggers == true)
			{
				if( CACQLEN_tmp <= (CPOSTDELAY+1) )
					CACQLEN_tmp = CPOSTDELAY+2;
			}
				
			// Go thru register values slowly, if we start messing them up, simply failure
			// since we stop any collection.
			hardware.FPGA.SAMPLERATE = (byte)(SampleRateDivisor - 1);
			if (PreTriggers)
			{
				hardware.FPGA.PRETRIGGER = 1;
			}
			else
			{
				hardware.FPGA.PRETRIGGER = 0;
			}
			hardware.FPGA.ACQLEN = (uint)(isALength + Constants.ALengthCorrection_AR);
			hardware.FPGA.CACQLEN = CACQLEN_tmp;
			hardware.FPGA.FPOSTDELAY = FPOSTDELAY;
			hardware.FPGA.CPOSTDELAY = CPOSTDELAY;
			hardware.FPGA.NUMWF = (uint)((long)Constants.AmountOfMemory / Constants.BlockSize / ((long)CACQLEN_tmp + 1));
			hardware.FPGA.WDGOFF = (uint)(WaveformStart + extraStart);
			hardware.FPGA.WDGLEN = (uint)(WaveformLength + Constants.WFLengthCorrection_SR);
			hardware.FPGA.WDGNA = (uint)FWD;

			if (ap.MultiTriggerHoldoff > 0)
			{
				if (MultiTriggerCount == 0)
				{
					MultiTriggerCount = 1;
				}

				if (MultiTriggerHoldoff < 32 * (CPOSTDELAY + (long)CACQLEN_tmp + 3) + 10)
				{
					MultiTriggerHoldoff = (int)(32 * ((int)(CPOSTDELAY + CACQLEN_tmp) + 3) + 10);
				}
			}
			else
			{
				MultiTriggerCount = 1;
			}

			if (ap.TriggerMode == eTriggerMode.InternalRepRate)
			{
				hardware.FPGA.MTCNT = 255;
			}
			else
			{
				hardware.FPGA.MTCNT = (byte)(MultiTriggerCount - 1);
			}

			if (MultiTriggerHoldoff > 2)
			{
				hardware.FPGA.MTHOLDOFF = (uint)(MultiTriggerHoldoff - 2);
			}
			else
			{
				hardware.FPGA.MTHOLDOFF = 0;
			}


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
			}

			// Programming trigger mode parameters
			TriggerSource = ap.TriggerMode;
			hardware.FPGA.TRIGPOL = ap.TriggerPol;
			if (ap.TriggerMode == eTriggerMode.Advanced)
			{
				byte Mode = (byte)(ap.AdvancedTriggerValue & 0X0F);
				byte BNCCON = (byte)((ap.AdvancedTriggerValue >> 8) & 0XFF);
				byte SMCCON = (byte)((ap.AdvancedTriggerValue >> 16) & 0X3F);

				hardware.FPGA.ATC = Mode;
				hardware.FPGA.BNCCON = BNCCON;
				hardware.FPGA.SMCCON = SMCCON;
			}

			// We can't allow non-Dword DMA's so we must adjust the final size
			ap.isDMAWaveformLength = this.RoundInt(WaveformLength, Constants.SamplesPerDWord) * Constants.NumBytesPerSample;
			ap.isDMAFullWaveformLength = this.RoundInt(isILength, Constants.SamplesPerDWord) * Constants.NumBytesPerSample;
		}


		/// <summary>
		/// ProgramProcessingSection converts the AcqParams structure into relavent register
		/// values to configure the hardware to perform waveform processing.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection.</param>
        protected virtual void ProgramProcessingSection(AcqParams_AL1G ap)
		{
			// Save Watchdog registers, because the follower acqusition program overwrites them
			uint isS = hardware.FPGA.WDGOFF;
			uint isL = hardware.FPGA.WDGLEN;
			uint isN = hardware.FPGA.WDGNA;

			// Set up the Follower Values
			ProcessingSetup p = ap.Processing;

			hardware.FPGA.PDENABLE = 0;	// Stop the peak detector Array
			hardware.FPGA.PDADDCLR = 1;

			hardware.FPGA.FOLNEGOFF = (ushort) ap.Processing.NegativeOffsetDelay;

			hardware.FPGA.FOL1OFF = (uint)p.Followers[0].Offset;
			hardware.FPGA.FOL1LEN = (uint)p.Followers[0].Length;
			hardware.FPGA.FOL1THRES = (ushort)p.Followers[0].Threshold;
			hardware.FPGA.FOL1MODEA = (byte)(p.Followers[0].AbsValue ? 1 : 0);
			hardware.FPGA.FOL1MODEPT = (byte)(p.Followers[0].PosThresCross ? 1 : 0);

			hardware.FPGA.FOL2OFF = (uint)p.Followers[1].Offset;
			hardware.FPGA.FOL2LEN = (uint)p.Followers[1].Length;
			hardware.FPGA.FOL2THRES = (ushort)p.Followers[1].Threshold;
			hardware.FPGA.FOL2MODEA = (byte)(p.Followers[1].AbsValue ? 1 : 0);
			hardware.FPGA.FOL2MODEPT = (byte)(p.Followers[1].PosThresCross ? 1 : 0);
			hardware.FPGA.FOL2REF = p.Followers[1].Reference;

			hardware.FPGA.FOL3OFF = (uint)p.Followers[2].Offset;
			hardware.FPGA.FOL3LEN = (uint)p.Followers[2].Length;
			hardware.FPGA.FOL3THRES = (ushort)p.Followers[2].Threshold;
			hardware.FPGA.FOL3MODEA = (byte)(p.Followers[2].AbsValue ? 1 : 0);
			hardware.FPGA.FOL3MODEPT = (byte)(p.Followers[2].PosThresCross ? 1 : 0);

			hardware.FPGA.FOL4OFF = (uint)p.Followers[3].Offset;
			hardware.FPGA.FOL4LEN = (uint)p.Followers[3].Length;
			hardware.FPGA.FOL4THRES = (ushort)p.Followers[3].Threshold;
			hardware.FPGA.FOL4MODEA = (byte)(p.Followers[3].AbsValue ? 1 : 0);
			hardware.FPGA.FOL4MODEPT = (byte)(p.Followers[3].PosThresCross ? 1 : 0);
			hardware.FPGA.FOL4REF = p.Followers[3].Reference;

            // setup the PeakDetector references and gates
            for(int i=0;i<p.PeakDetectors.Length;i++)
			{
				switch (i)
				{
					case 0:
						hardware.FPGA.GPRS0 = (byte) p.PeakDetectors[i].Reference;
						break;
					case 1:
						hardware.FPGA.GPRS1 = (byte) p.PeakDetectors[i].Reference;
						break;
					case 2:
						hardware.FPGA.GPRS2 = (byte) p.PeakDetectors[i].Reference;
						break;
					case 3:
						hardware.FPGA.GPRS3 = (byte) p.PeakDetectors[i].Reference;
						break;
					case 4:
						hardware.FPGA.GPRS4 = (byte)p.PeakDetectors[i].Reference;
						break;
					case 5:
						hardware.FPGA.GPRS5 = (byte)p.PeakDetectors[i].Reference;
						break;
					case 6:
						hardware.FPGA.GPRS6 = (byte)p.PeakDetectors[i].Reference;
						break;
					case 7:
						hardware.FPGA.GPRS7 = (byte)p.PeakDetectors[i].Reference;
						break;
				}
			}

			for (int j = 0; j < p.PeakDetectors.Length; j++)
			{
				for (int i = 0; i < p.PeakDetectors[j].Gates.Length; i++)
				{
					if (p.PeakDetectors[j].Gates[i] != null)
					{
						hardware.FPGA.PDOFF = (uint)(p.PeakDetectors[j].Gates[i].Offset - 1);
						hardware.FPGA.PDGLEN = (uint)p.PeakDetectors[j].Gates[i].Length;
						hardware.FPGA.PDTHRES = (ushort)p.PeakDetectors[j].Gates[i].Threshold;
						hardware.FPGA.PDMODEABS = (byte)(p.PeakDetectors[j].Gates[i].Absmode ? 1 : 0);
						hardware.FPGA.PDMODEEN = (byte)(p.PeakDetectors[j].Gates[i].Enable ? 1 : 0);
						hardware.FPGA.PDTRANS = (byte)j;
					}
					else
					{
						break;
					}
				}
				hardware.FPGA.PDOFF = 0;
				hardware.FPGA.PDMODEEN = 0;
				hardware.FPGA.PDTRANS = (byte)j;
			}

			hardware.FPGA.PDENABLE = 1;

			// Restore Watchdog to unit
			hardware.FPGA.WDGOFF = isS;
			hardware.FPGA.WDGLEN = isL;
			hardware.FPGA.WDGNA = isN;
			ap.isDMAResultSize = 20 + (ap.Processing.NumberOfTotalGates * 20);
		}


		/// <summary>
		/// ProgramChannelParams is used to program the offset and gain values of the hardware
		/// to set the sensitivity of the acqusition.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection.</param>
		protected virtual void ProgramChannelParams(AcqParams_AL1G ap)
		{
			switch (ap.InputRange)
			{
				case eInputRange_AL1G.IR_1000:
					{
						hardware.FPGA.IVR = 0;
						
						// v10.22 - programing the offset differently...
						hardware.dacs["Offset"] = (ushort) ( (hardware.userEEPROM.Data[30] << 8)
							+
							(hardware.userEEPROM.Data[31]) 
							+ 
							ap.ADOffset );

						hardware.dacs["Gain"] = (ushort) ( (hardware.userEEPROM.Data[22] << 8)
											+
											(hardware.userEEPROM.Data[23]) );
					}
			
					break;
				case eInputRange_AL1G.IR_500:
					{
						hardware.FPGA.IVR = 1;
						
						// v10.22 - programing the offset differently...
						hardware.dacs["Offset"] = (ushort) ( (hardware.userEEPROM.Data[28] << 8)
							+
							(hardware.userEEPROM.Data[29]) 
							+ 
							ap.ADOffset );


						hardware.dacs["Gain"] = (ushort) ( (hardware.userEEPROM.Data[20] << 8)
							+
							(hardware.userEEPROM.Data[21]) );
					}
					break;
				case eInputRange_AL1G.IR_250:
					{
						hardware.FPGA.IVR = 2;
						
						// v10.22 - programing the offset differently...
						hardware.dacs["Offset"] = (ushort) ( (hardware.userEEPROM.Data[26] << 8)
							+
							(hardware.userEEPROM.Data[27]) 
							+ 
							ap.ADOffset );


						hardware.dacs["Gain"] = (ushort) ( (hardware.userEEPROM.Data[18] << 8)
							+
							(hardware.userEEPROM.Data[19]) );

					}
					break;
				case eInputRange_AL1G.IR_125:
					{
						hardware.FPGA.IVR = 3;
						
						// v10.22 - programing the offset differently...
						hardware.dacs["Offset"] = (ushort) ( (hardware.userEEPROM.Data[24] << 8)
							+
							(hardware.userEEPROM.Data[25]) 
							+ 
							ap.ADOffset );

						hardware.dacs["Gain"] = (ushort) ( (hardware.userEEPROM.Data[16] << 8)
							+
							(hardware.userEEPROM.Data[17]) );
					}
					break;
			}

			// Fix function for the Trigger
			if (ap.TriggerMode == eTriggerMode.BNC || ap.TriggerMode == eTriggerMode.BNC_Sync ||
				ap.TriggerMode == eTriggerMode.BNC_wSMC_Enable || ap.TriggerMode == eTriggerMode.BNC_QTRIGtoSMC)
				hardware.dacs["ThresholdTrigRef"] = (ushort) ap.BNCThreshold;
			else if (ap.TriggerMode == eTriggerMode.Threshold)
				hardware.dacs["ThresholdTrigRef"] = (ushort) ap.SignalThreshold;
		}

		/// <summary>
		/// ProgramThresholdParams is reserved for threshold configuration; it currently does nothing.
		/// </summary>
		/// <param name="ap"></param>
		protected virtual void ProgramThresholdParams(AcqParams_AL1G ap)
		{
		}

		/// <summary>
		/// ProgramEncoderParams converts the AcqParams structure into relavent register
		/// values to configure the hardware to sync with an Encoder.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection.</param>
		protected virtual void ProgramEncoderParams(AcqParams_AL1G ap)
		{
			hardware.FPGA.ENCINC = (ushort)ap.EncTrigger.Increment;
			hardware.FPGA.ENCLLP = (uint)ap.EncTrigger.LowerLimitPosition;
			hardware.FPGA.ENCULP = (uint)ap.EncTrigger.UpperLimitPosition;
			// set scan direction
			switch (ap.EncTrigger.Mode)
			{
				case eEncoderMode.Quadrature:
					hardware.FPGA.ENCSDMODE = 0;
					break;
				case eEncoderMode.StepDirection:
					hardware.FPGA.ENCSDMODE = 1;
					hardware.FPGA.ENCCWMODE = 0;	// not required
					break;
				case eEncoderMode.CWCCW:
					hardware.FPGA.ENCSDMODE = 1;
					hardware.FPGA.ENCCWMODE = 1;
					break;
			}
			if (ap.EncTrigger.UpdateDigitalIO)
			{
				hardware.FPGA.ENCLOWDIR = (byte)(ap.EncTrigger.DigitalIO_Dir0?1:0);
				hardware.FPGA.ENCHIDIR = (byte)(ap.EncTrigger.DigitalIO_Dir1?1:0);
				hardware.FPGA.ENCDATA = (ushort)ap.EncTrigger.DigitalIO;
			}
			hardware.FPGA.ENCTRIGEN = 1;
			if (ap.EncTrigger.ClearCounters) hardware.FPGA.ENCCLRCNT = 1;
			else hardware.FPGA.ENCSLSTART = 1;
		}

		/// <summary>
		/// ProgramAcqParams takes a AcqParams Structure and converts the pertinent parts into
		/// hardware register values, autoprograming the hardware for data acqusition.
		/// <para/>
		/// Note: This function is called by the <see cref="StartCollection"/> method.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection.</param>
		protected virtual void ProgramAcqParams(AcqParams_AL1G ap)
		{
			// Calculates the majority of values for the ProgramAcqSection
			this.CalculateISvars(ap);

			this.ProgramAcqSection(ap);
			this.ProgramProcessingSection(ap);

			// Only do the next bits if we are supposed to
			if (ap.SetAllAcqParameters)
			{
				ProgramChannelParams(ap);

				ProgramEncoderParams(ap);
				
				// Wait for the DACs to settle after programming them
				hardware.WaitForDACSettle();
			}
		}

		/// <summary>
		/// Validate checks all input parameters for validity, including verifying that
		/// the AmountOfSamples variable does not overflow the memory of the board.
		/// </summary>
		/// <param name="ap">ACQParams structure to be validated.</param>
		/// <returns>New ACQParams struct that is updated with any required changes</returns>
		protected virtual AcqParams_AL1G validate(AcqParams_AL1G ap)
		{
			AcqParams_AL1G rval = (AcqParams_AL1G)ap.Clone();

			if (rval.FullWaveFormDownloads > 254)
			{
				throw new exInvalidAcqParam("<AL1G.validate> FullWaveFormDownloads must be less than 255");
			}
			return rval;
		}

		/// <summary>
		/// ParseWaveformData takes the raw data from the DMA, formats it and assigns it to the
		/// Result object, with all the appropriate extra bits of information which is needed to
		/// make the data useful.
		/// </summary>
		/// <param name="data">Byte Array containing raw data</param>
		/// <param name="Offset">Offset into raw data in bytes</param>
		/// <param name="Len">Length in bytes of the waveform data</param>
		/// <param name="r">Result structure that will be filled with waveform data and data packet</param>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="FullDownload">True when a full download is being received</param>
		protected virtual void ParseWaveformData(Byte[] data, int Offset, int Len, Result r, AcqParams_AL1G ap, bool FullDownload)
		{
			// Copy the raw 8-bit samples into the waveform; no processing is required.
			Byte[] i8 = (Byte[])r.Waveforms[0].Data;
			r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
			for (int i = 0; i < Len; i++)
			{
				i8[i] = data[i + Offset];
			}

			for (int i = 0; i < r.Waveforms.Length; i++)
			{
				// Assign the extra bits that come along with the waveform here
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
		/// BuildNewResult creates a new Result packet object.  WARNING: This can be expensive.
		/// If this method becomes too expensive, we need to make an internal pool of Result objects
		/// that can be reused once their lifetimes have expired.
		/// </summary>
		/// <param name="ap">ACQParams that we will use to build the result packet</param>
		/// <param name="WaveformLength">Length in bytes of the waveform data returned from the
		/// hardware.</param>
		/// <param name="NumGates">Amount of gates returned from the hardware</param>
		/// <returns></returns>
        protected virtual Result BuildNewResult(AcqParams_AL1G ap, int WaveformLength, int NumGates)
		{
			return new Result(ap, WaveformLength, 4, NumGates, 1);
		}
		
		/// <summary>
		/// CreateResultArray is used to build the array that holds each waveforms result packet.
		/// This method can actually be over-ridded by the user application in order to implement
		/// a lifetime management policy, or something similar.
		/// </summary>
		/// <param name="numTriggers">Number of trigger waveforms that were collected</param>
		/// <returns>An array of Result objects</returns>
		protected virtual Result[] CreateResultArray(int numTriggers)
		{
			return new Result[numTriggers];
		}

		/// <summary>
		/// ParseReturnData takes the raw data buffer received from the FPGA and converts it
		/// into result data for the user to consume.  It calls the ParseWaveformData method
		/// in order to slice the waveform data and handles re-assembling the follower and
		/// peak detector arrays into their appropriate results packets.  Finally, it returns
		/// the Result to the user application.
		/// </summary>
		/// <param name="data">Raw byte array as received from hardware</param>
		/// <param name="Offset">Position in byte array to start parsing</param>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="SizeOfResult">Returns the calculated offset parameter that is required by
		/// the superClass (supporting multiple trigger returns).</param>
		/// <returns>Valid Result struct that can be used by the consumer.</returns>
		protected virtual Result ParseReturnData(Byte[] data, int Offset, AcqParams_AL1G ap, out int SizeOfResult)
		{
			// Lets create a new result packet here
			Result r;
			int DataOffset=0, DMASize=0, extraOffset=0;
			bool FullWaveform;

			// Calculating these things that might otherwise be re-calcd on each read.
			int extraStartSamples = ap.isExtraStartSamples_SR;

			// Figure out if this was a Full Waveform Download
			if (ap.FullWaveFormDownloads > 0 && (ap.ProcessedTriggers % ap.FullWaveFormDownloads) == 0)
			{
				DataOffset = ap.AcqLength;
				DMASize = ap.isDMAFullWaveformLength;
				extraOffset = extraStartSamples;
				FullWaveform = true;
			}
			else
			{
				DataOffset = ap.WaveformLength;
				DMASize = ap.isDMAWaveformLength;
				extraOffset = 0;
				FullWaveform = false;
			}

			// Verify that the Marker WORD is valid
			// We use our own logic here to make sure that the code
			// will pass a DWORD aligned DMA, no matter what the original endianess of the buffer
			// was.
			int MarkerDWord = (((int)data[DMASize + 3 + Offset]) << 24)
				+ (((int)data[DMASize + 2 + Offset]) << 16)
				+ (((int)data[DMASize + 1 + Offset]) << 8)
				+ (((int)data[DMASize + Offset]));

			int MDOffset = DMASize + Offset;

			// Not the same nasty hex comparison as the original ALN code - this make much
			// more sense when viewed from Hex
			if( ( MarkerDWord & 0xFFFF00 ) != 0x444D00 )
			{
				string e = MarkerDWord.ToString("X8") + " <-> "
				+ data[DMASize + Offset].ToString("X2")
				+ data[DMASize + 1 + Offset].ToString("X2")
				+ data[DMASize + 2 + Offset].ToString("X2")
				+ data[DMASize + 3 + Offset].ToString("X2")
				+ " - "
				+ data[DMASize + 4 + Offset].ToString("X2")
				+ data[DMASize + 5 + Offset].ToString("X2")
				+ data[DMASize + 6 + Offset].ToString("X2")
				+ data[DMASize + 7 + Offset].ToString("X2")
				+ "\n";
				if (this.tsMainTrace.TraceError)
				{
					this.LogMessage(true, e, "Invalid Marker DWord");
					this.LogMessage(true, "\n" + hardware.FPGA.DumpRegs(true), "Invalid Marker DWord");
					this.LogAcqParams(ap);
				}

				if (this.tsDataTrace.TraceVerbose)
				{
					this.LogMessage(true, Offset.ToString(), "Offset=");
					this.LogMessage(true, MDOffset.ToString(), "MDOffset=");
					this.LogDataBlock(data, 0, data.Length);
				}
				else if (tsDataTrace.TraceInfo)
				{
					this.LogMessage(true, Offset.ToString(), "Offset=");
					this.LogMessage(true, MDOffset.ToString(), "MDOffset=");
					this.LogDataBlock(data, Offset, MDOffset-Offset+4);
				}

				throw new exInvalidMarkerDWord(e + "\n" + hardware.FPGA.DumpRegs(true));
			}

			r = this.BuildNewResult(ap, DataOffset, ap.Processing.NumberOfGatesOnChannel(0));
			this.ParseWaveformData(data, Offset + extraOffset, DataOffset, r, ap, FullWaveform);
			

			// Parse Ancillary data

			// Get Status dword
			r.Status = MarkerDWord;

			r.SampleRate = 1000.0M * ((decimal)ap.InterpolationFactor / (decimal)(ap.SampleRateDivisor + 1));

			// Followers
			int count = DMASize + 4;
			r.Followers[0].SetData(((uint)data[count + 3 + Offset] << 24)
				+ ((uint)data[count + 2 + Offset] << 16)
				+ ((uint)data[count + 1 + Offset] << 8)
				+ ((uint)data[count + Offset]));
			r.Followers[1].SetData(((uint)data[count + 7 + Offset] << 24)
				+ ((uint)data[count + 6 + Offset] << 16)
				+ ((uint)data[count + 5 + Offset] << 8)
				+ ((uint)data[count + 4 + Offset]));
			r.Followers[2].SetData(((uint)data[count + 11 + Offset] << 24)
				+ ((uint)data[count + 10 + Offset] << 16)
				+ ((uint)data[count + 9 + Offset] << 8)
				+ ((uint)data[count + 8 + Offset]));
			r.Followers[3].SetData(((uint)data[count + 15 + Offset] << 24)
				+ ((uint)data[count + 14 + Offset] << 16)
				+ ((uint)data[count + 13 + Offset] << 8)
				+ ((uint)data[count + 12 + Offset]));
			count += 16;

			// Correct For Extra Start Samples
			if (r.Followers[0].TOF > extraStartSamples) r.Followers[0].TOF -= extraStartSamples;
			if (r.Followers[1].TOF > extraStartSamples) r.Followers[1].TOF -= extraStartSamples;
			if (r.Followers[2].TOF > extraStartSamples) r.Followers[2].TOF -= extraStartSamples;
			if (r.Followers[3].TOF > extraStartSamples) r.Followers[3].TOF -= extraStartSamples;

			// Gates
			int index = 0;
			uint[] packets = new uint[5];
			HWGateResult LastGr = new HWGateResult();
            ProcessingSetup setup = ap.Processing;
            for (int j = 0; j < setup.PeakDetectors.Length; j++)
            {
                for (int i = 0; i < setup.PeakDetectors[j].NumberOfEnabledGates; i++)
                {
                    for (int p = 0; p < 5; p++)
                    {
                        packets[p] = ((uint)data[count + p * 4 + 3 + Offset] << 24)
                            + ((uint)data[count + p * 4 + 2 + Offset] << 16)
                            + ((uint)data[count + p * 4 + 1 + Offset] << 8)
                            + ((uint)data[count + p * 4 + Offset]);
                    }

                    HWGateResult gr = new HWGateResult(packets);
                    gr.Enabled = true;
                    gr.Name = setup.PeakDetectors[j].Gates[i].GateName;
                    int Channel = setup.PeakDetectors[j].Gates[i].Channel;

                    int offset = 0;


                    // v10.30 - Add support for Follower #1 to be used as a reference via this new logic.
                    if (i == 0)
                    {
                        switch (setup.PeakDetectors[j].Reference)
                        {
                            case eReference.FSF1:
                                if (r.Followers[0].Found)
                                    offset = r.Followers[0].TOF;
                                else
                                    offset = setup.Followers[0].Offset;
                                break;
                            case eReference.FSF2:
                                if (r.Followers[1].Found)
                                    offset = r.Followers[1].TOF;
                                else
                                {
                                    if (setup.Followers[1].Reference == (byte)eReference.FSF1)
                                    {
                                        if (r.Followers[0].Found)
                                            offset = r.Followers[0].TOF + setup.Followers[1].Offset;
                                        else
                                            offset = setup.Followers[0].Offset + setup.Followers[1].Offset;
                                    }
                                    else
                                    {
                                        offset = setup.Followers[1].Offset;
                                    }
                                }
                                break;
                            case eReference.FSF3:
                                if (r.Followers[2].Found)
                                    offset = r.Followers[2].TOF;
                                else
                                    offset = setup.Followers[2].Offset;
                                break;
                            case eReference.FSF4:
                                if (r.Followers[3].Found)
                                    offset = r.Followers[3].TOF;
                                else if (setup.Followers[3].Reference == (byte)eReference.FSF3)
                                {
                                    if (r.Followers[2].Found)
                                        offset = r.Followers[2].TOF + setup.Followers[3].Offset;
                                    else
                                        offset = setup.Followers[2].Offset + setup.Followers[3].Offset;
                                }
                                else
                                {
                                    offset = setup.Followers[3].Offset;
                                }
                                break;
                            default:
                                offset = 0;
                                break;
                        }

                        gr.Start = (int)(setup.PeakDetectors[j].Gates[i].Offset) + offset - setup.NegativeOffsetDelay;
                    }
                    else
                    {
                        // v10.30 - If we don't have i == 0, we need to base this off the last gates end...
                        offset = LastGr.Start + LastGr.Length;
                        gr.Start = (int)(setup.PeakDetectors[j].Gates[i].Offset + offset);
                    }
                    
                    gr.Length = (int)setup.PeakDetectors[j].Gates[i].Length;
                    gr.Threshold = setup.PeakDetectors[j].Gates[i].Threshold;
                    if (gr.TOFRE > extraStartSamples) gr.TOFRE -= extraStartSamples;
                    if (gr.TOFFE > extraStartSamples) gr.TOFFE -= extraStartSamples;
                    if (gr.TOFPP > extraStartSamples) gr.TOFPP -= extraStartSamples;
                    if (gr.TOFNP > extraStartSamples) gr.TOFNP -= extraStartSamples;
                    r.Gates[index++] = gr;
                    LastGr = gr;
                    count += 20;
                }
            }

			SizeOfResult = count;
			return r;
		}

		/// <summary>
		/// This method starts the data collection process, but does not wait to send the actual
		/// Software trigger if Software acqusition mode is used.
		/// <para/>
		/// Note: If TriggerMode is set to SoftwareTrigger, the user application is responsible to read
		/// out the acqusition once CollectionComplete is returned as true.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <returns>New ACQParams struct that is updated with any required changes</returns>
		public virtual AcqParams_AL1G StartCollection(AcqParams_AL1G ap)
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "Start Collection");

			AcqParams_AL1G rval = validate(ap);

			hardware.FPGA.AENABLE = 0;
			hardware.FPGA.GENABLE = 0;

			hardware.FPGA.GENCLR = 1; // These should probably be split out
			hardware.FPGA.GENCLR = 0; // but the system seems a bit slow to do so

			hardware.FPGA.FIFOCLR = 1;
			hardware.FPGA.FIFOCLR = 0;

			hardware.FPGA.PDENABLE = 0; // disable peak Detectors
				
			hardware.FPGA.FOVERRUN = 1; // clear FIFO Overrun conditions
			hardware.FPGA.AOFOVERFLOW = 1;

			this.ProgramAcqParams(rval);

			rval.ProcessedTriggers = 0;
			hardware.FPGA.TRIGCNT = 0;
							
			hardware.FPGA.GENABLE = 1; 	// Enable Generator - Wait after Generator is enabled
										// because we want the window control to be the first
										// thing started.
			hardware.FPGA.AENABLE = 1;

			TimeSpan ts = new TimeSpan(50);	// synthetic delay of 50 ticks
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (sw.Elapsed < ts) ;

			if (ap.TriggerMode == eTriggerMode.InternalRepRate)
			{
				hardware.FPGA.SWTRIG = 1;	// Quickstart data collection - doesn't wait for sw to generate software
			}

			return rval;
		}

		/// <summary>
		/// Method used to Calculate the DMASize needed to capture all data.  This method is overridden by the
		/// AL1G4 class to implment multiple channel chunks.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="numTriggers">Amount of triggers used to grab data for in each 'packet'</param>
		/// <returns></returns>
		protected virtual int CalcDMASize(AcqParams_AL1G ap, int numTriggers)
		{
			int RWDmasize = ap.isDMAWaveformLength + ap.isDMAResultSize;
			int DMAsize = RWDmasize * numTriggers;

			// Researve more space in the DMA buffer for Full Waveform Downloads
			if (ap.FullWaveFormDownloads > 0)
			{
				int TriggerCounter = ap.ProcessedTriggers;
				int FWDCount = 0;
				for (int i = 0; i < numTriggers; i++)
				{
					TriggerCounter++;
					if (TriggerCounter % ap.FullWaveFormDownloads == 0) 
					{
						FWDCount++;
					}
				}
				int extraFWDSize = ap.isDMAFullWaveformLength - ap.isDMAWaveformLength;
				DMAsize = DMAsize + FWDCount * extraFWDSize;
			}
			return DMAsize;
		}


		/// <summary>
		/// This method takes the raw data buffer and splits it up into 'triggers'. Overridden in AL1G4
		/// to support multiple channel chunks.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="numTriggers">Amount of triggers used to grab data for in each 'packet'</param>
		/// <param name="data">Raw byte array as received from hardware</param>
		/// <returns>Result[] containing all the triggers making up a packet</returns>
		protected virtual Result[] SplitData(AcqParams_AL1G ap, int numTriggers, Byte[] data)
		{
			int DataOffset = 0, DataSize = 0;
			Result[] returnValues;

			// Split the resulting buffer into the different parts - Waveforms and Results
			returnValues = CreateResultArray(numTriggers);
			for (int i = 0; i < numTriggers; i++)
			{
				ap.ProcessedTriggers++;
				returnValues[i] = ParseReturnData(data, DataOffset, ap, out DataSize);
				DataOffset += DataSize;
			}

			return returnValues;
		}

		/// <summary>
		/// CollectFreeRunData handles issuing a Software trigger (if SW/Fixed acqusition mode)
		/// as well as calling the DoDMATransfer routine and handling errors.  If an error is
		/// detected, it throws appropriate exceptions so that the user application can respond to
		/// them.
		/// </summary>
		/// <param name="ValidAP">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="numTriggers">Amount of triggers used to grab data for in each 'packet'</param>
		/// <returns></returns>
		public virtual Result[] CollectFreeRunData(AcqParams_AL1G ValidAP, int numTriggers)
		{
			LogMessage(tsMainTrace.TraceVerbose, String.Format("numtrig={0}",numTriggers), "Collect Free Run Data");

			// Allocate Buffer
			int DMAsize = CalcDMASize(ValidAP, numTriggers);			  
			
			Byte[] data = new Byte[DMAsize];
			for (int i = 0; i < DMAsize; i++)
			{
				data[i] = 0xAD;	// Artificial watermark
			}

            // Allow user controlled triggering only if chosen...
			if( ( ValidAP.TriggerMode == eTriggerMode.Software || ValidAP.TriggerMode == eTriggerMode.SoftwareSMCOutDisable ))
			{
                int timeout = 50000;
                if( hardware.FPGA.PRETRIGGER == 1 )
                {
                    while ( hardware.FPGA.ACS != 0xB )
                    {
                        if( timeout < 0 )
                        {
                            throw new exHardware("Timeout Waiting for PreTrigger Fill");
                        } 
                        timeout--;
                    }
                }

                hardware.FPGA.SWTRIG = 1;

				if (ValidAP.MultiTriggerCount == 0)
				{
                    // send more than 1 trigger to the hardware
                    // this allows us to send 2 triggers ~immediately, which prevents problems with followers having too small
                    // of a window to enable.
					for (int i = 0; i < numTriggers - 1; i++)
					{
						System.Threading.Thread.Sleep(new TimeSpan(10000));
						hardware.FPGA.SWTRIG = 1;
					}
				}
			}

			/* Do the transfer here*/
			try
			{
				this.hardware.FPGA.DoDMATransfer(data);
			}
			catch (Exception e)
			{

				if (this.tsMainTrace.TraceError)
				{
					LogMessage(true, String.Format("\n{0}\n", hardware.FPGA.DumpRegs(true)), "DMA Timeout");
					this.LogAcqParams(ValidAP);
				}
				if (this.tsDataTrace.TraceVerbose)
				{
					LogDataBlock(data, 0, data.Length);
				}

				throw new exDMATimeout(e.ToString() + "\n" + hardware.FPGA.DumpRegs(true));
			}

			return SplitData(ValidAP, numTriggers, data);
		}


		/// <summary>
		/// Use this call to Stop any data collection that is happening, for standard Red usage.
		/// </summary>
		public virtual void StopCollection()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "Stop Collection");
			hardware.FPGA.AENABLE = 0;
			hardware.FPGA.GENABLE = 0;
		}

		/// <summary>
		/// CollectData calls StartCollection and CollectFreeRunData, if no exceptions are
		/// received, it auto-calls the StopCollection method.  However, if an exception is
		/// received, it auto-calls StopCollection and re-throws the exception.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <param name="numTriggers">Amount of triggers used to grab data for in each 'packet'</param> 
		/// <returns>Result[] where the array size == numTriggers.  If an error occured,
		/// exceptions are thrown, and the user application must handle all error results.</returns>
		///
		public virtual Result[] CollectData(AcqParams_AL1G ap, int numTriggers)
		{
			LogMessage(tsMainTrace.TraceVerbose, String.Format("numtrig={0}",numTriggers), "CollectData");

			Result[] returnValues = CreateResultArray(numTriggers);

			try
			{
				AcqParams_AL1G validAp = StartCollection(ap);

				returnValues = CollectFreeRunData(validAp, numTriggers);

				StopCollection();

			} 
			catch (Exception e)
			{

				// We always auto stop
				StopCollection();
				throw e;

			}

			return returnValues;
		}


		/// <summary>
		/// CollectData calls StartCollection and CollectFreeRunData, if no exceptions are
		/// received, it auto-calls the StopCollection method.  However, if an exception is
		/// received, it auto-calls StopCollection and re-throws the exception.  This method
		/// is a variant of CollectData that takes no numTriggers - generally used when you know you
		/// are only collecting one waveform.
		/// </summary>
		/// <param name="ap">ACQParams struct containing all relavent data for the data collection</param>
		/// <returns>Result struct or exception</returns>
		public virtual Result CollectData(AcqParams_AL1G ap)
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "CollectData");

			Result[] res = CollectData(ap, 1);

			return res[0];
		}



		/// <summary>
		/// This method is used to grab data directly from the hardware via DMA with the
		/// minimum of assumptions about the data being requested or steps being taken.  This
		/// is useful for interfacing to the ACQS HAI layer or to implement custom data collection
		/// methodologies.
		/// </summary>
		/// <param name="data">Array of bytes to be filled</param>
		/// <param name="Amount">Amount of DMA to Transfer</param>
		public void CollectRawData(Byte[] data, int Amount)
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "CollectRawData");

			try
			{
				hardware.FPGA.DoDMATransferWithSize(data, Amount);
			}
			catch
			{
				throw new exDMATimeout("\n" + hardware.FPGA.DumpRegs(true));
			}
		}

		/// <summary>
		/// Used to the force a scan-line start when the board has been set to External sync
		/// mode.
		/// </summary>
		public void EncTriggerScanLineStart()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "EncTriggerScanLineStart");
			hardware.FPGA.ENCSLSTART = 1;
		}

		/// <summary>
		/// Issues a software trigger to the board.
		/// </summary>
		public void IssueSoftwareTrigger()
		{
			LogMessage(tsMainTrace.TraceVerbose, "", "IssueSoftwareTrigger");
			hardware.FPGA.SWTRIG = 1;
		}


		/// <summary>
		/// Returns the trigger counter from the hardware, used to symbolically
		/// set in the waveform to aid in the calculation of frame-rates.
		/// </summary>
		/// <returns></returns>
		public UInt32 GetTriggerCount()
		{
			UInt32 val = hardware.FPGA.TRIGCNT;
			LogMessage(tsMainTrace.TraceVerbose, String.Format("tc={0}",val), "Trigger Count");
			return val;
		}
		#region Constants_AL81G

		/// <summary>
		/// Constants_AL81G contains the variance data that makes the AL1G collection methods
		/// work.
		/// </summary>
		internal class Constants_AL81G
		{
			private UInt32 _AmountOfMemory = 0;

			public Constants_AL81G(UInt32 MemoryAmount)
			{
				_AmountOfMemory = MemoryAmount;
			}
			/// <summary>
			/// References the amount of Memory available in the Acqusition RAM section
			/// of the board.
			/// </summary>
			public virtual UInt32 AmountOfMemory
			{
				get
				{
					return _AmountOfMemory;
				}
			}
			/// <summary>
			/// Delimits the pre-trigger samples from the post-trigger samples Boundary
			/// </summary>
			public virtual int PrePostBoundary_AR
			{
				get { return 591; }
			}

			/// <summary>
			/// Adjustment needed to ACQ Length hardware register
			/// </summary>
			public virtual int ALengthCorrection_AR
			{
				get { return -2; }
			}

			/// <summary>
			/// Adjustment needed to WDGLen hardware register
			/// </summary>
			public virtual int WFLengthCorrection_SR
			{
				get { return 0; }
			}
			/// <summary>
			/// Number of Bytes in a Word - this allows for 16-bit variations of this class to exist
			/// </summary>
			public virtual int NumBytesPerSample
			{
				get { return 1; }
			}

			/// <summary>
			/// Each ADC DMA returns 32-bit DWord containing 4 ADC samples. So there are
			///	4 SamplesPerDWord for the simple comparison of TransformSize
			///	to the ADC Size which is still in units of ADC samples.
			/// </summary>
			public virtual int SamplesPerDWord
			{
				get { return 4; }
			}

			/// <summary>
			/// Each memory Transfer has an optimum block size
			/// </summary>
			public virtual int BlockSize
			{
				get { return 512; }
			}

			/// <summary>
			/// Provides the correct Acqusition Offset depending on the TriggerMode setting
			/// </summary>
			/// <param name="mode"></param>
			/// <returns></returns>
			public virtual int AcqOffsetCorrection_AR(eTriggerMode mode)
			{
				switch (mode)
				{
					case eTriggerMode.Software:
						return 9;
					case eTriggerMode.ManualSoftware:
						return 9;
					case eTriggerMode.SoftwareSMCOutDisable:
						return 9;
					case eTriggerMode.InternalRepRate:
						return 9;
					case eTriggerMode.SMC:
						return -48;
					case eTriggerMode.SMC_Sync:
						return 8;
					case eTriggerMode.BNC:
						return -41;
					case eTriggerMode.BNC_Sync:
						return 8;
					case eTriggerMode.Encoder:
						return 8;
					case eTriggerMode.Threshold:
						return -43;
					default:
						return 0;
				}
			}

			/// <summary>
			/// Returns the value to adjust the integer length register to maintain
			/// accuracy.
			/// </summary>
			/// <param name="IntFactor">Interpolation Fraction requested by the user.</param>
			/// <returns>Integer containing the adjustment value.</returns>
			public virtual int IntOffset_AR(int IntFactor)
			{
				switch (IntFactor)
				{
					case 1:
						return 0;
					case 2:
						return 4;
					case 4:
						return 4;
					case 8:
						return 4;
					default:
						throw new exHardware("<IntOffset_AR> Invalid IntFactor");
				}
			}

			/// <summary>
			/// Returns the Value to adjust the Interpolator's Length register to
			/// maintain accuracy at the sample rate.
			/// </summary>
			/// <param name="IntFactor">Interpolation Fraction requested by the user.</param>
			/// <returns></returns>
			public virtual int ILengthCorrection_SR(int IntFactor)
			{
				switch (IntFactor)
				{
					case 1:
						return 0;
					case 2:
						return 27;
					case 4:
						return 61;
					case 8:
						return 123;
					default:
						throw new exHardware("<ILengthCorrection_SR> Invalid IntFactor");
				}
			}

			public virtual int ILengthCorrection2_SR(int IntFactor)
			{
				switch (IntFactor)
				{
					case 1:
						return 0;
					case 2:
						return -26;
					case 4:
						return -60;
					case 8:
						return -122;
					default:
						throw new exHardware("<ILengthCorrection2_SR> Invalid IntFactor");
				}
			}
		}
		#endregion
	}

}
