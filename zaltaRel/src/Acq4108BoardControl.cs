/*
 * Wraps one acquisition board in a Windows Forms control that turns a tree of gates into
 * acquisition parameters, collects acquisitions and draws the waveforms and per-gate results on a
 * scope. Init or the Board setter calls NewBoardSetup, which binds the acquisition control to the
 * board, caches its parameters and starts a status thread that shows the encoder count every 500
 * ms. CollectAndDisplay runs BuildParams, collects one acquisition under a lock on the board,
 * raises the result event and hands each result to UpdateScope and SetGateResults. Free running
 * repeats CollectAndDisplay on a background thread, coordinated with the UI through the
 * CollectFreeRunning, CollectingFreeRunning and Collecting flags. ToXML and FromXML save and
 * restore the acquisition settings, gate settings, enabled state and display mode.
 */
using System;
using System.Threading;
using System.Windows.Forms;



using nsNorriRix.nsAPI;
using nsHW=nsNorriRix.nsHardware;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;

namespace zaltaRel
	{
	/// <summary>
	/// Summary description for Acq4108BoardControl.
	/// </summary>
	public class Acq4108BoardControl : System.Windows.Forms.UserControl,IFormInterface,IBoardControl,IEncoder,IXML
	{
	
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbEncoderPosition;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbTemp;
		/// <summary>
		/// Its Tick handler sets OkToUpdateWaveform back to true; InitializeComponent enables it
		/// with the default interval.
		/// </summary>
		private System.Windows.Forms.Timer WaveformUpdateTimer;
		
		/// <summary>
		/// Backs MyName; NewBoardSetup sets it to the board type and serial number, and the thread
		/// names and gate control board info are built from it.
		/// </summary>
		public String myName;
		/// <summary>
		/// Holds the gate tree and scope: BuildParams reads gate geometry from it and the display
		/// methods write waveforms and results back into it.
		/// </summary>
		public ALGateScopeControl gateControl;
        private Button bOpenFFT;
        private CheckBox cbEnable;
        /// <summary>
        /// These handler fields back the explicit event accessors below; each is null while nobody
        /// is subscribed, which every Fire method checks before invoking.
        /// </summary>
        private delegateOpenFFT openFFTHandler;
        private delegateOpenResult openResultsHandler;
        private delegateFreeRunResult freeRunResultHandler;   
        private Button bOpenResults;
        private delegateFreeRunError freeRunErrorHandler;
        private MethodInvoker boardEnabledChangedHandler;

		#region Event Declarations
        /// <summary>
        /// Subscribers are combined into openFFTHandler; FireOpenFFT invokes them with this control
        /// when the FFT button is clicked.
        /// </summary>
        public event delegateOpenFFT eventOpenFFT
        {
            add { openFFTHandler = (delegateOpenFFT)Delegate.Combine(openFFTHandler, value); }
            remove { openFFTHandler = (delegateOpenFFT)Delegate.Remove(openFFTHandler, value); }
        }

        public event delegateOpenResult eventOpenResults
        {
            add { openResultsHandler = (delegateOpenResult)Delegate.Combine(openResultsHandler, value); }
            remove { openResultsHandler = (delegateOpenResult)Delegate.Remove(openResultsHandler, value); }
        }
        
        /// <summary>
        /// Raised once per AcqResult in CollectAndDisplay, before the scope is updated, on
        /// whichever thread called CollectAndDisplay.
        /// </summary>
        public event delegateFreeRunResult eventFreeRunResult
        {
            add { freeRunResultHandler = (delegateFreeRunResult)Delegate.Combine(freeRunResultHandler, value); }
            remove { freeRunResultHandler = (delegateFreeRunResult)Delegate.Remove(freeRunResultHandler, value); }
        }

        /// <summary>
        /// Raised with ex.ToString() when CollectAndDisplay fails during free running or when
        /// FreeRunningCollect catches an exception.
        /// </summary>
        public event delegateFreeRunError eventFreeRunError
        {
            add { freeRunErrorHandler = (delegateFreeRunError)Delegate.Combine(freeRunErrorHandler, value); }
            remove { freeRunErrorHandler = (delegateFreeRunError)Delegate.Remove(freeRunErrorHandler, value); }
        }

        private void FireeventFreeRunError(String error)
        {
            if (freeRunErrorHandler != null)
                freeRunErrorHandler(error);
        }

        /// <summary>
        /// Raised by SetEnable each time the enabled state is set, even when the value does not
        /// change.
        /// </summary>
        public event MethodInvoker eventBoardEnabledChanged
        {
            add { boardEnabledChangedHandler = (MethodInvoker)Delegate.Combine(boardEnabledChangedHandler, value); }
            remove { boardEnabledChangedHandler = (MethodInvoker)Delegate.Remove(boardEnabledChangedHandler, value); }
        }
		#endregion
		
		/// <summary>
		/// Null until Init or the Board setter runs; CollectAndDisplay locks on this object around
		/// CollectAcquisition.
		/// </summary>
		private nsNorriRix.nsAPI.AL4108 board;

		/// <summary>
		/// Cached from acqControl.AcqParams in NewBoardSetup; the encoder limit getters return 0
		/// while it is still null.
		/// </summary>
		private AcqParams_AL4108 ap;

		/// <summary>
		/// Checked only by DisplayWaveform and DisplayWaveformHW; UpdateScope draws regardless of
		/// it.
		/// </summary>
		private bool OkToUpdateWaveform=true;

		/// <summary>
		/// Request flag: while true FreeRunningCollect keeps looping. BuildParams also reads it to
		/// size the absolute gate from the visible scope window.
		/// </summary>
		private bool CollectFreeRunning=false;
		/// <summary>
		/// Set by the free-running thread for as long as its loop runs; StopFreeRunningCollect
		/// waits for it to clear.
		/// </summary>
		private bool CollectingFreeRunning=false;
		/// <summary>
		/// Guards CollectAndDisplay so that a call arriving while an acquisition is in progress
		/// does not start a second one.
		/// </summary>
		private bool Collecting=false;
		/// <summary>
		/// Loop condition of CollectStatus; Dispose clears it so the status thread ends.
		/// </summary>
		private bool collectStatus=true;
		private bool boardEnabled=true;

		private Thread FreeRunningThread;
		private Thread StatusThread;

        /// <summary>
        /// When true, BuildParams sets the trigger mode to Software on every parameter set it
        /// builds, not only during free running.
        /// </summary>
        private bool freeRunSoftwareTrigger = false;
        private AL4108AcqControl acqControl;

        /// <summary>
        /// Pause in milliseconds between acquisitions in the free-running loop.
        /// </summary>
        private int freeRunSleep = 50;
        private bool _hideControls = false;
        private Label lblCopyRight;
        private Panel pnlMiscControls;
        private Label lDebug;
        private Label lDispMode;
        private Label lDisChan;
        private ComboBox cbMode;
        private ComboBox cbChannel;
        private System.ComponentModel.IContainer components;
		#region Constructor and Init
		/// <summary>
		/// No board exists after construction; Init or the Board setter must run before anything is
		/// collected.
		/// </summary>
		public Acq4108BoardControl()
			{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Places the root "Absolute" gate from 1 µs to 11 µs. Every other gate added here
            // hangs below it in the tree.
            ALGate g = gateControl.scope.GateTree.GetGate("Absolute");
            g.AbsoluteStartInSeconds = .000001M;
            g.LengthInSeconds = .00001M;
            g.GateColor = Color.Maroon;
            // "FSF" follows "Absolute" with rising-edge peak mode, so ScanNames reports it as a
            // single ":TOF" column; "Data1" and "Data2" follow "FSF" in Data peak mode.
            ALGateSettings setting = new ALGateSettings(1e-6M, 1e-6M, 15e-2M, false, ALPeakMode.RisingEdgeCrossing,0);
			gateControl.GateTree.AddGate(setting,"FSF","Absolute",Color.Yellow);
			setting = new ALGateSettings(16e-6M, 9e-6M, 10e-2M, false, ALPeakMode.Data,0);
			gateControl.GateTree.AddGate(setting,"Data1","FSF",Color.Tomato);
			setting = new ALGateSettings(6e-6M, 9e-6M, 10e-2M, false, ALPeakMode.Data,0);
			gateControl.GateTree.AddGate(setting,"Data2","FSF",Color.Blue);
            // Assigning SelectedIndex fires the SelectedIndexChanged handlers, which set display
            // channel 0 and Single mode on the gate control.
            cbChannel.SelectedIndex = 0;
            cbMode.SelectedIndex = 0;
            TurnOnOffOtherControls(false);
			}

        /// <summary>
        /// Both loop flags are cleared before anything else so the status and free-running threads
        /// leave at their next check. Only the status thread is aborted here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            collectStatus = false;
            CollectFreeRunning = false;
                if (disposing)
                {

                    // we need to kill our threads
                    if (StatusThread != null)
                    {
                        try { StatusThread.Abort(); }
                        catch { }				//we don't need to worry about this as the board object will be deleted anyway
                    }

                    // Dispose managed resources.
                    if (components != null)
                        components.Dispose();
                }

            base.Dispose(disposing);
        }
		#endregion

		#region Control Methods and Propertys

		/// <summary>
		/// Reports the thread's running flag, not the request flag, so it stays true after
		/// StopFreeRunningCollect begins until the loop actually exits.
		/// </summary>
		public bool IsFreeRunning
			{
			get {return CollectingFreeRunning;}
			}

		public String MyName 
			{
			get {return myName;}
			set {myName=value;}
			}

		public void Init(int BoardNumber)
			{
			board = new nsNorriRix.nsAPI.AL4108(BoardNumber);
			NewBoardSetup();
            
			}
		
		/// <summary>
		/// Each get wraps the board in a new AL4108Board; the setter ignores any IBoard that is not
		/// an AL4108Board.
		/// </summary>
		public IBoard Board 
			{
			get 
				{
				return new AL4108Board(board);
				}
			set 
				{
				if (value is AL4108Board) 
					{
					board = (AL4108)((AL4108Board)value).Board;
					NewBoardSetup();
					}
				}
			}
		/// <summary>
		/// The setter goes through SetEnable, which also updates the checkbox and the child
		/// controls and raises eventBoardEnabledChanged.
		/// </summary>
		public bool BoardEnabled 
			{
			get 
				{
				return boardEnabled;
				}
			set 
				{
				SetEnable(value);
				}
			}

		public int FreeRunSleep 
			{
			get {return freeRunSleep;}
			set {freeRunSleep = value;}
			}

		/// <summary>
		/// Any exception, for example a missing "Absolute" gate, yields false.
		/// </summary>
		public bool SaveWaveforms
			{
			get 
				{
				try {return gateControl.GateTree.GetGate("Absolute").CollectionSettings.CollectWF;}
				catch {return false;}
				}
			}

		public AcqParams_AL4108 AcqParams
			{
			get {return ap;}
			}
		
		public ALGateScopeControl GateControl
			{
			get {return gateControl;}
			}

		public IAcqControl AcqControl
			{
			get {return acqControl;}
			}

		/// <summary>
		/// Clearing Collecting ensures the new loop's first CollectAndDisplay is not skipped. The
		/// thread runs at lowest priority as a background thread, so it does not keep the process
		/// alive.
		/// </summary>
		public void StartFreeRunningCollect()
			{
            
			if (FreeRunningThread!=null)
				{
				FreeRunningThread.Abort();
				}
			CollectFreeRunning=true;
			Collecting=false;
			FreeRunningThread = new Thread(new ThreadStart(FreeRunningCollect));
			FreeRunningThread.Name=MyName +" FreeRunning";
			FreeRunningThread.Priority = ThreadPriority.Lowest;
			FreeRunningThread.IsBackground=true;
			FreeRunningThread.Start();
			
			}

		/// <summary>
		/// Pumps messages while waiting, so Invoke calls the worker makes to the UI thread can
		/// finish and the worker can reach the end of its loop. Returns at once if free running
		/// never started.
		/// </summary>
		public void StopFreeRunningCollect()
			{
			CollectFreeRunning=false;
			while (CollectingFreeRunning)
				{
				Application.DoEvents();
				}
			}

		/// <summary>
		/// Builds "gate:suffix" column names in gate-tree order. "Absolute" adds "WF:WF" only when
		/// waveforms are collected, and edge-crossing gates add a single ":TOF". Any other gate
		/// adds one name per enabled flag, in the fixed order below; for example, Data1 with
		/// CollectAbsolutePeak and CollectPositiveTOF set gives "Data1:APA", "Data1:TOFPP". A
		/// disabled board yields an empty array.
		/// </summary>
		public string[] ScanNames()
			{
			if (boardEnabled)
				{
				List<String> r = new List<String>();
				String[] gateNames = GateControl.GateTree.GetAllGateNames();
				foreach (String s in gateNames)
					{
					ALGate g = GateControl.GateTree.GetGate(s);
					if (s=="Absolute") 
						{
						if (g.CollectionSettings.CollectWF) r.Add("WF:WF");
						}
					else if (g.PeakMode == ALPeakMode.FallingEdgeCrossing ||
						g.PeakMode == ALPeakMode.RisingEdgeCrossing) 
						{
						r.Add(s+":TOF");
						}
					else
						{
						if (g.CollectionSettings.CollectAbsolutePeak) r.Add(s+":APA");
						if (g.CollectionSettings.CollectAbsoluteTOF) r.Add(s+":TOFAP");
						if (g.CollectionSettings.CollectPositivePeak) r.Add(s+":PPA");
						if (g.CollectionSettings.CollectPositiveTOF) r.Add(s+":TOFPP");
						if (g.CollectionSettings.CollectNegativePeak) r.Add(s+":NPA");
						if (g.CollectionSettings.CollectNegativeTOF) r.Add(s+":TOFNP");
						if (g.CollectionSettings.CollectTOFRisingEdge) r.Add(s+":TOFRE");
						if (g.CollectionSettings.CollectTOFFallingEdge) r.Add(s+":TOFFE");

                        if (g.CollectionSettings.CollectThicknessAbsoluteTOF)
                        {
                            r.Add(s + ":THAP");
                        }
                        if (g.CollectionSettings.CollectThicknessNegativeTOF)
                        {
                            r.Add(s + ":THNP");
                        }
                        if (g.CollectionSettings.CollectThicknessPositiveTOF)
                        {
                            r.Add(s + ":THPP");
                        }
                        if (g.CollectionSettings.CollectThicknessTOFFallingEdge)
                        {
                            r.Add(s + ":THFE");
                        }
                        if (g.CollectionSettings.CollectThicknessTOFRisingEdge)
                        {
                            r.Add(s + ":THRE");
                        }
                        

						}
					}
				return r.ToArray();
				}
			else 
				{
				return new String[0];
				}
			}

		/// <summary>
		/// Starts the waveform at 1000·AcqStart_Samples/mHz_long; for example, 200 samples with an
		/// mHz_long of 100,000,000,000 gives 0.000002. Each channel gets its own voltage range from
		/// its input range in volts, and then its gate results.
		/// </summary>
		public void DisplayWaveform(AcqResult r)
			{
			if (OkToUpdateWaveform)
				{
				decimal WFStart = 1000M*r.ap.AcqStart_Samples/r.ap.SampleRate.mHz_long;
				ALWaveform WF=null;
				for (int i=0; i<r.Waveforms.Length;i++)
					{
					decimal v = (decimal)(r.ap.ChanParams[i].InputRange.V);
					gateControl.scope.SetVoltageRange(i,r.Waveforms.Length,v);

					WF = new ALWaveform(r.Waveforms[i].Data,WFStart,v,(decimal)r.ap.SampleRate.Hz);
					gateControl.SetWaveform(i,r.Waveforms.Length,WF);
					SetGateResults(WF,r,i);
					}
				}
			}
		/// <summary>
		/// Handles the nsHW result type and draws only channel 0 and the first follower. A
		/// SampleRate of 100 becomes 100,000,000 Hz, and AcqStart 150 plus WaveformStart 50 gives a
		/// start of 200/1e8 = 2e-6 s.
		/// </summary>
		public void DisplayWaveformHW(nsHW.Result r)
			{
			if (OkToUpdateWaveform)
				{
				nsHW.AcqParams_AL4108 ap = (nsHW.AcqParams_AL4108)r.ap;
				decimal v =  ((nsHW.ChanParams)ap.ChanParams[0]).InputRange / 1000M;
				decimal SampleRateHz = r.SampleRate*1000*1000;
				decimal WFStart = (ap.AcqStart+ap.WaveformStart) / SampleRateHz;
				gateControl.scope.ScopeVoltageRange = v;
				ALWaveform WF = new ALWaveform(r.Waveforms[0].Data,WFStart,v,SampleRateHz);
				gateControl.SetWaveform(0,1,WF);

				nsHW.HWFollowerResult hwr = r.Followers[0];
				
				if (hwr.Found) 
					{
					// Subtracts the follower's configured offset from its found sample, then
					// converts to time; TOF 1200 with Offset 200 at 1e8 Hz gives 1e-5 s, used for
					// both edges of "FSF".
					int offset = hwr.TOF - ap.Processing.Followers[0].Offset;
					decimal t = offset / SampleRateHz;
					gateControl.GateTree.SetResultFSF("FSF",true,t,true,t);
					}
				else
					{
					// When nothing was found, the "FSF" result is cleared with both edge flags
					// false.
					gateControl.GateTree.SetResultFSF("FSF",false,0,false,0);
					}
				

				}
			}
        public bool FreeRunSoftwareTrigger
        {
            get { return freeRunSoftwareTrigger; }
            set { freeRunSoftwareTrigger = value; }
        }
		#endregion

		#region Support Methods
		/// <summary>
		/// acqControl.Init must run before AcqParams is read, and MyName must be set before the
		/// thread is named. A second setup keeps a live status thread, which reads the board field
		/// on every pass and so picks up the new board.
		/// </summary>
		private void NewBoardSetup()
			{

			acqControl.Init(board);
			ap = (AcqParams_AL4108)acqControl.AcqParams;

			MyName = board.BoardType+" SN:"+board.SerialNumber;
			GateControl.BoardInfo = MyName;

			if (StatusThread == null || !StatusThread.IsAlive)
				{
				StatusThread = new Thread(new ThreadStart(CollectStatus));
				StatusThread.Name=MyName +" Status";
				StatusThread.Priority = ThreadPriority.Lowest;
				StatusThread.IsBackground=true;
				StatusThread.Start();
				}

			}

		/// <summary>
		/// Works on a clone so the gates added here do not accumulate in the acquisition control's
		/// own parameters. Times go from seconds to microseconds (×1e6) for Time, and "Absolute" is
		/// passed on as "ABS".
		/// </summary>
		private AcqParams_AL4108 BuildParams()
			{
			AcqParams_AL4108 p = (AcqParams_AL4108)((AcqParams_AL4108)acqControl.AcqParams).Clone();

			// Channels 0 and 1 are read unconditionally, so the parameters must contain at least
			// two channels.
			Voltage v0 = p.ChanParams[0].InputRange;
			Voltage v1 = p.ChanParams[1].InputRange;
			String[] gateNames = GateControl.GateTree.GetAllGateNames();
			foreach (String s in gateNames)
				{
				if (s=="Absolute") 
					{
					ALGate AbsG = gateControl.GateTree.GetGate("Absolute");
					Time RunStart = new Time(0);
					Time RunLength = new Time(0);
					// In free running the absolute gate spans the visible scope window rather than
					// the configured gate.
					if (CollectFreeRunning)
						{
						RunStart = new Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds*1e6);
						RunLength = new Time((double)gateControl.scope.ScopeDisplayLengthInSeconds*1e6);

						}
					else
						{
						RunStart = new Time((double)AbsG.AbsoluteStartInSeconds*1e6);
						RunLength = new Time((double)AbsG.LengthInSeconds*1e6);
						}
					p.AddGate("ABS",RunStart,RunLength,0,"ABS",eEdgeMode.Rising,0,false);
					}
				else 
					{
					ALGateTreeNode gn = GateControl.GateTree.GetGateTreeNode(s);
					if (gn!=null)
						{
						Time s_time=new Time((double)gn.StartInSeconds*1e6); 
						Time l_time=new Time((double)gn.LengthInSeconds*1e6);
						// Channel 0 uses the first channel's range; any other channel number uses
						// the second.
						Voltage gn_v = (gn.Channel==0?v0:v1);
						// The threshold becomes a fraction of half the input range; 0.1 V on a 2 V
						// range gives 0.1/1 = 0.1.
						double thr = (double)gn.ThresholdVoltage/(double)(gn_v.V/2);
                        String FollowedName = "";
						if (gn.FollowedGateName == "Absolute") 
							{
							// Shifts gates that follow "Absolute" by (Absolute start − display
							// start); a gate start of 1 µs with Absolute at 5 µs and display at 2
							// µs becomes 4 µs.
							if (CollectFreeRunning) 
								{
								Time t = new Time((double)GateControl.GateTree.GetGate(gn.FollowedGateName).AbsoluteStartInSeconds*1e6);
								s_time = s_time + (t-new Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds*1e6));
								}
							FollowedName = "ABS";
							}
						else
							{
							FollowedName = gn.FollowedGateName;
							}
						// Gates with children take their edge from the peak mode (Rising only for
						// RisingEdgeCrossing) and pass false for the absolute threshold. Leaf
						// gates always use Rising and pass their own AbsoluteThreshold.
						if (gn.NumberOfChildren>0) 
							{
							eEdgeMode mode;
							if (gn.PeakMode==ALPeakMode.RisingEdgeCrossing)
								{
								mode = eEdgeMode.Rising;
								}
							else
								{
								mode = eEdgeMode.Falling;
								}
							p.AddGate(s,s_time,l_time,thr,FollowedName,mode,gn.Channel,false);
							}
						else
							{
							p.AddGate(s,s_time,l_time,thr,FollowedName,eEdgeMode.Rising,gn.Channel,gn.AbsoluteThreshold);
							}
						}
					}
				}
            if (freeRunSoftwareTrigger)
                {
                p.TriggerMode = nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software;
                }
			return p;
			}

		/// <summary>
		/// Invoke blocks the status thread until the UI thread has run the recursive call, which
		/// then takes the else branch.
		/// </summary>
		private void UpdateEncPos(String s)
			{
			if (tbEncoderPosition.InvokeRequired)
				{
				tbEncoderPosition.Invoke(new delegateStringParam(UpdateEncPos),new object[]{s});
				}
			else
				{
				tbEncoderPosition.Text=s;
				}
			}

		private void UpdateTemp(String s)
			{
			if (tbTemp.InvokeRequired)
				{
				tbTemp.Invoke(new delegateStringParam(UpdateTemp),new object[]{s});
				}
			else
				{
				tbTemp.Text=s;
				}
			}

		#region Delegates
		private delegate void delegateString(string s);
		private delegate void delegateStringParam(string s);
		private delegate void delegateUpdateScope(AcqResult r);
		#endregion

		/// <summary>
		/// Shows the integer EncCount with three decimals, for example "125.000 cnts". Exceptions
		/// are ignored so a failed read does not end the thread, and the board is read without
		/// taking its lock.
		/// </summary>
		private void CollectStatus()
			{
			while (collectStatus)
				{
				try
					{
					if (BoardEnabled)
						{
						UpdateEncPos(String.Format("{0:f3} cnts",board.EncCount));
						}
					}
				catch
					{
					}
				Thread.Sleep(500);
				}

			}

		/// <summary>
		/// A null string leaves the label text unchanged.
		/// </summary>
		public void SetlDebug(String s)
			{
			if (lDebug.InvokeRequired)
				{
				lDebug.Invoke(new delegateString(SetlDebug),new object[]{s});
				}
			else
				{
				if (s!=null)
					{
					lDebug.Text=s;
					}
				}
			}

		/// <summary>
		/// Control.Update repaints regions that are already invalid right away; it does not
		/// invalidate anything itself.
		/// </summary>
		public void InvalidateGateControl()
			{
			if (gateControl.InvokeRequired)
				{
				gateControl.Invoke(new MethodInvoker(InvalidateGateControl));
				}
			else
				{
				gateControl.Update();
				}
			}

		/// <summary>
		/// Unlike DisplayWaveform, this starts the waveform at WaveformStart_Samples, ignores
		/// OkToUpdateWaveform and forces a repaint at the end.
		/// </summary>
		private void UpdateScope(AcqResult rin)
		{
			decimal WFStart = 1000M * rin.ap.WaveformStart_Samples / rin.ap.SampleRate.mHz_long;
			ALWaveform WF = null;
			for (int i = 0; i < rin.Waveforms.Length; i++)
			{
				decimal v = (decimal)(rin.ap.ChanParams[i].InputRange.V);
				gateControl.scope.SetVoltageRange(i, rin.Waveforms.Length, v);

				WF = new ALWaveform(rin.Waveforms[i].Data, WFStart, v, (decimal)rin.ap.SampleRate.Hz);
				gateControl.SetWaveform(i, rin.Waveforms.Length, WF);
				SetGateResults(WF, rin, i);
			}

			InvalidateGateControl();
		}

        /// <summary>
        /// Follower results are applied in a first pass and all other results in a second. Every
        /// time is made relative to the named gate's AbsoluteStartInSeconds, and peaks become volts
        /// through the waveform. Any exception, such as a result name missing from the tree,
        /// abandons the remaining results without notice.
        /// </summary>
        private void SetGateResults(ALWaveform alWF, nsNorriRix.nsAPI.AcqResult r, int Channel) 
			{
            try
            {
                for (int i = 0; i < r.GateResults.Length; i++)
                {
                    GateResultElement grr = (GateResultElement)r.GateResults[i];
                    if (grr != null)
                    {
                        if (grr.Follower)
                        {
                            bool REF = grr.REF;
                            bool FEF = grr.FEF;
                            // Follower edge samples are converted as they are, and both times are
                            // computed before the channel test, so only matching channels are
                            // stored.
                            decimal TRE = alWF.ConvertSampleToTime((decimal)grr.TRE, false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                            decimal TFE = alWF.ConvertSampleToTime((decimal)grr.TFE, false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                            if (grr.Channel == Channel)
                            {
                                gateControl.GateTree.SetResultFSF(grr.Name, REF, TRE, FEF, TFE);
                            }
                        }
                    }
                }
                for (int i = 0; i < r.GateResults.Length; i++)
                {
                    GateResultElement grr = (GateResultElement)r.GateResults[i];
                    if (grr != null)
                    {
                        if (grr.Follower == false)
                        {
                            if (grr.Channel == Channel)
                            {
                                // Non-follower samples are shifted by AcqStart_Samples before
                                // conversion, so they count from the acquisition start.
                                decimal TRE = alWF.ConvertSampleToTime((decimal)(grr.TRE + r.ap.AcqStart_Samples), false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                                decimal TFE = alWF.ConvertSampleToTime((decimal)(grr.TFE + r.ap.AcqStart_Samples), false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                                decimal PPA = alWF.ConvertSampleToVoltage((decimal)grr.PPA);
                                decimal NPA = alWF.ConvertSampleToVoltage((decimal)grr.NPA);
                                decimal TPP = alWF.ConvertSampleToTime((decimal)grr.TPP, false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                                decimal TNP = alWF.ConvertSampleToTime((decimal)grr.TNP, false) - gateControl.GateTree.GetGate(grr.Name).AbsoluteStartInSeconds;
                                gateControl.GateTree.SetResult(grr.Name, PPA, NPA, grr.PPF, TPP, grr.NPF, TNP, grr.REF, TRE, grr.FEF, TFE);
                            }
                        }
                    }
                }
                // The scope is ghosted only while the selected gate uses an absolute threshold.
                if (gateControl.GateTree.SelectedGate != null)
                    {
                    if (gateControl.GateTree.SelectedGate.AbsoluteThreshold)
                        {
                        gateControl.scope.ScopeMode = ALWaveformDisplayMode.Ghosted;
                        }
                    else
                        {
                        gateControl.scope.ScopeMode=ALWaveformDisplayMode.Normal;
                        }
                    }
                else
                    {
                    gateControl.scope.ScopeMode = ALWaveformDisplayMode.Normal;
                    }
            }
            catch (System.Exception ex) 
            {
                String s = ex.ToString();
            }

        }

		/// <summary>
		/// Does nothing while the board is disabled. If a collection is already running it pumps
		/// messages and sleeps 100 ms instead of collecting.
		/// </summary>
		public void CollectAndDisplay()
			{

			if (BoardEnabled)
				{
				if (!Collecting) 
					{
					try
						{
						Collecting=true;
						AcqParams_AL4108 p = BuildParams();
						
						lock(board)
							{
							try
								{
								// Collection errors inside the lock only set the scope's DiagText,
								// so the outer catch sees failures from BuildParams but not from
								// the collection itself.
								AcqResult[] r = board.CollectAcquisition(p,1);
							    for (int i=0; i<r.Length; i++)
							        {
								    FireeventFreeRunResult(r[i]);
							        UpdateScope(r[i]);
								    }
                                gateControl.scope.DiagText = "";
								}
							catch (nsNorriRix.nsAPI.exDMATimeout) 
								{
								gateControl.scope.DiagText = "Timeout";
		                        gateControl.scope.Invalidate();
								}
							catch (System.Exception)
								{
								gateControl.scope.DiagText = "Error During Collect";
								gateControl.scope.Invalidate();
								}
							}
						}
					catch (System.Exception ex)
						{
						// The error event is raised only during free running; failures on a
						// one-off call are silent.
						Collecting=false;
						if (CollectFreeRunning)
							{
							FireeventFreeRunError(ex.ToString());
							}
						}
					finally
						{
						Collecting=false;
						}
					}
				else
					{
					Application.DoEvents();
					Thread.Sleep(100);
					}
				}
			}


		/// <summary>
		/// An exception is reported through the error event and the loop goes on. Disabling the
		/// board ends the loop after the current pass, and clearing CollectingFreeRunning at the
		/// end releases StopFreeRunningCollect.
		/// </summary>
		private void FreeRunningCollect()
		{
            CollectingFreeRunning = true;
            while (CollectFreeRunning)
            {
                try
                {
                    CollectAndDisplay();
                    Thread.Sleep(freeRunSleep);
                    if (!BoardEnabled)
                    {
                        CollectFreeRunning=false;
                    }
                }
                catch (Exception er)
                {
                    string s = er.ToString();
                    this.FireeventFreeRunError(s);
                }
            }
            Collecting = false;
            CollectingFreeRunning = false;
        }

		#endregion
		#region Event Handlers

		/// <summary>
		/// Switching Enabled off and on restarts the interval before the flag is set.
		/// </summary>
		private void WaveformUpdateTimer_Tick(object sender, System.EventArgs e)
		{
			WaveformUpdateTimer.Enabled = false;
			OkToUpdateWaveform = true;
			WaveformUpdateTimer.Enabled = true;
		}


		#endregion

		#region GUI Actions
		private void bOpenFFT_Click(object sender, System.EventArgs e)
			{
			FireOpenFFT();
			}

		private void bProgGates_Click(object sender, System.EventArgs e)
			{
			FormProgrammaticGates f = new FormProgrammaticGates(gateControl);
			f.Text=MyName;
			f.ShowDialog();
			}

		private void cbEnable_CheckedChanged(object sender, System.EventArgs e)
			{
			SetEnable(cbEnable.Checked);

			}

		/// <summary>
		/// When the checkbox value actually changes, Checked raises CheckedChanged, which re-enters
		/// SetEnable with the same value and stops there, so eventBoardEnabledChanged fires twice.
		/// </summary>
		private void SetEnable(bool enable)
			{
			boardEnabled = enable;
			cbEnable.Checked = enable;
			gateControl.Enabled = enable;
			acqControl.Enabled = enable;
			bOpenFFT.Enabled = enable;
			FireBoardEnabledChanged();
			}
	
		private void FireOpenFFT()
			{
			if (openFFTHandler!=null) 
				{
				openFFTHandler(this);
				}
			}

		private void FireBoardEnabledChanged()
			{
			if (boardEnabledChangedHandler!=null) 
				{
				boardEnabledChangedHandler();
				}
			}

		private void FireeventOpenResults()
			{
			if (openResultsHandler!=null) 
				{
				openResultsHandler(this);
				}
			}

		private void FireeventFreeRunResult(AcqResult r)
			{
			if (freeRunResultHandler!=null) 
				{
				freeRunResultHandler(r);
				}
			}
		#endregion

		private void bOpenResults_Click(object sender, EventArgs e)
            {
            FireeventOpenResults();
            }

		#region Serialisation
		/// <summary>
		/// Each InnerXml append reparses the element's content, so every piece, including
		/// gateControl.ToXML(), must be well-formed XML.
		/// </summary>
		public String ToXML()
			{
			XmlDocument xd = new XmlDocument();
			XmlElement xe = xd.CreateElement("BoardControl");
			xd.AppendChild(xe);

			XmlDocument tempDoc = new XmlDocument();
			tempDoc.LoadXml(acqControl.ToXML());
			xe.InnerXml += "<AcqControl>" + tempDoc.OuterXml + "</AcqControl>";
			xe.InnerXml += "<GateControl>" + gateControl.ToXML() + "</GateControl>";
			xe.InnerXml += "<Enabled>" + BoardEnabled.ToString() + "</Enabled>";
			xe.InnerXml += "<DisplayMode>" + cbMode.SelectedIndex + "</DisplayMode>";  
			return xd.OuterXml;
			}
		/// <summary>
		/// With XmlResolver null, the document is not allowed to pull in external resources.
		/// AcqControl and GateControl nodes are required; Enabled defaults to true and DisplayMode
		/// to 0 when missing or unparsable. A DisplayMode above 1 makes the SelectedIndex
		/// assignment throw, because cbMode holds two items.
		/// </summary>
		public void FromXML(String Xml) 
			{
			XmlDocument xd = new XmlDocument();
			xd.XmlResolver = null;
			xd.LoadXml(Xml);
			XmlNode xe = xd.SelectSingleNode("BoardControl");
			acqControl.FromXML(xe.SelectSingleNode("AcqControl").InnerXml);
			gateControl.FromXML(xe.SelectSingleNode("GateControl").InnerXml);
			bool be = true;
			try
				{
				be = bool.Parse(xe.SelectSingleNode("Enabled").InnerText);
				}
			catch {}
			BoardEnabled = be;
			int dm = 0;
			try
				{
				dm = int.Parse(xe.SelectSingleNode("DisplayMode").InnerText);
				}
			catch { }
			cbMode.SelectedIndex = dm;
			}
		#endregion

		#region IEncode_510 Members
		/// <summary>
		/// Reads the board directly, so Init or the Board setter must have run first.
		/// </summary>
		public int CurrentCount 
			{
			get {return board.EncCount;}
			}
		/// <summary>
		/// The getters read the parameters cached at board setup, while the setters write the
		/// acquisition control's numeric fields.
		/// </summary>
		public int LowerLimit 
			{
			get 
				{
				if (ap!=null) 
					{
					return ap.EncTrigger.LowerLimitPosition;
					}
				else
					{
					return 0;
					}
				}
			set
				{
				acqControl.nLowerLimit.Value=value;
				}
				
			}
		public int UpperLimit 
			{
			get 
				{
				if (ap!=null) 
					{
					return ap.EncTrigger.UpperLimitPosition;
					}
				else
					{
					return 0;
					}
				}
			set
				{
				acqControl.nUpperLimit.Value=value;
				}
			}
		public int Increment 
			{
			get 
				{
				if (ap!=null) 
					{
					return ap.EncTrigger.Increment;
					}
				else
					{
					return 0;
					}
				}
			set 
				{
				acqControl.nInc.Value=value;
				}
			}



		public void ClearCounter()
			{
			board.ClearEncCount();
			}

		#endregion

		#region Ever Changing Designer Stuff
		/// <summary>
		/// Creates the gate tree that the constructor then fills. It gives cbMode two items and
		/// cbChannel four, all from resources.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Acq4108BoardControl));
            ALGateTree alGateTree1 = new ALGateTree();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEncoderPosition = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbTemp = new System.Windows.Forms.TextBox();
            this.WaveformUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.bOpenFFT = new System.Windows.Forms.Button();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.bOpenResults = new System.Windows.Forms.Button();
            this.lblCopyRight = new System.Windows.Forms.Label();
            this.pnlMiscControls = new System.Windows.Forms.Panel();
            this.lDebug = new System.Windows.Forms.Label();
            this.cbMode = new System.Windows.Forms.ComboBox();
            this.lDispMode = new System.Windows.Forms.Label();
            this.lDisChan = new System.Windows.Forms.Label();
            this.cbChannel = new System.Windows.Forms.ComboBox();
            this.acqControl = new zaltaRel.AL4108AcqControl();
            this.gateControl = new zaltaRel.ALGateScopeControl();
            this.pnlMiscControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbEncoderPosition
            // 
            resources.ApplyResources(this.tbEncoderPosition, "tbEncoderPosition");
            this.tbEncoderPosition.Name = "tbEncoderPosition";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbTemp
            // 
            resources.ApplyResources(this.tbTemp, "tbTemp");
            this.tbTemp.Name = "tbTemp";
            // 
            // WaveformUpdateTimer
            // 
            this.WaveformUpdateTimer.Enabled = true;
            this.WaveformUpdateTimer.Tick += new System.EventHandler(this.WaveformUpdateTimer_Tick);
            // 
            // bOpenFFT
            // 
            resources.ApplyResources(this.bOpenFFT, "bOpenFFT");
            this.bOpenFFT.Name = "bOpenFFT";
            this.bOpenFFT.Click += new System.EventHandler(this.bOpenFFT_Click);
            // 
            // cbEnable
            // 
            resources.ApplyResources(this.cbEnable, "cbEnable");
            this.cbEnable.Checked = true;
            this.cbEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // bOpenResults
            // 
            resources.ApplyResources(this.bOpenResults, "bOpenResults");
            this.bOpenResults.Name = "bOpenResults";
            this.bOpenResults.Click += new System.EventHandler(this.bOpenResults_Click);
            // 
            // lblCopyRight
            // 
            resources.ApplyResources(this.lblCopyRight, "lblCopyRight");
            this.lblCopyRight.Name = "lblCopyRight";
            // 
            // pnlMiscControls
            // 
            this.pnlMiscControls.Controls.Add(this.lDebug);
            this.pnlMiscControls.Controls.Add(this.cbMode);
            this.pnlMiscControls.Controls.Add(this.lDispMode);
            this.pnlMiscControls.Controls.Add(this.lDisChan);
            this.pnlMiscControls.Controls.Add(this.cbChannel);
            this.pnlMiscControls.Controls.Add(this.tbTemp);
            this.pnlMiscControls.Controls.Add(this.label2);
            this.pnlMiscControls.Controls.Add(this.tbEncoderPosition);
            this.pnlMiscControls.Controls.Add(this.label1);
            this.pnlMiscControls.Controls.Add(this.bOpenFFT);
            this.pnlMiscControls.Controls.Add(this.cbEnable);
            this.pnlMiscControls.Controls.Add(this.bOpenResults);
            resources.ApplyResources(this.pnlMiscControls, "pnlMiscControls");
            this.pnlMiscControls.Name = "pnlMiscControls";
            // 
            // lDebug
            // 
            resources.ApplyResources(this.lDebug, "lDebug");
            this.lDebug.Name = "lDebug";
            // 
            // cbMode
            // 
            this.cbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMode.FormattingEnabled = true;
            this.cbMode.Items.AddRange(new object[] {
            resources.GetString("cbMode.Items"),
            resources.GetString("cbMode.Items1")});
            resources.ApplyResources(this.cbMode, "cbMode");
            this.cbMode.Name = "cbMode";
            this.cbMode.SelectedIndexChanged += new System.EventHandler(this.cbMode_SelectedIndexChanged);
            // 
            // lDispMode
            // 
            resources.ApplyResources(this.lDispMode, "lDispMode");
            this.lDispMode.Name = "lDispMode";
            // 
            // lDisChan
            // 
            resources.ApplyResources(this.lDisChan, "lDisChan");
            this.lDisChan.Name = "lDisChan";
            // 
            // cbChannel
            // 
            this.cbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChannel.FormattingEnabled = true;
            this.cbChannel.Items.AddRange(new object[] {
            resources.GetString("cbChannel.Items"),
            resources.GetString("cbChannel.Items1"),
            resources.GetString("cbChannel.Items2"),
            resources.GetString("cbChannel.Items3")});
            resources.ApplyResources(this.cbChannel, "cbChannel");
            this.cbChannel.Name = "cbChannel";
            this.cbChannel.SelectedIndexChanged += new System.EventHandler(this.cbChannel_SelectedIndexChanged);
            // 
            // acqControl
            // 
            this.acqControl.ConfigNodeName = "AcqControl";
            resources.ApplyResources(this.acqControl, "acqControl");
            this.acqControl.Name = "acqControl";
            // 
            // gateControl
            // 
            this.gateControl.ConfigNodeName = "ALGateScopeControl";
            this.gateControl.DisplayMode = eDisplayMode.Single;
            this.gateControl.FFTScope = null;
            alGateTree1.ConfigNodeName = "ALGateTree";
            alGateTree1.GatesLocked = false;
            this.gateControl.GateTree = alGateTree1;
            this.gateControl.HideGateControls = true;
            resources.ApplyResources(this.gateControl, "gateControl");
            this.gateControl.LockingPersist = false;
            this.gateControl.Name = "gateControl";
            this.gateControl.Persist = false;
            this.gateControl.ShowGateControl = false;
            // 
            // Acq4108BoardControl
            // 
            this.Controls.Add(this.pnlMiscControls);
            this.Controls.Add(this.lblCopyRight);
            this.Controls.Add(this.acqControl);
            this.Controls.Add(this.gateControl);
            this.Name = "Acq4108BoardControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.Acq4108BoardControl_Resize);
            this.pnlMiscControls.ResumeLayout(false);
            this.pnlMiscControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public bool HideGateControls
            {
            get {return gateControl.HideGateControls;}
            set {gateControl.HideGateControls = value;}
            }

        /// <summary>
        /// Setting it re-lays out the controls and repaints at once.
        /// </summary>
        public bool HideControls
            {
            get { return _hideControls; }
            set 
                { 
                _hideControls = value;
                DisplayControls();
                this.Refresh();
                }
            }

        private void Acq4108BoardControl_Resize(object sender, EventArgs e)
            {
            DoSizing();
            }

        private void DoSizing()
            {
            if (!gateControl.LockingPersist)
                {
                lblCopyRight.Left = this.Width - lblCopyRight.Width - 5;
                lblCopyRight.Top = this.Height - lblCopyRight.Height - 10; ;
                acqControl.Top = this.Height - 12 - acqControl.Height;
                pnlMiscControls.Top = acqControl.Top + 6;

                gateControl.Width = this.Width - 12 - 12;
                gateControl.Top = 12;
                DisplayControls();
                }
            }

        /// <summary>
        /// Hidden: a 600 px control gives the gate control 600−34 = 566 px. Shown with a 200 px
        /// acquisition control: 600−200−36 = 364 px.
        /// </summary>
        private void DisplayControls()
            {
            if (_hideControls)
                {
                acqControl.Visible=false;
                pnlMiscControls.Visible = false;
                gateControl.Height = this.Height - 12 - 12-10;
                }
            else
                {
                acqControl.Visible = true;
                pnlMiscControls.Visible = true;
                gateControl.Height = this.Height - acqControl.Height - 12 - 12 - 12;
                }
            }

        private void cbChannel_SelectedIndexChanged(object sender, EventArgs e)
            {
            int chan = cbChannel.SelectedIndex;
            this.gateControl.SetDisplayChannel(chan);

            }

        /// <summary>
        /// Indexes other than 0, 1 and 2 leave the display mode unchanged.
        /// </summary>
        private void cbMode_SelectedIndexChanged(object sender, EventArgs e)
            {
            switch (cbMode.SelectedIndex)
                {
                case 0:
                    this.gateControl.DisplayMode = eDisplayMode.Single;
                    break;
                case 1:
                    this.gateControl.DisplayMode = eDisplayMode.All_Same;
                    break;
                case 2:
                    this.gateControl.DisplayMode = eDisplayMode.All_Own;
                    break;
                default:
                    break;
                }
            }

        private void cbChan_CheckedChanged(object sender, EventArgs e)
            {
            }

        /// <summary>
        /// lDebug stays hidden in both branches.
        /// </summary>
        public void TurnOnOffOtherControls(bool On)
            {
            if (On)
                {
                lDisChan.Visible = true;
                cbChannel.Visible = true;
                lDispMode.Visible = true;
                cbMode.Visible = true;
                lDebug.Visible = false;
                }
            else
                {
                lDisChan.Visible = false;
                cbChannel.Visible = false;
                lDispMode.Visible = false;
                cbMode.Visible = false;
                lDebug.Visible = false;
                }

            }

        /// <summary>
        /// Assigning the index runs cbChannel_SelectedIndexChanged; an index outside the four items
        /// throws.
        /// </summary>
        public void ChangeDisplayChannel(int Chan)
            {
            cbChannel.SelectedIndex = Chan;
            }
        public void ChangeDispMode(int Mode)
            {
            cbMode.SelectedIndex = Mode;
            }





#endregion

		#region IFormInterface Membets

		/// <summary>
		/// These explicit interface members forward to the control's own Location, Size, Name and
		/// TabIndex.
		/// </summary>
		Point IBoardControl.Location
			{
			get
				{
				return this.Location;
				}
			set
				{
				this.Location = value;
				}
			}
		
		Size IBoardControl.Size
			{
			get
				{
				return this.Size;
				}
			set
				{
				this.Size = value;
				}
			}
		
		String IBoardControl.Name
			{
			get
				{
				return this.Name;
				}
			set
				{
				this.Name=value;
				}
			}
		
		int IBoardControl.TabIndex
			{
			get
				{
				return this.TabIndex;
				}
			set
				{
				this.TabIndex = value;
				}
			}
		#endregion
		}
	}
