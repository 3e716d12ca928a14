using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL4108;


namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// API access to the AL4108 board.
	/// </summary>
	public class AL4108 : IALAPI
	{
		#region FieldsEtAl
		/// <summary> The Hardware AL4108 class - Raw Hardware access
		/// </summary>
		public nsHardware.nsAL4108.AL4108 board;
		/// <summary> BoardNumber (Factory Set)
		/// </summary>
		protected int BoardNumber;

		/// <summary> Parameters for AL4108 board - API FORMAT (EU/S etc)
		/// </summary>
		protected AcqParams_AL4108 m_AP;
		/// <summary> Parameters for AL4108 board - HARDWARE FORMAT (SAMPLES etc)
		/// </summary>
		protected nsHardware.AcqParams_AL4108 m_APHW;
		/// <summary> Software GateTree
		/// </summary>
		protected GateNode SWGateTree;

		/// <summary> Master Gate (Virtual Root Gate)
		/// </summary>
		protected GateNode master = new GateNode();
		/// <summary> True if we are configured for Followers on rising edge
		/// </summary>
		protected bool mFollowerEdgeRising = false;
		/// <summary> Am I already collecting - trying to use the board while is is in multiple use
		/// </summary>
		protected bool Collecting = false;
		/// <summary> 4-Channel, 2-Channel, or 1-Channel.
		/// </summary>
		private int ChannelMode = 4;
		/// <summary> Max Sample Rate if no interpolation (100,200,400)
		/// </summary>
		protected int BaseRate = 100;
		/// <summary> Should we write the digital IO as part of the acqParams download
		/// </summary>
		private bool _UpdateDigitalIO = true;

		#endregion

		#region Constructors
		/// <summary> API Constructor - Defaults to Board Number 0 (first Board)
		/// </summary>
		public AL4108() : this(0) {}
		/// <summary> API Constructor - Based on Which Board you want to access
		/// </summary>
		public AL4108(int boardnumber)
		{
			BoardNumber = boardnumber;
			CreateObjects(boardnumber);
		}

		/// <summary> Create our Hardware Class, HWAcqParams Class, API AcqParams Class
		/// </summary>
		protected virtual void CreateObjects(int boardnumber)
		{
			board			= new nsHardware.nsAL4108.AL4108(BoardNumber);
			m_APHW			= new nsHardware.AcqParams_AL4108((nsHardware.SupportHW.IProcessingCaps)board);
			m_AP			= new AcqParams_AL4108();
		}
		#endregion

		#region "Read Only" Properties
		/// <summary> Board Type String
		/// </summary>
		public string BoardType
		{get {return board.BoardType;}}
		/// <summary> Board Serial Number
		/// </summary>
		public int	SerialNumber
		{get {return board.SerialNumber;}}
		/// <summary> FPGA Version as a number
		/// </summary>
		public int	FPGAVersion
		{get {return board.FPGAVersion;}}
		/// <summary> OEM Number (if PCI) (or OEM Register if PCCard)
		/// </summary>
		public int	OEMNumber
		{get {return board.OEMNumber;}}

		public int subVendorID
		{get {return board.subVendorID;}}

		public int subSystemID
		{get {return board.subSystemID;}}

		/// <summary> Return a String of board Diagnostic information (useful for tech support)
		/// </summary>
		public string Diagnostics 
		{
			get
			{
				string rstr = BoardType + " API Diagnostics\n";
				rstr += "------------------\n";
				Version v = new Version();
				string[] APIV = v.FullName().Split(new char[1]{','},4);
				rstr += string.Format("ALN_API{0}\n\n",APIV[1]);
				rstr += board.Diagnostics;
				return rstr;
			}
		}
		public string DiagnosticsBurnin
		{
			get
			{
				return board.DiagnosticsBurnIn;
			}
		}
		/// <summary> Return a string showing all FPGA register decodes
		/// </summary>
		public string DumpFPGARegs
		{get{return board.DumpFPGARegs();}}

		// Overloaded Here to allow for Abstraction (Force users to use this function when AL Board)
		/// <summary> Capabilities of this board - gives Sample Rates, Channels, Modes etc
		/// </summary>
		public Capabilities GetCapabilities 	{get {return MakeCaps(ChannelMode);}}

		/// <summary> Bits Per Sample - was 8 and 12 in early boards now all are 8
		/// </summary>
		public virtual int BitsPerSample		{get {return 8;}}

		/// <summary> Read the Current Value in the Encoder Data Port
		/// </summary>
		public int EncData
		{get{return board.hardware.FPGA.ENCDATA;}}
		#endregion

		#region Utility Functions
		/// <summary> Given a Float Sample Rate (eg 14.2 MHz)
		///             Return the Divisor needed to achieve this
		/// </summary>
		protected int GetSampRateDivisor(double sr)
		{
			return (int) (BaseRate/sr - 1.0);
		}

		/// <summary> Given an Int Sample Rate Divisor
		///             Return the Sample Rate it would produce
		/// </summary>
		protected double GetSampRate(int d)
		{
			return (double)BaseRate / (d + 1);
		}

		/// <summary> Given a Float Sample Rate
		///             Return the interpolation Rate needed to 
		///             achieve this
		/// </summary>
		protected int GetInterpolationRate(double sr)
		{
			int rval = 1; //{ 1, 5, 10}
			if(sr > BaseRate)
			{
				rval = (int) (sr/BaseRate); // Round DOWN 
			}
			return rval;
		}
		#endregion

		#region API FUNCTIONS
		private Capabilities MakeCaps_4C()
		{
			Capabilities caps = new Capabilities();
			caps.SampleRates = new Frequency[258];
			caps.SampleRates[0] = new Frequency( 400.0 );
			caps.SampleRates[1] = new Frequency( 200.0 );
			for(int i=0;i<256;i++)
			{
				caps.SampleRates[i+2] = new Frequency( (double) (100)/(i+1));
			}

			string[] ScopeGates = new string[] { "ABS" };
			string[] EchoGates = new string[] { "ABS", "FA" };
			string[] DataGates = new string[] { "ABS", "FA", "FB" };
			GateCapabilities FA_Props = new GateCapabilities( "FA", 2,  ScopeGates );
			GateCapabilities FB_Props = new GateCapabilities( "FB", 2,  EchoGates );
			GateCapabilities DATA_Props = new GateCapabilities( "DAT", 200,  DataGates );
			GateCapabilities[] GateSets = new GateCapabilities[3] { FA_Props, FB_Props, DATA_Props };

			caps.Channels = new ChanCaps[4];
			for(int i=0;i<4;i++)
			{
				caps.Channels[i] = new ChanCaps();
				if (i < 2)
				{
					caps.Channels[i].Mode = new ChanModes[2] {new ChanModes(), new ChanModes()};
					caps.Channels[i].Mode[0].Name	= "TGC";
					caps.Channels[i].Mode[0].TGC	= true;
					caps.Channels[i].Mode[0].ACCoupled	= true;
					caps.Channels[i].Mode[1].Name	= "Direct";
					caps.Channels[i].Mode[1].TGC	= false;
					caps.Channels[i].Mode[1].ACCoupled	= false;
				}
				else
				{
					caps.Channels[i].Mode = new ChanModes[1] {new ChanModes()};
					caps.Channels[i].Mode[0].Name	= "TGC";
					caps.Channels[i].Mode[0].TGC	= true;
					caps.Channels[i].Mode[0].ACCoupled	= true;
				}
				caps.Channels[i].GateCaps = GateSets;
				
			}
			return caps;
		}
		
		private Capabilities MakeCaps_2C()
		{
			Capabilities caps = new Capabilities();
			caps.SampleRates = new Frequency[1];
			caps.SampleRates[0] = new Frequency( 200.0 );

			string[] ScopeGates = new string[] { "ABS" };
			string[] EchoGates = new string[] { "ABS", "FA" };
			string[] DataGates = new string[] { "ABS", "FA", "FB" };
			GateCapabilities FA_Props = new GateCapabilities( "FA", 2,  ScopeGates );
			GateCapabilities FB_Props = new GateCapabilities( "FB", 2,  EchoGates );
			GateCapabilities DATA_Props = new GateCapabilities( "DAT", 200,  DataGates );
			GateCapabilities[] GateSets = new GateCapabilities[3] { FA_Props, FB_Props, DATA_Props };

			caps.Channels = new ChanCaps[2];
			for(int i=0;i<2;i++)
			{
				caps.Channels[i] = new ChanCaps();
				caps.Channels[i].Mode = new ChanModes[1] {new ChanModes()};
				caps.Channels[i].Mode[0].Name	= "Direct";
				caps.Channels[i].Mode[0].TGC	= false;
				caps.Channels[i].Mode[0].ACCoupled	= false;
				caps.Channels[i].GateCaps = GateSets;
				
			}
			return caps;
		}

		private Capabilities MakeCaps_1C()
		{
			Capabilities caps = new Capabilities();
			caps.SampleRates = new Frequency[1];
			caps.SampleRates[0] = new Frequency( 400.0 );

			string[] ScopeGates = new string[] { "ABS" };
			string[] EchoGates = new string[] { "ABS", "FA" };
			string[] DataGates = new string[] { "ABS", "FA", "FB" };
			GateCapabilities FA_Props = new GateCapabilities( "FA", 2,  ScopeGates );
			GateCapabilities FB_Props = new GateCapabilities( "FB", 2,  EchoGates );
			GateCapabilities DATA_Props = new GateCapabilities( "DAT", 200,  DataGates );
			GateCapabilities[] GateSets = new GateCapabilities[3] { FA_Props, FB_Props, DATA_Props };

			caps.Channels = new ChanCaps[1];
			caps.Channels[0] = new ChanCaps();
			caps.Channels[0].Mode = new ChanModes[1] {new ChanModes()};
			caps.Channels[0].Mode[0].Name	= "Direct";
			caps.Channels[0].Mode[0].TGC	= false;
			caps.Channels[0].Mode[0].ACCoupled	= false;
			caps.Channels[0].GateCaps = GateSets;
				
			return caps;
		}

		private Capabilities MakeCaps(int numChannels)
		{
			switch(numChannels)
			{
				case 4:
					return MakeCaps_4C();
				case 2:
					return MakeCaps_2C();
				case 1:
					return MakeCaps_1C();
				default:
					throw new exAPI("Invalid Number of Channels");
			}
		}


		/// <summary> Change the number of Acq Channels, and reset the max sample rate to match
		/// </summary>
		public void SetNumChannels(int numChannels)
		{
			switch(numChannels)
			{
				case 4:
					ChannelMode = 4;
					BaseRate = 100;
					board = new nsHardware.nsAL4108.AL4108(BoardNumber,false);
					break;
				case 2:
					ChannelMode = 2;
					BaseRate = 200;
					board = new nsHardware.nsAL4108.AL4108_2C(BoardNumber,false);
					break;
				case 1:
					ChannelMode = 1;
					BaseRate = 400;
					board = new nsHardware.nsAL4108.AL4108_1C(BoardNumber,false);
					break;
				default:
					throw new exAPI("Invalid number of Channels");
			}
		}
		/// <summary> Download the supplied AcqParams, and collect a match to this.
		///             Return the AcqResult.
		///             Throw exAPI if something goes wrong
		/// </summary>
		public AcqResult[] CollectAcquisition(AcqParams_AL4108 ap, int NumTriggers)
		{
			if(Collecting)
			{
				throw new exAPI("Already Collecting, Can't start another collection.");
			}

			try
			{
				Collecting	= true;

				m_AP		= ap;
				SWGateTree	= m_AP.GateTree;
				m_APHW		= AP_To_HW(m_AP);
				SetupPeakDetectors();
				int numAverage = m_AP.NumberOfResultsToAverage;
				if(numAverage == 0) numAverage = 1;
				nsHardware.Result [] rHW = board.CollectData(m_APHW, numAverage * NumTriggers  );
				nsHardware.Result[] AvgResult = null;
				if(m_AP.NumberOfResultsToAverage > 0)
				{
					AvgResult = MiscFunctions.AverageResult(rHW, m_AP.AlignedAveraging, numAverage);
				}
				Collecting	= false;
				int ArraySize = m_AP.DisableAveraging ? NumTriggers * numAverage : NumTriggers;
				AcqResult[] r = new AcqResult[ArraySize];
				for(int i=0;i<r.Length;i++)
				{
					if(m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)
					{						
						r[i] = AcqResultFromHW(rHW[i]);
					}
					else
					{
						AcqResult res = new AcqResult(m_AP);

						r[i] = MiscFunctions.SWPeakDetect(AvgResult[i], m_AP, SWGateTree, ref res);
					}
				}
				return r;
			}
			catch (nsHardware.exDMATimeout t)
			{	
				Collecting	= false;
				throw new exDMATimeout(t.Message);
			}
			catch (Exception e)
			{
				Collecting	= false;
				// Convert any Hardware Exceptions to API exceptions
				throw new exAPI(e.Message);
			}
		}

		/// <summary> Download the supplied AcqParams - start the board with them,
		///             waiting for the triggers (which may be TERM_SOURCE).
		///           Throw exAPI if something goes wrong
		/// </summary>
		public void StartCollection(AcqParams_AL4108 ap, int trigsBetweenWFs)
		{
			m_AP		= ap;
			SWGateTree	= m_AP.GateTree;
			m_APHW		= AP_To_HW(m_AP);
			SetupPeakDetectors();
			Collecting	= true;
			
			m_APHW.FullWaveFormDownloads = trigsBetweenWFs;

			m_APHW = board.StartCollection(m_APHW);
		}

		/// <summary> Read next accumulated AcqResult
		/// </summary>
		public AcqResult[] CollectFreeRunning(int triggerCount)
		{
			int numAverage = m_AP.NumberOfResultsToAverage;
			if(numAverage < 1) numAverage = 1;
			try
			{
				nsHardware.Result [] rHW = board.CollectFreeRunData(m_APHW, triggerCount * numAverage );
				m_APHW.EncTrigger.ClearCounters = false;
				AcqResult[] r ;
				if(m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)
				{
					r = new AcqResult[rHW.Length];
					for(int i=0;i<r.Length;i++)
					{						
						r[i] = AcqResultFromHW(rHW[i]);
					}
				}
				else
				{
					r = new AcqResult[rHW.Length/numAverage];
					nsHardware.Result[] AvgResult = MiscFunctions.AverageResult(rHW, m_AP.AlignedAveraging, numAverage);

					for(int i=0;i<r.Length;i++)
					{		
						AcqResult res = new AcqResult(m_AP);
						r[i] = MiscFunctions.SWPeakDetect(AvgResult[i], m_AP, SWGateTree, ref res);
					}
				}
				return r;
			}
			catch (nsHardware.exDMATimeout t)
			{	
				Collecting	= false;
				throw new exDMATimeout(t.Message);
			}
			catch (Exception e)
			{
				throw new exAPI(e.Message);
			}
		}
		/// <summary> Read next accumulated hardware Results, unaveraged
		/// </summary>
		public nsHardware.Result[] CollectFreeRunningHW(int triggerCount)
		{
			int numAverage = m_AP.NumberOfResultsToAverage;
			if(numAverage < 1) numAverage = 1;
			try
			{
				nsHardware.Result [] rHW = board.CollectFreeRunData(m_APHW, triggerCount * numAverage );
				m_APHW.EncTrigger.ClearCounters = false;
				return rHW;
			}
			catch (nsHardware.exDMATimeout t)
			{	
				Collecting	= false;
				throw new exDMATimeout(t.Message);
			}
			catch (Exception e)
			{
				throw new exAPI(e.Message);
			}
		}
		/// <summary> Halt the collection process.
		/// </summary>
		public void StopCollection()
		{
			board.StopCollection();
			Collecting	= false;
		}
		#region UTILITIES
		/// <summary>Build the appropriate AcqResult from its API component parts.
		/// </summary>
		protected virtual AcqResult BuildAcqResult(nsHardware.Result rHW, AcqParams_AL4108 ap)
		{
			return new AcqResult(ap);
		}
		/// <summary> Build an API AcqResult from its HARDWARE component parts.
		/// </summary>
		protected virtual AcqResult AcqResultFromHW(nsHardware.Result rHW)
		{
			AcqResult r = BuildAcqResult(rHW, m_AP);
			nsHardware.AcqParams ap = (nsHardware.AcqParams)rHW.ap;
			r.Status = rHW.Status;
			r.Waveforms		= new nsHardware.Waveform[rHW.Waveforms.Length];
			for(int i = 0; i < rHW.Waveforms.Length; i++)
			{
				r.Waveforms[i] = rHW.Waveforms[i];
				r.Waveforms[i].FullWaveform = rHW.Waveforms[i].FullWaveform;
			}
			
			nsHardware.ProcessingSetup psHW = ap.Processing;
			int NumFollowers = 0;
			for(int i = 0; i < psHW.Followers.Length ; i++)
			{
				if(psHW.Followers[i].Enable)
				{
					NumFollowers++;
				}
			}
			NumFollowers += rHW.Gates.Length;
			r.GateResults = new GateResultElement[NumFollowers];
			int countr = 0;
			int AbsOffset = (int) (m_AP.AcqStart.us * m_AP.SampleRate.MHz);
			GateNode[] FLNodes = master.Followers;

			
			for(int i = 0; i < psHW.Followers.Length ; i++)
			{
				nsHardware.FollowerSetup FollHW = psHW.Followers[i];
				if(FollHW.Enable)
				{
					string id = FLNodes[i].ID;
					string prnt = master.Parent(id);
					int fromSample = 0;
					if(FollHW.Reference != 1)
					{
						fromSample =  rHW.Followers[i-1].TOF;
					}
					GateResultElement gr = new GateResultElement(id);
					gr.Start = m_APHW.Processing.Followers[i].Offset + fromSample - 1;
					gr.Length = m_APHW.Processing.Followers[i].Length;
					gr.Threshold = m_APHW.Processing.Followers[i].Threshold;
					gr.Follower = true;
					
					if(FollHW.PosThresCross)
					{
						gr.TRE = rHW.Followers[i].TOF + AbsOffset;
						gr.REF = rHW.Followers[i].Found;
					}
					else
					{
						gr.TFE = rHW.Followers[i].TOF + AbsOffset;
						gr.FEF = rHW.Followers[i].Found;
					}
					r.GateResults[countr] = gr;
					countr++;
				}
			}
			for(int i = 0; i < rHW.Gates.Length; i++)
			{
				HWGateResult g = rHW.Gates[i];
				GateResultElement gr = new GateResultElement(
					g.Start, g.Length, g.Threshold, g.PPA, g.NPA, g.PPF, g.TOFPP + AbsOffset, g.NPF, g.TOFNP + AbsOffset,
					g.REF, g.TOFRE + AbsOffset, g.FEF, g.TOFFE + AbsOffset, g.Name, g.ParentName, g.Enabled, false, g.Channel);
				string prnt = m_AP.GateTree.Parent(g.Name);
				if(prnt == "ABS")
					gr.Start += 2;
				r.GateResults[countr] = gr;
				countr++;
			}
			return r;
		}
		/// <summary> Construct a HARDWARE (nsNorriRix.nsHardware.AcqParam) class from the API
		///            AcqParam Class
		/// </summary>
		protected virtual nsHardware.AcqParams_AL4108 BuildHWParam() { return new nsHardware.AcqParams_AL4108((nsHardware.SupportHW.IProcessingCaps)board); }

		protected virtual nsHardware.AcqParams_AL4108 AP_To_HW(AcqParams_AL4108 ap)
		{
			nsHardware.AcqParams_AL4108 rval = BuildHWParam();
			// Set up a set of Hardware Peak Detectors based upon the Gate Tree.
			SetParamsFromGateTree(rval, ap);
			rval.Processing.Enable			= true;
			rval.ClockSource				= (nsNorriRix.nsHardware.eClockSource_AL4108)ap.ClockSource;
			rval.BNCThreshold				= board.CalcBNCTriggerRange((int)ap.BNCThreshold.mV);
			rval.SampleRateDivisor			= GetSampRateDivisor((double)ap.SampleRate.MHz);
			rval.InterpolationFactor		= GetInterpolationRate((double)ap.SampleRate.MHz);
			rval.MultiTriggerCount			= ap.MultiTriggerCount;
			rval.MultiTriggerHoldoff		= (int)(ap.MultiTriggerHoldoff.us * 50);
			rval.ThresholdTriggerSettings.Source = (eThresholdTriggerSource_AL4108)ap.ThresholdTrigger.Source;
			rval.ThresholdTriggerSettings.EdgePol= ap.ThresholdTrigger.EdgePol;
			rval.ThresholdTriggerSettings.LogicExp1.Mask_A = ap.ThresholdTrigger.LogicExp1.Mask_A;
			rval.ThresholdTriggerSettings.LogicExp1.Mask_B = ap.ThresholdTrigger.LogicExp1.Mask_B;
			rval.ThresholdTriggerSettings.LogicExp1.Mask_C = ap.ThresholdTrigger.LogicExp1.Mask_C;
			rval.ThresholdTriggerSettings.LogicExp1.Mask_D = ap.ThresholdTrigger.LogicExp1.Mask_D;
			rval.ThresholdTriggerSettings.LogicExp1.Pol_A = ap.ThresholdTrigger.LogicExp1.Pol_A;
			rval.ThresholdTriggerSettings.LogicExp1.Pol_B = ap.ThresholdTrigger.LogicExp1.Pol_B;
			rval.ThresholdTriggerSettings.LogicExp1.Pol_C = ap.ThresholdTrigger.LogicExp1.Pol_C;
			rval.ThresholdTriggerSettings.LogicExp1.Pol_D = ap.ThresholdTrigger.LogicExp1.Pol_D;
			rval.ThresholdTriggerSettings.LogicExp1Enable = ap.ThresholdTrigger.LogicExp1Enable;
			rval.ThresholdTriggerSettings.LogicExp2.Mask_A = ap.ThresholdTrigger.LogicExp2.Mask_A;
			rval.ThresholdTriggerSettings.LogicExp2.Mask_B = ap.ThresholdTrigger.LogicExp2.Mask_B;
			rval.ThresholdTriggerSettings.LogicExp2.Mask_C = ap.ThresholdTrigger.LogicExp2.Mask_C;
			rval.ThresholdTriggerSettings.LogicExp2.Mask_D = ap.ThresholdTrigger.LogicExp2.Mask_D;
			rval.ThresholdTriggerSettings.LogicExp2.Pol_A = ap.ThresholdTrigger.LogicExp2.Pol_A;
			rval.ThresholdTriggerSettings.LogicExp2.Pol_B = ap.ThresholdTrigger.LogicExp2.Pol_B;
			rval.ThresholdTriggerSettings.LogicExp2.Pol_C = ap.ThresholdTrigger.LogicExp2.Pol_C;
			rval.ThresholdTriggerSettings.LogicExp2.Pol_D = ap.ThresholdTrigger.LogicExp2.Pol_D;
			rval.ThresholdTriggerSettings.LogicExp2Enable = ap.ThresholdTrigger.LogicExp2Enable;

			rval.TriggerPol					= ap.TriggerPol;
			rval.TriggerMode				= (eTriggerMode)ap.TriggerMode;
			rval.EncTrigger.Mode			= (eEncoderMode) ap.EncTrigger.Mode;
			rval.AdvancedTriggerValue		= ap.AdvancedTriggerValue;
			rval.EncTrigger.DigitalIO		= ap.EncTrigger.DigitalIO;
			rval.EncTrigger.DigitalIO_Dir0	= ap.EncTrigger.DigitalIO_Dir0;
			rval.EncTrigger.DigitalIO_Dir1	= ap.EncTrigger.DigitalIO_Dir1;
			rval.EncTrigger.UpdateDigitalIO	= this._UpdateDigitalIO;
			rval.EncTrigger.Increment		= ap.EncTrigger.Increment;
			rval.EncTrigger.LowerLimitPosition = ap.EncTrigger.LowerLimitPosition;
			rval.EncTrigger.Select			= ap.EncTrigger.Select;
			rval.EncTrigger.UpperLimitPosition = ap.EncTrigger.UpperLimitPosition;
			rval.EncTrigger.ClearCounters	= ap.EncTrigger.ClearCounters;
			int Mhz = 50;
			
			for(int i = 0 ; i< ap.ChanParams.Length ; i++)
			{
				nsHardware.ChanParams_AL4108 p = rval.ChanParams[i];
				ChanParams_AL4108 p_api = (ChanParams_AL4108) ap.ChanParams[i];
				p.ACCoupled = p_api.ACCoupled;
				if(p_api.InputRange.V == 0) p_api.InputRange.V = 1;
				p.InputRange = board.CalcInputRange(i,(int)p_api.InputRange.mV,false);
				p.InputOffset		= p_api.InputOffset;
				p.ADOffset			= p_api.ADOffset;
				p.InputRangeDirect	= p_api.InputRangeDirect;
				p.Source			= p_api.Source;
				p.Term50Ohm			= p_api.Term50Ohm;
				p.VideoBalance		= p_api.VideoBalance;
				p.SignalThreshold	= board.CalcThresholdTriggerRange((int)p_api.SignalThreshold.mV,p_api.InputOffset,p_api.InputRange.mV);
				p.TGC.GateStart		= (int)(p_api.TGC.GateStart.us * Mhz);
				p.TGC.Holdoff		= (int)(p_api.TGC.Holdoff.us * Mhz);
				// Allow for delays INSIDE the Safety Logic for the relay switches.
				if(p.TGC.Holdoff > 5) p.TGC.Holdoff -= 5;
				
				p.TGC.Mode			= (eTGCMode)p_api.TGC.Mode;

				// Copy the Gain Profile, but Check for Valid range (or all will be the same)
				p.TGC.GainProfile  = new short[p_api.TGC.GainProfile.Length];
				p.TGC.ApplyFilter = p_api.TGC.ApplyFilter;
				for(int j = 0; j < p_api.TGC.GainProfile.Length; j++)
				{
					int mV = (int)p_api.TGC.GainProfile[j].mV;

					if(mV > 20 && mV < 2000) // Restrict to the valid range (20, 2000)
					{
						p.TGC.GainProfile[j]  = board.CalcInputRange(i,(int)p_api.TGC.GainProfile[j].mV,false);
					}
					else
					{
						if(j>0)
						{
							p.TGC.GainProfile[j]  = p.TGC.GainProfile[j-1];
						}
						else
						{
							p.TGC.GainProfile[j]  = (short)p.InputRange;
						}
					}

				}
			}
			return rval;
		}
		/// <summary> From a GateTree, set one set of Peak Detectors to cover all Gates.
		///           SetsParams like AcqLength etc.
		/// </summary>
		protected virtual void SetParamsFromGateTree(nsHardware.AcqParams_AL4108 apHW, AcqParams_AL4108 ap)
		{
			double minStart_us = double.MaxValue;
			double maxEnd_us = 0;
			// Get Min and Max extents for our Gate Set.
        
			double scstart_us = ap.GateTree.Start.us;
			double sclength_us = ap.GateTree.Length.us;

			{
                double startu = 0;
                double endu = 0;
                try
                {
                    GateNode g = ap.GateTree;
                    if (g.Children.Length > 0)
                    {
                        startu = g.TreeStart.us;
                        endu = g.TreeEnd.us;
                    }
                    else
                    {
                        startu = g.Start.us;
                        endu = g.Start.us + g.Length.us;
                    }

                    if (endu > maxEnd_us) maxEnd_us = endu;
                    if (startu < minStart_us) minStart_us = startu;
                }
                catch { }
			}

        
			if(maxEnd_us <= minStart_us)
				maxEnd_us = minStart_us + 1.0;
			int hwStart = (int) (minStart_us * ap.SampleRate.MHz);
			int hwEnd = (int) (maxEnd_us * ap.SampleRate.MHz);
        	
			int ressTart = (int) (scstart_us * ap.SampleRate.MHz);
			int ressEnd = ressTart + (int) ((sclength_us) * ap.SampleRate.MHz);

			if(ap.NumberOfResultsToAverage > 0)
			{
				ressTart  = (int)Math.Min(hwStart, ressTart);
				ressEnd = (int)Math.Max(hwEnd, ressEnd);
			}
			
			
			if(hwStart > ressTart)
			{
				apHW.AcqStart		= ressTart;
				apHW.WaveformStart	= 0;
				m_AP.AcqStart       = new Time(((double)apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart  = m_AP.AcqStart;
				m_AP.WaveformStart_Samples = apHW.AcqStart;
			}
			else
			{
				apHW.AcqStart		= hwStart;
				apHW.WaveformStart	= ressTart -hwStart;
				apHW.AcqStart -=2;
				apHW.WaveformStart +=2;
				m_AP.AcqStart         = new Time(((double)apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart     = new Time((((double)apHW.AcqStart + (double)apHW.WaveformStart)/ap.SampleRate.MHz));
				m_AP.WaveformStart_Samples = apHW.AcqStart+apHW.WaveformStart;
			}
			
			m_AP.AcqStart_Samples = apHW.AcqStart;
			if(hwEnd > ressEnd)
			{
				apHW.AcqLength		= hwEnd - apHW.AcqStart;
			}
			else
			{
				apHW.AcqLength		= ressEnd - apHW.AcqStart;
			}
			
			if(apHW.WaveformStart < 0)
				apHW.WaveformStart = 0;

			
			if(ap.NumberOfResultsToAverage > 0)
				apHW.WaveformLength	= apHW.AcqLength - 2;
			else
                apHW.WaveformLength = (int)(sclength_us * ap.SampleRate.MHz);

		}

		/// <summary> Find the Peak Detector with this reference that will be able to cover a gate starting at start
		///             i.e. This is the first Peak Detector that has no Gates, or has a set of gates that runs out before
		///             this gates start.
		/// </summary>
		private PeakDetectorSetup GetAvailablePeakDetector(ref int start, byte reference)
		{
			PeakDetectorSetup rval;
			int i, j;
			j=0;
			for(i=0; i < m_APHW.Processing.PeakDetectors.Length; i++)
			{
				rval = m_APHW.Processing.PeakDetectors[i];
				j = rval.NumberOfEnabledGates;
        		eReference cref;
				switch(reference)
				{
					case 0:
						cref = eReference.Absolute;
						break;
					case 1:
						cref = eReference.FSF1;
						break;
					case 2:
						cref = eReference.FSF2;
						break;
					case 3:
						cref = eReference.FSF3;
						break;
					case 4:
						cref = eReference.FSF4;
						break;
					default:
						cref = eReference.Absolute;
						break;
				}
				if(j == 0)
				{
					rval.Reference	= cref;
					return rval;
				}
				else if(rval.Reference == cref)
				{
					if(rval.EndingOffset + 2 < start)
					{
						if(j < rval.Gates.Length)
						{
							start		= start - rval.EndingOffset;
							return rval;
						}
					}
				}
			}
			throw new exAPI("Can't set up peak detectors (Out of Peak Detectors)");
		}

		virtual protected bool IsSpecialGate(GateNode gate) { return false; }

		virtual protected void SetupSpecialGate(nsHardware.AcqParams_AL4108 ap, GateNode gate, int offset) {}

		/// <summary> Given an AcqParams_AL4108 file, allocate HW Peak Detectors
		///             to cover all Gates (no combining).
		/// </summary>
		private void SetupPeakDetectors()
		{
			master = m_AP.GateTree;
			int scopestartoffset = (int)(master.Start.us * m_AP.SampleRate.MHz - m_APHW.AcqStart);
			
			// Setup the Followers to the desired values
			FollowerSetup foll;
			int toffset;
			GateNode[] FLNodes = master.Followers;
			string id;
			for(int i = 0 ; i < m_APHW.Processing.Followers.Length ; i++)
			{
				foll = m_APHW.Processing.Followers[i];
				if(i < FLNodes.Length)
				{
						GateNode gflnode = FLNodes[i];
						try
						{
							id = master.Parent(FLNodes[i].ID);
							if(id == "ABS")
							{
								toffset = scopestartoffset;
								foll.Reference = 1;
							}
							else
							{
								toffset = 0;
								foll.Reference = 0;
							}
							foll.Offset	= (int)(gflnode.Start.us * m_AP.SampleRate.MHz) + toffset + 1;
							foll.Length	= (int)(gflnode.Length.us * m_AP.SampleRate.MHz);
							foll.Threshold	= (short) (gflnode.Threshold * 32768);
							foll.Channel	= (byte) gflnode.Channel;
							foll.AbsValue	= gflnode.RectifyPeakData;
							foll.Enable = true;
							foll.PosThresCross	= gflnode.Mode == eEdgeMode.Rising ? true : false;
						}
						catch {}
					}
				else
					foll.Enable = false;
			}
			m_APHW.Processing.PeakDetectors.Initialize();
			PeakDetectorSetup pd;
			int negoffsetcompensation = 0;
			for(int i = 0 ; i < FLNodes.Length; i++)
			{
				id = FLNodes[i].ID;
				// contains multiple gates, one of which could be a tof gate
				GateNode[] gates	= master.Gate(id).Children; 
				for(int j=0; j < gates.Length; j++)
				{
					if(gates[j].Children.Length == 0)
					{
						int t = (int)(gates[j].Start.us * m_AP.SampleRate.MHz);
						if(t < negoffsetcompensation)
							negoffsetcompensation = t;
					}
				}
			}
			negoffsetcompensation = 2 - negoffsetcompensation;
			 
			m_APHW.Processing.NegativeOffsetDelay = (short)negoffsetcompensation;
			int offset;

			// Now setup the ABS rectifier operated peak detector
			try
			{
				GateNode[] gates	= master.Children;
				for(int j=0; j < gates.Length; j++)
				{
					if(IsSpecialGate(gates[j]))
					{
						offset		= (int)(gates[j].Start.us * m_AP.SampleRate.MHz) + scopestartoffset + negoffsetcompensation;
						SetupSpecialGate(m_APHW, gates[j], offset);
					}
					else if(gates[j].Children.Length == 0)
					{
						offset		= (int)(gates[j].Start.us * m_AP.SampleRate.MHz) + scopestartoffset + negoffsetcompensation - 2;
						pd	= GetAvailablePeakDetector(ref offset, 0);
						int k = pd.NumberOfEnabledGates;
						if(pd.Gates[k] == null)
							pd.Gates[k] = new GateSetup();
						pd.Gates[k].Offset		= offset;
						pd.Gates[k].Length		= (int)(gates[j].Length.us * m_AP.SampleRate.MHz);
						pd.Gates[k].Threshold		= (short) (gates[j].Threshold * 32768);
						pd.Gates[k].GateName		= gates[j].ID;
						pd.Gates[k].Channel		= (byte)gates[j].Channel;
						pd.Gates[k].Enable			= true;
						pd.Gates[k].Absmode			= gates[j].RectifyPeakData;
					}
				}
			}
			catch(exAPI e)
			{
				throw e;
			}
			catch
			{
				throw new exAPI("Can't set up peak detectors (ABS Children Setup)");
			}

			// Now setup the children of all 
			for(int i = 0; i < FLNodes.Length; i++)
			{
				try
				{
					id = FLNodes[i].ID;
					GateNode[] gates;
					try
					{
						gates	= master.Gate(id).Children; 
					}
					catch
					{
						gates	= null;
					}
					try
					{
						if(gates != null)
						{
							if(gates.Length > 0)
							{
								for(int j=0; j < gates.Length; j++)
								{
									if(IsSpecialGate(gates[j]))
									{
										offset		= (int)(gates[j].Start.us * m_AP.SampleRate.MHz) + scopestartoffset + negoffsetcompensation;
										SetupSpecialGate(m_APHW, gates[j], offset);
									}
									else if(gates[j].Children.Length == 0)
									{	
										
										offset		= (int)(gates[j].Start.us * m_AP.SampleRate.MHz) + negoffsetcompensation;
										pd = GetAvailablePeakDetector(ref offset, (byte)(i + 1));
										int k = pd.NumberOfEnabledGates;
										if(pd.Gates[k] == null)
											pd.Gates[k] = new GateSetup();
										pd.Gates[k].Offset	= offset;
										pd.Gates[k].Length	= (int)(gates[j].Length.us * m_AP.SampleRate.MHz);
										pd.Gates[k].Threshold	= (short) (gates[j].Threshold * 32768);
										pd.Gates[k].GateName		= gates[j].ID;
										pd.Gates[k].Channel	= (byte) gates[j].Channel;
										pd.Gates[k].Enable		= true;
										pd.Gates[k].Absmode		= gates[j].RectifyPeakData;
									}
								}
							}
						}
					}
					catch(exAPI e)
					{
						throw e;
					}
					catch
					{
						throw new exAPI("Can't set up peak detectors (FOLLOWER Children Setup)");
					}
				}
				catch(IndexOutOfRangeException)
				{
					throw new exAPI("Error Setting up Peak Detectors locating Follower");
				}
			}
			
			ValidatePeakDetectors(m_APHW);
		}

		private void ValidatePeakDetectors(nsHardware.AcqParams_AL4108 ap)
		{
			PeakDetectorSetup[] pdsarr = ap.Processing.PeakDetectors;
			FollowerSetup[] fls = ap.Processing.Followers;
			int minAcqLength = 0;
			for(int i=0;i<pdsarr.Length;i++)
			{
				int ind = -1;
				switch(pdsarr[i].Reference)
				{
					case eReference.FSF1:
						ind = 0;
						break;
					case eReference.FSF2:
						ind = 1;
						break;
					case eReference.FSF3:
						ind = 2;
						break;
					case eReference.FSF4:
						ind = 3;
						break;
					default:
						break;
				}
				for(int j=0; j < pdsarr[i].NumberOfEnabledGates; j++)
				{
					int gateEnd = pdsarr[i].Gates[j].Length + pdsarr[i].Gates[j].Offset;
					// apply follower offset if required.
					if(ind >= 0)
						gateEnd += fls[ind].Offset + fls[ind].Length;
					if(gateEnd > minAcqLength)
						minAcqLength = gateEnd;
				}
			}

			// Adjust Acq if Gates go outside Time Series Data - Also warns GUI
			if(minAcqLength > ap.AcqLength) ap.AcqLength = minAcqLength;
			
		}
		#region MultiShotStuff
		public void EncTrigMultiShotStart() { board.EncTriggerScanLineStart(); }
		/// <summary> Return the number of waveform samples that must be downloaded
		///           for each trigger when full waveforms are required.
		/// </summary>
		public int FullWFDownloadLength	{get{return m_APHW.AcqLength;}}
		/// <summary> Return the number of (HW) Triggers seen by the FPGA
		/// </summary>
		public uint TriggerCount	{get {return board.hardware.FPGA.TRIGCNT;}}
		/// <summary> If true, we are configured for rising edge Follower detection.</summary>
		public bool RisingEdgeMode
		{get {return mFollowerEdgeRising;} set{mFollowerEdgeRising = value;}}
		public bool UpdateDigitalIO
		{get {return _UpdateDigitalIO;} set { _UpdateDigitalIO = value;}}
#endregion
		#region ENCODER_STUFF
		public void SetDigitalIO(ushort Data, bool DirectionHigh, bool DirectionLow)
		{
			board.hardware.FPGA.ENCLOWDIR = (byte)(DirectionLow ? 1 : 0);
			board.hardware.FPGA.ENCHIDIR = (byte)(DirectionHigh ? 1 : 0);
			board.hardware.FPGA.ENCDATA = Data;
		}
		public ushort GetDigitalIO(ushort Data)
		{
			return board.hardware.FPGA.ENCDATA;
		}

		public int EncCount { get { return board.EncCount; } }
		public void ClearEncCount() { board.ClearEncCount(); }


		/// <summary> Return the number of Waveforms currently sitting in Internal AL4108 Memory.
		/// </summary>
		public uint NumWFInMemory	{get {return board.hardware.FPGA.NUMWF;}}
		/// <summary> Instruct the FPGA to issue a software trigger (if you set TriggerSource to TRIG_NONE.
		/// </summary>
		public void IssueSoftwareTrigger() { board.IssueSoftwareTrigger();}
		#endregion
		#endregion ENCODER STUFF

		#endregion
		delegate nsHardware.Result CollectMultiChannelDataDelegate(nsHardware.AcqParams_AL4108 ap);
	}
}
