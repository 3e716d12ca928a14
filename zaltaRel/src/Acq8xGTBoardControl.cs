/*
 * A WinForms user control that drives one AL8xGT board. It turns the scope's gate tree into
 * acquisition parameters, collects one acquisition at a time under a lock on the board, and feeds
 * the waveforms and gate results back to the scope. Setting Board initialises the acquisition
 * control and starts a background thread that polls the encoder count and temperature every 500
 * ms. Free-running mode repeats CollectAndDisplay on its own background thread until its flag is
 * cleared or the board is disabled. Enable state, channel mode, clock and display choices are
 * written to XML and read back, with the channel mode restored before the acquisition settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
	/// <summary>
	/// Board tab for an AL8xGT (through AL8xGTBoard): the gate scope, the AL8xGTAcqControl, encoder
	/// and temperature readouts, enable, FFT, results and programmatic gates buttons, the one or two
	/// channel mode and, when the controller uses an external clock, the external clock option.
	/// </summary>
	public class Acq8xGTBoardControl : UserControl, IFormInterface, IBoardControl, IEncoder, IXML
	{
		#region Delegates and Events
		/// <summary>
		/// Used by SetText to re-run itself on the UI thread when the status thread updates a text
		/// box.
		/// </summary>
		delegate void delegateSetText(TextBox tb, string s);

		public event delegateOpenFFT eventOpenFFT;
		public event delegateOpenResult eventOpenResults;
		public event delegateFreeRunResult eventFreeRunResult;
		public event MethodInvoker eventBoardEnabledChanged;
		public event delegateFreeRunError eventFreeRunError;
		#endregion

		public string myName;
		public ALGateScopeControl gateControl;
		private AL8xGTAcqControl acqControl;
		private AL8xGT board;
		private AcqParams_AL8xGT ap;

		private Panel pnlMiscControls;
		private TextBox tbEncoderPosition, tbTemp;
		private CheckBox cbEnable, cbChan, cbExtClock;
		private Button bOpenFFT;
		private Label lDisChan, lDispMode;
		private ComboBox cbChannel, cbMode;

		/// <summary>
		/// CollectFreeRunning is the request flag that the free-running loop checks.
		/// CollectingFreeRunning reports that the loop is actually running. Collecting keeps
		/// CollectAndDisplay from starting while a collection is already in progress.
		/// </summary>
		private bool CollectFreeRunning, CollectingFreeRunning, Collecting;
		private bool collectStatus = true;
		private bool boardEnabled = true;
		private bool freeRunSoftwareTrigger, showExternalTrigger, _hideControls;
		/// <summary>
		/// Milliseconds slept between free-running collections.
		/// </summary>
		private int freeRunSleep = 50;
		private Thread FreeRunningThread, StatusThread;

		public Acq8xGTBoardControl()
		{
			InitializeComponent();

			// The "Absolute" gate already exists in the scope's tree. The default chain is FSF
			// following Absolute, with Data1 and Data2 following FSF. Times are in seconds:
			// Absolute starts at 1 µs and is 10 µs long.
			ALGate gate = gateControl.scope.GateTree.GetGate("Absolute");
			gate.AbsoluteStartInSeconds = 0.000001M;
			gate.LengthInSeconds = 0.000010M;
			gate.GateColor = Color.Maroon;
			gateControl.GateTree.AddGate(new ALGateSettings(0.000001M, 0.000001M, 0.15M, false, ALPeakMode.RisingEdgeCrossing, 0), "FSF", "Absolute", Color.Yellow);
			gateControl.GateTree.AddGate(new ALGateSettings(0.000016M, 0.000009M, 0.1M, false, ALPeakMode.Data, 0), "Data1", "FSF", Color.Tomato);
			gateControl.GateTree.AddGate(new ALGateSettings(0.000006M, 0.000009M, 0.1M, false, ALPeakMode.Data, 0), "Data2", "FSF", Color.Blue);
			cbChannel.SelectedIndex = 0;
			cbMode.SelectedIndex = 0;
			// The channel and display-mode controls stay hidden until TurnOnOffOtherControls(true)
			// is called.
			TurnOnOffOtherControls(false);
		}

		protected override void Dispose(bool disposing)
		{
			// Clearing both flags lets both loops exit. Join waits for the status loop, which can
			// take up to its 500 ms sleep. The free-running thread is not joined.
			collectStatus = false;
			CollectFreeRunning = false;
			if (disposing && StatusThread != null)
				StatusThread.Join();	// its board reads stop with the control
			base.Dispose(disposing);
		}

		#region Layout
		private void InitializeComponent()
		{
			SuspendLayout();
			gateControl = new ALGateScopeControl();
			gateControl.ConfigNodeName = "ALGateScopeControl";
			gateControl.DisplayMode = eDisplayMode.Single;
			gateControl.HideGateControls = true;
			gateControl.ShowGateControl = false;
			gateControl.Location = new Point(12, 12);

			acqControl = new AL8xGTAcqControl();
			acqControl.ConfigNodeName = "AcqControl";

			pnlMiscControls = new Panel();
			pnlMiscControls.Size = new Size(160, 204);
			Place(new Label(), "Encoder", 0, 3, 52);
			tbEncoderPosition = Place(new TextBox(), "", 54, 0, 104);
			Place(new Label(), "Temp", 0, 27, 52);
			tbTemp = Place(new TextBox(), "", 54, 24, 104);
			tbEncoderPosition.ReadOnly = tbTemp.ReadOnly = true;
			cbEnable = Place(new CheckBox(), "Enabled", 0, 48, 72);
			cbEnable.CheckedChanged += new EventHandler(cbEnable_CheckedChanged);
			cbChan = Place(new CheckBox(), "2 Channels", 72, 48, 88);
			cbChan.CheckedChanged += new EventHandler(cbChan_CheckedChanged);
			bOpenFFT = Place(new Button(), "FFT", 0, 72, 76);
			bOpenFFT.Click += new EventHandler(bOpenFFT_Click);
			Place(new Button(), "Results", 80, 72, 76).Click += new EventHandler(bOpenResults_Click);
			cbExtClock = Place(new CheckBox(), "External 10 MHz Clock", 0, 128, 158);
			cbExtClock.CheckedChanged += new EventHandler(cbExtClock_CheckedChanged);
			cbExtClock.Visible = false;
			lDispMode = Place(new Label(), "Display", 0, 155, 52);
			cbMode = Place(new ComboBox(), "", 54, 152, 104);
			cbMode.Items.AddRange(new object[] { "Single", "All Same", "All Own" });
			cbMode.SelectedIndexChanged += new EventHandler(cbMode_SelectedIndexChanged);
			lDisChan = Place(new Label(), "Channel", 0, 181, 52);
			cbChannel = Place(new ComboBox(), "", 54, 178, 104);
			cbChannel.Items.AddRange(new object[] { "A", "B" });
			cbChannel.SelectedIndexChanged += new EventHandler(cbChannel_SelectedIndexChanged);
			cbMode.DropDownStyle = cbChannel.DropDownStyle = ComboBoxStyle.DropDownList;

			Controls.Add(gateControl);
			Controls.Add(acqControl);
			Controls.Add(pnlMiscControls);
			cbEnable.Checked = true;
			Name = "Acq8xGTBoardControl";
			Size = new Size(760, 732);
			Resize += new EventHandler(Acq8xGTBoardControl_Resize);
			DoSizing();
			ResumeLayout(false);
		}

		/// <summary>
		/// Sets the control's text and bounds, then adds it to the panel. Height is 24 for buttons,
		/// 16 for labels and 20 for anything else. The control comes back with the type that was
		/// passed in, so callers can keep it and wire its events in one statement.
		/// </summary>
		T Place<T>(T c, string text, int x, int y, int w) where T : Control
		{
			c.Text = text;
			c.SetBounds(x, y, w, c is Button ? 24 : c is Label ? 16 : 20);
			pnlMiscControls.Controls.Add(c);
			return c;
		}

		private void Acq8xGTBoardControl_Resize(object sender, EventArgs e)
		{
			DoSizing();
		}

		/// <summary>
		/// Pins acqControl and the panel to the bottom with a 12 px margin, and places the panel 6
		/// px right of acqControl. The scope fills the width and the height above the higher of the
		/// two. Example: Height 732 and a 204 px panel put the panel top at 516. When
		/// LockingPersist is set, only visibility is updated.
		/// </summary>
		private void DoSizing()
		{
			acqControl.Visible = !_hideControls;
			pnlMiscControls.Visible = !_hideControls;
			if (gateControl.LockingPersist) return;
			acqControl.Location = new Point(12, Height - 12 - acqControl.Height);
			pnlMiscControls.Location = new Point(acqControl.Right + 6, Height - 12 - pnlMiscControls.Height);
			gateControl.Width = Width - 12 - 12;
			gateControl.Height = _hideControls ? Height - 12 - 12 - 10 : Math.Min(acqControl.Top, pnlMiscControls.Top) - 12 - 12;
		}
		#endregion

		#region Properties
		public IBoard Board
		{
			// Each get wraps the current board in a new AL8xGTBoard.
			get { return new AL8xGTBoard(board); }
			set
			{
				// A value that is not an AL8xGTBoard is ignored, and the previous board stays.
				AL8xGTBoard b = value as AL8xGTBoard;
				if (b != null)
				{
					board = (AL8xGT)b.Board;
					NewBoardSetup();
				}
			}
		}

		/// <summary>
		/// Shows the external 10 MHz clock option; set when the controller uses an external clock.
		/// </summary>
		public bool ShowExternalTrigger
		{
			get { return showExternalTrigger; }
			set { showExternalTrigger = value; cbExtClock.Visible = value; }
		}

		public int FreeRunSleep
		{
			get { return freeRunSleep; }
			set { freeRunSleep = value; }
		}

		public bool BoardEnabled
		{
			get { return boardEnabled; }
			set { SetEnable(value); }
		}

		public bool SaveWaveforms
		{
			get
			{
				// Returns false if the Absolute gate or its settings cannot be read.
				try { return gateControl.GateTree.GetGate("Absolute").CollectionSettings.CollectWF; }
				catch { return false; }
			}
		}

		public AcqParams_AL8xGT AcqParams { get { return ap; } }
		public ALGateScopeControl GateControl { get { return gateControl; } }
		public IAcqControl AcqControl { get { return acqControl; } }
		public bool IsFreeRunning { get { return CollectingFreeRunning; } }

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

		public bool HideGateControls
		{
			get { return gateControl.HideGateControls; }
			set { gateControl.HideGateControls = value; }
		}

		public bool HideControls
		{
			get { return _hideControls; }
			set
			{
				_hideControls = value;
				DoSizing();
				Refresh();
			}
		}
		#endregion

		#region Collection
		/// <summary>
		/// acqControl must be initialised before AcqParams is read. A status thread is started only
		/// if none is alive, so a board swap reuses the existing thread, which reads the board
		/// field on every poll.
		/// </summary>
		private void NewBoardSetup()
		{
			acqControl.Init(board);
			ap = (AcqParams_AL8xGT)acqControl.AcqParams;
			MyName = board.BoardType + " SN:" + board.SerialNumber;
			gateControl.BoardInfo = MyName;
			if (StatusThread == null || !StatusThread.IsAlive)
				StatusThread = StartThread(CollectStatus, "Status");
		}

		/// <summary>
		/// Background threads at the lowest priority, so they do not keep the process alive.
		/// </summary>
		private Thread StartThread(ThreadStart body, string what)
		{
			Thread t = new Thread(body);
			t.Name = MyName + " " + what;
			t.Priority = ThreadPriority.Lowest;
			t.IsBackground = true;
			t.Start();
			return t;
		}

		private AcqParams_AL8xGT BuildParams()
		{
			// A clone, so gates added here do not touch the acquisition control's own parameters.
			AcqParams_AL8xGT p = (AcqParams_AL8xGT)acqControl.AcqParams.Clone();
			ALGateTree tree = gateControl.GateTree;
			// Time values are built in microseconds, hence seconds × 1e6.
			Time scopeStart = new Time((double)gateControl.scope.ScopeDisplayStartTimeInSeconds * 1e6);
			foreach (string name in tree.GetAllGateNames())
			{
				if (name == "Absolute")
				{
					ALGate abs = tree.GetGate(name);
					if (CollectFreeRunning)		// free running collects what the scope shows
						p.AddGate("ABS", scopeStart, new Time((double)gateControl.scope.ScopeDisplayLengthInSeconds * 1e6), 0, "ABS", eEdgeMode.Rising, 0, false);
					else
						p.AddGate("ABS", new Time((double)abs.AbsoluteStartInSeconds * 1e6), new Time((double)abs.LengthInSeconds * 1e6), 0, "ABS", eEdgeMode.Rising, 0, false);
					continue;
				}
				ALGateTreeNode g = tree.GetGateTreeNode(name);
				Time start = new Time((double)g.StartInSeconds * 1e6);
				Time length = new Time((double)g.LengthInSeconds * 1e6);
				// The threshold is the gate's voltage as a fraction of half the InputRange.V of
				// its channel. Channel 0 uses ChanParams[0] and every other channel uses
				// ChanParams[1]. Example: 0.15 on a range of 1 gives 0.3.
				double thresh = (double)g.ThresholdVoltage / (p.ChanParams[g.Channel == 0 ? 0 : 1].InputRange.V / 2);
				string follows = g.FollowedGateName;
				// Gates that follow Absolute are renamed to follow ABS. In free-running mode ABS
				// starts at the scope's display start. The child therefore gains the Absolute
				// start minus that display start, which keeps it at the same time. Example:
				// Absolute at 1 µs and the scope at 0 add 1 µs.
				if (follows == "Absolute")
				{
					follows = "ABS";
					if (CollectFreeRunning)
						start += new Time((double)tree.GetGate(g.FollowedGateName).AbsoluteStartInSeconds * 1e6) - scopeStart;
				}
				// Gates with children take their edge from the peak mode and never use an absolute
				// threshold. Leaf gates always pass Rising together with their AbsoluteThreshold.
				if (g.NumberOfChildren > 0)
					p.AddGate(name, start, length, thresh, follows, g.PeakMode == ALPeakMode.RisingEdgeCrossing ? eEdgeMode.Rising : eEdgeMode.Falling, g.Channel, false);
				else
					p.AddGate(name, start, length, thresh, follows, eEdgeMode.Rising, g.Channel, g.AbsoluteThreshold);
			}
			if (freeRunSoftwareTrigger)
				p.TriggerMode = nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software;
			return p;
		}

		/// <summary>
		/// Lists the "gate:suffix" names of the values a collection produces, or an empty array
		/// when the board is disabled. Absolute gives WF:WF only when it collects waveforms.
		/// Edge-crossing gates give one TOF entry each. Other gates give one entry per enabled
		/// flag.
		/// </summary>
		public string[] ScanNames()
		{
			List<string> names = new List<string>();
			if (!boardEnabled)
				return names.ToArray();
			string[] suffixes = { "APA", "TOFAP", "PPA", "TOFPP", "NPA", "TOFNP", "TOFRE", "TOFFE", "THAP", "THNP", "THPP", "THFE", "THRE" };
			foreach (string name in gateControl.GateTree.GetAllGateNames())
			{
				ALGate gate = gateControl.GateTree.GetGate(name);
				ALGateCollectionSettings c = gate.CollectionSettings;
				if (name == "Absolute")
				{
					if (c.CollectWF) names.Add("WF:WF");
				}
				else if (gate.PeakMode == ALPeakMode.FallingEdgeCrossing || gate.PeakMode == ALPeakMode.RisingEdgeCrossing)
					names.Add(name + ":TOF");
				else
				{
					// Paired with suffixes by index, so both arrays must keep the same order and
					// the same 13 entries.
					bool[] collect = { c.CollectAbsolutePeak, c.CollectAbsoluteTOF, c.CollectPositivePeak, c.CollectPositiveTOF,
						c.CollectNegativePeak, c.CollectNegativeTOF, c.CollectTOFRisingEdge, c.CollectTOFFallingEdge,
						c.CollectThicknessAbsoluteTOF, c.CollectThicknessNegativeTOF, c.CollectThicknessPositiveTOF,
						c.CollectThicknessTOFFallingEdge, c.CollectThicknessTOFRisingEdge };
					for (int i = 0; i < suffixes.Length; i++)
						if (collect[i]) names.Add(name + ":" + suffixes[i]);
				}
			}
			return names.ToArray();
		}

		public void CollectAndDisplay()
		{
			// Returns at once when the board is disabled or a collection is already running.
			if (!boardEnabled || Collecting)
				return;
			try
			{
				Collecting = true;
				AcqParams_AL8xGT p = BuildParams();
				// The lock keeps a collection from overlapping a clock switch in
				// cbExtClock_CheckedChanged.
				lock (board)
				{
					try
					{
						// Each result is first raised to listeners and then displayed.
						foreach (AcqResult r in board.CollectAcquisition(p, 1))
						{
							FireeventFreeRunResult(r);
							DisplayWaveform(r);
						}
						gateControl.scope.DiagText = "";
					}
					catch (exDMATimeout)
					{
						// Errors are shown as scope text and not rethrown. The finally block still
						// clears Collecting.
						gateControl.scope.DiagText = "Timeout";
						gateControl.scope.Invalidate();
					}
					catch (Exception)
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

		public void StartFreeRunningCollect()
		{
			// Any previous free-running thread is aborted before the new one starts.
			if (FreeRunningThread != null)
				FreeRunningThread.Abort();
			CollectFreeRunning = true;
			Collecting = false;
			FreeRunningThread = StartThread(FreeRunningCollect, "FreeRunning");
		}

		public void StopFreeRunningCollect()
		{
			CollectFreeRunning = false;
		}

		/// <summary>
		/// The loop ends when CollectFreeRunning is cleared by StopFreeRunningCollect, by Dispose,
		/// or after a pass that finds the board disabled. Exceptions are raised through
		/// eventFreeRunError, and the loop continues.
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
					if (!boardEnabled)
						CollectFreeRunning = false;
				}
				catch (Exception e)
				{
					FireeventFreeRunError(e.ToString());
				}
			}
			Collecting = false;
			CollectingFreeRunning = false;
		}

		private void CollectStatus()
		{
			// Polls every 500 ms while collectStatus is set. Read errors are ignored, and the next
			// poll tries again.
			while (collectStatus)
			{
				try
				{
					if (boardEnabled)
					{
						SetText(tbEncoderPosition, string.Format("{0:f3} cnts", board.EncCount));
						SetText(tbTemp, string.Format("{0:f0} deg C", board.board.ADCTemperature));
					}
				}
				catch
				{
				}
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Off the UI thread, Invoke re-runs this method on the text box's thread and blocks until
		/// that has happened.
		/// </summary>
		private void SetText(TextBox tb, string s)
		{
			if (tb.InvokeRequired)
				tb.Invoke(new delegateSetText(SetText), new object[] { tb, s });
			else
				tb.Text = s;
		}
		#endregion

		#region Display
		public void DisplayWaveform(AcqResult r)
		{
			for (int i = 0; i < r.Waveforms.Length; i++)
			{
				decimal range = (decimal)r.ap.ChanParams[i].InputRange.V;
				// Converts the start offset in samples to seconds using the rate in mHz. Example:
				// 200 samples at 1e11 mHz gives 1000 × 200 / 1e11 = 2e-6 s.
				decimal start = 1000M * r.Waveforms[i].WaveformDataStartFromTrigger / r.ap.SampleRate.mHz_long;
				// Each waveform index gets its own range, and Waveforms.Length tells the scope how
				// many channels there are.
				gateControl.scope.SetVoltageRange(i, r.Waveforms.Length, range);
				ALWaveform wf = new ALWaveform(r.Waveforms[i].Data, start, range, (decimal)r.ap.SampleRate.Hz);
				gateControl.SetWaveform(i, r.Waveforms.Length, wf);
				SetGateResults(wf, r, i);
			}
		}

		/// <summary>
		/// Shows only the first waveform and the first follower. Start and TOF are sample counts
		/// divided by rateHz. TOF has the follower's Offset subtracted, and when nothing is found,
		/// 0 is passed for both edges.
		/// </summary>
		public void DisplayWaveformHW(nsNorriRix.nsHardware.Result r)
		{
			nsNorriRix.nsHardware.AcqParams_AL8xGT hap = (nsNorriRix.nsHardware.AcqParams_AL8xGT)r.ap;
			decimal range = hap.ChanParams[0].InputRange / 1000M;
			decimal rateHz = r.SampleRate * 1000000M;
			gateControl.scope.ScopeVoltageRange = range;
			gateControl.SetWaveform(0, 1, new ALWaveform(r.Waveforms[0].Data, r.Waveforms[0].WaveformDataStartFromTrigger / rateHz, range, rateHz));
			nsNorriRix.nsHardware.HWFollowerResult f = r.Followers[0];
			decimal tof = f.Found ? (f.TOF - hap.Processing.Followers[0].Offset) / rateHz : 0M;
			gateControl.GateTree.SetResultFSF("FSF", f.Found, tof, f.Found, tof);
		}

		/// <summary>
		/// Handles only the results for the given channel. Peak samples become volts and sample
		/// times become gate-relative times. Any exception, such as an unknown gate name in Tof, is
		/// swallowed so that display errors do not reach the collector.
		/// </summary>
		private void SetGateResults(ALWaveform wf, AcqResult r, int channel)
		{
			try
			{
				ALGateTree tree = gateControl.GateTree;
				// Followers first: the gates that follow them are placed by their results.
				foreach (GateResultElement g in r.GateResults)
					if (g != null && g.Follower && g.Channel == channel)
						tree.SetResultFSF(g.Name, g.REF, Tof(wf, g.TRE, g.Name), g.FEF, Tof(wf, g.TFE, g.Name));
				foreach (GateResultElement g in r.GateResults)
					if (g != null && !g.Follower && g.Channel == channel)
						tree.SetResult(g.Name, wf.ConvertSampleToVoltage(g.PPA), wf.ConvertSampleToVoltage(g.NPA),
							g.PPF, Tof(wf, g.TPP, g.Name), g.NPF, Tof(wf, g.TNP, g.Name),
							g.REF, Tof(wf, g.TRE, g.Name), g.FEF, Tof(wf, g.TFE, g.Name));
				ALGate selected = tree.SelectedGate;
				// Ghosted display when the selected gate uses an absolute threshold.
				gateControl.scope.ScopeMode = selected != null && selected.AbsoluteThreshold ? ALWaveformDisplayMode.Ghosted : ALWaveformDisplayMode.Normal;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Time of a result sample, measured from the start of its gate.</summary>
		private decimal Tof(ALWaveform wf, int sample, string gateName)
		{
			// Throws if gateName is not in the tree. The false argument is passed through
			// unchanged.
			return wf.ConvertSampleToTime(sample, false) - gateControl.GateTree.GetGate(gateName).AbsoluteStartInSeconds;
		}
		#endregion

		#region Event Handlers
		private void bOpenFFT_Click(object sender, EventArgs e)
		{
			if (eventOpenFFT != null) eventOpenFFT(this);
		}

		private void bOpenResults_Click(object sender, EventArgs e)
		{
			if (eventOpenResults != null) eventOpenResults(this);
		}

		private void cbEnable_CheckedChanged(object sender, EventArgs e)
		{
			SetEnable(cbEnable.Checked);
		}

		/// <summary>
		/// Setting cbEnable.Checked to a new value raises CheckedChanged, which calls this method
		/// once more. The box already matches on that call, so the recursion stops, but
		/// eventBoardEnabledChanged fires twice.
		/// </summary>
		private void SetEnable(bool enable)
		{
			boardEnabled = enable;
			cbEnable.Checked = enable;
			gateControl.Enabled = enable;
			acqControl.Enabled = enable;
			bOpenFFT.Enabled = enable;
			if (eventBoardEnabledChanged != null) eventBoardEnabledChanged();
		}

		private void cbChan_CheckedChanged(object sender, EventArgs e)
		{
			board.SetNumChannels(cbChan.Checked ? 2 : 1);
			// Passes true in one-channel mode.
			acqControl.UpdateSampleRates(!cbChan.Checked);
		}

		private void cbExtClock_CheckedChanged(object sender, EventArgs e)
		{
			// Locked so the clock never switches during a CollectAndDisplay.
			lock (board)
			{
				if (cbExtClock.Checked)
					board.UseExternal10MHz();
				else
					board.UseInternalClock();
			}
		}

		private void cbMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The index is cast straight to eDisplayMode, so the item order must match the enum.
			gateControl.DisplayMode = (eDisplayMode)cbMode.SelectedIndex;
		}

		private void cbChannel_SelectedIndexChanged(object sender, EventArgs e)
		{
			gateControl.SetDisplayChannel(cbChannel.SelectedIndex);
		}

		private void FireeventFreeRunResult(AcqResult r)
		{
			if (eventFreeRunResult != null) eventFreeRunResult(r);
		}

		private void FireeventFreeRunError(string error)
		{
			if (eventFreeRunError != null) eventFreeRunError(error);
		}

		public void TurnOnOffOtherControls(bool On)
		{
			cbChan.Visible = On;
			lDisChan.Visible = On;
			cbChannel.Visible = On;
			lDispMode.Visible = On;
			cbMode.Visible = On;
		}
		#endregion

		#region IXML Members
		public string ToXML()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("BoardControl");
			doc.AppendChild(root);
			XmlDocument child = new XmlDocument();
			child.LoadXml(acqControl.ToXML());
			// The booleans are written as "True" or "False", which bool.Parse reads back in Read.
			root.InnerXml += "<AcqControl>" + child.OuterXml + "</AcqControl>"
				+ "<GateControl>" + gateControl.ToXML() + "</GateControl>"
				+ "<Enabled>" + BoardEnabled + "</Enabled>"
				+ "<HideControls>" + _hideControls + "</HideControls>"
				+ "<TwoChannelMode>" + cbChan.Checked + "</TwoChannelMode>"
				+ "<ExternalClock>" + cbExtClock.Checked + "</ExternalClock>"
				+ "<DisplayMode>" + cbMode.SelectedIndex + "</DisplayMode>"
				+ "<DisplayChannel>" + cbChannel.SelectedIndex + "</DisplayChannel>";
			return doc.OuterXml;
		}

		public void FromXML(string Xml)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, no external entities or DTDs are fetched.
			doc.XmlResolver = null;
			doc.LoadXml(Xml);
			XmlNode root = doc.SelectSingleNode("BoardControl");
			// The channel mode first: it resets the sample rates that the acquisition settings pick from.
			cbChan.Checked = Read(root, "TwoChannelMode", false);
			// Throws if the AcqControl or GateControl node is missing. Every other value falls
			// back to a default.
			acqControl.FromXML(root.SelectSingleNode("AcqControl").InnerXml);
			gateControl.FromXML(root.SelectSingleNode("GateControl").InnerXml);
			BoardEnabled = Read(root, "Enabled", true);
			HideControls = Read(root, "HideControls", false);
			// The clock is restored only when ShowExternalTrigger was set before this call.
			if (showExternalTrigger)
				cbExtClock.Checked = Read(root, "ExternalClock", false);
			try { cbMode.SelectedIndex = int.Parse(root.SelectSingleNode("DisplayMode").InnerText); } catch { }
			try { cbChannel.SelectedIndex = int.Parse(root.SelectSingleNode("DisplayChannel").InnerText); } catch { }
		}

		private static bool Read(XmlNode root, string name, bool def)
		{
			// Returns def when the node is missing or its text is not a boolean.
			try { return bool.Parse(root.SelectSingleNode(name).InnerText); }
			catch { return def; }
		}
		#endregion

		#region IEncoder Members
		public int CurrentCount { get { return board.EncCount; } }

		public int LowerLimit
		{
			// ap stays null until a board is set, so the limits read 0 until then. The setters
			// write to acqControl's numeric inputs, not to ap.
			get { return ap != null ? ap.EncTrigger.LowerLimitPosition : 0; }
			set { acqControl.nLowerLimit.Value = value; }
		}

		public int UpperLimit
		{
			get { return ap != null ? ap.EncTrigger.UpperLimitPosition : 0; }
			set { acqControl.nUpperLimit.Value = value; }
		}

		public int Increment
		{
			get { return ap != null ? ap.EncTrigger.Increment : 0; }
			set { acqControl.nInc.Value = value; }
		}

		public void ClearCounter()
		{
			board.ClearEncCount();
		}
		#endregion
	}
}
