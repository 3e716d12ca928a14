using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace zaltaRel
{
	/// <summary>
	/// This is a user control that has all the elements needed to display an ALScope Control
	/// with gating.
	/// </summary>
	/// <remarks>
	/// This control has an ALScopeControl, an ALGateTreeViewControl and a couple of labels
	/// to show cursor values.
	/// </remarks>
	public class ALGateScopeControl : System.Windows.Forms.UserControl, IXMLConfig
	{
		#region List of GUI components 
		protected ALScopeControl2	alScopeControl21;
		protected ALGateTreeViewControl	alGateTreeViewControl1;
		#endregion
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.Container	components = null;
		protected System.Windows.Forms.ContextMenu	mnuPopup;
		protected System.Windows.Forms.MenuItem	mnuShowGateControl;
		protected System.Windows.Forms.MenuItem	mnuSeperator;
		
		/// <summary>
		/// Generates a new ALGateScopeControl
		/// </summary>
		public ALGateScopeControl()
		{
			InitializeComponent();
			
			// Add our "Show/Hide Gate Controls" menu items to the popup menu for this control
			alScopeControl21.ContextMenu.MenuItems.Add(this.mnuSeperator);				// Add the seperator
			alScopeControl21.ContextMenu.MenuItems.Add(this.mnuShowGateControl);			// and the menu item

			// We need to wire up a few events such that as our child objects change object
			// instances, we update our references to them
			GateTree = alScopeControl21.GateTree;						// Update our gatetree reference
			alScopeControl21.NewGateTreeSelected += new delegateNewGateTreeSelected(alScopeControl21_GateTreeChanged);	// Handle GateTree changes
			alGateTreeViewControl1.NewGateTreeSelected += new delegateNewGateTreeSelected(alGateTreeViewControl1_GateTreeChanged);		// Handle GateTree changes
			alScopeControl21.MeasurementCursorChanged += new delegateMeasurementCursorChanged(alScopeControl21_MeasurementCursorChanged);	// Show position of mouse and cursors
			alScopeControl21.eventMouseChanged += new delegateMouseChanged(alScopeControl21_eventMouseChanged);
		}
		
		/// <summary>
		/// Remove the GateControl menu option from the ScopeControl's context menu.
		/// </summary>
		/// <remarks>
		/// This method can be used to remove the "Show/Hide Gate Controls" from the
		/// ALScopeControl's context menu.
		/// </remarks>
		public void RemoveGateControlMenu()
		{
			if (alScopeControl21.ContextMenu != null)
			{
				// Remove the "Show/Hide Gate Controls" menu items from the popup menu for
				// this control
				alScopeControl21.ContextMenu.MenuItems.Remove(this.mnuSeperator);		// Remove the seperator
				alScopeControl21.ContextMenu.MenuItems.Remove(this.mnuShowGateControl);	// and the menu item
			}
		}
		
		/// <summary>
		/// Returns a reference to the child ALScopeControl2 object.
		/// </summary>
		/// <returns>a reference to the child ALScopeControl2 object</returns>
		/// <seealso cref="ALScopeControl2"/>
		public ALScopeControl2 scope
		{
			get {
				return this.alScopeControl21;
			}
		}
		
		/// <summary>
		/// Sets the specified waveform, and changes display mode / channels as required.
		/// </summary>
		/// <param name="Channel">the channel (zero-indexed) that the waveform is from</param>
		/// <param name="NumChannels">specifies the total number of channels in the capture,
		///	used to correctly set the DisplayMode</param>
		/// <param name="wf">the waveform object itself to use</param>
		/// <remarks>
		///	This method calls the child's alScopeControl21.SetWaveform() method.
		/// </remarks>
		public void SetWaveform(int Channel, int NumChannels, ALWaveform wf)
		{
			alScopeControl21.SetWaveform(Channel, NumChannels, wf);
		}

		/// <summary>
		/// Returns a reference to the waveform currently mapped to the specified channel.
		/// </summary>
		/// <param name="Channel">the zero-indexed channel to get</param>
		/// <returns>
		/// A reference to an ALWaveform, otherwise null if the channel is not mapped 
		/// to a waveform;
		/// </returns>
		/// <remarks>
		///	This method calls the child's alScopeControl21.GetWaveform() method.
		/// </remarks>
		public ALWaveform GetWaveform(int Channel)
		{
			return alScopeControl21.GetWaveform(Channel);
		}
		
		/// <summary>
		/// Sets the channel that the Gates are applied on.
		/// </summary>
		/// <param name="Channel">the channel (zero-indexed) to apply gates on</param>
		/// <remarks>
		///	This method calls the child's alScopeControl21.SetDisplayChannel() method.
		/// </remarks>
		public void SetDisplayChannel(int Channel)
		{
			alScopeControl21.SetDisplayChannel(Channel);
		}
		
		/// <summary>
		/// Sets or gets the display mode.
		/// </summary>
		/// <remarks>
		///	This property sets the DisplayMode property on the child's ALScopeControl2.
		/// </remarks>
		public eDisplayMode	DisplayMode
		{
			get	{
				return alScopeControl21.DisplayMode;
			}
			set {
				alScopeControl21.DisplayMode = value;
			}
		}
		
		/// <summary>
		/// Sets or gets the UsePopupMenu property of the drawing control.
		/// </summary>
		public bool UsePopupMenu
		{
			get {
				return _usePopupMenu;
			}
			set {
				_usePopupMenu = value;
				alScopeControl21.UsePopupMenu = value;
				// We also need to enable our context menu
				if (_usePopupMenu)
				{
					this.ContextMenu = this.mnuPopup;
				} else {
					this.ContextMenu = null;
				}
			}
		}
		
		/// <summary>
		/// Sets or gets the GateTree to use, and propogates this change to our 
		/// alScopeControl21 and alGateTreeViewControl1 child objects
		/// </summary>
		public ALGateTree	GateTree
		{
			get { return this.alScopeControl21.GateTree; }
			set {
				this.alScopeControl21.GateTree = value;
				this.alGateTreeViewControl1.GateTree = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the ShowThicknessControls property of the child TreeView control.
		/// </summary>
		public bool ShowThicknessControls
		{
			get { return this.alGateTreeViewControl1.ShowThicknessControls; }
			set { this.alGateTreeViewControl1.ShowThicknessControls = value; }
		}
		
		/// <summary>
		/// Gets or sets the Visbility of the gate controls (the TreeView control) and the
		/// measurement cursor lables.
		/// </summary>
		/// <remarks>
		/// Also updates the context menu (if attached) to show the correct check status of
		/// the menu item.
		/// </remarks>
		public bool ShowGateControl
		{
			get { return this.mnuShowGateControl.Checked; }
			set { HandleShowGateControlChanged(value); }
		}

		/// <summary>
		/// Gets or sets the FFTScope2 control
		/// </summary>
		public ALFFTScopeControl2 FFTScope
		{
			get	{ return this.alScopeControl21.FFTScope; }
			set { this.alScopeControl21.FFTScope = value; }
		}

		/// <summary>
		/// Gets or sets the Persistance property on the child ScopeControl
		/// </summary>
		public bool Persist
		{
			get	{ return this.alScopeControl21.Persist; }
			set { this.alScopeControl21.Persist = value; }
		}
		
		/// <summary>
		/// Gets or sets the LockingPersistance property on the child ScopeControl
		/// </summary>
		public bool LockingPersist
		{
			get	{ return this.alScopeControl21.LockingPersist; }
			set { this.alScopeControl21.LockingPersist = value; }
		}
		
		/// <summary>
		/// Gets or sets whether or not the Gate Controls are shown.
		/// </summary>
		/// <remarks>
		/// This property just provides a way for external objects to control the visbility
		/// of the gate controls.  It really just calls HandleShowGateControlChanged(!value).
		/// </remarks>
		public bool HideGateControls
		{
			get	{ return this._hideGateControls; }
			set {
				this._hideGateControls = value;
				HandleShowGateControlChanged(!this._hideGateControls);
			}
		}
		
		protected void alScopeControl21_GateTreeChanged(ALGateTree NewGateTree)
		{
			// The child scope has changed our GateTree
			this.alGateTreeViewControl1.GateTree = NewGateTree;
		}
		protected void alGateTreeViewControl1_GateTreeChanged(ALGateTree NewGateTree)
		{
			// The child gate tree view control has changed our GateTree
			this.alScopeControl21.GateTree = NewGateTree;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		protected void alScopeControl21_MeasurementCursorChanged()
		{
			// Update our measurement cursor values
			this.txtXCursorStartTime.Text = alScopeControl21.XMeasurementCursorStartTime.ToString("##0.### us");
			this.txtXCursorEndTime.Text = alScopeControl21.XMeasurementCursorEndTime.ToString("##0.### us");
			this.txtXCursorTimeSpan.Text = alScopeControl21.XMeasurementCursorTimeSpan.ToString("##0.### us");
			this.txtYCursorStartVoltage.Text = alScopeControl21.YMeasurementCursorStartVoltage.ToString("##0.### V");
			this.txtYCursorEndVoltage.Text = alScopeControl21.YMeasurementCursorEndVoltage.ToString("##0.### V");
			this.txtYCursorVoltageSpan.Text = alScopeControl21.YMeasurementCursorVoltageSpan.ToString("##0.### V");
		}
		
		protected void alScopeControl21_eventMouseChanged(decimal X, decimal Y)
		{
			// Update the XY mouse location
			this.tbXMouse.Text = X.ToString("##0.### us");
			this.tbYMouse.Text = Y.ToString("##0.### V");
		}
		
		protected void mnuShowGateControl_Click(object sender, System.EventArgs e)
		{
			HandleShowGateControlChanged(!mnuShowGateControl.Checked);
		}
		protected void HandleShowGateControlChanged(bool NewValue)
		{
			if (NewValue != this.mnuShowGateControl.Checked)
			{
				this.mnuShowGateControl.Checked = NewValue;
				this._hideGateControls = !NewValue;
				if (!NewValue)
				{
					this.alGateTreeViewControl1.Visible = false;
					this.pnlMeas.Visible = false;
					this.alScopeControl21.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					this.alScopeControl21.Height = this.Height;
					this.alScopeControl21.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				} else {
					this.alScopeControl21.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					this.alScopeControl21.Height -= Math.Max(alGateTreeViewControl1.Height, pnlMeas.Height) + 5;
					this.alScopeControl21.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					this.alGateTreeViewControl1.Visible = true;
					this.pnlMeas.Visible = true;
				}
			}
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		protected void InitializeComponent()
		{
			ALGateTree alGateTree1 = new ALGateTree();
			this.mnuPopup = new System.Windows.Forms.ContextMenu();
			this.mnuSeperator = new System.Windows.Forms.MenuItem();
			this.mnuShowGateControl = new System.Windows.Forms.MenuItem();
			this.pnlMeas = new System.Windows.Forms.Panel();
			this.label10 = new System.Windows.Forms.Label();
			this.tbYMouse = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.tbXMouse = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtYCursorVoltageSpan = new System.Windows.Forms.TextBox();
			this.txtYCursorEndVoltage = new System.Windows.Forms.TextBox();
			this.txtYCursorStartVoltage = new System.Windows.Forms.TextBox();
			this.txtXCursorTimeSpan = new System.Windows.Forms.TextBox();
			this.txtXCursorEndTime = new System.Windows.Forms.TextBox();
			this.txtXCursorStartTime = new System.Windows.Forms.TextBox();
			this.alGateTreeViewControl1 = new zaltaRel.ALGateTreeViewControl();
			this.alScopeControl21 = new zaltaRel.ALScopeControl2();
			this.pnlMeas.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuPopup
			// 
			this.mnuPopup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnuSeperator,
																					 this.mnuShowGateControl});
			// 
			// mnuSeperator
			// 
			this.mnuSeperator.Index = 0;
			this.mnuSeperator.Text = "-";
			// 
			// mnuShowGateControl
			// 
			this.mnuShowGateControl.Checked = true;
			this.mnuShowGateControl.Index = 1;
			this.mnuShowGateControl.Text = "Show Gate Control";
			this.mnuShowGateControl.Click += new System.EventHandler(this.mnuShowGateControl_Click);
			// 
			// pnlMeas
			// 
			this.pnlMeas.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.pnlMeas.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlMeas.Controls.Add(this.label10);
			this.pnlMeas.Controls.Add(this.tbYMouse);
			this.pnlMeas.Controls.Add(this.label9);
			this.pnlMeas.Controls.Add(this.tbXMouse);
			this.pnlMeas.Controls.Add(this.label8);
			this.pnlMeas.Controls.Add(this.label7);
			this.pnlMeas.Controls.Add(this.label6);
			this.pnlMeas.Controls.Add(this.label5);
			this.pnlMeas.Controls.Add(this.label4);
			this.pnlMeas.Controls.Add(this.label3);
			this.pnlMeas.Controls.Add(this.label2);
			this.pnlMeas.Controls.Add(this.label1);
			this.pnlMeas.Controls.Add(this.txtYCursorVoltageSpan);
			this.pnlMeas.Controls.Add(this.txtYCursorEndVoltage);
			this.pnlMeas.Controls.Add(this.txtYCursorStartVoltage);
			this.pnlMeas.Controls.Add(this.txtXCursorTimeSpan);
			this.pnlMeas.Controls.Add(this.txtXCursorEndTime);
			this.pnlMeas.Controls.Add(this.txtXCursorStartTime);
			this.pnlMeas.Location = new System.Drawing.Point(532, 384);
			this.pnlMeas.Name = "pnlMeas";
			this.pnlMeas.Size = new System.Drawing.Size(201, 180);
			this.pnlMeas.TabIndex = 21;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(105, 138);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(64, 16);
			this.label10.TabIndex = 19;
			this.label10.Text = "Cursor";
			// 
			// tbYMouse
			// 
			this.tbYMouse.Location = new System.Drawing.Point(105, 154);
			this.tbYMouse.Name = "tbYMouse";
			this.tbYMouse.Size = new System.Drawing.Size(88, 20);
			this.tbYMouse.TabIndex = 18;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(11, 138);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(64, 16);
			this.label9.TabIndex = 17;
			this.label9.Text = "Cursor";
			// 
			// tbXMouse
			// 
			this.tbXMouse.Location = new System.Drawing.Point(11, 154);
			this.tbXMouse.Name = "tbXMouse";
			this.tbXMouse.Size = new System.Drawing.Size(88, 20);
			this.tbXMouse.TabIndex = 16;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(105, 19);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(64, 16);
			this.label8.TabIndex = 15;
			this.label8.Text = "Start";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(105, 59);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(64, 16);
			this.label7.TabIndex = 14;
			this.label7.Text = "End";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(105, 99);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 16);
			this.label6.TabIndex = 13;
			this.label6.Text = "Span";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(11, 99);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = "Span";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(11, 59);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.TabIndex = 11;
			this.label4.Text = "End";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(11, 19);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 10;
			this.label3.Text = "Start";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(107, 1);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 9;
			this.label2.Text = "Y Cursors:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(11, 1);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "X Cursors:";
			// 
			// txtYCursorVoltageSpan
			// 
			this.txtYCursorVoltageSpan.Location = new System.Drawing.Point(105, 115);
			this.txtYCursorVoltageSpan.Name = "txtYCursorVoltageSpan";
			this.txtYCursorVoltageSpan.Size = new System.Drawing.Size(88, 20);
			this.txtYCursorVoltageSpan.TabIndex = 7;
			// 
			// txtYCursorEndVoltage
			// 
			this.txtYCursorEndVoltage.BackColor = System.Drawing.Color.Cyan;
			this.txtYCursorEndVoltage.Location = new System.Drawing.Point(105, 75);
			this.txtYCursorEndVoltage.Name = "txtYCursorEndVoltage";
			this.txtYCursorEndVoltage.Size = new System.Drawing.Size(88, 20);
			this.txtYCursorEndVoltage.TabIndex = 6;
			// 
			// txtYCursorStartVoltage
			// 
			this.txtYCursorStartVoltage.BackColor = System.Drawing.Color.Fuchsia;
			this.txtYCursorStartVoltage.Location = new System.Drawing.Point(105, 35);
			this.txtYCursorStartVoltage.Name = "txtYCursorStartVoltage";
			this.txtYCursorStartVoltage.Size = new System.Drawing.Size(88, 20);
			this.txtYCursorStartVoltage.TabIndex = 5;
			// 
			// txtXCursorTimeSpan
			// 
			this.txtXCursorTimeSpan.Location = new System.Drawing.Point(11, 115);
			this.txtXCursorTimeSpan.Name = "txtXCursorTimeSpan";
			this.txtXCursorTimeSpan.Size = new System.Drawing.Size(88, 20);
			this.txtXCursorTimeSpan.TabIndex = 4;
			// 
			// txtXCursorEndTime
			// 
			this.txtXCursorEndTime.BackColor = System.Drawing.Color.Cyan;
			this.txtXCursorEndTime.Location = new System.Drawing.Point(11, 75);
			this.txtXCursorEndTime.Name = "txtXCursorEndTime";
			this.txtXCursorEndTime.Size = new System.Drawing.Size(88, 20);
			this.txtXCursorEndTime.TabIndex = 3;
			// 
			// txtXCursorStartTime
			// 
			this.txtXCursorStartTime.BackColor = System.Drawing.Color.Fuchsia;
			this.txtXCursorStartTime.Location = new System.Drawing.Point(11, 35);
			this.txtXCursorStartTime.Name = "txtXCursorStartTime";
			this.txtXCursorStartTime.Size = new System.Drawing.Size(88, 20);
			this.txtXCursorStartTime.TabIndex = 2;
			// 
			// alGateTreeViewControl1
			// 
			this.alGateTreeViewControl1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.alGateTreeViewControl1.GateTree = null;
			this.alGateTreeViewControl1.Location = new System.Drawing.Point(0, 384);
			this.alGateTreeViewControl1.Name = "alGateTreeViewControl1";
			this.alGateTreeViewControl1.Size = new System.Drawing.Size(526, 180);
			this.alGateTreeViewControl1.TabIndex = 1;
			this.alGateTreeViewControl1.OnProgrammaticGatesRequest += new EventHandler(this.alGateTreeViewControl1_OnProgrammaticGatesRequest);
			// 
			// alScopeControl21
			// 
			this.alScopeControl21.AllowUserGateManipulation = true;
			this.alScopeControl21.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.alScopeControl21.AnnotationMode = ALAnnotationMode.Selected;
			this.alScopeControl21.BackColor = System.Drawing.Color.Black;
			this.alScopeControl21.ConfigNodeName = "ALScopeControl2";
			this.alScopeControl21.DataColor = System.Drawing.Color.Ivory;
			this.alScopeControl21.DataPointColor = System.Drawing.Color.Cyan;
			this.alScopeControl21.DataPointsEnabled = false;
			this.alScopeControl21.DiagsFont = new System.Drawing.Font("Lucida Console", 15F);
			this.alScopeControl21.DiagText = null;
			this.alScopeControl21.DisplayMode = eDisplayMode.Single;
			this.alScopeControl21.DistanceUnits = "mm";
			this.alScopeControl21.DivideDistanceByTwo = false;
			this.alScopeControl21.EndCursorColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.alScopeControl21.FFTScope = null;
			this.alScopeControl21.GateFont = new System.Drawing.Font("Arial", 8.25F);
			this.alScopeControl21.GatePenWidth = 2F;
			alGateTree1.ConfigNodeName = "ALGateTree";
			alGateTree1.GatesLocked = false;
			this.alScopeControl21.GateTree = alGateTree1;
			this.alScopeControl21.GridlineColor = System.Drawing.Color.DarkKhaki;
			this.alScopeControl21.GridlinePenWidth = 1F;
			this.alScopeControl21.LabelsColor = System.Drawing.Color.White;
			this.alScopeControl21.LengthInSamples = new Decimal(new int[] {
																			  0,
																			  0,
																			  0,
																			  0});
			this.alScopeControl21.Location = new System.Drawing.Point(0, 0);
			this.alScopeControl21.LockingPersist = false;
			this.alScopeControl21.MeasurementPenWidth = 1F;
			this.alScopeControl21.MouseMode = ALScopeMouseMode.Pan;
			this.alScopeControl21.Name = "alScopeControl21";
			this.alScopeControl21.NumberOfGridLines = 10;
			this.alScopeControl21.Persist = false;
			this.alScopeControl21.ScalesBackgroundColor = System.Drawing.Color.Black;
			this.alScopeControl21.ScopeBackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(15)), ((System.Byte)(52)), ((System.Byte)(20)));
			this.alScopeControl21.ScopeDisplayLengthInSeconds = new Decimal(new int[] {
																						  1,
																						  0,
																						  0,
																						  524288});
			this.alScopeControl21.ScopeDisplayStartTimeInSeconds = new Decimal(new int[] {
																							 0,
																							 0,
																							 0,
																							 0});
			this.alScopeControl21.ScopeMaximumVoltage = new Decimal(new int[] {
																				  5,
																				  0,
																				  0,
																				  65536});
			this.alScopeControl21.ScopeMinimumVoltage = new Decimal(new int[] {
																				  5,
																				  0,
																				  0,
																				  -2147418112});
			this.alScopeControl21.ScopeMode = ALWaveformDisplayMode.Normal;
			this.alScopeControl21.ScopeVoltageRange = new Decimal(new int[] {
																				10,
																				0,
																				0,
																				65536});
			this.alScopeControl21.SelectionZoomColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(96)), ((System.Byte)(96)));
			this.alScopeControl21.ShowGridlines = true;
			this.alScopeControl21.ShowMeasurementCursors = false;
			this.alScopeControl21.ShowSamples = false;
			this.alScopeControl21.Size = new System.Drawing.Size(736, 378);
			this.alScopeControl21.StartCursorColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(255)));
			this.alScopeControl21.StartSample = new Decimal(new int[] {
																		  0,
																		  0,
																		  0,
																		  0});
			this.alScopeControl21.StaticUpdatesEnabled = true;
			this.alScopeControl21.TabIndex = 0;
			this.alScopeControl21.UltraSoundVelocity = new Decimal(new int[] {
																				 1496,
																				 0,
																				 0,
																				 0});
			this.alScopeControl21.VariableScales = false;
			this.alScopeControl21.WFPenWidth = 1F;
			this.alScopeControl21.XLabelHeight = 20;
			this.alScopeControl21.XLabelsEnabled = true;
			this.alScopeControl21.XMeasurementCursorLeft = 5;
			this.alScopeControl21.XMeasurementCursorRight = 50;
			this.alScopeControl21.XScaleFont = new System.Drawing.Font("Lucida Console", 8F);
			this.alScopeControl21.XScaleFormat = "#######0.###";
			this.alScopeControl21.YLabelsEnabled = true;
			this.alScopeControl21.YLabelWidth = 44;
			this.alScopeControl21.YMeasurementCursorBottom = 50;
			this.alScopeControl21.YMeasurementCursorTop = 5;
			this.alScopeControl21.YScaleFont = new System.Drawing.Font("Lucida Console", 8F);
			// 
			// ALGateScopeControl
			// 
			this.ContextMenu = this.mnuPopup;
			this.Controls.Add(this.pnlMeas);
			this.Controls.Add(this.alGateTreeViewControl1);
			this.Controls.Add(this.alScopeControl21);
			this.Name = "ALGateScopeControl";
			this.Size = new System.Drawing.Size(736, 568);
			this.pnlMeas.ResumeLayout(false);
			this.pnlMeas.PerformLayout();
			this.ResumeLayout(false);

		}
		
		protected System.Windows.Forms.Panel pnlMeas;
		protected System.Windows.Forms.Label label10;
		protected System.Windows.Forms.TextBox tbYMouse;
		protected System.Windows.Forms.Label label9;
		protected System.Windows.Forms.TextBox tbXMouse;
		protected System.Windows.Forms.Label label8;
		protected System.Windows.Forms.Label label7;
		protected System.Windows.Forms.Label label6;
		protected System.Windows.Forms.Label label5;
		protected System.Windows.Forms.Label label4;
		protected System.Windows.Forms.Label label3;
		protected System.Windows.Forms.Label label2;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.TextBox txtYCursorVoltageSpan;
		protected System.Windows.Forms.TextBox txtYCursorEndVoltage;
		protected System.Windows.Forms.TextBox txtYCursorStartVoltage;
		protected System.Windows.Forms.TextBox txtXCursorTimeSpan;
		protected System.Windows.Forms.TextBox txtXCursorEndTime;
		protected System.Windows.Forms.TextBox txtXCursorStartTime;
		
		public string        ProgrammaticGateSetup = "";
		public string        BoardInfo = "";
		protected bool _usePopupMenu = true;		// Enable this ALScopeControl's default popup menu?
		protected bool _hideGateControls = false;	// Should we show the gate tree control, etc?
		
		// =================================================================================================
		//			IXMLConfig Support Functions
		// =================================================================================================
		#region IXMLConfig functions 
		
		/// <summary>
		/// Holds the name of the node that will be used to create XML when ALGateScopeControl::ToXML()
		/// is called.
		/// </summary>
		protected string	MyConfigNodeName = "ALGateScopeControl";
		
		/// <summary>
		/// Gets or sets the name of the node that will be used to create XML data when ToXML() is
		/// called.
		/// </summary>
		public string	ConfigNodeName
		{
			get {
				return this.MyConfigNodeName;
			}
			set {
				this.MyConfigNodeName = value;
			}
		}
		
		/// <summary>
		/// Generates the XML representation of the current settings, storing the text in an XML
		/// node specified by the ConfigNodeName property.
		/// </summary>
		/// <returns>an XML fragment with the configuration data</returns>
		public string ToXML()
		{
			// Create and setup an XmlTextWriter
			StringWriter wr = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(wr);
			w.Formatting = Formatting.Indented;
			w.Indentation = 1;
			w.IndentChar = (char) 9;

			// Write the root element, and the data children.
			w.WriteStartElement(this.MyConfigNodeName);

			Config temp;

			// Write our GateControl hide state
			temp = new Config("<Settings/>");
			temp["ShowGateControl"] = this.ShowGateControl.ToString();
			w.WriteRaw(temp.ToXML());

			// Write all our child objects too
			alScopeControl21.ConfigNodeName = "ALScopeControl2";
			w.WriteRaw(alScopeControl21.ToXML());
			
			// Complete the XML document
			w.WriteEndElement();
			w.Flush();

				// Return the resulting XML
			return wr.ToString(); 
		}
		
		/// <summary>
		/// Reads the XML fragment provided (which should have been obtained from this object earlier
		///	via a call to ALGateScopeControl::ToXML()) and initializes itself with the data from that call.
		/// </summary>
		/// <param name="XMLText">
		/// An XML fragment that contains the configuration data to initialize thus object.
		/// </param>
		public void FromXML(string XMLText)
		{
			// Create an xml reader and advance it to the first tag
			StringReader sr = new StringReader(XMLText);
			XmlTextReader xr = new XmlTextReader(sr);
			xr.WhitespaceHandling = WhitespaceHandling.None;
			xr.XmlResolver = null;

			// If there's no data, exit
			if (xr.Read() == false)
				return;

			// Reset our programmatic gate definition text
			this.ProgrammaticGateSetup = "";

			// Read in the configuration data
			xr.Read();
			while (xr.EOF == false)
			{
				// Retrieve any config options that we know about
				if (xr.Name == "Settings")
				{
					// Create a config object from the XML
					Config temp = new Config(xr.ReadOuterXml());
					this.ShowGateControl = Boolean.Parse(temp["ShowGateControl"]);
				} else if (xr.Name == "ALScopeControl2") {
					alScopeControl21.FromXML(xr.ReadOuterXml());
				} else {
					xr.Read();
				}
			}
		}
		#endregion IXMLConfig functions



		private void alGateTreeViewControl1_OnProgrammaticGatesRequest(
			object sender, System.EventArgs e)
		{
			FormProgrammaticGates GatesForm = new FormProgrammaticGates(this);
			GatesForm.Text = this.BoardInfo;
			GatesForm.ShowDialog();
			GatesForm.Dispose();
		}
	}
}
