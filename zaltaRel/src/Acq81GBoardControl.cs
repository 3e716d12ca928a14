/*
 * Hosts one acquisition board in a user control, joining a board object, an acquisition-settings
 * control and a gate/scope control. Init or the Board setter must run first: NewBoardSetup caches
 * the parameters and starts a status thread that shows encoder count and temperature every 500 ms.
 * A free-running thread calls CollectAndDisplay in a loop. Each call builds parameters from the
 * gate tree, runs one acquisition under a lock on the board, raises the result event and draws the
 * waveforms and gate results on the scope. Settings round-trip through ToXML and FromXML, and the
 * enable state is mirrored across the checkbox, the child controls and the listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

namespace zaltaRel 
{
	public class Acq81GBoardControl : System.Windows.Forms.UserControl, IFormInterface, IBoardControl, IEncoder, IXML
	{
		#region Delegates and Events

		delegate void delegateStringParam(string s);
		delegate void delegateUpdateScope(nsNorriRix.nsAPI.AcqResult r);

		public event delegateOpenFFT eventOpenFFT;
		public event delegateOpenResult eventOpenResults;
		public event delegateFreeRunResult eventFreeRunResult;
		public event MethodInvoker eventBoardEnabledChanged;
		public event delegateFreeRunError eventFreeRunError;
		/// <summary>
		/// Raises the error event only when a handler is attached; it is called from the
		/// free-running thread, so handlers run on that thread.
		/// </summary>
		private void FireeventFreeRunError(string error)
		{
			if (eventFreeRunError != null)
			{
				eventFreeRunError(error);
			}
		}
		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbEncoderPosition;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbTemp;
		private System.Windows.Forms.Timer WaveformUpdateTimer;
		private System.Windows.Forms.Button bOpenFFT;
		private System.Windows.Forms.CheckBox cbEnable;
		private System.Windows.Forms.Button bOpenResults;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Checked by DisplayWaveform before drawing; the timer tick sets it back to true.
		/// </summary>
		private bool OkToUpdateWaveform = true;

		/// <summary>
		/// Loop condition of the status thread; Dispose clears it so the loop ends at its next
		/// pass.
		/// </summary>
		private bool collectStatus = true;
		private bool freeRunSoftwareTrigger = false;

		public string myName;
		private bool boardEnabled = true;
		/// <summary>
		/// Milliseconds the free-running loop sleeps between acquisitions.
		/// </summary>
		private int freeRunSleep = 50;

		public ALGateScopeControl gateControl;
		private nsNorriRix.nsAPI.AL1G board;
		private nsNorriRix.nsAPI.AcqParams_AL1G ap;

		/// <summary>
		/// Loop condition of the free-running thread; BuildParams also reads it to take the
		/// Absolute window from the visible scope range instead of from the gate.
		/// </summary>
		private bool CollectFreeRunning = false;
		/// <summary>
		/// Guard that makes a call to CollectAndDisplay return at once while another is still
		/// running.
		/// </summary>
		private bool Collecting = false;

		private Thread FreeRunningThread;
		private Thread StatusThread;
		private AL81GAcqControl acqControl;
		private Label lblCopyRight;
		private Panel pnlMiscControls;

		/// <summary>
		/// InitializeComponent must run first, because it creates gateControl and its gate tree.
		/// The Absolute gate is then set to start at 1 µs and last 10 µs. FSF is added under
		/// Absolute as a rising-edge crossing gate, and Data1 and Data2 are added under FSF in data
		/// mode.
		/// </summary>
		public Acq81GBoardControl()
		{
			InitializeComponent();

			
			ALGate gate = gateControl.scope.GateTree.GetGate("Absolute");
			gate.AbsoluteStartInSeconds = 0.000001M;
			gate.LengthInSeconds = 0.000010M;
			gate.GateColor = Color.Maroon;

			ALGateSettings GS = new ALGateSettings(0.000001M, 0.000001M, 0.15M, false, ALPeakMode.RisingEdgeCrossing, 0);
			gateControl.GateTree.AddGate(GS, "FSF", "Absolute", Color.Yellow);
			GS = new ALGateSettings(0.000016M, 0.0000090M, 0.1M, false, ALPeakMode.Data, 0);
			gateControl.GateTree.AddGate(GS, "Data1", "FSF", Color.Tomato);
			GS = new ALGateSettings(0.000006M, 0.0000090M, 0.1M, false, ALPeakMode.Data, 0);
			gateControl.GateTree.AddGate(GS, "Data2", "FSF", Color.Blue);

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both flags are cleared before the disposing check, so the thread loops stop at their
			// next check even on the finalizer path.
			collectStatus = false;
			CollectFreeRunning = false;
			if( disposing )
			{
				if (StatusThread != null)
				{
					try
					{
						// Any exception from aborting the status thread is ignored so that
						// disposal continues.
						StatusThread.Abort();
					}
					catch { }
				}

				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
   

		#region Properties
		/// <summary>
		/// Creates the board for the given number and runs the shared setup used by the Board
		/// setter.
		/// </summary>
		public void Init(int BoardNumber) 
		{
			board = new nsNorriRix.nsAPI.AL1G_D(BoardNumber);
			NewBoardSetup();
		}
		public IBoard Board
		{ 
			get
			{
				// Each read wraps the current board in a new AL81GBoard.
				return new AL81GBoard(board);
			}
			set
			{
				// A value that is not an AL81GBoard is ignored and leaves the current board in
				// place.
				AL81GBoard b = value as AL81GBoard;
				if (b != null)
				{
					board = (nsNorriRix.nsAPI.AL1G)b.Board;
					NewBoardSetup();
				}
			}
		}
		public int FreeRunSleep
		{
			get { return freeRunSleep; }
			set { freeRunSleep = value; }
		}
		public bool BoardEnabled
		{
			get
			{
				return boardEnabled;
			}
			set
			{
				// Goes through SetEnable so the checkbox, child controls and listeners follow the
				// new state.
				SetEnable(value);
			}
		}
		public bool SaveWaveforms
		{
			get
			{
				// Any failure reading the Absolute gate settings yields false.
				try
				{
					return gateControl.GateTree.GetGate("Absolute").CollectionSettings.CollectWF;
				}
				catch
				{
					return false;
				}
			}
		}
		public nsNorriRix.nsAPI.AcqParams_AL1G AcqParams { get { return ap; } }
		public ALGateScopeControl GateControl { get { return gateControl; } }
		public IAcqControl AcqControl { get { return acqControl; } }
		/// <summary>
		/// Aborts any earlier free-running thread, then starts a new lowest-priority background
		/// thread named after the board. Collecting is reset so a flag left by an aborted run does
		/// not block the new loop.
		/// </summary>
		public void StartFreeRunningCollect()
		{
			if (FreeRunningThread != null)
			{
				FreeRunningThread.Abort();
			}

			CollectFreeRunning = true;
			Collecting = false;
			FreeRunningThread = new Thread(FreeRunningCollect);
			FreeRunningThread.Name = MyName + " FreeRunning";
			FreeRunningThread.Priority = System.Threading.ThreadPriority.Lowest;
			FreeRunningThread.IsBackground = true;
			FreeRunningThread.Start();
		}
		/// <summary>
		/// Only clears the flag; the thread stops after its current acquisition and sleep.
		/// </summary>
		public void StopFreeRunningCollect()
		{
			CollectFreeRunning = false;
		}
		/// <summary>
		/// Builds "gate:code" names in tree order, one per enabled output, and returns an empty
		/// array while the board is disabled. Absolute adds "WF:WF" only when waveform collection
		/// is on. Edge-crossing gates add only ":TOF". Other gates add codes in a fixed order, e.g.
		/// Data1 with absolute peak and positive TOF on gives "Data1:APA", "Data1:TOFPP".
		/// </summary>
		public string[] ScanNames()
		{
			if (boardEnabled)
			{
				List<string> gateNames = new List<string>();

				String[] AllGateNames = GateControl.GateTree.GetAllGateNames();

				foreach (string GateName in AllGateNames)
				{
					ALGate gate = GateControl.GateTree.GetGate(GateName);

					if (GateName == "Absolute")
					{
						if (gate.CollectionSettings.CollectWF)
						{
							gateNames.Add("WF:WF");
						}
					}
					else if (gate.PeakMode == ALPeakMode.FallingEdgeCrossing || gate.PeakMode == ALPeakMode.RisingEdgeCrossing)
					{
						gateNames.Add(GateName + ":TOF");
					}
					else
					{
						if (gate.CollectionSettings.CollectAbsolutePeak)
							gateNames.Add(GateName + ":APA");
						
						if (gate.CollectionSettings.CollectAbsoluteTOF)
							gateNames.Add(GateName + ":TOFAP");

						if (gate.CollectionSettings.CollectPositivePeak)
							gateNames.Add(GateName + ":PPA");
						
						if (gate.CollectionSettings.CollectPositiveTOF)
							gateNames.Add(GateName + ":TOFPP");
			
						if (gate.CollectionSettings.CollectNegativePeak)
							gateNames.Add(GateName + ":NPA");

						if (gate.CollectionSettings.CollectNegativeTOF)
							gateNames.Add(GateName + ":TOFNP");

						if (gate.CollectionSettings.CollectTOFRisingEdge)
							gateNames.Add(GateName + ":TOFRE");

						if (gate.CollectionSettings.CollectTOFFallingEdge)
							gateNames.Add(GateName + ":TOFFE");

						if (gate.CollectionSettings.CollectThicknessAbsoluteTOF)
						{
							gateNames.Add(GateName + ":THAP");
						}
						if (gate.CollectionSettings.CollectThicknessNegativeTOF)
						{
							gateNames.Add(GateName + ":THNP");
						}
						if (gate.CollectionSettings.CollectThicknessPositiveTOF)
						{
							gateNames.Add(GateName + ":THPP");
						}
						if (gate.CollectionSettings.CollectThicknessTOFFallingEdge)
						{
							gateNames.Add(GateName + ":THFE");
						}
						if (gate.CollectionSettings.CollectThicknessTOFRisingEdge)
						{
							gateNames.Add(GateName + ":THRE");
						}

					}
				}
				return gateNames.ToArray();
			}
			else
			{
				return new string[0];
			}
		}
		public void DisplayWaveform(nsNorriRix.nsAPI.AcqResult r)
		{
			if (OkToUpdateWaveform)
			{
				// The start offset is 1000 × AcqStart_Samples / SampleRate.mHz_long, e.g. 500 and
				// 250 give 2000.
				decimal MicroStart = 1000 * (decimal)r.ap.AcqStart_Samples / (decimal)r.ap.SampleRate.mHz_long;
				ALWaveform alWF = null;

				// Each channel sets its voltage range on the scope before its waveform is drawn.
				// Only the last channel's waveform reaches SetGateResults, so gate times use that
				// channel's scaling.
				for (int cc = 0; cc < r.Waveforms.Length; cc++)
				{
					decimal Range = (decimal)r.ap.ChanParams[cc].InputRange.V;
					gateControl.scope.SetVoltageRange(cc, r.Waveforms.Length, Range);
					alWF = new ALWaveform(r.Waveforms[cc].Data, MicroStart, Range, (decimal)r.ap.SampleRate.Hz);
					gateControl.SetWaveform(cc, r.Waveforms.Length, alWF);
				}

				SetGateResults(alWF, r);
			}
		}
		public void DisplayWaveformHW(nsNorriRix.nsHardware.Result r)
		{

		}
		public bool FreeRunSoftwareTrigger
		{
			get { return freeRunSoftwareTrigger; }
			set { freeRunSoftwareTrigger = value; }
		}
		public string MyName
		{
			get { return myName; }
			set { myName = value; }
		}
		public bool IsFreeRunning { get { return CollectFreeRunning; } }
		#endregion

		#region Private Methods
		/// <summary>
		/// acqControl.Init must come first so that AcqParams reflects the new board before it is
		/// cached in ap. The status thread is restarted so that its name matches the new board.
		/// </summary>
		private void NewBoardSetup()
		{
			acqControl.Init(board);
			ap = (nsNorriRix.nsAPI.AcqParams_AL1G)acqControl.AcqParams;
			MyName = board.BoardType + " SN:" + board.SerialNumber;
			GateControl.BoardInfo = MyName;

			if (StatusThread != null)
			{
				StatusThread.Abort();
			}
			StatusThread = new Thread(CollectStatus);
			StatusThread.Name = MyName + " Status";
			StatusThread.Priority = System.Threading.ThreadPriority.Lowest;
			StatusThread.IsBackground = true;
			StatusThread.Start();
		}
		private nsNorriRix.nsAPI.AcqParams_AL1G BuildParams()
		{
			// Works on a clone so the gates added below never touch the acquisition control's own
			// parameters.
			nsNorriRix.nsAPI.AcqParams_AL1G apL = (nsNorriRix.nsAPI.AcqParams_AL1G)acqControl.AcqParams.Clone();

			// Channel 0's input range scales every gate threshold below.
			nsNorriRix.nsAPI.Voltage v = apL.ChanParams[0].InputRange;
			string[] GateNames = GateControl.GateTree.GetAllGateNames();
			foreach (string gate in GateNames)
			{
				if (gate == "Absolute")
				{
					ALGate absG = gateControl.GateTree.GetGate("Absolute");
					nsNorriRix.nsAPI.Time start = new nsNorriRix.nsAPI.Time(0);
					nsNorriRix.nsAPI.Time len = new nsNorriRix.nsAPI.Time(0);
					// While free running, the Absolute window follows the visible scope range
					// rather than the gate, so the acquired span matches the display.
					if (CollectFreeRunning)
					{
						// Seconds are multiplied by 1,000,000 before being passed to Time, here
						// and for every gate.
						start = new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds * 1000000d);
						len = new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayLengthInSeconds * 1000000d);
					}
					else
					{
						start = new nsNorriRix.nsAPI.Time((double)absG.AbsoluteStartInSeconds * 1000000d);
						len = new nsNorriRix.nsAPI.Time((double)absG.LengthInSeconds * 1000000d);
					}
					apL.AddGate("ABS", start, len, 0, "ABS", 0, 0, false);
				}
				else
				{
					ALGateTreeNode gt = GateControl.GateTree.GetGateTreeNode(gate);
					if (gt != null)
					{
						nsNorriRix.nsAPI.Time start = new nsNorriRix.nsAPI.Time((double)gt.StartInSeconds * 1000000d);
						nsNorriRix.nsAPI.Time len = new nsNorriRix.nsAPI.Time((double)gt.LengthInSeconds * 1000000d);
						// The threshold in volts is divided by half the input range, e.g. 0.15 V
						// on a 1 V range gives 0.15 / 0.5 = 0.3.
						Double thresh = (double)gt.ThresholdVoltage / (v.V / 2);
						string followedGate = "";
						if (gt.FollowedGateName == "Absolute")
						{
							if (CollectFreeRunning)
							{
								nsNorriRix.nsAPI.Time absPos = new nsNorriRix.nsAPI.Time((double)GateControl.GateTree.GetGate(gt.FollowedGateName).AbsoluteStartInSeconds * 1000000d);
								// The start is shifted by how far the scope start lies past the
								// Absolute start, e.g. gate 5 µs, scope 2 µs and Absolute 1 µs
								// give 5 − (2 − 1) = 4 µs.
								start = start - (new nsNorriRix.nsAPI.Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds * 1000000d) - absPos);
							}
							// "ABS" matches the name given to the Absolute entry above.
							followedGate = "ABS";
						}
						else
						{
							followedGate = gt.FollowedGateName;
						}
						// Gates with children are added as edge gates: RisingEdgeCrossing maps to
						// rising and every other mode to falling. Leaf gates pass mode 0 and their
						// absolute-threshold flag.
						if (gt.NumberOfChildren > 0)
						{
							nsNorriRix.nsAPI.eEdgeMode mode;
							if (gt.PeakMode == ALPeakMode.RisingEdgeCrossing)
							{
								mode = nsNorriRix.nsAPI.eEdgeMode.Rising;
							}
							else
							{
								mode = nsNorriRix.nsAPI.eEdgeMode.Falling;
							}
							apL.AddGate(gate, start, len, thresh, followedGate, mode, 0, false);
						}
						else
						{
							apL.AddGate(gate, start, len, thresh, followedGate, 0, 0, gt.AbsoluteThreshold);
						}
					}
				}
			}

			// The trigger mode is only forced to software when this flag is set; otherwise the
			// cloned trigger mode stays.
			if (freeRunSoftwareTrigger)
			{
				apL.TriggerMode = nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software;
			}
			return apL;

		}
		/// <summary>
		/// Marshals to the UI thread with a synchronous Invoke when called from the status thread.
		/// </summary>
		private void UpdateEncPos(string s)
		{
			if (tbEncoderPosition.InvokeRequired)
			{
				tbEncoderPosition.Invoke(new delegateStringParam(UpdateEncPos), s);
			}
			else
			{
				tbEncoderPosition.Text = s;
			}
		}
		private void UpdateTemp(string s)
		{
			if (tbTemp.InvokeRequired)
			{
				tbTemp.Invoke(new delegateStringParam(UpdateTemp), s);
			}
			else
			{
				tbTemp.Text = s;
			}
		}
		/// <summary>
		/// While the board is enabled, polls every 500 ms; any exception from the board or the UI
		/// is swallowed so the thread keeps running.
		/// </summary>
		private void CollectStatus()
		{
			while (collectStatus)
			{
				try
				{
					if (BoardEnabled)
					{
						// The f3 format on the integer count adds three zero decimals, e.g. 1234
						// shows as "1234.000 cnts".
						UpdateEncPos(string.Format("{0:f3} cnts", board.EncCount));
						UpdateTemp(string.Format("{0:f0} deg C", board.Temperature));
					}
				}
				catch
				{
				}
				Thread.Sleep(500);
			}
		}
		/// <summary>
		/// Returns at once when the board is disabled or a collection is running. The finally block
		/// clears the guard even when an exception propagates to the caller.
		/// </summary>
		public void CollectAndDisplay()
		{
			if (BoardEnabled == false)
			{
				return;
			}
			if (Collecting == true)
			{
				return;
			}

			try
			{
				Collecting = true;
				nsNorriRix.nsAPI.AcqParams_AL1G p = BuildParams();

				// Locking the board serializes acquisitions with other code that locks the same
				// object; the scope updates also run inside the lock.
				lock (board)
				{
					
					nsNorriRix.nsAPI.AcqResult[] rArray = board.CollectAcquisition(p, 1);
					for (int cc = 0; cc < rArray.Length; cc++)
					{
						FireeventFreeRunResult(rArray[cc]);
						UpdateScope(rArray[cc]);
					}
				}
			}
			finally
			{
				Collecting = false;
			}
		}

		private void UpdateScope(nsNorriRix.nsAPI.AcqResult rin)
		{
			// Unlike DisplayWaveform, the time origin comes from WaveformStart_Samples, and
			// OkToUpdateWaveform is not checked.
			decimal MicroStart = 1000 * (decimal)rin.ap.WaveformStart_Samples / (decimal)rin.ap.SampleRate.mHz_long;
			ALWaveform alWF = null;

			for (int cc = 0; cc < rin.Waveforms.Length; cc++)
			{
				decimal Range = (decimal)rin.ap.ChanParams[cc].InputRange.V;
				gateControl.scope.SetVoltageRange(cc, rin.Waveforms.Length, Range);
				alWF = new ALWaveform(rin.Waveforms[cc].Data, MicroStart, Range, (decimal)rin.ap.SampleRate.Hz);
				gateControl.SetWaveform(cc, rin.Waveforms.Length, alWF);
			}

			SetGateResults(alWF, rin);
		}
		/// <summary>
		/// Follower gates are handled in a first pass that sets edge flags and times; all other
		/// gates are handled in a second pass. Sample positions are converted to times relative to
		/// each gate's absolute start. Any exception is swallowed, so gates handled before the
		/// failure keep their new results.
		/// </summary>
		private void SetGateResults(ALWaveform alWF, nsNorriRix.nsAPI.AcqResult r)
		{
			try
			{
				for (int cc = 0; cc < r.GateResults.Length; cc++)
				{
					nsNorriRix.nsAPI.GateResultElement GR = r.GateResults[cc];
					if (GR != null)
					{
						if (GR.Follower)
						{
							bool REF = GR.REF;
							bool FEF = GR.FEF;
							decimal TRE = alWF.ConvertSampleToTime(GR.TRE, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							decimal TFE = alWF.ConvertSampleToTime(GR.TFE, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							gateControl.GateTree.SetResultFSF(GR.Name, REF, TRE, FEF, TFE);
						}
					}
				}
				for (int cc = 0; cc < r.GateResults.Length; cc++)
				{
					nsNorriRix.nsAPI.GateResultElement GR = r.GateResults[cc];
					if (GR != null)
					{
						if (GR.Follower == false)
						{
							// Edge positions of non-follower gates are offset by AcqStart_Samples
							// before conversion, while the peak times below are not.
							decimal TRE = alWF.ConvertSampleToTime(GR.TRE + r.ap.AcqStart_Samples, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							decimal TFE = alWF.ConvertSampleToTime(GR.TFE + r.ap.AcqStart_Samples, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							decimal PPA = alWF.ConvertSampleToVoltage(GR.PPA);
							decimal NPA = alWF.ConvertSampleToVoltage(GR.NPA);
							decimal TPP = alWF.ConvertSampleToTime(GR.TPP, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							decimal TNP = alWF.ConvertSampleToTime(GR.TNP, false) - gateControl.GateTree.GetGate(GR.Name).AbsoluteStartInSeconds;
							gateControl.GateTree.SetResult(GR.Name, PPA, NPA, GR.PPF, TPP, GR.NPF, TNP, GR.REF, TRE, GR.FEF, TFE);
						}
					}
				}

				// The scope is ghosted only when a gate is selected and it uses an absolute
				// threshold; otherwise it is normal.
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
			catch (Exception e)
			{
				String error = e.ToString();
			}
		}
		/// <summary>
		/// Stops itself when the board becomes disabled. An abort from StartFreeRunningCollect ends
		/// the loop silently. Any other exception stops free running and reports the message
		/// through the error event. Collecting is cleared on every exit path.
		/// </summary>
		private void FreeRunningCollect()
		{
			try
			{
				while (CollectFreeRunning)
				{
					CollectAndDisplay();
					Thread.Sleep(freeRunSleep);
					if (BoardEnabled == false)
					{
						CollectFreeRunning = false;
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception e) 
			{
				string s = e.ToString(); 
				CollectFreeRunning = false;
				FireeventFreeRunError(e.Message);
			}

			Collecting = false;
		}
		#endregion

		#region Event Handlers
		private void WaveformUpdateTimer_Tick(object sender, System.EventArgs e)
		{
			// Turning the timer off and on again restarts its interval after re-arming the
			// waveform flag.
			WaveformUpdateTimer.Enabled = false;
			OkToUpdateWaveform = true;
			WaveformUpdateTimer.Enabled = true;
		}
		private void bOpenFFT_Click(object sender, EventArgs e)
		{
			FireOpenFFT();
		}
		private void bProgGates_Click(object sender, EventArgs e)
		{
			// Opens a modal dialog over the shared gate control, titled with the board name.
			FormProgrammaticGates fpg = new FormProgrammaticGates(gateControl);
			fpg.Text = MyName;
			fpg.ShowDialog();
		}
		private void cbEnable_CheckedChanged(object sender, EventArgs e)
		{
			SetEnable(cbEnable.Checked);
		}
		/// <summary>
		/// When called from code, setting Checked to a new value raises CheckedChanged, which
		/// re-enters once. The nested call sees no further change, so the recursion stops, but
		/// BoardEnabledChanged is raised twice.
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
			if (eventOpenFFT != null)
			{
				eventOpenFFT(this);
			}
		}
		private void FireBoardEnabledChanged()
		{
			if (eventBoardEnabledChanged != null)
			{
				eventBoardEnabledChanged();
			}
		}
		private void FireeventOpenResults()
		{
			if (eventOpenResults != null)
			{
				eventOpenResults(this);
			}
		}
		private void FireeventFreeRunResult(nsNorriRix.nsAPI.AcqResult r)
		{
			if (eventFreeRunResult != null)
			{
				eventFreeRunResult(r);
			}
		}
		private void bOpenResults_Click(object sender, EventArgs e)
		{
			FireeventOpenResults();
		}
		#endregion
		#region IXML Members

		/// <summary>
		/// Builds a BoardControl root with AcqControl, GateControl, Enabled and HideControls
		/// children. Each InnerXml append re-parses the whole content, so gateControl.ToXML must
		/// return well-formed XML.
		/// </summary>
		public string ToXML()
		{
			XmlDocument returnXml = new XmlDocument();
			XmlElement rootnode = returnXml.CreateElement("BoardControl");
			returnXml.AppendChild(rootnode);

			XmlDocument child = new XmlDocument();
			child.LoadXml(acqControl.ToXML());
			rootnode.InnerXml += "<AcqControl>" + child.OuterXml + "</AcqControl>";

			rootnode.InnerXml += "<GateControl>" + gateControl.ToXML() + "</GateControl>";
			rootnode.InnerXml += "<Enabled>" + BoardEnabled.ToString() + "</Enabled>";
			rootnode.InnerXml += "<HideControls>" + _hideControls.ToString() + "</HideControls>";

			return returnXml.OuterXml;
		}

		/// <summary>
		/// The AcqControl and GateControl nodes must be present. Enabled defaults to true and
		/// HideControls to false when their node is missing or does not parse. Both are applied
		/// after the child controls are configured.
		/// </summary>
		public void FromXML(string Xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Xml);
			XmlNode root = doc.SelectSingleNode("BoardControl");
			acqControl.FromXML(root.SelectSingleNode("AcqControl").InnerXml);
			gateControl.FromXML(root.SelectSingleNode("GateControl").InnerXml);

			bool enable = true;
			try
			{
				enable = bool.Parse(root.SelectSingleNode("Enabled").InnerText);
			}
			catch { }
			BoardEnabled = enable;

			bool hide = false;
			try
			{

				hide = bool.Parse(root.SelectSingleNode("HideControls").InnerText);
			}
			catch { }
			HideControls = hide;
		}

		#endregion
		#region IEncoder Members

		/// <summary>
		/// Reads the live count from the board on each call.
		/// </summary>
		public int CurrentCount { get { return board.EncCount; } }
		/// <summary>
		/// The getters read ap, the parameters object taken from the acquisition control at setup,
		/// and return 0 before a board is set. The setters write the acquisition control's numeric
		/// fields instead.
		/// </summary>
		public int LowerLimit
		{
			get
			{
				if (ap != null)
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
				acqControl.nLowerLimit.Value = value;
			}
		}
		public int UpperLimit
		{
			get
			{
				if (ap != null)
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
				acqControl.nUpperLimit.Value = value;
			}
		}
		public int Increment
		{
			get
			{
				if (ap != null)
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
				acqControl.nInc.Value = value;
			}
		}
		public void ClearCounter()
		{
			// Resets the encoder count on the board itself.
			board.ClearEncCount();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Acq81GBoardControl));
            ALGateTree aLGateTree1 = new ALGateTree();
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
            this.gateControl = new zaltaRel.ALGateScopeControl();
            this.acqControl = new zaltaRel.AL81GAcqControl();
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
            // gateControl
            // 
            this.gateControl.ConfigNodeName = "ALGateScopeControl";
            this.gateControl.DisplayMode = zaltaRel.eDisplayMode.Single;
            this.gateControl.FFTScope = null;
            aLGateTree1.ConfigNodeName = "ALGateTree";
            aLGateTree1.GatesLocked = false;
            this.gateControl.GateTree = aLGateTree1;
            this.gateControl.HideGateControls = true;
            resources.ApplyResources(this.gateControl, "gateControl");
            this.gateControl.LockingPersist = false;
            this.gateControl.Name = "gateControl";
            this.gateControl.Persist = false;
            this.gateControl.ShowGateControl = false;
            this.gateControl.ShowThicknessControls = false;
            this.gateControl.UsePopupMenu = true;
            // 
            // acqControl
            // 
            this.acqControl.ConfigNodeName = "AcqControl";
            resources.ApplyResources(this.acqControl, "acqControl");
            this.acqControl.Name = "acqControl";
            // 
            // Acq81GBoardControl
            // 
            this.Controls.Add(this.pnlMiscControls);
            this.Controls.Add(this.lblCopyRight);
            this.Controls.Add(this.gateControl);
            this.Controls.Add(this.acqControl);
            this.Name = "Acq81GBoardControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.Acq81GBoardControl_Resize);
            this.pnlMiscControls.ResumeLayout(false);
            this.pnlMiscControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region IFormInterface Members
		public bool HideGateControls
		{
			get
			{
				return gateControl.HideGateControls;
			}
			set
			{
				gateControl.HideGateControls = value;
			}
		}
		private bool _hideControls = false;
		/// <summary>
		/// Setting it re-lays out the child controls and repaints right away.
		/// </summary>
		public bool HideControls
		{
			get
			{
				return _hideControls;
			}
			set
			{
				_hideControls = value;
				DisplayControls();
				this.Refresh();
			}
		}

		private void Acq81GBoardControl_Resize(object sender, EventArgs e)
		{
			DoSizing();
		}
		/// <summary>
		/// Skipped while gateControl.LockingPersist is true. Uses 12-pixel margins, e.g. a height
		/// of 600 with acqControl 150 tall puts acqControl's top at 438.
		/// </summary>
		private void DoSizing()
		{
			if (gateControl.LockingPersist == false)
			{

				lblCopyRight.Left = this.Width - lblCopyRight.Width - 5;
				lblCopyRight.Top = this.Height - lblCopyRight.Height - 10;

				pnlMiscControls.Top = (this.Height) - 12 - pnlMiscControls.Height - 12;
				acqControl.Top = this.Height - 12 - acqControl.Height;

				gateControl.Width = this.Width - 12 - 12;
				gateControl.Top = 12;
				DisplayControls();
			}
		}
		/// <summary>
		/// When hidden, the gate control takes the full height minus 34. When shown, it leaves room
		/// for acqControl, e.g. 600 − 150 − 36 = 414.
		/// </summary>
		private void DisplayControls()
		{
			if (_hideControls)
			{
				acqControl.Visible = false;
				pnlMiscControls.Visible = false;
				gateControl.Height = this.Height - 12 - 12 - 10;
			}
			else
			{
				acqControl.Visible = true;
				pnlMiscControls.Visible = true;
				gateControl.Height = this.Height - acqControl.Height - 12 - 12 - 12;
			}
		}
		#endregion
		#region IBoardVersion Members

		public void TurnOnOffOtherControls(bool On)
		{
		}

		#endregion

		#region IBoardControl Members

		/// <summary>
		/// These explicit interface members forward straight to the control's own Location, Size,
		/// Name and TabIndex.
		/// </summary>
		Point IBoardControl.Location
		{
			get { return this.Location; }
			set { this.Location = value; }
		}

		Size IBoardControl.Size
		{
			get { return this.Size; }
			set { this.Size = value; }
		}

		string IBoardControl.Name
		{
			get { return this.Name; }
			set{ this.Name = value; }
		}

		int IBoardControl.TabIndex
		{
			get { return this.TabIndex; }
			set { this.TabIndex = value; }
		}

		#endregion
	}
}
