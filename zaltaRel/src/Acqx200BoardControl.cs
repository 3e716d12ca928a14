/*
 * A Windows Forms control that drives one acquisition board, shows its waveforms in a gate scope
 * and reports gate measurements. Init or the Board setter picks the driver object, and
 * NewBoardSetup binds the acquisition panel to it and restarts a background thread that polls the
 * encoder count. Each collection goes through CollectAndDisplay: BuildParams merges the panel
 * settings with the gate tree, the board returns results, listeners get eventFreeRunResult, and
 * UpdateScope draws each channel and posts gate results. StartFreeRunningCollect repeats
 * CollectAndDisplay on a low-priority thread until stopped or the board is disabled, and
 * ToXML/FromXML save and restore the panel, gates, enable state and layout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Collections.Generic;

using nsNorriRix.nsAPI;

namespace zaltaRel
{
	/// <summary>
	/// Summary description for AcqBoardControl.
	/// </summary>
	/// 
	public class Acqx200BoardControl : System.Windows.Forms.UserControl, IFormInterface, IBoardControl, IEncoder, IXML
	{
		/// <summary>
		/// Each tick sets OkToUpdateWaveform back to true, which is the flag DisplayWaveform checks
		/// before drawing.
		/// </summary>
		private System.Windows.Forms.Timer WaveformUpdateTimer;
		private bool	OkToUpdateWaveform = true;
		private System.ComponentModel.IContainer components;
        public string myName;
        /// <summary>
        /// Loop condition of CollectStatus; the status thread runs while it is true.
        /// </summary>
        bool collectStatus = true;
		/// <summary>
		/// When true, BuildParams switches the trigger mode of every parameter set it builds to
		/// Software.
		/// </summary>
		bool freeRunSoftwareTrigger = false;
		bool boardEnabled = true;
        /// <summary>
        /// Milliseconds FreeRunningCollect sleeps after each collection, so the default of 50 caps
        /// free running at about 20 passes a second plus collection time.
        /// </summary>
        private int freeRunSleep = 50;

		/// <summary>
		/// When true, CollectAndDisplay starts the board once with StartCollection and afterwards
		/// only pulls results; diagAlreadyStartCollected records that start and is cleared, with a
		/// StopCollection call, when the free-run thread exits.
		/// </summary>
		public bool diagUseSingleStartCollection = false;
		bool diagAlreadyStartCollected = false;

    public ALGateScopeControl gateControl;
		/// <summary>
		/// Holds either an AL8200 or an AL212 driver, and also serves as the lock that keeps
		/// collections from overlapping.
		/// </summary>
		private  AL212						board;
		private nsNorriRix.nsAPI.AcqParams_AL212 ap;
		private ALx200AcqControl			acqControl;

		/// <summary>
		/// CollectFreeRunning is the request flag the free-run loop tests, Collecting stops
		/// re-entrant CollectAndDisplay calls, and CollectingFreeRunning is set by the loop thread
		/// itself so IsFreeRunning reports whether it is actually running.
		/// </summary>
		private bool						CollectFreeRunning = false;
		private bool						Collecting = false;
		private bool						CollectingFreeRunning = false;

		private Thread FreeRunningThread = null;
		private Thread StatusThread = null;

		private System.Windows.Forms.Label lblCopyRight;
		private System.Windows.Forms.MethodInvoker boardEnabledChanged;
		public event System.Windows.Forms.MethodInvoker eventBoardEnabledChanged
		{
			// Explicit accessors keep the delegate in a private field so FireBoardEnabledChanged
			// can invoke it directly.
			add			{	boardEnabledChanged = (System.Windows.Forms.MethodInvoker)Delegate.Combine(boardEnabledChanged, value);}
			remove		{	boardEnabledChanged = (System.Windows.Forms.MethodInvoker)Delegate.Remove(boardEnabledChanged, value);}
		}

		public event delegateOpenFFT				eventOpenFFT;
		public event delegateOpenResult		eventOpenResults;
		public event delegateFreeRunResult	eventFreeRunResult;
		public event delegateFreeRunError	eventFreeRunError;


		private void FireeventOpenResults() { if (eventOpenResults != null) eventOpenResults(this);	}
		private void FireeventFreeRunResult(nsNorriRix.nsAPI.AcqResult r) {	if (eventFreeRunResult != null) {eventFreeRunResult(r);}}
		private void FireeventFreeRunError(String error) { if (eventFreeRunError!=null) {eventFreeRunError(error);}}
		private System.Windows.Forms.Panel pnlMiscControls;
		private System.Windows.Forms.TextBox tbTemp;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbEncoderPosition;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bOpenFFT;
		private System.Windows.Forms.CheckBox cbEnable;
		private System.Windows.Forms.Button bOpenResults;
		private bool _hideControls = false;

		public Acqx200BoardControl()
		{
			// Must run first because it creates gateControl, whose gate tree the following lines
			// fill.
			InitializeComponent();
			// This call is required by the Windows.Forms Designer.

			// Create starting gates
			ALGate g		= gateControl.scope.GateTree.GetGate("Absolute");
			// Decimal seconds: the Absolute gate opens at 1 microsecond and spans 10 microseconds.
			g.AbsoluteStartInSeconds	= 0.000001m;
			g.LengthInSeconds			= 0.00001m;
			g.GateColor	= System.Drawing.Color.Maroon;

			ALGateSettings s = new ALGateSettings(
				.000001m,
				.000001m,
				.15m,
				false,		// Absolute Thres
				ALPeakMode.RisingEdgeCrossing,
				0
				);
			// The third name is the gate the new one is added under, so FSF hangs off Absolute and
			// both data gates hang off FSF; FSF uses a rising edge crossing, the data gates use
			// Data peak mode.
			gateControl.GateTree.AddGate(s, "FSF", "Absolute", System.Drawing.Color.Yellow);
			s = new ALGateSettings(
				.000016m,
				.000009m,
				.1m,
				false,		// Absolute Thres
				ALPeakMode.Data,
				0
				);
			gateControl.GateTree.AddGate(s, "Data1", "FSF", System.Drawing.Color.Tomato);
			s = new ALGateSettings(
				.000006m,
				.000009m,
				.1m,
				false,		// Absolute Thres
				ALPeakMode.Data,
				0
				);
			gateControl.GateTree.AddGate(s, "Data2", "FSF", System.Drawing.Color.Blue);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Only the status thread is aborted; the free-run thread stops on its own once
				// CollectFreeRunning is cleared below.
				if (StatusThread != null)
				{
					try
					{	StatusThread.Abort();	}
					catch {}
				}
				CollectFreeRunning = false;
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		#endregion
		
		#region Public Methods
      public int FreeRunSleep
      {
        get
        {
          return freeRunSleep;
        }
        set
        {
          freeRunSleep = value;
        }
      }
      public void  Init(int BoardNumber)
		{
			// Create a driver, find out what kind of board and instantiate the proper driver
			nsNorriRix.nsAPI.ALDriver	drv = new nsNorriRix.nsAPI.ALDriver();
			// The type reported by a fresh ALDriver for this index decides which driver class
			// wraps the board.
			if (drv.boards[BoardNumber].BoardType == nsNorriRix.nsAPI.eBoardType.AL8200)
			{
				board = new AL8200(BoardNumber);
			}
			else if (drv.boards[BoardNumber].BoardType == nsNorriRix.nsAPI.eBoardType.AL212)
			{
				board = new	AL212(BoardNumber);
			}
			NewBoardSetup();
		}

		/// <summary>
		/// The getter wraps the board in a new ALx200Board on every call; the setter ignores
		/// anything that is not an ALx200Board and otherwise reruns NewBoardSetup.
		/// </summary>
		public IBoard Board {get {return new ALx200Board(this.board);} set {ALx200Board b = value as ALx200Board; if (b!=null){ if (b.Board is nsNorriRix.nsAPI.AL8200) {this.board = (nsNorriRix.nsAPI.AL8200)b.Board;} else if (b.Board is nsNorriRix.nsAPI.AL212){this.board=(nsNorriRix.nsAPI.AL212)b.Board;} NewBoardSetup();}}}

		public bool IsFreeRunning {get {return this.CollectingFreeRunning;}}
		public bool BoardEnabled {get {return boardEnabled;} set{SetEnable(value);}}
		public bool SaveWaveforms 
		{	
			// Falls back to false if the Absolute gate or its settings cannot be read.
			get {try {return gateControl.GateTree.GetGate("Absolute").CollectionSettings.CollectWF;}catch {return false;}}
		}

		public nsNorriRix.nsAPI.AcqParams_AL212 AcqParams {get{return ap;}}
		public ALGateScopeControl GateControl {get{return this.gateControl;}}
		public IAcqControl AcqControl {get{return acqControl;}}


		/// <summary>
		/// An existing free-run thread is aborted before a new one starts, and Collecting is
		/// cleared so the new loop is not blocked by the old one's guard; the background flag keeps
		/// the thread from holding the process open.
		/// </summary>
		public void StartFreeRunningCollect()
		{
			if (FreeRunningThread != null)
			{	FreeRunningThread.Abort();		}

			CollectFreeRunning = true;
			Collecting = false;
			FreeRunningThread = new Thread(new ThreadStart(FreeRunningCollect));
			FreeRunningThread.Name = MyName+" FreeRunning";
			FreeRunningThread.Priority = ThreadPriority.Lowest;
			FreeRunningThread.IsBackground = true;
			FreeRunningThread.Start();
		}
		/// <summary>
		/// Only clears the request flag; the loop finishes its current collection and sleep before
		/// the thread ends and its cleanup runs.
		/// </summary>
		public void StopFreeRunningCollect()
		{
			this.CollectFreeRunning = false;
		}

		private void FireOpenFFT() { if (eventOpenFFT!=null) {eventOpenFFT(this);}}
		private void FireBoardEnabledChanged() { if (boardEnabledChanged!=null) {boardEnabledChanged();}}
		
		/// <summary>
		/// Times go to the driver as seconds multiplied by 1e6, so the default Absolute start of
		/// 0.000001 s becomes Time(1).
		/// </summary>
		private nsNorriRix.nsAPI.AcqParams_AL212 BuildParams()
		{
			// Start from the button values, override with current gate values
			nsNorriRix.nsAPI.AcqParams_AL212 a = (nsNorriRix.nsAPI.AcqParams_AL212)this.acqControl.AcqParams.Clone();
			// Channel 0's input range scales the thresholds of all gates.
			nsNorriRix.nsAPI.Voltage cv = a.ChanParams[0].InputRange;

			foreach (string s in GateControl.GateTree.GetAllGateNames())
			{
				if (s=="Absolute")
				{
					ALGate g			= this.gateControl.GateTree.GetGate("Absolute");
					nsNorriRix.nsAPI.Time startTime = new nsNorriRix.nsAPI.Time(0);
					nsNorriRix.nsAPI.Time length	= new nsNorriRix.nsAPI.Time(0);
					// While free running, the ABS gate covers what the scope currently shows
					// instead of the Absolute gate's own window.
					if (CollectFreeRunning)
					{
						startTime	= new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds*1e6);
						length	= new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayLengthInSeconds*1e6);
					}
					else
					{
						startTime	= new nsNorriRix.nsAPI.Time((double)g.AbsoluteStartInSeconds*1e6);
						length	= new nsNorriRix.nsAPI.Time((double)g.LengthInSeconds*1e6);
					}
					a.AddGate("ABS", startTime, length, 0.0, "ABS", nsNorriRix.nsAPI.eEdgeMode.Rising, 0, false);
				}
				else
				{
					ALGateTreeNode g = GateControl.GateTree.GetGateTreeNode(s);
					if (g!=null)
					{
						nsNorriRix.nsAPI.Time s1 = new nsNorriRix.nsAPI.Time((double)g.StartInSeconds*1e6);
						nsNorriRix.nsAPI.Time l1 = new nsNorriRix.nsAPI.Time((double)g.LengthInSeconds*1e6);
						// Threshold becomes a fraction of half the input range: 0.15 V on a 1 V
						// range gives 0.15 / 0.5 = 0.3.
						double t = (double)g.ThresholdVoltage / (cv.V/2.0);

						string f = "";
						if (g.FollowedGateName=="Absolute")
						{
							if (this.CollectFreeRunning)
							{
								nsNorriRix.nsAPI.Time gateStart = new nsNorriRix.nsAPI.Time((double)this.GateControl.GateTree.GetGate(g.FollowedGateName).AbsoluteStartInSeconds*1e6);
								// ABS now starts at the display start, so followers of Absolute
								// are shifted to keep their place: gate start 1, Absolute start 1
								// and display start 0.5 give 1 + 1 - 0.5 = 1.5.
								s1 = s1 + gateStart -
									new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds*1e6);
							}
							f = "ABS";
						}
						else
						{
							f = g.FollowedGateName;
						}

						// Gates that others follow are added as edge triggers, falling for every
						// peak mode except RisingEdgeCrossing; leaf gates pass Rising plus their
						// own AbsoluteThreshold flag.
						if (g.NumberOfChildren > 0)
						{
							nsNorriRix.nsAPI.eEdgeMode em;
							if(g.PeakMode == ALPeakMode.RisingEdgeCrossing)
							{
								em = nsNorriRix.nsAPI.eEdgeMode.Rising;
							}
							else 
							{
								em = nsNorriRix.nsAPI.eEdgeMode.Falling;
							}

							a.AddGate(s, s1, l1, t, f, em, 0, false);
						}
						else
						{
							a.AddGate(s, s1, l1, t, f, nsNorriRix.nsAPI.eEdgeMode.Rising, 0, g.AbsoluteThreshold);
						}
					}
				}
			}

			if (freeRunSoftwareTrigger==true)
			{
				a.TriggerMode = nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software;
			}
			return a;
		}

		delegate void delegateStringParam(string s);
		private void UpdateEncPos(string s)
		{
			// The status thread cannot touch the text box directly, so Invoke reruns this method
			// on the UI thread and waits for it.
			if (this.tbEncoderPosition.InvokeRequired) { tbEncoderPosition.Invoke(new delegateStringParam(UpdateEncPos),new object[] {s});}
			else { tbEncoderPosition.Text = s;}
		}
		private void UpdateTemp(string s)
		{
			if (this.tbTemp.InvokeRequired) { tbTemp.Invoke(new delegateStringParam(UpdateTemp),new object[] {s});}
			else { tbTemp.Text = s;}
		}

    /// <summary>
    /// Polls the encoder every 500 ms while the board is enabled; a failed read only skips that
    /// update, and the outer catch lets the thread end quietly when it is aborted.
    /// </summary>
    private void CollectStatus()
    {
      try
      {
        while (collectStatus)
        {
          try
          {
            if (BoardEnabled)
            {
              // Formats with three decimals, for example 1234 becomes "1234.000 cnts".
              UpdateEncPos(String.Format("{0:f3} cnts", board.EncCount));
            }
          }
          catch
          {
          }
          Thread.Sleep(500);
        }
      }
      catch
      {
      }
    }

		delegate void delegateUpdateScope(nsNorriRix.nsAPI.AcqResult r);
		/// <summary>
		/// Decodes each channel of one result, sets its voltage range, hands it to the gate scope
		/// and posts the gate results for that channel.
		/// </summary>
		private void UpdateScope(nsNorriRix.nsAPI.AcqResult r)
		{
      // Figure out what our starting location is relative to the display start time
      decimal start = 1000 * (decimal)r.ap.WaveformStart_Samples/(decimal)r.ap.SampleRate.mHz_long;

      nsNorriRix.nsAPI.ChanParams_AL212 cp = (nsNorriRix.nsAPI.ChanParams_AL212)r.ap.ChanParams[0];

      ALWaveform wf = null;
      for (int i = 0; i < r.Waveforms.Length; i++)
      {
        decimal scale = (decimal)r.ap.ChanParams[i].InputRange.V;
        gateControl.scope.SetVoltageRange(i, r.Waveforms.Length, scale);

        if (r.Waveforms[i].DataType == nsNorriRix.nsHardware.Waveform.eDataType.Signed16Bit)
        {
          short[] dat = new short[r.Waveforms[i].NumDataPoints];
          // convert to shorts due to 212 firmware bug
          for (int j = 0; j < dat.Length; j++)
          {
            // Bytes are paired low then high: 0x34, 0x12 gives 0x1234, and 0x00, 0xFF gives
            // 0xFF00, which the short cast turns into -256.
            dat[j] = (short)((r.Waveforms[i].Data[2 * j]) + ((r.Waveforms[i].Data[2 * j + 1]) << 8));
          }
          wf = new ALWaveform(dat, start, scale, (decimal)(double)r.ap.SampleRate.Hz);
          // VideoENA is read from channel 0 only, yet marks every channel's waveform as rectified.
          if (cp.VideoENA)
          {
            wf.IsRectified = true;
          }
        }
        else
        {
          wf = new ALWaveform(r.Waveforms[i].Data, start, scale, (decimal)(double)r.ap.SampleRate.Hz);
          if (cp.VideoENA)
          {
            wf.IsRectified = true;
          }
        }
        // Index and channel count let the scope lay out several channels.
        gateControl.SetWaveform(i, r.Waveforms.Length, wf);
        SetGateResults(wf, r, i);
      }
		}

		/// <summary>
		/// Does nothing while the board is disabled or another collection is in progress;
		/// collection errors are shown in the scope's diagnostic text instead of being thrown, and
		/// Collecting is always cleared afterwards.
		/// </summary>
		public void CollectAndDisplay()
		{
			if (BoardEnabled)
			{
				if (Collecting==false)
				{
					try
					{
						Collecting = true;
						nsNorriRix.nsAPI.AcqResult[] r;
						lock(board)
						{
							try
							{
							// Normal mode builds fresh parameters and runs one acquisition per
							// call, so gate edits take effect on the next pass; the other mode
							// keeps the parameters from its first start.
							if (diagUseSingleStartCollection == false)
							{
								AcqParams_AL212 ap = BuildParams();
								r = board.CollectAcquisition(ap, 1);
							}
							else
							{
								if (diagAlreadyStartCollected == false)
								{
									AcqParams_AL212 ap = BuildParams();
									board.StartCollection(ap, 0);
									diagAlreadyStartCollected = true;
								}
								r = board.CollectFreeRunning(1);
							}

							for (int i=0;i<r.Length;i++)
							{
								// Listeners receive each result on the collecting thread before it
								// is drawn.
								FireeventFreeRunResult(r[i]);
								this.UpdateScope(r[i]);
							}

							// Clears any earlier Timeout or error message once a collection
							// succeeds.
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
					finally
					{
						Collecting = false;
					}
				}
			}
		}

		/// <summary>
		/// Posts measurements in two passes, follower gates first and then measuring gates,
		/// converting sample positions to times relative to each gate's absolute start and keeping
		/// only entries for this channel; any exception is swallowed, so a failure can leave some
		/// gates without new results.
		/// </summary>
		private void SetGateResults(ALWaveform alWF, nsNorriRix.nsAPI.AcqResult r, int Channel)
		{
			try
			{
				for (int i=0; i < r.GateResults.Length; i++)
				{
					nsNorriRix.nsAPI.GateResultElement gre = r.GateResults[i];

					if (gre != null)
					{
						if(gre.Follower)
						{
							bool re = gre.REF;
							bool fe = gre.FEF;
							decimal tre = alWF.ConvertSampleToTime(gre.TRE, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;
							decimal tfe = alWF.ConvertSampleToTime(gre.TFE, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;
							if (gre.Channel == Channel)
							{
								gateControl.GateTree.SetResultFSF(gre.Name, re, (decimal)tre, fe, (decimal)tfe);
							}
						}
					}
				}

				for (int i=0; i < r.GateResults.Length; i++)
				{
					nsNorriRix.nsAPI.GateResultElement gre = r.GateResults[i];
					if (gre != null)
					{
						if (!(gre.Follower))
						{
							if (gre.Channel == Channel)
							{
								// Edge samples of measuring gates are offset by AcqStart_Samples
								// before conversion; peak positions below are converted as they
								// are.
								decimal tre = alWF.ConvertSampleToTime(gre.TRE+r.ap.AcqStart_Samples, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;
								decimal tfe = alWF.ConvertSampleToTime(gre.TFE+r.ap.AcqStart_Samples, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;

								decimal pp  = alWF.ConvertSampleToVoltage(gre.PPA);
								decimal np	= alWF.ConvertSampleToVoltage(gre.NPA);
								decimal ptr	= alWF.ConvertSampleToTime(gre.TPP, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;
								decimal ntr	= alWF.ConvertSampleToTime(gre.TNP, false) - gateControl.GateTree.GetGate(gre.Name).AbsoluteStartInSeconds;
								gateControl.GateTree.SetResult(gre.Name, pp, np, gre.PPF, ptr, gre.NPF, ntr, 
									gre.REF, tre, gre.FEF, tfe);
							}
						}
					}
				}
				// The scope is drawn ghosted only when the selected gate uses an absolute
				// threshold.
				if (gateControl.GateTree.SelectedGate != null)
				{
					if (gateControl.GateTree.SelectedGate.AbsoluteThreshold)
					{
						gateControl.scope.ScopeMode = ALWaveformDisplayMode.Ghosted;
					}
					else
					{
						gateControl.scope.ScopeMode = ALWaveformDisplayMode.Normal;
					}
				}
				else
				{
					gateControl.scope.ScopeMode = ALWaveformDisplayMode.Normal;
				}
			}
			catch(System.Exception x)
			{string s = x.ToString();}
		}
        
		/// <summary>
		/// Body of the free-run thread; errors that escape a pass go to eventFreeRunError and the
		/// loop keeps going, while disabling the board ends it after the current pass.
		/// </summary>
		private void FreeRunningCollect()
		{
			this.CollectingFreeRunning = true;
			try
			{
				while (CollectFreeRunning)
				{
					try
					{
						CollectAndDisplay();
                        Thread.Sleep(freeRunSleep);
						if (BoardEnabled==false)
						{
							CollectFreeRunning = false;
						}
					}
					catch (System.Exception x)
					{
						string ex = x.ToString();
						FireeventFreeRunError(ex);
					}
				}
			}
			finally
			{
					// A board started in single-start mode is stopped here so the next start
					// begins cleanly.
					if (diagAlreadyStartCollected == true)
						board.StopCollection();

				Collecting = false;

				this.CollectingFreeRunning = false;

				diagAlreadyStartCollected = false;
			}
		}
		
		/// <summary>
		/// Builds "gate:code" names for the values each gate is set to collect, and returns an
		/// empty array when the board is disabled.
		/// </summary>
		public string [] ScanNames()
		{
			if (boardEnabled)
			{
				List<string> sList = new List<string>();
				string[] names = GateControl.GateTree.GetAllGateNames();
				foreach (string s in names)
				{
					ALGate alg = GateControl.GateTree.GetGate(s);

					if (s=="Absolute")
					{
						if (alg.CollectionSettings.CollectWF)
						{
							// The Absolute gate adds at most the single waveform entry.
							sList.Add("WF:WF");
						}
					}
					else if (alg.PeakMode ==  ALPeakMode.FallingEdgeCrossing || alg.PeakMode == ALPeakMode.RisingEdgeCrossing)
					{
						// Edge-crossing gates give one time-of-flight entry regardless of their
						// collection settings.
						sList.Add(s+":TOF");
					}
					else
					{
						// Measuring gates add one entry per enabled setting in this fixed order,
						// so a gate Data1 collecting positive peak and its time gives "Data1:PPA"
						// then "Data1:TOFPP".
						if (alg.CollectionSettings.CollectAbsolutePeak) sList.Add(s+":APA");
						if (alg.CollectionSettings.CollectAbsoluteTOF) sList.Add(s+":TOFAP");
						if (alg.CollectionSettings.CollectPositivePeak) sList.Add(s+":PPA");
						if (alg.CollectionSettings.CollectPositiveTOF) sList.Add(s+":TOFPP");
						if (alg.CollectionSettings.CollectNegativePeak) sList.Add(s+":NPA");
						if (alg.CollectionSettings.CollectNegativeTOF) sList.Add(s+":TOFNP");
						if (alg.CollectionSettings.CollectTOFRisingEdge) sList.Add(s+":TOFRE");
						if (alg.CollectionSettings.CollectTOFFallingEdge) sList.Add(s+":TOFFE");
						if (alg.CollectionSettings.CollectThicknessAbsoluteTOF)
						{
							sList.Add(s+":THAP");
						}
						if (alg.CollectionSettings.CollectThicknessNegativeTOF)
						{
							sList.Add(s+":THNP");
						}
						if (alg.CollectionSettings.CollectThicknessPositiveTOF)
						{
							sList.Add(s+":THPP");
						}
						if (alg.CollectionSettings.CollectThicknessTOFFallingEdge)
						{
							sList.Add(s+":THFE");
						}
						if (alg.CollectionSettings.CollectThicknessTOFRisingEdge)
						{
							sList.Add(s+":THRE");
						}
					}
				}
				return sList.ToArray();
			}
			else
			{
				return new string[0];
			}
		}
		/// <summary>
		/// Draws a result that arrives from outside, like UpdateScope but starting from
		/// AcqStart_Samples and only while OkToUpdateWaveform is true.
		/// </summary>
		public void DisplayWaveform(nsNorriRix.nsAPI.AcqResult rin)
		{
			if (OkToUpdateWaveform)
			{
				decimal start	= 1000*(decimal)rin.ap.AcqStart_Samples/(decimal)rin.ap.SampleRate.mHz_long;
				nsNorriRix.nsAPI.ChanParams_AL212 cp = (nsNorriRix.nsAPI.ChanParams_AL212)rin.ap.ChanParams[0];

				ALWaveform wf = null;
				for (int i=0; i < rin.Waveforms.Length; i++)
				{
					decimal scale = (decimal)rin.ap.ChanParams[i].InputRange.V;
					this.gateControl.scope.SetVoltageRange(i, rin.Waveforms.Length, scale); 

					if (rin.Waveforms[i].DataType == nsNorriRix.nsHardware.Waveform.eDataType.Signed16Bit)
					{
						short[] dat = new short[rin.Waveforms[i].NumDataPoints];
						// convert to shorts due to 212 firmware bug
						for (int j=0; j < dat.Length; j++)
						{
							dat[j] = (short)((rin.Waveforms[i].Data[2*j]) + ((rin.Waveforms[i].Data[2*j+1])<<8));
						}
						wf = new ALWaveform(dat, start, scale, (decimal)(double)rin.ap.SampleRate.Hz);
						if (cp.VideoENA){wf.IsRectified = true;}
					}
					else 
					{
						wf = new ALWaveform(rin.Waveforms[i].Data, start, scale, (decimal)(double)rin.ap.SampleRate.Hz);
						if (cp.VideoENA){wf.IsRectified = true;}
					}
					this.gateControl.SetWaveform(i, rin.Waveforms.Length, wf);
					SetGateResults(wf, rin, i);
				}
			}
		}
        public void DisplayWaveformHW(nsNorriRix.nsHardware.Result r)
        {
            // This board only supports the library result type, so hardware results always throw.
            throw new ApplicationException("HW Return Types are not supported for this board type.");
        }
		#endregion
		
		#region Properties/Public
		public bool FreeRunSoftwareTrigger{get {return this.freeRunSoftwareTrigger;} set {this.freeRunSoftwareTrigger = value;}}
		public string MyName {get {return myName;} set {myName = value;}}
		
		#endregion

		#region Private Methods
		private void NewBoardSetup()
		{
			// acqControl must be initialised with the board before its AcqParams are read into ap.
			this.acqControl.Init(board);
			this.ap = (nsNorriRix.nsAPI.AcqParams_AL212)this.acqControl.AcqParams;

			// The name combines board type and serial number and also names the status thread
			// below.
			MyName = board.BoardType + " SN:" + board.SerialNumber;
            this.GateControl.BoardInfo = MyName;

			// Create thread to poll board for status, encoder count, etc...
			if (StatusThread != null)
			{
				try
				{	StatusThread.Abort();	}
				catch {}
			}
            StatusThread = new Thread(new ThreadStart(CollectStatus));
			StatusThread.Name = MyName+" Status";
			StatusThread.Priority = ThreadPriority.Lowest;
			StatusThread.IsBackground = true;
			StatusThread.Start();
		}
		#endregion

		#region Progress Support Methods

		#endregion


		private void WaveformUpdateTimer_Tick(object sender, System.EventArgs e)
		{
			// The timer is stopped and restarted around setting the flag.
			WaveformUpdateTimer.Enabled = false;
			OkToUpdateWaveform = true;
			WaveformUpdateTimer.Enabled = true;
		}

		private void bOpenFFT_Click(object sender, System.EventArgs e)
		{
			FireOpenFFT();
		}

		private void bProgGates_Click(object sender, System.EventArgs e)
		{
			FormProgrammaticGates f = new FormProgrammaticGates(this.gateControl);
			f.Text = this.MyName;
			f.ShowDialog();
		}
		private void cbEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			SetEnable(this.cbEnable.Checked);
		}
		private void SetEnable(bool enable)
		{
			// Setting cbEnable.Checked to a new value re-enters here through
			// cbEnable_CheckedChanged with the same value, so a change made through BoardEnabled
			// raises the enabled-changed event twice; a checkbox click raises it once.
			this.boardEnabled = enable;
			this.cbEnable.Checked = enable;
			this.gateControl.Enabled = enable;
			this.acqControl.Enabled = enable;
			this.bOpenFFT.Enabled = enable;
			FireBoardEnabledChanged();
		}

		private void bOpenResults_Click(object sender, System.EventArgs e)
		{
			FireeventOpenResults();
		}

		public int CurrentCount {get{return this.board.EncCount;}}
		/// <summary>
		/// These return 0 until a board is set up; the setters write to acqControl's numeric
		/// fields.
		/// </summary>
		public int LowerLimit {get{if (ap!=null){return ap.EncTrigger.LowerLimitPosition;} else {return 0;}} set{this.acqControl.nLowerLimit.Value=(decimal)value;}}
		public int UpperLimit {get{if (ap!=null){return ap.EncTrigger.UpperLimitPosition;} else {return 0;}} set{this.acqControl.nUpperLimit.Value=(decimal)value;}}
		public int Increment {get{if (ap!=null){return ap.EncTrigger.Increment;} else {return 0;}} set{this.acqControl.nInc.Value=(decimal)value;}}
		public void ClearCounter() {this.board.ClearEncCount();}


		/// <summary>
		/// Wraps the acquisition panel, gate control, enable state and layout flag in one
		/// BoardControl element; the booleans are written as True or False, which bool.Parse reads
		/// back.
		/// </summary>
		public string ToXML()
		{
			XmlDocument doc		= new XmlDocument();
			XmlElement el			= doc.CreateElement("BoardControl");
			doc.AppendChild(el);

			XmlDocument doc2		= new XmlDocument();
			doc2.LoadXml(this.acqControl.ToXML());
			el.InnerXml = el.InnerXml + "<AcqControl>"+doc2.OuterXml+"</AcqControl>";
			el.InnerXml = el.InnerXml + "<GateControl>"+gateControl.ToXML()+"</GateControl>";
			el.InnerXml = el.InnerXml+ "<Enabled>"+this.BoardEnabled+"</Enabled>";
			el.InnerXml = el.InnerXml+ "<HideControls>"+this._hideControls+"</HideControls>";
			return(doc.OuterXml);
		}
		public void FromXML(string Xml)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external entities and DTDs are not fetched while loading.
			doc.XmlResolver = null;
			doc.LoadXml(Xml);
			XmlNode node			= doc.SelectSingleNode("BoardControl");
			// AcqControl and GateControl nodes are required; missing Enabled or HideControls
			// values fall back to true and false.
			this.acqControl.FromXML(node.SelectSingleNode("AcqControl").InnerXml);
			this.gateControl.FromXML(node.SelectSingleNode("GateControl").InnerXml);
			bool enabled = true;
			try
			{	enabled = bool.Parse(node.SelectSingleNode("Enabled").InnerText);}
			catch{}
			// Goes through SetEnable, so the controls and listeners follow the restored state.
			this.BoardEnabled = enabled;
			bool hideBottom = false;
			try
			{hideBottom = bool.Parse(node.SelectSingleNode("HideControls").InnerText);}
			catch {}
			this.HideControls = hideBottom;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Acqx200BoardControl));
			zaltaRel.ALGateTree algatetree1 = new zaltaRel.ALGateTree();
			this.WaveformUpdateTimer = new System.Windows.Forms.Timer(this.components);
			this.lblCopyRight = new System.Windows.Forms.Label();
			this.pnlMiscControls = new System.Windows.Forms.Panel();
			this.tbTemp = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbEncoderPosition = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bOpenFFT = new System.Windows.Forms.Button();
			this.cbEnable = new System.Windows.Forms.CheckBox();
			this.bOpenResults = new System.Windows.Forms.Button();
			this.gateControl = new zaltaRel.ALGateScopeControl();
			this.acqControl = new zaltaRel.ALx200AcqControl();
			this.pnlMiscControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// WaveformUpdateTimer
			// 
			this.WaveformUpdateTimer.Enabled = true;
			this.WaveformUpdateTimer.Tick += new System.EventHandler(this.WaveformUpdateTimer_Tick);
			// 
			// lblCopyRight
			// 
			resources.ApplyResources(this.lblCopyRight, "lblCopyRight");
			this.lblCopyRight.Name = "lblCopyRight";
			// 
			// pnlMiscControls
			// 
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
			// tbTemp
			// 
			resources.ApplyResources(this.tbTemp, "tbTemp");
			this.tbTemp.Name = "tbTemp";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tbEncoderPosition
			// 
			resources.ApplyResources(this.tbEncoderPosition, "tbEncoderPosition");
			this.tbEncoderPosition.Name = "tbEncoderPosition";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// gateControl
			// 
			this.gateControl.ConfigNodeName = "ALGateScopeControl";
			this.gateControl.DisplayMode = zaltaRel.eDisplayMode.Single;
			this.gateControl.FFTScope = null;
			algatetree1.ConfigNodeName = "ALGateTree";
			algatetree1.GatesLocked = false;
			this.gateControl.GateTree = algatetree1;
			this.gateControl.HideGateControls = true;
			resources.ApplyResources(this.gateControl, "gateControl");
			this.gateControl.LockingPersist = false;
			this.gateControl.Name = "gateControl";
			this.gateControl.Persist = false;
			this.gateControl.ShowGateControl = false;
			// 
			// acqControl
			// 
			this.acqControl.ConfigNodeName = "AcqControl";
			resources.ApplyResources(this.acqControl, "acqControl");
			this.acqControl.Name = "acqControl";
			// 
			// Acqx200BoardControl
			// 
			this.Controls.Add(this.lblCopyRight);
			this.Controls.Add(this.gateControl);
			this.Controls.Add(this.acqControl);
			this.Controls.Add(this.pnlMiscControls);
			this.Name = "Acqx200BoardControl";
			resources.ApplyResources(this, "$this");
			this.Resize += new System.EventHandler(this.Acq8200BoardControl_Resize);
			this.pnlMiscControls.ResumeLayout(false);
			this.pnlMiscControls.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		private void Acq8200BoardControl_Resize(object sender, System.EventArgs e)
		{
			DoSizing();
		}
		/// <summary>
		/// Lays out the children with fixed margins unless the gate control's LockingPersist is
		/// set.
		/// </summary>
		private void DoSizing()
		{
			if (this.gateControl.LockingPersist == false)
			{
			this.lblCopyRight.Left = this.Width-lblCopyRight.Width-5;
			this.lblCopyRight.Top = this.Height-lblCopyRight.Height-10;
			this.pnlMiscControls.Top = this.Height-12-pnlMiscControls.Height;
			this.acqControl.Top = this.Height-12-acqControl.Height;
			this.gateControl.Width = this.Width-12-12;
			this.gateControl.Top = 12;
			this.DisplayControls();
			}
		}

		public bool HideGateControls{get{return this.gateControl.HideGateControls;} set{this.gateControl.HideGateControls = value;}}
		public bool HideControls {get{return this._hideControls;} set{this._hideControls = value; DisplayControls(); this.Refresh();}}

		/// <summary>
		/// Hidden controls give the gate scope all but 34 pixels of height; otherwise a 600-pixel
		/// control with a 150-pixel acquisition panel leaves 600 - 150 - 36 = 414.
		/// </summary>
		private void DisplayControls()
		{
			if (this._hideControls)
			{
				this.acqControl.Visible = false;
				this.pnlMiscControls.Visible = false;
				this.gateControl.Height = this.Height-12-12-10;
			}
			else
			{
				this.acqControl.Visible = true;
				this.pnlMiscControls.Visible = true;
				this.gateControl.Height = this.Height-acqControl.Height-12-12-12;
			}
		}
		#region IBoardControl Members

		/// <summary>
		/// This method exists for backward compatibility
		/// </summary>
		/// <param name="On"></param>
		public void TurnOnOffOtherControls(bool On)
		{

		}

		/// <summary>
		/// These explicit interface members forward straight to the Control properties.
		/// </summary>
		System.Drawing.Point IBoardControl.Location
		{
			get{return base.Location;}
			set{	base.Location= value;}
		}

		System.Drawing.Size IBoardControl.Size
		{
			get{return base.Size;}
			set{	base.Size= value;}
		}

		string IBoardControl.Name
		{
			get	{	return base.Name;}
			set	{	base.Name = value;}
		}

        int IBoardControl.TabIndex
        {
            get {  return base.TabIndex; }
            set {   base.TabIndex = value;}
        }
		#endregion
	}
}
