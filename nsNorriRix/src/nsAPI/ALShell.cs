/*
 * Wraps one acquisition board as an API object: it turns API-level acquisition parameters into a
 * hardware parameter set, places gates onto the board's follower and peak-detector slots, runs
 * single or free-running collections, and turns hardware results back into AcqResult objects. Each
 * start goes through AP_To_HW, which sizes the acquisition window from the gate tree and writes
 * the computed start times back into m_AP, then SetupPeakDetectors, which needs m_APHW.AcqStart
 * from that step. Callers therefore point m_AP at the same parameters before converting them.
 * ChannelMode and BaseRate, set through SetNumChannels, feed the capability tables, the rate
 * divisors and the interpolation check.
 */
using System;
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware.nsALShell;

namespace nsNorriRix.nsAPI {

	public class ALShell: nsNorriRix.nsAPI.IALAPI {

		/********************		Member Variables	*****************************/
		protected int BoardNumber = 0;

		/// <summary>
		/// The hardware board object that the properties and collection calls forward to; it is
		/// created in CreateOurObjects.
		/// </summary>
		public nsNorriRix.nsHardware.nsALShell.ALShell board;

		/// <summary>
		/// API-level parameters of the current collection; besides the caller's settings it
		/// receives the acquisition and waveform start times computed in SetParamsFromGateTree.
		/// </summary>
		protected AcqParams_ALShell m_AP;
		/// <summary>
		/// Hardware parameters of the current collection, rebuilt by AP_To_HW on each start and
		/// then replaced by whatever board.StartCollection returns.
		/// </summary>
		protected nsNorriRix.nsHardware.AcqParams_ALShell m_APHW;
		protected GateNode SWGateTree; //this GateTree will contain GateNode objects
		//that don't have TreeStart set, it is needed as an input for SWPeakDetect
		protected GateNode master = new GateNode(); //this will be the master gatetree
		//it contains gatenodes with treestarts and all that business

		protected bool mFollowerEdgeRising = false;
		/// <summary>
		/// StartCollection sets this flag and StopCollection clears it, but only CollectAcquisition
		/// checks it.
		/// </summary>
		protected bool Collecting = false;

		/// <summary>
		/// Channel count; MakeCaps only handles 1 or 2, and the value is also copied to the
		/// hardware parameters and used by CheckForInterpolation.
		/// </summary>
		protected int	ChannelMode = 2; //2 Channels
		/// <summary>
		/// Copied from the board in SetNumChannels; sample rate divisors and the capability rate
		/// table are derived from it.
		/// </summary>
		protected int	BaseRate = 0;
		/// <summary>
		/// Copied into the encoder trigger settings in AP_To_HW, so a change only takes effect at
		/// the next collection start.
		/// </summary>
		private bool _UpdateDigitalIO = true;

		/// <summary>
		/// Chooses the scale factors for the multi-trigger holdoff and the dual trigger delays, and
		/// is passed to the board.
		/// </summary>
		protected bool highSpeed;

		/*************************		Member Functions		*****************************/
		public ALShell(int boardnumber, int NumChannels):
			this(boardnumber, NumChannels, false)
		{
		}
		public ALShell(int boardnumber, int NumChannels, bool HighSpeed)	{

			BoardNumber = boardnumber;
			highSpeed = HighSpeed;
			// CreateOurObjects is virtual and runs here, so an override in a derived class runs
			// before that class's own constructor body.
			CreateOurObjects(boardnumber, NumChannels);
		}

		protected virtual void CreateOurObjects(int boardnumber, int NumChannels) {
			board = new nsNorriRix.nsHardware.nsALShell.ALShell(BoardNumber, true, highSpeed);
			// Must run after the board exists, because it reads BaseRate from it.
			SetNumChannels(NumChannels);

			// Gives FullWFDownloadLength and the free-run calls an object to read before any
			// collection has been started.
			m_APHW = new nsNorriRix.nsHardware.AcqParams_ALShell((nsNorriRix.nsHardware.SupportHW.IProcessingCaps)board);
			m_AP = new AcqParams_ALShell();

		}

		/// <summary>
		/// These board properties read through to the board object on every access; nothing is
		/// cached here.
		/// </summary>
		public string BoardType{
			get{
				return board.BoardType;
			}
		}

		public int		SerialNumber{
			get{
				return board.SerialNumber;
				}
		}

		public int		FPGAVersion{
			get{
				return board.FPGAVersion;
				}
		}

		public int		OEMNumber{
			get{
				return board.OEMNumber;
				}
		}

		public int subVendorID{
			get{
				return board.subVendorID;
			}
		}

		public int subSystemID{
			get{
				return board.subSystemID;
			}
		}

		public string Diagnostics{
			get{
				string diag = BoardType + " API Diagnostics\n";
				diag += "------------------\n";

				Version v = new Version();
				String th = v.FullName();

				// Splits at most four ways on commas and takes the second field, so the version
				// string must contain at least one comma or indexing ths[1] throws.
				String[] ths = th.Split(new Char[] {','},4);
				diag += String.Format("ALN_API{0}\n\n", ths[1]);
				diag += board.Diagnostics;
				return diag;
			}
		}
		public string DiagnosticsBurnin{
			get{
				return board.DiagnosticsBurnIn;
			}
		}

		public string DumpFPGARegs{
			get{
				return board.DumpFPGARegs();
			}
		}

		/// <summary>
		/// Fixed at 8 here; derived classes can override it.
		/// </summary>
		public virtual int BitsPerSample{
			get {
				return 8;
			}
		}

		/// <summary>
		/// Built fresh on every read from the current ChannelMode and BaseRate; a ChannelMode other
		/// than 1 or 2 makes the read throw exAPI.
		/// </summary>
		public Capabilities GetCapabilities{
			get{
				return MakeCaps(ChannelMode);
			}
		}

		public int EncData{
			get{
				return 0;
			}
		}

		/// <summary>
		/// Truncates toward zero: BaseRate 100 and sr 25 give 100/25-1 = 3, sr 30 gives 2.33 stored
		/// as 2, and any sr above BaseRate gives a value between -1 and 0 that becomes 0.
		/// </summary>
		protected int GetSampRateDivisor(double sr) {
			return (int)((BaseRate/sr)-1);
		}

		//Retunes Actual Sample Rate given the SampleDivisor
		//Used to calculate actual sample rate for display
		protected double GetSampRate(int d) {
			// Inverse of GetSampRateDivisor: divisor 3 with BaseRate 100 gives 100/4 = 25.
			return (double)BaseRate / (d + 1);
		}

		/// <summary>
		/// Returns the whole-number upsampling factor for rates above BaseRate, else 1; with
		/// BaseRate 100, sr 250 gives 2 and sr 100 gives 1.
		/// </summary>
		protected int GetInterpolationRate(double sr) {
			int coef = 1;
			if(sr > BaseRate)
				coef = (int)(sr / (BaseRate));
			return coef;
		}

		/// <summary>
		/// Makes a bunch of capabilities.
		/// </summary>
		/// <returns>tons of stuff.  Ultrastuff!</returns>
		protected virtual Capabilities MakeCaps_2C() {
			Capabilities caps = new Capabilities();
			
			// Entry i is BaseRate/(i+1), matching GetSampRate for divisors 0 to 255; with BaseRate
			// 100 the entries run 100, 50, 33.3 and so on.
			caps.SampleRates = new Frequency[256];
			for(int i=0; i<256; i++) {
				caps.SampleRates[i] = new Frequency((double)BaseRate / (double)(i + 1));
			}

			// Each gate type's name list is the previous one's list plus the previous gate's name,
			// starting from ABS.
			GateCapabilities FBabsGate = new GateCapabilities("FA", 2, new String[] {"ABS"} );
			GateCapabilities AABgeeGate = new GateCapabilities("FB", 2, new String[] {"ABS", "FA"} );
			GateCapabilities thyGate = new GateCapabilities("DAT", 200, new String[] {"ABS", "FA", "FB"} );
			GateCapabilities[] gateCaps = new GateCapabilities[] {FBabsGate, AABgeeGate, thyGate };
			caps.Channels = new ChanCaps[2];
			for(int i=0; i<2; i++){
				caps.Channels[i].Mode = new ChanModes[1];
				caps.Channels[i].Mode[0].Name = "Direct";
				caps.Channels[i].Mode[0].TGC = false;
				caps.Channels[i].Mode[0].ACCoupled = false;
				// Both channels share the same gateCaps array instance, so changing an entry
				// through one channel changes it for the other.
				caps.Channels[i].GateCaps = gateCaps;
			}

			return caps;
		}
		/// <summary>
		/// Makes a bunch of capabilities.
		/// </summary>
		/// <returns>tons of stuff.  Ultrastuff!</returns>
		protected virtual Capabilities MakeCaps_1C() {
			Capabilities caps = new Capabilities();
			caps.SampleRates = new Frequency[256];
			for(int i=0; i<256; i++) {
				caps.SampleRates[i] = new Frequency((double)BaseRate / (double)(i + 1));
			}

			GateCapabilities FBabsGate = new GateCapabilities("FA", 2, new String[]{"ABS"});
			GateCapabilities AABgeeGate = new GateCapabilities("FB", 2, new String[]{"ABS", "FA"});
			GateCapabilities thyGate = new GateCapabilities("DAT", 200, new String[]{"ABS", "FA", "FB"});
			GateCapabilities[] gateCaps = new GateCapabilities[] {FBabsGate, AABgeeGate, thyGate };
			// Same rate and gate tables as MakeCaps_2C, with a single channel entry.
			caps.Channels = new ChanCaps[1];
			caps.Channels[0].Mode = new ChanModes[1];
			caps.Channels[0].Mode[0].Name = "Direct";
			caps.Channels[0].Mode[0].TGC = false;
			caps.Channels[0].Mode[0].ACCoupled = false;
			caps.Channels[0].GateCaps = gateCaps;

			return caps;
		}
		private Capabilities MakeCaps(int numChannels) {
			// Only 1 and 2 channels have capability tables; any other count throws.
			switch(numChannels){
				case 2 : 
					return MakeCaps_2C();
				case 1 :
					return MakeCaps_1C();
				default :
					throw new exAPI("Invalid Number of Channels");
			}
		}

		/// <summary>
		/// This is a function that should be used in moderation...
		/// It checks to see if the given gate is ABS, FA... whatever.
		/// This will cut back on CPU usage if we only have to do special processing
		/// for the special/system gates.
		/// </summary>
		/// <param name="gate">The gate to check out</param>
		/// <returns>true if the gate is a special/system gate.</returns>
		protected virtual bool IsSpecialGate(GateNode gate){
			// A derived class returning true here keeps that gate off the peak detectors in
			// SetupPeakDetectors, both for ABS children and follower children.
			return false; //This has no special/system gates.
		}

		public virtual void SetNumChannels(int numChannels){
			ChannelMode = numChannels;
			// BaseRate is refreshed from the board each time, so rates computed after this call
			// use the board's current value.
			BaseRate = board.BaseRate;
		}

		public AcqResult[] CollectAcquisition(AcqParams_ALShell ap, int NumTriggers) {
			// Also rejects the call while a StartCollection session is running, since that sets
			// the flag until StopCollection clears it.
			if(Collecting) throw new exAPI("Already Collecting, Can't start another collection.");
			try{
				Collecting = true;

				// m_AP must point at ap before AP_To_HW, since SetParamsFromGateTree writes the
				// computed start times into m_AP; SetupPeakDetectors then reads m_AP and the new
				// m_APHW.
				m_AP = ap;
				SWGateTree = m_AP.GateTree;
				m_APHW = AP_To_HW(m_AP);

				SetupPeakDetectors();
				
				int avgs = m_AP.NumberOfResultsToAverage;
				// An average count of 0 is treated as 1, so the board is asked for at least
				// NumTriggers results.
				if(avgs == 0) avgs = 1;

				// With 4 averages and 3 triggers the board is asked for 12 results in one call.
				nsNorriRix.nsHardware.Result[] rarray = board.CollectData(m_APHW, avgs * NumTriggers);
				nsNorriRix.nsHardware.Result[] ravg = null;

				ravg = MiscFunctions.AverageResult(rarray, m_AP.AlignedAveraging, avgs);
				// Cleared once the hardware data is in, before software peak detection; a failure
				// after this point goes through the catch blocks, which clear it again.
				Collecting = false;

				int arraylength = NumTriggers;
				// With averaging disabled every raw result gets its own AcqResult, so 4 averages
				// and 3 triggers give 12 entries instead of 3.
				if(m_AP.DisableAveraging) arraylength = NumTriggers * avgs;

				AcqResult[] results = new AcqResult[arraylength];
				for(int i=0; i<results.Length; i++){
					AcqResult r = new AcqResult(m_AP);
					results[i] = MiscFunctions.SWPeakDetect(ravg[i], m_AP, SWGateTree, ref r);
				}
				return results;
			} catch (nsNorriRix.nsHardware.exDMATimeout e){
				// Hardware DMA timeouts are rethrown as the API's exDMATimeout; every other
				// exception becomes an exAPI carrying only the message.
				Collecting = false;
				throw new exDMATimeout(e.Message);
			} catch (Exception e){
				Collecting = false;
				throw new exAPI(e.Message);
			}
		}

		/// <summary>
		/// Starts a continuing collection that CollectFreeRunning or CollectFreeRunningHW then read
		/// from, using the m_AP and m_APHW built here.
		/// </summary>
		public void StartCollection(AcqParams_ALShell ap, int trigsBetweenWFs) {
			m_AP = ap;
			SWGateTree = m_AP.GateTree;

			//This is irrelevant unless the averaging mode is turned on.
			if(m_AP.NumberOfResultsToAverage < 1) m_AP.NumberOfResultsToAverage = 1;

			// The average count on ap itself is now at least 1, which also makes
			// SetParamsFromGateTree take its averaging branch.
			m_APHW = AP_To_HW(m_AP);
			SetupPeakDetectors();
			// Unlike CollectAcquisition, this does not check Collecting first; it only sets it.
			Collecting = true;
			m_APHW.FullWaveFormDownloads = trigsBetweenWFs;
			// The board returns a parameter set, and that object replaces m_APHW for later reads
			// such as FullWFDownloadLength.
			m_APHW = board.StartCollection(m_APHW);
		}

		public nsNorriRix.nsHardware.AcqParams_ALShell StartCollectionWithHWAP(AcqParams_ALShell ap, int trigsBetweenWFs) {
			StartCollection(ap, trigsBetweenWFs);
			// Returns the hardware parameters as replaced by board.StartCollection.
			return m_APHW;
		}

		/// <summary>
		/// Depends on the m_AP and m_APHW left by StartCollection, and returns raw hardware results
		/// without averaging or peak detection.
		/// </summary>
		public nsNorriRix.nsHardware.Result[] CollectFreeRunningHW(int triggerCount) {
			
			int avgs = m_AP.NumberOfResultsToAverage;
			if(avgs < 1) avgs = 1;

			try{
				//Shows a greater history when collecting free run.
				nsNorriRix.nsHardware.Result[] rarray = board.CollectFreeRunData(m_APHW, triggerCount * avgs);
				return rarray;
			} catch (nsNorriRix.nsHardware.exDMATimeout e){
				// Only a DMA timeout clears Collecting here; other failures leave the flag as it
				// was.
				Collecting = false;
				throw new exDMATimeout(e.Message);
			} catch (Exception e){
				throw new exAPI(e.Message);
			}
		}


		/// <summary>
		/// Builds an instance of an AcqResult subclass from an object, so that
		/// they can have extended (optional) data members.
		/// </summary>
		/// <param name="Ap"></param>
		/// <returns></returns>
		public virtual AcqResult BuildNewAcqResult(AcqParams_ALShell Ap)
		{
			AcqResult r = new AcqResult(Ap);
			return r;
		}

		/// <summary>
		/// CollectFreeRunning calls this for each averaged result, so an override of
		/// BuildNewAcqResult changes the result type there; CollectAcquisition builds plain
		/// AcqResult objects instead.
		/// </summary>
		public virtual AcqResult PeakDetect(nsNorriRix.nsHardware.Result ravg, AcqParams_ALShell Ap, GateNode GateTree)
		{
			AcqResult r;
			AcqResult result = BuildNewAcqResult(Ap);


			r = MiscFunctions.SWPeakDetect(ravg, Ap, GateTree, ref result);
			return r;
		}

		public AcqResult[] CollectFreeRunning(int triggerCount){
			
			int avgs = m_AP.NumberOfResultsToAverage;
			if(avgs < 1) avgs = 1;

			// ClearCounters is set false after the board read, so it applies to later reads that
			// pass m_APHW, not to this one.
			try{
				//Shows a greater history when collecting free run.
				nsNorriRix.nsHardware.Result[] rarray = board.CollectFreeRunData(m_APHW, triggerCount * avgs);
				
				//Lets the test box collect free run data without being set to free run
				m_APHW.EncTrigger.ClearCounters = false;

				// Integer division: 10 raw results with 4 averages give 2 AcqResults.
				int arraylength = rarray.Length / avgs;
				AcqResult[] results = new AcqResult[arraylength];
				nsNorriRix.nsHardware.Result[] ravg = MiscFunctions.AverageResult(rarray, m_AP.AlignedAveraging, avgs);
				
				for(int i=0; i<results.Length; i++){
					results[i] = PeakDetect(ravg[i],m_AP,SWGateTree);
				}
				return results;
			} catch (nsNorriRix.nsHardware.exDMATimeout e){
				Collecting = false;
				throw new exDMATimeout(e.Message);
			} catch (Exception e){
				throw new exAPI(e.Message);
			}
		}

		/// <summary>
		/// Clears the flag that blocks CollectAcquisition after telling the board to stop.
		/// </summary>
		public void StopCollection() {
			board.StopCollection();
			Collecting = false;
		}

		//(ALPR) This restarts the ultrasonic board to start another ultrasonic DMA sequency
		//payload the encoder trigger during the DMA transfer
		public void EncTrigMultiShotStart() {
			board.EncTriggerScanLineStart();
		}

		/// <summary>
		/// ValidatePeakDetectors may have extended this length to cover the furthest gate.
		/// </summary>
		public int FullWFDownloadLength{
			get{
				return m_APHW.AcqLength;
			}
		}

		public uint TriggerCount{
			get{
				return board.TrigCnt;
			}
		}

		public bool RisingEdgeMode{
			get{
				return mFollowerEdgeRising;
			}
			set{
				mFollowerEdgeRising = value;
			}
		}

		public bool UpdateDigitalIO{
			get{
				return _UpdateDigitalIO;
			}
			set{
				_UpdateDigitalIO = value;
			}
		}

		public void SetDigitalIO(UInt16 Data, bool DirectionHigh, bool DirectionLow){
		}

		public UInt16 GetDigitalIO(UInt16 Data){
			return 0;
		}

		/// <summary>
		/// Reads and writes go straight to the board's encoder counter.
		/// </summary>
		public int EncCount{
			get{
				return board.EncCount;
			}
			set{
				board.EncCount = value;
			}
		}

		public void ClearEncCount(){
			board.ClearEncCount();
		}

		public uint NumWFInMemory{
			get{
				return 100000;
			}
		}

		public void IssueSoftwareTrigger()
		{
			board.IssueSoftwareTrigger();
		}

		public void SetIDLed() {
		}

		public void ClearIDLed() {
		}

		
		/// <summary>
		/// Hook for derived classes; the base version ignores rHW and builds a plain AcqResult from
		/// the API parameters.
		/// </summary>
		protected virtual AcqResult BuildAcqResult(nsNorriRix.nsHardware.Result rHW, AcqParams_ALShell ap)
		{
			return new AcqResult(ap);
		}
		/// <summary>
		/// Relies on master and m_AP from the last SetupPeakDetectors, since hardware follower slot
		/// x is matched to master.Followers[x].
		/// </summary>
		protected virtual AcqResult AcqResultFromHW(nsNorriRix.nsHardware.Result rHW){
			AcqResult ar = BuildAcqResult(rHW, m_AP);
			
			nsNorriRix.nsHardware.AcqParams ap = (nsNorriRix.nsHardware.AcqParams)rHW.ap;
			ar.Status = rHW.Status;
			ar.NumberOfTriggerOverruns = rHW.NumberOfTriggerOverruns;
			ar.EncoderValue = rHW.EncoderValue;
			ar.HighTime = rHW.HighTime;
			ar.LowTime = rHW.LowTime;
			ar.BackReference = rHW.BackReference;
			ar.Waveforms = new nsNorriRix.nsHardware.Waveform[rHW.Waveforms.Length];
			for(int i=0; i<rHW.Waveforms.Length; i++){
				ar.Waveforms[i] = rHW.Waveforms[i];
				ar.Waveforms[i].FullWaveform = rHW.Waveforms[i].FullWaveform;
			}

			//Over-allocate the GateResults array a little for follower gates.
			nsNorriRix.nsHardware.ProcessingSetup ps = ap.Processing;
			// Counts enabled follower slots and adds one entry per hardware gate; 2 enabled
			// followers and 5 gates give 7 entries.
			int gatenums = 0;
			int x = 0;
			for(;x < ps.Followers.Length;){
				if(ps.Followers[x].Enable){
					gatenums++;
				}
				x++;
			}
			gatenums += rHW.Gates.Length;

			ar.GateResults = new GateResultElement[gatenums];

			int k = 0;
			// Acquisition start converted to samples and added to each reported time-of-flight; 2
			// us at 100 MHz adds 200.
			int half = (int)((m_AP.AcqStart.us) * (m_AP.SampleRate.MHz));
			GateNode[] folls = master.Followers;

			x = 0;
			for(;x < ps.Followers.Length;){
				nsNorriRix.nsHardware.FollowerSetup cf = ps.Followers[x];
				if(cf.Enable){
					string cfn = folls[x].ID;
					string parent = master.Parent(cfn);
					int phase = 0;
					// SetupPeakDetectors gives Reference 1 to followers under ABS; any other
					// follower is offset by the time-of-flight of the follower in the slot before
					// it.
					if(cf.Reference != 1){
						phase = rHW.Followers[x-1].TOF;
					}
					GateResultElement cfr = new GateResultElement(cfn);
					// The -1 undoes the +1 added to the follower offset in SetupPeakDetectors.
					cfr.Start = ((m_APHW.Processing.Followers[x].Offset) + (phase)) - 1;
					cfr.Length = m_APHW.Processing.Followers[x].Length;
					cfr.Threshold = m_APHW.Processing.Followers[x].Threshold;
					cfr.Follower = true;
					// A rising-edge follower fills the rising-edge fields and any other fills the
					// falling-edge fields; the other pair is not written here.
					if(cf.PosThresCross){
						cfr.TRE = rHW.Followers[x].TOF + half;
						cfr.REF = rHW.Followers[x].Found;
					}
					else{
						cfr.TFE = rHW.Followers[x].TOF + half;
						cfr.FEF = rHW.Followers[x].Found;
					}
					// Follower entries fill the array first; hardware gates follow in their own
					// order.
					ar.GateResults[k] = cfr;
					k++;
				}
				x++;
			}


			for(x = 0;x < rHW.Gates.Length;){
				nsNorriRix.nsHardware.HWGateResult cg = rHW.Gates[x];
				GateResultElement cgr = new GateResultElement(cg.Start, cg.Length, cg.Threshold,cg.PPA, cg.NPA, cg.PPF, (cg.TOFPP + half), cg.NPF, (cg.TOFNP + half), cg.REF, (cg.TOFRE + half), cg.FEF, (cg.TOFFE + half), cg.Name, cg.ParentName, cg.Enabled, false, cg.Channel);
				string parent = m_AP.GateTree.Parent(cg.Name);
				// Gates directly under ABS get their start moved 2 samples later.
				if(parent == "ABS") cgr.Start = cgr.Start + 2;
				ar.GateResults[k] = cgr;
				k++;
				x++;
			}
			return ar;
		}
		protected virtual nsNorriRix.nsHardware.AcqParams_ALShell BuildHWParam()
		{
			// Each conversion starts from a fresh object, so follower and peak-detector
			// assignments from a previous run do not carry over.
			return new nsNorriRix.nsHardware.AcqParams_ALShell((nsNorriRix.nsHardware.SupportHW.IProcessingCaps)board);
		}

		/// <summary>
		/// The gate-tree step runs first because it also updates the start times in m_AP.
		/// </summary>
		protected virtual nsNorriRix.nsHardware.AcqParams_ALShell AP_To_HW(AcqParams_ALShell ap){
			nsNorriRix.nsHardware.AcqParams_ALShell th = BuildHWParam();


			//Gate function sets a bunch of stuff
			SetParamsFromGateTree(th, (ap));
			th.numChannels = ChannelMode;
			th.Processing.Enable = true; //We *always* want this to be true.
			// Hardware averaging is only requested in hardware averaging mode with averaging
			// enabled; otherwise the hardware count is 0.
			if((ap.AveragingMode == AcqParams.eAveragingMode.Hardware) && (ap.DisableAveraging == false)){
				th.NumberOfResultsToHWAverage = (ap.NumberOfResultsToAverage);
				th.AlignedHWAveraging = (ap.AlignedAveraging);
				th.DisableHWAveraging = (ap.DisableAveraging);
			}else{
				th.NumberOfResultsToHWAverage = 0;
			}

			// The board does the threshold conversion, given whole millivolts after truncation.
			th.BNCThreshold = board.CalcBNCTriggerRange((int)(ap.BNCThreshold.mV));
			th.SampleRateDivisor = GetSampRateDivisor(ap.SampleRate.MHz);
			th.InterpolationFactor = GetInterpolationRate(ap.SampleRate.MHz);
			// Must follow the interpolation factor assignment, since it checks that factor.
			CheckForInterpolation(th);
			th.MultiTriggerCount = ap.MultiTriggerCount;
			// The holdoff factor depends on highSpeed: 10 us gives 1465 counts with highSpeed and
			// 1250 without.
			if(highSpeed){
				th.MultiTriggerHoldoff = (int)((ap.MultiTriggerHoldoff.us) * 146.5);
			}else{
				th.MultiTriggerHoldoff = (int)((ap.MultiTriggerHoldoff.us) * 125);
			}
			th.TriggerPol = ap.TriggerPol;
			th.TriggerMode = (nsNorriRix.nsHardware.eTriggerMode) ap.TriggerMode;
			th.EncTrigger.Mode = (nsNorriRix.nsHardware.eEncoderMode) ap.EncTrigger.Mode;
			th.AdvancedTriggerValue = ap.AdvancedTriggerValue;
			th.triggerWidth = (nsNorriRix.nsHardware.AcqParams_ALShell.eTriggerWidth) ap.TriggerWidth;
			th.DecimationMode = (nsNorriRix.nsHardware.AcqParams_ALShell.eDecimationMode) ap.DecimationMode;
			th.EncTrigger.DigitalIO = ap.EncTrigger.DigitalIO;
			th.EncTrigger.DigitalIO_Dir0 = ap.EncTrigger.DigitalIO_Dir0;
			th.EncTrigger.DigitalIO_Dir1 = ap.EncTrigger.DigitalIO_Dir1;
			th.EncTrigger.UpdateDigitalIO = _UpdateDigitalIO;
			th.EncTrigger.Increment = ap.EncTrigger.Increment;
			th.EncTrigger.LowerLimitPosition = ap.EncTrigger.LowerLimitPosition;
			th.EncTrigger.Select = ap.EncTrigger.Select;
			th.EncTrigger.UpperLimitPosition = ap.EncTrigger.UpperLimitPosition;
			th.EncTrigger.ClearCounters = ap.EncTrigger.ClearCounters;
			th.InputChannel = (nsNorriRix.nsHardware.eInputChannel) ap.InputChannel;

			th.EncTrigger.EnableDualTrigger = ap.EncTrigger.EnableDualTrigger;
			// Dual trigger delays are divided by this step and truncated to ushort; 160 gives 10
			// normally and 11 with highSpeed (160/13.6518 is about 11.72).
			decimal MicroSeconds = 16;
			if(highSpeed){
				MicroSeconds = 13.6518m;
			}
			th.EncTrigger.DualTriggerDelay1 = (ushort)((ap.EncTrigger.DualTriggerDelay1)/MicroSeconds);
			th.EncTrigger.DualTriggerDelay2 = (ushort)((ap.EncTrigger.DualTriggerDelay2)/MicroSeconds);
			th.EncTrigger.DualTriggerDelay3 = (ushort)((ap.EncTrigger.DualTriggerDelay3)/MicroSeconds);
			th.EncTrigger.DualTriggerDelay4 = (ushort)((ap.EncTrigger.DualTriggerDelay4)/MicroSeconds);

			// Writes into hardware channel slots by the same index, so th must have at least as
			// many channel entries as ap.
			for(int i=0; i < ap.ChanParams.Length; i++){
				nsNorriRix.nsHardware.ChanParams_ALShell tc = th.ChanParams[i];
				ChanParams_ALShell cc = (ChanParams_ALShell) ( ap.ChanParams[i]);



				// An input range of 0 V is replaced by 1 V, so the conversions below never use a
				// zero range.
				if(cc.InputRange.V == 0) cc.InputRange.V = 1;
				tc.InputRange = (int) (cc.InputRange.mV);
				tc.InputOffset = cc.InputOffset;

				//Put the AD offset in the AcqParams, for saving customer data
				tc.ADOffset = cc.ADOffset;

				tc.UsedBGain = cc.UsedBGain;
				tc.StepGain = cc.StepGain;
				tc.FineGain = cc.FineGain;
				// The board converts the signal threshold relative to the channel's input range.
				tc.SignalThreshold = board.CalcThresholdTriggerRange((int)(cc.SignalThreshold.mV),cc.InputRange.mV);
			}

			// Sine is the default, so any generator type other than Square or Triangle ends up as
			// Sine.
			nsNorriRix.nsHardware.eWFGeneratorType myWFType = nsNorriRix.nsHardware.eWFGeneratorType.Sine;
			if(ap.wfParams.type.Equals(WFParams_ALShell.WFType.Sine)){
				myWFType = nsNorriRix.nsHardware.eWFGeneratorType.Sine;
			}else if(ap.wfParams.type.Equals(WFParams_ALShell.WFType.Square)){
				myWFType = nsNorriRix.nsHardware.eWFGeneratorType.Square;
			}else if(ap.wfParams.type.Equals(WFParams_ALShell.WFType.Triangle)){
				myWFType = nsNorriRix.nsHardware.eWFGeneratorType.Triangle;
			}
			th.wfGenerator = new nsNorriRix.nsHardware.ALShell_WFGenerator(myWFType, ap.wfParams.FrequencyInKHz,ap.wfParams.AmpInMv, ap.wfParams.burst, ap.wfParams.noise);

			return th;
		}

		//This prevents the board (2C) from doing something that would crash it.
		protected virtual void CheckForInterpolation(nsNorriRix.nsHardware.AcqParams_ALShell apHW){
			if(ChannelMode == 1){
				if(apHW.InterpolationFactor > 1){
					throw new exAPI("This board does not support Upsampling.");
				}
			}
		}

		/// <summary>
		/// Works out the acquisition window in samples from the gate tree's overall span (tempStart
		/// to tempEnd) and the root gate's own window (WFStart, WFLength), and writes the resulting
		/// start times into m_AP.
		/// </summary>
		protected virtual void SetParamsFromGateTree(nsNorriRix.nsHardware.AcqParams_ALShell apHW, AcqParams_ALShell ap)
		{

			/*
			 * So, determine which gates start later: the waveform data gates,
			 * or the peak detector gates.
			 * 
			 * Waveform gates should get the (Peak Detect start - 2) and (Max peak detect length)
			 * The peak detect gates are set up when we built the gate tree locally for this obj.
			 */
			double tempStart = Double.MaxValue;
			double tempEnd = 0;

			double WFStart = ap.GateTree.Start.us;
			double WFLength = ap.GateTree.Length.us;
			int channels = ChannelMode;

			//Find the earliest start and latest end times of the gate tree.

			double startTime,
				endTime;
			GateNode node;

			try{
				startTime = 0;
				endTime = 0;
				node = ap.GateTree;
				// With children the tree's full span is used; a lone root gate uses its own start
				// and length.
				if(node.Children.Length > 0){
					startTime = node.TreeStart.us;
					endTime = node.TreeEnd.us;
				}else{
					startTime = node.Start.us;
					endTime = (node.Start.us + node.Length.us);
				}
				if(endTime > tempEnd){
					tempEnd = endTime;
				}
				if(startTime < tempStart){
					tempStart = startTime;
				}

			}catch{}

			// An empty or reversed span is widened to 1 us.
			if(tempEnd <= tempStart){
				tempEnd = tempStart + 1;
			}

			//Convert doubles to ints (number of samples)
			int msPos1 =	(int)(tempStart	* ap.SampleRate.MHz);
			// At 100 MHz a span of 5 to 15 us gives msPos1 500 and msPos2 1500.
			int msPos2 =	(int)(tempEnd	* ap.SampleRate.MHz);
			int peakPos =	(int)(WFStart	* ap.SampleRate.MHz);
			int peakEnd =	peakPos + (int)(WFLength * ap.SampleRate.MHz);

			// With a positive average count the root window is stretched over the whole span, so
			// peakPos is never above msPos1 and only the else branch below can run.
			if(ap.NumberOfResultsToAverage > 0){
				peakPos = Math.Min(msPos1, peakPos);
				peakEnd = Math.Max(msPos2, peakEnd);
			}

			// The span starts after the root window: acquisition begins at the root window and
			// waveform data at offset 0.
			if(msPos1 > peakPos){
				apHW.AcqStart = peakPos;
				apHW.WaveformStart = 0;
				m_AP.AcqStart = new Time((double)(apHW.AcqStart / ap.SampleRate.MHz));
				m_AP.WaveformStart = m_AP.AcqStart;
				m_AP.WaveformStart_Samples = apHW.AcqStart;
			}else{
				// Acquisition starts 2 samples before the span and the waveform offset grows by
				// the same 2, so the waveform still begins at peakPos; msPos1 500 and peakPos 500
				// give AcqStart 498 and WaveformStart 2.
				apHW.AcqStart = msPos1;
				apHW.WaveformStart = peakPos - msPos1;
				apHW.AcqStart -= 2;
				apHW.WaveformStart += 2;
				m_AP.AcqStart = new Time((double)((double)apHW.AcqStart / (double)ap.SampleRate.MHz));
				m_AP.WaveformStart = new Time((double)(((double)(apHW.AcqStart + apHW.WaveformStart)) / (double)ap.SampleRate.MHz));
				m_AP.WaveformStart_Samples = (apHW.AcqStart + apHW.WaveformStart);
			}
			m_AP.AcqStart_Samples = apHW.AcqStart;

			// Length runs from AcqStart to whichever ends later; an end of 1500 with AcqStart 498
			// gives 1002.
			if(msPos2 > peakEnd){
				apHW.AcqLength = msPos2 - apHW.AcqStart;
			}else{
				apHW.AcqLength = peakEnd - apHW.AcqStart;
			}
			if(apHW.WaveformStart < 0)
				apHW.WaveformStart = 0;


			// With averaging the waveform covers the acquisition minus 2 samples; otherwise it is
			// just the root window length.
			if(ap.NumberOfResultsToAverage > 0)
				apHW.WaveformLength = apHW.AcqLength - 2;
			else
				apHW.WaveformLength = (int)(WFLength * ap.SampleRate.MHz); 
		}
		/// <summary>
		/// Reference 0 means Absolute, 1 to 4 mean FSF1 to FSF4, and any other value Absolute.
		/// Detectors are tried in array order, and exAPI is thrown if none fits.
		/// </summary>
		private nsNorriRix.nsHardware.PeakDetectorSetup GetAvailablePeakDetector(ref int start, byte reference){
			nsNorriRix.nsHardware.PeakDetectorSetup ret;
			int num = 0;
			for(int k = 0; k < m_APHW.Processing.PeakDetectors.Length; k++){
				ret = m_APHW.Processing.PeakDetectors[k];
				num = ret.NumberOfEnabledGates;

				nsNorriRix.nsHardware.eReference r;
				switch(reference){
					case 0:
						r = nsNorriRix.nsHardware.eReference.Absolute;
						break;
					case 1:
						r = nsNorriRix.nsHardware.eReference.FSF1;
						break;
					case 2:
						r = nsNorriRix.nsHardware.eReference.FSF2;
						break;
					case 3:
						r = nsNorriRix.nsHardware.eReference.FSF3;
						break;
					case 4:
						r = nsNorriRix.nsHardware.eReference.FSF4;
						break;
					default:
						r = nsNorriRix.nsHardware.eReference.Absolute;
						break;
				}

				// A detector with no enabled gates is claimed and given this reference; start is
				// left unchanged.
				if(num == 0){
					ret.Reference = r;
					return ret;
				}
				else{
					// A used detector is shared only if its reference matches, the gate starts
					// more than 2 samples after its ending offset and a gate slot is free; ending
					// offset 300 and start 400 give start 100, while start 302 is refused.
					if(ret.Reference == r){
						if((ret.EndingOffset + 2) < start){
							if(num < ret.Gates.Length){
								start = start - ret.EndingOffset;
								return ret;
							}
						}
					}
				}
			}
			throw new exAPI("Can't set up peak detectors");
		}
		/// <summary>
		/// Needs m_APHW.AcqStart from AP_To_HW, and ends by stretching the acquisition length to
		/// cover every gate.
		/// </summary>
		protected virtual void SetupPeakDetectors() {

			// master is also read later by AcqResultFromHW to name follower results.
			master = m_AP.GateTree;

			//Halfway through this sucker, so we can calculate pos and negative threshold offsets.
			int half = (int)((m_AP.GateTree.Start.us * m_AP.SampleRate.MHz) - m_APHW.AcqStart);

			//Set up follower gates

			nsNorriRix.nsHardware.FollowerSetup cFoll;
			int gateAdjust; //To adjust for ABS gates

			GateNode[] folls = master.Followers;
			for(int i = 0; i < m_APHW.Processing.Followers.Length; i++){

				cFoll = m_APHW.Processing.Followers[i];
				// Tree followers fill hardware follower slots in order and the remaining slots are
				// disabled; an error while filling one slot is ignored.
				if(i < folls.Length){
					GateNode cfn = folls[i];
					try{
						string parent = master.Parent(folls[i].ID);
						// Followers under ABS add half, the root start's distance from AcqStart in
						// samples; root start 500 with AcqStart 498 gives half 2.
						if(parent == "ABS"){
							gateAdjust = half;
							cFoll.Reference = 1;
						}else{
							gateAdjust = 0;
							cFoll.Reference = 0;
						}

						// The +1 is removed again in AcqResultFromHW when reporting the follower
						// start.
						cFoll.Offset = (int)(cfn.Start.us*m_AP.SampleRate.MHz) + gateAdjust + 1;
						cFoll.Length = (int)(cfn.Length.us*m_AP.SampleRate.MHz);
						// A fractional threshold is scaled to the 16-bit range, so 0.5 becomes
						// 16384.
						cFoll.Threshold = (short)(cfn.Threshold * 32768);
						cFoll.Channel = (byte) cfn.Channel;
						cFoll.AbsValue = cfn.RectifyPeakData;
						cFoll.Enable = true;
						cFoll.PosThresCross = (cfn.Mode == eEdgeMode.Rising) ? true : false;
						cFoll.GateName = cfn.ID;
					}catch{}
				}else{
					cFoll.Enable = false;
				}
			}
			m_APHW.Processing.PeakDetectors.Initialize();

			//figure out the negative gate offset
			nsNorriRix.nsHardware.PeakDetectorSetup cd;
			int n = 0;
			int negDelay = 0;
			GateNode[] childGates;
			// negDelay ends as 2 minus the earliest negative start, in samples, among leaf gates
			// under any follower, so it is never below 2; a leaf at -3 us at 100 MHz gives 302.
			for(int j = 0; j < folls.Length; j++){
				string name = folls[j].ID;
				childGates = master.Gate(name).Children;
				for(int q = 0; q < childGates.Length;q++){
					if(childGates[q].Children.Length == 0){
						int temp = (int)(childGates[q].Start.us * m_AP.SampleRate.MHz);
						if(temp < negDelay) negDelay = temp;
					}
				}
			}
			negDelay = 2 - negDelay;
			m_APHW.Processing.NegativeOffsetDelay = (short) negDelay;

			//Set up the ABS gates
			int pos;
			try{
				childGates = master.Children;
				for(int i = 0; i < childGates.Length;i++){
					// Leaf gates directly under the root are ABS gates and use reference 0.
					if(!IsSpecialGate(childGates[i])){//No, A, B gates.
						if(childGates[i].Children.Length == 0){
							// Start 10 us at 100 MHz with half 2 and negDelay 2 gives 1002 before
							// GetAvailablePeakDetector makes it relative.
							pos = (int)(childGates[i].Start.us * m_AP.SampleRate.MHz) + half + negDelay - 2;
							cd = GetAvailablePeakDetector(ref pos, 0);
							// The count of enabled gates is used as the index of the slot to fill.
							n = cd.NumberOfEnabledGates;
							if(cd.Gates[n] == null) cd.Gates[n] = new nsNorriRix.nsHardware.GateSetup();
							cd.Gates[n].Offset = pos;
							cd.Gates[n].Length = (int)(childGates[i].Length.us * m_AP.SampleRate.MHz);
							cd.Gates[n].Threshold = (short)(childGates[i].Threshold * 32768);
							cd.Gates[n].GateName = childGates[i].ID;
							cd.Gates[n].ParentGateName = "ABS";
							cd.Gates[n].Channel = (byte) childGates[i].Channel;
							cd.Gates[n].Enable = true;
							cd.Gates[n].Absmode = childGates[i].RectifyPeakData;
						}
					}
				}
			}catch{
				// Any failure while placing ABS gates, including no detector fitting, ends setup
				// with exAPI.
				throw new exAPI("Can't set up peak detectors");
			}

			//Set up A, B Gates
			int gCounter = 0;
			// Leaf children of follower gCounter use reference gCounter+1, so the first follower's
			// gates go to FSF1; their positions add negDelay but not half.
			while(gCounter < folls.Length){
				
				// Failures while placing a follower's children become exAPI and are rethrown; any
				// other error, such as one looking up the follower gate, just skips that follower.
				try{
					string parentName = folls[gCounter].ID;
					childGates = master.Gate(parentName).Children;
					try{
						if(childGates.Length > 0){
							for(int i = 0; i < childGates.Length; i++){
								if(!IsSpecialGate(childGates[i])){//No, DAT, or Special gates.
									if(childGates[i].Children.Length == 0){
										pos = (int)(childGates[i].Start.us*m_AP.SampleRate.MHz) + negDelay;
										cd = GetAvailablePeakDetector(ref pos, (byte)(gCounter + 1));
										n = cd.NumberOfEnabledGates;
										if(cd.Gates[n] == null) cd.Gates[n] = new nsNorriRix.nsHardware.GateSetup();
										cd.Gates[n].Offset = pos;
										cd.Gates[n].Length = (int)(childGates[i].Length.us * m_AP.SampleRate.MHz);
										cd.Gates[n].Threshold = (short)(childGates[i].Threshold * 32768);
										cd.Gates[n].GateName = childGates[i].ID;
										cd.Gates[n].ParentGateName = parentName;
										cd.Gates[n].Channel = (byte) childGates[i].Channel;
										cd.Gates[n].Enable = true;
										cd.Gates[n].Absmode = childGates[i].RectifyPeakData;
									}
								}
							}
						}
					}catch{
						throw new exAPI("Can't set up peak detectors");
					}
				}catch(exAPI){
					throw;
				}catch{}
				gCounter++;
			}

			// Runs after all placements so it sees every gate.
			ValidatePeakDetectors(m_APHW);
		}

		/// <summary>
		/// A gate ends at offset plus length, and on FSF1 to FSF4 detectors the matching follower's
		/// offset and length are added; gate 100+50 on FSF1 with follower 301+200 reaches 651.
		/// </summary>
		private void ValidatePeakDetectors(nsNorriRix.nsHardware.AcqParams_ALShell ap)
		{
			nsNorriRix.nsHardware.PeakDetectorSetup[] pd = ap.Processing.PeakDetectors;
			nsNorriRix.nsHardware.FollowerSetup[] f = ap.Processing.Followers;
			int maxGateNum = 0;
			for(int i=0; i<pd.Length; i++){
				int corF = -1;
				switch(pd[i].Reference){
					case nsNorriRix.nsHardware.eReference.FSF1:
						corF = 0;
						break;
					case nsNorriRix.nsHardware.eReference.FSF2:
						corF = 1;
						break;
					case nsNorriRix.nsHardware.eReference.FSF3:
						corF = 2;
						break;
					case nsNorriRix.nsHardware.eReference.FSF4:
						corF = 3;
						break;
				}
				for(int j=0; j<pd[i].NumberOfEnabledGates; j++){
					int num = pd[i].Gates[j].Length + pd[i].Gates[j].Offset;
					if (corF >= 0)
						num += f[corF].Offset + f[corF].Length;
					if(num > maxGateNum)
						maxGateNum = num;
				}
			}
			// Only ever lengthens the acquisition, never shortens it.
			if(maxGateNum > ap.AcqLength) ap.AcqLength = maxGateNum;
		}
	}
}
