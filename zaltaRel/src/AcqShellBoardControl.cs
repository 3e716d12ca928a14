/*
 * Hosts one acquisition board in a WinForms panel, with a gate-and-scope view on top and the
 * acquisition settings and a strip of smaller controls below. Init or the Board setter attaches an
 * ALShell, names the control after it and starts a background thread that polls the encoder count
 * and ADC temperature every 500 ms. Each collection clones the acquisition settings, adds one
 * hardware gate for each gate in the gate tree, runs the acquisition while holding a lock on the
 * board, raises the result event, and then draws the waveforms and gate readings back onto the
 * scope. Free running repeats that cycle on a low-priority background thread until it is stopped
 * or the board is disabled. ToXML and FromXML save and restore the settings.
 */
namespace zaltaRel
{
    using nsNorriRix.nsAPI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    
    /// <summary>
    /// Implements the board-control, encoder and XML interfaces over one ALShell. The board field
    /// is null until Init or the Board setter runs, and every member that touches it (collection,
    /// status polling, channel toggling, encoder access) expects one of those to have run first.
    /// </summary>
    public class AcqShellBoardControl : UserControl, IFormInterface, IBoardControl, IEncoder, IXML
    {
        private Label label1;
        private TextBox tbEncoderPosition;
        private System.Windows.Forms.Timer WaveformUpdateTimer;
        private Button bOpenFFT;
        private CheckBox cbEnable;
        private Button bOpenResults;
        private Label lDisChan;
        private ComboBox cbChannel;
        private ComboBox cbMode;
        private Label lDispMode;
        private CheckBox cbChan;
        private RadioButton rbSquare;
        private RadioButton rbTriangle;
        private RadioButton rbSine;
        private Label label2;
        public ComboBox cbAmp;
        private Label label20;
        public ComboBox cbFreq;
        private Label label3;
        private NumericUpDown nupdBurst;
        private Label label4;
        private NumericUpDown nupdNoise;
        private IContainer components;
        /// <summary>
        /// Backing delegates for the public events. The Fire methods below invoke each one only
        /// when at least one handler is attached.
        /// </summary>
        private delegateOpenFFT openFFTHandler;
        private delegateOpenResult openResultsHandler;
        private delegateFreeRunResult freeRunResultHandler;
        private delegateFreeRunError freeRunErrorHandler;
        private MethodInvoker boardEnabledChangedHandler;
        public string myName;
        /// <summary>
        /// Gates DisplayWaveform and DisplayWaveformHW. The waveform timer's tick sets it back to
        /// true; UpdateScope, used by CollectAndDisplay, draws without checking it.
        /// </summary>
        private bool OkToUpdateWaveform = true;
        public ALGateScopeControl gateControl;
        private ALShell board;
        private AcqParams_ALShell ap;
        /// <summary>
        /// Request flag for free running. StartFreeRunningCollect sets it and
        /// StopFreeRunningCollect, Dispose or a disabled board clear it. The loop in
        /// FreeRunningCollect tests it once per cycle, so clearing it only ends the loop after the
        /// current collect and sleep finish.
        /// </summary>
        private bool CollectFreeRunning;
        /// <summary>
        /// True while the free-running thread is inside its loop. IsFreeRunning reports this flag,
        /// not the request flag above, so it stays true until the thread has stopped the board.
        /// </summary>
        private bool CollectingFreeRunning;
        /// <summary>
        /// Re-entry guard for CollectAndDisplay. A call that arrives while another collect is in
        /// progress returns at once and does nothing.
        /// </summary>
        private bool Collecting;
        private Thread FreeRunningThread;
        /// <summary>
        /// Loop condition for the status thread. Dispose clears it so that CollectStatus ends after
        /// its current 500 ms sleep.
        /// </summary>
        private bool collectStatus = true;
        private Thread StatusThread;
        private ALShellAcqControl acqControl;
        private Label lblCopyRight;
        private Panel pnlMiscControls;
        private bool boardEnabled = true;
        /// <summary>
        /// Last ADC temperature read by the status thread. It is written from that background
        /// thread, so a reader on the UI thread sees a value up to about half a second old.
        /// </summary>
        public int ADCTemp;
        /// <summary>
        /// When true, BuildParams switches the trigger mode of the built parameters to software
        /// triggering.
        /// </summary>
        private bool freeRunSoftwareTrigger = false;
        /// <summary>
        /// Pause in milliseconds between free-running collects. The default of 50 gives at most
        /// about 20 cycles a second, fewer when a collect itself takes time.
        /// </summary>
        private int freeRunSleep = 50;
        /// <summary>
        /// Switches CollectAndDisplay from one full acquisition per call to starting collection
        /// once and then only reading results on later calls.
        /// </summary>
        public bool diagUseSingleStartCollection = false;
        /// <summary>
        /// Records that the single-start path has already started collection. FreeRunningCollect
        /// resets it on exit, so the next run builds parameters and starts collection again.
        /// </summary>
        private bool diagAlreadyStartCollected = false;
        private bool _hideControls = false;

        /// <summary>
        /// Each add and remove accessor in this file is marked Synchronized, which locks on this
        /// control instance, so handlers can be attached or detached from several threads without
        /// losing updates to the multicast delegate.
        /// </summary>
        public event delegateOpenFFT eventOpenFFT {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.openFFTHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.openFFTHandler -= value;
            }
        }
        public event delegateOpenResult eventOpenResults {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.openResultsHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.openResultsHandler -= value;
            }
        }
        public event delegateFreeRunResult eventFreeRunResult {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.freeRunResultHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.freeRunResultHandler -= value;
            }
        }
        public event delegateFreeRunError eventFreeRunError {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.freeRunErrorHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.freeRunErrorHandler -= value;
            }
        }

        /// <summary>
        /// Raised by FreeRunningCollect with the text of an exception that escaped one cycle. It
        /// runs on the free-running thread, not on the UI thread.
        /// </summary>
        private void FireeventFreeRunError(string error)
        {
            if (this.freeRunErrorHandler != null)
            {
                this.freeRunErrorHandler(error);
            }
        }

        public event MethodInvoker eventBoardEnabledChanged {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.boardEnabledChangedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.boardEnabledChangedHandler -= value;
            }
        }
        
        /// <summary>
        /// Waveform settings that the radio buttons, combo boxes and numeric controls write into.
        /// BuildParams copies them into each parameter set through the WFParams_ALShell copy
        /// constructor.
        /// </summary>
        private WFParams_ALShell wfp = new WFParams_ALShell();

        /// <summary>
        /// Builds the default gate tree: the Absolute gate starts at 1 µs and is 10 µs long, FSF
        /// hangs under Absolute using rising-edge crossing, and Data1 and Data2 hang under FSF in
        /// data mode. Setting both combo box indexes to 0 fires their change handlers, which select
        /// display channel 0 and single display mode. The channel and mode controls are hidden
        /// until TurnOnOffOtherControls(true) is called.
        /// </summary>
        public AcqShellBoardControl()
        {
            InitializeComponent();
            ALGate gate = gateControl.scope.GateTree.GetGate("Absolute");
            gate.AbsoluteStartInSeconds = 0.000001M;
            gate.LengthInSeconds = 0.000010M;
            gate.GateColor = Color.Maroon;
            ALGateSettings settings = new ALGateSettings(0.000001M, 0.000001M, 0.15M, false, ALPeakMode.RisingEdgeCrossing, 0);
            gateControl.GateTree.AddGate(settings, "FSF", "Absolute", Color.Yellow);
            settings = new ALGateSettings(0.000016M, 0.000009M, 0.10M, false, ALPeakMode.Data, 0);
            gateControl.GateTree.AddGate(settings, "Data1", "FSF", Color.Tomato);
            settings = new ALGateSettings(0.000006M, 0.000009M, 0.10M, false, ALPeakMode.Data, 0);
            gateControl.GateTree.AddGate(settings, "Data2", "FSF", Color.Blue);
            cbChannel.SelectedIndex = 0;
            cbMode.SelectedIndex = 0;
            this.TurnOnOffOtherControls(false);
        }

        /// <summary>
        /// Both loop flags are cleared before anything else so that the status and free-running
        /// loops end on their next check. The status thread is also aborted here, with any
        /// exception from the abort ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.collectStatus = false;
            this.CollectFreeRunning = false;
            if (disposing)
            {
                if (this.StatusThread != null)
                {
                    try
                    {
                        this.StatusThread.Abort();
                    }
                    catch
                    {
                    }
                }
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the live settings object rather than a copy, so changes made through it show up
        /// in the next BuildParams.
        /// </summary>
        public WFParams_ALShell WaveformSettings
        {
            get
            {
                return this.wfp;
            }
        }

        public int FreeRunSleep
        {
            get
            {
                return this.freeRunSleep;
            }
            set
            {
                this.freeRunSleep = value;
            }
        }

        public bool IsFreeRunning
        {
            get
            {
                return this.CollectingFreeRunning;
            }
        }

        public string MyName
        {
            get
            {
                return this.myName;
            }
            set
            {
                this.myName = value;
            }
        }

        /// <summary>
        /// Creates the board object for the given board number and then runs NewBoardSetup, which
        /// starts the status thread. Calling it again replaces that thread.
        /// </summary>
        public void Init(int BoardNumber)
        {
            this.board = new ALShell(BoardNumber, 2);
            this.NewBoardSetup();
        }

        /// <summary>
        /// The getter wraps the current board in a new ALShellBoard on each call. The setter
        /// ignores any value that is not an ALShellBoard, so a null or foreign board leaves the
        /// current board and its status thread in place.
        /// </summary>
        public IBoard Board
        {
            get
            {
                return new ALShellBoard(this.board);
            }
            set
            {
                ALShellBoard board = value as ALShellBoard;
                if (board != null)
                {
                    this.board = (ALShell)board.Board;
                    this.NewBoardSetup();
                }
            }
        }

        /// <summary>
        /// The setter goes through SetEnable, which also syncs the check box, enables or disables
        /// the child controls and raises eventBoardEnabledChanged, even when the value has not
        /// changed.
        /// </summary>
        public bool BoardEnabled
        {
            get
            {
                return this.boardEnabled;
            }
            set
            {
                this.SetEnable(value);
            }
        }

        /// <summary>
        /// Reports whether the Absolute gate collects waveforms. Any exception while reading the
        /// gate, such as when no gate of that name exists, yields false.
        /// </summary>
        public bool SaveWaveforms
        {
            get
            {
                bool flag;
                try
                {
                    flag = this.gateControl.GateTree.GetGate("Absolute").CollectionSettings.CollectWF;
                }
                catch
                {
                    flag = false;
                }
                return flag;
            }
        }

        /// <summary>
        /// The parameter set built by the last BuildParams call, or null before the first collect.
        /// </summary>
        public AcqParams_ALShell AcqParams
        {
            get
            {
                return this.ap;
            }
        }

        public ALGateScopeControl GateControl
        {
            get
            {
                return this.gateControl;
            }
        }

        public IAcqControl AcqControl
        {
            get
            {
                return this.acqControl;
            }
        }

        /// <summary>
        /// Any earlier free-running thread is aborted before a new one starts. Collecting is
        /// cleared first so that the first CollectAndDisplay on the new thread is not turned away
        /// by a guard left set by the aborted run. The thread is a background thread, so it does
        /// not keep the process alive.
        /// </summary>
        public void StartFreeRunningCollect()
        {
            if (this.FreeRunningThread != null)
            {
                this.FreeRunningThread.Abort();
            }
            this.CollectFreeRunning = true;
            this.Collecting = false;
            this.FreeRunningThread = new Thread(new ThreadStart(this.FreeRunningCollect));
            this.FreeRunningThread.Name = this.MyName + " FreeRunning";
            this.FreeRunningThread.Priority = ThreadPriority.Lowest;
            this.FreeRunningThread.IsBackground = true;
            this.FreeRunningThread.Start();
        }

        /// <summary>
        /// Only raises the stop request. The thread stops the board and clears its own flags when
        /// it leaves its loop.
        /// </summary>
        public void StopFreeRunningCollect()
        {
            this.CollectFreeRunning = false;
        }

        /// <summary>
        /// Lists one "gate:measurement" key for each result that a scan would produce, or an empty
        /// array when the board is disabled. For example, with only CollectWF set on Absolute, FSF
        /// in rising-edge mode and Data1 collecting the positive peak and its TOF, the result is
        /// WF:WF, FSF:TOF, Data1:PPA, Data1:TOFPP.
        /// </summary>
        public string[] ScanNames()
        {
            if (this.boardEnabled)
            {
                List<string> list = new List<string>();
                string[] allGateNames = this.GateControl.GateTree.GetAllGateNames();
                int num = allGateNames.Length - 1;
                for (int i = 0; i <= num; i++)
                {
                    string name = allGateNames[i];
                    ALGate gate = this.GateControl.GateTree.GetGate(name);
                    // The Absolute gate contributes at most the waveform key and none of its peak
                    // or TOF flags are read.
                    if (name == "Absolute")
                    {
                        if (gate.CollectionSettings.CollectWF)
                        {
                            list.Add("WF:WF");
                        }
                        continue;
                    }
                    // An edge-crossing gate always contributes exactly one TOF key, and its
                    // individual collection flags are skipped.
                    if ((gate.PeakMode == ALPeakMode.FallingEdgeCrossing) || (gate.PeakMode == ALPeakMode.RisingEdgeCrossing))
                    {
                        list.Add(name + ":TOF");
                        continue;
                    }
                    // For any other gate, each enabled flag adds its own key, in the fixed order
                    // written below.
                    if (gate.CollectionSettings.CollectAbsolutePeak)
                    {
                        list.Add(name + ":APA");
                    }
                    if (gate.CollectionSettings.CollectAbsoluteTOF)
                    {
                        list.Add(name + ":TOFAP");
                    }
                    if (gate.CollectionSettings.CollectPositivePeak)
                    {
                        list.Add(name + ":PPA");
                    }
                    if (gate.CollectionSettings.CollectPositiveTOF)
                    {
                        list.Add( name + ":TOFPP");
                    }
                    if (gate.CollectionSettings.CollectNegativePeak)
                    {
                        list.Add(name + ":NPA");
                    }
                    if (gate.CollectionSettings.CollectNegativeTOF)
                    {
                        list.Add(name + ":TOFNP");
                    }
                    if (gate.CollectionSettings.CollectTOFRisingEdge)
                    {
                        list.Add(name + ":TOFRE");
                    }
                    if (gate.CollectionSettings.CollectTOFFallingEdge)
                    {
                        list.Add(name + ":TOFFE");
                    }
                    if (gate.CollectionSettings.CollectThicknessAbsoluteTOF)
                    {
                        list.Add(name + ":THAP");
                    }
                    if (gate.CollectionSettings.CollectThicknessNegativeTOF)
                    {
                        list.Add(name + ":THNP");
                    }
                    if (gate.CollectionSettings.CollectThicknessPositiveTOF)
                    {
                        list.Add(name + ":THPP");
                    }
                    if (gate.CollectionSettings.CollectThicknessTOFFallingEdge)
                    {
                        list.Add(name + ":THFE");
                    }
                    if (gate.CollectionSettings.CollectThicknessTOFRisingEdge)
                    {
                        list.Add(name + ":THRE");
                    }
                }
                return list.ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// Draws every channel of a result onto the scope, unless waveform updates are currently
        /// blocked. It performs the same steps as the first part of UpdateScope without the debug
        /// text.
        /// </summary>
        public void DisplayWaveform(AcqResult r)
        {
            if (this.OkToUpdateWaveform)
            {
                ALWaveform alWF = null;
                decimal V;
                int num2 = r.Waveforms.Length - 1;
                for (int i = 0; i <= num2; i++)
                {
                    V = (decimal)r.ap.ChanParams[i].InputRange.V;
                    this.gateControl.scope.SetVoltageRange(i, (int)r.Waveforms.Length, V);
                    // Offset of the first stored sample from the trigger, scaled as 1000 ×
                    // WaveformDataStartFromTrigger / SampleRate.mHz_long. For example, a start of
                    // 500 with mHz_long of 100000 gives 1000 × 500 / 100000 = 5.
                    decimal startSample = 1000M * (decimal)r.Waveforms[i].WaveformDataStartFromTrigger / (decimal)r.ap.SampleRate.mHz_long;
                    alWF = new ALWaveform(r.Waveforms[i].Data, startSample, V, (decimal)r.ap.SampleRate.Hz);
                    this.gateControl.SetWaveform(i, (int)r.Waveforms.Length, alWF);
                    // Gate results are applied once per channel, and SetGateResults keeps only the
                    // entries whose channel matches i.
                    this.SetGateResults(alWF, r, i);
                }
            }
        }

        /// <summary>
        /// Shows the first waveform of a hardware-level result and places the FSF marker from its
        /// first follower. Only channel 0 is drawn, whatever the number of waveforms in the result.
        /// </summary>
        public void DisplayWaveformHW(nsNorriRix.nsHardware.Result r)
        {
            if (this.OkToUpdateWaveform)
            {
                nsNorriRix.nsHardware.AcqParams_ALShell ap = (nsNorriRix.nsHardware.AcqParams_ALShell)r.ap;
                // The input range is divided by 1000 before use. For example, an input range of
                // 2000 gives a scope range of 2.
                decimal vRange = ((decimal)((nsNorriRix.nsHardware.ChanParams)ap.ChanParams[0]).InputRange) / 1000M;
                // The sample rate is multiplied by 1,000,000, and the start offset is then the
                // start sample divided by that. For example, a rate of 100 gives 100,000,000, so a
                // start of 500 becomes 500 / 100,000,000 = 0.000005.
                decimal num2 = r.SampleRate * 1000000M;
                decimal startSample = ((decimal)r.Waveforms[0].WaveformDataStartFromTrigger) / num2;
                this.gateControl.scope.ScopeVoltageRange = vRange;
                ALWaveform wf = new ALWaveform(r.Waveforms[0].Data, startSample, vRange, num2);
                this.gateControl.SetWaveform(0, 1, wf);
                nsNorriRix.nsHardware.HWFollowerResult followerResult = r.Followers[0];
                if (followerResult.Found)
                {
                    // The follower TOF minus the configured offset of the first follower,
                    // converted with the same divisor. For example, a TOF of 1200, an offset of
                    // 200 and a divisor of 100,000,000 give 0.00001, which is shown for both the
                    // rising and the falling FSF edge.
                    int num = followerResult.TOF - ((nsNorriRix.nsHardware.AcqParams)ap).Processing.Followers[0].Offset;
                    decimal num4 = (decimal)num / num2;
                    this.gateControl.GateTree.SetResultFSF("FSF", true, num4, true, num4);
                }
                else
                {
                    // If no follower edge was found, both FSF edges are marked as not found at
                    // time zero.
                    this.gateControl.GateTree.SetResultFSF("FSF", false, 0M, false, 0M);
                }
            }
        }

        public bool FreeRunSoftwareTrigger
        {
            get
            {
                return this.freeRunSoftwareTrigger;
            }
            set
            {
                this.freeRunSoftwareTrigger = value;
            }
        }

        /// <summary>
        /// Points the acquisition controls at the new board, names this control after the board
        /// type and serial number, and restarts the status thread under that name. Any previous
        /// status thread is aborted first so that at most one such thread polls the board.
        /// </summary>
        private void NewBoardSetup()
        {
            this.acqControl.Init(this.board);
            this.MyName = this.board.BoardType + " SN:" + this.board.SerialNumber;
            this.GateControl.BoardInfo = this.MyName;
            if (this.StatusThread != null)
            {
                this.StatusThread.Abort();
            }
            this.StatusThread = new Thread(new ThreadStart(this.CollectStatus));
            this.StatusThread.Name = this.MyName + " Status";
            this.StatusThread.Priority = ThreadPriority.Lowest;
            this.StatusThread.IsBackground = true;
            this.StatusThread.Start();
        }

        /// <summary>
        /// Clones the settings from the acquisition controls and stores the clone in the ap field,
        /// so that the encoder-limit getters read the last built set. It then adds one hardware
        /// gate for each gate in the tree. Every time is converted from seconds to the Time unit by
        /// multiplying by 1,000,000, so 0.000016 s becomes 16.
        /// </summary>
        private AcqParams_ALShell BuildParams()
        {
            this.ap = (AcqParams_ALShell) this.acqControl.AcqParams.Clone();

            // The input ranges of channels 0 and 1 are read up front, because each gate threshold
            // is scaled against the range of its own channel.
            Voltage voltage = this.ap.ChanParams[0].InputRange;
            Voltage voltage2 = this.ap.ChanParams[1].InputRange;
            string[] allGateNames = this.GateControl.GateTree.GetAllGateNames();
            int num2 = allGateNames.Length - 1;
            for (int i = 0; i <= num2; i++)
            {
                string str = allGateNames[i];
                if (str == "Absolute")
                {
                    ALGate gate = this.gateControl.GateTree.GetGate("Absolute");
                    Time start = new Time(0L);
                    Time length = new Time(0L);
                    // While free running, the ABS gate spans the visible part of the scope rather
                    // than the Absolute gate, so that the whole displayed window is captured.
                    if (this.CollectFreeRunning)
                    {
                        start = new Time((double)this.gateControl.scope.ScopeDisplayStartTimeInSeconds * 1000000.0);
                        length = new Time((double)this.gateControl.scope.ScopeDisplayLengthInSeconds * 1000000.0);
                    }
                    else
                    {
                        start = new Time((double)gate.AbsoluteStartInSeconds * 1000000.0);
                        length = new Time((double)gate.LengthInSeconds * 1000000.0);
                    }
                    this.ap.AddGate("ABS", start, length, 0.0, "ABS", eEdgeMode.Rising, 0, false);
                    continue;
                }

                // Gate names for which the tree returns no node are skipped, so they add no
                // hardware gate.
                ALGateTreeNode gateTreeNode = this.GateControl.GateTree.GetGateTreeNode(str);
                if (gateTreeNode != null)
                {
                    Time time3 = new Time((double)gateTreeNode.StartInSeconds * 1000000.0);
                    Time length = new Time((double)gateTreeNode.LengthInSeconds * 1000000.0);

                    object obj2;
                    if (gateTreeNode.Channel == 0)
                    {
                        obj2 = voltage;
                    }
                    else
                    {
                        obj2 = voltage2;
                    }
                    // The threshold is expressed as a fraction of half the input range. For
                    // example, a threshold of 0.15 on a channel with a range of 2.0 gives 0.15 /
                    // 1.0 = 0.15.
                    double vRange = ((double)gateTreeNode.ThresholdVoltage) / (((Voltage)obj2).V / 2.0);
                    string followingGateName = "";
                    if (gateTreeNode.FollowedGateName == "Absolute")
                    {
                        // While free running, the ABS gate starts at the scope's display start
                        // instead of the Absolute gate start, so a gate that follows Absolute is
                        // shifted by the difference. For example, with Absolute at 1 µs and the
                        // display starting at 0, a child set at 16 moves to 17.
                        if (this.CollectFreeRunning)
                        {
                            Time time2 = new Time((double)GateControl.GateTree.GetGate(gateTreeNode.FollowedGateName).AbsoluteStartInSeconds * 1000000.0);
                            time3 += time2 - new Time((double)this.gateControl.scope.ScopeDisplayStartTimeInSeconds * 1000000.0);
                        }
                        // The hardware knows the root gate as "ABS", so any gate that follows
                        // Absolute is linked to that name.
                        followingGateName = "ABS";
                    }
                    else
                    {
                        followingGateName = gateTreeNode.FollowedGateName;
                    }
                    // A gate with children is added with its edge mode taken from its peak mode:
                    // rising for rising-edge crossing and falling for anything else. Its
                    // absolute-threshold flag is passed as false.
                    if (gateTreeNode.NumberOfChildren > 0)
                    {
                        eEdgeMode rising;
                        if (gateTreeNode.PeakMode == ALPeakMode.RisingEdgeCrossing)
                        {
                            rising = eEdgeMode.Rising;
                        }
                        else
                        {
                            rising = eEdgeMode.Falling;
                        }
                        this.ap.AddGate(str, time3, length, vRange, followingGateName, rising, gateTreeNode.Channel, false);
                    }
                    else
                    {
                        // A leaf gate always uses a rising edge and passes on its own
                        // absolute-threshold setting.
                        this.ap.AddGate(str, time3, length, vRange, followingGateName, eEdgeMode.Rising, gateTreeNode.Channel, gateTreeNode.AbsoluteThreshold);
                    }
                }
            }
            if (this.freeRunSoftwareTrigger)
            {
                this.ap.TriggerMode = nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software;
            }
            // These three settings are applied after the gates on every build, so they override
            // whatever the cloned acquisition settings held.
            this.ap.DecimationMode = AcqParams_ALShell.eDecimationMode.Secondary;
            this.ap.wfParams = new WFParams_ALShell(this.wfp);
            return this.ap;
        }

        /// <summary>
        /// Called from the status thread. When the text box needs marshalling, the call re-enters
        /// itself on the UI thread through Invoke, which blocks until the text is set.
        /// </summary>
        private void UpdateEncPos(string s)
        {
            if (this.tbEncoderPosition.InvokeRequired)
            {
                this.tbEncoderPosition.Invoke(new delegateStringParam(this.UpdateEncPos), new object[] { s });
            }
            else
            {
                this.tbEncoderPosition.Text = s;
            }
        }

        private void UpdateTemp(string s)
        {
        }

        /// <summary>
        /// Body of the status thread. While the board is enabled it writes the encoder count to the
        /// text box and reads the ADC temperature, then sleeps 500 ms. An exception in one pass is
        /// ignored and polling continues with the next pass.
        /// </summary>
        private void CollectStatus()
        {
            while (this.collectStatus)
            {
                try
                {
                    if (this.BoardEnabled)
                    {
                        this.UpdateEncPos(string.Format("{0:f3} cnts", this.board.EncCount));
                        this.ADCTemp = this.board.board.ADCTemperature;
                        this.UpdateTemp(string.Format("{0:f0} deg C", this.ADCTemp));
                    }
                }
                catch
                {
                }
                Thread.Sleep(500);
            }
        }

        public void SetlDebug(string s)
        {
        }

        /// <summary>
        /// Draws each channel of a collected result and its gate readings, with no check of the
        /// waveform-update flag. It then builds a debug line when the result's back reference is an
        /// object array whose element 4 holds a boxed uint; otherwise it passes null.
        /// </summary>
        private void UpdateScope(AcqResult rin)
        {
            ALWaveform alWF = null;
            decimal V;
            int num2 = rin.Waveforms.Length - 1;
            for (int i = 0; i <= num2; i++)
            {
                V = (decimal)rin.ap.ChanParams[i].InputRange.V;
                decimal startSample = 1000M * (decimal)rin.Waveforms[i].WaveformDataStartFromTrigger / (decimal)rin.ap.SampleRate.mHz_long;
                this.gateControl.scope.SetVoltageRange(i, (int)rin.Waveforms.Length, V);
                alWF = new ALWaveform(rin.Waveforms[i].Data, startSample, V, (decimal)rin.ap.SampleRate.Hz);
                this.gateControl.SetWaveform(i, (int)rin.Waveforms.Length, alWF);
                this.SetGateResults(alWF, rin, i);
            }
            if (rin.BackReference != null)
            {
                if (((object[])rin.BackReference)[4] != null)
                {
                    uint num = (uint)((object[])rin.BackReference)[4];
                    string s = string.Format("TDC = {0}", num);
                    s = s + string.Format("   Enc = {0}", rin.EncoderValue);
                    this.SetlDebug(s);
                }
                else
                {
                    this.SetlDebug(null);
                }
            }
            else
            {
                this.SetlDebug(null);
            }
        }

        /// <summary>
        /// Applies the gate results of one result to the gate tree for one channel, in two passes.
        /// The first pass sets the FSF edge times of follower gates, and the second sets the peaks,
        /// peak times and edge times of ordinary gates. All sample positions are converted to times
        /// through the waveform and made relative to the gate's absolute start. Null entries are
        /// skipped. An exception ends the update at the entry where it occurred, so later gates
        /// keep their earlier readings.
        /// </summary>
        private void SetGateResults(ALWaveform alWF, AcqResult r, int Channel)
        {
            try
            {
                int index = 0;
                while (index < r.GateResults.Length)
                {
                    GateResultElement result = r.GateResults[index];
                    if (result != null)
                    {
                        if (result.Follower)
                        {
                            bool rEF = result.REF;
                            bool fEF = result.FEF;
                            decimal t = alWF.ConvertSampleToTime((decimal)result.TRE, false) - this.gateControl.GateTree.GetGate(result.Name).AbsoluteStartInSeconds;
                            decimal time2 = alWF.ConvertSampleToTime((decimal)result.TFE, false) - this.gateControl.GateTree.GetGate(result.Name).AbsoluteStartInSeconds;
                            if (result.Channel == Channel)
                            {
                                this.gateControl.GateTree.SetResultFSF(result.Name, rEF, t, fEF, time2);
                            }
                        }
                    }
                    index += 1;
                }
                index = 0;
                while (index < r.GateResults.Length)
                {
                    GateResultElement element = r.GateResults[index];
                    if (element != null)
                    {
                        if (!element.Follower && (element.Channel == Channel))
                        {
                            decimal num3 = alWF.ConvertSampleToTime((decimal)element.TRE, false) - this.gateControl.GateTree.GetGate(element.Name).AbsoluteStartInSeconds;
                            decimal num4 = alWF.ConvertSampleToTime((decimal)element.TFE, false) - this.gateControl.GateTree.GetGate(element.Name).AbsoluteStartInSeconds;
                            decimal ppa = alWF.ConvertSampleToVoltage((decimal)element.PPA);
                            decimal npa = alWF.ConvertSampleToVoltage((decimal)element.NPA);
                            decimal tpp = alWF.ConvertSampleToTime((decimal)element.TPP, false) - this.gateControl.GateTree.GetGate(element.Name).AbsoluteStartInSeconds;
                            decimal tnp = alWF.ConvertSampleToTime((decimal)element.TNP, false) - this.gateControl.GateTree.GetGate(element.Name).AbsoluteStartInSeconds;
                            this.gateControl.GateTree.SetResult(element.Name, ppa, npa, element.PPF, tpp, element.NPF, tnp, element.REF, num3, element.FEF, num4);
                        }
                    }
                    index += 1;
                }
                // The scope is drawn ghosted only when the selected gate uses an absolute
                // threshold. With no gate selected it falls back to normal mode.
                if (this.gateControl.GateTree.SelectedGate != null)
                {
                    if (this.gateControl.GateTree.SelectedGate.AbsoluteThreshold)
                    {
                        this.gateControl.scope.ScopeMode = ALWaveformDisplayMode.Ghosted;
                    }
                    else
                    {
                        this.gateControl.scope.ScopeMode = ALWaveformDisplayMode.Normal;
                    }
                }
                else
                {
                    this.gateControl.scope.ScopeMode = ALWaveformDisplayMode.Normal;
                }
            }
            catch (Exception exception1)
            {
                string str = exception1.ToString();
            }
        }

        /// <summary>
        /// Runs one collect and shows it, doing nothing if the board is disabled or a collect is
        /// already in progress. The board object is locked for the whole build-collect-draw
        /// sequence, so calls from the free-running thread and from other callers are serialized. A
        /// DMA timeout or any other failure is reported as text on the scope instead of being
        /// thrown, and the finally block always clears the re-entry guard.
        /// </summary>
        public void CollectAndDisplay()
        {
            if (this.BoardEnabled)
            {
                if (!this.Collecting)
                {
                    try
                    {
                        try
                        {
                            this.Collecting = true;
                            AcqResult[] resultArray;
                            ALShell sync;
                            Monitor.Enter(sync = this.board);
                            try
                            {
                                // Normal path: rebuild the parameters and run one acquisition on
                                // each call, so gate changes made in the UI take effect on the
                                // next cycle.
                                if (!this.diagUseSingleStartCollection)
                                {
                                    this.BuildParams();
                                    resultArray = this.board.CollectAcquisition(this.ap, 1);
                                }
                                else
                                {
                                    // Single-start path: parameters are built and collection is
                                    // started only on the first call, so later gate changes are
                                    // not applied until free running ends and resets the flag.
                                    if (!this.diagAlreadyStartCollected)
                                    {
                                        this.BuildParams();
                                        this.board.StartCollection(this.ap, 0);
                                        this.diagAlreadyStartCollected = true;
                                    }
                                    resultArray = this.board.CollectFreeRunning(1);
                                }
                                int index = 0;
                                while (index < resultArray.Length)
                                {
                                    // Subscribers receive each result before it is drawn, and the
                                    // handler runs on the calling thread while the board lock is
                                    // held.
                                    this.FireeventFreeRunResult(resultArray[index]);
                                    this.UpdateScope(resultArray[index]);
                                    index += 1;
                                }
                                // The diagnostic text is cleared only after every result has been
                                // drawn without an exception.
                                this.gateControl.scope.DiagText = "";
                            }
                            catch (exDMATimeout)
                            {
                                this.gateControl.scope.DiagText = "Timeout";
                                this.gateControl.scope.Invalidate();
                            }
                            catch (Exception)
                            {
                                this.gateControl.scope.DiagText = "Error During Collect";
                                this.gateControl.scope.Invalidate();
                            }
                            finally
                            {
                                Monitor.Exit(sync);
                            }
                        }
                        catch
                        {
                            this.Collecting = false;
                        }
                    }
                    finally
                    {
                        this.Collecting = false;
                    }
                }
            }
        }

        /// <summary>
        /// Body of the free-running thread. It collects, sleeps freeRunSleep ms and stops itself
        /// once the board is disabled. An exception in a cycle is reported through
        /// eventFreeRunError and the loop continues. On exit it stops the board's collection and
        /// clears every flag, so that a later start begins from scratch.
        /// </summary>
        private void FreeRunningCollect()
        {
            this.CollectingFreeRunning = true;
            while (this.CollectFreeRunning)
            {
                try
                {
                    this.CollectAndDisplay();
                    Thread.Sleep(this.freeRunSleep);
                    if (!this.BoardEnabled)
                    {
                        this.CollectFreeRunning = false;
                    }
                }
                catch (Exception exception)
                {
                    string error = exception.ToString();
                    this.FireeventFreeRunError(error);
                }
            }
            this.board.StopCollection();
            this.Collecting = false;
            this.CollectingFreeRunning = false;
            this.diagAlreadyStartCollected = false;
        }

        /// <summary>
        /// Stops the timer while re-allowing waveform updates and then starts it again, so the tick
        /// cannot fire again until the flag has been set.
        /// </summary>
        private void WaveformUpdateTimer_Tick(object sender, EventArgs e)
        {
            this.WaveformUpdateTimer.Enabled = false;
            this.OkToUpdateWaveform = true;
            this.WaveformUpdateTimer.Enabled = true;
        }

        private void bOpenFFT_Click(object sender, EventArgs e)
        {
            this.FireOpenFFT();
        }

        /// <summary>
        /// Opens the programmatic gate editor on this control's gate view as a modal dialog titled
        /// with the board name.
        /// </summary>
        private void bProgGates_Click(object sender, EventArgs e)
        {
            FormProgrammaticGates gates = new FormProgrammaticGates(this.gateControl);
            gates.Text = this.MyName;
            gates.ShowDialog();
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            this.SetEnable(this.cbEnable.Checked);
        }

        /// <summary>
        /// Pushes one enabled state to the check box, the gate view, the acquisition controls and
        /// the FFT button, then notifies listeners. Setting the check box re-enters this method
        /// through its change handler only when the value actually changes, and that nested call
        /// sees the same value.
        /// </summary>
        private void SetEnable(bool enable)
        {
            this.boardEnabled = enable;
            this.cbEnable.Checked = enable;
            this.gateControl.Enabled = enable;
            this.acqControl.Enabled = enable;
            this.bOpenFFT.Enabled = enable;
            this.FireBoardEnabledChanged();
        }

        private void FireOpenFFT()
        {
            if (this.openFFTHandler != null)
            {
                this.openFFTHandler(this);
            }
        }

        private void FireBoardEnabledChanged()
        {
            if (this.boardEnabledChangedHandler != null)
            {
                this.boardEnabledChangedHandler();
            }
        }

        private void FireeventOpenResults()
        {
            if (this.openResultsHandler != null)
            {
                this.openResultsHandler(this);
            }
        }

        private void FireeventFreeRunResult(AcqResult r)
        {
            if (this.freeRunResultHandler != null)
            {
                this.freeRunResultHandler(r);
            }
        }

        private void bOpenResults_Click(object sender, EventArgs e)
        {
            this.FireeventOpenResults();
        }

        /// <summary>
        /// Builds a BoardControl element holding the acquisition XML, the gate XML, the enabled
        /// state, the two-channel flag and both combo box indexes. Each step appends text to
        /// InnerXml and reparses it, so the XML returned by the child controls must be well formed
        /// for the build to succeed.
        /// </summary>
        public string ToXML()
        {
            XmlDocument document = new XmlDocument();
            XmlElement newChild = document.CreateElement("BoardControl");
            document.AppendChild(newChild);
            XmlDocument document2 = new XmlDocument();
            document2.LoadXml(this.acqControl.ToXML());
            string innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<AcqControl>" + document2.OuterXml + "</AcqControl>";
            innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<GateControl>" + this.gateControl.ToXML() + "</GateControl>";
            innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<Enabled>" + this.BoardEnabled.ToString() + "</Enabled>";
            innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<TwoChannelMode>" + this.cbChan.Checked.ToString() + "</TwoChannelMode>";
            innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<DisplayMode>" + this.cbMode.SelectedIndex.ToString() + "</DisplayMode>";
            innerXml = newChild.InnerXml;
            newChild.InnerXml = innerXml + "<DisplayChannel>" + this.cbChannel.SelectedIndex.ToString() + "</DisplayChannel>";
            return document.OuterXml;
        }

        /// <summary>
        /// Restores what ToXML writes. The AcqControl and GateControl elements must be present.
        /// Each missing or unparsable value element falls back to a default: enabled true,
        /// two-channel false, and 0 for both combo indexes. The assignments fire the usual change
        /// handlers, so restoring a changed two-channel flag switches the board's channel count,
        /// which needs a board to be attached.
        /// </summary>
        public void FromXML(string Xml)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(Xml);
            XmlNode node = document.SelectSingleNode("BoardControl");
            this.acqControl.FromXML(node.SelectSingleNode("AcqControl").InnerXml);
            this.gateControl.FromXML(node.SelectSingleNode("GateControl").InnerXml);
            bool defaultValue = true;
            try
            {
                defaultValue = bool.Parse(node.SelectSingleNode("Enabled").InnerText);
            }
            catch
            {
            }
            this.BoardEnabled = defaultValue;
            defaultValue = false;
            try
            {
                defaultValue = bool.Parse(node.SelectSingleNode("TwoChannelMode").InnerText);
            }
            catch
            {
            }
            this.cbChan.Checked = defaultValue;
            int num2 = 0;
            try
            {
                num2 = int.Parse(node.SelectSingleNode("DisplayMode").InnerText);
            }
            catch
            {
            }
            this.cbMode.SelectedIndex = num2;
            num2 = 0;
            try
            {
                num2 = int.Parse(node.SelectSingleNode("DisplayChannel").InnerText);
            }
            catch
            {
            }
            this.cbChannel.SelectedIndex = num2;
        }

        /// <summary>
        /// Live encoder count read directly from the board, which must already be attached.
        /// </summary>
        public int CurrentCount
        {
            get
            {
                return this.board.EncCount;
            }
        }

        /// <summary>
        /// Each encoder-limit getter reads from the last built parameter set and returns 0 before
        /// the first build. Each setter writes to the acquisition controls instead, so the getter
        /// does not return the new value until the next BuildParams.
        /// </summary>
        public int LowerLimit
        {
            get
            {
                if (this.ap != null)
                {
                    return (int)this.ap.EncTrigger.LowerLimitPosition;
                }
                return 0;
            }
            set
            {
                this.acqControl.nLowerLimit.Value = value;
            }
        }

        public int UpperLimit
        {
            get
            {
                if (this.ap != null)
                {
                    return (int)this.ap.EncTrigger.UpperLimitPosition;
                }
                return 0;
            }
            set
            {
                this.acqControl.nUpperLimit.Value = value;
            }
        }

        public int Increment
        {
            get
            {
                if (this.ap != null)
                {
                    return this.ap.EncTrigger.Increment;
                }
                return 0;
            }
            set
            {
                this.acqControl.nInc.Value = value;
            }
        }

        /// <summary>
        /// Resets the encoder count on the attached board.
        /// </summary>
        public void ClearCounter()
        {
            this.board.ClearEncCount();
        }

        /// <summary>
        /// Designer layout: creates the child controls, applies their texts and positions from
        /// resources and wires the event handlers. The waveform timer starts enabled, the burst
        /// count has a minimum of 1, sine is the default wave shape, and the two-channel check box
        /// starts unchecked with Tag "1", which is the channel count cbChan_CheckedChanged keeps in
        /// that tag.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcqShellBoardControl));
            zaltaRel.ALGateTree gateTree = new zaltaRel.ALGateTree();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEncoderPosition = new System.Windows.Forms.TextBox();
            this.WaveformUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.bOpenFFT = new System.Windows.Forms.Button();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.bOpenResults = new System.Windows.Forms.Button();
            this.lblCopyRight = new System.Windows.Forms.Label();
            this.pnlMiscControls = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.nupdNoise = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.nupdBurst = new System.Windows.Forms.NumericUpDown();
            this.cbFreq = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbAmp = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.rbSquare = new System.Windows.Forms.RadioButton();
            this.rbTriangle = new System.Windows.Forms.RadioButton();
            this.rbSine = new System.Windows.Forms.RadioButton();
            this.cbChan = new System.Windows.Forms.CheckBox();
            this.cbMode = new System.Windows.Forms.ComboBox();
            this.lDispMode = new System.Windows.Forms.Label();
            this.lDisChan = new System.Windows.Forms.Label();
            this.cbChannel = new System.Windows.Forms.ComboBox();
            this.gateControl = new zaltaRel.ALGateScopeControl();
            this.acqControl = new zaltaRel.ALShellAcqControl();
            this.pnlMiscControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupdNoise)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupdBurst)).BeginInit();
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
            this.pnlMiscControls.Controls.Add(this.label4);
            this.pnlMiscControls.Controls.Add(this.nupdNoise);
            this.pnlMiscControls.Controls.Add(this.label3);
            this.pnlMiscControls.Controls.Add(this.nupdBurst);
            this.pnlMiscControls.Controls.Add(this.cbFreq);
            this.pnlMiscControls.Controls.Add(this.label2);
            this.pnlMiscControls.Controls.Add(this.cbAmp);
            this.pnlMiscControls.Controls.Add(this.label20);
            this.pnlMiscControls.Controls.Add(this.rbSquare);
            this.pnlMiscControls.Controls.Add(this.rbTriangle);
            this.pnlMiscControls.Controls.Add(this.rbSine);
            this.pnlMiscControls.Controls.Add(this.cbChan);
            this.pnlMiscControls.Controls.Add(this.cbMode);
            this.pnlMiscControls.Controls.Add(this.lDispMode);
            this.pnlMiscControls.Controls.Add(this.lDisChan);
            this.pnlMiscControls.Controls.Add(this.cbChannel);
            this.pnlMiscControls.Controls.Add(this.tbEncoderPosition);
            this.pnlMiscControls.Controls.Add(this.label1);
            this.pnlMiscControls.Controls.Add(this.bOpenFFT);
            this.pnlMiscControls.Controls.Add(this.cbEnable);
            this.pnlMiscControls.Controls.Add(this.bOpenResults);
            resources.ApplyResources(this.pnlMiscControls, "pnlMiscControls");
            this.pnlMiscControls.Name = "pnlMiscControls";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // nupdNoise
            // 
            resources.ApplyResources(this.nupdNoise, "nupdNoise");
            this.nupdNoise.Name = "nupdNoise";
            this.nupdNoise.ValueChanged += new System.EventHandler(this.nupdNoise_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nupdBurst
            // 
            resources.ApplyResources(this.nupdBurst, "nupdBurst");
            this.nupdBurst.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nupdBurst.Name = "nupdBurst";
            this.nupdBurst.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nupdBurst.ValueChanged += new System.EventHandler(this.nupdBurst_ValueChanged);
            // 
            // cbFreq
            // 
            this.cbFreq.Items.AddRange(new object[] {
            resources.GetString("cbFreq.Items"),
            resources.GetString("cbFreq.Items1"),
            resources.GetString("cbFreq.Items2"),
            resources.GetString("cbFreq.Items3"),
            resources.GetString("cbFreq.Items4"),
            resources.GetString("cbFreq.Items5"),
            resources.GetString("cbFreq.Items6"),
            resources.GetString("cbFreq.Items7"),
            resources.GetString("cbFreq.Items8"),
            resources.GetString("cbFreq.Items9"),
            resources.GetString("cbFreq.Items10")});
            resources.ApplyResources(this.cbFreq, "cbFreq");
            this.cbFreq.Name = "cbFreq";
            this.cbFreq.SelectedIndexChanged += new System.EventHandler(this.cbFreq_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbAmp
            // 
            this.cbAmp.Items.AddRange(new object[] {
            resources.GetString("cbAmp.Items"),
            resources.GetString("cbAmp.Items1"),
            resources.GetString("cbAmp.Items2"),
            resources.GetString("cbAmp.Items3"),
            resources.GetString("cbAmp.Items4"),
            resources.GetString("cbAmp.Items5")});
            resources.ApplyResources(this.cbAmp, "cbAmp");
            this.cbAmp.Name = "cbAmp";
            this.cbAmp.SelectedIndexChanged += new System.EventHandler(this.cbAmp_SelectedIndexChanged);
            // 
            // label20
            // 
            this.label20.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // rbSquare
            // 
            resources.ApplyResources(this.rbSquare, "rbSquare");
            this.rbSquare.Name = "rbSquare";
            this.rbSquare.UseVisualStyleBackColor = true;
            this.rbSquare.CheckedChanged += new System.EventHandler(this.rbSquare_CheckedChanged);
            // 
            // rbTriangle
            // 
            resources.ApplyResources(this.rbTriangle, "rbTriangle");
            this.rbTriangle.Name = "rbTriangle";
            this.rbTriangle.UseVisualStyleBackColor = true;
            this.rbTriangle.CheckedChanged += new System.EventHandler(this.rbTriangle_CheckedChanged);
            // 
            // rbSine
            // 
            resources.ApplyResources(this.rbSine, "rbSine");
            this.rbSine.Checked = true;
            this.rbSine.Name = "rbSine";
            this.rbSine.TabStop = true;
            this.rbSine.UseVisualStyleBackColor = true;
            this.rbSine.CheckedChanged += new System.EventHandler(this.rbSine_CheckedChanged);
            // 
            // cbChan
            // 
            resources.ApplyResources(this.cbChan, "cbChan");
            this.cbChan.Name = "cbChan";
            this.cbChan.Tag = "1";
            this.cbChan.UseVisualStyleBackColor = true;
            this.cbChan.CheckedChanged += new System.EventHandler(this.cbChan_CheckedChanged);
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
            resources.GetString("cbChannel.Items1")});
            resources.ApplyResources(this.cbChannel, "cbChannel");
            this.cbChannel.Name = "cbChannel";
            this.cbChannel.SelectedIndexChanged += new System.EventHandler(this.cbChannel_SelectedIndexChanged);
            // 
            // gateControl
            // 
            this.gateControl.ConfigNodeName = "ALGateScopeControl";
            this.gateControl.DisplayMode = zaltaRel.eDisplayMode.Single;
            this.gateControl.FFTScope = null;
            gateTree.ConfigNodeName = "ALGateTree";
            gateTree.GatesLocked = false;
            this.gateControl.GateTree = gateTree;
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
            // AcqShellBoardControl
            // 
            this.Controls.Add(this.gateControl);
            this.Controls.Add(this.pnlMiscControls);
            this.Controls.Add(this.lblCopyRight);
            this.Controls.Add(this.acqControl);
            this.Name = "AcqShellBoardControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.Acq8xGTBoardControl_Resize);
            this.pnlMiscControls.ResumeLayout(false);
            this.pnlMiscControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupdNoise)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupdBurst)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Passes straight through to the gate view's own setting.
        /// </summary>
        public bool HideGateControls
        {
            get
            {
                return this.gateControl.HideGateControls;
            }
            set
            {
                this.gateControl.HideGateControls = value;
            }
        }

        /// <summary>
        /// Setting this lays the panels out again and redraws the control at once.
        /// </summary>
        public bool HideControls
        {
            get
            {
                return this._hideControls;
            }
            set
            {
                _hideControls = value;
                this.DisplayControls();
                this.Refresh();
            }
        }

        private void Acq8xGTBoardControl_Resize(object sender, EventArgs e)
        {
            this.DoSizing();
        }

        private void DoSizing()
        {
            if (!this.gateControl.LockingPersist)
            {
                this.lblCopyRight.Left = this.Width - this.lblCopyRight.Width - 5;
                this.lblCopyRight.Top = this.Height - this.lblCopyRight.Height - 10;
                this.pnlMiscControls.Top = (this.Height - 12) - this.pnlMiscControls.Height;
                this.acqControl.Top = (this.Height - 12) - this.acqControl.Height;
                this.gateControl.Width = (this.Width - 12) - 12;
                this.gateControl.Top = 12;
                this.DisplayControls();
            }
        }

        /// <summary>
        /// The gate view takes up whatever height the lower panels leave. For example, with a
        /// height of 600 and acquisition controls 150 tall, it gets 600 − 150 − 36 = 414 when the
        /// controls are shown and 600 − 34 = 566 when they are hidden.
        /// </summary>
        private void DisplayControls()
        {
            if (this._hideControls)
            {
                this.acqControl.Visible = false;
                this.pnlMiscControls.Visible = false;
                this.gateControl.Height = ((this.Height - 12) - 12) - 10;
            }
            else
            {
                this.acqControl.Visible = true;
                this.pnlMiscControls.Visible = true;
                this.gateControl.Height = (this.Height - this.acqControl.Height) - 12 - 12 - 12;
            }
        }

        private void cbChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            int num = this.cbChannel.SelectedIndex;
            this.gateControl.SetDisplayChannel(num);
        }

        /// <summary>
        /// Maps the combo index to a display mode. Any index not listed leaves the current mode
        /// unchanged.
        /// </summary>
        private void cbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this.cbMode.SelectedIndex)
            {
                case 0:
                    this.gateControl.DisplayMode = eDisplayMode.Single;
                    return;

                case 1:
                    this.gateControl.DisplayMode = eDisplayMode.All_Same;
                    return;

                case 2:
                    this.gateControl.DisplayMode = eDisplayMode.All_Own;
                    return;
            }
        }

        private void bCalAD_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggles the board between one and two channels based on the count kept in the Tag, not
        /// on Checked, so the tag must always hold the channel count currently set on the board.
        /// Switching to one channel passes true to UpdateSampleRates, and switching to two passes
        /// false.
        /// </summary>
        private void cbChan_CheckedChanged(object sender, EventArgs e)
        {
            if (int.Parse((string)this.cbChan.Tag) == 2)
            {
                this.board.SetNumChannels(1);
                this.cbChan.Tag = "1";
                this.acqControl.UpdateSampleRates(true);
            }
            else
            {
                this.board.SetNumChannels(2);
                this.cbChan.Tag = "2";
                this.acqControl.UpdateSampleRates(false);
            }
        }

        /// <summary>
        /// Shows or hides the two-channel check box and the display channel and mode selectors
        /// together.
        /// </summary>
        public void TurnOnOffOtherControls(bool On)
        {
            if (On)
            {
                this.cbChan.Visible = true;
                this.lDisChan.Visible = true;
                this.cbChannel.Visible = true;
                this.lDispMode.Visible = true;
                this.cbMode.Visible = true;
            }
            else
            {
                this.cbChan.Visible = false;
                this.lDisChan.Visible = false;
                this.cbChannel.Visible = false;
                this.lDispMode.Visible = false;
                this.cbMode.Visible = false;
            }
        }

        /// <summary>
        /// The selected item text is parsed as a decimal in the current culture, so each item must
        /// be a plain number.
        /// </summary>
        private void cbAmp_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.wfp.AmpInMv = decimal.Parse((string)this.cbAmp.Items[this.cbAmp.SelectedIndex]);
        }

        private void cbFreq_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.wfp.FrequencyInKHz = decimal.Parse((string)this.cbFreq.Items[this.cbFreq.SelectedIndex]);
        }

        /// <summary>
        /// Casting to uint drops any fraction. The designer's minimum of 1 keeps the burst count at
        /// one or more.
        /// </summary>
        private void nupdBurst_ValueChanged(object sender, EventArgs e)
        {
            this.wfp.burst = (uint)this.nupdBurst.Value;
        }

        private void nupdNoise_ValueChanged(object sender, EventArgs e)
        {
            this.wfp.noise = (uint)this.nupdNoise.Value;
        }

        /// <summary>
        /// Each radio button handler acts only on the button that became checked, so the event
        /// raised by the button being unchecked does not overwrite the wave type.
        /// </summary>
        private void rbSine_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbSine.Checked)
            {
                this.wfp.type = WFParams_ALShell.WFType.Sine;
            }
        }

        private void rbTriangle_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbTriangle.Checked)
            {
                this.wfp.type = WFParams_ALShell.WFType.Triangle;
            }
        }

        private void rbSquare_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbSquare.Checked)
            {
                this.wfp.type = WFParams_ALShell.WFType.Square;
            }
        }

        /// <summary>
        /// Explicit interface members that forward to the control's own location, size, name and
        /// tab index.
        /// </summary>
        Point IBoardControl.Location {
            get { return this.Location; }
            set { this.Location = value; }
        }

        Size IBoardControl.Size {
            get { return this.Size; }
            set { this.Size = value; }
        }

        string IBoardControl.Name {
            get { return this.Name; }
            set { this.Name = value; }
        }

        int IBoardControl.TabIndex {
            get { return this.TabIndex; }
            set { this.TabIndex = value; }
        }

        private delegate void delegateString(string s);
        /// <summary>
        /// Delegate type used by UpdateEncPos to marshal itself onto the UI thread.
        /// </summary>
        private delegate void delegateStringParam(string s);
        private delegate void delegateUpdateScope(AcqResult r);
    }
}
