/*
 * Time-domain oscilloscope control, hosted by ALGateScopeControl. It keeps one ALWaveform per
 * channel (SetWaveform) and shows the display channel alone, all channels on one set of axes, or
 * each channel in its own strip (DisplayMode). Over the traces it draws the gates of its GateTree,
 * the measurement cursors, the time and voltage scales and a diagnostics line. The visible window
 * is kept in seconds (ScopeDisplayStartTimeInSeconds, ScopeDisplayLengthInSeconds) and in volts
 * (ScopeMinimumVoltage, ScopeMaximumVoltage); StartSample and LengthInSamples view the same window
 * through the display channel's waveform. Mouse presses store values in MyALMouseHelper, and
 * MouseUpdate applies each drag to the view, a gate or a cursor, as its frequency-domain sibling
 * ALFFTScopeControl2 does. When FFTScope is set, the display channel's waveform is handed on to it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace zaltaRel {

    /// <summary>
    /// Besides drawing, the control keeps the waveforms, the gate tree and the hot spots that are
    /// used to hit-test mouse presses, and implements IXMLConfig through ToXML and FromXML.
    /// </summary>
    public class ALScopeControl2 : System.Windows.Forms.UserControl, IXMLConfig {

        /// <summary> Raised when the gate tree is replaced through GateTree or by FromXML. </summary>
        public event delegateNewGateTreeSelected NewGateTreeSelected;
        /// <summary>
        /// Raised after a drag step, when a measurement cursor is picked up and when the cursors
        /// are switched on.
        /// </summary>
        public event delegateMeasurementCursorChanged MeasurementCursorChanged;
        /// <summary>
        /// Raised on every mouse move with the time under the mouse in microseconds and the
        /// voltage of the display channel in volts.
        /// </summary>
        public event delegateMouseChanged eventMouseChanged;

        /// <summary>
        /// Trace colours of the channels other than the display channel, which is drawn in
        /// DataColor.
        /// </summary>
        protected static readonly Color[] ChannelColors = { Color.Yellow, Color.DeepSkyBlue, Color.Orange, Color.LightGreen };

        protected System.ComponentModel.IContainer components = null;
        protected ContextMenu mnuRightClick;
        protected MenuItem mnuPan, mnuZoom, mnuGates, mnuRegionZoom, menuItem1, mnuMeasurement, menuItem2, mnuNone;

        // Rendering settings
        protected int MyNumberOfGridLines = 10;
        protected Font _XScaleFont = new Font("Lucida Console", 9);
        protected Font _YScaleFont = new Font("Lucida Console", 9);
        protected Font _GateFont = new Font("Arial", 8.25F);
        protected Font _DiagsFont = new Font("Lucida Console", 15);
        protected int MyXLabelHeight = 25;
        protected int MyYLabelWidth = 52;
        protected bool MyXLabelsEnabled = true, MyYLabelsEnabled = true, MyStaticUpdatesEnabled = true, MyShowGridlines = true;
        protected bool MyDataPointsEnabled, MyShowSamples, MyVariableScales, MyShowMeasurementCursors;
        protected string MyFormat = "#######0.###";
        protected float _wfPenWidth = 1, _gridPenWidth = 1, _gatePenWidth = 2, _MeasureCursorPenWidth = 1;
        protected Color MyScopeBackgroundColor = Color.FromArgb(15, 52, 20);
        protected Color MyDataColor = Color.Ivory;
        protected Color MyGridlineColor = Color.DarkKhaki;
        protected Color MyScalesBackgroundColor = Color.Black;
        protected Color MyLabelsColor = Color.White;
        protected Color MyDataPointColor = Color.Cyan;
        protected Color MySelectionZoomColor = Color.FromArgb(0, 96, 96);
        protected Color MyStartCursorColor = Color.FromArgb(255, 0, 255);
        protected Color MyEndCursorColor = Color.FromArgb(0, 255, 255);

        /// <summary>
        /// The visible window. The time window does not depend on any waveform, so the board
        /// controls read it to choose what to acquire while free running.
        /// </summary>
        protected decimal MyScopeDisplayStartTimeInSeconds = 0.0m;
        protected decimal MyScopeDisplayLengthInSeconds = 0.00000001m;
        protected decimal MyScopeMaximumVoltage = 0.5m;
        protected decimal MyScopeMinimumVoltage = -0.5m;
        /// <summary>
        /// X cursors are stored relative to the left edge of the plot area, Y cursors in control
        /// pixel rows, as in ALFFTScopeControl2.
        /// </summary>
        protected int MyXMeasurementCursorLeft = 5, MyXMeasurementCursorRight = 50;
        protected int MyYMeasurementCursorTop = 5, MyYMeasurementCursorBottom = 50;

        protected ALScopeMouseMode MyMouseMode = ALScopeMouseMode.Pan;
        protected ALWaveformDisplayMode MyScopeMode = ALWaveformDisplayMode.Normal;
        protected eDisplayMode MyDisplayMode = eDisplayMode.Single;
        protected ALAnnotationMode MyAnnotationMode = ALAnnotationMode.Selected;
        protected ALMouseHelper MyALMouseHelper = new ALMouseHelper();
        protected ALGateMouseMode MyGateMouseMode = ALGateMouseMode.Move;
        /// <summary>
        /// Sample numbers of a Region Zoom drag; DrawSelection shades between them while they
        /// differ.
        /// </summary>
        protected decimal MySelectionStartSample, MySelectionEndSample;
        /// <summary> Screen points of the display channel's trace in the last frame, for DrawDataPoints. </summary>
        protected Point[] Points = new Point[0];
        protected bool PeakPreserved;
        protected ALGateTree MyGateTree;
        protected Size HotSpotSize = new Size(6, 6);
        protected Size HotSpotSubtractSize = new Size(3, 3);
        protected ALHotSpots MyHotSpots = new ALHotSpots();
        protected string MyConfigNodeName = "ALScopeControl2";

        /// <summary>
        /// One waveform and one input range per channel. MyWaveform is the display channel's
        /// waveform: the gates, cursors and scales are drawn against it.
        /// </summary>
        protected ALWaveform[] MyWaveforms = new ALWaveform[0];
        protected decimal[] MyVoltageRanges = new decimal[0];
        protected int MyDisplayChannel = 0;
        protected ALWaveform MyWaveform;
        protected ALFFTScopeControl2 MyFFTScope;
        protected string MyDiagText;
        protected decimal MyUltraSoundVelocity = 1496;
        protected string MyDistanceUnits = "mm";
        protected bool MyDivideDistanceByTwo;
        protected bool MyUsePopupMenu = true;

        /// <summary>
        /// Persistence: traces accumulate in PersistBuffer, which is drawn as the background.
        /// PersistKey describes the view the buffer was drawn for; any change of view clears it.
        /// </summary>
        protected bool MyPersist, MyLockingPersist, NewPersistData;
        protected Bitmap PersistBuffer;
        protected string PersistKey;

        public ALScopeControl2() {
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.DoubleBuffer, true);
            GateTree = new ALGateTree();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the right-click menu: the mouse modes, the measurement cursor switch and None.
        /// It is the control's ContextMenu, so the host can add its own items to it.
        /// </summary>
        protected void InitializeComponent() {
            this.mnuPan = NewMenuItem("Pan", true, new System.EventHandler(this.mnuPan_Click));
            this.mnuZoom = NewMenuItem("Zoom", true, new System.EventHandler(this.mnuZoom_Click));
            this.mnuGates = NewMenuItem("Cursor Move", true, new System.EventHandler(this.mnuGates_Click));
            this.mnuRegionZoom = NewMenuItem("Region Zoom", true, new System.EventHandler(this.mnuRegionZoom_Click));
            this.menuItem1 = NewMenuItem("-", false, null);
            this.mnuMeasurement = NewMenuItem("Measurement", false, new System.EventHandler(this.mnuMeasurement_Click));
            this.menuItem2 = NewMenuItem("-", false, null);
            this.mnuNone = NewMenuItem("None", true, new System.EventHandler(this.mnuNone_Click));
            this.mnuPan.Checked = true;
            this.mnuRightClick = new System.Windows.Forms.ContextMenu(new System.Windows.Forms.MenuItem[] {
                this.mnuPan, this.mnuZoom, this.mnuGates, this.mnuRegionZoom, this.menuItem1, this.mnuMeasurement, this.menuItem2, this.mnuNone});
            this.SuspendLayout();
            this.BackColor = System.Drawing.Color.Black;
            this.ContextMenu = this.mnuRightClick;
            this.Name = "ALScopeControl2";
            this.Size = new System.Drawing.Size(736, 378);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseUp);
            this.Resize += new System.EventHandler(this.ALScopeDisplay_Resize);
            this.ResumeLayout(false);
        }
        protected MenuItem NewMenuItem(string Text, bool RadioCheck, System.EventHandler Click) {
            MenuItem Item = new MenuItem(Text);
            Item.RadioCheck = RadioCheck;
            if (Click != null) Item.Click += Click;
            return Item;
        }

        protected void FireNewGateTreeSelected() {
            if (NewGateTreeSelected != null) NewGateTreeSelected(MyGateTree);
        }
        protected void FireMeasurementCursorChanged() {
            if (MeasurementCursorChanged != null) MeasurementCursorChanged();
        }

        /// <summary>
        /// Stores the waveform of one channel of a capture of NumChannels channels. The display
        /// channel's waveform is the one the gates and scales are drawn against; when the window
        /// holds fewer than two of its samples, it is reset to the whole waveform. That waveform
        /// is also handed on to FFTScope.
        /// </summary>
        public void SetWaveform(int Channel, int NumChannels, ALWaveform wf) {
            SetNumberOfChannels(NumChannels);
            if (Channel < 0 || Channel >= MyWaveforms.Length) return;
            MyWaveforms[Channel] = wf;
            if (Channel == MyDisplayChannel) {
                MyWaveform = wf;
                if (MyWaveform != null && Math.Min(StartSample + LengthInSamples, MyWaveform.WaveformData.Length) - Math.Max(StartSample, 0) < 2) ShowFullWaveform();
                if (MyFFTScope != null && MyWaveform != null) MyFFTScope.SetWaveformForFFT(MyWaveform);
            }
            NewPersistData = true;
            RedrawData();
        }

        /// <summary> Returns the waveform mapped to the channel, or null when there is none. </summary>
        public ALWaveform GetWaveform(int Channel) {
            if (Channel < 0 || Channel >= MyWaveforms.Length) return null;
            return MyWaveforms[Channel];
        }

        /// <summary>
        /// Selects the channel shown in Single mode, against which the gates, cursors and scales
        /// are drawn. Its input range, when known, becomes the scope's voltage range.
        /// </summary>
        public void SetDisplayChannel(int Channel) {
            MyDisplayChannel = Channel;
            MyWaveform = GetWaveform(Channel);
            if (Channel >= 0 && Channel < MyVoltageRanges.Length && MyVoltageRanges[Channel] > 0) ScopeVoltageRange = MyVoltageRanges[Channel];
            if (MyFFTScope != null && MyWaveform != null) MyFFTScope.SetWaveformForFFT(MyWaveform);
            RedrawData();
        }

        /// <summary>
        /// Records the input range of a channel. The display channel's range becomes the scope's
        /// voltage range; the other channels use theirs in their own strips (All_Own).
        /// </summary>
        public void SetVoltageRange(int Channel, int NumChannels, decimal VoltageRange) {
            SetNumberOfChannels(NumChannels);
            if (Channel < 0 || Channel >= MyVoltageRanges.Length) return;
            MyVoltageRanges[Channel] = VoltageRange;
            if (Channel == MyDisplayChannel) ScopeVoltageRange = VoltageRange;
        }

        /// <summary> A capture with another channel count drops the channels it no longer has. </summary>
        protected void SetNumberOfChannels(int NumChannels) {
            if (NumChannels < 0 || NumChannels == MyWaveforms.Length) return;
            Array.Resize(ref MyWaveforms, NumChannels);
            Array.Resize(ref MyVoltageRanges, NumChannels);
            MyWaveform = GetWaveform(MyDisplayChannel);
        }

        /// <summary>
        /// Single shows the display channel only, All_Same overlays every channel on one set of
        /// axes, and All_Own gives each channel a strip of its own.
        /// </summary>
        public eDisplayMode DisplayMode { get { return MyDisplayMode; } set { MyDisplayMode = value; RedrawData(); } }

        /// <summary>
        /// The frequency-domain scope fed with the display channel's waveforms. Setting it hands
        /// on the current waveform at once.
        /// </summary>
        public ALFFTScopeControl2 FFTScope {
            get { return MyFFTScope; }
            set {
                MyFFTScope = value;
                if (MyFFTScope != null && MyWaveform != null) MyFFTScope.SetWaveformForFFT(MyWaveform);
            }
        }

        /// <summary>
        /// Persist keeps earlier traces on screen, fading as new ones arrive. LockingPersist keeps
        /// every trace until the view changes (pan, zoom, range, size or mode).
        /// </summary>
        public bool Persist { get { return MyPersist; } set { MyPersist = value; PersistBuffer = null; RedrawData(); } }
        public bool LockingPersist { get { return MyLockingPersist; } set { MyLockingPersist = value; PersistBuffer = null; RedrawData(); } }

        public decimal ScopeDisplayStartTimeInSeconds { get { return MyScopeDisplayStartTimeInSeconds; } set { MyScopeDisplayStartTimeInSeconds = value; RedrawData(); } }
        public decimal ScopeDisplayLengthInSeconds { get { return MyScopeDisplayLengthInSeconds; } set { MyScopeDisplayLengthInSeconds = value; RedrawData(); } }
        public decimal ScopeMaximumVoltage { get { return MyScopeMaximumVoltage; } set { MyScopeMaximumVoltage = value; RedrawData(); } }
        public decimal ScopeMinimumVoltage { get { return MyScopeMinimumVoltage; } set { MyScopeMinimumVoltage = value; RedrawData(); } }
        /// <summary> Centres the range on zero: a range of 2 gives +1 and -1. </summary>
        public decimal ScopeVoltageRange {
            get { return MyScopeMaximumVoltage - MyScopeMinimumVoltage; }
            set {
                MyScopeMaximumVoltage = value / 2;
                MyScopeMinimumVoltage = -value / 2;
            }
        }
        /// <summary>
        /// The window start and length in samples of the display waveform. They read 0 without a
        /// waveform, and the setters are ignored until one exists.
        /// </summary>
        public decimal StartSample {
            get { return (MyWaveform != null) ? MyWaveform.ConvertTimeToSample(MyScopeDisplayStartTimeInSeconds, true) : 0; }
            set { if (MyWaveform != null) MyScopeDisplayStartTimeInSeconds = MyWaveform.ConvertSampleToTime(value, true); }
        }
        public decimal LengthInSamples {
            get { return (MyWaveform != null) ? MyWaveform.ConvertTimeToSample(MyScopeDisplayLengthInSeconds, false) : 0; }
            set { if (MyWaveform != null) MyScopeDisplayLengthInSeconds = MyWaveform.ConvertSampleToTime(value, false); }
        }
        /// <summary>
        /// Normal draws the trace, Rectified its absolute value, and Ghosted the trace over a faint
        /// rectified copy (what an absolute threshold is compared with). FitPoints shows one sample
        /// per pixel and FullWaveform the whole display waveform, on every redraw.
        /// </summary>
        public ALWaveformDisplayMode ScopeMode {
            get { return MyScopeMode; }
            set {
                MyScopeMode = value;
                mnuZoom.Enabled = (value != ALWaveformDisplayMode.FitPoints && value != ALWaveformDisplayMode.FullWaveform);
                mnuRegionZoom.Enabled = mnuZoom.Enabled;
                mnuPan.Enabled = (value != ALWaveformDisplayMode.FullWaveform);
                RedrawData();
            }
        }
        /// <summary> Keeps the radio-checked menu items and the mouse cursor in step with the mode. </summary>
        public ALScopeMouseMode MouseMode {
            get { return MyMouseMode; }
            set {
                MyMouseMode = value;
                mnuPan.Checked = (value == ALScopeMouseMode.Pan);
                mnuZoom.Checked = (value == ALScopeMouseMode.Zoom);
                mnuGates.Checked = (value == ALScopeMouseMode.Gates);
                mnuRegionZoom.Checked = (value == ALScopeMouseMode.RegionZoomX);
                mnuNone.Checked = (value == ALScopeMouseMode.None);
                if (!this.DesignMode) this.Cursor = ModeCursor();
            }
        }
        protected Cursor ModeCursor() {
            if (MyMouseMode == ALScopeMouseMode.Pan) return Cursors.Hand;
            if (MyMouseMode == ALScopeMouseMode.Zoom) return Cursors.SizeNS;
            if (MyMouseMode == ALScopeMouseMode.RegionZoomX) return Cursors.IBeam;
            return Cursors.Arrow;
        }
        /// <summary> Hides or shows the Cursor Move item; without it no gate can be dragged. </summary>
        public bool AllowUserGateManipulation { get { return mnuGates.Visible; } set { mnuGates.Visible = value; } }
        public bool UsePopupMenu {
            get { return MyUsePopupMenu; }
            set {
                MyUsePopupMenu = value;
                this.ContextMenu = value ? mnuRightClick : null;
            }
        }
        /// <summary>
        /// Swapping trees moves the redraw subscriptions to the new tree, then redraws and raises
        /// NewGateTreeSelected. Assigning the same instance again does nothing.
        /// </summary>
        public ALGateTree GateTree {
            get { return MyGateTree; }
            set {
                if (!ReferenceEquals(MyGateTree, value)) {
                    if (MyGateTree != null) {
                        MyGateTree.GateTreeGateModified -= new delegateGateTreeGateModified(MyGateTree_Changed);
                        MyGateTree.GateTreeModified -= new delegateGateTreeModified(MyGateTree_Changed);
                        MyGateTree.SelectedGateChanged -= new delegateSelectedGateChanged(MyGateTree_Changed);
                    }
                    MyGateTree = value;
                    if (MyGateTree != null) {
                        MyGateTree.GateTreeGateModified += new delegateGateTreeGateModified(MyGateTree_Changed);
                        MyGateTree.GateTreeModified += new delegateGateTreeModified(MyGateTree_Changed);
                        MyGateTree.SelectedGateChanged += new delegateSelectedGateChanged(MyGateTree_Changed);
                    }
                    RedrawData();
                    FireNewGateTreeSelected();
                }
            }
        }
        protected void MyGateTree_Changed() {
            RedrawData();
        }
        public ALAnnotationMode AnnotationMode { get { return MyAnnotationMode; } set { MyAnnotationMode = value; RedrawData(); } }
        /// <summary> Shown centred on the plot, for example "Timeout"; callers invalidate after setting it. </summary>
        public string DiagText { get { return MyDiagText; } set { MyDiagText = value; } }
        /// <summary>
        /// Sound velocity in metres per second, used with DistanceUnits (m, cm, mm, um or in) and
        /// DivideDistanceByTwo (pulse-echo) for the distance of a gate's event in its annotation.
        /// </summary>
        public decimal UltraSoundVelocity { get { return MyUltraSoundVelocity; } set { MyUltraSoundVelocity = value; } }
        public string DistanceUnits { get { return MyDistanceUnits; } set { MyDistanceUnits = value; } }
        public bool DivideDistanceByTwo { get { return MyDivideDistanceByTwo; } set { MyDivideDistanceByTwo = value; } }
        /// <summary> The label sizes are measured from the fonts on every frame, as in ALFFTScopeControl2. </summary>
        public int XLabelHeight { get { return MyXLabelHeight; } set { MyXLabelHeight = value; RedrawData(); } }
        public bool XLabelsEnabled { get { return MyXLabelsEnabled; } set { MyXLabelsEnabled = value; RedrawData(); } }
        public int YLabelWidth { get { return MyYLabelWidth; } set { MyYLabelWidth = value; RedrawData(); } }
        public bool YLabelsEnabled { get { return MyYLabelsEnabled; } set { MyYLabelsEnabled = value; RedrawData(); } }
        /// <summary> MouseUpdate redraws after a drag step only while this is true. </summary>
        public bool StaticUpdatesEnabled { get { return MyStaticUpdatesEnabled; } set { MyStaticUpdatesEnabled = value; if (value) RedrawData(); } }
        public bool DataPointsEnabled { get { return MyDataPointsEnabled; } set { MyDataPointsEnabled = value; RedrawData(); } }
        public bool ShowGridlines { get { return MyShowGridlines; } set { MyShowGridlines = value; RedrawData(); } }
        public int NumberOfGridLines { get { return MyNumberOfGridLines; } set { MyNumberOfGridLines = value; RedrawData(); } }
        /// <summary> X labels in sample numbers instead of microseconds. </summary>
        public bool ShowSamples { get { return MyShowSamples; } set { MyShowSamples = value; RedrawData(); } }
        /// <summary>
        /// Ticks on a 1-2-5 step of samples at least 50 px apart instead of NumberOfGridLines
        /// evenly spaced ones.
        /// </summary>
        public bool VariableScales { get { return MyVariableScales; } set { MyVariableScales = value; RedrawData(); } }
        public bool ShowMeasurementCursors {
            get { return MyShowMeasurementCursors; }
            set {
                MyShowMeasurementCursors = value;
                mnuMeasurement.Checked = value;
                RedrawData();
            }
        }
        public string XScaleFormat { get { return MyFormat; } set { MyFormat = value; } }
        public Font XScaleFont { get { return _XScaleFont; } set { _XScaleFont = value; } }
        public Font YScaleFont { get { return _YScaleFont; } set { _YScaleFont = value; } }
        public Font GateFont { get { return _GateFont; } set { _GateFont = value; } }
        public Font DiagsFont { get { return _DiagsFont; } set { _DiagsFont = value; } }
        /// <summary> Pen widths; non-positive values fall back to 1. </summary>
        public float WFPenWidth { get { return _wfPenWidth; } set { _wfPenWidth = (value > 0) ? value : 1; } }
        public float GridlinePenWidth { get { return _gridPenWidth; } set { _gridPenWidth = (value > 0) ? value : 1; } }
        public float GatePenWidth { get { return _gatePenWidth; } set { _gatePenWidth = (value > 0) ? value : 1; } }
        public float MeasurementPenWidth { get { return _MeasureCursorPenWidth; } set { _MeasureCursorPenWidth = (value > 0) ? value : 1; } }
        public Color ScopeBackgroundColor { get { return MyScopeBackgroundColor; } set { MyScopeBackgroundColor = value; PersistBuffer = null; RedrawData(); } }
        public Color DataColor { get { return MyDataColor; } set { MyDataColor = value; RedrawData(); } }
        public Color GridlineColor { get { return MyGridlineColor; } set { MyGridlineColor = value; RedrawData(); } }
        public Color ScalesBackgroundColor { get { return MyScalesBackgroundColor; } set { MyScalesBackgroundColor = value; RedrawData(); } }
        public Color LabelsColor { get { return MyLabelsColor; } set { MyLabelsColor = value; RedrawData(); } }
        public Color DataPointColor { get { return MyDataPointColor; } set { MyDataPointColor = value; RedrawData(); } }
        public Color SelectionZoomColor { get { return MySelectionZoomColor; } set { MySelectionZoomColor = value; RedrawData(); } }
        public Color StartCursorColor { get { return MyStartCursorColor; } set { MyStartCursorColor = value; } }
        public Color EndCursorColor { get { return MyEndCursorColor; } set { MyEndCursorColor = value; } }

        public int XMeasurementCursorLeft { get { return MyXMeasurementCursorLeft; } set { MyXMeasurementCursorLeft = value; RedrawData(); } }
        public int XMeasurementCursorRight { get { return MyXMeasurementCursorRight; } set { MyXMeasurementCursorRight = value; RedrawData(); } }
        public int YMeasurementCursorTop { get { return MyYMeasurementCursorTop; } set { MyYMeasurementCursorTop = value; RedrawData(); } }
        public int YMeasurementCursorBottom { get { return MyYMeasurementCursorBottom; } set { MyYMeasurementCursorBottom = value; RedrawData(); } }
        /// <summary> Times of the X cursors in microseconds, the unit ALGateScopeControl shows them in. </summary>
        public decimal XMeasurementCursorStartTime { get { return ConvertXPixelToTime(MyXMeasurementCursorLeft + GetYLabelWidth()) * 1000000; } }
        public decimal XMeasurementCursorEndTime { get { return ConvertXPixelToTime(MyXMeasurementCursorRight + GetYLabelWidth()) * 1000000; } }
        public decimal XMeasurementCursorTimeSpan { get { return XMeasurementCursorEndTime - XMeasurementCursorStartTime; } }
        /// <summary> Voltages of the Y cursor rows on the display channel's axes. </summary>
        public decimal YMeasurementCursorStartVoltage { get { return ConvertScopePixelToVoltage(MyYMeasurementCursorTop, true); } }
        public decimal YMeasurementCursorEndVoltage { get { return ConvertScopePixelToVoltage(MyYMeasurementCursorBottom, true); } }
        public decimal YMeasurementCursorVoltageSpan { get { return YMeasurementCursorStartVoltage - YMeasurementCursorEndVoltage; } }

        protected int GetXLabelHeight() { return MyXLabelsEnabled ? MyXLabelHeight : 0; }
        protected int GetYLabelWidth() { return MyYLabelsEnabled ? MyYLabelWidth : 0; }
        protected int ScopeDisplayWidth { get { return this.Width - GetYLabelWidth(); } }
        protected int ScopeDisplayHeight { get { return this.Height - GetXLabelHeight(); } }
        /// <summary> Sample number of the display waveform to control X pixel, and back, for the window. </summary>
        protected decimal ConvertXSample(decimal Sample) { return MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, Sample); }
        protected decimal ConvertXPixel(int X) { return MyWaveform.ConvertXPixel((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, X); }
        /// <summary>
        /// Capped at 100000 px beyond either edge so that the int casts and drawing calls stay in
        /// range when zoomed far in.
        /// </summary>
        protected decimal ConvertTimeToXPixel(decimal Seconds) {
            decimal X = ConvertXSample(MyWaveform.ConvertTimeToSample(Seconds, true));
            return Math.Max(-100000, Math.Min(this.Width + 100000, X));
        }
        /// <summary> Without a waveform the time comes straight from the window in seconds. </summary>
        protected decimal ConvertXPixelToTime(int X) {
            if (MyWaveform == null || MyWaveform.SamplingRateHz == 0)
                return MyScopeDisplayStartTimeInSeconds + (X - GetYLabelWidth()) * MyScopeDisplayLengthInSeconds / Math.Max(1, ScopeDisplayWidth - 1);
            return MyWaveform.ConvertSampleToTime(ConvertXPixel(X), true);
        }
        /// <summary>
        /// The strip and the voltage range a channel is drawn in. Every mode but All_Own uses the
        /// whole plot and the scope's range; All_Own gives each channel an equal strip and, for
        /// the channels other than the display channel, their own input range.
        /// </summary>
        protected void GetChannelArea(int Channel, out int Top, out int Height, out decimal MinV, out decimal MaxV) {
            Top = 0;
            Height = ScopeDisplayHeight;
            MinV = MyScopeMinimumVoltage;
            MaxV = MyScopeMaximumVoltage;
            if (MyDisplayMode != eDisplayMode.All_Own || MyWaveforms.Length < 2 || Channel < 0 || Channel >= MyWaveforms.Length) return;
            Height = ScopeDisplayHeight / MyWaveforms.Length;
            Top = Channel * Height;
            if (Channel != MyDisplayChannel && MyVoltageRanges[Channel] > 0) {
                MaxV = MyVoltageRanges[Channel] / 2;
                MinV = -MaxV;
            }
        }
        protected decimal ConvertVoltageToPixel(int Channel, decimal Voltage) {
            int Top, Height;
            decimal MinV, MaxV;
            GetChannelArea(Channel, out Top, out Height, out MinV, out MaxV);
            return Top + (MaxV - Voltage) * Height / (MaxV - MinV);
        }
        protected decimal ConvertScopeVoltageToPixel(decimal Voltage) { return ConvertVoltageToPixel(MyDisplayChannel, Voltage); }
        /// <summary>
        /// Absolute maps a control row to a voltage on the display channel's axes; relative turns
        /// a pixel distance into a voltage difference.
        /// </summary>
        protected decimal ConvertScopePixelToVoltage(decimal Pixel, bool Absolute) {
            int Top, Height;
            decimal MinV, MaxV;
            GetChannelArea(MyDisplayChannel, out Top, out Height, out MinV, out MaxV);
            decimal VoltsPerPixel = (MaxV - MinV) / Height;
            if (!Absolute) return Pixel * VoltsPerPixel;
            return MaxV - (Pixel - Top) * VoltsPerPixel;
        }
        /// <summary> Truncates a time to a whole sample of the display waveform's rate. </summary>
        protected decimal SnapTimeToSamples(decimal Seconds) {
            long SampleNo = (long)(Seconds * MyWaveform.SamplingRateHz);
            return SampleNo / MyWaveform.SamplingRateHz;
        }
        /// <summary> Distance travelled by sound in the given time, in DistanceUnits. </summary>
        protected decimal ConvertTimeToDistance(decimal Seconds) {
            decimal Meters = Seconds * MyUltraSoundVelocity;
            if (MyDivideDistanceByTwo) Meters /= 2;
            switch ((MyDistanceUnits == null) ? "" : MyDistanceUnits.ToLower()) {
                case "cm": return Meters * 100;
                case "mm": return Meters * 1000;
                case "um": return Meters * 1000000;
                case "in": return Meters / 0.0254m;
                default: return Meters;
            }
        }
        protected string FormatNumber(decimal Value) {
            try {
                return Value.ToString(MyFormat);
            }
            catch (FormatException) {
                return "error";
            }
        }

        /// <summary>
        /// Applies the fitting modes and queues a paint. Waveforms arrive on the acquisition
        /// threads, so the invalidation is passed to the control's own thread.
        /// </summary>
        public void RedrawData() {
            if (MyScopeMode == ALWaveformDisplayMode.FitPoints) LengthInSamples = ScopeDisplayWidth;
            else if (MyScopeMode == ALWaveformDisplayMode.FullWaveform) ShowFullWaveform();
            if (this.InvokeRequired) this.BeginInvoke(new MethodInvoker(this.Invalidate));
            else this.Invalidate();
        }
        protected void ShowFullWaveform() {
            if (MyWaveform == null || MyWaveform.WaveformData == null) return;
            StartSample = 0;
            LengthInSamples = MyWaveform.WaveformData.Length;
        }

        /// <summary> Hot spots are rebuilt before each frame so that hit-testing matches what is drawn. </summary>
        protected override void OnPaint(PaintEventArgs e) {
            try {
                SetupGateHotSpots();
                SetupCursorHotSpots();
                DoDrawing(e.Graphics);
            }
            catch (Exception Fail) {
                Console.WriteLine(Fail.Message);
            }
        }
        protected override void OnPaintBackground(PaintEventArgs pevent) {
        }
        protected void ALScopeDisplay_Resize(object sender, System.EventArgs e) {
            RedrawData();
        }

        /// <summary>
        /// The draw order sets the layering: traces, cursors, gates and hot spots, then the axis
        /// bands, which cover anything drawn into the margins, and the diagnostics text on top.
        /// </summary>
        protected void DoDrawing(Graphics G) {
            try {
                CalculateXScaleHeight(G);
                CalculateYScaleWidth(G);
                DrawBackground(G);
                DrawSelection(G);
                DrawFFTRegion(G);
                DrawTraces(G);
                DrawMeasurementCursors(G);
                DrawDataPoints(G);
                DrawGates(G);
                DrawHotSpots(G);
                DrawXScale(G);
                DrawYScale(G);
                DrawDiagText(G);
            }
            catch (Exception Fail) {
                Console.WriteLine(Fail.Message);
            }
        }
        private void CalculateXScaleHeight(Graphics G) {
            MyXLabelHeight = (int)G.MeasureString("0.00", _XScaleFont).Height + 9;
        }
        private void CalculateYScaleWidth(Graphics G) {
            MyYLabelWidth = (int)G.MeasureString("-00.000 V", _YScaleFont).Width + 1;
        }

        /// <summary>
        /// Clears the frame, or with persistence draws the accumulated traces as the background,
        /// adding the newest traces to them first.
        /// </summary>
        protected void DrawBackground(Graphics G) {
            if (!MyPersist && !MyLockingPersist) {
                PersistBuffer = null;
                G.Clear(MyScopeBackgroundColor);
                return;
            }
            string Key = string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8}", MyScopeDisplayStartTimeInSeconds, MyScopeDisplayLengthInSeconds,
                MyScopeMinimumVoltage, MyScopeMaximumVoltage, this.Width, this.Height, MyDisplayMode, MyDisplayChannel, MyScopeMode);
            if (PersistBuffer == null || Key != PersistKey) {
                if (PersistBuffer != null) PersistBuffer.Dispose();
                PersistBuffer = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height));
                using (Graphics PG = Graphics.FromImage(PersistBuffer)) PG.Clear(MyScopeBackgroundColor);
                PersistKey = Key;
            }
            if (NewPersistData) {
                using (Graphics PG = Graphics.FromImage(PersistBuffer)) {
                    if (!MyLockingPersist) PG.FillRectangle(new SolidBrush(Color.FromArgb(64, MyScopeBackgroundColor)), 0, 0, this.Width, this.Height);
                    DrawTraces(PG);
                }
                NewPersistData = false;
            }
            G.DrawImageUnscaled(PersistBuffer, 0, 0);
        }

        /// <summary> Shades the Region Zoom span over the plot height. </summary>
        protected void DrawSelection(Graphics G) {
            if (MySelectionEndSample == MySelectionStartSample || MyWaveform == null) return;
            int X0 = (int)ConvertXSample(Math.Min(MySelectionStartSample, MySelectionEndSample));
            int X1 = (int)ConvertXSample(Math.Max(MySelectionStartSample, MySelectionEndSample));
            G.FillRectangle(new SolidBrush(MySelectionZoomColor), X0, 0, X1 - X0, ScopeDisplayHeight);
        }

        /// <summary>
        /// Marks the time window that FFTScope computes its spectrum from, when its Show Region
        /// item is checked: filled half-transparent, or outlined.
        /// </summary>
        protected void DrawFFTRegion(Graphics G) {
            if (MyFFTScope == null || !MyFFTScope.ShowFFTRegion || MyWaveform == null) return;
            int X0 = (int)ConvertTimeToXPixel(MyFFTScope.FFTStartInSeconds);
            int X1 = (int)ConvertTimeToXPixel(MyFFTScope.FFTStartInSeconds + MyFFTScope.FFTLengthInSeconds);
            if (MyFFTScope.FillFFTRegion) G.FillRectangle(new SolidBrush(Color.FromArgb(96, MyFFTScope.FFTRegionColor)), X0, 0, X1 - X0, ScopeDisplayHeight);
            else G.DrawRectangle(new Pen(MyFFTScope.FFTRegionColor, _gridPenWidth), X0, 0, X1 - X0, ScopeDisplayHeight - 1);
        }

        /// <summary>
        /// The other channels first (not in Single mode), then the display channel on top, which
        /// leaves its points in Points for DrawDataPoints.
        /// </summary>
        protected void DrawTraces(Graphics G) {
            if (MyDisplayMode != eDisplayMode.Single) {
                for (int Channel = 0; Channel < MyWaveforms.Length; Channel++) {
                    if (Channel != MyDisplayChannel && MyWaveforms[Channel] != null)
                        DrawChannel(G, MyWaveforms[Channel], Channel, ChannelColors[Channel % ChannelColors.Length]);
                }
            }
            Points = new Point[0];
            PeakPreserved = false;
            if (MyWaveform != null) DrawChannel(G, MyWaveform, MyDisplayChannel, MyDataColor);
        }
        protected void DrawChannel(Graphics G, ALWaveform Waveform, int Channel, Color TraceColor) {
            if (MyScopeMode == ALWaveformDisplayMode.Ghosted)
                DrawData(G, GeneratePoints(Waveform, Channel, true, out PeakPreserved), PeakPreserved, Color.FromArgb(96, TraceColor));
            Points = GeneratePoints(Waveform, Channel, MyScopeMode == ALWaveformDisplayMode.Rectified, out PeakPreserved);
            DrawData(G, Points, PeakPreserved, TraceColor);
        }
        /// <summary>
        /// Screen points of a waveform over the time window, its voltage range placed inside its
        /// channel's area. When there are more samples than pixels the points come in pairs, the
        /// extremes of each column.
        /// </summary>
        protected Point[] GeneratePoints(ALWaveform Waveform, int Channel, bool Rectified, out bool PeakPreserved) {
            decimal SamplesPerBin;
            long First = (long)Waveform.ConvertTimeToSample(MyScopeDisplayStartTimeInSeconds, true);
            long Length = (long)Waveform.ConvertTimeToSample(MyScopeDisplayLengthInSeconds, false);
            PeakPreserved = false;
            if (Length < 2 || Waveform.WaveformData == null) return new Point[0];
            int YIntercept = (int)ConvertVoltageToPixel(Channel, Waveform.MaxVoltage);
            int YScalar = (int)ConvertVoltageToPixel(Channel, Waveform.MinVoltage) - YIntercept;
            return Waveform.GetWaveformPoints(First, Length, GetYLabelWidth(), YIntercept, ScopeDisplayWidth, YScalar, false, true, Rectified, out PeakPreserved, out SamplesPerBin);
        }
        /// <summary> Screen point of one sample of the display waveform. </summary>
        protected Point GetWaveformPoint(decimal Sample) {
            bool PeakPreserved;
            decimal SamplesPerBin;
            int YIntercept = (int)ConvertScopeVoltageToPixel(MyWaveform.MaxVoltage);
            int YScalar = (int)ConvertScopeVoltageToPixel(MyWaveform.MinVoltage) - YIntercept;
            return MyWaveform.GetWaveformPoint((long)Sample, (long)StartSample, (long)LengthInSamples, GetYLabelWidth(), YIntercept, ScopeDisplayWidth, YScalar, false, true, out PeakPreserved, out SamplesPerBin);
        }
        /// <summary> A normal trace is one polyline; peak-preserved pairs are drawn as vertical segments. </summary>
        protected void DrawData(Graphics G, Point[] TracePoints, bool PeakPreserved, Color TraceColor) {
            if (TracePoints.Length < 2) return;
            Pen DataPen = new Pen(TraceColor, _wfPenWidth);
            if (!PeakPreserved) G.DrawLines(DataPen, TracePoints);
            else {
                for (int i = 0; i < TracePoints.Length - 1; i += 2) {
                    if (TracePoints[i].Y == TracePoints[i + 1].Y) TracePoints[i + 1].Y += 1;
                    G.DrawLine(DataPen, TracePoints[i], TracePoints[i + 1]);
                }
            }
        }
        protected void DrawDataPoints(Graphics G) {
            if (PeakPreserved || !MyDataPointsEnabled) return;
            for (int i = 0; i < Points.Length; i++)
                G.FillRectangle(new SolidBrush(MyDataPointColor), new Rectangle(Points[i].X - 3, Points[i].Y - 3, 6, 6));
        }

        /// <summary> X cursors are full-height lines over the plot area, Y cursors span its width. </summary>
        protected void DrawMeasurementCursors(Graphics G) {
            if (!MyShowMeasurementCursors) return;
            Pen StartPen = new Pen(MyStartCursorColor, _MeasureCursorPenWidth);
            Pen EndPen = new Pen(MyEndCursorColor, _MeasureCursorPenWidth);
            int StartX = MyXMeasurementCursorLeft + GetYLabelWidth();
            int EndX = MyXMeasurementCursorRight + GetYLabelWidth();
            G.DrawLine(StartPen, StartX, 0, StartX, ScopeDisplayHeight);
            G.DrawLine(EndPen, EndX, 0, EndX, ScopeDisplayHeight);
            G.DrawLine(StartPen, GetYLabelWidth(), MyYMeasurementCursorTop, this.Width, MyYMeasurementCursorTop);
            G.DrawLine(EndPen, GetYLabelWidth(), MyYMeasurementCursorBottom, this.Width, MyYMeasurementCursorBottom);
        }

        /// <summary> The two ends of a gate's threshold line (its negated threshold when Negative is set). </summary>
        protected Point[] ComputeGatePoints(ALGate Gate, bool Negative) {
            int Y = (int)ConvertScopeVoltageToPixel(Negative ? -Gate.ThresholdVoltage : Gate.ThresholdVoltage);
            return new Point[] {
                new Point((int)ConvertTimeToXPixel(Gate.AbsoluteStartInSeconds), Y),
                new Point((int)ConvertTimeToXPixel(Gate.AbsoluteStartInSeconds + Gate.LengthInSeconds), Y) };
        }
        /// <summary>
        /// The Absolute gate (the acquisition window) fills the X band under its span, the
        /// Waveform gate the middle half of it.
        /// </summary>
        protected Rectangle ComputeBandGateRectangle(ALGate Gate) {
            int X0 = (int)ConvertTimeToXPixel(Gate.AbsoluteStartInSeconds);
            int X1 = (int)ConvertTimeToXPixel(Gate.AbsoluteStartInSeconds + Gate.LengthInSeconds);
            int Quarter = GetXLabelHeight() / 4;
            if (Gate.GateName == ALGateTree.AbsoluteGateName) return new Rectangle(X0, ScopeDisplayHeight + 1, X1 - X0, GetXLabelHeight());
            return new Rectangle(X0, ScopeDisplayHeight + Quarter, X1 - X0, 2 * Quarter);
        }
        protected bool IsBandGate(string GateName) { return GateName == ALGateTree.AbsoluteGateName || GateName == ALGateTree.FollowingWaveformGateName; }

        /// <summary>
        /// Two passes, so that the selected gate is drawn last and stays on top. The band gates
        /// are drawn by DrawXScale.
        /// </summary>
        protected void DrawGates(Graphics G) {
            if (MyGateTree == null || MyWaveform == null) return;
            string[] Names = MyGateTree.GetAllGateNames();
            foreach (string Name in Names) {
                if (!IsBandGate(Name) && Name != MyGateTree.SelectedGateName) DrawGate(MyGateTree.GetGate(Name), G);
            }
            if (MyGateTree.SelectedGate != null && !IsBandGate(MyGateTree.SelectedGateName)) DrawGate(MyGateTree.SelectedGate, G);
        }
        /// <summary>
        /// The threshold line from the gate's start to its end in the gate's colour, a dashed
        /// mirror line for an absolute threshold, a hatched edge on the crossing side of an edge
        /// gate, a tick in the followed gate's colour for a following gate, then the results and
        /// the annotation.
        /// </summary>
        protected void DrawGate(ALGate Gate, Graphics G) {
            Pen GatePen = new Pen(Gate.GateColor, _gatePenWidth);
            Point[] Ends = ComputeGatePoints(Gate, false);
            G.DrawLine(GatePen, Ends[0], Ends[1]);
            if (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing || Gate.PeakMode == ALPeakMode.FallingEdgeCrossing) {
                int Side = (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing) ? -2 : 2;
                G.DrawLine(new Pen(new HatchBrush(HatchStyle.Vertical, Gate.GateColor, Color.Transparent), _gatePenWidth + 2),
                    Ends[0].X, Ends[0].Y + Side, Ends[1].X, Ends[1].Y + Side);
            }
            if (Gate.AbsoluteThreshold) {
                Point[] Mirror = ComputeGatePoints(Gate, true);
                GatePen.DashStyle = DashStyle.Dash;
                G.DrawLine(GatePen, Mirror[0], Mirror[1]);
            }
            if (Gate.IsFollowing) G.DrawLine(new Pen(Gate.FollowedColor, _gatePenWidth + 1), Ends[0].X, Ends[0].Y - 4, Ends[0].X, Ends[0].Y + 4);
            DrawGateResults(Gate, G);
            if (MyAnnotationMode == ALAnnotationMode.All || (MyAnnotationMode == ALAnnotationMode.Selected && Gate == MyGateTree.SelectedGate))
                DrawGateAnnotation(Gate, Ends[0], G);
        }
        /// <summary>
        /// The event a gate found: its positive peak for Data gates, its crossing for edge gates.
        /// The time is relative to the gate start.
        /// </summary>
        protected bool GetGateEventTime(ALGate Gate, out decimal TOFSeconds) {
            TOFSeconds = 0;
            if (Gate.PeakMode == ALPeakMode.Data && Gate.Results.PositivePeakFound) TOFSeconds = Gate.Results.PositivePeakTOFSeconds;
            else if (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing && Gate.Results.RisingEdgeFound) TOFSeconds = Gate.Results.RisingEdgeTOFSeconds;
            else if (Gate.PeakMode == ALPeakMode.FallingEdgeCrossing && Gate.Results.FallingEdgeFound) TOFSeconds = Gate.Results.FallingEdgeTOFSeconds;
            else return false;
            return true;
        }
        /// <summary>
        /// Data gates get dots at the peaks they found; edge gates a thicker segment from the
        /// sample before the crossing to the crossing.
        /// </summary>
        protected void DrawGateResults(ALGate Gate, Graphics G) {
            Brush GateBrush = new SolidBrush(Gate.GateColor);
            decimal TOFSeconds;
            if (Gate.PeakMode == ALPeakMode.Data) {
                if (Gate.Results.PositivePeakFound) DrawResultDot(G, GateBrush, Gate.AbsoluteStartInSeconds + Gate.Results.PositivePeakTOFSeconds, Gate.Results.PositivePeakVoltage);
                if (Gate.Results.NegativePeakFound) DrawResultDot(G, GateBrush, Gate.AbsoluteStartInSeconds + Gate.Results.NegativePeakTOFSeconds, Gate.Results.NegativePeakVoltage);
            }
            else if (GetGateEventTime(Gate, out TOFSeconds)) {
                decimal Sample = MyWaveform.ConvertTimeToSample(Gate.AbsoluteStartInSeconds + TOFSeconds, true);
                G.DrawLine(new Pen(GateBrush, _wfPenWidth + 1), GetWaveformPoint(Sample - 1), GetWaveformPoint(Sample));
            }
        }
        protected void DrawResultDot(Graphics G, Brush GateBrush, decimal Seconds, decimal Voltage) {
            int X = (int)ConvertTimeToXPixel(Seconds);
            int Y = (int)ConvertScopeVoltageToPixel(Voltage);
            G.FillEllipse(GateBrush, X - 3, Y - 3, 6, 6);
        }
        /// <summary>
        /// The gate's name above its start and, once it found its event, the time of the event
        /// and the distance sound travels in it. The time counts from the crossing of the gate it
        /// follows, or from zero for a gate that follows none.
        /// </summary>
        protected void DrawGateAnnotation(ALGate Gate, Point Start, Graphics G) {
            string Text = Gate.GateName;
            decimal TOFSeconds;
            if (GetGateEventTime(Gate, out TOFSeconds)) {
                decimal Reference = Gate.IsFollowing ? MyGateTree.GetGate(Gate.FollowedGateName).FollowOffsetInSeconds : 0;
                decimal Seconds = Gate.AbsoluteStartInSeconds + TOFSeconds - Reference;
                Text += ": " + FormatNumber(Seconds * 1000000) + " us / " + FormatNumber(ConvertTimeToDistance(Seconds)) + " " + MyDistanceUnits;
            }
            SizeF Dims = G.MeasureString(Text, _GateFont);
            G.DrawString(Text, _GateFont, new SolidBrush(Gate.GateColor), Start.X, Start.Y - Dims.Height - 2);
        }
        protected void DrawBandGates(Graphics G) {
            if (MyGateTree == null || MyWaveform == null) return;
            foreach (string Name in new string[] { ALGateTree.AbsoluteGateName, ALGateTree.FollowingWaveformGateName }) {
                ALGate Gate = MyGateTree.GetGate(Name);
                if (Gate == null) continue;
                Color BandColor = (Name == ALGateTree.AbsoluteGateName) ? Gate.GateColor : Color.FromArgb(127, Gate.GateColor);
                G.FillRectangle(new SolidBrush(BandColor), ComputeBandGateRectangle(Gate));
            }
        }
        /// <summary> In Gates mode, outlines the handles of the selected gate. </summary>
        protected void DrawHotSpots(Graphics G) {
            if (MyMouseMode != ALScopeMouseMode.Gates || MyGateTree == null) return;
            foreach (ALHotSpot HotSpot in MyHotSpots.HotSpots) {
                if (HotSpot.DrawRegion && HotSpot.Object != null && HotSpot.Object == MyGateTree.SelectedGate)
                    G.DrawRectangle(Pens.LightGray, HotSpot.HotSpotArea);
            }
        }

        /// <summary>
        /// Gridlines through the plot at each tick, then the X band: background, band gates,
        /// baseline, ticks and labels (microseconds, or sample numbers with ShowSamples). Fixed
        /// scales place NumberOfGridLines ticks evenly over the window; variable scales put them
        /// on a 1-2-5 step of samples at least 50 px apart.
        /// </summary>
        protected void DrawXScale(Graphics G) {
            int BandTop = ScopeDisplayHeight;
            ArrayList Ticks = new ArrayList();
            if (MyWaveform != null && LengthInSamples >= 2) {
                if (MyVariableScales) {
                    decimal PixelsPerSample = (decimal)(ScopeDisplayWidth - 1) / (LengthInSamples - 1);
                    long Step = OneTwoFiveTen(50 / PixelsPerSample);
                    for (long i = ((long)StartSample / Step) * Step; i < StartSample + LengthInSamples; i += Step)
                        if (i >= StartSample) Ticks.Add((decimal)i);
                }
                else {
                    for (int j = 0; j < MyNumberOfGridLines; j++)
                        Ticks.Add((LengthInSamples - 1) * j / Math.Max(1, MyNumberOfGridLines - 1) + StartSample);
                }
            }
            if (MyShowGridlines) {
                Pen DashDotPen = new Pen(MyGridlineColor, _gridPenWidth);
                DashDotPen.DashStyle = DashStyle.DashDot;
                foreach (decimal Sample in Ticks) {
                    int X = (int)ConvertXSample(Sample);
                    G.DrawLine(DashDotPen, X, 0, X, BandTop);
                }
            }
            if (!MyXLabelsEnabled) return;
            Brush LabelsBrush = new SolidBrush(MyLabelsColor);
            Pen LabelsPen = new Pen(LabelsBrush, 1);
            G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, BandTop, this.Width, this.Height - BandTop);
            DrawBandGates(G);
            G.DrawLine(LabelsPen, 0, BandTop, this.Width, BandTop);
            foreach (decimal Sample in Ticks) {
                int X = (int)ConvertXSample(Sample);
                string Label = MyShowSamples ? FormatNumber(Sample) : FormatNumber(MyWaveform.ConvertSampleToTime(Sample, true) * 1000000);
                SizeF Dims = G.MeasureString(Label, _XScaleFont);
                G.DrawLine(LabelsPen, X, BandTop + 1, X, BandTop + 5);
                G.DrawString(Label, _XScaleFont, LabelsBrush, X - Dims.Width / 2, BandTop + 8);
            }
            G.DrawString(MyShowSamples ? "[S]" : "[us]", _XScaleFont, LabelsBrush, 3, BandTop + 7);
        }
        /// <summary> Rounds up to the next value of the 1, 2, 5, 10, 20 series. </summary>
        protected long OneTwoFiveTen(decimal Value) {
            long Multiplier = 1;
            while (true) {
                if (Value <= Multiplier) return Multiplier;
                if (Value <= 2 * Multiplier) return 2 * Multiplier;
                if (Value <= 5 * Multiplier) return 5 * Multiplier;
                Multiplier *= 10;
            }
        }
        /// <summary>
        /// Quarter gridlines and five voltage labels (three per strip in All_Own) for each
        /// channel area, with a line between the strips.
        /// </summary>
        protected void DrawYScale(Graphics G) {
            int Areas = (MyDisplayMode == eDisplayMode.All_Own && MyWaveforms.Length > 1) ? MyWaveforms.Length : 1;
            Brush LabelsBrush = new SolidBrush(MyLabelsColor);
            Pen LabelsPen = new Pen(LabelsBrush, 1);
            Pen DashDotPen = new Pen(MyGridlineColor, _gridPenWidth);
            DashDotPen.DashStyle = DashStyle.DashDot;
            if (MyYLabelsEnabled) G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, 0, GetYLabelWidth(), ScopeDisplayHeight);
            float LabelHeight = G.MeasureString("0", _YScaleFont).Height;
            for (int Area = 0; Area < Areas; Area++) {
                int Top, Height;
                decimal MinV, MaxV;
                GetChannelArea((Areas == 1) ? MyDisplayChannel : Area, out Top, out Height, out MinV, out MaxV);
                if (Area > 0) G.DrawLine(LabelsPen, GetYLabelWidth(), Top, this.Width, Top);
                for (int i = 0; i <= 4; i++) {
                    int Y = Top + Height * i / 4;
                    if (MyShowGridlines && i > 0 && i < 4) G.DrawLine(DashDotPen, GetYLabelWidth(), Y, this.Width, Y);
                    if (MyYLabelsEnabled && (Areas == 1 || i % 2 == 0))
                        G.DrawString((MaxV - (MaxV - MinV) * i / 4).ToString("0.###") + " V", _YScaleFont, LabelsBrush, 2, Y - LabelHeight * i / 4);
                }
            }
            if (MyYLabelsEnabled) G.DrawLine(LabelsPen, GetYLabelWidth(), 0, GetYLabelWidth(), ScopeDisplayHeight);
        }
        protected void DrawDiagText(Graphics G) {
            if (MyDiagText == null || MyDiagText.Length == 0) return;
            SizeF Dims = G.MeasureString(MyDiagText, _DiagsFont);
            G.DrawString(MyDiagText, _DiagsFont, new SolidBrush(MyLabelsColor), GetYLabelWidth() + (ScopeDisplayWidth - Dims.Width) / 2, (ScopeDisplayHeight - Dims.Height) / 2);
        }

        /// <summary>
        /// Rebuilds the gate hot spots: threshold (middle), move (start), the line between them
        /// (threshold and move together) and resize (end) for each gate over the trace, move and
        /// resize at the edges of the band gates. The selected gate's come first, so they win
        /// where gates overlap. No gate hot spots exist unless AllowUserGateManipulation.
        /// </summary>
        protected void SetupGateHotSpots() {
            MyHotSpots.Clear();
            if (MyGateTree == null || MyWaveform == null || !AllowUserGateManipulation) return;
            foreach (string GateName in MyGateTree.GetAllGateNames()) {
                ALGate Gate = MyGateTree.GetGate(GateName);
                Rectangle Move, Resize;
                if (IsBandGate(GateName)) {
                    if (!MyXLabelsEnabled) continue;
                    Rectangle Band = ComputeBandGateRectangle(Gate);
                    Move = new Rectangle(Band.Left - HotSpotSubtractSize.Width, Band.Top, HotSpotSize.Width, Band.Height);
                    Resize = new Rectangle(Band.Right - HotSpotSubtractSize.Width, Band.Top, HotSpotSize.Width, Band.Height);
                }
                else {
                    Point[] Ends = ComputeGatePoints(Gate, false);
                    Move = new Rectangle(Ends[0] - HotSpotSubtractSize, HotSpotSize);
                    Resize = new Rectangle(Ends[1] - HotSpotSubtractSize, HotSpotSize);
                    Point Middle = new Point((Ends[0].X + Ends[1].X) / 2, Ends[0].Y);
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Threshold", Gate, new Rectangle(Middle - HotSpotSubtractSize, HotSpotSize), Cursors.SizeNS, true));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "ThresholdMove", Gate, Rectangle.FromLTRB(Move.Right, Move.Top, Resize.Left, Move.Bottom), Cursors.SizeAll, false));
                }
                MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Move", Gate, Move, Cursors.SizeAll, true));
                MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Resize", Gate, Resize, Cursors.SizeWE, true));
            }
            MyHotSpots.BringToFront(MyGateTree.SelectedGateName);
        }
        /// <summary>
        /// Grab strips 4 px wide along the measurement cursors, when they are shown. Their tags
        /// contain "Cursor" and they have no gate object.
        /// </summary>
        protected void SetupCursorHotSpots() {
            if (!MyShowMeasurementCursors) return;
            int LeftX = MyXMeasurementCursorLeft + GetYLabelWidth();
            int RightX = MyXMeasurementCursorRight + GetYLabelWidth();
            MyHotSpots.AddHotSpot("XCursorLeft", new ALHotSpot("XCursorLeft", "Move", null, new Rectangle(LeftX - 2, 0, 4, ScopeDisplayHeight), Cursors.SizeWE, true));
            MyHotSpots.AddHotSpot("XCursorRight", new ALHotSpot("XCursorRight", "Move", null, new Rectangle(RightX - 2, 0, 4, ScopeDisplayHeight), Cursors.SizeWE, true));
            MyHotSpots.AddHotSpot("YCursorTop", new ALHotSpot("YCursorTop", "Move", null, new Rectangle(GetYLabelWidth(), MyYMeasurementCursorTop - 2, ScopeDisplayWidth, 4), Cursors.SizeNS, true));
            MyHotSpots.AddHotSpot("YCursorBottom", new ALHotSpot("YCursorBottom", "Move", null, new Rectangle(GetYLabelWidth(), MyYMeasurementCursorBottom - 2, ScopeDisplayWidth, 4), Cursors.SizeNS, true));
        }

        /// <summary>
        /// Starts a drag by storing the press point and the values that MouseUpdate offsets from.
        /// Only the left button counts, and nothing starts without a waveform or in None mode.
        /// </summary>
        protected void ALScopeDisplay_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) return;
            if (MyWaveform == null || MyWaveform.WaveformData == null || MyMouseMode == ALScopeMouseMode.None) return;
            MyALMouseHelper.StartLocation = new Point(e.X, e.Y);
            MyALMouseHelper.CurrentLocation = MyALMouseHelper.StartLocation;
            MyALMouseHelper.UserObject = null;
            MyALMouseHelper.Active = true;
            if (MyMouseMode == ALScopeMouseMode.Zoom || MyMouseMode == ALScopeMouseMode.Pan) {
                MyALMouseHelper.UserValue = this.StartSample;
                MyALMouseHelper.UserValue2 = this.LengthInSamples;
            }
            else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                MySelectionStartSample = (long)ConvertXPixel(e.X);
                MySelectionEndSample = MySelectionStartSample;
            }
            else if (MyMouseMode == ALScopeMouseMode.Gates) {
                ALHotSpot HotSpot = MyHotSpots.HotSpotAt(new Point(e.X, e.Y));
                if (HotSpot == null) {
                    // A press on empty space clears the selection and starts no drag.
                    if (MyGateTree != null) MyGateTree.SelectGate("NONE");
                    MyALMouseHelper.Active = false;
                    RedrawData();
                }
                else if (HotSpot.Object is ALGate) {
                    ALGate Gate = (ALGate)HotSpot.Object;
                    MyGateTree.SelectGate(HotSpot.Tag);
                    MyGateMouseMode = (ALGateMouseMode)Enum.Parse(typeof(ALGateMouseMode), HotSpot.HotSpotType);
                    MyALMouseHelper.UserObject = Gate;
                    if (MyGateMouseMode == ALGateMouseMode.Threshold) MyALMouseHelper.UserValue = Gate.ThresholdVoltage;
                    else if (MyGateMouseMode == ALGateMouseMode.Resize) MyALMouseHelper.UserValue = Gate.LengthInSeconds;
                    else MyALMouseHelper.UserValue = Gate.AbsoluteStartInSeconds;
                    MyALMouseHelper.UserValue2 = Gate.ThresholdVoltage;
                }
                else {
                    MyALMouseHelper.UserObject = HotSpot.Tag;
                    MyGateMouseMode = HotSpot.Tag.StartsWith("X") ? ALGateMouseMode.StandardXLocation : ALGateMouseMode.StandardYLocation;
                    FireMeasurementCursorChanged();
                }
            }
        }

        /// <summary> Applies one drag step, always computed from the values stored at the press. </summary>
        protected void MouseUpdate(int X, int Y) {
            if (MyWaveform == null || MyWaveform.WaveformData == null) return;
            if (MyMouseMode == ALScopeMouseMode.None || !MyALMouseHelper.Active) return;
            MyALMouseHelper.CurrentLocation = new Point(X, Y);
            bool CanZoom = (MyScopeMode != ALWaveformDisplayMode.FitPoints && MyScopeMode != ALWaveformDisplayMode.FullWaveform);

            if (MyMouseMode == ALScopeMouseMode.Zoom && CanZoom) {
                // Dragging down 100 px doubles the window about its centre, dragging up halves it;
                // a horizontal drag pans at the same time.
                decimal NewLength = MyALMouseHelper.UserValue2 * (decimal)Math.Pow(2, MyALMouseHelper.DeltaY / 100.0);
                if (NewLength > 2) {
                    StartSample = MyALMouseHelper.UserValue + (MyALMouseHelper.UserValue2 - NewLength) / 2 - NewLength / ScopeDisplayWidth * MyALMouseHelper.DeltaX;
                    LengthInSamples = NewLength;
                }
            }
            else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                MySelectionEndSample = (long)ConvertXPixel(X);
            }
            else if (MyMouseMode == ALScopeMouseMode.Pan && MyScopeMode != ALWaveformDisplayMode.FullWaveform) {
                // Panning always follows the mouse, even with StaticUpdatesEnabled off.
                StartSample = MyALMouseHelper.UserValue - MyALMouseHelper.UserValue2 / ScopeDisplayWidth * MyALMouseHelper.DeltaX;
                RedrawData();
            }
            else if (MyMouseMode == ALScopeMouseMode.Gates && MyALMouseHelper.UserObject is ALGate) {
                ALGate Gate = (ALGate)MyALMouseHelper.UserObject;
                decimal DeltaSeconds = ConvertXPixelToTime(X) - ConvertXPixelToTime(MyALMouseHelper.StartLocation.X);
                decimal DeltaVolts = ConvertScopePixelToVoltage(MyALMouseHelper.DeltaY, false);
                if (MyGateMouseMode == ALGateMouseMode.Move || MyGateMouseMode == ALGateMouseMode.ThresholdMove)
                    Gate.AbsoluteStartInSeconds = SnapTimeToSamples(MyALMouseHelper.UserValue + DeltaSeconds);
                if (MyGateMouseMode == ALGateMouseMode.Threshold)
                    Gate.ThresholdVoltage = MyALMouseHelper.UserValue - DeltaVolts;
                else if (MyGateMouseMode == ALGateMouseMode.ThresholdMove)
                    Gate.ThresholdVoltage = MyALMouseHelper.UserValue2 - DeltaVolts;
                else if (MyGateMouseMode == ALGateMouseMode.Resize)
                    Gate.LengthInSeconds = Math.Max(SnapTimeToSamples(MyALMouseHelper.UserValue + DeltaSeconds), 1 / MyWaveform.SamplingRateHz);
            }
            else if (MyMouseMode == ALScopeMouseMode.Gates && MyALMouseHelper.UserObject is string) {
                string Tag = (string)MyALMouseHelper.UserObject;
                if (Tag == "XCursorLeft") MyXMeasurementCursorLeft = X - GetYLabelWidth();
                else if (Tag == "XCursorRight") MyXMeasurementCursorRight = X - GetYLabelWidth();
                else if (Tag == "YCursorTop") MyYMeasurementCursorTop = Y;
                else if (Tag == "YCursorBottom") MyYMeasurementCursorBottom = Y;
            }
            FireMeasurementCursorChanged();
            if (StaticUpdatesEnabled) RedrawData();
        }

        /// <summary>
        /// A left-button drag goes to MouseUpdate. Every move reports the time and voltage under
        /// the mouse; in Gates mode the cursor shape follows the hot spot under it.
        /// </summary>
        protected void ALScopeDisplay_MouseMove(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) MouseUpdate(e.X, e.Y);
            if (eventMouseChanged != null && ScopeDisplayHeight > 0)
                eventMouseChanged(ConvertXPixelToTime(e.X) * 1000000, ConvertScopePixelToVoltage(e.Y, true));
            if (!MyALMouseHelper.Active && MyMouseMode == ALScopeMouseMode.Gates) {
                Point MousePoint = new Point(e.X, e.Y);
                this.Cursor = MyHotSpots.IsHotSpot(MousePoint) ? MyHotSpots.CursorAt(MousePoint) : ModeCursor();
            }
        }

        /// <summary>
        /// Applies the final position, then finishes a region zoom. Dragging right to left is
        /// allowed; both end samples count.
        /// </summary>
        protected void ALScopeDisplay_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) return;
            MouseUpdate(e.X, e.Y);
            if (MyMouseMode == ALScopeMouseMode.RegionZoomX && MySelectionEndSample != MySelectionStartSample) {
                decimal First = Math.Min(MySelectionStartSample, MySelectionEndSample);
                decimal Last = Math.Max(MySelectionStartSample, MySelectionEndSample);
                StartSample = First;
                LengthInSamples = Last - First + 1;
                MySelectionStartSample = 0;
                MySelectionEndSample = 0;
                RedrawData();
            }
            MyALMouseHelper.Active = false;
        }

        protected void mnuPan_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Pan;
        }
        protected void mnuZoom_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Zoom;
        }
        protected void mnuGates_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Gates;
        }
        protected void mnuRegionZoom_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.RegionZoomX;
        }
        protected void mnuNone_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.None;
        }
        /// <summary> Toggles the cursors and reports their values at once. </summary>
        protected void mnuMeasurement_Click(object sender, System.EventArgs e) {
            this.ShowMeasurementCursors = !mnuMeasurement.Checked;
            FireMeasurementCursorChanged();
        }

        /// <summary> Root element name for ToXML. FromXML overwrites it with the name found in the input. </summary>
        public string ConfigNodeName {
            get { return MyConfigNodeName; }
            set { MyConfigNodeName = value; }
        }

        /// <summary>
        /// The properties ToXML saves and ReadSettingsXML restores, by name. Colours are stored as
        /// ARGB integers, enums by name and numbers in the current culture, as ALFFTScopeControl2
        /// does. The label sizes follow the fonts, and the waveforms are acquisition data, not
        /// configuration, so neither is saved.
        /// </summary>
        protected static readonly string[] SettingNames = {
            "XLabelsEnabled", "YLabelsEnabled", "StaticUpdatesEnabled", "DataPointsEnabled", "ShowGridlines",
            "NumberOfGridLines", "ShowSamples", "VariableScales", "ShowMeasurementCursors",
            "ScopeDisplayStartTimeInSeconds", "ScopeDisplayLengthInSeconds", "ScopeMaximumVoltage", "ScopeMinimumVoltage",
            "MouseMode", "ScopeMode", "DisplayMode", "AnnotationMode", "ScopeBackgroundColor", "DataColor",
            "GridlineColor", "ScalesBackgroundColor", "LabelsColor", "DataPointColor", "UltraSoundVelocity",
            "DistanceUnits", "DivideDistanceByTwo" };

        /// <summary> Writes one root element that holds a Settings fragment and the gate tree's own XML. </summary>
        public string ToXML() {
            StringWriter MyStringWriter = new StringWriter();
            XmlTextWriter MyWriter = new XmlTextWriter(MyStringWriter);
            MyWriter.Formatting = Formatting.Indented;
            MyWriter.Indentation = 1;
            MyWriter.IndentChar = '\t';
            MyWriter.WriteStartElement(MyConfigNodeName);

            Config ScopeSettingsConfig = new Config("<Settings/>");
            foreach (string Name in SettingNames) {
                object Value = GetType().GetProperty(Name).GetValue(this, null);
                ScopeSettingsConfig[Name] = (Value is Color) ? ((Color)Value).ToArgb().ToString() : Convert.ToString(Value);
            }
            MyWriter.WriteRaw(ScopeSettingsConfig.ToXML());
            if (MyGateTree != null) MyWriter.WriteRaw(MyGateTree.ToXML());
            MyWriter.WriteEndElement();
            MyWriter.Flush();
            return MyStringWriter.ToString();
        }

        /// <summary>
        /// Restores the settings through their properties, so that the menu stays in step. A
        /// missing or malformed value stops the load, as in ALFFTScopeControl2.
        /// </summary>
        protected void ReadSettingsXML(string XMLText) {
            Config ScopeSettings = new Config(XMLText);
            foreach (string Name in SettingNames) {
                System.Reflection.PropertyInfo Property = GetType().GetProperty(Name);
                string Text = ScopeSettings[Name];
                object Value;
                if (Property.PropertyType == typeof(Color)) Value = Color.FromArgb(int.Parse(Text));
                else if (Property.PropertyType.IsEnum) Value = Enum.Parse(Property.PropertyType, Text);
                else Value = Convert.ChangeType(Text, Property.PropertyType);
                Property.SetValue(this, Value, null);
            }
        }

        /// <summary>
        /// Walks the children of the root element: Settings and ALGateTree are each read whole,
        /// anything else is skipped. External entities are not resolved.
        /// </summary>
        public void FromXML(string XMLText) {
            StringReader MyStringReader = new StringReader(XMLText);
            XmlTextReader MyReader = new XmlTextReader(MyStringReader);
            MyReader.WhitespaceHandling = WhitespaceHandling.None;
            MyReader.XmlResolver = null;

            if (!MyReader.Read()) return;
            ConfigNodeName = MyReader.Name;
            MyReader.Read();
            while (!MyReader.EOF) {
                if (MyReader.Name == "Settings") {
                    ReadSettingsXML(MyReader.ReadOuterXml());
                }
                else if (MyReader.Name == "ALGateTree") {
                    ALGateTree NewGateTree = new ALGateTree();
                    NewGateTree.FromXML(MyReader.ReadOuterXml());
                    GateTree = NewGateTree;
                }
                else MyReader.Read();
            }
            this.RedrawData();
        }
    }
}
