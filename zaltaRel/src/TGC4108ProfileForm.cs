/*
 * Edits a gain profile of up to 15 rows, each with an enable box, a time and a gain. Ticking a row
 * enables its two inputs. Only the unbroken run of ticked rows starting at row 1 counts. From
 * those rows, Profile builds one gain value per ProfileSteps of time, interpolating linearly
 * between rows. ToXML and FromXML save and restore every row's three controls as attributes of one
 * element.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace zaltaRel
{
	public class TGC4108ProfileForm : System.Windows.Forms.Form, IXMLConfig
	{
		#region Designer code

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown nTime1;
		private System.Windows.Forms.NumericUpDown nGain1;
		private System.Windows.Forms.CheckBox cbEnable1;
		private System.Windows.Forms.CheckBox cbEnable2;
		private System.Windows.Forms.NumericUpDown nGain2;
		private System.Windows.Forms.NumericUpDown nTime2;
		private System.Windows.Forms.CheckBox cbEnable3;
		private System.Windows.Forms.NumericUpDown nGain3;
		private System.Windows.Forms.NumericUpDown nTime3;
		private System.Windows.Forms.CheckBox cbEnable4;
		private System.Windows.Forms.NumericUpDown nGain4;
		private System.Windows.Forms.NumericUpDown nTime4;
		private System.Windows.Forms.CheckBox cbEnable5;
		private System.Windows.Forms.NumericUpDown nGain5;
		private System.Windows.Forms.NumericUpDown nTime5;
		private System.Windows.Forms.CheckBox cbEnable6;
		private System.Windows.Forms.NumericUpDown nGain6;
		private System.Windows.Forms.NumericUpDown nTime6;
		private System.Windows.Forms.CheckBox cbEnable7;
		private System.Windows.Forms.NumericUpDown nGain7;
		private System.Windows.Forms.NumericUpDown nTime7;
		private System.Windows.Forms.CheckBox cbEnable8;
		private System.Windows.Forms.NumericUpDown nGain8;
		private System.Windows.Forms.NumericUpDown nTime8;
		private System.Windows.Forms.CheckBox cbEnable9;
		private System.Windows.Forms.NumericUpDown nGain9;
		private System.Windows.Forms.NumericUpDown nTime9;
		private System.Windows.Forms.CheckBox cbEnable10;
		private System.Windows.Forms.NumericUpDown nGain10;
		private System.Windows.Forms.NumericUpDown nTime10;
		private System.Windows.Forms.CheckBox cbEnable11;
		private System.Windows.Forms.NumericUpDown nGain11;
		private System.Windows.Forms.NumericUpDown nTime11;
		private System.Windows.Forms.CheckBox cbEnable12;
		private System.Windows.Forms.NumericUpDown nGain12;
		private System.Windows.Forms.CheckBox cbEnable13;
		private System.Windows.Forms.NumericUpDown nGain13;
		private System.Windows.Forms.NumericUpDown nTime13;
		private System.Windows.Forms.CheckBox cbEnable14;
		private System.Windows.Forms.NumericUpDown nGain14;
		private System.Windows.Forms.NumericUpDown nTime14;
		private System.Windows.Forms.CheckBox cbEnable15;
		private System.Windows.Forms.NumericUpDown nGain15;
		private System.Windows.Forms.NumericUpDown nTime15;
		private System.Windows.Forms.NumericUpDown nTime12;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Fields
		/// <summary>
		/// Name of the element written by ToXML; the same value is exposed by ConfigNodeName.
		/// </summary>
		public string _ConfigNodeName = "TGCProfile";
		private decimal[] dtimes = new decimal[0];
		/// <summary>
		/// Holds the result of the last CalculateProfile; it is empty when no valid profile exists.
		/// </summary>
		private decimal[] dgains = new decimal[0];
		/// <summary>
		/// Parallel arrays: index i holds row i+1's enable box, time and gain controls.
		/// </summary>
		private System.Windows.Forms.CheckBox[] enables = new System.Windows.Forms.CheckBox[15];
		private System.Windows.Forms.NumericUpDown[] times = new System.Windows.Forms.NumericUpDown[15];
		private System.Windows.Forms.NumericUpDown[] gains = new System.Windows.Forms.NumericUpDown[15];

		#endregion

		#region Constructor

		/// <summary>
		/// The arrays are filled only after InitializeComponent has created the controls they refer
		/// to.
		/// </summary>
		public TGC4108ProfileForm()
		{
			InitializeComponent();

			enables[0] = cbEnable1;
			enables[1] = cbEnable2;
			enables[2] = cbEnable3;
			enables[3] = cbEnable4;
			enables[4] = cbEnable5;
			enables[5] = cbEnable6;
			enables[6] = cbEnable7;
			enables[7] = cbEnable8;
			enables[8] = cbEnable9;
			enables[9] = cbEnable10;
			enables[10] = cbEnable11;
			enables[11] = cbEnable12;
			enables[12] = cbEnable13;
			enables[13] = cbEnable14;
			enables[14] = cbEnable15;

			times[0] = nTime1;
			times[1] = nTime2;
			times[2] = nTime3;
			times[3] = nTime4;
			times[4] = nTime5;
			times[5] = nTime6;
			times[6] = nTime7;
			times[7] = nTime8;
			times[8] = nTime9;
			times[9] = nTime10;
			times[10] = nTime11;
			times[11] = nTime12;
			times[12] = nTime13;
			times[13] = nTime14;
			times[14] = nTime15;

			gains[0] = nGain1;
			gains[1] = nGain2;
			gains[2] = nGain3;
			gains[3] = nGain4;
			gains[4] = nGain5;
			gains[5] = nGain6;
			gains[6] = nGain7;
			gains[7] = nGain8;
			gains[8] = nGain9;
			gains[9] = nGain10;
			gains[10] = nGain11;
			gains[11] = nGain12;
			gains[12] = nGain13;
			gains[13] = nGain14;
			gains[14] = nGain15;


		}

		#endregion

		#region Clean Up

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// All time and gain inputs start disabled, and each enable box's Tag holds its 1-based row
		/// number for cbEnable_CheckedChanged; gains range from 50 to 5000 with a default of 500.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.nTime1 = new System.Windows.Forms.NumericUpDown();
			this.nGain1 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable1 = new System.Windows.Forms.CheckBox();
			this.cbEnable2 = new System.Windows.Forms.CheckBox();
			this.nGain2 = new System.Windows.Forms.NumericUpDown();
			this.nTime2 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable3 = new System.Windows.Forms.CheckBox();
			this.nGain3 = new System.Windows.Forms.NumericUpDown();
			this.nTime3 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable4 = new System.Windows.Forms.CheckBox();
			this.nGain4 = new System.Windows.Forms.NumericUpDown();
			this.nTime4 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable5 = new System.Windows.Forms.CheckBox();
			this.nGain5 = new System.Windows.Forms.NumericUpDown();
			this.nTime5 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable6 = new System.Windows.Forms.CheckBox();
			this.nGain6 = new System.Windows.Forms.NumericUpDown();
			this.nTime6 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable7 = new System.Windows.Forms.CheckBox();
			this.nGain7 = new System.Windows.Forms.NumericUpDown();
			this.nTime7 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable8 = new System.Windows.Forms.CheckBox();
			this.nGain8 = new System.Windows.Forms.NumericUpDown();
			this.nTime8 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable9 = new System.Windows.Forms.CheckBox();
			this.nGain9 = new System.Windows.Forms.NumericUpDown();
			this.nTime9 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable10 = new System.Windows.Forms.CheckBox();
			this.nGain10 = new System.Windows.Forms.NumericUpDown();
			this.nTime10 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable11 = new System.Windows.Forms.CheckBox();
			this.nGain11 = new System.Windows.Forms.NumericUpDown();
			this.nTime11 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable12 = new System.Windows.Forms.CheckBox();
			this.nGain12 = new System.Windows.Forms.NumericUpDown();
			this.nTime12 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable13 = new System.Windows.Forms.CheckBox();
			this.nGain13 = new System.Windows.Forms.NumericUpDown();
			this.nTime13 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable14 = new System.Windows.Forms.CheckBox();
			this.nGain14 = new System.Windows.Forms.NumericUpDown();
			this.nTime14 = new System.Windows.Forms.NumericUpDown();
			this.cbEnable15 = new System.Windows.Forms.CheckBox();
			this.nGain15 = new System.Windows.Forms.NumericUpDown();
			this.nTime15 = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.nTime1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain14)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime14)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain15)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime15)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Time from TGC Start (uS)";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(216, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Input Range (mV)";
			// 
			// nTime1
			// 
			this.nTime1.DecimalPlaces = 3;
			this.nTime1.Enabled = false;
			this.nTime1.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime1.Location = new System.Drawing.Point(96, 40);
			this.nTime1.Maximum = new System.Decimal(new int[] {
																   1000,
																   0,
																   0,
																   0});
			this.nTime1.Name = "nTime1";
			this.nTime1.Size = new System.Drawing.Size(80, 20);
			this.nTime1.TabIndex = 136;
			this.nTime1.Value = new System.Decimal(new int[] {
																 100,
																 0,
																 0,
																 196608});
			// 
			// nGain1
			// 
			this.nGain1.Enabled = false;
			this.nGain1.Location = new System.Drawing.Point(224, 40);
			this.nGain1.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain1.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain1.Name = "nGain1";
			this.nGain1.Size = new System.Drawing.Size(80, 20);
			this.nGain1.TabIndex = 137;
			this.nGain1.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// cbEnable1
			// 
			this.cbEnable1.Location = new System.Drawing.Point(8, 40);
			this.cbEnable1.Name = "cbEnable1";
			this.cbEnable1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable1.Size = new System.Drawing.Size(64, 16);
			this.cbEnable1.TabIndex = 138;
			this.cbEnable1.Tag = "1";
			this.cbEnable1.Text = "Enable";
			this.cbEnable1.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// cbEnable2
			// 
			this.cbEnable2.Location = new System.Drawing.Point(8, 64);
			this.cbEnable2.Name = "cbEnable2";
			this.cbEnable2.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable2.Size = new System.Drawing.Size(64, 16);
			this.cbEnable2.TabIndex = 141;
			this.cbEnable2.Tag = "2";
			this.cbEnable2.Text = "Enable";
			this.cbEnable2.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain2
			// 
			this.nGain2.Enabled = false;
			this.nGain2.Location = new System.Drawing.Point(224, 64);
			this.nGain2.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain2.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain2.Name = "nGain2";
			this.nGain2.Size = new System.Drawing.Size(80, 20);
			this.nGain2.TabIndex = 140;
			this.nGain2.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime2
			// 
			this.nTime2.DecimalPlaces = 3;
			this.nTime2.Enabled = false;
			this.nTime2.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime2.Location = new System.Drawing.Point(96, 64);
			this.nTime2.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime2.Name = "nTime2";
			this.nTime2.Size = new System.Drawing.Size(80, 20);
			this.nTime2.TabIndex = 139;
			this.nTime2.Value = new System.Decimal(new int[] {
																 200,
																 0,
																 0,
																 196608});
			// 
			// cbEnable3
			// 
			this.cbEnable3.Location = new System.Drawing.Point(8, 88);
			this.cbEnable3.Name = "cbEnable3";
			this.cbEnable3.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable3.Size = new System.Drawing.Size(64, 16);
			this.cbEnable3.TabIndex = 144;
			this.cbEnable3.Tag = "3";
			this.cbEnable3.Text = "Enable";
			this.cbEnable3.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain3
			// 
			this.nGain3.Enabled = false;
			this.nGain3.Location = new System.Drawing.Point(224, 88);
			this.nGain3.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain3.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain3.Name = "nGain3";
			this.nGain3.Size = new System.Drawing.Size(80, 20);
			this.nGain3.TabIndex = 143;
			this.nGain3.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime3
			// 
			this.nTime3.DecimalPlaces = 3;
			this.nTime3.Enabled = false;
			this.nTime3.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime3.Location = new System.Drawing.Point(96, 88);
			this.nTime3.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime3.Name = "nTime3";
			this.nTime3.Size = new System.Drawing.Size(80, 20);
			this.nTime3.TabIndex = 142;
			this.nTime3.Value = new System.Decimal(new int[] {
																 300,
																 0,
																 0,
																 196608});
			// 
			// cbEnable4
			// 
			this.cbEnable4.Location = new System.Drawing.Point(8, 112);
			this.cbEnable4.Name = "cbEnable4";
			this.cbEnable4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable4.Size = new System.Drawing.Size(64, 16);
			this.cbEnable4.TabIndex = 147;
			this.cbEnable4.Tag = "4";
			this.cbEnable4.Text = "Enable";
			this.cbEnable4.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain4
			// 
			this.nGain4.Enabled = false;
			this.nGain4.Location = new System.Drawing.Point(224, 112);
			this.nGain4.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain4.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain4.Name = "nGain4";
			this.nGain4.Size = new System.Drawing.Size(80, 20);
			this.nGain4.TabIndex = 146;
			this.nGain4.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime4
			// 
			this.nTime4.DecimalPlaces = 3;
			this.nTime4.Enabled = false;
			this.nTime4.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime4.Location = new System.Drawing.Point(96, 112);
			this.nTime4.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime4.Name = "nTime4";
			this.nTime4.Size = new System.Drawing.Size(80, 20);
			this.nTime4.TabIndex = 145;
			this.nTime4.Value = new System.Decimal(new int[] {
																 400,
																 0,
																 0,
																 196608});
			// 
			// cbEnable5
			// 
			this.cbEnable5.Location = new System.Drawing.Point(8, 136);
			this.cbEnable5.Name = "cbEnable5";
			this.cbEnable5.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable5.Size = new System.Drawing.Size(64, 16);
			this.cbEnable5.TabIndex = 150;
			this.cbEnable5.Tag = "5";
			this.cbEnable5.Text = "Enable";
			this.cbEnable5.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain5
			// 
			this.nGain5.Enabled = false;
			this.nGain5.Location = new System.Drawing.Point(224, 136);
			this.nGain5.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain5.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain5.Name = "nGain5";
			this.nGain5.Size = new System.Drawing.Size(80, 20);
			this.nGain5.TabIndex = 149;
			this.nGain5.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime5
			// 
			this.nTime5.DecimalPlaces = 3;
			this.nTime5.Enabled = false;
			this.nTime5.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime5.Location = new System.Drawing.Point(96, 136);
			this.nTime5.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime5.Name = "nTime5";
			this.nTime5.Size = new System.Drawing.Size(80, 20);
			this.nTime5.TabIndex = 148;
			this.nTime5.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 196608});
			// 
			// cbEnable6
			// 
			this.cbEnable6.Location = new System.Drawing.Point(8, 160);
			this.cbEnable6.Name = "cbEnable6";
			this.cbEnable6.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable6.Size = new System.Drawing.Size(64, 16);
			this.cbEnable6.TabIndex = 153;
			this.cbEnable6.Tag = "6";
			this.cbEnable6.Text = "Enable";
			this.cbEnable6.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain6
			// 
			this.nGain6.Enabled = false;
			this.nGain6.Location = new System.Drawing.Point(224, 160);
			this.nGain6.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain6.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain6.Name = "nGain6";
			this.nGain6.Size = new System.Drawing.Size(80, 20);
			this.nGain6.TabIndex = 152;
			this.nGain6.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime6
			// 
			this.nTime6.DecimalPlaces = 3;
			this.nTime6.Enabled = false;
			this.nTime6.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime6.Location = new System.Drawing.Point(96, 160);
			this.nTime6.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime6.Name = "nTime6";
			this.nTime6.Size = new System.Drawing.Size(80, 20);
			this.nTime6.TabIndex = 151;
			this.nTime6.Value = new System.Decimal(new int[] {
																 60,
																 0,
																 0,
																 131072});
			// 
			// cbEnable7
			// 
			this.cbEnable7.Location = new System.Drawing.Point(8, 184);
			this.cbEnable7.Name = "cbEnable7";
			this.cbEnable7.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable7.Size = new System.Drawing.Size(64, 16);
			this.cbEnable7.TabIndex = 156;
			this.cbEnable7.Tag = "7";
			this.cbEnable7.Text = "Enable";
			this.cbEnable7.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain7
			// 
			this.nGain7.Enabled = false;
			this.nGain7.Location = new System.Drawing.Point(224, 184);
			this.nGain7.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain7.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain7.Name = "nGain7";
			this.nGain7.Size = new System.Drawing.Size(80, 20);
			this.nGain7.TabIndex = 155;
			this.nGain7.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime7
			// 
			this.nTime7.DecimalPlaces = 3;
			this.nTime7.Enabled = false;
			this.nTime7.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime7.Location = new System.Drawing.Point(96, 184);
			this.nTime7.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime7.Name = "nTime7";
			this.nTime7.Size = new System.Drawing.Size(80, 20);
			this.nTime7.TabIndex = 154;
			this.nTime7.Value = new System.Decimal(new int[] {
																 70,
																 0,
																 0,
																 131072});
			// 
			// cbEnable8
			// 
			this.cbEnable8.Location = new System.Drawing.Point(8, 208);
			this.cbEnable8.Name = "cbEnable8";
			this.cbEnable8.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable8.Size = new System.Drawing.Size(64, 16);
			this.cbEnable8.TabIndex = 159;
			this.cbEnable8.Tag = "8";
			this.cbEnable8.Text = "Enable";
			this.cbEnable8.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain8
			// 
			this.nGain8.Enabled = false;
			this.nGain8.Location = new System.Drawing.Point(224, 208);
			this.nGain8.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain8.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain8.Name = "nGain8";
			this.nGain8.Size = new System.Drawing.Size(80, 20);
			this.nGain8.TabIndex = 158;
			this.nGain8.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime8
			// 
			this.nTime8.DecimalPlaces = 3;
			this.nTime8.Enabled = false;
			this.nTime8.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime8.Location = new System.Drawing.Point(96, 208);
			this.nTime8.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime8.Name = "nTime8";
			this.nTime8.Size = new System.Drawing.Size(80, 20);
			this.nTime8.TabIndex = 157;
			this.nTime8.Value = new System.Decimal(new int[] {
																 800,
																 0,
																 0,
																 196608});
			// 
			// cbEnable9
			// 
			this.cbEnable9.Location = new System.Drawing.Point(8, 232);
			this.cbEnable9.Name = "cbEnable9";
			this.cbEnable9.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable9.Size = new System.Drawing.Size(64, 16);
			this.cbEnable9.TabIndex = 162;
			this.cbEnable9.Tag = "9";
			this.cbEnable9.Text = "Enable";
			this.cbEnable9.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain9
			// 
			this.nGain9.Enabled = false;
			this.nGain9.Location = new System.Drawing.Point(224, 232);
			this.nGain9.Maximum = new System.Decimal(new int[] {
																   5000,
																   0,
																   0,
																   0});
			this.nGain9.Minimum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nGain9.Name = "nGain9";
			this.nGain9.Size = new System.Drawing.Size(80, 20);
			this.nGain9.TabIndex = 161;
			this.nGain9.Value = new System.Decimal(new int[] {
																 500,
																 0,
																 0,
																 0});
			// 
			// nTime9
			// 
			this.nTime9.DecimalPlaces = 3;
			this.nTime9.Enabled = false;
			this.nTime9.Increment = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 196608});
			this.nTime9.Location = new System.Drawing.Point(96, 232);
			this.nTime9.Maximum = new System.Decimal(new int[] {
																   10000,
																   0,
																   0,
																   0});
			this.nTime9.Name = "nTime9";
			this.nTime9.Size = new System.Drawing.Size(80, 20);
			this.nTime9.TabIndex = 160;
			this.nTime9.Value = new System.Decimal(new int[] {
																 900,
																 0,
																 0,
																 196608});
			// 
			// cbEnable10
			// 
			this.cbEnable10.Location = new System.Drawing.Point(8, 256);
			this.cbEnable10.Name = "cbEnable10";
			this.cbEnable10.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable10.Size = new System.Drawing.Size(64, 16);
			this.cbEnable10.TabIndex = 165;
			this.cbEnable10.Tag = "10";
			this.cbEnable10.Text = "Enable";
			this.cbEnable10.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain10
			// 
			this.nGain10.Enabled = false;
			this.nGain10.Location = new System.Drawing.Point(224, 256);
			this.nGain10.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain10.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain10.Name = "nGain10";
			this.nGain10.Size = new System.Drawing.Size(80, 20);
			this.nGain10.TabIndex = 164;
			this.nGain10.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime10
			// 
			this.nTime10.DecimalPlaces = 3;
			this.nTime10.Enabled = false;
			this.nTime10.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime10.Location = new System.Drawing.Point(96, 256);
			this.nTime10.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime10.Name = "nTime10";
			this.nTime10.Size = new System.Drawing.Size(80, 20);
			this.nTime10.TabIndex = 163;
			this.nTime10.Value = new System.Decimal(new int[] {
																  1,
																  0,
																  0,
																  0});
			// 
			// cbEnable11
			// 
			this.cbEnable11.Location = new System.Drawing.Point(8, 280);
			this.cbEnable11.Name = "cbEnable11";
			this.cbEnable11.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable11.Size = new System.Drawing.Size(64, 16);
			this.cbEnable11.TabIndex = 168;
			this.cbEnable11.Tag = "11";
			this.cbEnable11.Text = "Enable";
			this.cbEnable11.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain11
			// 
			this.nGain11.Enabled = false;
			this.nGain11.Location = new System.Drawing.Point(224, 280);
			this.nGain11.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain11.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain11.Name = "nGain11";
			this.nGain11.Size = new System.Drawing.Size(80, 20);
			this.nGain11.TabIndex = 167;
			this.nGain11.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime11
			// 
			this.nTime11.DecimalPlaces = 3;
			this.nTime11.Enabled = false;
			this.nTime11.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime11.Location = new System.Drawing.Point(96, 280);
			this.nTime11.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime11.Name = "nTime11";
			this.nTime11.Size = new System.Drawing.Size(80, 20);
			this.nTime11.TabIndex = 166;
			this.nTime11.Value = new System.Decimal(new int[] {
																  102,
																  0,
																  0,
																  131072});
			// 
			// cbEnable12
			// 
			this.cbEnable12.Location = new System.Drawing.Point(8, 304);
			this.cbEnable12.Name = "cbEnable12";
			this.cbEnable12.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable12.Size = new System.Drawing.Size(64, 16);
			this.cbEnable12.TabIndex = 171;
			this.cbEnable12.Tag = "12";
			this.cbEnable12.Text = "Enable";
			this.cbEnable12.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain12
			// 
			this.nGain12.Enabled = false;
			this.nGain12.Location = new System.Drawing.Point(224, 304);
			this.nGain12.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain12.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain12.Name = "nGain12";
			this.nGain12.Size = new System.Drawing.Size(80, 20);
			this.nGain12.TabIndex = 170;
			this.nGain12.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime12
			// 
			this.nTime12.DecimalPlaces = 3;
			this.nTime12.Enabled = false;
			this.nTime12.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime12.Location = new System.Drawing.Point(96, 304);
			this.nTime12.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime12.Name = "nTime12";
			this.nTime12.Size = new System.Drawing.Size(80, 20);
			this.nTime12.TabIndex = 169;
			this.nTime12.Value = new System.Decimal(new int[] {
																  104,
																  0,
																  0,
																  131072});
			// 
			// cbEnable13
			// 
			this.cbEnable13.Location = new System.Drawing.Point(8, 328);
			this.cbEnable13.Name = "cbEnable13";
			this.cbEnable13.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable13.Size = new System.Drawing.Size(64, 16);
			this.cbEnable13.TabIndex = 174;
			this.cbEnable13.Tag = "13";
			this.cbEnable13.Text = "Enable";
			this.cbEnable13.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain13
			// 
			this.nGain13.Enabled = false;
			this.nGain13.Location = new System.Drawing.Point(224, 328);
			this.nGain13.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain13.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain13.Name = "nGain13";
			this.nGain13.Size = new System.Drawing.Size(80, 20);
			this.nGain13.TabIndex = 173;
			this.nGain13.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime13
			// 
			this.nTime13.DecimalPlaces = 3;
			this.nTime13.Enabled = false;
			this.nTime13.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime13.Location = new System.Drawing.Point(96, 328);
			this.nTime13.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime13.Name = "nTime13";
			this.nTime13.Size = new System.Drawing.Size(80, 20);
			this.nTime13.TabIndex = 172;
			this.nTime13.Value = new System.Decimal(new int[] {
																  106,
																  0,
																  0,
																  131072});
			// 
			// cbEnable14
			// 
			this.cbEnable14.Location = new System.Drawing.Point(8, 352);
			this.cbEnable14.Name = "cbEnable14";
			this.cbEnable14.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable14.Size = new System.Drawing.Size(64, 16);
			this.cbEnable14.TabIndex = 177;
			this.cbEnable14.Tag = "14";
			this.cbEnable14.Text = "Enable";
			this.cbEnable14.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain14
			// 
			this.nGain14.Enabled = false;
			this.nGain14.Location = new System.Drawing.Point(224, 352);
			this.nGain14.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain14.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain14.Name = "nGain14";
			this.nGain14.Size = new System.Drawing.Size(80, 20);
			this.nGain14.TabIndex = 176;
			this.nGain14.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime14
			// 
			this.nTime14.DecimalPlaces = 3;
			this.nTime14.Enabled = false;
			this.nTime14.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime14.Location = new System.Drawing.Point(96, 352);
			this.nTime14.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime14.Name = "nTime14";
			this.nTime14.Size = new System.Drawing.Size(80, 20);
			this.nTime14.TabIndex = 175;
			this.nTime14.Value = new System.Decimal(new int[] {
																  108,
																  0,
																  0,
																  131072});
			// 
			// cbEnable15
			// 
			this.cbEnable15.Location = new System.Drawing.Point(8, 376);
			this.cbEnable15.Name = "cbEnable15";
			this.cbEnable15.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnable15.Size = new System.Drawing.Size(64, 16);
			this.cbEnable15.TabIndex = 180;
			this.cbEnable15.Tag = "15";
			this.cbEnable15.Text = "Enable";
			this.cbEnable15.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// nGain15
			// 
			this.nGain15.Enabled = false;
			this.nGain15.Location = new System.Drawing.Point(224, 376);
			this.nGain15.Maximum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.nGain15.Minimum = new System.Decimal(new int[] {
																	50,
																	0,
																	0,
																	0});
			this.nGain15.Name = "nGain15";
			this.nGain15.Size = new System.Drawing.Size(80, 20);
			this.nGain15.TabIndex = 179;
			this.nGain15.Value = new System.Decimal(new int[] {
																  500,
																  0,
																  0,
																  0});
			// 
			// nTime15
			// 
			this.nTime15.DecimalPlaces = 3;
			this.nTime15.Enabled = false;
			this.nTime15.Increment = new System.Decimal(new int[] {
																	  20,
																	  0,
																	  0,
																	  196608});
			this.nTime15.Location = new System.Drawing.Point(96, 376);
			this.nTime15.Maximum = new System.Decimal(new int[] {
																	10000,
																	0,
																	0,
																	0});
			this.nTime15.Name = "nTime15";
			this.nTime15.Size = new System.Drawing.Size(80, 20);
			this.nTime15.TabIndex = 178;
			this.nTime15.Value = new System.Decimal(new int[] {
																  110,
																  0,
																  0,
																  131072});
			// 
			// TGC4108ProfileForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 414);
			this.Controls.Add(this.cbEnable15);
			this.Controls.Add(this.nGain15);
			this.Controls.Add(this.nTime15);
			this.Controls.Add(this.cbEnable14);
			this.Controls.Add(this.nGain14);
			this.Controls.Add(this.nTime14);
			this.Controls.Add(this.cbEnable13);
			this.Controls.Add(this.nGain13);
			this.Controls.Add(this.nTime13);
			this.Controls.Add(this.cbEnable12);
			this.Controls.Add(this.nGain12);
			this.Controls.Add(this.nTime12);
			this.Controls.Add(this.cbEnable11);
			this.Controls.Add(this.nGain11);
			this.Controls.Add(this.nTime11);
			this.Controls.Add(this.cbEnable10);
			this.Controls.Add(this.nGain10);
			this.Controls.Add(this.nTime10);
			this.Controls.Add(this.cbEnable9);
			this.Controls.Add(this.nGain9);
			this.Controls.Add(this.nTime9);
			this.Controls.Add(this.cbEnable8);
			this.Controls.Add(this.nGain8);
			this.Controls.Add(this.nTime8);
			this.Controls.Add(this.cbEnable7);
			this.Controls.Add(this.nGain7);
			this.Controls.Add(this.nTime7);
			this.Controls.Add(this.cbEnable6);
			this.Controls.Add(this.nGain6);
			this.Controls.Add(this.nTime6);
			this.Controls.Add(this.cbEnable5);
			this.Controls.Add(this.nGain5);
			this.Controls.Add(this.nTime5);
			this.Controls.Add(this.cbEnable4);
			this.Controls.Add(this.nGain4);
			this.Controls.Add(this.nTime4);
			this.Controls.Add(this.cbEnable3);
			this.Controls.Add(this.nGain3);
			this.Controls.Add(this.nTime3);
			this.Controls.Add(this.cbEnable2);
			this.Controls.Add(this.nGain2);
			this.Controls.Add(this.nTime2);
			this.Controls.Add(this.cbEnable1);
			this.Controls.Add(this.nGain1);
			this.Controls.Add(this.nTime1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "TGCProfileForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TGCProfileForm";
			((System.ComponentModel.ISupportInitialize)(this.nTime1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain14)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime14)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nGain15)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nTime15)).EndInit();
			this.ResumeLayout(false);

		}

		#region Properties
		public string ConfigNodeName
		{
			get{return _ConfigNodeName;}
			set{_ConfigNodeName = value;}
		}

		/// <summary>
		/// Write-only; sets the window caption.
		/// </summary>
		public string formTitle
		{
			set{this.Text = value;}
		}
		#endregion

		#region Implementation
		private void cbEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			CheckBox c = (CheckBox)sender;
			// Tag is 1-based, so one is subtracted to get the array index.
			int index = int.Parse(c.Tag.ToString())-1;
			if(c.Checked){
				times[index].Enabled = true;
				gains[index].Enabled = true;
			}
			else{
				times[index].Enabled = false;
				gains[index].Enabled = false;

			}

		}
		/// <summary>
		/// Counts ticked boxes from row 1 up to the first unticked one, e.g. rows 1, 2, 3 and 5
		/// ticked give 2; the result is -1 when row 1 is unticked.
		/// </summary>
		private int GetLastEnableIndex()
		{
			int index = -1;
			for(int i=0;i<enables.Length;i++){
				if(!enables[i].Checked)break;
				index++;
			}
			return index;
		}
		private decimal GetTime(int index)
		{
			return times[index].Value;
		}
		private decimal GetGain(int index)
		{
			return gains[index].Value;
		}
		#endregion

		#region Public
		public decimal ProfileLength
		{
			get{
				int index = GetLastEnableIndex();
				// Fewer than two leading rows ticked gives 0.
				if(index<1)return new decimal(0);
				decimal len = GetTime(index) - GetTime(0);
				return len;
			}
		}

		public decimal EndGain
		{
			get{
				int index = GetLastEnableIndex();
				if(index<1)return new decimal(0);
				return GetGain(index);
			}
		}

		private void CalculateProfile()
		{
			int last = GetLastEnableIndex();
			// Fewer than two rows, or a last time before the first, leaves an empty profile.
			if(last<1 || GetTime(last) < GetTime(0))
			{
				dtimes = new decimal[0];
				dgains = new decimal[0];
				return;
			}
			decimal totalSteps = GetTime(last)-GetTime(0); 
			// E.g. times 0.1, 0.2 and 0.3 span 0.2, which is 10 steps and so 11 entries.
			int steps = (int)(totalSteps/ProfileSteps) + 1;
			dgains = new decimal[steps];
			int[] ltimes = new int[last+1];
			decimal d = times[0].Value;
			for(int i=0;i<ltimes.Length;i++)
				ltimes[i] = (int)((times[i].Value - d) / ProfileSteps);

			decimal start = 0;
			decimal end = 0;
			int startIndex = 0;
			int phase=0;
			decimal sum = 0;
			decimal sout = 0;

			// At each row's step a segment starts at that row's gain, with a per-step slope toward
			// the next row. Between rows the slope is added, and the last entry is set to the
			// final row's gain. E.g. gains 500, 1000 and 500 at steps 0, 5 and 10 give 500, 600 up
			// to 1000, then 900 down to 500.
			for(int i=0, j=0; i<dgains.Length; i++)
			{
				if(i==dgains.Length-1)
				{
					sout = gains[j].Value;
				}
				else if(i>= ltimes[startIndex])
				{
					phase = startIndex;
					j = phase + 1;
					startIndex+=1;
					start = gains[phase].Value;
					end = gains[j].Value;
					// Two rows on the same step give a zero slope instead of dividing by zero.
					sum = (ltimes[j] == ltimes[phase]) ? 0 : (end-start)/(ltimes[j] - ltimes[phase]);

					sout = start;
				}
				else
					sout+=sum;

				dgains[i] = sout;
			}
		}

		public decimal StartTime
		{
			get{return times[0].Value;}
		}
		/// <summary>
		/// The profile is recalculated on every read.
		/// </summary>
		public decimal[] Profile
		{
			get
			{
				CalculateProfile();
				return dgains;
			}
		}

		#endregion

		#region Static
		/// <summary>
		/// Profile resolution, in the same units as the time inputs.
		/// </summary>
		public const decimal ProfileSteps = .020m;
		#endregion

		#region IXMLConfig Interface
		public string ToXML()
		{
			Config c = new Config("<" + ConfigNodeName + "/>");
			for(int i=0;i<enables.Length;i++)
			{
				// Attribute suffixes are 0-based, while checkbox Tags are 1-based.
				string attr = string.Format("enable{0}",i);
				c[attr] = enables[i].Checked.ToString();
				string attrt = string.Format("time{0}",i);
				c[attrt] = times[i].Value.ToString();
				string attrg = string.Format("gain{0}",i);
				c[attrg] = gains[i].Value.ToString();
			}
			return c.ToXML();
		}

		/// <summary>
		/// Each attribute is applied on its own; any exception while parsing or assigning leaves
		/// that control unchanged. Setting Checked raises CheckedChanged, which enables the row's
		/// inputs.
		/// </summary>
		public void FromXML(string XMLText)
		{
			Config c = new Config(XMLText);
			for(int i=0;i<enables.Length;i++)
			{
				string attre = string.Format("enable{0}",i);
				string attrt = string.Format("time{0}",i);
				string attrg = string.Format("gain{0}",i);
				try{
					enables[i].Checked = bool.Parse(c[attre]);
				}
				catch{}
				try{
					times[i].Value = decimal.Parse(c[attrt]);
				}
				catch{}
				try{
					gains[i].Value = decimal.Parse(c[attrg]);
				}
				catch{}

			}
		}

		#endregion
	}
}
