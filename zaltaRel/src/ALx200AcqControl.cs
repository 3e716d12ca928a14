/*
 * A WinForms panel that edits one acquisition-parameter object for a single board. Init must run
 * first: it stores the board, creates _AP, fills the sample-rate and trigger lists and writes
 * channel-0 defaults. After that, each control's change handler writes its value straight into _AP
 * or its first channel's parameters. ApplyTGC rebuilds the gain profile whenever a TGC-related
 * control changes. ToXML saves control values, and FromXML restores them by setting controls,
 * which fires those same handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using nsNorriRix.nsAPI;

namespace zaltaRel
{
	public class ALx200AcqControl : UserControl, IXMLConfig, IAcqControl, IXML
	{
		/// <summary>
		/// Board passed to Init; it supplies the sample-rate capability table read by
		/// cbSampRate_SelectedIndexChanged.
		/// </summary>
		AL212 board;
		/// <summary>
		/// Live parameter object edited by every handler; it stays null until Init creates it.
		/// </summary>
		AcqParams_AL212 _AP;

		/// <summary>
		/// Editor for a custom TGC gain profile, created once in the constructor and disposed with
		/// this control.
		/// </summary>
		TGCProfileForm profileform;

		public GroupBox gbBorder;
		private GroupBox groupBox1;
		private Label label2;
		public ComboBox cbInputChan;
		public CheckBox cbTermA;
		public CheckBox cbACA;
		private Label label17;
		public NumericUpDown nADOffsetA;
		private Label label19;
		public NumericUpDown nInputOffsetA;
		private Label label20;
		public NumericUpDown nInputRangeA;
		private GroupBox groupBox2;
		public NumericUpDown nBNCThresh;
		private Label lblBNCThresh;
		private Label label4;
		public ComboBox cbTrigMode;
		public ComboBox cbSampRate;
		private Label label1;
		private GroupBox groupBox3;
		public CheckBox cbFilter;
		private Label label5;
		public NumericUpDown nTGCDuration;
		private Label label3;
		public NumericUpDown nTGCOffset;
		private Label label6;
		public NumericUpDown nTGCEndGain;
		public CheckBox cbTGCEnable;
		private GroupBox gbEncoder;
		private Label label8;
		private Label label9;
		private Label label10;
		public NumericUpDown nLowerLimit;
		public NumericUpDown nInc;
		public NumericUpDown nUpperLimit;
		public string _ConfigNodeName;
		private Button bProfile;
		public CheckBox cbUseProfile;
		private GroupBox grpDualTrigger;
		private Label lblDTSigDelay;
		private Label lblDTTrigDelay;
		public NumericUpDown nDTSigDelay;
		public NumericUpDown nDTTrigDelay;
		private CheckBox chkDTEnable;
		private Label lblDTSigDelayUnits;
		private Label lblDTTrigDelayUnits;
		public NumericUpDown nMTHoldoff;
		private Label lblMTHoldoff;
		public NumericUpDown nAvgCount;
		private Label lblAverages;
		private CheckBox chkAligned;
		private CheckBox chkMTrigger;
		private CheckBox cbDirect;
		private CheckBox cbDir1V;
		public NumericUpDown nDTSigDelay2;
		public NumericUpDown nDTTrigDelay2;
		private CheckBox cbVideo;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The profile form is created here rather than in Init, so TGCProfile, ToXML and
		/// bProfile_Click can use it even before a board is attached.
		/// </summary>
		public ALx200AcqControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			profileform = new TGCProfileForm();

			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on explicit disposal are the designer container and the owned profile form
			// released; finalizer runs leave managed objects alone.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (profileform != null)
				{
					profileform.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ALx200AcqControl));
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
			this.chkDTEnable = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbUseProfile = new System.Windows.Forms.CheckBox();
			this.bProfile = new System.Windows.Forms.Button();
			this.cbFilter = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.nTGCDuration = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.nTGCOffset = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.nTGCEndGain = new System.Windows.Forms.NumericUpDown();
			this.cbTGCEnable = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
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
			this.cbVideo = new System.Windows.Forms.CheckBox();
			this.cbDir1V = new System.Windows.Forms.CheckBox();
			this.cbDirect = new System.Windows.Forms.CheckBox();
			this.nInputRangeA = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.cbInputChan = new System.Windows.Forms.ComboBox();
			this.cbTermA = new System.Windows.Forms.CheckBox();
			this.cbACA = new System.Windows.Forms.CheckBox();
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
			this.gbBorder.SuspendLayout();
			this.grpDualTrigger.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay)).BeginInit();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nTGCDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTGCOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTGCEndGain)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nInputRangeA)).BeginInit();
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
			this.gbBorder.Controls.Add(this.groupBox3);
			this.gbBorder.Controls.Add(this.groupBox2);
			this.gbBorder.Controls.Add(this.groupBox1);
			this.gbBorder.Controls.Add(this.gbEncoder);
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
			this.grpDualTrigger.Controls.Add(this.chkDTEnable);
			resources.ApplyResources(this.grpDualTrigger, "grpDualTrigger");
			this.grpDualTrigger.Name = "grpDualTrigger";
			this.grpDualTrigger.TabStop = false;
			// 
			// nDTSigDelay2
			// 
			this.nDTSigDelay2.Increment = new decimal(new int[] {
            20,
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
            20,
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
            20,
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
            20,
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
			// chkDTEnable
			// 
			resources.ApplyResources(this.chkDTEnable, "chkDTEnable");
			this.chkDTEnable.Name = "chkDTEnable";
			this.chkDTEnable.UseVisualStyleBackColor = true;
			this.chkDTEnable.CheckedChanged += new System.EventHandler(this.chkDTEnable_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbUseProfile);
			this.groupBox3.Controls.Add(this.bProfile);
			this.groupBox3.Controls.Add(this.cbFilter);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.nTGCDuration);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.nTGCOffset);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.nTGCEndGain);
			this.groupBox3.Controls.Add(this.cbTGCEnable);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// cbUseProfile
			// 
			resources.ApplyResources(this.cbUseProfile, "cbUseProfile");
			this.cbUseProfile.ForeColor = System.Drawing.Color.Black;
			this.cbUseProfile.Name = "cbUseProfile";
			this.cbUseProfile.CheckedChanged += new System.EventHandler(this.cbUseProfile_CheckedChanged);
			// 
			// bProfile
			// 
			resources.ApplyResources(this.bProfile, "bProfile");
			this.bProfile.Name = "bProfile";
			this.bProfile.Click += new System.EventHandler(this.bProfile_Click);
			// 
			// cbFilter
			// 
			resources.ApplyResources(this.cbFilter, "cbFilter");
			this.cbFilter.ForeColor = System.Drawing.Color.Black;
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
			// 
			// label5
			// 
			this.label5.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// nTGCDuration
			// 
			this.nTGCDuration.DecimalPlaces = 3;
			this.nTGCDuration.Increment = new decimal(new int[] {
            20,
            0,
            0,
            196608});
			resources.ApplyResources(this.nTGCDuration, "nTGCDuration");
			this.nTGCDuration.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.nTGCDuration.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            131072});
			this.nTGCDuration.Name = "nTGCDuration";
			this.nTGCDuration.Value = new decimal(new int[] {
            2,
            0,
            0,
            65536});
			this.nTGCDuration.ValueChanged += new System.EventHandler(this.nTGCDuration_ValueChanged);
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// nTGCOffset
			// 
			this.nTGCOffset.DecimalPlaces = 3;
			this.nTGCOffset.Increment = new decimal(new int[] {
            20,
            0,
            0,
            196608});
			resources.ApplyResources(this.nTGCOffset, "nTGCOffset");
			this.nTGCOffset.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.nTGCOffset.Minimum = new decimal(new int[] {
            120,
            0,
            0,
            196608});
			this.nTGCOffset.Name = "nTGCOffset";
			this.nTGCOffset.Value = new decimal(new int[] {
            120,
            0,
            0,
            196608});
			this.nTGCOffset.ValueChanged += new System.EventHandler(this.nTGCOffset_ValueChanged);
			// 
			// label6
			// 
			this.label6.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// nTGCEndGain
			// 
			resources.ApplyResources(this.nTGCEndGain, "nTGCEndGain");
			this.nTGCEndGain.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.nTGCEndGain.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.nTGCEndGain.Name = "nTGCEndGain";
			this.nTGCEndGain.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.nTGCEndGain.ValueChanged += new System.EventHandler(this.nTGCEndGain_ValueChanged);
			// 
			// cbTGCEnable
			// 
			resources.ApplyResources(this.cbTGCEnable, "cbTGCEnable");
			this.cbTGCEnable.ForeColor = System.Drawing.Color.Black;
			this.cbTGCEnable.Name = "cbTGCEnable";
			this.cbTGCEnable.CheckedChanged += new System.EventHandler(this.cbTGCEnable_CheckedChanged);
			// 
			// groupBox2
			// 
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
            5,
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
			this.groupBox1.Controls.Add(this.cbVideo);
			this.groupBox1.Controls.Add(this.cbDir1V);
			this.groupBox1.Controls.Add(this.cbDirect);
			this.groupBox1.Controls.Add(this.nInputRangeA);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.cbInputChan);
			this.groupBox1.Controls.Add(this.cbTermA);
			this.groupBox1.Controls.Add(this.cbACA);
			this.groupBox1.Controls.Add(this.label17);
			this.groupBox1.Controls.Add(this.nADOffsetA);
			this.groupBox1.Controls.Add(this.label19);
			this.groupBox1.Controls.Add(this.nInputOffsetA);
			this.groupBox1.Controls.Add(this.label20);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// cbVideo
			// 
			resources.ApplyResources(this.cbVideo, "cbVideo");
			this.cbVideo.Name = "cbVideo";
			this.cbVideo.UseVisualStyleBackColor = true;
			this.cbVideo.CheckedChanged += new System.EventHandler(this.cbVideo_CheckedChanged);
			// 
			// cbDir1V
			// 
			resources.ApplyResources(this.cbDir1V, "cbDir1V");
			this.cbDir1V.Name = "cbDir1V";
			this.cbDir1V.UseVisualStyleBackColor = true;
			this.cbDir1V.CheckedChanged += new System.EventHandler(this.cbDir1V_CheckedChanged);
			// 
			// cbDirect
			// 
			resources.ApplyResources(this.cbDirect, "cbDirect");
			this.cbDirect.Name = "cbDirect";
			this.cbDirect.UseVisualStyleBackColor = true;
			this.cbDirect.CheckedChanged += new System.EventHandler(this.cbDirect_CheckedChanged);
			// 
			// nInputRangeA
			// 
			resources.ApplyResources(this.nInputRangeA, "nInputRangeA");
			this.nInputRangeA.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.nInputRangeA.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.nInputRangeA.Name = "nInputRangeA";
			this.nInputRangeA.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.nInputRangeA.ValueChanged += new System.EventHandler(this.nInputRangeA_ValueChanged);
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbInputChan
			// 
			this.cbInputChan.Items.AddRange(new object[] {
            resources.GetString("cbInputChan.Items"),
            resources.GetString("cbInputChan.Items1")});
			resources.ApplyResources(this.cbInputChan, "cbInputChan");
			this.cbInputChan.Name = "cbInputChan";
			this.cbInputChan.SelectedIndexChanged += new System.EventHandler(this.cbInputChan_SelectedIndexChanged);
			// 
			// cbTermA
			// 
			resources.ApplyResources(this.cbTermA, "cbTermA");
			this.cbTermA.Checked = true;
			this.cbTermA.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbTermA.ForeColor = System.Drawing.Color.Black;
			this.cbTermA.Name = "cbTermA";
			this.cbTermA.CheckedChanged += new System.EventHandler(this.cbTermA_CheckedChanged);
			// 
			// cbACA
			// 
			resources.ApplyResources(this.cbACA, "cbACA");
			this.cbACA.Checked = true;
			this.cbACA.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbACA.ForeColor = System.Drawing.Color.Black;
			this.cbACA.Name = "cbACA";
			this.cbACA.CheckedChanged += new System.EventHandler(this.cbACA_CheckedChanged_1);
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
			// ALx200AcqControl
			// 
			this.Controls.Add(this.gbBorder);
			this.Name = "ALx200AcqControl";
			resources.ApplyResources(this, "$this");
			this.gbBorder.ResumeLayout(false);
			this.grpDualTrigger.ResumeLayout(false);
			this.grpDualTrigger.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTSigDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nDTTrigDelay)).EndInit();
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nTGCDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTGCOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTGCEndGain)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nInputRangeA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nADOffsetA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nInputOffsetA)).EndInit();
			this.gbEncoder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nLowerLimit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nInc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUpperLimit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Implementation of IAcqControl
		/// <summary>
		/// Returns the same object the handlers keep changing, not a snapshot, so callers see later
		/// edits.
		/// </summary>
		public nsNorriRix.nsAPI.AcqParams AcqParams
		{
			get{return _AP;}
		}


		#endregion

		#region IXMLConfig Members

		public string ConfigNodeName
		{
			get
			{
				return _ConfigNodeName;
			}
			set
			{
				_ConfigNodeName = value;
			}
		}
		/// <summary>
		/// Call once per control before any UI interaction or FromXML. Each call appends to the
		/// combo lists again.
		/// </summary>
		public void Init(nsNorriRix.nsAPI.AL212 board)
		{
			this.board = board;
			// The board's runtime type decides which parameter class is built; AL8200 boards get
			// the AL8200 variant, all others the AL212 one.
			if(board is nsNorriRix.nsAPI.AL8200)
			{
				_AP = new nsNorriRix.nsAPI.AcqParams_AL8200();
			}
			else
			{
				_AP = new nsNorriRix.nsAPI.AcqParams_AL212();
			}

			// The second pair of dual-trigger delays is shown only on revision B boards.
			if(board.IsRevB_Board)
			{
				this.nDTTrigDelay2.Visible = true;
				this.nDTSigDelay2.Visible = true;
			}
			else
			{
				this.nDTTrigDelay2.Visible = false;
				this.nDTSigDelay2.Visible = false;
			}

			gbBorder.Text = board.BoardType + " " + board.SerialNumber.ToString();
			Capabilities CAPS = board.GetCapabilities;

			// Sample-rate items are added in capability-table order, so a combo index maps
			// directly to CAPS.SampleRates in the change handler.
			for(int i=0;i<CAPS.SampleRates.Length;i++)
			{
				cbSampRate.Items.Add(CAPS.SampleRates[i].MHz.ToString("F2"));
			}
			// Selecting an item fires cbSampRate_SelectedIndexChanged, which needs board and _AP,
			// both already set. The capability table must hold at least three rates or this
			// throws.
			cbSampRate.SelectedIndex = 2;

			// Item order must match the case numbers in cbTrigMode_SelectedIndexChanged; inserting
			// or reordering an entry shifts every later mode.
			cbTrigMode.Items.Add("Auto-Software");
			cbTrigMode.Items.Add("External+");
			cbTrigMode.Items.Add("External-");
			cbTrigMode.Items.Add("Internal+");
			cbTrigMode.Items.Add("Internal-");
			cbTrigMode.Items.Add("Int Sync+");
			cbTrigMode.Items.Add("Int Sync-");
			cbTrigMode.Items.Add("Channel+");
			cbTrigMode.Items.Add("Channel-");
			cbTrigMode.Items.Add("Encoder AB");
			cbTrigMode.Items.Add("Encoder CW");
			cbTrigMode.Items.Add("Manual");
			// Fires the trigger handler, which sets TrigMode to "SW".
			cbTrigMode.SelectedIndex = 0;
			
		
			if(_AP is AcqParams_AL8200)
			{
				AcqParams_AL8200 AL8200_AP = _AP as AcqParams_AL8200;

				// Only the AL8200 parameter class has this property, so it is set through the
				// cast.
				AL8200_AP.InternalTriggerDelay = 0;
			}

			_AP.MultiTriggerCount = 0;
			_AP.ApplyWaveFormFIRFilter = false;
			// Channel 0 is the only channel this control edits; these defaults match the
			// designer's initial control states (1000 mV range, AC coupled, 50 ohm, no TGC).
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];

			CP.InputRange = new nsNorriRix.nsAPI.Voltage(1);
			CP.ADOffset = 0;
			CP.InputChannel = nsNorriRix.nsAPI.eInputChannel.A;
			CP.ACCoupled = true;
			CP.InputOffset = 0;
			CP.TGC.GainProfile = new nsNorriRix.nsAPI.Voltage[0];
			CP.Term50Ohm = true;

			// The designer left both limits with Maximum 0; widening to the Int32 range keeps the
			// (int) cast in the value handlers from overflowing.
			nLowerLimit.Minimum = System.Int32.MinValue;
			nLowerLimit.Maximum = System.Int32.MaxValue;

			nUpperLimit.Minimum = System.Int32.MinValue;
			nUpperLimit.Maximum = System.Int32.MaxValue;
			// Capped at 0x7fff because nInc_ValueChanged casts the value to short.
			nInc.Maximum = 0x7fff;

			// Direct and DirectATTN are Revision B and Later Options
			if(board.IsRevB_Board)
			{
				cbDirect.Visible = true;
				cbDir1V.Visible = true;
			}
			else
			{
				cbDirect.Visible = false;
				cbDir1V.Visible = false;
			}
		}

		/// <summary>
		/// The profile form's current gain values; ApplyTGC reads them directly as millivolts.
		/// </summary>
		public decimal[] TGCProfile
		{
			get
			{
				return profileform.Profile;
			}
		}

		/// <summary>
		/// Combo boxes are saved by index, which FromXML reads back; the _Description keys record
		/// the visible text alongside. The profile form's own XML follows the Settings element
		/// inside the ConfigNodeName wrapper.
		/// </summary>
		public string ToXML()
		{
			Config xmlemlement = new Config("<Settings/>");

			xmlemlement["SampleRate"] = this.cbSampRate.SelectedIndex.ToString();
			xmlemlement["Trigger"] = this.cbTrigMode.SelectedIndex.ToString();
			xmlemlement["Threshold"] = this.nBNCThresh.Value.ToString();
			xmlemlement["NumWFsToAverage"] = this.nAvgCount.Value.ToString();
			xmlemlement["AlignWFs"] = this.chkAligned.Checked.ToString();
			xmlemlement["MultiTrigger"] = this.chkMTrigger.Checked.ToString();
			xmlemlement["TriggerHoldoff"] = this.nMTHoldoff.Value.ToString();

			xmlemlement["InputRange"] = this.nInputRangeA.Value.ToString();
			xmlemlement["InputOffset"] = this.nInputOffsetA.Value.ToString();
			xmlemlement["ADOffset"] = this.nADOffsetA.Value.ToString();
			xmlemlement["InputChan"] = this.cbInputChan.SelectedIndex.ToString();
			xmlemlement["ACCouple"] = this.cbACA.Checked.ToString();
			xmlemlement["Term50Ohm"] = this.cbTermA.Checked.ToString();

			xmlemlement["TGCEnable"] = this.cbTGCEnable.Checked.ToString();
			xmlemlement["TGCFilter"] = this.cbFilter.Checked.ToString();
			xmlemlement["TGCOffset"] = this.nTGCOffset.Value.ToString();
			xmlemlement["TGCDuration"] = this.nTGCDuration.Value.ToString();
			xmlemlement["TGCEndGain"] = this.nTGCEndGain.Value.ToString();
			xmlemlement["UseProfile"] = this.cbUseProfile.Checked.ToString();

			xmlemlement["EncLowerLimit"] = this.nLowerLimit.Value.ToString();
			xmlemlement["EncUpperLimit"] = this.nUpperLimit.Value.ToString();
			xmlemlement["EncInc"] = this.nInc.Value.ToString();

			xmlemlement["DTEnabled"] = this.chkDTEnable.Checked.ToString();
			xmlemlement["DTTrigDelay"] = this.nDTTrigDelay.Value.ToString();
			xmlemlement["DTSigDelay"] = this.nDTSigDelay.Value.ToString();
			xmlemlement["DTTrigDelay2"] = this.nDTTrigDelay2.Value.ToString();
			xmlemlement["DTSigDelay2"] = this.nDTSigDelay2.Value.ToString();

			xmlemlement["SampleRate_Description"] = this.cbSampRate.Text;
			xmlemlement["Trigger_Description"] = this.cbTrigMode.Text;
			xmlemlement["InputChan_Description"] = this.cbInputChan.Text;

			xmlemlement["Direct"] = this.cbDirect.Checked.ToString();
			xmlemlement["Direct1V"] = this.cbDir1V.Checked.ToString();

			xmlemlement["Video"] = this.cbVideo.Checked.ToString();

			return "<" + ConfigNodeName + ">" + xmlemlement.ToXML() + profileform.ToXML() + "</" + ConfigNodeName + ">";
		}

		delegate void delegateFromXML(string XMLText);
		/// <summary>
		/// Restores settings by assigning control values, so each assignment goes through the
		/// normal change handler into _AP. Those handlers need _AP and board, hence the check.
		/// </summary>
		public void FromXML(string XMLText)
		{
			if(board == null)
			{
				throw new System.ApplicationException("<ALx200AcqControl.FromXML> Board is not yet Initilazed");
			}
			// A call from another thread is re-run on the UI thread through Invoke, and the
			// original call returns without doing anything.
			if(this.cbSampRate.InvokeRequired)
			{
				this.cbSampRate.Invoke(new delegateFromXML(this.FromXML),new object[]{XMLText});
				return;
			}
			
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(XMLText);

			// Takes the first Settings element anywhere in the document. If there is none, node is
			// null and OuterXml throws outside any try block.
			XmlNode node = xmldoc.SelectSingleNode("//Settings");
			Config xmlelement = new Config(node.OuterXml);


			// Each key has its own try, so a missing, malformed or out-of-range value skips that
			// control and keeps the rest. Some keys below reset to Minimum or false on failure;
			// others keep the current value.
			try{this.cbSampRate.SelectedIndex = System.Convert.ToInt32(xmlelement["SampleRate"]);}catch{}
			try{this.cbTrigMode.SelectedIndex = System.Convert.ToInt32(xmlelement["Trigger"]);}catch{}
			try{this.nBNCThresh.Value = System.Convert.ToDecimal(xmlelement["Threshold"]);}catch{}

			try{this.nAvgCount.Value = (decimal) System.Convert.ToInt32(xmlelement["NumWFsToAverage"]);}catch{this.nAvgCount.Value = nAvgCount.Minimum;}
			try{this.chkAligned.Checked = System.Boolean.Parse(xmlelement["AlignWFs"]);}catch{this.chkAligned.Checked = false;}
			try{this.nMTHoldoff.Value = System.Convert.ToDecimal(xmlelement["TriggerHoldoff"]);}catch{this.nMTHoldoff.Value = nMTHoldoff.Minimum;}
			try{this.chkMTrigger.Checked = System.Boolean.Parse(xmlelement["MultiTrigger"]);}catch{this.chkMTrigger.Checked = false;}


			try{this.nInputRangeA.Value = System.Convert.ToDecimal(xmlelement["InputRange"]);}catch{}
			try{this.nInputOffsetA.Value = (decimal) System.Convert.ToInt32(xmlelement["InputOffset"]);}catch{}
			try{this.nADOffsetA.Value = (decimal) System.Convert.ToInt32(xmlelement["ADOffset"]);}catch{}
			try{this.cbInputChan.SelectedIndex = System.Convert.ToInt32(xmlelement["InputChan"]);}catch{}
			try{this.cbACA.Checked = System.Boolean.Parse(xmlelement["ACCouple"]);}catch{}
			try{this.cbTermA.Checked = System.Boolean.Parse(xmlelement["Term50Ohm"]);}catch{}

			try{this.cbTGCEnable.Checked = System.Boolean.Parse(xmlelement["TGCEnable"]);}catch{}
			try{this.cbFilter.Checked = System.Boolean.Parse(xmlelement["TGCFilter"]);}catch{}
			try{this.nTGCOffset.Value = System.Convert.ToDecimal(xmlelement["TGCOffset"]);}catch{}
			try{this.nTGCDuration.Value = System.Convert.ToDecimal(xmlelement["TGCDuration"]);}catch{}
			try{this.nTGCEndGain.Value = System.Convert.ToDecimal(xmlelement["TGCEndGain"]);}catch{}
			try{this.cbUseProfile.Checked = System.Boolean.Parse(xmlelement["UseProfile"]);}catch{}

			try{this.nLowerLimit.Value = System.Convert.ToDecimal(xmlelement["EncLowerLimit"]);}catch{}
			try{this.nUpperLimit.Value = System.Convert.ToDecimal(xmlelement["EncUpperLimit"]);}catch{}
			try{this.nInc.Value = System.Convert.ToDecimal(xmlelement["EncInc"]);}catch{}

			try{this.chkDTEnable.Checked = System.Boolean.Parse(xmlelement["DTEnabled"]);}catch{this.chkDTEnable.Checked = false;}
			try{this.nDTTrigDelay.Value = System.Convert.ToDecimal(xmlelement["DTTrigDelay"]);}catch{this.nDTTrigDelay.Value = nDTTrigDelay.Minimum;}
			try{this.nDTSigDelay.Value = System.Convert.ToDecimal(xmlelement["DTSigDelay"]);}catch{this.nDTSigDelay.Value = nDTSigDelay.Minimum;}
			try{this.nDTTrigDelay2.Value = System.Convert.ToDecimal(xmlelement["DTTrigDelay2"]);}catch{this.nDTTrigDelay2.Value = nDTTrigDelay2.Minimum;}
			try{this.nDTSigDelay2.Value = System.Convert.ToDecimal(xmlelement["DTSigDelay2"]);}catch{this.nDTSigDelay2.Value = nDTSigDelay2.Minimum;}

			try{this.cbDirect.Checked = System.Boolean.Parse(xmlelement["Direct"]);}catch{}
			try{this.cbDir1V.Checked = System.Boolean.Parse(xmlelement["Direct1V"]);}catch{}

			try{this.cbVideo.Checked = System.Boolean.Parse(xmlelement["Video"]);}catch{}
			
			// The profile is optional: a missing node or bad profile XML leaves the form
			// unchanged.
			try
			{
				node = xmldoc.SelectSingleNode("//" + this.profileform.ConfigNodeName);
				profileform.FromXML(node.OuterXml);
			}
			catch{}
			// Runs after every value is restored, so the profile-driven duration and end gain and
			// the rebuilt TGC profile reflect the final state.
			SetProfileControls();
			cbUseProfile.Invalidate();
		}

		#endregion

		/// <summary>
		/// Index maps straight into the capability table because Init added the items in the same
		/// order.
		/// </summary>
		private void cbSampRate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Capabilities CAPS = board.GetCapabilities;
			_AP.SampleRate = CAPS.SampleRates[cbSampRate.SelectedIndex];
		}

		/// <summary>
		/// Cases 1 to 8 come in +/- pairs that share a TrigMode and differ only in polarity: 1 for
		/// "+", 0 for "-". Cases 0 and 11 leave TriggerPol as it was. Both encoder modes use
		/// polarity 1 and set the encoder stepping mode.
		/// </summary>
		private void cbTrigMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(cbTrigMode.SelectedIndex)
			{
				case 0:
					_AP.TrigMode = "SW";
					break;
				case 1:
					_AP.TrigMode = "BNC";
					_AP.TriggerPol = 1;
					break;
				case 2:
					_AP.TrigMode = "BNC";
					_AP.TriggerPol = 0;
					break;
				case 3:
					_AP.TrigMode = "SMC";
					_AP.TriggerPol = 1;
					break;
				case 4:
					_AP.TrigMode = "SMC";
					_AP.TriggerPol = 0;
					break;
				case 5:
					_AP.TrigMode = "SMC_Sync";
					_AP.TriggerPol = 1;
					break;
				case 6:
					_AP.TrigMode = "SMC_Sync";
					_AP.TriggerPol = 0;
					break;
				case 7:
					_AP.TrigMode = "Threshold";
					_AP.TriggerPol = 1;
					break;
				case 8:
					_AP.TrigMode = "Threshold";
					_AP.TriggerPol = 0;
					break;
				case 9:
					_AP.TrigMode = "Encoder";
					_AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.StepDirection;
					break;
				case 10:
					_AP.TrigMode = "Encoder";
					_AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.CWCCW;
					break;
				case 11:
					_AP.TrigMode = "Manual";
					break;
			}
		}

		/// <summary>
		/// One value in volts, ranging from -4 to 4 in 0.01 steps, becomes both the external
		/// trigger threshold and every channel's signal threshold.
		/// </summary>
		private void nBNCThresh_ValueChanged(object sender, System.EventArgs e)
		{
			Voltage volt = new Voltage();
			volt.V = (double)nBNCThresh.Value;
			_AP.BNCThreshold = volt;
			for(int i=0;i<_AP.ChanParams.Length;i++)
			{
				_AP.ChanParams[i].SignalThreshold = volt;
			}
		}

		/// <summary>
		/// The range in mV also serves as the start gain of the linear TGC profile, so an active
		/// profile is rebuilt.
		/// </summary>
		private void nInputRangeA_ValueChanged(object sender, System.EventArgs e)
		{
			Voltage volt = new Voltage();
			volt.mV = (double)nInputRangeA.Value;
			_AP.ChanParams[0].InputRange = volt;
			if(cbTGCEnable.Checked == true)
			{
				ApplyTGC();
			}
		}

		private void nInputOffsetA_ValueChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			// The designer range of plus or minus 4095 fits in a short.
			CP.InputOffset = (short)nInputOffsetA.Value;
		}

		private void nADOffsetA_ValueChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			// The designer range of plus or minus 2047 fits in a short.
			CP.ADOffset = (short)nADOffsetA.Value;
		}

		private void cbInputChan_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];

			// Index 0 selects input A, and any other index, including -1 for no selection, selects
			// B.
			if(cbInputChan.SelectedIndex == 0)
				CP.InputChannel = nsNorriRix.nsAPI.eInputChannel.A;
			else
				CP.InputChannel = nsNorriRix.nsAPI.eInputChannel.B;
		}

		/// <summary>
		/// Rebuilds channel 0's TGC settings from the current controls under a lock on _AP, so
		/// other code locking the same object never sees a half-built profile.
		/// </summary>
		void ApplyTGC()
		{
			lock(_AP)
			{
				nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			
				if(cbTGCEnable.Checked == true)
				{
					double holdoff = (double) this.nTGCOffset.Value;
					double duration = (double) nTGCDuration.Value;
					// The linear ramp starts at the input range in mV, not at a TGC control value.
					double startGain = (double)nInputRangeA.Value;
					double endGain = (double) nTGCEndGain.Value;

					CP.TGC.Holdoff = new nsNorriRix.nsAPI.Time(holdoff);
					CP.TGC.Mode = nsNorriRix.nsAPI.TGC.eTGCMode.Absolute;
					CP.TGC.ApplyFilter = cbFilter.Checked;

					if(cbUseProfile.Checked == false)	// Use Linear Profile
					{
						// One point every 0.02 of duration, plus one for the end point. Example:
						// duration 0.2, start 1000, end 500 gives 10+1=11 samples, step -50, so
						// 1000, 950 … 500. The designer minimum of 0.02 ensures at least 2
						// samples, so the step divisor is never zero.
						int samples = (int)(duration/0.02);
						samples++;
						double theEndGain = endGain;
						// Calculate gain step
						double gainStep = ((theEndGain-startGain)/(samples-1));
						//Time offset step Is 20 nsec
						CP.TGC.GainProfile = new nsNorriRix.nsAPI.Voltage[samples];
						for(int i=0;i<samples;i++)
						{
							CP.TGC.GainProfile[i].mV = startGain + (gainStep * i);
						}
						// Forces the last point to the exact end gain so accumulated
						// floating-point error in the step cannot leave it off.
						CP.TGC.GainProfile[samples-1].mV = theEndGain;
					}
					else	// Use Profile from form
					{
						// Custom profile values are copied as they are; duration and end gain play
						// no part here.
						decimal[] profile = profileform.Profile;
						int samples = profile.Length;
						CP.TGC.GainProfile = new nsNorriRix.nsAPI.Voltage[samples];
						for(int i=0;i<samples;i++)
						{
							CP.TGC.GainProfile[i].mV = (double)profile[i];
						}
					}
					
					// The secondary profile is a clone with every gain doubled. Example: 500 mV
					// becomes 1000 mV. Dual-profile mode stays off.
					CP.RevB_SecondaryTGCProfile = (nsNorriRix.nsAPI.TGC) CP.TGC.Clone();
					for(int i=0;i<CP.RevB_SecondaryTGCProfile.GainProfile.Length;i++)
					{
						CP.RevB_SecondaryTGCProfile.GainProfile[i].mV = CP.RevB_SecondaryTGCProfile.GainProfile[i].mV * 2;
					}
					CP.RevB_DualProfile = false;
				}
				else
				{
					// Empty gain arrays on both profiles mean no TGC is applied.
					CP.TGC.GainProfile = new nsNorriRix.nsAPI.Voltage[0];	
					CP.RevB_SecondaryTGCProfile.GainProfile = new nsNorriRix.nsAPI.Voltage[0];
				}

			}
		}

		private void cbTGCEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			ApplyTGC();
		}

		private void cbFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			ApplyTGC();
		}

		private void nTGCOffset_ValueChanged(object sender, System.EventArgs e)
		{
			ApplyTGC();
		}

		private void nTGCDuration_ValueChanged(object sender, System.EventArgs e)
		{
			ApplyTGC();
		}

		private void nTGCEndGain_ValueChanged(object sender, System.EventArgs e)
		{
			ApplyTGC();
		}

		private void cbACA_CheckedChanged_1(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			CP.ACCoupled = cbACA.Checked;
		}

		private void cbTermA_CheckedChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			CP.Term50Ohm = cbTermA.Checked;
		}

		private void nLowerLimit_ValueChanged(object sender, System.EventArgs e)
		{
			// Limits were widened to the Int32 range in Init, so this cast cannot overflow.
			_AP.EncTrigger.LowerLimitPosition = (int) this.nLowerLimit.Value;
		}

		private void nUpperLimit_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.UpperLimitPosition = (int) this.nUpperLimit.Value;
		}

		private void nInc_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.Increment = (short) this.nInc.Value;	
		}

		/// <summary>
		/// In profile mode, the duration and end-gain boxes are locked and show values taken from
		/// the profile form. Setting them fires their handlers, and ApplyTGC runs again at the end.
		/// </summary>
		void SetProfileControls()
		{
			if(this.cbUseProfile.InvokeRequired)
			{
				this.cbUseProfile.Invoke(new MethodInvoker(this.SetProfileControls));
			}
			// In profile mode, ProfileLength and EndGain must fall within the boxes' ranges (0.02
			// to 1000 and 50 to 5000), otherwise the assignment throws.
			if(cbUseProfile.Checked == true)
			{
				nTGCDuration.Enabled = false;
				nTGCEndGain.Enabled = false;
				nTGCDuration.Value = (decimal)profileform.ProfileLength;
				nTGCEndGain.Value = (decimal) profileform.EndGain;
			}
			else
			{
				nTGCDuration.Enabled = true;
				nTGCEndGain.Enabled = true;
			}

			ApplyTGC();
		}
		private void cbUseProfile_CheckedChanged(object sender, System.EventArgs e)
		{
			SetProfileControls();
		}

		private void bProfile_Click(object sender, System.EventArgs e)
		{
			// Blocks until the dialog closes. The rebuild happens only in profile mode because the
			// linear ramp never reads the form.
			profileform.ShowDialog();
			if(cbUseProfile.Checked == true)
			{
				ApplyTGC();
			}
		}

		/// <summary>
		/// Dual-trigger settings live on the encoder trigger object regardless of the selected
		/// trigger mode.
		/// </summary>
		private void chkDTEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.EnableDualTrigger = chkDTEnable.Checked;
		}

		private void nDTTrigDelay_ValueChanged(object sender, System.EventArgs e)
		{
			// nDTTrigDelay and nDTSigDelay feed delays 1 and 2, and the revision B pair below
			// feeds delays 3 and 4. All range from 0 to 1310700 in steps of 20.
			_AP.EncTrigger.DualTriggerDelay1 = (int) nDTTrigDelay.Value;
		}

		private void nDTSigDelay_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.DualTriggerDelay2 = (int) nDTSigDelay.Value;
		}

		private void nDTTrigDelay2_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.DualTriggerDelay3 = (int) nDTTrigDelay2.Value;
		}

		private void nDTSigDelay2_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.DualTriggerDelay4 = (int) nDTSigDelay2.Value;
		}

		/// <summary>
		/// Rule shared with chkMTrigger_CheckedChanged: with multi-trigger on, the trigger count
		/// equals the number of averages; with it off, the count is 0.
		/// </summary>
		private void nAvgCount_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.NumberOfResultsToAverage = (int) nAvgCount.Value;
			if(chkMTrigger.Checked)
				_AP.MultiTriggerCount = (int) nAvgCount.Value;
			else
				_AP.MultiTriggerCount = 0;
		}

		private void chkAligned_CheckedChanged(object sender, System.EventArgs e)
		{
			_AP.AlignedAveraging = chkAligned.Checked;
		}

		private void nMTHoldoff_ValueChanged(object sender, System.EventArgs e)
		{
			// Designer range is 5 to 200000 in 0.1 steps.
			_AP.MultiTriggerHoldoff = new Time((double)this.nMTHoldoff.Value);
		}

		private void chkMTrigger_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reads the averages count from _AP rather than the control, which is the same value
			// once nAvgCount's handler has run.
			if(chkMTrigger.Checked)
				_AP.MultiTriggerCount = _AP.NumberOfResultsToAverage;
			else
				_AP.MultiTriggerCount = 0;
		}

		/// <summary>
		/// Visibility only; the averaging values already in _AP stay in effect while hidden.
		/// </summary>
		public void ShowHideAvgParams(bool Show)
		{
			this.lblAverages.Visible = Show;
			this.nAvgCount.Visible = Show;
			this.chkAligned.Visible = Show;
			this.chkMTrigger.Visible = Show;
			this.lblMTHoldoff.Visible = Show;
			this.nMTHoldoff.Visible = Show;
		}

		public void ShowHideChanParams(bool Show)
		{
		}

		private void cbDirect_CheckedChanged(object sender, System.EventArgs e)
		{
			// The Direct options are shown only on revision B boards (see Init), but the flag is
			// written whatever the board.
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			CP.RevB_DirectMode = cbDirect.Checked;
		}

		private void cbDir1V_CheckedChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			CP.RevB_Attenuate = cbDir1V.Checked;
		}

		private void cbVideo_CheckedChanged(object sender, System.EventArgs e)
		{
			nsNorriRix.nsAPI.ChanParams_AL212 CP = (nsNorriRix.nsAPI.ChanParams_AL212) _AP.ChanParams[0];
			CP.VideoENA = cbVideo.Checked;
		}
	}
}
