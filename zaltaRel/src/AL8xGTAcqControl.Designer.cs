namespace zaltaRel
{
    partial class AL8xGTAcqControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AL8xGTAcqControl));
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
            // AL8xGTAcqControl
            // 
            this.Controls.Add(this.gbBorder);
            this.Name = "AL8xGTAcqControl";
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

        public System.Windows.Forms.GroupBox gbBorder;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbEncoder;
        public System.Windows.Forms.NumericUpDown nLowerLimit;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.NumericUpDown nInc;
        private System.Windows.Forms.Label label9;
        public System.Windows.Forms.NumericUpDown nUpperLimit;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label17;
        public System.Windows.Forms.NumericUpDown nADOffsetA;
        private System.Windows.Forms.Label label19;
        public System.Windows.Forms.NumericUpDown nInputOffsetA;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.NumericUpDown nBNCThresh;
        private System.Windows.Forms.Label lblBNCThresh;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.ComboBox cbTrigMode;
        public System.Windows.Forms.ComboBox cbSampRate;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.ComboBox cbInputRange;
        public System.Windows.Forms.NumericUpDown nMTHoldoff;
        public System.Windows.Forms.Label lblMTHoldoff;
        public System.Windows.Forms.NumericUpDown nAvgCount;
        public System.Windows.Forms.Label lblAverages;
        public System.Windows.Forms.CheckBox chkAligned;
        public System.Windows.Forms.CheckBox chkMTrigger;
        public System.Windows.Forms.CheckBox cbDisAvg;
        private System.Windows.Forms.CheckBox cbUsedB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown ndB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nFineGain;
        public System.Windows.Forms.Label lChannel;
        public System.Windows.Forms.ComboBox cbChannel;
        private System.Windows.Forms.CheckBox chkHWAvg;
        private System.Windows.Forms.GroupBox grpDualTrigger;
        private System.Windows.Forms.Label lblDTSigDelayUnits;
        private System.Windows.Forms.Label lblDTTrigDelayUnits;
        private System.Windows.Forms.Label lblDTSigDelay;
        private System.Windows.Forms.Label lblDTTrigDelay;
        public System.Windows.Forms.NumericUpDown nDTSigDelay;
        public System.Windows.Forms.NumericUpDown nDTTrigDelay;
        private System.Windows.Forms.CheckBox chkDTEnable;
        public System.Windows.Forms.NumericUpDown nDTSigDelay2;
        public System.Windows.Forms.NumericUpDown nDTTrigDelay2;
    }
}
