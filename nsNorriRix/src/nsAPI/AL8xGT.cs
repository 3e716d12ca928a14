using System;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL8xGT;
using nsNorriRix.nsHardware.SupportHW;
using SWS = nsNorriRix.nsHardware.SupportHW;


namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// This class abstracts the programing model of the AL8xGT boards.  It uses HW independant structures
	/// for methods that would potentially be supported by different boards.
	/// </summary>
	public class AL8xGT : IALAPI
	{
		/// <summary>
		/// This constructor creates an IALAPI that is for 2 channel boards by default.
		/// </summary>
		/// <param name="boardnumber">Board to use.</param>
		/// <param name="NumChannels">Number of channels to start with.</param>
		public AL8xGT(int boardnumber, int NumChannels):this(boardnumber, NumChannels, false)
		{
		}

		/// <summary>
		/// This constructor is used by derived classes which need to define their hardware objects, example 8182GT
		/// </summary>
		/// <param name="NumChannels">Number of channels to use for the API</param>
		public AL8xGT(int boardnumber, int NumChannels, bool HighSpeed)
		{
			BoardNumber = boardnumber;
			highSpeed = HighSpeed;
			CreateOurObjects(boardnumber, NumChannels);
		}

		/// <summary>
		/// This method creates the API Hardware Abstraction Layer (HAL) object "board", the HW Acquisition Parameters APHW, and the API Acquisition Parameters, AP.
		/// This method is virtual because it may need to be overriden if any systems use a different HAL object.
		/// </summary>
		/// <param name="boardnumber">Allows different HAL objects per boardnumber (not currently used).</param>
		/// <param name="NumChannels">Number of channels to use for the API.</param>
		protected virtual void CreateOurObjects(int boardnumber, int NumChannels)
		{
			//Create the HAL board object
			board = new nsNorriRix.nsHardware.nsAL8xGT.AL8xGT(BoardNumber, true, highSpeed);

			//Changes the AP's capabilities to NumChannels
			SetNumChannels(NumChannels);

			//Create New HW Parameters
			m_APHW = new nsHardware.AcqParams_AL8xGT(board);

			//Create New API Structure
			m_AP = new AcqParams_AL8xGT();
		}

		#region Properties

		/// <summary>
		/// Gets the BoardType, 8182, 8142, or 8138
		/// </summary>
		public string BoardType {get {return board.BoardType;}}

		#region Board Hardware Information

		/// <summary>
		/// The serial number of the board, as indicated on the PCB.
		/// </summary>
		public int SerialNumber {get {return board.SerialNumber;}}

		/// <summary>
		/// The version of the FPGA powering the board.
		/// </summary>
		public int FPGAVersion {get {return board.FPGAVersion;}}

		/// <summary>
		///  The OEM Number of the board in case it has been customized.
		/// </summary>
		public int OEMNumber {get {return board.OEMNumber;}}

		/// <summary>
		/// The subvendor ID of the board.
		/// </summary>
		public int subVendorID {get {return board.subVendorID;}}

		/// <summary>
		/// The Subsystem ID of the board.
		/// </summary>
		public int subSystemID {get {return board.subSystemID;}}

		/// <summary>
		/// Collects the Diagnostics information from the board.
		/// </summary>
		public string Diagnostics
		{
			get
			{
				string d;
				d = BoardType + " API Diagnostics\n";
				d += "------------------\n";
				Version v = new Version();
				string[] strVer=v.FullName().Split(new char[]{','}, 4);
				d += string.Format("ALN_API{0}\n\n",strVer[1]);
				d += board.Diagnostics;
				return d;
			}
		}

		/// <summary>
		/// Collects the Burn-In Diagnostics information.  The tester can be very noisy.
		/// </summary>
		public string DiagnosticsBurnin {get {return board.DiagnosticsBurnIn;}}

		/// <summary>
		/// Returns a dump of the FPGA registers.
		/// </summary>
		public string DumpFPGARegs { get { return board.DumpFPGARegs(); } }

		#endregion

		#region Data Acquisition Hardware Settings

		/// <summary>
		/// Gets the number of bits per sample used in the digitization
		/// </summary>
		public virtual int BitsPerSample
		{
			get{
				return 8;
			}
		}

		/// <summary>
		/// Gets the Capabilities of the board.
		/// </summary>
		public Capabilities GetCapabilities
		{
			get	{
				return MakeCaps(ChannelMode);
			}
		}

		/// <summary>
		/// Returns the AL8xGT FPGA's ENCDATA register
		/// </summary>
		public int EncData {get {return board.hardware.FPGA.ENCDATA;}}

		#endregion

		#endregion

		#region Protected Methods

		/// <summary>
		/// Converts our samplerate to the HW divisor for ADC sampling.
		/// </summary>
		/// <param name="sr">The requested rate.</param>
		/// <returns>The divisor for the sampling clock.</returns>
		protected int GetSampRateDivisor(double sr)
		{
			return (int)(BaseRate/sr - 1);
		}

		protected double GetSampRate(int d)
		{
			return (double)BaseRate/(d+1);
		}

		/// <summary>
		/// Calculates the interpolation rate (samples between digitized points)
		/// </summary>
		/// <param name="sr">Desired Sample Rate</param>
		/// <returns>Interpolation Factor</returns>
		protected int GetInterpolationRate(double sr)
		{
			int interpRate = 1;
			if(sr>BaseRate)
			{
				interpRate = (int)(sr/BaseRate);
			}
			return interpRate;
		}

		/// <summary>
		/// This method generates the sample rates supported on a dual channel (16MHz) board
		/// This method can be overridden by classes derived from this one.
		/// </summary>
		/// <returns>The Capabilities structure for the 16 MHz board</returns>
		protected virtual Capabilities MakeCaps_2C()
		{
			Capabilities Caps = new Capabilities();
			if(board.hardware.Features.Interleave)
			{

				Caps.SampleRates = new Frequency[258];
				Caps.SampleRates[0] = new Frequency((double)BaseRate*4);
				Caps.SampleRates[1] = new Frequency((double)BaseRate*2);

				for(int i = 0; i < 256; i++)
				{
					Caps.SampleRates[i+2] = new Frequency((double)BaseRate/(i+1));
				}



			}
			else
			{
				Caps.SampleRates = new Frequency[256];
				//Fill IN the samplerates available in decending order.
				for(int i = 0; i < 256; i++)
				{
					Caps.SampleRates[i] = new Frequency((double)BaseRate/(i+1));
				}
			}
			string[] s1 = new string[]{"ABS"};
			GateCapabilities G1 = new GateCapabilities("FA", 2, s1);
			string[] s2 = new string[]{"ABS", "FA"};
			GateCapabilities G2 = new GateCapabilities("FB", 2, s2);
			string[] s3 = new string[]{"ABS", "FA", "FB"};
			GateCapabilities G3 = new GateCapabilities("DAT", 200, s3);
			GateCapabilities[] GC = new GateCapabilities[3]{G1, G2, G3};

			Caps.Channels = new ChanCaps[2];
			for(int i = 0; i < 2; i++)
			{
				Caps.Channels[i] = new ChanCaps();
				Caps.Channels[i].Mode = new ChanModes[1];
				Caps.Channels[i].Mode[0] = new ChanModes();
				Caps.Channels[i].Mode[0].Name = "Direct";
				Caps.Channels[i].Mode[0].TGC = false;
				Caps.Channels[i].Mode[0].ACCoupled = false;
				Caps.Channels[i].GateCaps = GC;
			}
			return Caps;
		}

		/// <summary>
		/// This method generates the sample rates supported on a single channel (40MHz) board
		/// This method can be overriden by classes derived from this one.
		/// </summary>
		/// <returns>The Capabilities structure for the single channel board</returns>
		protected virtual Capabilities MakeCaps_1C()
		{
			Capabilities Caps = new Capabilities();
			const int divlimit = 255;
			int val=0;
			if(board.hardware.Features.Interleave)
			{
				Caps.SampleRates = new Frequency[258];

				Caps.SampleRates[0] = new Frequency((double)BaseRate*8);
				Caps.SampleRates[1] = new Frequency((double)BaseRate*4);
				Caps.SampleRates[2] = new Frequency((double)BaseRate*2);
				int i;
				for(i = 0; i < divlimit; i++)
				{

					Caps.SampleRates[i+3] = new Frequency((double)BaseRate/(i+1));
				}
			}
			else
			{
				Caps.SampleRates = new Frequency[256];
				for(val=0; val<256; val++)
				{
					Caps.SampleRates[val] = new Frequency((double)BaseRate/(val+1));
				}
			}
			string[] s1 = new string[]{"ABS"};
			GateCapabilities G1 = new GateCapabilities("FA", 2, s1);
			string[] s2 = new string[]{"ABS", "FA"};
			GateCapabilities G2 = new GateCapabilities("FB", 2, s2);
			string[] s3 = new string[]{"ABS", "FA", "FB"};
			GateCapabilities G3 = new GateCapabilities("DAT", 200, s3);
			GateCapabilities[] GC = new GateCapabilities[3]{G1, G2, G3};

			Caps.Channels = new ChanCaps[1];
			Caps.Channels[0] = new ChanCaps();
			Caps.Channels[0].Mode = new ChanModes[1];
			Caps.Channels[0].Mode[0] = new ChanModes();
			Caps.Channels[0].Mode[0].Name = "Direct";
			Caps.Channels[0].Mode[0].TGC = false;
			Caps.Channels[0].Mode[0].ACCoupled = false;
			Caps.Channels[0].GateCaps = GC;
			return Caps;
		}

		/// <summary>
		/// Determine the Capabilities of the board
		/// </summary>
		/// <param name="numChannels"> The number of ADCs to make available.  (1 = 40MHz for example).</param>
		/// <returns>The capabilities of the board.</returns>
		private Capabilities MakeCaps(int numChannels)
		{
			switch(numChannels)
			{
				case 2:
					return MakeCaps_2C();

				case 1:
					return MakeCaps_1C();
			}
			throw new exAPI("Invalid Number of Channels");
		}

		#region Gate/Software Methods

		/// <summary>
		/// Indicates if this gate is a special gate, but not always used by the structure
		/// </summary>
		protected virtual bool IsSpecialGate(GateNode gate)
		{
			return false;
		}
		#endregion

		#endregion

		#region Public Methods
		/// <summary>
		/// Sets the number of channels to use.
		/// </summary>
		/// <param name="numChannels">The number of channels (1 or 2)</param>
		public virtual void SetNumChannels(int numChannels)
		{
			ChannelMode = numChannels;
			BaseRate = board.BaseRate;
		}

		/// <summary>
		/// This function is used to collect one or more acqisitions.  It uses a callback to
		/// process the acquisitions in real time.
		/// </summary>
		/// <param name="ap">The acquisition parameters to use.</param>
		/// <param name="NumTriggers">Number of acquisions to make.</param>
		/// <returns>The result of all the acquistions made.</returns>
		public AcqResult[] CollectAcquisition(AcqParams_AL8xGT ap, int NumTriggers)
		{
			//Make sure we aren't already collecting
			if(Collecting)
				throw new exAPI("Already Collecting, Can't start another collection.");

			try
			{
				Collecting = true;

				//Save the user sent parameters
				m_AP = ap;

				//Save the gates
				SWGateTree = m_AP.GateTree;

				//Go from API Parameters to HW Parameters
				m_APHW = AP_To_HW(m_AP);

				//FIrst we need to setup the PeakDetectors.
				SetupPeakDetectors();

				//Get how many results we're going to average
				int numToAverage = m_AP.NumberOfResultsToAverage;

				//If we are collecting data with straight DMA, don't use any averaging
				if(numToAverage == 0)
				{
					numToAverage = 1;
				}

				Result[] r = board.CollectData(m_APHW, numToAverage * NumTriggers);

				Result[] ravg;
				//Check to see if the user wants to manually average the results

				if(m_AP.NumberOfResultsToAverage > 0 && !m_AP.DisableAveraging)
				{
					ravg = MiscFunctions.AverageResult(r, m_AP.AlignedAveraging, numToAverage);
				}
				else
				{
					ravg = null;
				}

				Collecting = false;

				int numResults;
				if(m_AP.DisableAveraging)//if We're using Straight DMA
					numResults = NumTriggers * numToAverage;
				else
					numResults = NumTriggers;

				//Create an AcqResult Array for user consumption
				AcqResult[] res = new AcqResult[numResults];

				//Determine how many interations to "average" over
				for (int i=0; i<res.Length; i++)
				{
					//If user selected HW averaging and they actually meant for these to be averaged
					if (m_AP.AveragingMode == AcqParams.eAveragingMode.Hardware || m_AP.NumberOfResultsToAverage == 0  || m_AP.DisableAveraging)
					{
						res[i] = AcqResultFromHW(r[i]);
					}
					else //They must be averaging in software, or don't want averaging at all
					{
						AcqResult tmp = new AcqResult(m_AP);
						//Add this avg result to the AcqResult list
						res[i] = MiscFunctions.SWPeakDetect(ravg[i], m_AP, SWGateTree, ref tmp);
					}
				}
				return res;
			}
			catch(nsNorriRix.nsHardware.exDMATimeout exT)
			{
				Collecting = false;
				throw new exDMATimeout(exT.Message);
			}
			catch(Exception ex)
			{
				Collecting = false;
				throw new exAPI(ex.Message);
			}
		}



		/// <summary>
		/// Start collecting and returns immediately.  Use this to make 
		/// an acquisition (or acquisitions).  Calling this method requires
		///  the use of a ReadyThreshold Event.
		/// </summary>
		/// <remarks>
		/// For sake of consistency several data member values are set here.
		/// </remarks>
		/// <param name="ap">The API Acquisition parameters.</param>
		/// <param name="trigsBetweenWFs">The number of triggers between full waveform downloads</param>
		public void StartCollection(AcqParams_AL8xGT ap, int trigsBetweenWFs)
		{
			//Save the user sent parameters
			m_AP = ap;

			//Save the gates
			SWGateTree = m_AP.GateTree;

			//Go from API Parameters to HW Parameters
			m_APHW = AP_To_HW(m_AP);

			//First we need to setup the PeakDetectors.
			SetupPeakDetectors();

			Collecting = true;
			m_APHW.FullWaveFormDownloads = trigsBetweenWFs;
			m_APHW = board.StartCollection(m_APHW);
		}

		/// <summary>
		/// This method is used to begin collection, but provides the parameters used back to the user.
		/// This is useful when an event is available and using the SetupEvent function to use external events.
		/// In this case the event can be setup to occur when the specific number of results have been placed into
		/// the hardware result buffers.
		/// </summary>
		/// <param name="ap">The desired parameters.</param>
		/// <param name="trigsBetweenWFs">The number of full waveforms triggered between downloads.</param>
		/// <returns>The hardware parameters that will be used for the acquisition</returns>
		public nsHardware.AcqParams_AL8xGT StartCollectionWithHWAP(AcqParams_AL8xGT ap, int trigsBetweenWFs)
		{
			StartCollection(ap, trigsBetweenWFs);
			return m_APHW;
		}

		/// <summary>
		/// This method is used to collect raw data in the FreeRunning operating mode.  
		/// This mode is invoked by setting the acq params to NumberOfResults = 0 and 
		/// DisableResultsAveraging = true).  
		/// The parameters will automatically scale or address problems with alignment.
		/// Architecture may dictate how many trigger to collect to ensure alignment.
		/// 
		/// Also make sure that the acqlength is set to 0 or smaller than trigger rate,
		/// otherwise the board may not be able to keep up.
		/// </summary>
		/// <returns>AcqResults Containing FreeRunning Data</returns>
		public byte[] CollectFreeRunningRawData(int triggerCount)
		{
			int numberToAverage = m_AP.NumberOfResultsToAverage;
			if (numberToAverage < 1)
				numberToAverage = 1;

			return board.CollectFreeRunRawData(m_APHW, triggerCount*numberToAverage);
		}

		/// <summary>
		/// This method is used to collect free running data while NumberOfResults=0 and 
		/// DisableResultsAveraging=true).  The parameters will automatically scale or 
		/// address problems with alignment.  Architecture may dictate how many trigger to 
		/// collect to ensure alignment.
		/// 
		/// Also make sure that the acqlength is set to 0 or smaller than trigger rate,
		/// otherwise the board may not be able to keep up.
		/// </summary>
		/// <returns>AcqResults Containing FreeRunning Data</returns>
		public nsHardware.Result[] CollectFreeRunningHW(int triggerCount)
		{
			int numberToAverage = m_AP.NumberOfResultsToAverage;
			if (numberToAverage < 1)
				numberToAverage = 1;

			try
			{
				nsHardware.Result[] r = board.CollectFreeRunData(m_APHW, triggerCount*numberToAverage);
				SetProfileRegister(nsNorriRix.nsHardware.nsAL8xGT.eProfileRegister.APIProcessing);
				SetProfileRegister(nsNorriRix.nsHardware.nsAL8xGT.eProfileRegister.APIDone);

				return r;
			}
			catch(nsNorriRix.nsHardware.exDMATimeout exT)
			{
				Collecting = false;
				SetProfileRegister(nsNorriRix.nsHardware.nsAL8xGT.eProfileRegister.APIDone);
				if(board.hardware.FPGA.OVERRUNCNT != 0)
				{
					throw new exAPI("Timeout due to trigger overruns.");
				}
				else
				{
					throw new exDMATimeout(exT.Message);
				}
			}
			//Can't do this, because the FPGA idles out (test later)
			catch(Exception ex)
			{
				SetProfileRegister(nsNorriRix.nsHardware.nsAL8xGT.eProfileRegister.APIDone);
				throw new exAPI(ex.Message);
			}
		}

		/// <summary>
		/// In some cases the user might want to allocate more space in the acqresult than
		/// just what we return (gateResults, Waveforms, and encoder info).  This method is
		/// implemented so that we can internally know what kind of results we expect to return
		/// to the user.  Now, when user averages results in SW, we make a new acqresult
		/// </summary>
		public virtual AcqResult BuildNewAcqResult(AcqParams_AL8xGT Ap)
		{
			AcqResult res = new AcqResult(Ap);
			return res;
		}

		/// <summary>
		/// This method peak detects an average result and returns peaks.  This is platform
		/// specific because it correctly allocates memory for the gateresults.
		/// </summary>
		/// <param name="ravg">The hardware result</param>
		/// <param name="Ap">Acqisition Parameters (SW)</param>
		/// <param name="GateTree">The Gate Tree.</param>
		/// <returns>The Peak Detect Results</returns>
		public virtual AcqResult PeakDetect(Result ravg, AcqParams_AL8xGT Ap, GateNode GateTree)
		{
			AcqResult res;
			//Determine how many gates we used, allocate the res, they user term is POST peak detect.
			AcqResult tmp = BuildNewAcqResult(Ap);
			res = MiscFunctions.SWPeakDetect(ravg, Ap, GateTree, ref tmp);
			return res;
		}

		/// <summary>
		/// This method is used to collect waveforms in the FreeRunning operating mode.  This mode is
		/// invoked by setting the acq params to NumberOfResultsToAverage = 0 (and
		/// DisableResultsAveraging = true).  The parameters will automatically scale or address
		/// problems with alignment.  Architecture may dictate how many trigger to collect to ensure alignment.
		/// </summary>
		/// <returns>AcqResults Containing FreeRunning Data</returns>
		public AcqResult[] CollectFreeRunning(int triggerCount)
		{
			int numberToAverage = m_AP.NumberOfResultsToAverage;
			if(numberToAverage < 1)
				numberToAverage = 1;

			try
			{
				Result[] r = board.CollectFreeRunData(m_APHW, triggerCount * numberToAverage);
				m_APHW.EncTrigger.ClearCounters = false;

				AcqResult[] res;
				int i;
				if(m_AP.AveragingMode == AcqParams.eAveragingMode.Hardware || m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)
				{
					res = new AcqResult[r.Length];
					for(i=0; i<res.Length; i++)
					{
						res[i] = AcqResultFromHW(r[i]);
					}
				}
				else
				{
					res = new AcqResult[r.Length/numberToAverage];
					Result[] ravg = MiscFunctions.AverageResult(r, m_AP.AlignedAveraging, numberToAverage);
					for (i=0; i<res.Length; i++)
					{
						res[i] = PeakDetect(ravg[i], m_AP, SWGateTree);
					}
				}
				return res;
			}
			catch(nsNorriRix.nsHardware.exDMATimeout exT)
			{
				Collecting = false;
				if(board.hardware.FPGA.OVERRUNCNT != 0)
				{
					throw new exAPI("Timeout due to trigger overruns.");
				}
				else
				{
					throw new exDMATimeout(exT.Message);
				}
			}
			//Can't do this, because the FPGA idles out (test later)
			catch(Exception ex)
			{
				throw new exAPI(ex.Message);
			}
		}

		/// <summary>
		/// This method stops collection on Boards that utilize FPGA technology
		/// </summary>
		public void StopCollection()
		{
			board.StopCollection();
			Collecting = false;
		}

		/// <summary>
		/// Indicates the status of the PLL on the board
		/// </summary>
		public bool PLLLocked
		{
			get 
			{
				return board.hardware.FPGA.PLLSTATUS == 1;
			}
		}

		/// <summary>
		/// Default to using a 10 MHz External Clock
		/// </summary>
		public void UseExternal10MHz()
		{
			UseExternalClock(new Frequency(10.0));
		}

		/// <summary>
		/// Sets the board to use an external input on the SMB connector as the Sample CLock.
		/// </summary>
		/// <param name="f">The frequency of the external clock input.</param>
		public void UseExternalClock(Frequency f)
		{
			board.UseExternalClock((long)f.Hz);
		}

		/// <summary>
		/// Sets the clock source to the on board oscillator
		/// </summary>
		public void UseInternalClock()
		{
			board.UseInternalClock();
		}

		/// <summary>
		/// Starts an encoder triggered scan line.
		/// </summary>
		public void EncTrigMultiShotStart() {
			board.EncTriggerScanLineStart();
		}

		/// <summary>
		/// Returns how much memory in bytes need to be allocated to completely capture
		/// the acqlength.  This is used by the GUI to allocate picturebox buffers.
		/// </summary>
		public int FullWFDownloadLength {get {return m_APHW.AcqLength;}}

		/// <summary>
		/// Returns the number of triggers the board has seen.  This is used by the GUI.
		/// </summary>
		public uint TriggerCount {get {return board.hardware.FPGA.TRIGCNT;}}

		/// <summary>
		/// Sets the followergates to detect on the falling edge (false) or the rising edge.
		/// </summary>
		public bool RisingEdgeMode{get{return mFollowerEdgeRising;}set{mFollowerEdgeRising = value;}}

		/// <summary>
		/// Set to true if you want Setdigitalio to change direction on the board each time called.
		/// </summary>
		public bool UpdateDigitalIO{get{return _UpdateDigitalIO;}set{_UpdateDigitalIO=value;}}

		/// <summary>
		/// Sets the Digital IO directions and data values for Encoder Counter Use
		/// </summary>
		/// <param name="Data">The data values</param>
		/// <param name="DirectionHigh">The Direction for high byte DIs (1) or DOs (0)</param>
		/// <param name="DirectionLow">The direction for the low byte DIS</param>
		public void SetDigitalIO(ushort Data, bool DirectionHigh, bool DirectionLow)
		{
			board.hardware.FPGA.ENCLOWDIR = (byte)(DirectionLow ? 1 : 0);
			board.hardware.FPGA.ENCHIDIR = (byte)(DirectionHigh ? 1 : 0);
			board.hardware.FPGA.ENCDATA = Data;
		}

		/// <summary>
		///  Retrieves the current state of the digital IOs.
		/// </summary>
		/// <param name="Data">The Current state of the Digital IOs.</param>
		public ushort GetDigitalIO(ushort Data)
		{
			return board.hardware.FPGA.ENCDATA;
		}

		/// <summary>
		/// Sets and reads the encoder count in the encoder.
		/// </summary>
		public int EncCount {get{ return board.EncCount;}set{board.EncCount = value;}}

		/// <summary>
		/// Clears the Encoder Count.
		/// </summary>
		public void ClearEncCount()
		{
			board.ClearEncCount();
		}

		/// <summary>
		/// Returns the number of Waveforms in the encoder memory for enc firing test.
		/// </summary>
		public uint NumWFInMemory {get {return board.hardware.FPGA.NUMWF;}}

		/// <summary>
		/// This method is used to issue a software trigger.  This only
		/// makes sense in immediate trigger mode (or free running).
		/// </summary>
		public void IssueSoftwareTrigger()
		{
			board.IssueSoftwareTrigger();
		}

		/// <summary>
		/// This function writes the Profile register.
		/// </summary>
		/// <param name="Val">The value to write.</param>
		public void SetProfileRegister(nsNorriRix.nsHardware.nsAL8xGT.eProfileRegister Val)
		{
			board.SetProfile(Val);
		}

		/// <summary>
		/// Sets the IDLed on the board.
		/// </summary>
		public void SetIDLed()
		{
			board.hardware.FPGA.LED1 = nsNorriRix.nsHardware.nsAL8xGT.LedColors.Green;
		}

		/// <summary>
		/// Clears the IDLed.
		/// </summary>
		public void ClearIDLed()
		{
			board.hardware.FPGA.LED1 = nsNorriRix.nsHardware.nsAL8xGT.LedColors.Black;
		}

		#endregion

		#region Private Methods -- AL4xGT specific, should be in derived class



		/// <summary>
		/// Builds an acq result of variable size.  This allows a version of the AL4XGT to override the size of the acqresult, adding typically 
		/// 'special' gates.  It saves user's from having to pass in an Acq Result of variable size and modifying the Nth element.
		/// </summary>
		/// <param name="rHW">The hardware result to convert.</param>
		/// <param name="ap">The user's requested acquisition parameters (used to determine size of waveforms, gates, etc.)</param>
		/// <returns>The converted AcqResult with specialized gates attached.</returns>
		protected virtual AcqResult BuildAcqResult(Result rHW, AcqParams_AL8xGT ap)
		{
			return new AcqResult(ap);
		}
		/// <summary>
		/// Converts the hardware result into a user friendly structure
		/// Developers note, this would be easier if ConvertFollower and ConvertGate were overloaded
		/// by the HW Result and HW Follower.
		/// </summary>
		/// <param name="rHW"> The result from the ALPCI digitizer, will contain amalgamation of digitized data, peak detect data and nifty help structures and stuff.</param>
		/// <returns>Returns a user friendly structure.</returns>
		protected virtual AcqResult AcqResultFromHW(Result rHW)
		{
			//Step 1: Assign all individual variables

			//First build the Acqresult buffer
			AcqResult res = BuildAcqResult(rHW,m_AP);
			nsHardware.AcqParams ap = (nsHardware.AcqParams)rHW.ap;
			res.Status = rHW.Status;
			res.NumberOfTriggerOverruns = rHW.NumberOfTriggerOverruns;
			res.EncoderValue = rHW.EncoderValue;
			res.HighTime = rHW.HighTime;
			res.LowTime = rHW.LowTime;
			//Copy the BackReference Information
			res.BackReference = rHW.BackReference;

			//Step 2: Assign the waveform data
			res.Waveforms = new nsHardware.Waveform[rHW.Waveforms.Length];
			for(int i = 0; i < rHW.Waveforms.Length; i++)
			{
				res.Waveforms[i] = rHW.Waveforms[i];
				res.Waveforms[i].FullWaveform = rHW.Waveforms[i].FullWaveform;
			}
			
			//Step 3: calculate how many gates should be in the user return structure ie. follower + HW gates
			ProcessingSetup ps = ap.Processing;
			int numFollowers = 0;
			for(int i=0; i<ps.Followers.Length; i++)
			{
				if(ps.Followers[i].Enable)
				{
					numFollowers++;
				}
			}
			//Add how many total gates there are?
			numFollowers += rHW.Gates.Length;

			//at this point numFollowers = numFollowers + rHWGates.Length
			res.GateResults = new GateResultElement[numFollowers];

			int GateResultsInsertionIndex=0;

			int offset = (int)(m_AP.AcqStart.us*m_AP.SampleRate.MHz);
			GateNode[] FollowerNameLookup = master.Followers;

			//Step 4: Process the peak detector gates.
			for(int i=0; i<ps.Followers.Length; i++)
			{
				nsNorriRix.nsHardware.FollowerSetup follower = ps.Followers[i];
				if(follower.Enable)//if it has been setup to run.
				{
					String ID = FollowerNameLookup[i].ID;
					string parentName = master.Parent(ID);
					int tofOffset=0;//base reference gets the absolute tof
					if(follower.Reference != 1){//if we're using base absolute reference, don't use the tofOffset
						tofOffset = rHW.Followers[i-1].TOF;
					}
					GateResultElement gre = new GateResultElement(ID);
					gre.Start = m_APHW.Processing.Followers[i].Offset+tofOffset-1;//Starts at that offset after leading edge
					gre.Length = m_APHW.Processing.Followers[i].Length;
					gre.Threshold = m_APHW.Processing.Followers[i].Threshold;
					gre.Follower = true;
					
					//Determine which direction to crssing for the tof
					if(follower.PosThresCross)
					{
						gre.TRE = rHW.Followers[i].TOF + offset;
						gre.REF = rHW.Followers[i].Found;
					}
					else
					{
						gre.TFE = rHW.Followers[i].TOF + offset;
						gre.FEF = rHW.Followers[i].Found;
					}
					res.GateResults[GateResultsInsertionIndex++]=(gre);
				}
			}

			//Step 5 process gates
			for(int i = 0; i < rHW.Gates.Length; i++)
			{
				HWGateResult GateResult = rHW.Gates[i];
				GateResultElement gre = new GateResultElement(
					GateResult.Start,
					GateResult.Length,
					GateResult.Threshold,
					GateResult.PPA,
					GateResult.NPA,
					GateResult.PPF,
					GateResult.TOFPP+offset,
					GateResult.NPF,
					GateResult.TOFNP+offset,
					GateResult.REF,
					GateResult.TOFRE+offset,
					GateResult.FEF,
					GateResult.TOFFE+offset,
					GateResult.Name,
					GateResult.ParentName,
					GateResult.Enabled,
					false,
					GateResult.Channel);
				string parent = m_AP.GateTree.Parent(GateResult.Name);
				if(parent == "ABS")
					gre.Start += 2;
				res.GateResults[GateResultsInsertionIndex++] = gre;
			}

			return res;
		}

		/// <summary>
		/// In some systems it is desirable to create a HWParams object oNote, perhaps this
		/// can just be as simple as calling the varibale we have initiallly created, AP_To_HW
		/// will want to build its own param buffer, but call build HWParams at the start to 
		/// create that object.
		/// </summary>
		protected virtual nsHardware.AcqParams_AL8xGT BuildHWParam()
		{
			return new nsHardware.AcqParams_AL8xGT(board);
		}

		/// <summary>
		/// This function converts from the user's acqparams to the hardware structure
		/// </summary>
		protected virtual nsHardware.AcqParams_AL8xGT AP_To_HW(AcqParams_AL8xGT ap)
		{
			nsHardware.AcqParams_AL8xGT apHW = BuildHWParam();

			SetParamsFromGateTree(apHW, ap);
			apHW.numChannels = ChannelMode;

			//Set the peakdetectors in the processing structure to be enabled!
			apHW.Processing.Enable = true;

			//These parameters are the base ones that are always used
			apHW.DisableHWAveraging = ap.DisableAveraging;

			//If the user wants HW averaging and they aren't setting up HW to just operate like a
			//normal PCI Express board, enable aved results
			if (ap.AveragingMode == AcqParams.eAveragingMode.Hardware && !ap.DisableAveraging)
			{
				apHW.NumberOfResultsToHWAverage = ap.NumberOfResultsToAverage;
				apHW.AlignedHWAveraging = ap.AlignedAveraging;
			}
			else
			{
				//Flag to make sure the board doesn't use HW Averaging
				apHW.NumberOfResultsToHWAverage = 0;
			}

			apHW.BNCThreshold = board.CalcBNCTriggerRange((int)ap.BNCThreshold.mV);
			apHW.SampleRateDivisor = GetSampRateDivisor(ap.SampleRate.MHz);
			apHW.InterpolationFactor = GetInterpolationRate(ap.SampleRate.MHz);
			CheckForInterpolation(apHW);

			//Zero is not a real input for apHW.MultiTriggerCount, don't know why not
			apHW.MultiTriggerCount = ap.MultiTriggerCount;
			if(highSpeed)
			{
				//12.5[us] At normal (high speed model)
				apHW.MultiTriggerHoldoff = (int)(ap.MultiTriggerHoldoff.us * 146.5);
			}
			else
			{
				apHW.MultiTriggerHoldoff = (int)(ap.MultiTriggerHoldoff.us * 125);
			}
			apHW.TriggerPol = ap.TriggerPol;
			apHW.TriggerMode = (nsHardware.eTriggerMode)ap.TriggerMode;
			apHW.EncTrigger.Mode = (nsHardware.eEncoderMode)ap.EncTrigger.Mode;
			apHW.AdvancedTriggerValue = ap.AdvancedTriggerValue;
			apHW.triggerWidth = (nsHardware.AcqParams_AL8xGT.eTriggerWidth)ap.TriggerWidth;
			apHW.DecimationMode = (nsHardware.AcqParams_AL8xGT.eDecimationMode)ap.DecimationMode;
			apHW.EncTrigger.DigitalIO = ap.EncTrigger.DigitalIO;
			apHW.EncTrigger.DigitalIO_Dir0 = ap.EncTrigger.DigitalIO_Dir0;
			apHW.EncTrigger.DigitalIO_Dir1 = ap.EncTrigger.DigitalIO_Dir1;
			//If the user turns this off, we shouldn't use it anyways.
			apHW.EncTrigger.UpdateDigitalIO = _UpdateDigitalIO;
			apHW.EncTrigger.Increment = ap.EncTrigger.Increment;
			apHW.EncTrigger.LowerLimitPosition = ap.EncTrigger.LowerLimitPosition;
			apHW.EncTrigger.Select = ap.EncTrigger.Select;
			apHW.EncTrigger.UpperLimitPosition = ap.EncTrigger.UpperLimitPosition;
			apHW.EncTrigger.ClearCounters = ap.EncTrigger.ClearCounters;
			apHW.InputChannel = (nsHardware.eInputChannel)ap.InputChannel;
			apHW.EncTrigger.EnableDualTrigger = ap.EncTrigger.EnableDualTrigger;
			decimal PLLMult = 16;
			if(highSpeed)
			{
				PLLMult = 13.6518m;
			}
			apHW.EncTrigger.DualTriggerDelay1 = (ushort)((decimal)ap.EncTrigger.DualTriggerDelay1/PLLMult);
			apHW.EncTrigger.DualTriggerDelay2 = (ushort)((decimal)ap.EncTrigger.DualTriggerDelay2/PLLMult);
			apHW.EncTrigger.DualTriggerDelay3 = (ushort)((decimal)ap.EncTrigger.DualTriggerDelay3/PLLMult);
			apHW.EncTrigger.DualTriggerDelay4 = (ushort)((decimal)ap.EncTrigger.DualTriggerDelay4/PLLMult);


			//8182 specific functions
			apHW.SliceEnable = ap.SliceEnable;
			apHW.SliceFIFO = ap.SliceFIFO;
			apHW.SliceFIFOLength = ap.SliceFIFOLength;
			apHW.SliceContinous = ap.SliceContinous;
			apHW.SliceThreshold = ap.SliceThreshold;
			apHW.SliceWinStart_1 = ap.SliceWinStart_1;
			apHW.SliceWinStart_2 = ap.SliceWinStart_2;
			apHW.SliceWinStart_3 = ap.SliceWinStart_3;
			apHW.SliceWinStart_4 = ap.SliceWinStart_4;
			apHW.SliceWinSize_1 = ap.SliceWinSize_1;
			apHW.SliceWinSize_2 = ap.SliceWinSize_2;
			apHW.SliceWinSize_3 = ap.SliceWinSize_3;
			apHW.SliceThresLength = ap.SliceThresLength;
			apHW.SliceThresChan = ap.SliceThresChan;	
			apHW.SliceThresPol = ap.SliceThresPol;	
			//end 8182 specific functions

			//Special Test Input Selection
			apHW.TestSel = ap.TestSel;


			//Channel specific settings
			for(int i=0; i < ap.ChanParams.Length; i++)
			{
				nsHardware.ChanParams_AL8xGT channel = apHW.ChanParams[i];
				ChanParams_AL8xGT channelAP = (ChanParams_AL8xGT)ap.ChanParams[i];
				if(channelAP.InputRange.V == 0)
					channelAP.InputRange.V = 1;
				//converts from mV to digital
				channel.InputRange = (int)channelAP.InputRange.mV;
				channel.InputOffset = channelAP.InputOffset;
				//analog offset is a variable that might move...
				channel.ADOffset = channelAP.ADOffset;
				//new card specifc calls
				channel.UsedBGain = channelAP.UsedBGain;
				channel.StepGain = channelAP.StepGain;
				channel.FineGain = channelAP.FineGain;

				//this does some fancy '16BitToUnsigned conversion
				//Then a calculation of the threshold based on the input range.
				channel.SignalThreshold = board.CalcThresholdTriggerRange((int)channelAP.SignalThreshold.mV, channelAP.InputRange.mV);
			}


			return apHW;
		}

		/// <summary>
		/// Adds capabilities to make sure the interpolation can be used correctly.
		/// </summary>
		protected virtual void CheckForInterpolation(nsHardware.AcqParams_AL8xGT apHW)
		{
			if(this.ChannelMode == 1)
			{
				if(apHW.InterpolationFactor > 1)
				{
					if(board.hardware.Features.Interleave)
					{
						apHW.Interleave = true;
						apHW.InterpolationFactor = apHW.InterpolationFactor/2;
					}
					else
					{
						throw new exAPI("This board does not support Upsampling.");
					}
				}
			}
		}

		protected virtual void SetParamsFromGateTree(nsHardware.AcqParams_AL8xGT apHW, AcqParams_AL8xGT ap)
		{
			double minGateStart = double.MaxValue;
			double maxGateEnd = 0;
			double acqStart = ap.GateTree.Start.us;
			double acqLength = ap.GateTree.Length.us;

			int ch = ChannelMode;

			try
			{
				//Find the length of the longest gate to set the acqlength
				double gateStart = 0;
				double gateEnd = 0;
				GateNode gn = ap.GateTree;
				if(gn.Children.Length > 0)
				{
					gateStart = gn.TreeStart.us;
					gateEnd = gn.TreeEnd.us;
				}
				else
				{
					gateStart = gn.Start.us;
					gateEnd = gn.Start.us+gn.Length.us;
				}
				if(gateEnd > maxGateEnd)
					maxGateEnd = gateEnd;
				if(gateStart < minGateStart)
					minGateStart = gateStart;
			}
			catch
			{
			}

			if(maxGateEnd <= minGateStart)
				maxGateEnd = minGateStart+1;
			//CAST to int (some clock rates are not integer MHz, so use a range that is slightly top heavy)
			int minGStart = (int)(minGateStart*ap.SampleRate.MHz);
			int maxGEnd = (int)(maxGateEnd*ap.SampleRate.MHz);

			int gStart = (int)(acqStart*ap.SampleRate.MHz);
			int gEnd = gStart+(int)(acqLength*ap.SampleRate.MHz);

			if(ap.NumberOfResultsToAverage>0)
			{
				//We need to make the waveform start sample match and capture everything if we are averaging results
				gStart = System.Math.Min(minGStart, gStart);
				gEnd = System.Math.Max(maxGEnd, gEnd);
			}
			if(minGStart > gStart)
			{
				apHW.AcqStart = gStart;
				apHW.WaveformStart = 0;
				m_AP.AcqStart = new Time((apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart = m_AP.AcqStart;
				m_AP.WaveformStart_Samples = apHW.AcqStart;
			}
			else
			{
				apHW.AcqStart = minGStart;
				apHW.WaveformStart = gStart - minGStart;
				apHW.AcqStart -= 2;
				apHW.WaveformStart += 2;
				//now have to reset these API numbers that got changed by the gate tree...
				m_AP.AcqStart = new Time((apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart = new Time((apHW.AcqStart+apHW.WaveformStart)/ap.SampleRate.MHz);
				m_AP.WaveformStart_Samples = apHW.AcqStart+apHW.WaveformStart;
			}
			m_AP.AcqStart_Samples = apHW.AcqStart;
			if(maxGEnd > gEnd)
			{
				apHW.AcqLength = maxGEnd-apHW.AcqStart;
			}
			else
			{
				apHW.AcqLength = gEnd-apHW.AcqStart;
			}
			if(apHW.WaveformStart <0)
				apHW.WaveformStart = 0;
			if(ap.NumberOfResultsToAverage > 0)
				apHW.WaveformLength = apHW.AcqLength-2;
			else
				apHW.WaveformLength = (int)(acqLength*ap.SampleRate.MHz);
		}

		/// <summary>
		/// This method returns the next available peakdetector.  It may or may not return the
		/// same PD as the last time it was called.  The board enforces PD that come later
		/// in the array to have higher reference incidices with some exceptions.
		/// 
		/// </summary>
		/// <param name="start">Index into peak detector waveform at which to start.</param>
		private nsHardware.PeakDetectorSetup GetAvailablePeakDetector(ref int start, byte reference)
		{
			//We return this object because it contains everything we could care about with regards
			//to the gate's reference to the time of flight
			nsHardware.PeakDetectorSetup pds;

			int PDGates = 0;
			//Start looking through the PeakDetector array
			for(int i = 0; i < m_APHW.Processing.PeakDetectors.Length; i++)
			{
				//Grab the PD out of this spot in the array
				pds = m_APHW.Processing.PeakDetectors[i];

				//Find out how many gates are enabled in this PD
				PDGates = pds.NumberOfEnabledGates;

				//Convert
				nsHardware.eReference PDindex;
				switch(reference)
				{
					case 0:
						PDindex = nsHardware.eReference.Absolute;
						break;

					case 1:
						PDindex = nsHardware.eReference.FSF1;
						break;

					case 2:
						PDindex = nsHardware.eReference.FSF2;
						break;

					case 3:
						PDindex = nsHardware.eReference.FSF3;
						break;

					case 4:
						PDindex = nsHardware.eReference.FSF4;
						break;
					default:
						PDindex = nsHardware.eReference.Absolute;
						break;
				}

				//If there aren't any gates in this peakdetector, return it
				if(PDGates == 0)
				{
					pds.Reference = PDindex;
					return pds;
				}

				//If this PD matches the reference we're trying to schedule
				else if(pds.Reference == PDindex)
				{
					//Determine if the offset that we're requesting can even be scheduled in this PD.
					if((pds.EndingOffset + 2 ) < start)
					{
						//Check to make sure we have enough room available for another gate
						if(PDGates < pds.Gates.Length)
						{
							//Set the offset relative to the start of this gate.
							start -= pds.EndingOffset;
							return pds;
						}
					}
				}
			}

			//If we've gotten this far, then there were no Gates to be scheduled.  This is an API
			//Failure (probably because they used too many Gates in their TOF Window or because
			throw new exAPI("Can't set up peak detectors");
		}

		/// <summary>
		/// Sets up the peak detectors (8886-0114) GT
		/// This variable HAS to be abstract, because this is a massive manner in which
		/// the other card types will be different (AL4xGT's anyways!).
		/// </summary>
		protected virtual void SetupPeakDetectors()
		{
			master = m_AP.GateTree;

	#region Setting up the followers
			int timingOffset = (int)(master.Start.us*m_AP.SampleRate.MHz - m_APHW.AcqStart);
			nsHardware.FollowerSetup follower;

			GateNode[] children = master.Followers;
			for(int i=0; i<m_APHW.Processing.Followers.Length; i++)
			{
				follower = m_APHW.Processing.Followers[i];
				if(i<children.Length)
				{
					GateNode child = children[i];
					try
					{
						string parent = master.Parent(children[i].ID);
						int timeOffset;
						if(parent == "ABS")
						{
							timeOffset = timingOffset;
							follower.Reference = 1;
						}
							//tofs are relative to the leading edge of the PD
						else
						{
							timeOffset = 0;
							follower.Reference = 0;
						}
						follower.Offset = (int)(child.Start.us*m_AP.SampleRate.MHz) + timeOffset+1;
						follower.Length = (int)(child.Length.us*m_AP.SampleRate.MHz);
						follower.Threshold =(short)( child.Threshold*32768);
						follower.Channel = (byte)child.Channel;
						follower.AbsValue = child.RectifyPeakData;
						follower.Enable = true;
						follower.PosThresCross = child.Mode == eEdgeMode.Rising;
						follower.GateName = child.ID;
					}
					catch
					{
					}
				}
				else
				{
					follower.Enable = false;
				}
			}
	#endregion
			#region PeakDetector Setup

			//Initialize the peak detectors as disabled
			m_APHW.Processing.PeakDetectors.Initialize();

			nsHardware.PeakDetectorSetup pd;

			#region Find Amount to Offset Time of Flight
			//Uses the TOF Window to offset the timeof flight of gates
			//If the gate is within the tof window has a negative start offset,
			//we have reserved space to shift "gate1" into this negative offset.
			//this will let the user input consistent numbers into the gui,
			//regardless of tof window start.  This is a dumb concept, in that
			//all they have to do is offset their gate, but introduces a more
			//dangerous believe that they have set the first gate correctly, then
			//are wondering why the tofs are different.  The prime culprit here is
			//unpredictability of offsets.
			int offset =  0;

			//iterate over followers
			for(int i=0; i<children.Length; i++)
			{			
				String ID = children[i].ID;
				GateNode[] grandchildren = master.Gate(ID).Children;
				for(int j=0; j<grandchildren.Length; j++)
				{
					//Gate wich will actually be placed into the pd, ie. gates that have no children
					if(grandchildren[j].Children.Length == 0)
					{						
						//iterate over gates per follower

						//get the tof of the 'last' gate?  which wuold be the first child in our GT structure
						int soff = (int)(grandchildren[j].Start.us*m_AP.SampleRate.MHz);
						if(soff < offset)
							offset = soff;
					}

				}
			}

			offset = 2 - offset;
			m_APHW.Processing.NegativeOffsetDelay = (short) offset;
			#endregion

			//generate a peak detector for the children of absolute
			try
			{
				GateNode[] absChildren = master.Children;
				//is PD per every gate below abs per follower?
				for(int i = 0; i < absChildren.Length; i++)
				{
					if(!IsSpecialGate(absChildren[i]))
					{
						if(absChildren[i].Children.Length == 0)
						{
							int PDStart = (int)(absChildren[i].Start.us*m_AP.SampleRate.MHz) +timingOffset + offset-2;//	2 is intentianal.
							//don't actually know...maybe their is a buffer
							pd = GetAvailablePeakDetector(ref PDStart, 0);
							int n = pd.NumberOfEnabledGates;
							if(pd.Gates[n] == null)
								pd.Gates[n] = new GateSetup();

							//the working offset value is now the absolute start of the gate.
							pd.Gates[n].Offset = PDStart;
							pd.Gates[n].Length = (int)(absChildren[i].Length.us*m_AP.SampleRate.MHz);
							//do signed conversion, need	ed because GUI operates on doubles
							pd.Gates[n].Threshold = (short)(absChildren[i].Threshold*32768);
							pd.Gates[n].GateName = absChildren[i].ID;
							pd.Gates[n].ParentGateName = "ABS";
							pd.Gates[n].Channel = (byte)absChildren[i].Channel;
							pd.Gates[n].Enable = true;
							pd.Gates[n].Absmode = absChildren[i].RectifyPeakData;
						}
					}
				}
			}
			catch
			{
				throw new exAPI("Can't set up peak detectors");
			}

			int followerNum = 0;
			while(followerNum < children.Length)
			{
				//the gate has tof offset included within it?
				try
				{
					String ID = children[followerNum].ID;

					GateNode[] grandchildren = master.Gate(ID).Children;
					try
					{	
						if(grandchildren.Length > 0)
						{
							for(int j=0; j<grandchildren.Length; j++)
							{
								if(!IsSpecialGate(grandchildren[j]))
								{
									if(grandchildren[j].Children.Length == 0)
									{
										int PDStart = (int)(grandchildren[j].Start.us*m_AP.SampleRate.MHz) +offset;
										pd = GetAvailablePeakDetector(ref PDStart,(byte)(followerNum+1));
										//Gets the correct gate number out of this peakdetector
										int n = pd.NumberOfEnabledGates;
										if(pd.Gates[n] == null)
											pd.Gates[n] = new GateSetup();

										//the working offset value is now the absolute start of the gate from the follower threshold x-ing.
										pd.Gates[n].Offset = PDStart;
										pd.Gates[n].Length = (int)(grandchildren[j].Length.us*m_AP.SampleRate.MHz);
										//do signed conversion, need been doubles
										pd.Gates[n].Threshold = (short)(grandchildren[j].Threshold*32768);
										pd.Gates[n].GateName = grandchildren[j].ID;
										pd.Gates[n].ParentGateName = ID;
										pd.Gates[n].Channel = (byte)grandchildren[j].Channel;
										pd.Gates[n].Enable = true;
										pd.Gates[n].Absmode = grandchildren[j].RectifyPeakData;
									}
								}
							}

						}
					}
					catch
					{
						throw new exAPI("Can't set up peak detectors");
					}
				}
				catch(exAPI)
				{
					throw;
				}
				catch
				{
				}
				followerNum++;
			}
			#endregion
			ValidatePeakDetectors(m_APHW);
		}

		/// <summary>
		/// A procedure to search thru all peak detctors to determine if the capture length of the board 
		/// encompases the setup peak detectors.
		/// </summary>
		private void ValidatePeakDetectors(nsHardware.AcqParams_AL8xGT ap)
		{
			nsHardware.PeakDetectorSetup[] PDArray = ap.Processing.PeakDetectors;
			nsHardware.FollowerSetup[] FollowerArray = ap.Processing.Followers;
			int longestGate = 0;

			for(int j=0; j<PDArray.Length; j++)
			{
                int followerIndex=-1;
                switch(PDArray[j].Reference)
				{
					case nsHardware.eReference.FSF1:
						followerIndex = 0;
						break;
					case nsHardware.eReference.FSF2:
						followerIndex = 1;
						break;
					case nsHardware.eReference.FSF3:
						followerIndex = 2;
						break;
					case nsHardware.eReference.FSF4:
						followerIndex = 3;
						break;
				}
				for(int i = 0; i < PDArray[j].NumberOfEnabledGates; i++)
				{
					int gateEnd = PDArray[j].Gates[i].Length + PDArray[j].Gates[i].Offset;
					//add begin for BaseP-P
				    if(!(followerIndex <0))
					    gateEnd += FollowerArray[followerIndex].Offset+FollowerArray[followerIndex].Length;
					
					if(gateEnd> longestGate)
						longestGate = gateEnd;
				}
			}
			if(longestGate>ap.AcqLength)
				ap.AcqLength = longestGate;
		}

		#endregion

		#region Member Variables
		/// <summary>
		/// The ALPCI board object to use.
		/// </summary>
        public nsNorriRix.nsHardware.nsAL8xGT.AL8xGT board;

		/// <summary>
		/// The user's requested acquisition parameters.
		/// </summary>
		protected AcqParams_AL8xGT m_AP;

		/// <summary>
		/// The hardware acquisition parameters.
		/// </summary>
        protected nsNorriRix.nsHardware.AcqParams_AL8xGT m_APHW;

		/// <summary>
		/// The base board number (when using multiple boards)
		/// </summary>
		protected int BoardNumber = 0;

		/// <summary>
		/// The Gate Tree...
		/// </summary>
		protected GateNode master = new GateNode();

		/// <summary>
		/// The followergatedirection.
		/// </summary>
		protected bool	mFollowerEdgeRising = false;

		/// <summary>
		/// The variable to hold the collecting state
		/// </summary>
		protected bool Collecting = false;

		/// <summary>
		/// The number of channels the board has
		/// </summary>
		protected int ChannelMode = 2;

		/// <summary>
		/// The base clock speed
		/// </summary>
		protected int BaseRate = 0;

		/// <summary>
		/// Boolean Variable to determine if the DigitalIO settings of the board should be updated (each full wf, or one's with data).
		/// </summary>
		private bool _UpdateDigitalIO = true;
		/// <summary>
		/// The GateTree to use for Software Processing
		/// </summary>
		protected GateNode SWGateTree;

		/// <summary>
		/// Indicates if the FPGA was built for high performance or not.
		/// Note: The high performance builds require addition power connectors
		/// </summary>
		protected bool highSpeed;

		#endregion
		


	}
}
