/*
 * Cuts a time window out of a captured waveform, asks the waveform object for one spectrum view of
 * it, and draws that spectrum with frequency and dB scales, gates, measurement cursors and
 * draggable hot spots. SetWaveformForFFT builds the window, ComputeWFRange records its sample
 * extremes, and PrepareFFTWaveform assigns the result to Waveform, whose setter calls RedrawData.
 * Each paint rebuilds the hot spot list and then runs DoDrawing. The visible range is kept as a
 * start frequency and a length, turned into bin indices through StartSample and LengthInSamples.
 * Mouse presses store values in MyALMouseHelper, and MouseUpdate applies each drag to the view, a
 * gate or a cursor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace zaltaRel {

    /// <summary>
    /// Besides drawing, the control keeps the spectrum, the gate tree and the hot spots that are
    /// used to hit-test mouse presses, and implements IXMLConfig through ToXML and FromXML.
    /// </summary>
    public class ALFFTScopeControl2 : System.Windows.Forms.UserControl, IXMLConfig {

        // Public interface members
        public event delegatePreSetWaveform eventPreSetWaveform ;
        /// <summary>
        /// Raised by PrepareFFTWaveform with the spectrum just assigned to Waveform, so subscribers
        /// see the data that the next paint will use.
        /// </summary>
        public event delegatePostSetWaveform eventPostPrepareWaveform ;

        protected const PixelFormat BackBufferFormat = PixelFormat.Format24bppRgb;
        protected const int WidthDivider = 8;
        protected const int HeightDivider = 1;

        protected System.ComponentModel.IContainer components;
        protected MenuItem mnuZoom;
        protected MenuItem mnuPan;
        protected MenuItem menuItem2;
        protected MenuItem mnuNone;
        protected MenuItem mnuGates;
        protected MenuItem menuItem1;
        protected MenuItem mnuMeasurement;
        protected MenuItem menuItem4;
        protected MenuItem mnuMagnitude;
        protected MenuItem mnuReal;
        protected MenuItem mnuImaginary;
        protected MenuItem mnuPhase;
        protected MenuItem mnuPower;
        protected MenuItem mnuSet3dBDown;
        protected MenuItem mnuSet6dBDown;
        protected MenuItem mnuRegionZoom;
        protected ContextMenu mnuRightClick;
        /// <summary>
        /// Passed as the second argument of GetFFTPower, together with dBScale, when the Power view
        /// is selected. Changing it takes effect at the next PrepareFFTWaveform.
        /// </summary>
        public int db;


        // Rendering variables
        protected int MyNumberOfGridLines;

        // Font output shenanigans
        protected Font _XScaleFont;
        protected Font _YScaleFont;

        // My properties settings
        protected int MyXLabelHeight;
        protected bool MyXLabelsEnabled;
        protected int MyYLabelWidth;
        protected bool MyYLabelsEnabled;
        protected bool MyStaticUpdatesEnabled;
        protected bool MyDataPointsEnabled;
        protected bool MyShowGridlines;
        protected bool MyShowSamples;
        protected bool MyVariableScales;
        protected bool MyShowMeasurementCursors;
        /// <summary>
        /// The start of the visible span as a frequency. StartSample turns it into a bin index
        /// through the spectrum's ConvertFrequencyToSample.
        /// </summary>
        protected decimal MyScopeDisplayStartFrequencyInHz;
        /// <summary>
        /// The visible span width. LengthInSamples passes it to ConvertFrequencyToSample with the
        /// flag cleared, so it is treated as a span rather than a position.
        /// </summary>
        protected decimal MyScopeDisplayLengthInSeconds;
        /// <summary>
        /// Vertical range used by ConvertScopeVoltageToPixel and ConvertScopePixelToVoltage. The
        /// Waveform setter overwrites both bounds with the spectrum's own range each time a new
        /// spectrum is assigned.
        /// </summary>
        protected decimal MyScopeMaximumVoltage;
        protected decimal MyScopeMinimumVoltage;
        /// <summary>
        /// X cursors are stored relative to the left edge of the plot area, so every user adds
        /// GetYLabelWidth() before working in control coordinates.
        /// </summary>
        protected int MyXMeasurementCursorLeft;
        protected int MyXMeasurementCursorRight;
        /// <summary>
        /// Y cursors are stored in control pixel rows. The starting value of -1 puts both lines
        /// just above the visible area.
        /// </summary>
        protected int MyYMeasurementCursorTop;
        protected int MyYMeasurementCursorBottom;
        /// <summary>
        /// Selects the Power computation in GetFFTPower and the Y-scale layout in DrawYScale.
        /// </summary>
        protected bool MydBScale;

        /// <summary>
        /// Decides what a left-button drag does in MouseDown and MouseUpdate. It is kept in step
        /// with the radio-checked menu items by the MouseMode setter.
        /// </summary>
        protected ALScopeMouseMode MyMouseMode;
        /// <summary>
        /// Normal leaves zoom and pan to the user. FitPoints and FullWaveform make every RedrawData
        /// recompute the visible length or range.
        /// </summary>
        protected ALWaveformDisplayMode MyScopeMode;
        protected Color MyScopeBackgroundColor;
        protected Color MyDataColor;
        protected Color MyGridlineColor;
        protected Color MyScalesBackgroundColor;
        protected Color MyLabelsColor;
        protected Color MyDataPointColor;
        protected Color MySelectionZoomColor;
        protected Color MyStartCursorColor;
        protected Color MyEndCursorColor;

        /// <summary>
        /// Created lazily in RedrawData and recreated on resize. It is drawn into only when
        /// UseBackBuffer is true; otherwise OnPaint draws straight onto the screen graphics.
        /// </summary>
        protected System.Drawing.Bitmap BackBuffer;
        protected bool UseBackBuffer;

        /// <summary>
        /// Holds the press location, the active flag and the values captured at mouse down (start
        /// sample, length, gate position or threshold), so that a drag is always computed from the
        /// press state and not accumulated step by step.
        /// </summary>
        protected ALMouseHelper MyALMouseHelper;
        /// <summary>
        /// Set in MouseDown from the hot spot that was hit. It tells MouseUpdate whether to move,
        /// resize or re-threshold a gate, or to move a measurement cursor.
        /// </summary>
        protected ALGateMouseMode MyGateMouseMode;

        /// <summary>
        /// Bin indices of a Region Zoom drag. While they differ, DrawSelection shades the span
        /// between them. MouseUp resets both to zero after applying the zoom, which hides the
        /// shading.
        /// </summary>
        protected decimal MySelectionStartSample;
        protected decimal MySelectionEndSample;

        /// <summary>
        /// Screen points of the visible spectrum, rebuilt by GeneratePointsFromData on every
        /// DoDrawing. In peak-preserved form they come in pairs per column.
        /// </summary>
        protected Point[] Points;
        /// <summary>
        /// Output of GetWaveformPoints. When true, DrawData draws vertical pair segments and
        /// DrawDataPoints draws nothing.
        /// </summary>
        protected bool PeakPreserved;

        /// <summary>
        /// Receives the bins-per-column output of the waveform point generators.
        /// </summary>
        protected decimal SamplesPerBin;
        /// <summary>
        /// Gates drawn over the spectrum. The constructor subscribes to its modification event so
        /// that any gate change triggers a redraw.
        /// </summary>
        protected ALGateTree MyGateTree;

        /// <summary>
        /// Custom numeric format for X-axis labels, exposed as XScaleFormat. For example, 12.345678
        /// renders as "12.346".
        /// </summary>
        protected string MyFormat;

        // XML Configuration members
        protected bool PointsAsWidth;
        protected bool UsePeakPreserved;

        private MenuItem menuItem5;
        private MenuItem mnuShowRegion;
        /// <summary>
        /// The time-domain slice that the spectrum is computed from. It is either the caller's own
        /// waveform object or a zero-padded copy built by SetWaveformForFFT.
        /// </summary>
        protected ALWaveform MyWaveformForFFT;


        // Gate display modifiers
        protected Size HotSpotSize;
        /// <summary>
        /// Subtracted from a hot spot's anchor point so that the 6 by 6 square is centred on it: an
        /// anchor at (200,50) gives a square at (197,47).
        /// </summary>
        protected Size HotSpotSubtractSize;
        /// <summary>
        /// Rebuilt on every paint and snapshot, and read by the mouse handlers for hit-testing and
        /// cursor shapes.
        /// </summary>
        protected ALHotSpots MyHotSpots = new ALHotSpots();

        /// <summary>
        /// Name of the root element written by ToXML. FromXML replaces it with the root name it
        /// reads.
        /// </summary>
        protected string MyConfigNodeName = "ALScopeControl2";


        // XML Serialization members
        protected float _wfPenWidth;
        protected float _gridPenWidth;
        protected float _gatePenWidth;
        protected float _MeasureCursorPenWidth;

        /// <summary>
        /// Start and length of the time window cut from each waveform passed to SetWaveformForFFT.
        /// Changing them has no effect until the next call.
        /// </summary>
        protected decimal _FFTStartInSeconds;
        protected decimal _FFTLengthInSeconds;
        protected System.Drawing.Color _FFTRegionColor;
        protected bool _showFFTRegion;
        protected bool _fillFFTRegion;
        protected bool _showFFTAsRegion;
        /// <summary>
        /// The spectrum being displayed. Everything that draws or measures frequency reads it, and
        /// it is null until the first spectrum arrives.
        /// </summary>
        protected ALFFTWaveform MyWaveform;
        /// <summary>
        /// Raw sample extremes of the current slice, set by ComputeWFRange and read by FSHpp.
        /// </summary>
        private short _minWF;
        private short _maxWF;
        /// <summary>
        /// Voltages of those extremes, used by Vpp.
        /// </summary>
        private decimal _minV;
        private decimal _maxV;

        /// <summary>
        /// Field defaults are set before InitializeComponent creates the menu items. The gate tree
        /// is created last so that its modification handler is wired to a fully built control.
        /// </summary>
        public ALFFTScopeControl2() {
            components = null;

            MyNumberOfGridLines = 10;

            _XScaleFont = new Font("Lucida Console", 9);
            _YScaleFont = new Font("Lucida Console", 9);

            _wfPenWidth = 1;
            _gridPenWidth = 1;
            _gatePenWidth = 2;
            _MeasureCursorPenWidth = 1;


            // By default the window starts at zero seconds and is one microsecond long.
            _FFTStartInSeconds = 0.0m;
            _FFTLengthInSeconds = 1E-6m;
            _FFTRegionColor = Color.Purple;
            this.db = -90;
            _showFFTRegion = false;
            _fillFFTRegion = true;
            _showFFTAsRegion = true;

            MyWaveformForFFT = null;

            MyWaveform = null;
            MyGateTree = null;

            // Normal initialization
            MyXLabelHeight = 25;
            MyXLabelsEnabled = false;
            MyYLabelWidth = 52;
            MyYLabelsEnabled = false;
            MyStaticUpdatesEnabled = true;
            MyDataPointsEnabled = false;
            MyShowGridlines = true;
            MyShowSamples = false;
            MyVariableScales = false;
            MyShowMeasurementCursors = false;
            MyScopeDisplayStartFrequencyInHz = 0.0m;
            MyScopeDisplayLengthInSeconds = 0.00000001m;
            MyScopeMaximumVoltage = 0.5m;
            MyScopeMinimumVoltage = -0.5m;
            MyXMeasurementCursorLeft = 5;
            MyXMeasurementCursorRight = 50;
            // Both Y cursors start at row -1, which keeps them off the visible area until they are
            // placed.
            MyYMeasurementCursorTop = -1;
            MyYMeasurementCursorBottom = -1;
            // Power on a dB scale is the starting view, which matches mnuPower being checked in
            // InitializeComponent.
            MydBScale = true;
            MyMouseMode = ALScopeMouseMode.Pan;
            MyScopeMode = ALWaveformDisplayMode.Normal;
            MyScopeBackgroundColor = Color.FromArgb(15, 52, 20);
            MyDataColor = Color.Ivory;
            MyGridlineColor = Color.DarkKhaki;
            MyScalesBackgroundColor = Color.Black;
            MyLabelsColor = Color.White;
            MyDataPointColor = Color.Cyan;



            MySelectionZoomColor = Color.FromArgb(0, 96, 96);
            MyStartCursorColor = Color.FromArgb(255, 0, 255);
            MyEndCursorColor = Color.FromArgb(0, 255, 255);

            BackBuffer = null;
            UseBackBuffer = false;

            MyALMouseHelper = new ALMouseHelper();

            MyGateMouseMode = ALGateMouseMode.Move;

            MySelectionStartSample = 0;
            MySelectionEndSample = 0;

            PeakPreserved = false;

            MyFormat = "#######0.###";

            // XML load and save
            PointsAsWidth = false;
            UsePeakPreserved = false;

            // Gate display modifiers
            HotSpotSize = new Size(6, 6);
            HotSpotSubtractSize = new Size(3, 3);

            // Must run before SetStyle and before any property setter that touches menu items,
            // because those items are created here.
            InitializeComponent();

            // UserPaint with AllPaintingInWmPaint makes OnPaint responsible for every pixel, and
            // ResizeRedraw makes a resize repaint. DoubleBuffer avoids flicker from the full clear
            // that DoDrawing does on each frame.
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.DoubleBuffer, true);

            this.SetStyle(ControlStyles.SupportsTransparentBackColor, false);

            // The tree must exist before a paint can call SetupGateHotSpots or DrawGates, and each
            // of those returns early when it is null.
            MyGateTree = new ALGateTree();
            MyGateTree.GateTreeGateModified += new delegateGateTreeGateModified(MyGateTree_GateTreeGateModified);
        }

        /// <summary>
        /// Only the designer container is disposed here. Fonts, the back buffer and the menus are
        /// left to the base class and the garbage collector.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        // Event extensions - for user's event handler
        protected void FirePreSetWaveform(ALWaveform Waveform) {
            // Fires only when at least one handler is attached, so calling this with no
            // subscribers does nothing.
            if (eventPreSetWaveform != null) {
                eventPreSetWaveform(Waveform);
            }
        }
        /// <summary>
        /// Fires with whatever Waveform holds after the menu-driven selection, including the
        /// previous spectrum when no view item is checked.
        /// </summary>
        protected void FirePostPrepareWaveform(ALFFTWaveform Waveform) {
            if (eventPostPrepareWaveform != null) {
                eventPostPrepareWaveform(Waveform);
            }
        }


        /// <summary>
        /// Signature of eventPreSetWaveform handlers: they receive the time-domain slice.
        /// </summary>
        public delegate void delegatePreSetWaveform(ALWaveform Waveform);
        /// <summary>
        /// Signature of eventPostPrepareWaveform handlers: they receive the computed spectrum.
        /// </summary>
        public delegate void delegatePostSetWaveform(ALFFTWaveform FFTWaveform);
        /// <summary>
        /// Raised when the gate tree is replaced through GateTree or by FromXML.
        /// </summary>
        public event delegateNewGateTreeSelected NewGateTreeSelected;
        /// <summary>
        /// The handler receives the MyGateTree field rather than the parameter. At both call sites
        /// the field has already been set to the new tree, so the two are the same object.
        /// </summary>
        protected void FireNewGateTreeSelected(ALGateTree NewGateTree) {
            if (NewGateTreeSelected != null) NewGateTreeSelected(MyGateTree);
        }
        /// <summary>
        /// Raised after any drag update, after a measurement cursor is picked up, and after Set3dB
        /// or Set6dB place the X cursors.
        /// </summary>
        public event delegateMeasurementCursorChanged MeasurementCursorChanged;
        protected void FireMeasurementCursorChanged() {
            if (MeasurementCursorChanged != null) MeasurementCursorChanged();
        }
        /// <summary>
        /// Builds the right-click menu in four groups separated by "-" items: mouse modes (Pan,
        /// Zoom, Cursor Move, Region Zoom), measurement commands, the five spectrum views, and
        /// finally None and Show Region. Pan and Power start checked, matching the constructor's
        /// MyMouseMode and the default view used by PrepareFFTWaveform. The menu is attached as the
        /// control's ContextMenu, and the mouse and resize handlers are wired here.
        /// </summary>
        protected void InitializeComponent() {
            this.mnuRightClick = new System.Windows.Forms.ContextMenu();
            this.mnuPan = new System.Windows.Forms.MenuItem();
            this.mnuZoom = new System.Windows.Forms.MenuItem();
            this.mnuGates = new System.Windows.Forms.MenuItem();
            this.mnuRegionZoom = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuMeasurement = new System.Windows.Forms.MenuItem();
            this.mnuSet3dBDown = new System.Windows.Forms.MenuItem();
            this.mnuSet6dBDown = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuPower = new System.Windows.Forms.MenuItem();
            this.mnuMagnitude = new System.Windows.Forms.MenuItem();
            this.mnuReal = new System.Windows.Forms.MenuItem();
            this.mnuImaginary = new System.Windows.Forms.MenuItem();
            this.mnuPhase = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnuNone = new System.Windows.Forms.MenuItem();
            this.mnuShowRegion = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mnuRightClick
            // 
            this.mnuRightClick.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuPan,
            this.mnuZoom,
            this.mnuGates,
            this.mnuRegionZoom,
            this.menuItem1,
            this.mnuMeasurement,
            this.mnuSet3dBDown,
            this.mnuSet6dBDown,
            this.menuItem2,
            this.mnuPower,
            this.mnuMagnitude,
            this.mnuReal,
            this.mnuImaginary,
            this.mnuPhase,
            this.menuItem4,
            this.mnuNone,
            this.menuItem5,
            this.mnuShowRegion});
            // 
            // mnuPan
            // 
            this.mnuPan.Checked = true;
            this.mnuPan.Index = 0;
            this.mnuPan.RadioCheck = true;
            this.mnuPan.Text = "Pan";
            this.mnuPan.Click += new System.EventHandler(this.mnuPan_Click);
            // 
            // mnuZoom
            // 
            this.mnuZoom.Index = 1;
            this.mnuZoom.RadioCheck = true;
            this.mnuZoom.Text = "Zoom";
            this.mnuZoom.Click += new System.EventHandler(this.mnuZoom_Click);
            // 
            // mnuGates
            // 
            this.mnuGates.Index = 2;
            this.mnuGates.RadioCheck = true;
            this.mnuGates.Text = "Cursor Move";
            this.mnuGates.Click += new System.EventHandler(this.mnuGates_Click);
            // 
            // mnuRegionZoom
            // 
            this.mnuRegionZoom.Index = 3;
            this.mnuRegionZoom.RadioCheck = true;
            this.mnuRegionZoom.Text = "Region Zoom";
            this.mnuRegionZoom.Click += new System.EventHandler(this.mnuRegionZoom_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            this.menuItem1.Text = "-";
            // 
            // mnuMeasurement
            // 
            this.mnuMeasurement.Index = 5;
            this.mnuMeasurement.Text = "Measurement";
            this.mnuMeasurement.Click += new System.EventHandler(this.mnuMeasurement_Click);
            // 
            // mnuSet3dBDown
            // 
            this.mnuSet3dBDown.Index = 6;
            this.mnuSet3dBDown.Text = "Set 3dB Down";
            this.mnuSet3dBDown.Click += new System.EventHandler(this.mnuSet3dBDown_Click);
            // 
            // mnuSet6dBDown
            // 
            this.mnuSet6dBDown.Index = 7;
            this.mnuSet6dBDown.Text = "Set 6dB Down";
            this.mnuSet6dBDown.Click += new System.EventHandler(this.mnuSet6dBDown_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 8;
            this.menuItem2.Text = "-";
            // 
            // mnuPower
            // 
            this.mnuPower.Checked = true;
            this.mnuPower.Index = 9;
            this.mnuPower.RadioCheck = true;
            this.mnuPower.Text = "Power";
            this.mnuPower.Click += new System.EventHandler(this.mnuPower_Click);
            // 
            // mnuMagnitude
            // 
            this.mnuMagnitude.Index = 10;
            this.mnuMagnitude.RadioCheck = true;
            this.mnuMagnitude.Text = "Magnitude";
            this.mnuMagnitude.Click += new System.EventHandler(this.mnuMagnitude_Click);
            // 
            // mnuReal
            // 
            this.mnuReal.Index = 11;
            this.mnuReal.RadioCheck = true;
            this.mnuReal.Text = "Real";
            this.mnuReal.Click += new System.EventHandler(this.mnuReal_Click);
            // 
            // mnuImaginary
            // 
            this.mnuImaginary.Index = 12;
            this.mnuImaginary.RadioCheck = true;
            this.mnuImaginary.Text = "Imaginary";
            this.mnuImaginary.Click += new System.EventHandler(this.mnuImaginary_Click);
            // 
            // mnuPhase
            // 
            this.mnuPhase.Index = 13;
            this.mnuPhase.RadioCheck = true;
            this.mnuPhase.Text = "Phase";
            this.mnuPhase.Click += new System.EventHandler(this.mnuPhase_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 14;
            this.menuItem4.Text = "-";
            // 
            // mnuNone
            // 
            this.mnuNone.Index = 15;
            this.mnuNone.RadioCheck = true;
            this.mnuNone.Text = "None";
            this.mnuNone.Click += new System.EventHandler(this.mnuNone_Click);
            // 
            // mnuShowRegion
            // 
            this.mnuShowRegion.Index = 17;
            this.mnuShowRegion.Text = "Show Region";
            this.mnuShowRegion.Click += new System.EventHandler(this.mnuShowRegion_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 16;
            this.menuItem5.Text = "-";
            // 
            // ALFFTScopeControl2
            // 
            this.BackColor = System.Drawing.SystemColors.Desktop;
            this.ContextMenu = this.mnuRightClick;
            this.Name = "ALFFTScopeControl2";
            this.Size = new System.Drawing.Size(744, 384);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseDown);
            this.Resize += new System.EventHandler(this.ALScopeDisplay_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ALScopeDisplay_MouseUp);
            this.ResumeLayout(false);
        }
        

        /// <summary>
        /// Builds the time window and recomputes the spectrum. The caller's waveform is reused
        /// directly when its start and sample count already match the window exactly. Otherwise a
        /// buffer of the window length is filled from the overlapping samples, and any part of the
        /// window outside the source stays zero. The call order matters: the pre-event sees the
        /// slice, ComputeWFRange measures it, and PrepareFFTWaveform computes and displays the
        /// spectrum.
        /// </summary>
        public void SetWaveformForFFT(ALWaveform ExternalWaveform) {

            // Both start positions go through ConvertTimeToSample with the flag set, while the
            // length is converted with it cleared, so StartSample and OriginalStart are comparable
            // positions and NumSamples is a count.
            decimal StartSample = ExternalWaveform.ConvertTimeToSample(_FFTStartInSeconds, true);
            decimal NumSamples = ExternalWaveform.ConvertTimeToSample(_FFTLengthInSeconds, false);
            decimal OriginalStart = ExternalWaveform.ConvertTimeToSample(ExternalWaveform.StartInSeconds, true);

            // Reuse needs an exact match on both start and length. Any difference, even of one
            // sample, takes the copy path.
            if (StartSample == OriginalStart && ExternalWaveform.WaveformData.Length == (int)NumSamples) {
                this.MyWaveformForFFT = ExternalWaveform;
            }
            else {
                // A new short array is zero-filled, which is what pads the window where it runs
                // past the source data.
                short[] ShortenedWaveform = new short[(int)NumSamples];

                // How far into the source data copying begins. When the window starts before the
                // source, nothing is skipped in the source.
                int FromSampleStart = (int) (StartSample - OriginalStart);
                if (FromSampleStart < 0) {
                    FromSampleStart = 0;
                }

                // How far into the new buffer copying begins. Example: source starts at sample 100
                // and the window at 90, so FromSampleStart is 0 and ToSampleStart is 10, leaving
                // buffer slots 0 to 9 as zeros.
                int ToSampleStart = (int)(OriginalStart - StartSample);
                if (ToSampleStart < 0) {
                    ToSampleStart = 0;
                }

                // Copying stops at the end of the window or of the source, whichever comes first.
                // Example: window of 50 from a source of 30 samples, with ToSampleStart 10: 40 is
                // cut to 30, filling slots 10 to 39. With a window starting 20 samples into the
                // source, only 10 samples are copied, into slots 0 to 9.
                int NumSamplesToCopy = (int)NumSamples;
                NumSamplesToCopy -= ToSampleStart;
                if (FromSampleStart + NumSamplesToCopy > ExternalWaveform.WaveformData.Length)
                {
                    NumSamplesToCopy = ExternalWaveform.WaveformData.Length - FromSampleStart;
                }



                for (int idx=0; idx < NumSamplesToCopy; idx++) {
                    ShortenedWaveform[ToSampleStart + idx] = ExternalWaveform.WaveformData[FromSampleStart + idx];
                }

                // The slice keeps the source's sampling rate and total voltage span, and its start
                // time is the requested window start rather than the source's start.
                ALWaveform WaveformForFFT = new ALWaveform(ShortenedWaveform, _FFTStartInSeconds, ExternalWaveform.MaxVoltage - ExternalWaveform.MinVoltage, ExternalWaveform.SamplingRateHz);
                this.MyWaveformForFFT = WaveformForFFT;

            }

            // Subscribers get the slice before its range is measured and before the spectrum is
            // computed from it.
            FirePreSetWaveform(this.MyWaveformForFFT);

            // Must follow the slice assignment, because FSHpp and Vpp report on the window and not
            // on the full captured waveform.
            ComputeWFRange();

            // Computes the spectrum and pushes it through the Waveform setter, which redraws the
            // control.
            PrepareFFTWaveform();

        }

        /// <summary>
        /// One pass over the slice that keeps the largest and smallest raw sample and converts both
        /// to voltages. The starting values are the opposite extremes of the short range, so the
        /// first sample replaces both; an empty slice leaves min at 32767 and max at -32768.
        /// </summary>
        private void ComputeWFRange()
        {

            short[] MyWaveformData = MyWaveformForFFT.WaveformData;
            _minWF = 32767;
            _maxWF = -32768;

            for (int i = 0; i < MyWaveformData.Length; i++) {
                if (MyWaveformData[i] > _maxWF) {
                    _maxWF = MyWaveformData[i];
                }
                if (MyWaveformData[i] < _minWF) {
                    _minWF = MyWaveformData[i];
                }
            }

            // Converted through the slice's own mapping, so Vpp is in the slice's voltage units.
            _maxV = MyWaveformForFFT.ConvertSampleToVoltage(_maxWF);
            _minV = MyWaveformForFFT.ConvertSampleToVoltage(_minWF);

        }

        /// <summary>
        /// Picks the spectrum view from whichever view menu item is checked. The Select* methods
        /// keep exactly one of them checked. Only Power takes arguments: the dB flag and the db
        /// field. Assigning Waveform redraws the control, and on the very first spectrum the setter
        /// also resets the view to show all bins.
        /// </summary>
        protected void PrepareFFTWaveform() {
            if (mnuMagnitude.Checked) {
                Waveform = MyWaveformForFFT.GetFFTMagnitude();
            }
            else if (mnuPower.Checked) {
                Waveform = MyWaveformForFFT.GetFFTPower(this.dBScale, this.db);
            }
            else if (mnuReal.Checked) {
                Waveform = MyWaveformForFFT.GetFFTReal();
            }
            else if (mnuImaginary.Checked) {
                Waveform = MyWaveformForFFT.GetFFTImaginary();
            }
            else if (mnuPhase.Checked) {
                Waveform = MyWaveformForFFT.GetFFTPhase();
            }

            // Fired after the assignment, so subscribers see the spectrum now on screen.
            FirePostPrepareWaveform(Waveform); // A subsystem should handle the selected gates update

        }


        /// <summary>
        /// The setter copies the spectrum's voltage range into the scope range, so the trace fills
        /// the plot height. The full-width reset runs only when no spectrum was present before, so
        /// later spectra keep the user's zoom and pan.
        /// </summary>
        public ALFFTWaveform Waveform {
            get { return (ALFFTWaveform)MyWaveform; }
            set {
                bool FirstLoad = (MyWaveform == null);
                MyWaveform = value;
                if (MyWaveform != null) {
                    MyScopeMaximumVoltage = MyWaveform.MaxVoltage;
                    MyScopeMinimumVoltage = MyWaveform.MinVoltage;
                }
                if(FirstLoad) ShowFullWaveform(false);
                RedrawData();
            }
        }
        /// <summary>
        /// Swapping trees moves the modification subscription from the old tree to the new one,
        /// then redraws and raises NewGateTreeSelected. Assigning the same instance again does
        /// nothing. Unsubscribing with a new delegate instance works because delegates compare
        /// equal by target and method.
        /// </summary>
        public ALGateTree GateTree {
            get {
                return MyGateTree;
            }
            set {
                if (!ReferenceEquals(MyGateTree, value)) {
                    if(MyGateTree != null) MyGateTree.GateTreeGateModified -= new delegateGateTreeGateModified(MyGateTree_GateTreeGateModified);
                    MyGateTree = value;
                    if(MyGateTree != null ) MyGateTree.GateTreeGateModified += new delegateGateTreeGateModified(MyGateTree_GateTreeGateModified);
                    RedrawData();
                    FireNewGateTreeSelected(value);
                }
            }
        }
        /// <summary>
        /// Returns the height actually reserved for the X axis: zero when labels are off. Layout
        /// code uses this instead of the raw field.
        /// </summary>
        public int GetXLabelHeight() {
            if (MyXLabelsEnabled) return MyXLabelHeight;
            return 0;
        }
        /// <summary>
        /// DoDrawing recomputes MyXLabelHeight from the font on every frame through
        /// CalculateXScaleHeight, so a value set here lasts only until the next paint.
        /// </summary>
        public int XLabelHeight {
            get { return MyXLabelHeight; }
            set {
                if (value <= 5)
                    MyXLabelsEnabled = false;
                MyXLabelHeight = value;
                RedrawData();
            }
        }
        public bool XLabelsEnabled {
            get { return MyXLabelsEnabled; }
            set {
                MyXLabelsEnabled = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Width actually reserved for the Y labels, or zero when they are off. ScopeDisplayWidth
        /// and every X-pixel conversion depend on it.
        /// </summary>
        public int GetYLabelWidth() {
            if (MyYLabelsEnabled) return MyYLabelWidth;
            return 0;
        }
        public int YLabelWidth {
            get { return MyYLabelWidth; }
            set {
                if (value <= 5)
                    MyYLabelsEnabled = false;
                MyYLabelWidth = value;
                RedrawData();
            }
        }
        public bool YLabelsEnabled {
            get { return MyYLabelsEnabled; }
            set {
                MyYLabelsEnabled = value;
            }
        }
        /// <summary>
        /// MouseUpdate redraws after a drag step only while this is true. Turning it back on forces
        /// one redraw so the screen catches up.
        /// </summary>
        public bool StaticUpdatesEnabled {
            get { return MyStaticUpdatesEnabled; }
            set {
                MyStaticUpdatesEnabled = value;
                // Only enabling triggers a redraw; disabling just stops future automatic redraws.
                if (value) RedrawData();
            }
        }
        public bool DataPointsEnabled {
            get { return MyDataPointsEnabled; }
            set {
                MyDataPointsEnabled = value;
                RedrawData();
            }
        }
        public bool ShowGridlines {
            get { return MyShowGridlines; }
            set {
                MyShowGridlines = value;
                RedrawData();
            }
        }
        public int NumberOfGridLines {
            get { return MyNumberOfGridLines; }
            set {
                MyNumberOfGridLines = value;
                RedrawData();
            }
        }
        public bool ShowSamples {
            get { return MyShowSamples; }
            set {
                MyShowSamples = value;
                RedrawData();
            }
        }
        public bool VariableScales {
            get { return MyVariableScales; }
            set {
                MyVariableScales = value;
                RedrawData();
            }
        }
        public bool ShowMeasurementCursors {
            get { return MyShowMeasurementCursors; }
            set {
                MyShowMeasurementCursors = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Hides or shows the Cursor Move item without changing the current mouse mode.
        /// </summary>
        public bool AllowUserGateManipulation {
            get { return mnuGates.Visible; }
            set { mnuGates.Visible = value; }
        }


        // Following properties are specific to the FFT Scope

        public Color FFTRegionColor {
            get { return _FFTRegionColor; }
            set { _FFTRegionColor = value; }
        }

        /// <summary>
        /// The next SetWaveformForFFT call uses the new start; the current spectrum is not
        /// recomputed here.
        /// </summary>
        public decimal FFTStartInSeconds {
            get { return _FFTStartInSeconds; }
            set { _FFTStartInSeconds = value; }
        }

        /// <summary>
        /// Stored and toggled by the Show Region menu item; setting it does not redraw.
        /// </summary>
        public bool ShowFFTRegion {
            get { return _showFFTRegion; }
            set { _showFFTRegion = value; }
        }

        public bool FillFFTRegion {
            get { return _fillFFTRegion; }
            set { _fillFFTRegion = value; }
        }

        public bool ShowFFTAsRegion {
            get { return _showFFTAsRegion; }
            set { _showFFTAsRegion = value; }
        }

        /// <summary>
        /// The window length in seconds. Like the start, it applies from the next SetWaveformForFFT
        /// call onward.
        /// </summary>
        public decimal FFTLengthInSeconds {
            get { return _FFTLengthInSeconds; }
            set { _FFTLengthInSeconds = value; }
        }

        /// <summary>
        /// Setting this moves the visible span directly. StartSample reads it back as a bin index.
        /// </summary>
        public decimal ScopeDisplayStartFrequencyInHz {
            get { return MyScopeDisplayStartFrequencyInHz; }
            set {
                MyScopeDisplayStartFrequencyInHz = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Setting this changes the visible span width directly and redraws.
        /// </summary>
        public decimal ScopeDisplayLengthInSeconds {
            get { return MyScopeDisplayLengthInSeconds; }
            set {
                MyScopeDisplayLengthInSeconds = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Setting either bound rescales the trace through the pixel conversions. A maximum equal
        /// to the minimum makes those conversions divide by zero.
        /// </summary>
        public decimal ScopeMaximumVoltage {
            get { return MyScopeMaximumVoltage; }
            set {
                MyScopeMaximumVoltage = value;
                RedrawData();
            }
        }
        public decimal ScopeMinimumVoltage {
            get { return MyScopeMinimumVoltage; }
            set {
                MyScopeMinimumVoltage = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Centres the range on zero: a range of 2 gives +1 and -1. Unlike the individual bound
        /// setters, this one does not redraw.
        /// </summary>
        public decimal ScopeVoltageRange {
            get { return MyScopeMaximumVoltage - MyScopeMinimumVoltage; }
            set {
                MyScopeMaximumVoltage = value / 2;
                MyScopeMinimumVoltage = -value / 2;
            }
        }
        /// <summary>
        /// A bin-index view of MyScopeDisplayStartFrequencyInHz. It reads 0 with no spectrum, and
        /// the setter is ignored until a spectrum exists because the conversion needs one.
        /// </summary>
        public decimal StartSample {
            get {
                if (MyWaveform != null) return MyWaveform.ConvertFrequencyToSample(MyScopeDisplayStartFrequencyInHz, true);
                return 0;
            }
            // Writes go back through ConvertSampleToFrequency, so the stored value is always a
            // frequency.
            set {
                if (MyWaveform != null) {
                    MyScopeDisplayStartFrequencyInHz = MyWaveform.ConvertSampleToFrequency(value, true);
                }
            }
        }
        /// <summary>
        /// The visible span as a bin count. Zoom, pan and region zoom all write it, and it is
        /// converted back into the stored span.
        /// </summary>
        public decimal LengthInSamples {
            get {
                if (MyWaveform != null) return MyWaveform.ConvertFrequencyToSample(MyScopeDisplayLengthInSeconds, false);
                return 0;
            }
            set {
                if (MyWaveform != null) {
                    MyScopeDisplayLengthInSeconds = MyWaveform.ConvertSampleToFrequency(value, false);
                }
            }
        }
        /// <summary>
        /// Pixel width of the plot area. Example: a 744 px control with 52 px of Y labels leaves
        /// 692.
        /// </summary>
        public int ScopeDisplayWidth {
            get { return this.Width - GetYLabelWidth(); }
        }
        /// <summary>
        /// Pixel height of the plot area, excluding the X-axis band when labels are on.
        /// </summary>
        public int ScopeDisplayHeight {
            get { return this.Height - GetXLabelHeight(); }
        }
        protected void RectifyXMeasurementCursor() {
        }
        /// <summary>
        /// Setting a cursor redraws, but it does not raise MeasurementCursorChanged; only drags and
        /// Set3dB or Set6dB do that.
        /// </summary>
        public int XMeasurementCursorLeft {
            get { return MyXMeasurementCursorLeft; }
            set {
                MyXMeasurementCursorLeft = value;
                RectifyXMeasurementCursor();
                RedrawData();
            }
        }
        public int XMeasurementCursorRight {
            get { return MyXMeasurementCursorRight; }
            set {
                MyXMeasurementCursorRight = value;
                RectifyXMeasurementCursor();
                RedrawData();
            }
        }
        protected void RectifyYMeasurementCursor() {
        }
        public int YMeasurementCursorTop {
            get { return MyYMeasurementCursorTop; }
            set {
                MyYMeasurementCursorTop = value;
                RectifyYMeasurementCursor();
                RedrawData();
            }
        }
        public int YMeasurementCursorBottom {
            get { return MyYMeasurementCursorBottom; }
            set {
                MyYMeasurementCursorBottom = value;
                RectifyYMeasurementCursor();
                RedrawData();
            }
        }
        /// <summary>
        /// The cursor is stored relative to the plot, so the label width is added back to get the
        /// control coordinate that ConvertXPixel expects. The resulting bin is then converted to Hz
        /// and divided by one million. This needs a spectrum to be loaded.
        /// </summary>
        public decimal XMeasurementCursorStartFrequencyMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency((ConvertXPixel(XMeasurementCursorLeft + GetYLabelWidth())), true) / 1000000;
            }
        }
        public decimal XMeasurementCursorEndFrequencyMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency((ConvertXPixel(XMeasurementCursorRight + GetYLabelWidth())), true) / 1000000;
            }
        }
        /// <summary>
        /// End minus start, so it is negative when the right cursor sits left of the left one.
        /// </summary>
        public decimal XMeasurementCursorFrequencySpanMHz {
            get {
                return XMeasurementCursorEndFrequencyMHz - XMeasurementCursorStartFrequencyMHz;
            }
        }
        /// <summary>
        /// The peak bin reported by the spectrum, converted to MHz. The 3 and 6 dB properties below
        /// do the same with their edge indices.
        /// </summary>
        public decimal PeakFrequencyMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency(MyWaveform.GetPeakIndex(), true) / 1000000;
            }
        }

        public decimal Left3dBDownMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency(MyWaveform.Get3dBDownIndexLeft(), true) / 1000000;
            }
        }

        public decimal Right3dBDownMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency(MyWaveform.Get3dBDownIndexRight(), true) / 1000000;
            }
        }

        public decimal Left6dBDownMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency(MyWaveform.Get6dBDownIndexLeft(), true) / 1000000;
            }
        }

        public decimal Right6dBDownMHz {
            get {
                return MyWaveform.ConvertSampleToFrequency(MyWaveform.Get6dBDownIndexRight(), true) / 1000000;
            }
        }

        /// <summary>
        /// Converts the cursor row to a voltage with the absolute mapping, one row below the stored
        /// position.
        /// </summary>
        public decimal YMeasurementCursorStartVoltage {
            get {
                return ConvertScopePixelToVoltage(YMeasurementCursorTop + 1, true);
            }
        }
        /// <summary>
        /// Bandwidth between the two 3 dB points. Each side is converted separately, so this also
        /// needs a loaded spectrum.
        /// </summary>
        public decimal Span3dBDownMHz {
            get {
                return Right3dBDownMHz - Left3dBDownMHz;
            }
        }
        public decimal Span6dBDownMHz {
            get {
                return Right6dBDownMHz - Left6dBDownMHz;
            }
        }
        
        public decimal YMeasurementCursorEndVoltage {
            get {
                return ConvertScopePixelToVoltage(YMeasurementCursorBottom + 1, true);
            }
        }
        /// <summary>
        /// Top minus bottom, matching the order in which the two cursors are usually placed.
        /// </summary>
        public decimal YMeasurementCursorVoltageSpan {
            get {
                return YMeasurementCursorStartVoltage - YMeasurementCursorEndVoltage;
            }
        }

        /// <summary>
        /// Averages the positive extreme as a percentage of 32767 and the negative extreme as a
        /// percentage of -32768. Example: max 16384 and min -16384 give about 50.0015 and 50.0,
        /// averaging about 50.0008.
        /// </summary>
        public decimal FSHpp {
            get {
                return ((_maxWF / 32767.0m) * 100.0m + (_minWF / -32768.0m) * 100.0m) / 2.0m;
            }
        }
        /// <summary>
        /// Voltage difference between the slice's extreme samples, as measured by ComputeWFRange.
        /// </summary>
        public decimal Vpp {
            get {
                return (_maxV - _minV);
            }
        }



        /// <summary>
        /// Redraws immediately, but the power values change only at the next PrepareFFTWaveform,
        /// because this flag is passed to GetFFTPower there.
        /// </summary>
        public bool dBScale {
            get { return MydBScale; }
            set {
                MydBScale = value;
                RedrawData();
            }
        }
        /// <summary>
        /// Keeps the radio-checked menu items and the mouse cursor in step with the mode. The pan
        /// and zoom cursors are loaded as embedded resources looked up relative to this type. In
        /// design mode only the field changes.
        /// </summary>
        public ALScopeMouseMode MouseMode {
            get { return MyMouseMode; }
            set {
                MyMouseMode = value;
                if (!this.DesignMode) {
                    if (MyMouseMode == ALScopeMouseMode.Pan) {
                        this.Cursor = new Cursor(this.GetType(), "PanCursor.cur");
                        mnuZoom.Checked = false;
                        mnuPan.Checked = true;
                        mnuNone.Checked = false;
                        mnuGates.Checked = false;
                        mnuRegionZoom.Checked = false;
                    }
                    else if (MyMouseMode == ALScopeMouseMode.Zoom) {
                        this.Cursor = new Cursor(this.GetType(), "ZoomCursor.cur");
                        mnuPan.Checked = false;
                        mnuZoom.Checked = true;
                        mnuNone.Checked = false;
                        mnuGates.Checked = false;
                        mnuRegionZoom.Checked = false;
                    }
                    else if (MyMouseMode == ALScopeMouseMode.None) {
                        mnuPan.Checked = false;
                        mnuZoom.Checked = false;
                        mnuNone.Checked = true;
                        mnuGates.Checked = false;
                        this.Cursor = Cursors.Arrow;
                        mnuRegionZoom.Checked = false;
                    }
                    else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                        mnuRegionZoom.Checked = true;
                        mnuPan.Checked = false;
                        mnuZoom.Checked = false;
                        mnuNone.Checked = false;
                        mnuGates.Checked = false;
                        this.Cursor = Cursors.IBeam;
                    }
                    else if (MyMouseMode == ALScopeMouseMode.Gates) {
                        mnuZoom.Checked = false;
                        mnuPan.Checked = false;
                        mnuNone.Checked = false;
                        mnuGates.Checked = true;
                        mnuRegionZoom.Checked = false;
                        this.Cursor = Cursors.Arrow;
                    }
                }
            }
        }
        /// <summary>
        /// Only the menu items' enabled and checked states change here; MyMouseMode is left as it
        /// is. RedrawData then applies the mode's view fitting.
        /// </summary>
        public ALWaveformDisplayMode ScopeMode {
            get { return MyScopeMode; }
            set {
                MyScopeMode = value;
                if (MyScopeMode == ALWaveformDisplayMode.Normal) {
                    mnuZoom.Enabled = true;
                    mnuPan.Enabled = true;
                }
                else if (MyScopeMode == ALWaveformDisplayMode.FitPoints) {
                    mnuZoom.Enabled = false;
                    mnuPan.Enabled = true;
                    mnuZoom.Checked= false;
                    mnuPan.Checked = true;
                }
                else if (MyScopeMode == ALWaveformDisplayMode.FullWaveform) {
                    mnuZoom.Enabled = false;
                    mnuPan.Enabled = false;
                }
                RedrawData();
            }
        }

        public Color ScopeBackgroundColor {
            get { return MyScopeBackgroundColor; }
            set {
                MyScopeBackgroundColor = value;
                RedrawData();
            }
        }
        public Color DataColor {
            get { return MyDataColor; }
            set {
                MyDataColor = value;
                RedrawData();
            }
        }
        public Color GridlineColor {
            get { return MyGridlineColor; }
            set {
                MyGridlineColor = value;
                RedrawData();
            }
        }
        public Color ScalesBackgroundColor {
            get { return MyScalesBackgroundColor; }
            set {
                MyScalesBackgroundColor = value;
                RedrawData();
            }
        }
        public Color LabelsColor {
            get { return MyLabelsColor; }
            set {
                MyLabelsColor = value;
                RedrawData();
            }
        }
        public Color DataPointColor {
            get { return MyDataPointColor; }
            set {
                MyDataPointColor = value;
                RedrawData();
            }
        }
        public Color SelectionZoomColor {
            get { return MySelectionZoomColor; }
            set {
                MySelectionZoomColor = value;
                RedrawData();
            }
        }
        public Color StartCursorColor {
            get { return MyStartCursorColor; }
            set {
                MyStartCursorColor = value;
            }
        }
        public Color EndCursorColor {
            get { return MyEndCursorColor; }
            set {
                MyEndCursorColor = value;
            }
        }
        /// <summary>
        /// Shows every bin: the start is reset to bin 0 and the length is set to the spectrum's bin
        /// count, both written back as frequencies through the StartSample and LengthInSamples
        /// setters.
        /// </summary>
        public void ShowFullWaveform(bool Refresh) {
            if (MyWaveform != null) {
                if (MyWaveform.WaveformData != null) {
                    StartSample = 0;
                    LengthInSamples = MyWaveform.WaveformData.Length;
                    if (Refresh) RedrawData();
                }
            }
        }
        /// <summary>
        /// One bin per plot pixel, starting from the current start bin.
        /// </summary>
        public void FitWaveformPoints(bool Refresh) {
            LengthInSamples = ScopeDisplayWidth;
            if (Refresh) RedrawData();
        }

        /// <summary>
        /// Prepares a frame. With UseBackBuffer the frame is drawn into the bitmap now; otherwise
        /// Invalidate makes OnPaint draw it. The display-mode refit runs on every call, so
        /// FitPoints and FullWaveform override any pan or zoom.
        /// </summary>
        public void RedrawData() {
            // Update the backbuffer if necessary
            if (BackBuffer == null) BackBuffer = new Bitmap(this.Width, this.Height, PixelFormat.Format24bppRgb);
            if (UseBackBuffer) {
                Graphics G = Graphics.FromImage(BackBuffer);
                DoDrawing(G);
                G.Dispose();
            }

            // Update start and end based on current display mode
            if (MyScopeMode == ALWaveformDisplayMode.FitPoints)
                FitWaveformPoints(false);
            else if (MyScopeMode == ALWaveformDisplayMode.FullWaveform) ShowFullWaveform(false);
            // Invalidation only queues a paint, so several RedrawData calls in a row result in one
            // screen update.
            this.Invalidate();
        }
        /// <summary>
        /// Renders a fresh frame into an off-screen bitmap that is compatible with the screen and
        /// saves it as a BMP. Hot spots are rebuilt first so that DrawHotSpots matches the current
        /// gates and cursors.
        /// </summary>
        public void SaveSnapshotAsBitmap(string Filename) {
            using (Graphics G = this.CreateGraphics()) {
                Bitmap NewBackBuffer = new Bitmap(this.Width, this.Height, G);

                Graphics LocalGraphics = Graphics.FromImage(NewBackBuffer);

                // This may be a performance issue
                SetupGateHotSpots();
                // Runs after SetupGateHotSpots, which clears the list; in the other order the
                // cursor hot spots would be lost.
                SetupCursorHotSpots();
                DoDrawing(LocalGraphics);

                NewBackBuffer.Save(Filename, ImageFormat.Bmp);
                LocalGraphics.Dispose();
                NewBackBuffer.Dispose();

            }
        }
        /// <summary>
        /// Applies one drag step. All arithmetic starts from the values stored at mouse down, so
        /// the result depends only on the total drag and not on how many move events arrived. It
        /// does nothing without a spectrum, in None mode, or when no press is active, and that last
        /// check keeps stray mouse moves from changing anything.
        /// </summary>
        protected void MouseUpdate(int X, int Y) {
            if (MyWaveform == null) return;
            if (MyWaveform.WaveformData == null) return;
            if (MyMouseMode == ALScopeMouseMode.None) return;
            if (!MyALMouseHelper.Active) return;

            MyALMouseHelper.CurrentLocation = new Point(X, Y);

            // Zoom: vertical drag widens or narrows the span equally on both sides, and horizontal
            // drag pans at the same time.
            if (MyMouseMode == ALScopeMouseMode.Zoom) {
                if (MyScopeMode == ALWaveformDisplayMode.Normal) {
                    decimal DeltaX;
                    decimal NewLength;
                    if (MyALMouseHelper.UserValue2 % 2 == 0) {
                        // UserValue2 is the length at the press. DeltaX here is the number of bins
                        // added on each side.
                        DeltaX = ComputeZoomDeltaX(MyALMouseHelper.UserValue2, MyALMouseHelper.DeltaY);
                        // Example: a 400-bin view dragged 10 px vertically on a 744 px control
                        // adds 10 bins per side, giving 420 bins.
                        NewLength = MyALMouseHelper.UserValue2 + DeltaX * 2;

                        // Spans of two bins or fewer are refused, and the view stays at its
                        // previous step.
                        if (NewLength > 2) {
                            // Moving the start left by the per-side growth keeps the centre fixed.
                            // The horizontal part uses the current bins-per-pixel, so panning
                            // speed follows the zoom.
                            StartSample = (int)(MyALMouseHelper.UserValue - DeltaX) -
                                (long)((LengthInSamples / ScopeDisplayWidth) * MyALMouseHelper.DeltaX);
                            LengthInSamples = (long)NewLength;
                        }
                    }
                    else {
                        DeltaX = ComputeZoomDeltaX(MyALMouseHelper.UserValue2, MyALMouseHelper.DeltaY);
                        NewLength = MyALMouseHelper.UserValue2 + DeltaX * 2;
                        if (NewLength > 2) {
                            StartSample = (int)(MyALMouseHelper.UserValue - DeltaX) -
                                (long)((LengthInSamples / ScopeDisplayWidth) * MyALMouseHelper.DeltaX);
                            LengthInSamples = (long)NewLength;
                        }
                    }
                }
            }
            else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                // Region Zoom only tracks the drag end here; MouseUp applies the zoom.
                MySelectionEndSample = (long)ConvertXPixel(MyALMouseHelper.CurrentLocation.X);
            }
            else if (MyMouseMode == ALScopeMouseMode.Pan) {
                // Pan: the start moves by bins-per-pixel times the drag. Example: 692 bins over
                // 692 px and a DeltaX of 50 move the start 50 bins lower. FullWaveform ignores
                // panning.
                if (MyScopeMode != ALWaveformDisplayMode.FullWaveform) {
                    // Redraws on every step, even when StaticUpdatesEnabled is off, so panning
                    // always follows the mouse.
                    StartSample = MyALMouseHelper.UserValue -
                        (long)((LengthInSamples / (decimal)ScopeDisplayWidth) * (decimal)MyALMouseHelper.DeltaX);
                    RedrawData();
                }
            }
            else if (MyMouseMode == ALScopeMouseMode.Gates) {
                // A press that hit no usable hot spot leaves UserObject null, and the drag is
                // ignored.
                if (MyALMouseHelper.UserObject == null) return;

                // Dynamic gates keep the ALGate in UserObject; the standard cursors keep a field
                // name string instead.
                if (MyGateMouseMode != ALGateMouseMode.StandardXLocation && MyGateMouseMode != ALGateMouseMode.StandardYLocation) {
                    ALGate Gate = (ALGate)MyALMouseHelper.UserObject;
                    decimal Alpha, Scalar, NewAbsoluteLocationASamples, DeltaT, NewAbsoluteLocationASeconds;

                    if (MyGateMouseMode == ALGateMouseMode.Move) {
                        // Alpha is pixels per bin and DeltaT is the seconds per sample of the
                        // spectrum's rate, so Scalar is pixels per second. The drag in pixels
                        // divided by Scalar gives the change in seconds.
                        Alpha = (decimal)ScopeDisplayWidth / LengthInSamples;
                        DeltaT = 1 / MyWaveform.SamplingRateHz;
                        Scalar = Alpha / DeltaT;
                        // Example: 692 px over 346 bins gives Alpha 2. At a rate of 1000 and a
                        // DeltaX of 40 px, the start moves 0.02 s, which snaps exactly to sample
                        // 20.
                        NewAbsoluteLocationASamples = MyALMouseHelper.UserValue + MyALMouseHelper.DeltaX / Scalar;
                        // Snapping keeps the gate start on a whole sample of the spectrum's rate.
                        NewAbsoluteLocationASeconds = SnapFrequencyToSamples(NewAbsoluteLocationASamples);
                        MyGateTree.SelectedGate.AbsoluteStartInSeconds = NewAbsoluteLocationASeconds;
                    }
                    else if (MyGateMouseMode == ALGateMouseMode.Threshold) {
                        // The threshold moves by the vertical drag converted to volts with the
                        // relative mapping, starting from the threshold captured at the press.
                        Gate.ThresholdVoltage = MyALMouseHelper.UserValue - ConvertScopePixelToVoltage(this.MyALMouseHelper.DeltaY, false);
                    }
                    else if (MyGateMouseMode == ALGateMouseMode.ThresholdMove) {
                        Alpha = (decimal)ScopeDisplayWidth / LengthInSamples;
                        DeltaT = 1 / MyWaveform.SamplingRateHz;
                        Scalar = Alpha / DeltaT;
                        NewAbsoluteLocationASamples = MyALMouseHelper.UserValue + MyALMouseHelper.DeltaX / Scalar;
                        NewAbsoluteLocationASeconds = SnapFrequencyToSamples(NewAbsoluteLocationASamples);
                        MyGateTree.SelectedGate.AbsoluteStartInSeconds = NewAbsoluteLocationASeconds;
                        Gate.ThresholdVoltage = MyALMouseHelper.UserValue2 - ConvertScopePixelToVoltage(this.MyALMouseHelper.DeltaY, false);
                    }
                    else if (MyGateMouseMode == ALGateMouseMode.Resize) {
                        // Resize uses the same pixels-to-seconds scale as Move, but changes the
                        // length instead of the start.
                        Alpha = (decimal)ScopeDisplayWidth / LengthInSamples;
                        DeltaT = 1 / MyWaveform.SamplingRateHz;
                        Scalar = Alpha / DeltaT;
                        Gate.LengthInSeconds = SnapFrequencyToSamples(MyALMouseHelper.UserValue + MyALMouseHelper.DeltaX / Scalar);
                        // A gate is never shorter than one sample period.
                        if (Gate.LengthInSeconds <= DeltaT)
                            Gate.LengthInSeconds = DeltaT;
                    }
                }
                else {
                    string UserObject = (string)MyALMouseHelper.UserObject;

                    if (MyGateMouseMode == ALGateMouseMode.StandardXLocation) {
                        // The X position is stored relative to the plot by removing the Y label
                        // width. The fields are written directly, so the redraw below is what
                        // shows the change.
                        if (UserObject == "MyXMeasurementCursorLeft")
                            this.MyXMeasurementCursorLeft = X - GetYLabelWidth();
                        else if (UserObject == "MyXMeasurementCursorRight")
                            this.MyXMeasurementCursorRight = X - GetYLabelWidth();
                    }
                    else if (MyGateMouseMode == ALGateMouseMode.StandardYLocation) {
                        // Y cursors keep raw control rows.
                        if (UserObject == "MyYMeasurementCursorTop")
                            this.MyYMeasurementCursorTop = Y;
                        else if (UserObject == "MyYMeasurementCursorBottom")
                            this.MyYMeasurementCursorBottom = Y;
                    }
                }
            }

            // Raised after every drag step in every mode, not only for cursor moves.
            FireMeasurementCursorChanged();
            // With StaticUpdatesEnabled off, only Pan redraws during the drag.
            if (StaticUpdatesEnabled) RedrawData();
        }
        /// <summary>
        /// A left-button drag is passed to MouseUpdate. When no press is active in Gates mode, the
        /// cursor shape follows the hot spot under the mouse so the user can see what can be
        /// dragged.
        /// </summary>
        protected void ALScopeDisplay_MouseMove(object sender, MouseEventArgs e) {
            // Check to see if a button is pressed - if it is, update the varibles
            if (e.Button == MouseButtons.Left)
                MouseUpdate(e.X, e.Y);

            if (!MyALMouseHelper.Active) {
                if (MyMouseMode == ALScopeMouseMode.Gates) {
                    // The hot spot list comes from the last paint, so the shapes match what was
                    // drawn.
                    if (MyHotSpots.IsHotSpot(new Point(e.X, e.Y))) {
                        this.Cursor = MyHotSpots.CursorAt(new Point(e.X, e.Y));
                    }
                    else {
                        // Away from hot spots the mode's usual cursor is restored; in Gates mode
                        // that is the arrow.
                        if (MyMouseMode == ALScopeMouseMode.Pan) this.Cursor = new Cursor(this.GetType(), "PanCursor.cur");
                        else if (MyMouseMode == ALScopeMouseMode.Zoom) this.Cursor = new Cursor(this.GetType(), "ZoomCursor.cur");
                        else if (MyMouseMode == ALScopeMouseMode.None) this.Cursor = Cursors.Arrow;
                        else if (MyMouseMode == ALScopeMouseMode.Gates) this.Cursor = Cursors.Arrow;
                        else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) this.Cursor = Cursors.IBeam;
                    }
                }
            }
        }
        /// <summary>
        /// Starts a drag by storing the press point and the values that MouseUpdate will offset
        /// from. Only the left button counts, and nothing starts without a spectrum or in None
        /// mode.
        /// </summary>
        protected void ALScopeDisplay_MouseDown(object sender, MouseEventArgs e) {
            // Interested in only the left button
            if (e.Button != MouseButtons.Left) return;
            if (MyWaveform == null || MyWaveform.WaveformData == null || MyMouseMode == ALScopeMouseMode.None) return;

            MyALMouseHelper.StartLocation = new Point(e.X, e.Y);
            // Set before the mode-specific setup. The Gates branch may clear it again when nothing
            // draggable was hit.
            MyALMouseHelper.Active = true;
            // Zoom stores the view's start and length, because MouseUpdate computes the new span
            // from them.
            if (MyMouseMode == ALScopeMouseMode.Zoom) {
                MyALMouseHelper.UserValue = this.StartSample;
                MyALMouseHelper.UserValue2 = this.LengthInSamples;

                MyALMouseHelper.UserValue3 = MyWaveform.ConvertXPixel((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, e.X);
                MyALMouseHelper.UserValue4 = MyWaveform.ConvertXPixel((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, (ScopeDisplayWidth / 2) + GetYLabelWidth());
            }
            else if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                // Region Zoom begins with an empty selection at the pressed bin, which
                // DrawSelection does not shade.
                MySelectionStartSample = (long)ConvertXPixel(MyALMouseHelper.StartLocation.X);
                MySelectionEndSample = MySelectionStartSample;
            }
            else if (MyMouseMode == ALScopeMouseMode.Pan) {
                // Pan stores only the start bin; the length is unchanged while panning.
                MyALMouseHelper.UserValue = this.StartSample;
            }
            else if (MyMouseMode == ALScopeMouseMode.Gates) {
                if (MyGateTree != null) {
                    if (MyHotSpots.IsHotSpot(new Point(e.X, e.Y))) {
                        ALHotSpot HotSpot = MyHotSpots.HotSpotAt(new Point(e.X, e.Y));
                        // Tags containing "Cursor" come from SetupCursorHotSpots. Every other tag
                        // is a gate name from SetupGateHotSpots.
                        if (HotSpot.Tag.IndexOf("Cursor") < 0) { // Traditional (dynamic) Gate
                            // Selecting the gate also decides which hot spots DrawHotSpots
                            // outlines and which gate DrawGates draws last.
                            MyGateTree.SelectGate(HotSpot.Tag);
                            // The hot spot type sets the drag mode. An unknown type keeps the
                            // previous mode.
                            if (HotSpot.HotSpotType == "Threshold") MyGateMouseMode = ALGateMouseMode.Threshold;
                            else if (HotSpot.HotSpotType == "ThresholdMove") MyGateMouseMode = ALGateMouseMode.ThresholdMove;
                            else if (HotSpot.HotSpotType == "Resize") MyGateMouseMode = ALGateMouseMode.Resize;
                            else if (HotSpot.HotSpotType == "Move") MyGateMouseMode = ALGateMouseMode.Move;
                            // Each drag mode stores the gate property it will offset: start
                            // seconds, threshold voltage, both, or length.
                            if (MyGateTree.SelectedGate != null) {
                                MyALMouseHelper.UserObject = MyGateTree.SelectedGate;
                                if (MyGateMouseMode == ALGateMouseMode.Move) {
                                    MyALMouseHelper.UserValue = MyGateTree.SelectedGate.AbsoluteStartInSeconds;
                                }
                                else if (MyGateMouseMode == ALGateMouseMode.Threshold) {
                                    MyALMouseHelper.UserValue = MyGateTree.SelectedGate.ThresholdVoltage;
                                }
                                else if (MyGateMouseMode == ALGateMouseMode.ThresholdMove) {
                                    MyALMouseHelper.UserValue = MyGateTree.SelectedGate.AbsoluteStartInSeconds;
                                    MyALMouseHelper.UserValue2 = MyGateTree.SelectedGate.ThresholdVoltage;
                                }
                                else if (MyGateMouseMode == ALGateMouseMode.Resize) {
                                    MyALMouseHelper.UserValue = MyGateTree.SelectedGate.LengthInSeconds;
                                }
                            }
                        }
                        else { // We are dealing with a standard (static) Gate
                            // Each cursor tag is translated to the field name string that
                            // MouseUpdate compares against. Any other cursor tag cancels the drag.
                            if (HotSpot.Tag == "XCursorLeft") {
                                MyALMouseHelper.UserObject = "MyXMeasurementCursorLeft";
                                MyGateMouseMode = ALGateMouseMode.StandardXLocation;
                            }
                            else if (HotSpot.Tag == "XCursorRight") {
                                MyALMouseHelper.UserObject = "MyXMeasurementCursorRight";
                                MyGateMouseMode = ALGateMouseMode.StandardXLocation;
                            }
                            else if (HotSpot.Tag == "YCursorTop") {
                                MyALMouseHelper.UserObject = "MyYMeasurementCursorTop";
                                MyGateMouseMode = ALGateMouseMode.StandardYLocation;
                            }
                            else if (HotSpot.Tag == "YCursorBottom") {
                                MyALMouseHelper.UserObject = "MyYMeasurementCursorBottom";
                                MyGateMouseMode = ALGateMouseMode.StandardYLocation;
                            }
                            else MyALMouseHelper.Active = false;
                            FireMeasurementCursorChanged();
                        }
                    }
                    else {
                        // A press on empty space clears the selection and starts no drag.
                        MyGateTree.SelectGate("NONE");
                        MyALMouseHelper.Active = false;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the final position, then finishes a region zoom. The Active flag is cleared
        /// last, because MouseUpdate does nothing once it is false.
        /// </summary>
        protected void ALScopeDisplay_MouseUp(object sender, MouseEventArgs e) {
            // Interested in only the left button
            if (e.Button != MouseButtons.Left) return;

            MouseUpdate(e.X, e.Y);

            if (MyMouseMode == ALScopeMouseMode.RegionZoomX) {
                if (MySelectionEndSample != MySelectionStartSample) {
                    // Dragging right to left is allowed: the ends are swapped so that the start is
                    // the lower bin.
                    if (MySelectionEndSample < MySelectionStartSample) {
                        decimal temp = MySelectionEndSample;
                        MySelectionEndSample = MySelectionStartSample;
                        MySelectionStartSample = temp;
                    }
                    StartSample = (long)MySelectionStartSample;
                    // Both ends count, so the length is end minus start plus one. Example: a drag
                    // from bin 120 back to bin 80 gives start 80 and length 41.
                    LengthInSamples = (long)(++MySelectionEndSample - MySelectionStartSample);
                    // Clearing both to zero ends the shading in DrawSelection.
                    MySelectionStartSample = 0;
                    MySelectionEndSample = 0;
                }
            }
            else {
                RectifyXMeasurementCursor();
                RectifyYMeasurementCursor();
            }

            MyALMouseHelper.Active = false;
        }





        /// <summary>
        /// Turns a vertical drag into bins added on each side, one pixel at a time, so zoom speed
        /// grows with the current span. Each step adds one bin while the span is under one bin per
        /// control pixel, and otherwise three times the bins per pixel, signed by the drag
        /// direction. It stops before the total span would fall below two bins.
        /// </summary>
        protected long ComputeZoomDeltaX(decimal InitialLength, int DeltaY) {
            decimal DeltaX = 0;
            decimal MyDeltaY = Math.Abs(DeltaY);
            for (int i = 1; i <= MyDeltaY; i++) {
                // Bins per pixel of the span built so far. Example: 2976 bins on a 744 px control
                // give 4, so the first step adds 12 bins.
                decimal x = (InitialLength + (long)DeltaX * 2) / this.Width;
                decimal MyDeltaX;
                if (x < 1)
                    MyDeltaX = Math.Sign(DeltaY);
                else
                    MyDeltaX = x * 3 * Math.Sign(DeltaY);

                // The check runs before the step is added, so the result never takes the span
                // under two bins.
                if (InitialLength + (DeltaX + MyDeltaX) * 2 < 2) {
                    break;
                }
                DeltaX += MyDeltaX;
            }
            // Adding 0.5 and truncating rounds positive totals to the nearest bin. Negative totals
            // are truncated toward zero after the shift.
            return (long)(DeltaX + 0.5m);
        }

        protected void mnuRegionZoom_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.RegionZoomX;
        }


        protected void mnuZoom_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Zoom;
        }

        protected void mnuPan_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Pan;
        }

        protected void mnuGates_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.Gates;
        }

        protected void mnuNone_Click(object sender, System.EventArgs e) {
            this.MouseMode = ALScopeMouseMode.None;
        }
        /// <summary>
        /// Maps a bin index to a control X pixel for the current view, with the plot starting after
        /// the Y labels.
        /// </summary>
        protected decimal ConvertXSample(decimal Value) {
            return MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, Value);
        }
        /// <summary>
        /// Maps a control X pixel back to a bin index for the current view. It is used for
        /// selections and cursor frequencies.
        /// </summary>
        protected decimal ConvertXPixel(int Value) {
            return MyWaveform.ConvertXPixel((long)StartSample, (long)LengthInSamples, GetYLabelWidth(), ScopeDisplayWidth, false, Value);
        }
        /// <summary>
        /// Maps a single bin to its screen point, with the spectrum's own voltage range placed
        /// inside the scope's range in the same way as in GeneratePointsFromData.
        /// </summary>
        protected Point GetWaveformPoint(decimal PointSample) {
            // These locals shadow the fields of the same name, so a single-point lookup does not
            // change the state that DrawData and DrawDataPoints depend on.
            bool PeakPreserved;
            decimal SamplesPerBin;
            // YIntercept is the row of the spectrum's maximum, and YScalar is the row distance
            // down to its minimum.
            int YIntercept = (int)ConvertScopeVoltageToPixel(MyWaveform.MaxVoltage, true);
            int YScalar = (int)ConvertScopeVoltageToPixel(MyWaveform.MinVoltage, true) - YIntercept;

            return MyWaveform.GetWaveformPoint((long)PointSample, (long)StartSample, (long)LengthInSamples, GetYLabelWidth(), YIntercept, ScopeDisplayWidth, YScalar, false, true, out PeakPreserved, out SamplesPerBin);
        }

        /// <summary>
        /// Truncates a time to a whole sample of the spectrum's rate. Example: at 1000, 0.0237
        /// becomes sample 23 and returns 0.023. Truncation goes toward zero, so negative values
        /// move up.
        /// </summary>
        protected decimal SnapFrequencyToSamples(decimal Frequency) {
            long SampleNo = (long)(Frequency * MyWaveform.SamplingRateHz);
            return SampleNo / MyWaveform.SamplingRateHz;
        }



        /// <summary>
        /// Alpha is pixels per volt. Relative mode divides a pixel distance by it. Absolute mode
        /// first subtracts the pixel from the half height Beta, so rows above it are positive.
        /// Example: a 300 px plot with a 1 V range gives Alpha 300, so a 30 px distance is 0.1 V.
        /// </summary>
        protected decimal ConvertScopePixelToVoltage(decimal Pixel, bool Absolute) {
            decimal Alpha = (decimal)ScopeDisplayHeight / (ScopeMaximumVoltage - ScopeMinimumVoltage);
            // The half height uses integer division, so an odd height of 301 gives 150.
            decimal Beta = (decimal)(ScopeDisplayHeight / 2);
            if (Absolute == false) return Pixel / Alpha;
            else return (Beta - Pixel) / Alpha;
        }
        /// <summary>
        /// Absolute mode puts zero volts at the half height, with positive voltages above it.
        /// Example: 300 px and a -0.5 to 0.5 V range put 0.25 V at row 150 - 75 = 75.
        /// </summary>
        protected decimal ConvertScopeVoltageToPixel(decimal Voltage, bool Absolute) {
            decimal Alpha = (decimal)ScopeDisplayHeight / (ScopeMaximumVoltage - ScopeMinimumVoltage);
            decimal Beta = (decimal)(ScopeDisplayHeight / 2);
            if (Absolute == false) return Voltage * Alpha;
            else return Beta - Voltage * Alpha;
        }

        /// <summary>
        /// Hot spots are rebuilt before each frame so that hit-testing matches what is about to be
        /// drawn. Any exception is written to the console instead of escaping the paint handler.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            try {
                SetupGateHotSpots();
                SetupCursorHotSpots();
                // The default direct path draws with the paint graphics. The back-buffer path only
                // copies the bitmap prepared by RedrawData.
                if (!this.UseBackBuffer) {
                    DoDrawing(e.Graphics);
                }
                else {
                    e.Graphics.DrawImageUnscaled(BackBuffer, 0, 0);
                }
            }
            catch (Exception Fail) {
                Console.WriteLine(Fail.Message);
            }
        }
        /// <summary>
        /// Left empty so the base class does not erase the background; DoDrawing clears the whole
        /// frame itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
        }
        /// <summary>
        /// Recreates the back buffer only when it is in use, since a bitmap of the old size would
        /// be cropped or leave gaps.
        /// </summary>
        protected void ALScopeDisplay_Resize(object sender, System.EventArgs e) {
            if (this.UseBackBuffer) {
                if (BackBuffer != null) BackBuffer.Dispose();
                BackBuffer = new Bitmap(this.Width, this.Height, PixelFormat.Format24bppRgb);
            }
            this.RedrawData();
        }



        // We should back buffer invalidate everytime we need to draw the whole thing
        protected void DoDrawing(Graphics G) {
            // Draw order sets the layering: selection under the trace, then cursors, gates and hot
            // spots, with the axis bands last so that they cover anything drawn into the margins.
            // Label sizes are measured first because all later pixel math uses them. Any failure
            // ends the frame and is written to the console.
            try {
                G.Clear(MyScopeBackgroundColor);

                G.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                CalculateXScaleHeight(G);
                CalculateYScaleWidth(G);

                // Refreshes Points and PeakPreserved, which DrawData, DrawDataPoints and the
                // peak-preserved check all read.
                GeneratePointsFromData();

                DrawSelection(G);
                // The trace needs at least two points.
                if (Points.Length > 1) {
                    DrawData(G, PeakPreserved);
                    DrawGridlines(G);
                }
                DrawXCursors(G);
                DrawYCursors(G);
                DrawDataPoints(G);
                DrawGates(G);
                DrawHotSpots(G);

                DrawXScale(G);
                DrawYScale(G);

                // Badge
                if (this.DesignMode) G.DrawString("Contoso FFT Scope Control v2", new
                                        Font("Times New Roman", 10, FontStyle.Italic, GraphicsUnit.Point),
                                        new SolidBrush(MyLabelsColor), GetYLabelWidth() + 5, 5);
            }
            catch (Exception Fail) {
                Console.WriteLine(Fail.Message);
            }

        }




        /// <summary>
        /// The X band is the font height of a sample label plus 9 px for the tick and padding.
        /// </summary>
        private void CalculateXScaleHeight(Graphics G) {
            SizeF Dims = G.MeasureString("0.00", _XScaleFont);

            MyXLabelHeight = (int)Dims.Height + 9;
        }

        /// <summary>
        /// The Y label width is the wider of the widest dB labels plus one pixel. When labels are
        /// off, GetYLabelWidth returns zero, so only the second measurement counts; it is not used
        /// in that case anyway.
        /// </summary>
        private void CalculateYScaleWidth(Graphics G) {
            SizeF Dims = G.MeasureString("-inf dB", _YScaleFont);
            MyYLabelWidth = (int)Dims.Width + 1;
            Dims = G.MeasureString("-90 dB", _YScaleFont);
            MyYLabelWidth = Math.Max(GetYLabelWidth(), (int)Dims.Width + 1);
        }

        /// <summary>
        /// X cursors are full-height lines over the plot area, shifted right by the Y label width.
        /// </summary>
        protected void DrawXCursors(Graphics G) {
            if (MyShowMeasurementCursors) {
                Pen StartPen = new Pen(MyStartCursorColor, _MeasureCursorPenWidth);
                Pen EndPen = new Pen(MyEndCursorColor, _MeasureCursorPenWidth);
                int StartX = MyXMeasurementCursorLeft + GetYLabelWidth();
                int EndX = MyXMeasurementCursorRight + GetYLabelWidth();
                G.DrawLine(StartPen, StartX, 0, StartX, this.Height - GetXLabelHeight());
                G.DrawLine(EndPen, EndX, 0, EndX, this.Height - GetXLabelHeight());
            }
        }

        /// <summary>
        /// A 4 px wide strip centred on the cursor line, covering the plot height, is the grab
        /// area.
        /// </summary>
        public Rectangle ComputeXCursorLeftHotSpot() {
            int StartX = MyXMeasurementCursorLeft + GetYLabelWidth();
            return new Rectangle(StartX - 2, 0, 4, this.Height-GetXLabelHeight());
        }

        public Rectangle ComputeXCursorRightHotSpot() {
            int StartX = MyXMeasurementCursorRight + GetYLabelWidth();
            return new Rectangle(StartX - 2, 0, 4, this.Height-GetXLabelHeight());
        }

        /// <summary>
        /// Y cursors span from the Y labels to the right edge, at their stored rows.
        /// </summary>
        protected void DrawYCursors(Graphics G) {
            if (MyShowMeasurementCursors) {
                Pen StartPen = new Pen(MyStartCursorColor, _MeasureCursorPenWidth);
                Pen EndPen = new Pen(MyEndCursorColor, _MeasureCursorPenWidth);
                int StartY = MyYMeasurementCursorTop;
                int EndY = MyYMeasurementCursorBottom;
                G.DrawLine(StartPen, GetYLabelWidth(), StartY, this.Width, StartY);
                G.DrawLine(EndPen, GetYLabelWidth(), EndY, this.Width, EndY);
            }
        }

        /// <summary>
        /// A 4 px tall strip centred on the cursor row, covering the plot width.
        /// </summary>
        public Rectangle ComputeYCursorTopHotSpot() {
            int StartY = MyYMeasurementCursorTop;
            return new Rectangle(GetYLabelWidth(), StartY - 2,
                                   this.Width-GetYLabelWidth(), 4);
        }

        public Rectangle ComputeYCursorBottomHotSpot() {
            int StartY = MyYMeasurementCursorBottom;
            return new Rectangle(GetYLabelWidth(), StartY - 2,
                                   this.Width-GetYLabelWidth(), 4);
        }

        /// <summary>
        /// Builds points for every bin regardless of zoom, scaled to the full plot area.
        /// </summary>
        protected void GeneratePointsFromDataFull() {
            if (MyWaveform == null)
                Points = new Point[0];
            else
                Points = MyWaveform.GetFullWaveformPoints(GetYLabelWidth(), 0, this.Width - GetYLabelWidth(), this.Height - GetXLabelHeight(), false, true, out PeakPreserved, out SamplesPerBin);

        }
        /// <summary>
        /// Fast path when the scope range equals the spectrum's range: the points fill the plot
        /// from row 0 to the plot height. Otherwise the spectrum's range is placed inside the scope
        /// range.
        /// </summary>
        protected void GeneratePointsFromData() {
            ALFFTWaveform Waveform = MyWaveform;
            if (Waveform == null)
                Points = new Point[0];
            else if (Waveform.MaxVoltage == this.ScopeMaximumVoltage && Waveform.MinVoltage == this.ScopeMinimumVoltage )
                Points = Waveform.GetWaveformPoints((long)this.StartSample, (long)this.LengthInSamples, GetYLabelWidth(), 0, this.Width - GetYLabelWidth(), this.Height - GetXLabelHeight(), false, true, out PeakPreserved, out SamplesPerBin);
            else {
                // Example: a 300 px plot with scope range -1 to 1 and spectrum range -0.5 to 0.5
                // puts the maximum at row 75 and the minimum at row 225, giving a scalar of 150.
                int YIntercept = (int)this.ConvertScopeVoltageToPixel(Waveform.MaxVoltage, true);
                int YScalar = (int)this.ConvertScopeVoltageToPixel(Waveform.MinVoltage, true) - YIntercept;
                Points = Waveform.GetWaveformPoints((long)this.StartSample, (long)this.LengthInSamples, GetYLabelWidth(), YIntercept, this.Width - GetYLabelWidth(), YScalar, false, true, out PeakPreserved, out SamplesPerBin);

            }
        }

        /// <summary>
        /// A normal trace is one polyline. In peak-preserved form each pair is a column's extremes
        /// and is drawn as a vertical segment.
        /// </summary>
        protected void DrawData(Graphics G, bool PeakPreserved) {
            Pen DataPen = new Pen(MyDataColor, _wfPenWidth);
            if (!PeakPreserved) G.DrawLines(DataPen, Points);
            else {
                for (int i = 0; i < Points.Length - 1; i += 2) {
                    // Equal rows are pushed one pixel apart so the segment still draws. This
                    // changes Points in place.
                    if (Points[i].Y == Points[i + 1].Y) Points[i + 1].Y += 1;
                    G.DrawLine(DataPen, Points[i], Points[i + 1]);
                }
            }
        }
        protected void DrawGridlines(Graphics G) {
        }
        /// <summary>
        /// Draws 6 px squares centred on each point, and only in normal, not peak-preserved, form.
        /// </summary>
        protected void DrawDataPoints(Graphics G) {
            if (PeakPreserved) return;
            if (MyDataPointsEnabled) {
                for (int i = 0; i < Points.Length; i++)
                    G.FillRectangle(new SolidBrush(MyDataPointColor), new Rectangle(Points[i].X - 3, Points[i].Y - 3, 6, 6));
            }
        }
        /// <summary>
        /// Rounds a magnitude up to the next value in the 1, 2, 5, 10, 20 series. Examples: 3 gives
        /// 5, 7 gives 10 (0.7 after one division), 13 gives 20, and anything at or below 1 gives 1.
        /// </summary>
        protected int OneTwoFiveTen(decimal Value) {
            int Intermediate = 0;
            int Multiplier = 1;
            decimal Mover = Math.Abs(Value);
            while (Intermediate == 0) {
                if (Mover <= 1)
                    Intermediate = Multiplier;
                else if (Mover <= 2)
                    Intermediate = 2 * Multiplier;
                else if (Mover <= 5)
                    Intermediate = 5 * Multiplier;
                else {
                    Multiplier *= 10;
                    Mover /= 10;
                }
            }
            return Intermediate;
        }

        /// <summary>
        /// Gridlines are dash-dot lines through the plot height only, stopping at the X band.
        /// </summary>
        protected void DrawXGridline(Graphics G, int XLocation) {
            Pen DashDotPen = new Pen(MyGridlineColor, _gridPenWidth);
            DashDotPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
            G.DrawLine(DashDotPen, XLocation, 0, XLocation, this.Height - GetXLabelHeight());
        }
        /// <summary>
        /// Ticks are 4 px marks just below the X band's top edge.
        /// </summary>
        protected void DrawXTick(Graphics G, int XLocation) {
            G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1),
                                XLocation, this.Height - GetXLabelHeight() + 1,
                                XLocation, this.Height - GetXLabelHeight() + 5);
        }
        /// <summary>
        /// Labels are centred on their X position, 8 px below the band's top.
        /// </summary>
        protected void DrawXLabel(Graphics G, int XLocation, string LabelText) {
            SizeF Dims = G.MeasureString(LabelText, _XScaleFont);
            G.DrawString(LabelText, _XScaleFont, new SolidBrush(MyLabelsColor), XLocation - Dims.Width / 2, this.Height - GetXLabelHeight() + 8);
        }

        /// <summary>
        /// Draws an X scale from precomputed positions. Gridlines come first; when labels are on,
        /// the band fill then covers their lower ends before the band gates, baseline, ticks and
        /// labels go on top.
        /// </summary>
        protected void DrawXScaleNew(Graphics G, int[] GridlineXs, int[] TickXs, int[] LabelXs, string[] XLabels) {
            if (MyShowGridlines) {
                for (int i = 0; i < GridlineXs.Length; i++)
                    DrawXGridline(G, GridlineXs[i]);
            }
            if (!XLabelsEnabled) return;
            G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, this.Height - GetXLabelHeight(), this.Width, this.Height);

            // The Absolute and Waveform gates are drawn in the label band rather than over the
            // trace, so they appear only when X labels are on.
            DrawAbsoluteGate(G);
            DrawFollowingWaveformGate(G);

            G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1), 0, this.Height - GetXLabelHeight(), this.Width, this.Height - GetXLabelHeight());
            if (MyWaveform == null) return;
            for (int i = 0; i < TickXs.Length; i++)
                DrawXTick(G, TickXs[i]);
            for (int i = 0; i < LabelXs.Length; i++)
                DrawXLabel(G, LabelXs[i], XLabels[i]);
            // The unit tag sits at the left of the band, matching the MHz conversion in
            // GetFrequencyDisplayString.
            G.DrawString("[MHz]", _XScaleFont, new SolidBrush(MyLabelsColor), 3, ScopeDisplayHeight + 7);
        }
        /// <summary>
        /// Divides the value by one million and formats it with MyFormat. If formatting throws, the
        /// label reads "error" instead of breaking the frame.
        /// </summary>
        protected string GetFrequencyDisplayString(decimal Seconds) {
            string Solution = "error";
            decimal Absolute = Math.Abs(Seconds);
            try {
                Solution = (Seconds / 1000000).ToString(this.MyFormat);
            }
            catch (Exception Fail) { Fail.GetType(); }
            return Solution;
        }

        /// <summary>
        /// Collects gridline, tick and label positions and then hands them to DrawXScaleNew.
        /// Variable scales space ticks on a 1-2-5 step of bins that is at least 50 px apart. Fixed
        /// scales place NumberOfGridLines evenly from the first to the last visible bin.
        /// </summary>
        protected void DrawXScale(Graphics G) {
            ArrayList GridTickLocations = new ArrayList(MyNumberOfGridLines);
            ArrayList TickLocations = new ArrayList(MyNumberOfGridLines);
            ArrayList LabelLocations = new ArrayList(MyNumberOfGridLines);
            ArrayList TickStrings = new ArrayList(MyNumberOfGridLines);

            // clear the area first
            G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, this.Height - GetXLabelHeight(), this.Width, this.Height);
            // The baseline is drawn even without a spectrum, so an empty control still shows the
            // axis.
            G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 2), 0, this.Height - GetXLabelHeight(), this.Width, this.Height - GetXLabelHeight());

            if (MyWaveform == null) return;

            const int MinimumTickDistance = 50; // Pixels
            int MyDeltaX = 0;
            int MyNumberOfTicks = 0;
            // Counts up the bins per step until one step is at least 50 px wide, then rounds up to
            // a 1-2-5 value. Example: 2 px per bin needs 25 bins, which becomes 50, so ticks fall
            // every 100 px.
            if (MyVariableScales) {
                do {
                    MyNumberOfTicks++;
                    int MyNextX = 0;
                    int MyPreviousX = (int)ConvertXSample(0);
                    MyNextX = (int)ConvertXSample(MyNumberOfTicks);
                    MyDeltaX = MyNextX - MyPreviousX;
                } while (MyDeltaX < MinimumTickDistance);

                int OneTwoFiveTenRatio = OneTwoFiveTen(MyNumberOfTicks);
                for (long i = (long)StartSample; i < (long)StartSample + LengthInSamples; i++) {
                    // Ticks fall on bins that are multiples of the step, so labels stay on round
                    // indices while panning.
                    if (i % OneTwoFiveTenRatio == 0) {
                        int MyNextX = (int)ConvertXSample(i);
                        GridTickLocations.Add(MyNextX);
                        if (MyXLabelsEnabled) {
                            TickLocations.Add(MyNextX);
                            LabelLocations.Add(MyNextX);
                            // Labels show either a value derived from the bin and the spectrum's
                            // rate and start, or the raw bin index.
                            if (!MyShowSamples) TickStrings.Add(GetFrequencyDisplayString((decimal)i / MyWaveform.SamplingRateHz + MyWaveform.StartInSeconds));
                            else TickStrings.Add(i.ToString());
                        }
                    }
                }
            }
            else { // Fixed Scales
                // Fixed spacing divides by the count minus one, so at least two gridlines are
                // needed; with one, the division by zero ends the frame in DoDrawing's catch.
                for (int i = this.MyNumberOfGridLines, j = 0; j < i; j++) {
                    decimal NewTime = (decimal)j / (decimal)(i - 1);
                    // Example: 10 lines over 1000 bins starting at 200 land at bins 200, 311, 422
                    // and so on up to 1199.
                    int NextX = (int)ConvertXSample((LengthInSamples - 1) * NewTime + StartSample);

                    GridTickLocations.Add(NextX);
                    if (MyXLabelsEnabled) {
                        TickLocations.Add(NextX);
                        LabelLocations.Add(NextX);
                        // Fixed-scale labels convert the fractional bin to a frequency, or show
                        // the bin number when ShowSamples is on.
                        if (!MyShowSamples) TickStrings.Add(GetFrequencyDisplayString(MyWaveform.ConvertSampleToFrequency((LengthInSamples - 1) * NewTime + StartSample, true)));
                        else {
                            string SampleHolder = "error";
                            try {
                                SampleHolder = ((LengthInSamples - 1) * NewTime + StartSample).ToString(this.MyFormat);
                            }
                            catch (Exception Fail) { Fail.GetType(); }
                            TickStrings.Add(SampleHolder);
                        }
                    }
                }
            }

            // Do the drawing
            DrawXScaleNew(G, (int[])GridTickLocations.ToArray(typeof(int)),
                                    (int[])TickLocations.ToArray(typeof(int)),
                                    (int[])LabelLocations.ToArray(typeof(int)),
                                    (string[])TickStrings.ToArray(typeof(string)));
        }
        protected string GetVoltageString(string Original) {
            string Hold;
            Hold = string.Format("{0,6}", Original);
            return Hold;
        }
        /// <summary>
        /// Two layouts. Magnitude, or Power on a linear scale, gets dB lines at fixed fractions of
        /// the height, labelled from 0 dB at the top down to -inf dB. Every other view gets quarter
        /// lines with fixed labels from 0 dB down to -90 dB. Gridlines need both ShowGridlines and
        /// YLabelsEnabled.
        /// </summary>
        protected void DrawYScale(Graphics G) {
            SizeF Dims = G.MeasureString("Test", _YScaleFont);

            // Magnitude and Power share the fixed dB layout unless Power is on the dB scale.
            bool MagnitudePower = mnuMagnitude.Checked || mnuPower.Checked;
            if (MyShowGridlines && YLabelsEnabled) {
                if (MagnitudePower) {
                    G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, 0, GetYLabelWidth(), this.Height - GetXLabelHeight() - 1);
                    G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1), GetYLabelWidth(), 0, GetYLabelWidth(), this.Height - GetXLabelHeight());
                    G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1), GetYLabelWidth(), 0, GetYLabelWidth(), this.Height - GetXLabelHeight());
                }
                Pen DashDotPen = new Pen(MyGridlineColor, _gridPenWidth);
                DashDotPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                // Quarter lines serve the linear-axis views and dB-scaled power.
                if (!MagnitudePower || (dBScale && mnuPower.Checked)) {
                    for (int i = 1; i < 4; i++)
                        G.DrawLine(DashDotPen, GetYLabelWidth(), (this.Height - GetXLabelHeight()) * i / 4 - 1, this.Width, (this.Height - GetXLabelHeight()) * i / 4 - 1);
                }
                else {
                    // 0,-1,-2,-3,-6,-10
                    double[] Points = {1, 2, 3, 6, 10};
                    // The top and bottom labels frame the level lines that follow.
                    if (YLabelsEnabled) {
                        G.DrawString(string.Format("{0,6}", "0 dB"), _YScaleFont, new SolidBrush(MyLabelsColor), 2, 2);
                        G.DrawString(string.Format("{0,7}", "-inf dB"), _YScaleFont, new SolidBrush(MyLabelsColor), 2, this.Height - GetXLabelHeight() - Dims.Height);
                    }
                    for (int i = 0; i < Points.Length; i++) {
                        double value = -Points[i];
                        // A level of -k dB is drawn at 10^(-k/20) of the height above the bottom.
                        // Example: -6 dB on a 300 px plot gives about 0.501, so the line sits at
                        // row 149.
                        double LineY = this.ScopeDisplayHeight - Math.Pow(10, value / 20) * this.ScopeDisplayHeight;
                        G.DrawLine(DashDotPen, GetYLabelWidth(),(int) LineY, this.Width, (int)LineY);
                        if (YLabelsEnabled) {
                            G.DrawString(string.Format("{0,6}", (value.ToString() + " dB")), _YScaleFont, new SolidBrush(MyLabelsColor), 2, (int)LineY - Dims.Height / 2);
                        }
                    }
                }
            }

            // The fixed-level layout already has its labels, so the quarter labels below are only
            // for the other case.
            if (MagnitudePower && (!dBScale || !mnuPower.Checked)) return;

            if(!YLabelsEnabled) return;
            G.FillRectangle(new SolidBrush(MyScalesBackgroundColor), 0, 0, GetYLabelWidth(), this.Height - GetXLabelHeight() - 1);
            G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1), GetYLabelWidth(), 0, GetYLabelWidth(), this.Height - GetXLabelHeight());
            G.DrawLine(new Pen(new SolidBrush(MyLabelsColor), 1), GetYLabelWidth(), 0, GetYLabelWidth(), this.Height - GetXLabelHeight());
            // Without a spectrum the label column is cleared but left empty.
            if (MyWaveform == null) return;
            decimal temp = this.ScopeMaximumVoltage;
            decimal temp2 = this.ScopeMinimumVoltage;
            // Five labels at the top, the quarters and the bottom, matching the quarter gridlines
            // drawn above.
            string Scale0dB = "0 dB";
            string Scale22dB = "-22 dB";
            string Scale45dB = "-45 dB";
            string Scale67dB = "-67 dB";
            string Scale90dB = "-90 dB";

            G.DrawString(GetVoltageString(Scale0dB),_YScaleFont, new SolidBrush(MyLabelsColor), 2, 2);
            G.DrawString(GetVoltageString(Scale22dB), _YScaleFont, new SolidBrush(MyLabelsColor), 2, (this.Height - GetXLabelHeight()) / 4 - 1 - Dims.Height / 2);
            G.DrawString(GetVoltageString(Scale45dB), _YScaleFont, new SolidBrush(MyLabelsColor), 2, (this.Height - GetXLabelHeight()) / 2 - 1 - Dims.Height / 2);
            G.DrawString(GetVoltageString(Scale67dB), _YScaleFont, new SolidBrush(MyLabelsColor), 2, (this.Height - GetXLabelHeight()) * 3 / 4 - 1 - Dims.Height / 2);
            // The bottom label is raised by its own height so it stays inside the plot.
            G.DrawString(GetVoltageString(Scale90dB), _YScaleFont, new SolidBrush(MyLabelsColor), 2, this.Height - GetXLabelHeight() - 1 - Dims.Height-2);
        }

        /// <summary>
        /// Shades the Region Zoom span over the full plot height. Only the X of each point is used,
        /// and the ends are swapped when the drag went right to left.
        /// </summary>
        protected void DrawSelection(Graphics G) {
            if (Math.Abs(MySelectionEndSample - MySelectionStartSample) > 0) {
                Point StartPoint = GetWaveformPoint(MySelectionStartSample);
                Point EndPoint = GetWaveformPoint(MySelectionEndSample);
                if (StartPoint.X > EndPoint.X) {
                    Point Holder = StartPoint;
                    StartPoint = EndPoint;
                    EndPoint = Holder;
                }
                G.FillRectangle(new SolidBrush(MySelectionZoomColor),
                                StartPoint.X, 0,
                                EndPoint.X - StartPoint.X, ScopeDisplayHeight);
            }
        }
        // My extented properties for the next editor
        public float WFPenWidth {
            // Pen width for the trace. Non-positive values fall back to 1, which also applies to
            // the grid, gate and cursor pens below.
            get { return _wfPenWidth; }
            set {
                if (value > 0)
                    _wfPenWidth = value;
                else
                    _wfPenWidth = 1;
            }
        }
        public float GridlinePenWidth {
            get { return _gridPenWidth; }
            set {
                if (value > 0)
                    _gridPenWidth = value;
                else
                    _gridPenWidth = 1;
            }
        }
        public float GatePenWidth {
            get { return _gatePenWidth; }
            set {
                if (value > 0)
                    _gatePenWidth = value;
                else
                    _gatePenWidth = 1;
            }
        }
        public float MeasurementPenWidth {
            get { return _MeasureCursorPenWidth; }
            set {
                if (value > 0)
                    _MeasureCursorPenWidth = value;
                else
                    _MeasureCursorPenWidth = 1;
            }
        }
        /// <summary>
        /// Used for both frequency labels and fractional sample labels. An invalid format makes
        /// those labels read "error".
        /// </summary>
        public string XScaleFormat {
            get { return MyFormat; }
            set { MyFormat = value; }
        }
        /// <summary>
        /// Fills Points with preview data in the designer: random column pairs for peak-preserved,
        /// a small noisy sine per pixel for PointsAsWidth, or a noisy sine every 8 px otherwise. At
        /// run time it leaves an empty set.
        /// </summary>
        protected void InitializeRandomData() {
            if (this.DesignMode) {
                Random RandomData = new Random();
                if (UsePeakPreserved) {
                    Points = new Point[this.Width * 2];
                    for (int x = 0; x < this.Width; x++) {
                        Points[x * 2] = new Point(x, (int)(RandomData.NextDouble() * this.Height / 1));
                        Points[x * 2 + 1] = new Point(x, (int)(RandomData.NextDouble() * this.Height / 1));
                    }
                }
                else if (PointsAsWidth) {
                    Points = new Point[this.Width];
                    for (int x = 0; x < this.Width; x++) {
                        Points[x] = new Point(x, (int)(Math.Sin((double)x * Math.PI / 16) + (RandomData.NextDouble() * 4 - 2)));
                    }
                }
                else {
                    Points = new Point[this.Width / 8];
                    for (int x = 0; x < this.Width / 8; x++) {
                        Points[x] = new Point(x * 8, (int)(Math.Sin(x * 8 * Math.PI / 90) * (this.Height / 2.0) + this.Height / 2.0 + (RandomData.NextDouble() * 64 - 32)));
                    }
                }
                PeakPreserved = false;
            }
            else {
                Points = new Point[0];
                PeakPreserved = false;
            }
        }


        /// <summary>
        /// A gate start in seconds, turned into an absolute sample by truncation.
        /// </summary>
        protected long GetGateStartSample(ALGate Gate) {
            return (long)(Gate.AbsoluteStartInSeconds * MyWaveform.SamplingRateHz);
        }
        /// <summary>
        /// Returns the two end points of a gate's threshold line. The gate start is taken relative
        /// to the spectrum's start and turned into bins, the threshold (negated when Negative is
        /// set) becomes a row, and both ends go through ConvertXSample. It returns null when there
        /// is no spectrum.
        /// </summary>
        protected Point[] ComputeGatePoints(ALGate Gate, bool Negative) {
            if (MyWaveform == null) return null;

            int Multiplier = Negative ? -1 : 1;

            // Example: at a rate of 1000 with the spectrum starting at 0, a gate at 0.05 s is bin
            // 50 and a 0.02 s length covers 20 bins.
            long AbsoluteStartInSamples = (long)((Gate.AbsoluteStartInSeconds - MyWaveform.StartInSeconds) * MyWaveform.SamplingRateHz);

            long AbsoluteLengthInSamples = (long)((Gate.LengthInSeconds) * MyWaveform.SamplingRateHz);
            int y = (int)ConvertScopeVoltageToPixel(Gate.ThresholdVoltage * Multiplier, true);
            Point[] ComputedGatePoints = new Point[2];

            ComputedGatePoints[0] = new Point((int)ConvertXSample(AbsoluteStartInSamples), y);
            // Keeps the end sample within Int32 so the conversion stays in range for very long
            // gates.
            if (AbsoluteStartInSamples + AbsoluteLengthInSamples > Int32.MaxValue)
                AbsoluteLengthInSamples = Int32.MaxValue - AbsoluteStartInSamples;
            decimal GateEnd = ConvertXSample(AbsoluteStartInSamples + AbsoluteLengthInSamples);
            // The end pixel is capped at 100000 px past the right edge, so the int cast and the
            // drawing call stay within range when zoomed far in.
            if (GateEnd > this.Width + 100000) GateEnd = this.Width + 100000; // Empirical constant to reduce overflow problem
            ComputedGatePoints[1] = new Point((int)GateEnd, y);

            return ComputedGatePoints;
        }

        /// <summary>
        /// Marks a gate's threshold line with hatched strips: 2 px above for rising-edge or
        /// positive-peak gates, 2 px below for falling-edge or negative-peak gates, with narrower
        /// hatching for peaks. A following gate also gets a short vertical tick at its start.
        /// </summary>
        protected void DrawThreshold(Point[] Points, Color ThresholdColor, bool Line, bool RisingEdge, bool FallingEdge, bool PositivePeak, bool NegativePeak, ALGate Gate, Graphics G) {
            if (RisingEdge) G.DrawLine(new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Vertical, Gate.GateColor, Color.Transparent), _gatePenWidth + 2),
            new Point(Points[0].X, Points[0].Y - 2), new Point(Points[1].X, Points[1].Y - 2));

            if (PositivePeak) G.DrawLine(new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.NarrowVertical, Gate.GateColor, Color.Transparent), _gatePenWidth + 2),
            new Point(Points[0].X, Points[0].Y - 2), new Point(Points[1].X, Points[1].Y - 2));

            if (FallingEdge) G.DrawLine(new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Vertical, Gate.GateColor, Color.Transparent), _gatePenWidth + 2),
            new Point(Points[0].X, Points[0].Y + 2), new Point(Points[1].X, Points[1].Y + 2));

            if (NegativePeak) G.DrawLine(new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.NarrowVertical, Gate.GateColor, Color.Transparent), _gatePenWidth + 2),
            new Point(Points[0].X, Points[0].Y + 2), new Point(Points[1].X, Points[1].Y + 2));

            if (Gate.IsFollowing) G.DrawLine(new Pen(new SolidBrush(Gate.FollowedColor), _gatePenWidth + 1), new Point(Points[0].X, Points[0].Y - 4), new Point(Points[0].X, Points[0].Y + 4));

            if (Line) G.DrawLine(new Pen(new SolidBrush(Gate.GateColor), _gatePenWidth), Points[0], Points[1]);
        }

        /// <summary>
        /// Draws the threshold line and its edge marks, and for absolute-threshold gates first a
        /// mirror line at the negated threshold with the edge marks reversed. Data gates are marked
        /// like rising-edge gates. Gate results are drawn last.
        /// </summary>
        protected void DrawGate(string GateName, ALGate Gate, Color GateColor, Graphics G) {
            Point[] Points;
            bool Line = true;
            bool RisingEdge = false;
            bool FallingEdge = false;
            bool PositivePeak = false;
            bool NegativePeak = false;
            if (Gate.AbsoluteThreshold) {
                // On the mirrored line a rising edge is marked on the falling side, since the
                // polarity is inverted.
                if (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing || Gate.PeakMode == ALPeakMode.Data) {
                    RisingEdge = false;
                    FallingEdge = true;
                }
                else if (Gate.PeakMode == ALPeakMode.FallingEdgeCrossing) {
                    RisingEdge = true;
                    FallingEdge = false;
                }
                Points = ComputeGatePoints(Gate, true);

                DrawThreshold(Points, GateColor, Line, RisingEdge, FallingEdge, PositivePeak, NegativePeak, Gate, G);
            }

            if (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing || Gate.PeakMode == ALPeakMode.Data) {
                RisingEdge = true;
                FallingEdge = false;
            }
            else if (Gate.PeakMode == ALPeakMode.FallingEdgeCrossing) {
                RisingEdge = false;
                FallingEdge = true;
            }
            Points = ComputeGatePoints(Gate, false);

            DrawThreshold(Points, GateColor, Line, RisingEdge, FallingEdge, PositivePeak, NegativePeak, Gate, G);

            DrawGateResults(GateName, Gate, GateColor, G);
        }
        /// <summary>
        /// Row of a voltage under the absolute mapping.
        /// </summary>
        protected int ConvertYVoltage(decimal Value) {
            return (int)ConvertScopeVoltageToPixel(Value, true);
        }
        /// <summary>
        /// Shows what a gate found. Data gates get 6 px dots at their positive and negative peaks,
        /// and edge gates get a thicker segment from the sample before the crossing to the crossing
        /// itself. Result times are relative to the gate start and are turned into bins of the
        /// spectrum.
        /// </summary>
        protected void DrawGateResults(string GateName, ALGate Gate, Color GateColor, Graphics G) {
            if (Gate.PeakMode == ALPeakMode.Data) {
                int y1, x1;
                if (Gate.Results.PositivePeakFound) {
                    y1 = ConvertYVoltage(Gate.Results.PositivePeakVoltage);
                    // Converts the peak time to absolute seconds, makes it relative to the
                    // spectrum start, and scales by the rate to get a bin index.
                    x1 = (int)ConvertXSample((Gate.Results.PositivePeakTOFSeconds + Gate.AbsoluteStartInSeconds - MyWaveform.StartInSeconds) * MyWaveform.SamplingRateHz);
                    G.FillEllipse(new SolidBrush(GateColor), x1 - 3, y1 - 3, 6, 6);
                }
                if (Gate.Results.NegativePeakFound) {
                    y1 = ConvertYVoltage(Gate.Results.NegativePeakVoltage);
                    x1 = (int)ConvertXSample((Gate.Results.NegativePeakTOFSeconds + Gate.AbsoluteStartInSeconds - MyWaveform.StartInSeconds) * MyWaveform.SamplingRateHz);
                    G.FillEllipse(new SolidBrush(GateColor), x1 - 3, y1 - 3, 6, 6);
                }
            }
            else if (Gate.PeakMode == ALPeakMode.FallingEdgeCrossing) {
                if (Gate.Results.FallingEdgeFound) {
                    // The crossing sample can be fractional; GetWaveformPoint truncates it to a
                    // whole bin.
                    decimal Sample = (Gate.Results.FallingEdgeTOFSeconds + Gate.AbsoluteStartInSeconds - MyWaveform.StartInSeconds) * MyWaveform.SamplingRateHz;
                    Point[] Points = new Point[2];
                    Points[0] = GetWaveformPoint(Sample - 1);
                    Points[1] = GetWaveformPoint(Sample);
                    G.DrawLine(new Pen(new SolidBrush(GateColor), _wfPenWidth + 1), Points[0], Points[1]);
                }
            }
            else if (Gate.PeakMode == ALPeakMode.RisingEdgeCrossing) {
                if (Gate.Results.RisingEdgeFound) {
                    decimal Sample = (Gate.Results.RisingEdgeTOFSeconds + Gate.AbsoluteStartInSeconds - MyWaveform.StartInSeconds) * MyWaveform.SamplingRateHz;
                    Point[] Points = new Point[2];
                    Points[0] = GetWaveformPoint((Sample - 1));
                    Points[1] = GetWaveformPoint(Sample);
                    G.DrawLine(new Pen(new SolidBrush(GateColor), _wfPenWidth + 1), Points[0], Points[1]);
                }
            }
        }

        /// <summary>
        /// Puts the Absolute gate's threshold at the scope minimum, then fills from its line down
        /// to the bottom of the control, so it reads as a block in the X band. The gate object
        /// itself is changed.
        /// </summary>
        protected void DrawAbsoluteGate(Graphics G) {
            if(MyGateTree != null){
            ALGate AbsoluteGate = MyGateTree.GetGate("Absolute");
            Color ThresholdColor = AbsoluteGate.GateColor;
            AbsoluteGate.ThresholdVoltage = this.ScopeMinimumVoltage;
            Point[] Points = ComputeGatePoints(AbsoluteGate, false);
            G.DrawLine(new Pen(new SolidBrush(ThresholdColor), 1), Points[0], Points[1]);
            G.FillRectangle(new SolidBrush(ThresholdColor), Points[0].X, Points[0].Y, Points[1].X - Points[0].X, this.Height - Points[0].Y);
            }
        }

        /// <summary>
        /// Draws the Waveform gate as a half-transparent band as tall as the X band, centred on the
        /// row for zero volts. Its threshold is set to zero on the gate object first.
        /// </summary>
        protected void DrawFollowingWaveformGate(Graphics G) {
            if (MyGateTree != null) {
                ALGate FollowingWaveformGate = MyGateTree.GetGate("Waveform");
                if (FollowingWaveformGate != null) {
                    // An alpha of 127 lets the labels underneath show through.
                    Color GateColor = Color.FromArgb(127, FollowingWaveformGate.GateColor.R, FollowingWaveformGate.GateColor.G, FollowingWaveformGate.GateColor.B);
                    FollowingWaveformGate.ThresholdVoltage = 0.0m;
                    Point[] Points = ComputeGatePoints(FollowingWaveformGate, false);
                    int y = GetXLabelHeight() / 2;
                    G.FillRectangle(new SolidBrush(GateColor), Points[0].X, Points[0].Y - y, Points[1].X - Points[0].X, GetXLabelHeight());
                }
            }
        }


        /// <summary>
        /// Two passes, so the selected gate is drawn last and stays on top. Absolute and Waveform
        /// are skipped because DrawXScaleNew draws them in the X band. Tree nodes are passed where
        /// an ALGate is expected.
        /// </summary>
        protected void DrawGates(Graphics G) {
            if (MyGateTree == null) return;
            string[] Names = MyGateTree.GetAllGateNames();
            foreach (string Name in Names) {
                if (Name != "Absolute" && Name != "Waveform" && Name != MyGateTree.SelectedGateName) {
                    ALGateTreeNode Node = MyGateTree.GetGateTreeNode(Name);
                    DrawGate(Name, Node, Node.Color, G);
                    DrawGateResults(Name, Node, Node.Color, G);
                }
            }
            foreach (string GateName in Names) {
                if (GateName == MyGateTree.SelectedGateName) {
                    if (GateName != "Absolute" && GateName != "Waveform") {
                        ALGateTreeNode Node = MyGateTree.GetGateTreeNode(GateName);
                        DrawGate(GateName, Node, Node.Color, G);
                        DrawGateResults(GateName, Node, Node.Color, G);
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the font changes label measurement and the band sizes from the next paint on.
        /// </summary>
        public Font XScaleFont {
            get {
                return _XScaleFont;
            }
            set {
                _XScaleFont = value;
            }
        }

        public Font YScaleFont {
            get {
                return _YScaleFont;
            }
            set {
                _YScaleFont = value;
            }
        }

        /// <summary>
        /// In Gates mode, outlines the visible handles of the selected gate. The ThresholdMove
        /// strips are built with drawing off, so they are never outlined.
        /// </summary>
        protected void DrawHotSpots(Graphics G) {
            if (MyMouseMode == ALScopeMouseMode.Gates) {
                foreach (ALHotSpot HotSpot in MyHotSpots.HotSpots) {
                    if (HotSpot.DrawRegion) {
                        if (MyGateTree.GetGate(HotSpot.Tag) == MyGateTree.SelectedGate) {
                            if (MyMouseMode == ALScopeMouseMode.Gates) {
                                G.DrawRectangle(Pens.LightGray, HotSpot.HotSpotArea.X, HotSpot.HotSpotArea.Y,
                                    HotSpot.HotSpotArea.Width, HotSpot.HotSpotArea.Height);
                                G.DrawLine(Pens.LightGray, HotSpot.HotSpotArea.X - 1, HotSpot.HotSpotArea.Y,
                                    HotSpot.HotSpotArea.X + 1, HotSpot.HotSpotArea.Y);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The threshold handle is a 6 px square at the middle of the gate line. Example: ends at
        /// (100,50) and (300,50) give a square at (197,47).
        /// </summary>
        protected Rectangle ComputeThresholdHotSpot(ALGate Gate) {
            Point[] TwoPoints = ComputeGatePoints(Gate, false);
            Point HotSpot = new Point((TwoPoints[0].X + TwoPoints[1].X) / 2, (TwoPoints[0].Y + TwoPoints[1].Y) / 2);
            return new Rectangle(HotSpot - (Size)HotSpotSubtractSize, HotSpotSize);
        }

        /// <summary>
        /// The move handle sits at the gate start. For the Absolute gate it runs down to the bottom
        /// of the control, and for the Waveform gate it covers the X band height plus 6 px, centred
        /// on the gate row.
        /// </summary>
        protected Rectangle ComputeMoveHotSpot(ALGate Gate) {
           Point[] TwoPoints = ComputeGatePoints(Gate, false);
            if (Gate.GateName != "Absolute" && Gate.GateName != "Waveform") return new Rectangle(TwoPoints[0] - (Size)HotSpotSubtractSize, HotSpotSize);
            else
            {
                if (Gate.GateName == "Absolute")
                {
                    Point newPoint = TwoPoints[0] - (Size)HotSpotSubtractSize;
                    Size newSize = HotSpotSize;
                    newSize.Height = this.Height - newPoint.Y;
                    return new Rectangle(newPoint, newSize);
                }
                else
                {
                    Point newPoint = TwoPoints[0] - (Size)HotSpotSubtractSize;
                    newPoint.Y = newPoint.Y - GetXLabelHeight() / 2;
                    Size newSize = HotSpotSize;
                    newSize.Height = GetXLabelHeight() + HotSpotSubtractSize.Height * 2;
                    return new Rectangle(newPoint, newSize);
                }
            }
        }

        /// <summary>
        /// Covers the line between the move handle's right edge and the threshold handle's left
        /// edge. Example: a move square at x 97 to 103 and a threshold square at 197 to 203 give a
        /// strip from 103 to 197.
        /// </summary>
        protected Rectangle ComputeThresholdMoveHotSpot1(ALGate Gate) {
            Rectangle t1 = ComputeMoveHotSpot(Gate);
            Rectangle t2 = ComputeThresholdHotSpot(Gate);

            Point TopLeft = new Point(t1.Right, t1.Top);
            Point BottomRight = new Point(t2.Left, t2.Bottom);

            Rectangle r = new Rectangle(TopLeft, new Size(BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y));

            return r;
        }

        /// <summary>
        /// The same strip between the threshold handle and the resize handle, so the whole gate
        /// line can be grabbed to move both position and threshold.
        /// </summary>
        protected Rectangle ComputeThresholdMoveHotSpot2(ALGate Gate) {
            Rectangle t1 = ComputeThresholdHotSpot(Gate);
            Rectangle t2 = ComputeResizeHotSpot(Gate);

            Point TopLeft = new Point(t1.Right, t1.Top);
            Point BottomRight = new Point(t2.Left, t2.Bottom);

            Rectangle r = new Rectangle(TopLeft, new Size(BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y));

            return r;
        }

        /// <summary>
        /// The resize handle sits at the gate end, with the same special heights for the Absolute
        /// and Waveform gates as the move handle.
        /// </summary>
        protected Rectangle ComputeResizeHotSpot(ALGate Gate) {
            Point[] TwoPoints = ComputeGatePoints(Gate, false);
            if (Gate.GateName != "Absolute" && Gate.GateName != "Waveform") return new Rectangle(TwoPoints[1] - (Size)HotSpotSubtractSize, HotSpotSize);
            else
            {
                if (Gate.GateName == "Absolute")
                {
                    Point newPoint = TwoPoints[1] - (Size)HotSpotSubtractSize;
                    Size newSize = HotSpotSize;
                    newSize.Height = this.Height - newPoint.Y;
                    return new Rectangle(newPoint, newSize);
                }
                else
                {
                    Point newPoint = TwoPoints[1] - (Size)HotSpotSubtractSize;
                    newPoint.Y = newPoint.Y - GetXLabelHeight() / 2;
                    Size newSize = HotSpotSize;
                    newSize.Height = GetXLabelHeight() + HotSpotSubtractSize.Height * 2;
                    return new Rectangle(newPoint, newSize);
                }
            }
        }

        /// <summary>
        /// Rebuilds the gate hot spots from scratch: five per ordinary gate (threshold, move, two
        /// line strips and resize) and two for Absolute and Waveform. The selected gate is then
        /// brought to the front so its handles win where gates overlap.
        /// </summary>
        protected void SetupGateHotSpots() {
            if (MyGateTree == null || MyWaveform == null) return;
            // Clearing here removes the previous frame's cursor hot spots as well, so
            // SetupCursorHotSpots must run afterwards.
            MyHotSpots.Clear();
            string[] MyGateNames = MyGateTree.GetAllGateNames();
            foreach (string GateName in MyGateNames) {
                ALGate Gate = MyGateTree.GetGate(GateName);
                if (GateName != "Absolute" && GateName != "Waveform") {
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Threshold", MyGateTree.GetGate(GateName),
                                                                     ComputeThresholdHotSpot(Gate), Cursors.SizeNS, true));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Move", MyGateTree.GetGate(GateName),
                                                                     ComputeMoveHotSpot(Gate), Cursors.SizeAll, true));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "ThresholdMove", MyGateTree.GetGate(GateName),
                                                                     ComputeThresholdMoveHotSpot1(Gate), Cursors.SizeAll, false));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "ThresholdMove", MyGateTree.GetGate(GateName),
                                                                     ComputeThresholdMoveHotSpot2(Gate), Cursors.SizeAll, false));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Resize", MyGateTree.GetGate(GateName),
                                                                     ComputeResizeHotSpot(Gate), Cursors.SizeWE, true));
                }
                else {
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Move", MyGateTree.GetGate(GateName),
                                                                     ComputeMoveHotSpot(Gate), Cursors.SizeAll, true));
                    MyHotSpots.AddHotSpot(GateName, new ALHotSpot(GateName, "Resize", MyGateTree.GetGate(GateName),
                                                                     ComputeResizeHotSpot(Gate), Cursors.SizeWE, true));

                }
            }
            // Uses the selected gate's name as the hot spot key, matching the keys passed to
            // AddHotSpot.
            MyHotSpots.BringToFront(MyGateTree.SelectedGateName);
        }
        /// <summary>
        /// Adds grab strips for the four measurement cursors when they are shown. Their tags
        /// contain "Cursor" and have no gate, which is how MouseDown tells them apart from gates.
        /// </summary>
        protected void SetupCursorHotSpots() {
            if (this.ShowMeasurementCursors) {
                MyHotSpots.AddHotSpot("XCursorLeft", new ALHotSpot("XCursorLeft", "Move", null,
                                                                     ComputeXCursorLeftHotSpot(), Cursors.SizeWE, true));
                MyHotSpots.AddHotSpot("XCursorRight", new ALHotSpot("XCursorRight", "Move", null,
                                                                     ComputeXCursorRightHotSpot(), Cursors.SizeWE, true));
                MyHotSpots.AddHotSpot("YCursorTop", new ALHotSpot("YCursorTop", "Move", null,
                                                                     ComputeYCursorTopHotSpot(), Cursors.SizeNS, true));
                MyHotSpots.AddHotSpot("YCursorBottom", new ALHotSpot("YCursorBottom", "Move", null,
                                                                     ComputeYCursorBottomHotSpot(), Cursors.SizeNS, true));
            }
        }

        /// <summary>
        /// Root element name for ToXML. FromXML overwrites it with the name found in the input.
        /// </summary>
        public string ConfigNodeName {
            get {
                return MyConfigNodeName;
            }
            set {
                MyConfigNodeName = value;
            }
        }

        /// <summary>
        /// Writes one root element that holds a Settings fragment, then the gate tree's and the
        /// spectrum's own XML as raw text. Colours are stored as ARGB integers and enums by name.
        /// Numbers use the current culture, as ReadSettingsXML does when parsing. Cursor positions,
        /// pen widths, fonts and cursor colours are not saved.
        /// </summary>
        public string ToXML() {
            // Represent myself in XML and return the string
            StringWriter MyStringWriter = new StringWriter();
            XmlTextWriter MyWriter = new XmlTextWriter(MyStringWriter);
            // Do easily read formatting
            MyWriter.Formatting = Formatting.Indented;
            // Initial indentation is 1 tab
            MyWriter.Indentation = 1;
            // Default is single tab
            MyWriter.IndentChar = '\t';
            MyWriter.WriteStartElement(MyConfigNodeName);

            // Get a shiny new config
            Config ScopeSettingsConfig;
            // Settings are collected as key/value pairs in a Config and written as one fragment.
            ScopeSettingsConfig = new Config("<Settings/>");

            // Number of labels
            ScopeSettingsConfig["XLabelHeight"] = MyXLabelHeight.ToString();
            ScopeSettingsConfig["XLabelsEnabled"] = MyXLabelsEnabled.ToString();
            ScopeSettingsConfig["YLabelWidth"] = MyYLabelWidth.ToString();
            ScopeSettingsConfig["YLabelsEnabled"] = MyYLabelsEnabled.ToString();
            ScopeSettingsConfig["StaticUpdatesEnabled"] = MyStaticUpdatesEnabled.ToString();
            ScopeSettingsConfig["DataPointsEnabled"] = MyDataPointsEnabled.ToString();
            // Display of Gridlines
            ScopeSettingsConfig["ShowGridlines"] = MyShowGridlines.ToString();
            // Labels in picoseconds or samples
            ScopeSettingsConfig["ShowSamples"] = MyShowSamples.ToString();
            // length of tick-marks subdivisions constant or variable
            ScopeSettingsConfig["VariableScales"] = MyVariableScales.ToString();

            // View start and end
            ScopeSettingsConfig["ScopeDisplayStartFrequencyInHz"] = MyScopeDisplayStartFrequencyInHz.ToString();
            ScopeSettingsConfig["ScopeDisplayLengthInSeconds"] = MyScopeDisplayLengthInSeconds.ToString();
            ScopeSettingsConfig["ScopeMaximumVoltage"] = MyScopeMaximumVoltage.ToString();
            ScopeSettingsConfig["ScopeMinimumVoltage"] = MyScopeMinimumVoltage.ToString();

            ScopeSettingsConfig["MouseMode"] = MyMouseMode.ToString();
            ScopeSettingsConfig["ScopeMode"] = MyScopeMode.ToString();
            ScopeSettingsConfig["ScopeBackgroundColorArgb"] = MyScopeBackgroundColor.ToArgb().ToString();
            ScopeSettingsConfig["DataColorArgb"] = MyDataColor.ToArgb().ToString();
            ScopeSettingsConfig["GridlineColorArgb"] = MyGridlineColor.ToArgb().ToString();
            ScopeSettingsConfig["ScalesBackgroundColorArgb"] = MyScalesBackgroundColor.ToArgb().ToString();
            ScopeSettingsConfig["LabelsColorArgb"] = MyLabelsColor.ToArgb().ToString();
            ScopeSettingsConfig["DataPointColorArgb"] = MyDataPointColor.ToArgb().ToString();

            ScopeSettingsConfig["FFTStartInSeconds"] = this.FFTStartInSeconds.ToString();
            ScopeSettingsConfig["FFTLengthInSeconds"] = this.FFTLengthInSeconds.ToString();
            ScopeSettingsConfig["ShowFFTAsRegion"] = this.ShowFFTAsRegion.ToString();


            MyWriter.WriteRaw(ScopeSettingsConfig.ToXML());
            // The raw fragments are written only when present, so FromXML must tolerate either
            // being missing.
            if (MyGateTree != null) MyWriter.WriteRaw(MyGateTree.ToXML());
            if (MyWaveform != null) MyWriter.WriteRaw(MyWaveform.ToXML());
            MyWriter.WriteEndElement();
            MyWriter.Flush();

            return MyStringWriter.ToString();
        }
        /// <summary>
        /// Restores the display settings directly into the fields, without running setters, so menu
        /// checks, the mouse cursor and redraws are not updated here; FromXML redraws afterwards.
        /// The first keys have no fallback, so a failed parse stops the load. The FFT window and
        /// ShowFFTAsRegion fall back to their defaults.
        /// </summary>
        protected void ReadSettingsXML(string XMLText) {
            Config ScopeSettings = new Config(XMLText);
            MyXLabelHeight = int.Parse(ScopeSettings["XLabelHeight"]);
            MyXLabelsEnabled = bool.Parse(ScopeSettings["XLabelsEnabled"]);
            MyYLabelWidth = int.Parse(ScopeSettings["YLabelWidth"]);
            MyYLabelsEnabled = bool.Parse(ScopeSettings["YLabelsEnabled"]);
            MyStaticUpdatesEnabled = bool.Parse(ScopeSettings["StaticUpdatesEnabled"]);
            MyDataPointsEnabled = bool.Parse(ScopeSettings["DataPointsEnabled"]);
            MyShowGridlines = bool.Parse(ScopeSettings["ShowGridlines"]);
            MyShowSamples = bool.Parse(ScopeSettings["ShowSamples"]);
            MyVariableScales = bool.Parse(ScopeSettings["VariableScales"]);

            MyScopeDisplayStartFrequencyInHz = decimal.Parse(ScopeSettings["ScopeDisplayStartFrequencyInHz"]);
            MyScopeDisplayLengthInSeconds = decimal.Parse(ScopeSettings["ScopeDisplayLengthInSeconds"]);
            MyScopeMaximumVoltage = decimal.Parse(ScopeSettings["ScopeMaximumVoltage"]);
            MyScopeMinimumVoltage = decimal.Parse(ScopeSettings["ScopeMinimumVoltage"]);

            MyMouseMode = (ALScopeMouseMode)Enum.Parse(typeof(ALScopeMouseMode), ScopeSettings["MouseMode"]);
            MyScopeMode = (ALWaveformDisplayMode)Enum.Parse(typeof(ALWaveformDisplayMode), ScopeSettings["ScopeMode"]);
            MyScopeBackgroundColor = Color.FromArgb(int.Parse(ScopeSettings["ScopeBackgroundColorArgb"]));
            MyDataColor = Color.FromArgb(int.Parse(ScopeSettings["DataColorArgb"]));
            MyGridlineColor = Color.FromArgb(int.Parse(ScopeSettings["GridlineColorArgb"]));
            MyScalesBackgroundColor = Color.FromArgb(int.Parse(ScopeSettings["ScalesBackgroundColorArgb"]));
            MyLabelsColor = Color.FromArgb(int.Parse(ScopeSettings["LabelsColorArgb"]));
            MyDataPointColor = Color.FromArgb(int.Parse(ScopeSettings["DataPointColorArgb"]));

            // Both FFT values share one fallback, so a failure on either resets both to 0 s and 1
            // µs.
            try {
                this.FFTStartInSeconds = decimal.Parse(ScopeSettings["FFTStartInSeconds"]);
                this.FFTLengthInSeconds =  decimal.Parse(ScopeSettings["FFTLengthInSeconds"]);
            } catch {
                this.FFTStartInSeconds = 0.0m;
                this.FFTLengthInSeconds = 1.0E-6m;
            }

            try {
                this.ShowFFTAsRegion = bool.Parse(ScopeSettings["ShowFFTAsRegion"]);
            } catch {
                this.ShowFFTAsRegion = true;
            }
        }

        /// <summary>
        /// Walks the children of the root element. Settings, ALGateTree and ALWaveform elements are
        /// each read whole with ReadOuterXml, which also moves the reader past them, and anything
        /// else is skipped one node at a time. External entities are not resolved.
        /// </summary>
        public void FromXML(string XMLText) {

            StringReader MyStringReader = new StringReader(XMLText);
            XmlTextReader MyReader = new XmlTextReader(MyStringReader);
            MyReader.WhitespaceHandling = WhitespaceHandling.None;
            MyReader.XmlResolver = null;

            // Empty input leaves the control unchanged.
            if (!MyReader.Read()) return;
            // Read the config's nodename
            ConfigNodeName = MyReader.Name;

            bool bRead = MyReader.Read();
            while (!MyReader.EOF) {
                if (MyReader.Name == "Settings") {
                    ReadSettingsXML(MyReader.ReadOuterXml());
                }
                else if (MyReader.Name == "ALGateTree") {
                    // The new tree is assigned to the field directly, not through GateTree, and
                    // only NewGateTreeSelected is raised.
                    if (MyGateTree != null) MyGateTree.GateTreeGateModified -= new delegateGateTreeGateModified(MyGateTree_GateTreeGateModified);
                    MyGateTree = new ALGateTree();
                    MyGateTree.GateTreeGateModified += new delegateGateTreeGateModified(MyGateTree_GateTreeGateModified);
                    MyGateTree.FromXML(MyReader.ReadOuterXml());
                    FireNewGateTreeSelected(MyGateTree);
                } else if (MyReader.Name == "ALWaveform") {
                    // The spectrum is assigned to the field, so the Waveform setter's range copy
                    // and full-view reset do not run; the saved scope range and view are used
                    // instead.
                    MyWaveform = new ALFFTWaveform(MyReader.ReadOuterXml());
                }
                else MyReader.Read();
            }
            // One redraw after everything is read, since the settings were written straight into
            // the fields.
            this.RedrawData();
        }
        /// <summary>
        /// Any gate change in the current tree triggers a full redraw, including changes made
        /// during a drag.
        /// </summary>
        protected void MyGateTree_GateTreeGateModified() {
            RedrawData();
        }


        /// <summary>
        /// Toggles the check and the cursors together, so the menu always shows whether the cursors
        /// are visible.
        /// </summary>
        protected void mnuMeasurement_Click(object sender, System.EventArgs e) {
            mnuMeasurement.Checked = !mnuMeasurement.Checked;
            this.ShowMeasurementCursors = mnuMeasurement.Checked;
        }

        protected void mnuMagnitude_Click(object sender, System.EventArgs e) {
            SelectMagnitude();
        }

        protected void mnuReal_Click(object sender, System.EventArgs e) {
            SelectReal();
        }

        protected void mnuImaginary_Click(object sender, System.EventArgs e) {
            SelectImaginary();
        }

        protected void mnuPhase_Click(object sender, System.EventArgs e) {
            SelectPhase();
        }

        protected void mnuPower_Click(object sender, System.EventArgs e) {
            SelectPower();
        }

        /// <summary>
        /// Makes sure the cursors are visible before Set3dB moves them, so the result can be seen.
        /// </summary>
        protected void mnuSet3dBDown_Click(object sender, System.EventArgs e) {
            
            if (!this.mnuMeasurement.Checked) mnuMeasurement_Click(sender, e); ;
            Set3dB();
        }

        protected void mnuSet6dBDown_Click(object sender, System.EventArgs e) {
            if (!this.mnuMeasurement.Checked) mnuMeasurement_Click(sender, e); ;
            Set6dB();
        }

        /// <summary>
        /// Checks only the chosen view, hides the 3 and 6 dB commands that apply only to Magnitude
        /// and Power, and recomputes the spectrum. Before any SetWaveformForFFT call the
        /// recomputation fails and is swallowed, leaving only the menu state changed; the other
        /// Select methods behave the same way.
        /// </summary>
        public void SelectReal() {
            this.mnuMagnitude.Checked = false;;
            this.mnuReal.Checked = true;;
            this.mnuImaginary.Checked = false;;
            this.mnuPhase.Checked = false;;
            this.mnuPower.Checked = false;;
            this.mnuSet3dBDown.Visible = false;
            this.mnuSet6dBDown.Visible = false;
            try { this.PrepareFFTWaveform(); }
            catch { }
        }

        public void SelectImaginary() {
            this.mnuMagnitude.Checked = false;;
            this.mnuReal.Checked = false;;
            this.mnuImaginary.Checked = true;;
            this.mnuPhase.Checked = false;;
            this.mnuPower.Checked = false;;
            this.mnuSet3dBDown.Visible = false;
            this.mnuSet6dBDown.Visible = false;
            try { this.PrepareFFTWaveform(); }
            catch { }
        }

        public void SelectPhase() {
            this.mnuMagnitude.Checked = false;;
            this.mnuReal.Checked = false;;
            this.mnuImaginary.Checked = false;;
            this.mnuPhase.Checked = true;;
            this.mnuPower.Checked = false;;
            this.mnuSet3dBDown.Visible = false;
            this.mnuSet6dBDown.Visible = false;
            try { this.PrepareFFTWaveform(); }
            catch { }
        }

        /// <summary>
        /// Power and Magnitude show the 3 and 6 dB commands, since those measure edges of a peak.
        /// </summary>
        public void SelectPower() {
            this.mnuPower.Checked = true;
            this.mnuMagnitude.Checked = false;;
            this.mnuReal.Checked = false;;
            this.mnuImaginary.Checked = false;;
            this.mnuPhase.Checked = false;;
            this.mnuSet3dBDown.Visible = true;
            this.mnuSet6dBDown.Visible = true;
            try { this.PrepareFFTWaveform(); }
            catch { }
        }

        public void SelectMagnitude() {
            this.mnuMagnitude.Checked = true;
            this.mnuReal.Checked = false;;
            this.mnuImaginary.Checked = false;;
            this.mnuPhase.Checked = false;;
            this.mnuPower.Checked = false;;
            this.mnuSet3dBDown.Visible = true;
            this.mnuSet6dBDown.Visible = true;
            try { this.PrepareFFTWaveform(); }
            catch { }
        }

        /// <summary>
        /// Moves both X cursors to the spectrum's 3 dB edges. A label offset of 0 gives
        /// plot-relative pixels, which is how the cursor fields are stored. The fields are written
        /// directly, so the cursors appear at the next redraw.
        /// </summary>
        public void Set3dB() {
            this.MyXMeasurementCursorLeft = (int)MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, 0, ScopeDisplayWidth, false, MyWaveform.Get3dBDownIndexLeft());
            this.MyXMeasurementCursorRight = (int)MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, 0, ScopeDisplayWidth, false, MyWaveform.Get3dBDownIndexRight());

            FireMeasurementCursorChanged();
        }

        /// <summary>
        /// The 6 dB version of Set3dB, with the same coordinate handling.
        /// </summary>
        public void Set6dB() {
            this.MyXMeasurementCursorLeft = (int)MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, 0, ScopeDisplayWidth, false, MyWaveform.Get6dBDownIndexLeft());
            this.MyXMeasurementCursorRight = (int)MyWaveform.ConvertXSample((long)StartSample, (long)LengthInSamples, 0, ScopeDisplayWidth, false, MyWaveform.Get6dBDownIndexRight());
            FireMeasurementCursorChanged();
        }

        /// <summary>
        /// Toggles the region flag and its check mark together. Nothing here redraws.
        /// </summary>
        private void mnuShowRegion_Click(object sender, EventArgs e) {

            if (mnuShowRegion.Checked) {
                this.ShowFFTRegion = false;
                this.mnuShowRegion.Checked = false;
            }
            else {
                this.ShowFFTRegion = true;
                this.mnuShowRegion.Checked = true;
            }
        }

    }
}
