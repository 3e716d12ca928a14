/*
 * A Windows Forms panel edits one board's acquisition settings and keeps them mirrored in an AL1G
 * parameter object. Init must run first: it stores the board, creates the parameter object, fills
 * the sample-rate and trigger lists, and sets defaults. After that, each control's change handler
 * writes its new value straight into the shared parameter object, which the AcqParams property
 * exposes. ToXML saves control values and list indexes under a Settings element. FromXML sets the
 * same controls back, so their handlers refresh the parameter object as a side effect.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using nsNorriRix;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
	///--------------------------------------------------------------------------------
	/// <summary>
	/// Acquisition settings control for the AL1G board.
	/// </summary>
	///--------------------------------------------------------------------------------
	public class AL81GAcqControl : System.Windows.Forms.UserControl, IXMLConfig, IAcqControl, IXML
	{
		#region private vars

		/// <summary>
		/// Set only by Init. FromXML refuses to run while it is null, and the sample-rate handler
		/// reads its capabilities on every selection change.
		/// </summary>
		private AL1G board;

		/// <summary>
		/// Created in Init and written by every change handler, so those handlers assume Init has
		/// already run.
		/// </summary>
		private AcqParams_AL1G _AP;
        public System.Windows.Forms.NumericUpDown nLowerLimit;
		public System.Windows.Forms.NumericUpDown nInc;
        public System.Windows.Forms.NumericUpDown nUpperLimit;
        public System.Windows.Forms.GroupBox gbBorder;
        private System.Windows.Forms.GroupBox groupBox1;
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
        private System.Windows.Forms.GroupBox gbEncoder;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Element name that ToXML wraps around the Settings block. FromXML searches for Settings
        /// anywhere, so this name does not affect reading.
        /// </summary>
        public string _ConfigNodeName;
		public System.Windows.Forms.ComboBox cbInputRange;
        public System.Windows.Forms.NumericUpDown nMTHoldoff;
        private Label lblMTHoldoff;
        private CheckBox chkMTrigger;
        public NumericUpDown nAvgCount;
        private Label lblAverages;
        private CheckBox chkAligned;
        private System.ComponentModel.Container components = null;
		#endregion


        #region Constructors/Destructors


            //------------------------------------------------------------------------------
            /// <summary>
            /// Constructor.
            /// </summary>
            //------------------------------------------------------------------------------
            public AL81GAcqControl()
            {
                // Builds the controls only. The sample-rate and trigger lists stay empty until
                // Init fills them.
                InitializeComponent();
            }
            //------------------------------------------------------------------------------
            /// <summary>
            /// Releases resources.
            /// </summary>
            //------------------------------------------------------------------------------
            protected override void Dispose( bool disposing )
            {
                // Components are disposed only on an explicit Dispose, not during finalization.
                // The base call runs in both cases.
                if( disposing )
                {
                    if(components != null)
                        components.Dispose();
                }
                base.Dispose( disposing );
            }

            #endregion

            #region Designer

            //------------------------------------------------------------------------------
             /// <summary>
             /// Required method for Designer Support  do not modify
             /// the contents of this method with the code editor.
             /// </summary>
             //------------------------------------------------------------------------------
            private void InitializeComponent()
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AL81GAcqControl));
                this.gbBorder = new System.Windows.Forms.GroupBox();
                this.groupBox2 = new System.Windows.Forms.GroupBox();
                this.chkMTrigger = new System.Windows.Forms.CheckBox();
                this.chkAligned = new System.Windows.Forms.CheckBox();
                this.nBNCThresh = new System.Windows.Forms.NumericUpDown();
                this.lblBNCThresh = new System.Windows.Forms.Label();
                this.nMTHoldoff = new System.Windows.Forms.NumericUpDown();
                this.label4 = new System.Windows.Forms.Label();
                this.cbTrigMode = new System.Windows.Forms.ComboBox();
                this.lblMTHoldoff = new System.Windows.Forms.Label();
                this.cbSampRate = new System.Windows.Forms.ComboBox();
                this.label1 = new System.Windows.Forms.Label();
                this.nAvgCount = new System.Windows.Forms.NumericUpDown();
                this.lblAverages = new System.Windows.Forms.Label();
                this.groupBox1 = new System.Windows.Forms.GroupBox();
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
                this.gbBorder.SuspendLayout();
                this.groupBox2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).BeginInit();
                this.groupBox1.SuspendLayout();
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
                this.gbBorder.Controls.Add(this.groupBox2);
                this.gbBorder.Controls.Add(this.groupBox1);
                this.gbBorder.Controls.Add(this.gbEncoder);
                resources.ApplyResources(this.gbBorder, "gbBorder");
                this.gbBorder.Name = "gbBorder";
                this.gbBorder.TabStop = false;
                // 
                // groupBox2
                // 
                this.groupBox2.Controls.Add(this.chkMTrigger);
                this.groupBox2.Controls.Add(this.chkAligned);
                this.groupBox2.Controls.Add(this.nBNCThresh);
                this.groupBox2.Controls.Add(this.lblBNCThresh);
                this.groupBox2.Controls.Add(this.nMTHoldoff);
                this.groupBox2.Controls.Add(this.label4);
                this.groupBox2.Controls.Add(this.cbTrigMode);
                this.groupBox2.Controls.Add(this.lblMTHoldoff);
                this.groupBox2.Controls.Add(this.cbSampRate);
                this.groupBox2.Controls.Add(this.label1);
                this.groupBox2.Controls.Add(this.nAvgCount);
                this.groupBox2.Controls.Add(this.lblAverages);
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
                // lblMTHoldoff
                // 
                resources.ApplyResources(this.lblMTHoldoff, "lblMTHoldoff");
                this.lblMTHoldoff.Name = "lblMTHoldoff";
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
                // groupBox1
                // 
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
                // cbInputRange
                // 
                this.cbInputRange.Items.AddRange(new object[] {
            resources.GetString("cbInputRange.Items"),
            resources.GetString("cbInputRange.Items1"),
            resources.GetString("cbInputRange.Items2"),
            resources.GetString("cbInputRange.Items3")});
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
                // AL81GAcqControl
                // 
                this.Controls.Add(this.gbBorder);
                this.Name = "AL81GAcqControl";
                resources.ApplyResources(this, "$this");
                this.gbBorder.ResumeLayout(false);
                this.groupBox2.ResumeLayout(false);
                this.groupBox2.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.nBNCThresh)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.nMTHoldoff)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.nAvgCount)).EndInit();
                this.groupBox1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.nADOffsetA)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.nInputOffsetA)).EndInit();
                this.gbEncoder.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.nLowerLimit)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.nInc)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.nUpperLimit)).EndInit();
                this.ResumeLayout(false);

            }
            #endregion


            #region public vars

            /// <summary>
            /// Returns the parameter object that the handlers keep current. It is null before Init.
            /// </summary>
            public AcqParams AcqParams
            {
                get
                {
                    return ((AcqParams)_AP);
                }
            }     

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

            #endregion
        
        #region init methods

		/// <summary>
		/// Steps run in order: the board and parameter object must exist before any SelectedIndex
		/// assignment below, because each assignment raises a handler that uses them.
		/// </summary>
		public void Init( AL1G board )
		{
            this.board = board;
			// A fresh object on every call, so calling Init again discards earlier edits, and a
			// previously fetched AcqParams reference no longer tracks the controls.
			_AP = new AcqParams_AL1G();
			
			// Update label string
			gbBorder.Text = board.BoardType + " " +
                board.SerialNumber.ToString();

            // Sample Rate stuff is dependent on board Capabilities
            // so go accordingly
            Capabilities Caps = board.GetCapabilities;
            for(int n = 0; n < Caps.SampleRates.Length; n++ )
            {
                // Items are added in capability order, so a list index doubles as an index into
                // Caps.SampleRates in the selection handler.
                cbSampRate.Items.Add( Caps.SampleRates[n].MHz.ToString("F2") );
            }
            // Raises the sample-rate handler, which copies Caps.SampleRates[2] into the
            // parameters. The board must report at least three rates, or this assignment throws.
            cbSampRate.SelectedIndex = 2;
            
            // Set the trigger modes
            cbTrigMode.Items.Add("Auto-Software");
            // The position of each entry is the key used by the trigger-mode switch and is saved
            // as "Trigger" in XML. Reordering entries changes what stored configurations mean.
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
            cbTrigMode.Items.Add("Encoder Custom");
            // Raises the trigger handler, so the parameters start in software trigger mode.
            cbTrigMode.SelectedIndex = 0;

            // AcqParams
            _AP.MultiTriggerCount = 0;
            _AP.ApplyWaveFormFIRFilter = false; 

            // Default Chan param for Channel A
            ChanParams_AL1G aChannel = ((ChanParams_AL1G)_AP.ChanParams[0]);

            // No input-range item is selected here, so this 1 V value stays in effect until a
            // selection is made; it matches item 0 (1000 mV) in the range handler.
            aChannel.InputRange = new Voltage(1.0e0);

            aChannel.ADOffset = 0;
            aChannel.TGC.GainProfile = new Voltage[0];

            // Initialize max & mins
            nLowerLimit.Minimum = Int32.MinValue;
            // The designer leaves Maximum at 0. Widening to the full Int32 range allows positive
            // positions and lets FromXML load them instead of having its catch drop the value.
            nLowerLimit.Maximum = Int32.MaxValue;
            nUpperLimit.Minimum = Int32.MinValue;
            nUpperLimit.Maximum = Int32.MaxValue;
            // Our increment is a 16 bit number, so limit at 32k
            nInc.Maximum = 32767;
        }
        #endregion

        
		#region XML Methods

		//------------------------------------------------------------------------------
		/// <summary>
		/// Outputs the configuration as XML text.  Designed to be returned to the
		/// calling program, then sent to this class's FromXML() method thru the
		/// DataManager.
		/// </summary>
		//------------------------------------------------------------------------------
		public string ToXML()
		{
			// Most choices are stored as list indexes, not values. They only mean the same thing
			// when reloaded against identical item lists and, for sample rate, the same board
			// capabilities.
			Config c = new Config( "<Settings/>" );

			//General params
			c["SampleRate"] = cbSampRate.SelectedIndex.ToString();
			c["Trigger"] = cbTrigMode.SelectedIndex.ToString();
            c["Threshold"] = nBNCThresh.Value.ToString();
            c["NumWFsToAverage"] = nAvgCount.Value.ToString();     
            // bool.ToString writes "True" or "False", which bool.Parse in FromXML accepts.
            c["AlignWFs"] = chkAligned.Checked.ToString();
            c["MultiTrigger"] = chkMTrigger.Checked.ToString();
            c["TriggerHoldoff"] = nMTHoldoff.Value.ToString();

			//Channel/AL specific params
			c["InputRange"] = cbInputRange.SelectedIndex.ToString();
			c["InputOffset"] = nInputOffsetA.Value.ToString();
			c["ADOffset"] = nADOffsetA.Value.ToString();
 			c["EncLowerLimit"] = nLowerLimit.Value.ToString();
			c["EncUpperLimit"] = nUpperLimit.Value.ToString();
			c["EncInc"] = nInc.Value.ToString();

            //Include strings for XSLT, if possible
            c["SampleRate_Description"] = cbSampRate.Text;
            // Display text is written for readers of the XML only; FromXML never reads these keys.
            c["Trigger_Description"] = cbTrigMode.Text;

			string SettingsXML = 
				"<" + ConfigNodeName + ">" +
                 c.ToXML() + 
				"</" + ConfigNodeName + ">";
			return SettingsXML;
		}

		/// <summary>
		/// Assigning each control raises its change handler, so the parameter object is updated
		/// through the same paths as user edits.
		/// </summary>
		public void FromXML( string XMLText )
		{
			if( board == null )
			{
				throw new ApplicationException( "<ALx200AcqControl.FromXML> " + 
						"Board is not yet Initilazed" );
			}

			// Called from another thread, the method re-runs itself synchronously on the UI thread
			// through delegateFromXML and returns, because controls may only be touched there.
			if( cbSampRate.InvokeRequired == true )
			{
				cbSampRate.Invoke( 
					new delegateFromXML( FromXML ),
					new object[] { XMLText }
					);
				return;
			}

			System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
			Doc.LoadXml( XMLText );

			// The first Settings element at any depth is used. If there is none, n is null and the
			// next line throws outside any try block.
			System.Xml.XmlNode n = Doc.SelectSingleNode( "//Settings" );
			Config c = new Config( n.OuterXml );

			// The empty catch means a missing, unparsable or out-of-range entry leaves that
			// control and its parameter unchanged. Example: a saved index of 20 for a board with
			// fewer rates throws and is ignored.
			try
			{
				cbSampRate.SelectedIndex = Convert.ToInt32( c["SampleRate"] );
			}catch{;}

			try
			{
				cbTrigMode.SelectedIndex = Convert.ToInt32( c["Trigger"] );
			}catch{;}

			try
			{
				nBNCThresh.Value = Convert.ToDecimal( c["Threshold"] );
			}catch{;}

            // Unlike the entries above, a bad or missing value here resets the control to its
            // minimum instead of keeping the current value.
            try
            {
                // Set before the multi-trigger box, so when that box's handler fires it copies the
                // already-updated average count.
                nAvgCount.Value = Convert.ToInt32(c["NumWFsToAverage"]);
            }
            catch
            {
                nAvgCount.Value = nAvgCount.Minimum;
            }

            try
            {
                chkAligned.Checked = bool.Parse(c["AlignWFs"]);
            }
            catch
            {
                chkAligned.Checked = false;
            }

            try
            {
                nMTHoldoff.Value = Convert.ToDecimal(c["TriggerHoldoff"]);
            }
            catch
            {
                nMTHoldoff.Value = nMTHoldoff.Minimum;
            }

            try
            {
                chkMTrigger.Checked = bool.Parse(c["MultiTrigger"]);
            }
            catch
            {
                chkMTrigger.Checked = false;
            }

			try
			{
				cbInputRange.SelectedIndex = int.Parse( c["InputRange"] );
			}catch{;}

			try
			{
				nInputOffsetA.Value = Convert.ToInt32( c["InputOffset"] );
			}catch{;}

			try
			{
				nADOffsetA.Value = Convert.ToInt32( c["ADOffset"] );
			}catch{;}

			try
			{
				nLowerLimit.Value = Convert.ToDecimal( c["EncLowerLimit"] );
			}catch{;}

			try
			{
				nUpperLimit.Value = Convert.ToDecimal( c["EncUpperLimit"] );
			}catch{;}

			try
			{
				nInc.Value = Convert.ToDecimal( c["EncInc"] );
			}catch{;}

		}
		#endregion

        #region Event Handlers



		/// <summary>
		/// The selected index maps one-to-one onto the capability array filled in Init.
		/// </summary>
		private void cbSampRate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            Capabilities Caps = board.GetCapabilities;
            _AP.SampleRate = Caps.SampleRates[cbSampRate.SelectedIndex];
		}

		private void cbTrigMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Each "+" entry sets polarity 1 and each "-" entry sets 0. Case 0 leaves polarity as
			// it was. The encoder cases also set the encoder mode.
			switch( cbTrigMode.SelectedIndex )
			{
				case 0: //"Auto-Software"
					_AP.TrigMode = "SW";
					break;
				case 1: //"External+"
					_AP.TrigMode = "BNC";
					_AP.TriggerPol = 1;
					break;
				case 2: //"External-"
					_AP.TrigMode = "BNC";
					_AP.TriggerPol = 0;
					break;
				case 3: // "Internal+"
					_AP.TrigMode = "SMC";
					_AP.TriggerPol = 1;
					break;
				case 4: // "Internal-"
					_AP.TrigMode = "SMC";
					_AP.TriggerPol = 0;
					break;
				case 5: // "Int Sync+"
					_AP.TrigMode = "SMC_Sync";
					_AP.TriggerPol = 1;
					break;
				case 6: // "Int Sync-"
					_AP.TrigMode = "SMC_Sync";
					_AP.TriggerPol = 0;
					break;
				case 7: //"Channel+"
					_AP.TrigMode = "Threshold";
					_AP.TriggerPol = 1;
					break;
				case 8: //"Channel-"
					_AP.TrigMode = "Threshold";
					_AP.TriggerPol = 0;
					break;
				case 9: //"Encoder AB"
					_AP.TrigMode = "Encoder";
					_AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
					break;
				case 10: //"Encoder CW"
					_AP.TrigMode = "Encoder";
					_AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.CWCCW;
					break;
				case 11: // "Encoder Custom"
					_AP.TrigMode = "Advanced";
					_AP.AdvancedTriggerValue = 64267;
					_AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
					break;
			}
		}

		private void nBNCThresh_ValueChanged(object sender, System.EventArgs e)
		{
            Voltage V = new Voltage();
            // The control allows -4 to 4 in steps of 0.01. The value is applied both as the
            // external trigger threshold and as channel 0's signal threshold.
            V.V = (double)nBNCThresh.Value;

            _AP.BNCThreshold = V;
            _AP.ChanParams[0].SignalThreshold = V;
		}

		private void cbInputRange_ValueChanged(object sender, System.EventArgs e)
		{
            Voltage V = new Voltage();
            // Each item halves the previous range. With no selection (index -1), no case matches
            // and V is stored as constructed.
            switch(cbInputRange.SelectedIndex)
			{
				case 0: // 1000 mV
					V.mV = 1000.0; 
					break;
                case 1: // 500 mV
                    V.mV = 500.0;
					break;
                case 2: // 250 mV
					V.mV = 250.0; 
					break;
                case 3: // 125 mV
                    V.mV = 125.0;
					break;
			}
            _AP.ChanParams[0].InputRange = V;
		}

		private void nADOffsetA_ValueChanged(object sender, System.EventArgs e)
		{
			ChanParams_AL1G Ch = ((ChanParams_AL1G)_AP.ChanParams[0]);
            // The control is bounded to ±2047, so the cast to short cannot overflow.
            Ch.ADOffset = (short)nADOffsetA.Value;
		}

		private void nLowerLimit_ValueChanged(object sender, System.EventArgs e)
		{
			// decimal.ToInt32 truncates any fraction. Init bounds the control to the Int32 range,
			// so the conversion cannot overflow.
			_AP.EncTrigger.LowerLimitPosition = decimal.ToInt32( nLowerLimit.Value );
		}

		private void nUpperLimit_ValueChanged(object sender, System.EventArgs e)
		{
			_AP.EncTrigger.UpperLimitPosition = decimal.ToInt32( nUpperLimit.Value );
		}

		private void nInc_ValueChanged(object sender, System.EventArgs e)
		{
			// Convert.ToInt16 throws above 32767, which is why Init caps this control at that
			// value.
			_AP.EncTrigger.Increment = System.Convert.ToInt16( nInc.Value );
		}

        private void nAvgCount_ValueChanged(object sender, System.EventArgs e)
        {
            // Multi-trigger count follows the average count only while multi-trigger is checked.
            // Example: 16 averages with the box checked gives a count of 16, and 0 when unchecked.
            // chkMTrigger_CheckedChanged applies the same rule from the other side.
            _AP.NumberOfResultsToAverage = (int)nAvgCount.Value;
           
            //Update the MT Count too
            if (chkMTrigger.Checked)
                _AP.MultiTriggerCount = (int)nAvgCount.Value;
            else
                _AP.MultiTriggerCount = 0;
        }

        private void chkAligned_CheckedChanged(object sender, System.EventArgs e)
        {
            _AP.AlignedAveraging = chkAligned.Checked;
        }

        private void nMTHoldoff_ValueChanged(object sender, System.EventArgs e)
        {
            _AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
        }

        private void chkMTrigger_CheckedChanged(object sender, System.EventArgs e)
        {
            // Reads the average count from the parameters rather than from nAvgCount, so it relies
            // on nAvgCount's handler having already stored it.
            if (chkMTrigger.Checked)
                _AP.MultiTriggerCount = _AP.NumberOfResultsToAverage;
            else
                _AP.MultiTriggerCount = 0;
        }

		/// <summary>
		/// Visibility only: hidden controls keep their values, and those values remain in the
		/// parameters and in ToXML output.
		/// </summary>
		public void ShowHideAvgParams( bool Show )
		{
            lblAverages.Visible = Show;
            nAvgCount.Visible = Show;
            chkAligned.Visible = Show;
            chkMTrigger.Visible = Show;
            lblMTHoldoff.Visible = Show;
            nMTHoldoff.Visible = Show;
        }

		public void ShowHideChanParams( bool Show )
		{
		}
		#endregion

		/// <summary>
		/// Lets FromXML pass itself to Control.Invoke when called off the UI thread.
		/// </summary>
		private delegate void delegateFromXML( string XMLText );
	}
}
