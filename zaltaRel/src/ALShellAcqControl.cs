/*
 * A WinForms user control that edits the acquisition parameters of one ALShell board. Init must
 * run first: it stores the board, creates the AcqParams_ALShell object held in _AP, and fills the
 * sample-rate and trigger lists. From then on, each control's change handler writes its value
 * straight into _AP. The input-range, offset and gain controls are shared by all channels.
 * cbChannel chooses which ChanParams entry they edit, and changing it reloads those controls from
 * _AP. ToXML and FromXML save and restore the control state as a Settings config; they loop over
 * the channels by switching cbChannel, so the per-channel handlers read or write each channel in
 * turn.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using nsNorriRix.nsAPI;
using System.Xml;

namespace zaltaRel
{
	/// <summary>
	/// The handlers never copy settings elsewhere; the AcqParams property hands out the same _AP
	/// object they keep changing.
	/// </summary>
	public class ALShellAcqControl : System.Windows.Forms.UserControl, IXMLConfig, IAcqControl, IXML
	{
		/// <summary>
		/// Names the element that ToXML wraps around its Settings block; the public field and the
		/// ConfigNodeName property both expose it.
		/// </summary>
		public string  _ConfigNodeName;
		/// <summary>
		/// Null until Init; FromXML refuses to run while it is still null.
		/// </summary>
		private ALShell board;
		/// <summary>
		/// Created in Init; every handler dereferences it, so no handler may run before Init.
		/// </summary>
		private AcqParams_ALShell _AP;
        public Label lChannel;
        public ComboBox cbChannel;
        public NumericUpDown nLowerLimit;
        public NumericUpDown nInc;
        public NumericUpDown nUpperLimit;
		/// <summary>
		/// Holds the board's capability rates in the same order as the cbSampRate items, so a combo
		/// index picks a Frequency directly.
		/// </summary>
		Frequency[] sampleRates=null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;


		public GroupBox gbBorder;
        private GroupBox groupBox1;
		private Label label17;
		public NumericUpDown nADOffsetA;
		private Label label19;
		public NumericUpDown nInputOffsetA;
		private Label label20;
        private GroupBox groupBox2;
		public NumericUpDown nBNCThresh;
		private Label lblBNCThresh;
		private Label label4;
		public ComboBox cbTrigMode;
		public ComboBox cbSampRate;
		private Label label1;
        private GroupBox gbEncoder;
		private Label label8;
		private Label label9;
		private Label label10;
		public ComboBox cbInputRange;
		public NumericUpDown nMTHoldoff;
		public Label lblMTHoldoff;
		public NumericUpDown nAvgCount;
		public Label lblAverages;
		public CheckBox chkAligned;
		public CheckBox chkMTrigger;
		public CheckBox cbDisAvg;
        private CheckBox cbUsedB;
        private Label label2;
        private NumericUpDown ndB;
        private Label label3;
        private NumericUpDown nFineGain;
        private CheckBox chkHWAvg;
        private GroupBox grpDualTrigger;
        /// <summary>
        /// The four dual-trigger spinners step by 16 up to 1310700; their handlers store them as
        /// DualTriggerDelay1..4 (nDTTrigDelay, nDTSigDelay, nDTTrigDelay2, nDTSigDelay2 in that
        /// order).
        /// </summary>
        public NumericUpDown nDTSigDelay2;
        public NumericUpDown nDTTrigDelay2;
        private Label lblDTSigDelayUnits;
        private Label lblDTTrigDelayUnits;
        private Label lblDTSigDelay;
        private Label lblDTTrigDelay;
        public NumericUpDown nDTSigDelay;
        public NumericUpDown nDTTrigDelay;
        private CheckBox chkDTEnable;

        /// <summary>
        /// Builds the controls only; Init(board) must follow before the control is used.
        /// </summary>
        public ALShellAcqControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ALShellAcqControl));
            this.gbBorder = new System.Windows.Forms.GroupBox();
            this.grpDualTrigger = new System.Windows.Forms.GroupBox();
            this.nDTSigDelay2 = new System.Windows.Forms.NumericUpDown();
            this.nDTTrigDelay2 = new System.Windows.Forms.NumericUpDown();
            this.lblDTSigDelayUnits = new System.Windows.Forms.Label();
            this.lblDTTrigDelayUnits = new System.Windows.Forms.Label();
            this.lblDTSigDelay = new System.Windows.Forms.Label();
            this.lblDTTrigDelay = new System.Windows.Forms.Label();
            this.nDTSigDelay = new System.Windows.Forms.NumericUpDown();
            this.nDTTrigDelay = new System.Windows.Forms.NumericUpDown();
            this.chkHWAvg = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbDisAvg = new System.Windows.Forms.CheckBox();
            this.chkMTrigger = new System.Windows.Forms.CheckBox();
            this.chkAligned = new System.Windows.Forms.CheckBox();
            this.nMTHoldoff = new System.Windows.Forms.NumericUpDown();
            this.lblMTHoldoff = new System.Windows.Forms.Label();
            this.nAvgCount = new System.Windows.Forms.NumericUpDown();
            this.lblAverages = new System.Windows.Forms.Label();
            this.nBNCThresh = new System.Windows.Forms.NumericUpDown();
            this.lblBNCThresh = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbTrigMode = new System.Windows.Forms.ComboBox();
            this.cbSampRate = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lChannel = new System.Windows.Forms.Label();
            this.cbChannel = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.nFineGain = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.ndB = new System.Windows.Forms.NumericUpDown();
            this.cbUsedB = new System.Windows.Forms.CheckBox();
            this.cbInputRange = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.nADOffsetA = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.nInputOffsetA = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.gbEncoder = new System.Windows.Forms.GroupBox();
            this.nLowerLimit = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.nInc = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.nUpperLimit = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.chkDTEnable = new System.Windows.Forms.CheckBox();
            this.gbBorder.SuspendLayout();
            this.grpDualTrigger.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nFineGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nADOffsetA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nInputOffsetA)).BeginInit();
            this.gbEncoder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nLowerLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nInc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpperLimit)).BeginInit();
            this.SuspendLayout();
            // 
            // gbBorder
            // 
            this.gbBorder.Controls.Add(this.grpDualTrigger);
            this.gbBorder.Controls.Add(this.chkHWAvg);
            this.gbBorder.Controls.Add(this.groupBox2);
            this.gbBorder.Controls.Add(this.groupBox1);
            this.gbBorder.Controls.Add(this.gbEncoder);
            this.gbBorder.Controls.Add(this.chkDTEnable);
            resources.ApplyResources(this.gbBorder, "gbBorder");
            this.gbBorder.Name = "gbBorder";
            this.gbBorder.TabStop = false;
            // 
            // grpDualTrigger
            // 
            this.grpDualTrigger.Controls.Add(this.nDTSigDelay2);
            this.grpDualTrigger.Controls.Add(this.nDTTrigDelay2);
            this.grpDualTrigger.Controls.Add(this.lblDTSigDelayUnits);
            this.grpDualTrigger.Controls.Add(this.lblDTTrigDelayUnits);
            this.grpDualTrigger.Controls.Add(this.lblDTSigDelay);
            this.grpDualTrigger.Controls.Add(this.lblDTTrigDelay);
            this.grpDualTrigger.Controls.Add(this.nDTSigDelay);
            this.grpDualTrigger.Controls.Add(this.nDTTrigDelay);
            resources.ApplyResources(this.grpDualTrigger, "grpDualTrigger");
            this.grpDualTrigger.Name = "grpDualTrigger";
            this.grpDualTrigger.TabStop = false;
            // 
            // nDTSigDelay2
            // 
            this.nDTSigDelay2.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
            resources.ApplyResources(this.nDTSigDelay2, "nDTSigDelay2");
            this.nDTSigDelay2.Maximum = new decimal(new int[] {
            1310700,
            0,
            0,
            0});
            this.nDTSigDelay2.Name = "nDTSigDelay2";
            this.nDTSigDelay2.ValueChanged += new System.EventHandler(this.nDTSigDelay2_ValueChanged);
            // 
            // nDTTrigDelay2
            // 
            this.nDTTrigDelay2.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
            resources.ApplyResources(this.nDTTrigDelay2, "nDTTrigDelay2");
            this.nDTTrigDelay2.Maximum = new decimal(new int[] {
            1310700,
            0,
            0,
            0});
            this.nDTTrigDelay2.Name = "nDTTrigDelay2";
            this.nDTTrigDelay2.ValueChanged += new System.EventHandler(this.nDTTrigDelay2_ValueChanged);
            // 
            // lblDTSigDelayUnits
            // 
            resources.ApplyResources(this.lblDTSigDelayUnits, "lblDTSigDelayUnits");
            this.lblDTSigDelayUnits.Name = "lblDTSigDelayUnits";
            // 
            // lblDTTrigDelayUnits
            // 
            resources.ApplyResources(this.lblDTTrigDelayUnits, "lblDTTrigDelayUnits");
            this.lblDTTrigDelayUnits.Name = "lblDTTrigDelayUnits";
            // 
            // lblDTSigDelay
            // 
            resources.ApplyResources(this.lblDTSigDelay, "lblDTSigDelay");
            this.lblDTSigDelay.Name = "lblDTSigDelay";
            // 
            // lblDTTrigDelay
            // 
            resources.ApplyResources(this.lblDTTrigDelay, "lblDTTrigDelay");
            this.lblDTTrigDelay.Name = "lblDTTrigDelay";
            // 
            // nDTSigDelay
            // 
            this.nDTSigDelay.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
            resources.ApplyResources(this.nDTSigDelay, "nDTSigDelay");
            this.nDTSigDelay.Maximum = new decimal(new int[] {
            1310700,
            0,
            0,
            0});
            this.nDTSigDelay.Name = "nDTSigDelay";
            this.nDTSigDelay.ValueChanged += new System.EventHandler(this.nDTSigDelay_ValueChanged);
            // 
            // nDTTrigDelay
            // 
            this.nDTTrigDelay.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
            resources.ApplyResources(this.nDTTrigDelay, "nDTTrigDelay");
            this.nDTTrigDelay.Maximum = new decimal(new int[] {
            1310700,
            0,
            0,
            0});
            this.nDTTrigDelay.Name = "nDTTrigDelay";
            this.nDTTrigDelay.ValueChanged += new System.EventHandler(this.nDTTrigDelay_ValueChanged);
            // 
            // chkHWAvg
            // 
            resources.ApplyResources(this.chkHWAvg, "chkHWAvg");
            this.chkHWAvg.Name = "chkHWAvg";
            this.chkHWAvg.UseVisualStyleBackColor = true;
            this.chkHWAvg.CheckedChanged += new System.EventHandler(this.chkHWAvg_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbDisAvg);
            this.groupBox2.Controls.Add(this.chkMTrigger);
            this.groupBox2.Controls.Add(this.chkAligned);
            this.groupBox2.Controls.Add(this.nMTHoldoff);
            this.groupBox2.Controls.Add(this.lblMTHoldoff);
            this.groupBox2.Controls.Add(this.nAvgCount);
            this.groupBox2.Controls.Add(this.lblAverages);
            this.groupBox2.Controls.Add(this.nBNCThresh);
            this.groupBox2.Controls.Add(this.lblBNCThresh);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.cbTrigMode);
            this.groupBox2.Controls.Add(this.cbSampRate);
            this.groupBox2.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cbDisAvg
            // 
            resources.ApplyResources(this.cbDisAvg, "cbDisAvg");
            this.cbDisAvg.Name = "cbDisAvg";
            this.cbDisAvg.UseVisualStyleBackColor = true;
            this.cbDisAvg.CheckedChanged += new System.EventHandler(this.cbDisAvg_CheckedChanged);
            // 
            // chkMTrigger
            // 
            resources.ApplyResources(this.chkMTrigger, "chkMTrigger");
            this.chkMTrigger.Name = "chkMTrigger";
            this.chkMTrigger.UseVisualStyleBackColor = true;
            this.chkMTrigger.CheckedChanged += new System.EventHandler(this.chkMTrigger_CheckedChanged);
            // 
            // chkAligned
            // 
            resources.ApplyResources(this.chkAligned, "chkAligned");
            this.chkAligned.Name = "chkAligned";
            this.chkAligned.UseVisualStyleBackColor = true;
            this.chkAligned.CheckedChanged += new System.EventHandler(this.chkAligned_CheckedChanged);
            // 
            // nMTHoldoff
            // 
            this.nMTHoldoff.DecimalPlaces = 2;
            this.nMTHoldoff.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.nMTHoldoff, "nMTHoldoff");
            this.nMTHoldoff.Maximum = new decimal(new int[] {
            200000,
            0,
            0,
            0});
            this.nMTHoldoff.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nMTHoldoff.Name = "nMTHoldoff";
            this.nMTHoldoff.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nMTHoldoff.ValueChanged += new System.EventHandler(this.nMTHoldoff_ValueChanged);
            // 
            // lblMTHoldoff
            // 
            resources.ApplyResources(this.lblMTHoldoff, "lblMTHoldoff");
            this.lblMTHoldoff.Name = "lblMTHoldoff";
            // 
            // nAvgCount
            // 
            resources.ApplyResources(this.nAvgCount, "nAvgCount");
            this.nAvgCount.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.nAvgCount.Name = "nAvgCount";
            this.nAvgCount.ValueChanged += new System.EventHandler(this.nAvgCount_ValueChanged);
            // 
            // lblAverages
            // 
            resources.ApplyResources(this.lblAverages, "lblAverages");
            this.lblAverages.Name = "lblAverages";
            // 
            // nBNCThresh
            // 
            this.nBNCThresh.DecimalPlaces = 2;
            this.nBNCThresh.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            resources.ApplyResources(this.nBNCThresh, "nBNCThresh");
            this.nBNCThresh.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.nBNCThresh.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            -2147483648});
            this.nBNCThresh.Name = "nBNCThresh";
            this.nBNCThresh.ValueChanged += new System.EventHandler(this.nBNCThresh_ValueChanged);
            // 
            // lblBNCThresh
            // 
            resources.ApplyResources(this.lblBNCThresh, "lblBNCThresh");
            this.lblBNCThresh.Name = "lblBNCThresh";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cbTrigMode
            // 
            resources.ApplyResources(this.cbTrigMode, "cbTrigMode");
            this.cbTrigMode.Name = "cbTrigMode";
            this.cbTrigMode.SelectedIndexChanged += new System.EventHandler(this.cbTrigMode_SelectedIndexChanged);
            // 
            // cbSampRate
            // 
            resources.ApplyResources(this.cbSampRate, "cbSampRate");
            this.cbSampRate.Name = "cbSampRate";
            this.cbSampRate.SelectedIndexChanged += new System.EventHandler(this.cbSampRate_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lChannel);
            this.groupBox1.Controls.Add(this.cbChannel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.nFineGain);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ndB);
            this.groupBox1.Controls.Add(this.cbUsedB);
            this.groupBox1.Controls.Add(this.cbInputRange);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.nADOffsetA);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.nInputOffsetA);
            this.groupBox1.Controls.Add(this.label20);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lChannel
            // 
            resources.ApplyResources(this.lChannel, "lChannel");
            this.lChannel.Name = "lChannel";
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nFineGain
            // 
            resources.ApplyResources(this.nFineGain, "nFineGain");
            this.nFineGain.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.nFineGain.Name = "nFineGain";
            this.nFineGain.ValueChanged += new System.EventHandler(this.nFineGain_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ndB
            // 
            resources.ApplyResources(this.ndB, "ndB");
            this.ndB.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.ndB.Name = "ndB";
            this.ndB.ValueChanged += new System.EventHandler(this.ndB_ValueChanged);
            // 
            // cbUsedB
            // 
            resources.ApplyResources(this.cbUsedB, "cbUsedB");
            this.cbUsedB.Name = "cbUsedB";
            this.cbUsedB.UseVisualStyleBackColor = true;
            this.cbUsedB.CheckedChanged += new System.EventHandler(this.cbUsedB_CheckedChanged);
            // 
            // cbInputRange
            // 
            this.cbInputRange.Items.AddRange(new object[] {
            resources.GetString("cbInputRange.Items"),
            resources.GetString("cbInputRange.Items1"),
            resources.GetString("cbInputRange.Items2"),
            resources.GetString("cbInputRange.Items3"),
            resources.GetString("cbInputRange.Items4"),
            resources.GetString("cbInputRange.Items5")});
            resources.ApplyResources(this.cbInputRange, "cbInputRange");
            this.cbInputRange.Name = "cbInputRange";
            this.cbInputRange.SelectedIndexChanged += new System.EventHandler(this.cbInputRange_ValueChanged);
            // 
            // label17
            // 
            this.label17.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // nADOffsetA
            // 
            resources.ApplyResources(this.nADOffsetA, "nADOffsetA");
            this.nADOffsetA.Maximum = new decimal(new int[] {
            2047,
            0,
            0,
            0});
            this.nADOffsetA.Minimum = new decimal(new int[] {
            2047,
            0,
            0,
            -2147483648});
            this.nADOffsetA.Name = "nADOffsetA";
            this.nADOffsetA.ValueChanged += new System.EventHandler(this.nADOffsetA_ValueChanged);
            // 
            // label19
            // 
            this.label19.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // nInputOffsetA
            // 
            resources.ApplyResources(this.nInputOffsetA, "nInputOffsetA");
            this.nInputOffsetA.Maximum = new decimal(new int[] {
            4095,
            0,
            0,
            0});
            this.nInputOffsetA.Minimum = new decimal(new int[] {
            4095,
            0,
            0,
            -2147483648});
            this.nInputOffsetA.Name = "nInputOffsetA";
            this.nInputOffsetA.ValueChanged += new System.EventHandler(this.nInputOffsetA_ValueChanged);
            // 
            // label20
            // 
            this.label20.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // gbEncoder
            // 
            this.gbEncoder.Controls.Add(this.nLowerLimit);
            this.gbEncoder.Controls.Add(this.label8);
            this.gbEncoder.Controls.Add(this.nInc);
            this.gbEncoder.Controls.Add(this.label9);
            this.gbEncoder.Controls.Add(this.nUpperLimit);
            this.gbEncoder.Controls.Add(this.label10);
            resources.ApplyResources(this.gbEncoder, "gbEncoder");
            this.gbEncoder.Name = "gbEncoder";
            this.gbEncoder.TabStop = false;
            // 
            // nLowerLimit
            // 
            resources.ApplyResources(this.nLowerLimit, "nLowerLimit");
            this.nLowerLimit.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nLowerLimit.Name = "nLowerLimit";
            this.nLowerLimit.ValueChanged += new System.EventHandler(this.nLowerLimit_ValueChanged);
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // nInc
            // 
            resources.ApplyResources(this.nInc, "nInc");
            this.nInc.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nInc.Name = "nInc";
            this.nInc.ValueChanged += new System.EventHandler(this.nInc_ValueChanged);
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // nUpperLimit
            // 
            resources.ApplyResources(this.nUpperLimit, "nUpperLimit");
            this.nUpperLimit.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nUpperLimit.Name = "nUpperLimit";
            this.nUpperLimit.ValueChanged += new System.EventHandler(this.nUpperLimit_ValueChanged);
            // 
            // label10
            // 
            this.label10.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // chkDTEnable
            // 
            resources.ApplyResources(this.chkDTEnable, "chkDTEnable");
            this.chkDTEnable.Name = "chkDTEnable";
            this.chkDTEnable.UseVisualStyleBackColor = true;
            this.chkDTEnable.CheckedChanged += new System.EventHandler(this.chkDTEnable_CheckedChanged);
            // 
            // ALShellAcqControl
            // 
            this.Controls.Add(this.gbBorder);
            this.Name = "ALShellAcqControl";
            resources.ApplyResources(this, "$this");
            this.gbBorder.ResumeLayout(false);
            this.gbBorder.PerformLayout();
            this.grpDualTrigger.ResumeLayout(false);
            this.grpDualTrigger.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nFineGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ndB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nADOffsetA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nInputOffsetA)).EndInit();
            this.gbEncoder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nLowerLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nInc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpperLimit)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
		#region OwnProperties
		/// <summary>
		/// Returns null before Init.
		/// </summary>
		public AcqParams AcqParams
		{
			get {return (AcqParams)_AP;}
		}
		public string ConfigNodeName
		{
			get { return _ConfigNodeName; }
			set { _ConfigNodeName = value; }
		}
		#endregion

		/// <summary>
		/// Rebuilds the rate list from the board's capabilities, shows each rate in MHz with two
		/// decimals, and selects the first. Selecting it fires cbSampRate_SelectedIndexChanged,
		/// which writes _AP.SampleRate, so _AP must already exist. If the board reports no rates,
		/// setting SelectedIndex to 0 throws ArgumentOutOfRangeException.
		/// </summary>
		public void UpdateSampleRates(bool OneChan)
		{
			int SR_index=0;
			// Clearing first keeps repeated calls from appending duplicate entries.
			cbSampRate.Items.Clear();
            Capabilities caps = board.GetCapabilities;
			sampleRates = new Frequency[caps.SampleRates.Length];
			for (int i=0;i<caps.SampleRates.Length;i++)	sampleRates[i]=caps.SampleRates[i];
			for (int i=0;i<sampleRates.Length;i++)
			{
				cbSampRate.Items.Add(sampleRates[i].MHz.ToString("F2"));
			}
			cbSampRate.SelectedIndex = SR_index;			
		}

		/// <summary>
		/// Order matters here: _AP is created before UpdateSampleRates and before the trigger and
		/// channel selections, because each of those selections fires a handler that writes into
		/// _AP.
		/// </summary>
		public void Init(ALShell board)
		{
			this.board = board;
			this._AP = new AcqParams_ALShell();
            gbBorder.Text = board.BoardType + " " + board.SerialNumber.ToString();

			this.UpdateSampleRates(true);
			                
			// The position of each item is the index that cbTrigMode_SelectedIndexChanged switches
			// on and that ToXML saves as "Trigger". Inserting an item shifts every later mode and
			// changes what old settings files select.
			cbTrigMode.Items.Add("Auto-Software");
            cbTrigMode.Items.Add("External(BNC)+");
			cbTrigMode.Items.Add("External(BNC)-");
			cbTrigMode.Items.Add("Internal(SMC)+");
			cbTrigMode.Items.Add("Internal(SMC)-");
			cbTrigMode.Items.Add("A_Threshold+");
			cbTrigMode.Items.Add("A_Threshold-");
			cbTrigMode.Items.Add("B_Threshold+");
			cbTrigMode.Items.Add("B_Threshold-");
			cbTrigMode.Items.Add("Encoder AB");
			cbTrigMode.Items.Add("Encoder CW");
            cbTrigMode.Items.Add("Enc Custom");
			cbTrigMode.Items.Add("Manual");
			// Fires the trigger handler, which sets TrigMode to "SW".
			cbTrigMode.SelectedIndex = 0;

			_AP.MultiTriggerCount = 0;
            _AP.ApplyWaveFormFIRFilter = false;
			
			// Resets every channel to a 1 V range, zero A/D offset and an empty gain profile.
			foreach (ChanParams_ALShell l in _AP.ChanParams)
			{
				l.InputRange = new Voltage(1.0);
                l.ADOffset = 0;
                l.TGC.GainProfile = new Voltage[0] {};
            }
            // The designer left the encoder spinners with a maximum of 0. They are widened here to
            // the full int range. nInc stops at 32767 because its handler casts the value to
            // short.
            nLowerLimit.Minimum = Int32.MinValue;
            nLowerLimit.Maximum = Int32.MaxValue;
            nUpperLimit.Minimum = Int32.MinValue;
            nUpperLimit.Maximum = Int32.MaxValue;
            nInc.Maximum = 32767;
            // The index starts at -1, so this fires cbChannel_SelectedIndexChanged and loads
            // channel 0 into the shared controls; the 1 V range selects item 1 (1000 mV).
            cbChannel.SelectedIndex = 0;
            // Matches the designer's starting value of 100 for nMTHoldoff.
            _AP.MultiTriggerHoldoff = new Time(100);
        }

        /// <summary>
        /// Most settings are saved as combo indexes or spinner values. The *_Description entries
        /// are readable copies of the combo text, and FromXML does not read them back.
        /// </summary>
        public string ToXML()
		{
			Config CS1 = new Config("<Settings/>");


			CS1["SampleRate"] = cbSampRate.SelectedIndex.ToString(); 
			CS1["Trigger"] = cbTrigMode.SelectedIndex.ToString();
			CS1["Threshold"] = nBNCThresh.Value.ToString(); 
			CS1["NumWFsToAverage"] = nAvgCount.Value.ToString();
			CS1["AlignWFs"] = chkAligned.Checked.ToString();
			CS1["DisableAvg"] = cbDisAvg.Checked.ToString();
			CS1["MultiTrigger"] = chkMTrigger.Checked.ToString();
			CS1["TriggerHoldoff"] = nMTHoldoff.Value.ToString();
			// Each channel is shown in the shared controls in turn: setting cbChannel reloads them
			// from _AP, and they are read back under keys ending in the channel number. The user's
			// channel is restored afterwards.
			int curChannel=cbChannel.SelectedIndex;
			for (int i=0;i<_AP.ChanParams.Length;i++)
			{
				cbChannel.SelectedIndex=i;
				string ls_chan=i.ToString();
				CS1["InputRange" + ls_chan] = cbInputRange.SelectedIndex.ToString();
				CS1["InputOffset" + ls_chan] = nInputOffsetA.Value.ToString();
				CS1["ADOffset" + ls_chan] = nADOffsetA.Value.ToString();
				CS1["UsedB" + ls_chan] = cbUsedB.Checked.ToString();
				CS1["StepGain" + ls_chan] = ndB.Value.ToString();
				CS1["FineGain" + ls_chan] = nFineGain.Value.ToString();
				CS1["InputRange_Description"+ls_chan]=cbInputRange.Text;
			}
			cbChannel.SelectedIndex=curChannel;
			CS1["EncLowerLimit"] = nLowerLimit.Value.ToString();
			CS1["EncUpperLimit"] = nUpperLimit.Value.ToString(); 
			CS1["EncInc"] = nInc.Value.ToString(); 
	
			CS1["SampleRate_Description"]=cbSampRate.Text;
			CS1["Trigger_Description"]=cbTrigMode.Text;			
			// FromXML searches for Settings at any depth, so the wrapper name does not affect
			// loading.
			string XMLText="<"+ConfigNodeName+">"+CS1.ToXML()+"</"+ConfigNodeName+">";
			return XMLText;
		}

        /// <summary>
        /// Lets FromXML call itself again on the UI thread.
        /// </summary>
        private delegate void delegateFromXML(string XMLText);
        public void FromXML(string XMLText)
        {
            // Checked before any thread marshalling, so the error reaches the caller directly.
            if (board == null)
            {
                throw new ApplicationException("<ALShellAcqControl.FromXML> Board is not yet Initilazed");
            }
            // Off the UI thread, the call is re-run synchronously through Invoke on the thread
            // that owns the controls; only the else branch does the work.
            if (cbSampRate.InvokeRequired)
            {
                cbSampRate.Invoke(new delegateFromXML(this.FromXML), new object[] { XMLText });
            }
            else
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XMLText);
                // If no Settings element exists, root is null and OuterXml throws
                // NullReferenceException.
                XmlNode root = xmlDoc.SelectSingleNode("//Settings");
                Config CS1 = new Config(root.OuterXml);

                // Each key has its own try, so a missing or malformed value skips only that
                // control (or sets the catch default) and loading goes on. Setting a control fires
                // its handler, and that is how the value reaches _AP.
                try { cbSampRate.SelectedIndex = Convert.ToInt32(CS1["SampleRate"]); }
                catch { };

                try { cbTrigMode.SelectedIndex = Convert.ToInt32(CS1["Trigger"]); }
                catch { };

                try { nBNCThresh.Value = Convert.ToDecimal(CS1["Threshold"]); }
                catch { };

                // Falls back to the spinner's Minimum, which the designer leaves at 0.
                try { nAvgCount.Value = Convert.ToDecimal(CS1["NumWFsToAverage"]); }
                catch { nAvgCount.Value = nAvgCount.Minimum; };

                try { chkAligned.Checked = bool.Parse(CS1["AlignWFs"]); }
                catch { chkAligned.Checked = false; };

                // The handler only fires when the value changes, so _AP is also set directly to
                // match a saved value equal to the current one.
                try
                {
                    nMTHoldoff.Value = Convert.ToDecimal(CS1["TriggerHoldoff"]);
                    _AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
                }
                catch { nMTHoldoff.Value = nMTHoldoff.Minimum; };

                // Read after NumWFsToAverage, because checking the box copies
                // _AP.NumberOfResultsToAverage into MultiTriggerCount.
                try { chkMTrigger.Checked = bool.Parse(CS1["MultiTrigger"]); }
                catch { chkMTrigger.Checked = false; };

                int curChannel = cbChannel.SelectedIndex;
                cbChannel.SelectedIndex = 0;
                // Older settings used keys with no channel number, applied here to channel 0.
                // bBackCompatible becomes true when "InputRange" is missing or unparsable, and
                // then the other unnumbered keys are skipped.
                bool bBackCompatible = false;
                try
                { cbInputRange.SelectedIndex = int.Parse(CS1["InputRange"]); }
                catch { bBackCompatible = true; };

                if (!bBackCompatible)
                {
                    try { nInputOffsetA.Value = Convert.ToDecimal(CS1["InputOffset"]); }
                    catch { };
                    try { nADOffsetA.Value = Convert.ToDecimal(CS1["ADOffset"]); }
                    catch { };
                    try { cbUsedB.Checked = bool.Parse(CS1["UsedB"]); }
                    catch { cbUsedB.Checked = false; };
                    try { ndB.Value = Convert.ToDecimal(CS1["StepGain"]); }
                    catch { };
                    try { nFineGain.Value = Convert.ToDecimal(CS1["FineGain"]); }
                    catch { };
                }
                // Keys ending in the channel number then override, channel by channel. Switching
                // cbChannel first reloads that channel, so each setter only changes what the file
                // gives a different value.
                for (int i = 0; i < _AP.ChanParams.Length; i++)
                {
                    cbChannel.SelectedIndex = i;
                    string ls_chan = i.ToString();
                    try { cbInputRange.SelectedIndex = int.Parse(CS1["InputRange" + ls_chan]); }
                    catch { };
                    try { nInputOffsetA.Value = Convert.ToDecimal(CS1["InputOffset" + ls_chan]); }
                    catch { };
                    try { nADOffsetA.Value = Convert.ToDecimal(CS1["ADOffset" + ls_chan]); }
                    catch { };
                    try { cbUsedB.Checked = bool.Parse(CS1["UsedB" + ls_chan]); }
                    catch { cbUsedB.Checked = false; };
                    try { ndB.Value = Convert.ToDecimal(CS1["StepGain" + ls_chan]); }
                    catch { };
                    try { nFineGain.Value = Convert.ToDecimal(CS1["FineGain" + ls_chan]); }
                    catch { };
                }
                // Restores the user's channel, which reloads the shared controls for it.
                cbChannel.SelectedIndex = curChannel;
                try { nLowerLimit.Value = Convert.ToDecimal(CS1["EncLowerLimit"]); }
                catch { };

                try { nUpperLimit.Value = Convert.ToDecimal(CS1["EncUpperLimit"]); }
                catch { };

                try { nInc.Value = Convert.ToDecimal(CS1["EncInc"]); }
                catch { };

                try { cbDisAvg.Checked = bool.Parse(CS1["DisableAvg"]); }
                catch { cbDisAvg.Checked = false; };
            }
        }

		/// <summary>
		/// Copies the selected rate from the index-aligned sampleRates array into _AP.
		/// </summary>
		private void cbSampRate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            Capabilities caps = board.GetCapabilities;
			// Set the chosen sample rate
			_AP.SampleRate=sampleRates[cbSampRate.SelectedIndex];
		}

		/// <summary>
		/// Maps each list position to a TrigMode string and a polarity, 1 for the "+" entries and 0
		/// for the "-" ones. Cases 0 and 12 leave TriggerPol as it was. The encoder entries also
		/// set the encoder mode: Quadrature for 9 and 11, StepDirection for 10.
		/// </summary>
		private void cbTrigMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(cbTrigMode.SelectedIndex)
			{
				case 0:
					_AP.TrigMode = "SW";
					break;
				case 1:
					_AP.TrigMode="BNC";
					_AP.TriggerPol=1; //positive
					break;
				case 2:
					_AP.TrigMode="BNC";
					_AP.TriggerPol=0; //negative
					break;
				case 3:
					_AP.TrigMode="SMC";
					_AP.TriggerPol=1; //positive
					break;
				case 4:
					_AP.TrigMode="SMC";
					_AP.TriggerPol=0; //negative
					break;
				case 5:
					_AP.TrigMode="A_Threshold";
					_AP.TriggerPol=1; //positive
					break;
				case 6:
					_AP.TrigMode="A_Threshold";
					_AP.TriggerPol=0; //negative
					break;
				case 7:
					_AP.TrigMode="B_Threshold";
					_AP.TriggerPol=1; //positive
					break;
				case 8:
					_AP.TrigMode="B_Threshold";
					_AP.TriggerPol=0; //negative
					break;
				case 9:
					_AP.TrigMode="Encoder";
					_AP.TriggerPol=1; //positive
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
					break;
				case 10:
					_AP.TrigMode="Encoder";
					_AP.TriggerPol=1; //positive
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.StepDirection;
					break;
                case 11:
                    _AP.TrigMode = "Advanced";
                    _AP.AdvancedTriggerValue = 15115;
                    _AP.TriggerPol = 1; //positive
                    _AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
                    break;
                case 12:
					_AP.TrigMode = "Manual";
					break;
			};
		}

		/// <summary>
		/// One threshold drives both the BNC trigger and every channel's SignalThreshold.
		/// </summary>
		private void nBNCThresh_ValueChanged(object sender, System.EventArgs e)
		{
            Voltage newThreshold = new Voltage();
            newThreshold.V = (double)nBNCThresh.Value;
            _AP.BNCThreshold = newThreshold;
            for (int c = 0; c < _AP.ChanParams.Length; c++)
            {
				_AP.ChanParams[c].SignalThreshold=newThreshold;
            }
		}

        /// <summary>
        /// Converts the selected channel's stored values back into control positions. Setting each
        /// control fires its handler, which writes the same value back to that channel. An input
        /// range other than the six listed values leaves the combo unchanged.
        /// </summary>
        private void SetChanParamControlsFromAP()
        {
            int chan = cbChannel.SelectedIndex;
            ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
            switch ((int)junk.InputRange.mV)
            {
                case 2000:
                    cbInputRange.SelectedIndex = 0;
                    break;
                case 1000:
                    cbInputRange.SelectedIndex = 1;
                    break;
                case 500:
                    cbInputRange.SelectedIndex = 2;
                    break;
                case 250:
                    cbInputRange.SelectedIndex = 3;
                    break;
                case 200:
                    cbInputRange.SelectedIndex = 4;
                    break;
                case 125:
                    cbInputRange.SelectedIndex = 5;
                    break;
            }
            nInputOffsetA.Value = (decimal)junk.InputOffset;
            nADOffsetA.Value = (int)junk.ADOffset;
            cbUsedB.Checked = junk.UsedBGain;
            // StepGain is stored 8 above the dB spinner, so 20 shows as 12; anything up to 8 shows
            // as 0.
            if (junk.StepGain > 8)
                ndB.Value = (decimal)(junk.StepGain - 8);
            else
                ndB.Value = (decimal)0;
            // This reverses the fine-gain handler: FineGain 2272 gives 384 - 284 = 100. A stored 0
            // shows as 0 rather than passing through the formula.
            if (junk.FineGain == 0)
                nFineGain.Value = (decimal)0;
            else
                nFineGain.Value = (decimal)(-1 * ((junk.FineGain / 8) - 384));
        }

        /// <summary>
        /// Writes the range for whichever channel cbChannel selects. An index outside 0..5, such as
        /// -1, leaves newInputRange at its default.
        /// </summary>
        private void cbInputRange_ValueChanged(object sender, System.EventArgs e)
		{
            int chan = cbChannel.SelectedIndex;
            Voltage newInputRange = new Voltage();
            switch (cbInputRange.SelectedIndex)
            {
                case 0:
                    newInputRange.mV = 2000.0;
                    break;
                case 1:
                    newInputRange.mV = 1000.0;
                    break;
                case 2:
                    newInputRange.mV = 500.0;
                    break;
                case 3:
                    newInputRange.mV = 250.0;
                    break;
                case 4:
                    newInputRange.mV = 200.0;
                    break;
				case 5:
					newInputRange.mV = 125;
					break;
			};
            _AP.ChanParams[chan].InputRange = newInputRange;
		}

		private void nInputOffsetA_ValueChanged(object sender, System.EventArgs e)
		{
			int chan = cbChannel.SelectedIndex;
			ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
			// The spinner range of ±4095 fits in a short.
			junk.InputOffset = (short)nInputOffsetA.Value;
		}

		private void nADOffsetA_ValueChanged(object sender, System.EventArgs e)
		{
			int chan = cbChannel.SelectedIndex;
			ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
			junk.ADOffset = (short)nADOffsetA.Value;
		}

        /// <summary>
        /// dB gain and the fixed input range exclude each other: checking the box disables the
        /// range combo and enables the step and fine gain spinners, and clearing it does the
        /// reverse.
        /// </summary>
        private void cbUsedB_CheckedChanged(object sender, System.EventArgs e)
        {
            int chan = cbChannel.SelectedIndex;
            if (cbUsedB.Checked)
            {
                ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
                junk.UsedBGain = true;
                cbInputRange.Enabled = false;
                ndB.Enabled = true;
                nFineGain.Enabled = true;
            }
            else
            {
                ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
                junk.UsedBGain = false;
                cbInputRange.Enabled = true;
                ndB.Enabled = false;
                nFineGain.Enabled = false;

            }
        }

        private void ndB_ValueChanged(object sender, System.EventArgs e)
        {
            int chan = cbChannel.SelectedIndex;
            ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
            // The spinner's 0..23 is stored as 8..31.
            junk.StepGain = ((short)(ndB.Value) + 8);
        }

        private void nFineGain_ValueChanged(object sender, System.EventArgs e)
        {
            int chan = cbChannel.SelectedIndex;
            ChanParams_ALShell junk = (ChanParams_ALShell)(_AP.ChanParams[chan]);
            // Inverted and scaled: 0 is stored as 3072 and 256 as (384 - 256) * 8 = 1024.
            junk.FineGain = ((short)((384 - nFineGain.Value) * 8));
        }

		private void nLowerLimit_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.LowerLimitPosition=(int)nLowerLimit.Value;
		}

		private void nUpperLimit_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.UpperLimitPosition=(int)nUpperLimit.Value;
		}

        private void nInc_ValueChanged(object sender, System.EventArgs e)
        {
			// Init caps nInc at 32767, so the short cast keeps the value.
			_AP.EncTrigger.Increment=(short)nInc.Value;
        }

        /// <summary>
        /// The multi-trigger count follows the average count only while multi-trigger is checked;
        /// otherwise it stays 0.
        /// </summary>
        private void nAvgCount_ValueChanged(object sender, System.EventArgs e)
        {
            _AP.NumberOfResultsToAverage = (int)nAvgCount.Value;
            if (chkMTrigger.Checked) _AP.MultiTriggerCount = (int)nAvgCount.Value;
            else _AP.MultiTriggerCount = 0;
        }

        private void chkAligned_CheckedChanged(object sender, System.EventArgs e)
        {
            _AP.AlignedAveraging = this.chkAligned.Checked;
        }

        private void cbDisAvg_CheckedChanged(object sender, System.EventArgs e)
        {
            _AP.DisableAveraging = this.cbDisAvg.Checked;
        }

        private void chkMTrigger_CheckedChanged(object sender, System.EventArgs e)
        {
            // Reads the count the averaging spinner last stored, so both handlers keep
            // MultiTriggerCount consistent whichever changes first.
            if (chkMTrigger.Checked) _AP.MultiTriggerCount = _AP.NumberOfResultsToAverage;
            else _AP.MultiTriggerCount = 0;
        }

        private void nMTHoldoff_ValueChanged(object sender, System.EventArgs e)
        {
            _AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
        }

        private void cbChannel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetChanParamControlsFromAP();
        }

        /// <summary>
        /// Changes visibility only; the values already stored in _AP stay in effect.
        /// </summary>
        public void ShowHideAvgParams(bool Show)
        {
            this.lblAverages.Visible = Show;
            this.nAvgCount.Visible = Show;
            this.chkAligned.Visible = Show;
            this.cbDisAvg.Visible = Show;
            this.chkMTrigger.Visible = Show;
            this.lblMTHoldoff.Visible = Show;
            this.nMTHoldoff.Visible = Show;
        }
        /// <summary>
        /// Hiding these leaves the shared controls editing whichever channel was last selected.
        /// </summary>
        public void ShowHideChanParams(bool Show)
        {
            this.lChannel.Visible = Show;
            this.cbChannel.Visible = Show;
        }

        private void chkHWAvg_CheckedChanged(object sender, EventArgs e)
        {
            // An unchecked box selects software averaging.
            if (chkHWAvg.Checked)
                _AP.AveragingMode = AcqParams.eAveragingMode.Hardware;
            else
                _AP.AveragingMode = AcqParams.eAveragingMode.Software;
        }

        private void chkDTEnable_CheckedChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.EnableDualTrigger = chkDTEnable.Checked;
        }

        /// <summary>
        /// The trigger delays go to slots 1 and 3 and the signal delays to slots 2 and 4.
        /// </summary>
        private void nDTTrigDelay_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay1 = (int)nDTTrigDelay.Value;
        }

        private void nDTTrigDelay2_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay3 = (int)nDTTrigDelay2.Value;
        }

        private void nDTSigDelay_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay2 = (int)nDTSigDelay.Value;
        }

        private void nDTSigDelay2_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay4 = (int)nDTSigDelay2.Value;
        }
    }
}
