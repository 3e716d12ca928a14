/*
 * A Windows Forms user control for editing one gate. It shows the gate's start, length, threshold,
 * color, absolute-threshold flag, channel, peak mode and collection flags, and writes each user
 * edit back to the gate. Assigning Gate unsubscribes from the previous gate, fills the form from
 * the new one, then subscribes to its GateModified event so changes made elsewhere refresh the
 * form. SuppressGateChangeEventCounter is raised around every programmatic fill and every write to
 * the gate, and each handler returns while it is above zero. This stops a fill from writing back
 * into the gate, and stops a write from immediately refilling the form. ShowThickness shows or
 * hides a column of thickness checkboxes and shifts the peak and TOF columns to match.
 */
namespace zaltaRel
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Gate view control.
    /// </summary>
    public class ALGateViewControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Gate group box.
        /// </summary>
        protected System.Windows.Forms.GroupBox grpGate;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        protected System.ComponentModel.Container components = null;
        /// <summary>
        /// Starting point of gate, label.
        /// </summary>
        protected System.Windows.Forms.Label label2;
        /// <summary>
        /// Gate start point (sec).
        /// </summary>
        protected System.Windows.Forms.NumericUpDown nudGateStart;
        /// <summary>
        /// Length of gate, label.
        /// </summary>
        protected System.Windows.Forms.Label label3;
        /// <summary>
        /// Gate length (sec).
        /// </summary>
        protected System.Windows.Forms.NumericUpDown nudGateLength;
        /// <summary>
        /// Threshold, label.
        /// </summary>
        protected System.Windows.Forms.Label label1;
        /// <summary>
        /// Threshold voltage for peak mode.
        /// </summary>
        protected System.Windows.Forms.NumericUpDown nudThreshold;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label10;
        /// <summary>
        /// Gate color picker.
        /// </summary>
        protected ALGateColorPicker alGateColorPicker1;
        /// <summary>
        /// Absolute value data conversion through gate.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkAbsoluteThreshold;
        /// <summary>
        /// Gate peak mode group box.
        /// </summary>
        protected System.Windows.Forms.GroupBox gbGateMode;
        /// <summary>
        /// Rising edge levelong crossing radio button.
        /// </summary>
        protected System.Windows.Forms.RadioButton rbRisingEdge;
        /// <summary>
        /// Falling edge leveling crossing radio button.
        /// </summary>
        protected System.Windows.Forms.RadioButton rbFallingEdge;
        /// <summary>
        /// Data mode radio button.
        /// </summary>
        protected System.Windows.Forms.RadioButton rbData;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label4;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label5;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label6;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label7;
        /// <summary>
        /// Checkbox for absolute peak.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkAbsPeak;
        /// <summary>
        /// Checkbox for positive peak.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkPosPeak;
        /// <summary>
        /// Checkbox for negative peak.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkNegPeak;
        /// <summary>
        /// Checkbox for positive TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkPosTOF;
        /// <summary>
        /// Checkbox for absolute TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkAbsTOF;
        /// <summary>
        /// Checkbox for falling edge TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkFETOF;
        /// <summary>
        /// Checkbox for rising edge TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkRETOF;
        /// <summary>
        /// Controls what measurements are reported at what voltage thresholds.
        /// </summary>
        protected System.Windows.Forms.GroupBox grpCollectionSettings;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label11;
        /// <summary>
        /// Checkbox for negative TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkNegTOF;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label8;
        /// <summary>
        /// Label.
        /// </summary>
        protected System.Windows.Forms.Label label9;
        /// <summary>
        /// Channel that the gate will operate on.
        /// </summary>
        protected System.Windows.Forms.Label label12;
        /// <summary>
        /// Channel that the gate will operate on.
        /// </summary>
        protected System.Windows.Forms.ComboBox cbChannel;
        /// <summary>
        /// Gate group.
        /// </summary>
        protected System.Windows.Forms.Label label13;
        /// <summary>
        /// Checkbox bound to CollectionSettings.CollectWF; FillCollectionSettings enables it,
        /// together with label13, only for a gate whose name is exactly "Absolute".
        /// </summary>
        private System.Windows.Forms.CheckBox chkWFs;
        /// <summary>
        /// Backing field for ShowThickness; starting at false means the constructor's layout call
        /// hides the thickness column until a caller turns it on.
        /// </summary>
        private bool _showThickness = false;
        /// <summary>
        /// Thickness checkboxes.
        /// </summary>
        protected System.Windows.Forms.Label lblThk;
        /// <summary>
        /// Controls collection of falling-edge thickness value.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkFEThk;
        /// <summary>
        /// Controls collection of rising-edge thickness value.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkREThk;
        /// <summary>
        /// Controls collection of negative TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkNegThk;
        /// <summary>
        /// Controls collection of absolute TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkAbsThk;
        /// <summary>
        /// Controls collection of positive TOF.
        /// </summary>
        protected System.Windows.Forms.CheckBox chkPosThk;

        /// <summary>
        /// Counter that suppresses gate change handling while the control updates itself.
        /// </summary>
        protected int SuppressGateChangeEventCounter = 0;

        /// <summary>
        /// konstruktor.
        /// </summary>
        public ALGateViewControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Applies the hidden-thickness layout to the controls just created; it must follow
            // InitializeComponent because it dereferences those control fields.
            UpdateThicknessControls();

        }

        #region Fill control
        /// <summary>
        /// Fill the control from the ALGate object.
        /// </summary>
        protected void FillForm()
        {            
            // With no gate assigned there is nothing to show, so the controls keep whatever values
            // they already hold.
            if (MyGate == null)
                return;

            // Raise the counter first so the ValueChanged, CheckedChanged and SelectedIndexChanged
            // events fired by the assignments below return early instead of writing the same
            // values back into the gate.
            SuppressGateChangeEventCounter++;
            // The gate stores seconds but the spinners show microseconds, e.g. a start of 0.000025
            // s is shown as 25.000; NumericUpDown throws if the scaled value falls outside the
            // spinner's Minimum and Maximum.
            nudGateStart.Value = MyGate.StartInSeconds * (decimal)1e6;
            nudGateLength.Value = MyGate.LengthInSeconds * (decimal)1e6;
            // The threshold is shown unscaled, in the gate's own units.
            nudThreshold.Value = MyGate.ThresholdVoltage;
            alGateColorPicker1.Color = MyGate.GateColor;
            chkAbsoluteThreshold.Checked = MyGate.AbsoluteThreshold;
            // Channel is used directly as the combo index, so it must be 0 to 3 to select one of
            // the four items.
            cbChannel.SelectedIndex = MyGate.Channel;
            // FillGateMode does not raise the counter itself; it relies on the increment made
            // above to keep the radio buttons' CheckedChanged handler from writing back.
            FillGateMode();
            // FillCollectionSettings raises the counter again; because it is a count rather than a
            // flag, this nested increment and decrement leave it still above zero until the line
            // below.
            FillCollectionSettings();
            // Drop the counter back so later user edits reach the gate again.
            SuppressGateChangeEventCounter--;
        }
        #endregion
        /// <summary>
        /// Flag to show or hide the thickness controls.
        /// </summary>
        /// <remarks>
        /// This control hides the TOF values in the control that should not
        /// be provided for certain types of modules.
        /// </remarks>
        public bool ShowThickness 
        {
            get
            {
                // Reports the last value set; the control starts with false.
                return _showThickness;
            }
            set
            {
                // Store the flag before re-laying out, because UpdateThicknessControls reads the
                // field rather than the value passed in.
                _showThickness =value;
                // Apply the change immediately so the layout always matches the flag.
                UpdateThicknessControls();
            }
        }

        /// <summary>
        /// Shows or hides the five thickness checkboxes and their label, and moves the peak and TOF
        /// columns horizontally to fit. Only Left is changed; text, sizes and vertical positions
        /// come from the designer resources. With the column shown, the peak checkboxes sit at 35
        /// and the TOF checkboxes at 60; with it hidden they move right to 45 and 76 to fill the
        /// space.
        /// </summary>
        private void UpdateThicknessControls()
        {
            if ( this._showThickness )
            {
                chkAbsThk.Visible=true;
                chkPosThk.Visible=true;
                chkNegThk.Visible=true;
                chkREThk.Visible=true;
                chkFEThk.Visible=true;
                lblThk.Visible=true;
                // label4 and label5 move together with the peak and TOF checkbox columns below.
                label4.Left  = 25;
                label5.Left  = 54;
                chkAbsPeak.Left  =35;
                chkPosPeak.Left  =35;
                chkNegPeak.Left  =35;
                chkAbsTOF.Left  =60;  
                chkPosTOF.Left  =60;  
                chkNegTOF.Left  =60;  
                chkRETOF.Left  =60;  
                chkFETOF.Left  =60;  
            }
            else
            {
                // Hidden checkboxes keep their Checked state and the gate keeps its thickness
                // flags; only visibility changes.
                chkAbsThk.Visible=false;
                chkPosThk.Visible=false;
                chkNegThk.Visible=false;
                chkREThk.Visible=false;
                chkFEThk.Visible=false;
                lblThk.Visible=false;
                // These positions are used when the column is hidden; the constructor applies them
                // because _showThickness starts false.
                label4.Left  =35;
                label5.Left  =70;
                chkAbsPeak.Left  =45;
                chkPosPeak.Left  =45;
                chkNegPeak.Left  =45;
                chkAbsTOF.Left  =76;  
                chkPosTOF.Left  =76;  
                chkNegTOF.Left  =76;  
                chkRETOF.Left  =76;  
                chkFETOF.Left  =76;  
            }   
        }

        /// <summary>
        /// Fill the gate mode.
        /// </summary>
        protected void FillGateMode()
        {  
            // Without a gate the radio buttons keep their current state, which after construction
            // is rising edge, the designer default.
            if (MyGate == null)
                return;

            // Checking one button in the group unchecks the others automatically. A PeakMode other
            // than these three leaves the buttons unchanged.
            if (MyGate.PeakMode == ALPeakMode.RisingEdgeCrossing)
            {
                rbRisingEdge.Checked = true;
            }
            else if (MyGate.PeakMode == ALPeakMode.FallingEdgeCrossing)
            {
                rbFallingEdge.Checked = true;
            }
            else if (MyGate.PeakMode == ALPeakMode.Data)
            {
                rbData.Checked = true;
            }
        }

        /// <summary>
        /// Fill the collection settings.
        /// </summary>
        protected void FillCollectionSettings()
        {    
            // Without a gate neither the enabled states nor the check states are touched.
            if (MyGate == null)
                return;

            // The collection checkboxes are editable only in Data mode; both edge-crossing modes,
            // and any other mode, disable the whole group.
            if (MyGate.PeakMode == ALPeakMode.Data)
            {
                grpCollectionSettings.Enabled = true;
            }
            else
            {
                grpCollectionSettings.Enabled = false;
            }
           
            // This is an exact, case-sensitive comparison of the gate name; only a gate named
            // "Absolute" can edit the CollectWF checkbox.
            if (MyGate.GateName.Equals("Absolute"))
            {
                chkWFs.Enabled = true;
                label13.Enabled = true;
            }
            else
            {
                chkWFs.Enabled = false;
                label13.Enabled = false;
            }

            // The Enabled changes above raise no checked events, so the counter only needs to be
            // raised here, before the Checked assignments.
            SuppressGateChangeEventCounter++;

            // Each checkbox mirrors one flag of the gate's CollectionSettings.
            chkAbsPeak.Checked = MyGate.CollectionSettings.CollectAbsolutePeak;
            chkPosPeak.Checked = MyGate.CollectionSettings.CollectPositivePeak;
            chkNegPeak.Checked = MyGate.CollectionSettings.CollectNegativePeak;
            chkAbsTOF.Checked = MyGate.CollectionSettings.CollectAbsoluteTOF;
            // Each thickness checkbox is enabled only when its matching TOF flag is set; the TOF
            // handlers below keep the same rule when the user toggles a TOF checkbox.
            chkAbsThk.Enabled = MyGate.CollectionSettings.CollectAbsoluteTOF;
            chkPosTOF.Checked = MyGate.CollectionSettings.CollectPositiveTOF;
            chkPosThk.Enabled = MyGate.CollectionSettings.CollectPositiveTOF;
            chkNegTOF.Checked = MyGate.CollectionSettings.CollectNegativeTOF;
            chkNegThk.Enabled = MyGate.CollectionSettings.CollectNegativeTOF;
            chkRETOF.Checked = MyGate.CollectionSettings.CollectTOFRisingEdge;
            chkREThk.Enabled = MyGate.CollectionSettings.CollectTOFRisingEdge;
            chkFETOF.Checked = MyGate.CollectionSettings.CollectTOFFallingEdge;
            chkFEThk.Enabled = MyGate.CollectionSettings.CollectTOFFallingEdge;
            chkWFs.Checked = MyGate.CollectionSettings.CollectWF;
            // Thickness check states are copied from the settings even when the box was just
            // disabled above, so a disabled box can still appear checked if the settings say so.
            chkAbsThk.Checked = MyGate.CollectionSettings.CollectThicknessAbsoluteTOF;
            chkPosThk.Checked = MyGate.CollectionSettings.CollectThicknessPositiveTOF;
            chkNegThk.Checked = MyGate.CollectionSettings.CollectThicknessNegativeTOF;
            chkREThk.Checked = MyGate.CollectionSettings.CollectThicknessTOFRisingEdge;
            chkFEThk.Checked = MyGate.CollectionSettings.CollectThicknessTOFFallingEdge;
            // Restores the value the counter had on entry: zero after a user mode change, or still
            // raised when called from FillForm.
            SuppressGateChangeEventCounter--;
        }
        /// <summary>
        /// Dispose pattern.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed cleanup runs only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                // Unsubscribe from the gate first, so its GateModified event no longer refers to
                // this control once the child controls are disposed.
                DetachGateChangedHandler();
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // Let the base UserControl dispose its child controls and window handle.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ALGateViewControl));
            this.grpGate = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.chkWFs = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cbChannel = new System.Windows.Forms.ComboBox();
            this.grpCollectionSettings = new System.Windows.Forms.GroupBox();
            this.lblThk = new System.Windows.Forms.Label();
            this.chkFEThk = new System.Windows.Forms.CheckBox();
            this.chkREThk = new System.Windows.Forms.CheckBox();
            this.chkNegThk = new System.Windows.Forms.CheckBox();
            this.chkAbsThk = new System.Windows.Forms.CheckBox();
            this.chkPosThk = new System.Windows.Forms.CheckBox();
            this.chkFETOF = new System.Windows.Forms.CheckBox();
            this.chkRETOF = new System.Windows.Forms.CheckBox();
            this.chkNegTOF = new System.Windows.Forms.CheckBox();
            this.chkAbsTOF = new System.Windows.Forms.CheckBox();
            this.chkPosTOF = new System.Windows.Forms.CheckBox();
            this.chkNegPeak = new System.Windows.Forms.CheckBox();
            this.chkPosPeak = new System.Windows.Forms.CheckBox();
            this.chkAbsPeak = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.alGateColorPicker1 = new zaltaRel.ALGateColorPicker();
            this.gbGateMode = new System.Windows.Forms.GroupBox();
            this.rbData = new System.Windows.Forms.RadioButton();
            this.rbFallingEdge = new System.Windows.Forms.RadioButton();
            this.rbRisingEdge = new System.Windows.Forms.RadioButton();
            this.chkAbsoluteThreshold = new System.Windows.Forms.CheckBox();
            this.nudThreshold = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.nudGateLength = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.nudGateStart = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.grpGate.SuspendLayout();
            this.grpCollectionSettings.SuspendLayout();
            this.gbGateMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGateLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGateStart)).BeginInit();
            this.SuspendLayout();
            // 
            // grpGate
            // 
            this.grpGate.Controls.Add(this.label13);
            this.grpGate.Controls.Add(this.chkWFs);
            this.grpGate.Controls.Add(this.label12);
            this.grpGate.Controls.Add(this.cbChannel);
            this.grpGate.Controls.Add(this.grpCollectionSettings);
            this.grpGate.Controls.Add(this.label10);
            this.grpGate.Controls.Add(this.alGateColorPicker1);
            this.grpGate.Controls.Add(this.gbGateMode);
            this.grpGate.Controls.Add(this.chkAbsoluteThreshold);
            this.grpGate.Controls.Add(this.nudThreshold);
            this.grpGate.Controls.Add(this.label3);
            this.grpGate.Controls.Add(this.nudGateLength);
            this.grpGate.Controls.Add(this.label2);
            this.grpGate.Controls.Add(this.nudGateStart);
            this.grpGate.Controls.Add(this.label1);
            resources.ApplyResources(this.grpGate, "grpGate");
            this.grpGate.Name = "grpGate";
            this.grpGate.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // chkWFs
            // 
            resources.ApplyResources(this.chkWFs, "chkWFs");
            this.chkWFs.Name = "chkWFs";
            this.chkWFs.UseVisualStyleBackColor = true;
            this.chkWFs.CheckedChanged += new System.EventHandler(this.chkWFs_CheckedChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cbChannel
            // 
            this.cbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChannel.FormattingEnabled = true;
            this.cbChannel.Items.AddRange(new object[] {
            resources.GetString("cbChannel.Items"),
            resources.GetString("cbChannel.Items1"),
            resources.GetString("cbChannel.Items2"),
            resources.GetString("cbChannel.Items3")});
            resources.ApplyResources(this.cbChannel, "cbChannel");
            this.cbChannel.Name = "cbChannel";
            this.cbChannel.SelectedIndexChanged += new System.EventHandler(this.cbChannel_SelectedIndexChanged);
            // 
            // grpCollectionSettings
            // 
            this.grpCollectionSettings.Controls.Add(this.lblThk);
            this.grpCollectionSettings.Controls.Add(this.chkFEThk);
            this.grpCollectionSettings.Controls.Add(this.chkREThk);
            this.grpCollectionSettings.Controls.Add(this.chkNegThk);
            this.grpCollectionSettings.Controls.Add(this.chkAbsThk);
            this.grpCollectionSettings.Controls.Add(this.chkPosThk);
            this.grpCollectionSettings.Controls.Add(this.chkFETOF);
            this.grpCollectionSettings.Controls.Add(this.chkRETOF);
            this.grpCollectionSettings.Controls.Add(this.chkNegTOF);
            this.grpCollectionSettings.Controls.Add(this.chkAbsTOF);
            this.grpCollectionSettings.Controls.Add(this.chkPosTOF);
            this.grpCollectionSettings.Controls.Add(this.chkNegPeak);
            this.grpCollectionSettings.Controls.Add(this.chkPosPeak);
            this.grpCollectionSettings.Controls.Add(this.chkAbsPeak);
            this.grpCollectionSettings.Controls.Add(this.label11);
            this.grpCollectionSettings.Controls.Add(this.label9);
            this.grpCollectionSettings.Controls.Add(this.label8);
            this.grpCollectionSettings.Controls.Add(this.label7);
            this.grpCollectionSettings.Controls.Add(this.label6);
            this.grpCollectionSettings.Controls.Add(this.label5);
            this.grpCollectionSettings.Controls.Add(this.label4);
            resources.ApplyResources(this.grpCollectionSettings, "grpCollectionSettings");
            this.grpCollectionSettings.Name = "grpCollectionSettings";
            this.grpCollectionSettings.TabStop = false;
            // 
            // lblThk
            // 
            resources.ApplyResources(this.lblThk, "lblThk");
            this.lblThk.Name = "lblThk";
            // 
            // chkFEThk
            // 
            resources.ApplyResources(this.chkFEThk, "chkFEThk");
            this.chkFEThk.Name = "chkFEThk";
            this.chkFEThk.CheckedChanged += new System.EventHandler(this.chkFEThk_CheckedChanged);
            // 
            // chkREThk
            // 
            resources.ApplyResources(this.chkREThk, "chkREThk");
            this.chkREThk.Name = "chkREThk";
            this.chkREThk.CheckedChanged += new System.EventHandler(this.chkREThk_CheckedChanged);
            // 
            // chkNegThk
            // 
            resources.ApplyResources(this.chkNegThk, "chkNegThk");
            this.chkNegThk.Name = "chkNegThk";
            this.chkNegThk.CheckedChanged += new System.EventHandler(this.chkNegThk_CheckedChanged);
            // 
            // chkAbsThk
            // 
            resources.ApplyResources(this.chkAbsThk, "chkAbsThk");
            this.chkAbsThk.Name = "chkAbsThk";
            this.chkAbsThk.CheckedChanged += new System.EventHandler(this.chkAbsThk_CheckedChanged);
            // 
            // chkPosThk
            // 
            resources.ApplyResources(this.chkPosThk, "chkPosThk");
            this.chkPosThk.Name = "chkPosThk";
            this.chkPosThk.CheckedChanged += new System.EventHandler(this.chkPosThk_CheckedChanged);
            // 
            // chkFETOF
            // 
            resources.ApplyResources(this.chkFETOF, "chkFETOF");
            this.chkFETOF.Name = "chkFETOF";
            this.chkFETOF.CheckedChanged += new System.EventHandler(this.chkFETOF_CheckedChanged);
            // 
            // chkRETOF
            // 
            resources.ApplyResources(this.chkRETOF, "chkRETOF");
            this.chkRETOF.Name = "chkRETOF";
            this.chkRETOF.CheckedChanged += new System.EventHandler(this.chkRETOF_CheckedChanged);
            // 
            // chkNegTOF
            // 
            resources.ApplyResources(this.chkNegTOF, "chkNegTOF");
            this.chkNegTOF.Name = "chkNegTOF";
            this.chkNegTOF.CheckedChanged += new System.EventHandler(this.chkNegTOF_CheckedChanged);
            // 
            // chkAbsTOF
            // 
            resources.ApplyResources(this.chkAbsTOF, "chkAbsTOF");
            this.chkAbsTOF.Name = "chkAbsTOF";
            this.chkAbsTOF.CheckedChanged += new System.EventHandler(this.chkAbsTOF_CheckedChanged);
            // 
            // chkPosTOF
            // 
            resources.ApplyResources(this.chkPosTOF, "chkPosTOF");
            this.chkPosTOF.Name = "chkPosTOF";
            this.chkPosTOF.CheckedChanged += new System.EventHandler(this.chkPosTOF_CheckedChanged);
            // 
            // chkNegPeak
            // 
            resources.ApplyResources(this.chkNegPeak, "chkNegPeak");
            this.chkNegPeak.Name = "chkNegPeak";
            this.chkNegPeak.CheckedChanged += new System.EventHandler(this.chkNegPeak_CheckedChanged);
            // 
            // chkPosPeak
            // 
            resources.ApplyResources(this.chkPosPeak, "chkPosPeak");
            this.chkPosPeak.Name = "chkPosPeak";
            this.chkPosPeak.CheckedChanged += new System.EventHandler(this.chkPosPeak_CheckedChanged);
            // 
            // chkAbsPeak
            // 
            resources.ApplyResources(this.chkAbsPeak, "chkAbsPeak");
            this.chkAbsPeak.Name = "chkAbsPeak";
            this.chkAbsPeak.CheckedChanged += new System.EventHandler(this.chkAbsPeak_CheckedChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // alGateColorPicker1
            // 
            this.alGateColorPicker1.Color = System.Drawing.Color.White;
            resources.ApplyResources(this.alGateColorPicker1, "alGateColorPicker1");
            this.alGateColorPicker1.Name = "alGateColorPicker1";
            this.alGateColorPicker1.ColorChanged += new System.EventHandler(this.alColorPicker1_ColorChanged);
            // 
            // gbGateMode
            // 
            this.gbGateMode.Controls.Add(this.rbData);
            this.gbGateMode.Controls.Add(this.rbFallingEdge);
            this.gbGateMode.Controls.Add(this.rbRisingEdge);
            resources.ApplyResources(this.gbGateMode, "gbGateMode");
            this.gbGateMode.Name = "gbGateMode";
            this.gbGateMode.TabStop = false;
            // 
            // rbData
            // 
            resources.ApplyResources(this.rbData, "rbData");
            this.rbData.Name = "rbData";
            this.rbData.CheckedChanged += new System.EventHandler(this.GateModeRadioButton_CheckedChanged);
            // 
            // rbFallingEdge
            // 
            resources.ApplyResources(this.rbFallingEdge, "rbFallingEdge");
            this.rbFallingEdge.Name = "rbFallingEdge";
            this.rbFallingEdge.CheckedChanged += new System.EventHandler(this.GateModeRadioButton_CheckedChanged);
            // 
            // rbRisingEdge
            // 
            this.rbRisingEdge.Checked = true;
            resources.ApplyResources(this.rbRisingEdge, "rbRisingEdge");
            this.rbRisingEdge.Name = "rbRisingEdge";
            this.rbRisingEdge.TabStop = true;
            this.rbRisingEdge.CheckedChanged += new System.EventHandler(this.GateModeRadioButton_CheckedChanged);
            // 
            // chkAbsoluteThreshold
            // 
            resources.ApplyResources(this.chkAbsoluteThreshold, "chkAbsoluteThreshold");
            this.chkAbsoluteThreshold.Name = "chkAbsoluteThreshold";
            this.chkAbsoluteThreshold.CheckedChanged += new System.EventHandler(this.chkAbsolute_CheckedChanged);
            // 
            // nudThreshold
            // 
            this.nudThreshold.DecimalPlaces = 3;
            this.nudThreshold.Increment = new decimal(new int[] {
            10,
            0,
            0,
            196608});
            resources.ApplyResources(this.nudThreshold, "nudThreshold");
            this.nudThreshold.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudThreshold.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.nudThreshold.Name = "nudThreshold";
            this.nudThreshold.ValueChanged += new System.EventHandler(this.nudThreshold_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nudGateLength
            // 
            this.nudGateLength.DecimalPlaces = 3;
            this.nudGateLength.Increment = new decimal(new int[] {
            10,
            0,
            0,
            196608});
            resources.ApplyResources(this.nudGateLength, "nudGateLength");
            this.nudGateLength.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudGateLength.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.nudGateLength.Name = "nudGateLength";
            this.nudGateLength.ValueChanged += new System.EventHandler(this.nudGateLength_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // nudGateStart
            // 
            this.nudGateStart.DecimalPlaces = 3;
            this.nudGateStart.Increment = new decimal(new int[] {
            10,
            0,
            0,
            196608});
            resources.ApplyResources(this.nudGateStart, "nudGateStart");
            this.nudGateStart.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudGateStart.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.nudGateStart.Name = "nudGateStart";
            this.nudGateStart.ValueChanged += new System.EventHandler(this.nudGateStart_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ALGateViewControl
            // 
            this.Controls.Add(this.grpGate);
            this.Name = "ALGateViewControl";
            resources.ApplyResources(this, "$this");
            this.grpGate.ResumeLayout(false);
            this.grpGate.PerformLayout();
            this.grpCollectionSettings.ResumeLayout(false);
            this.gbGateMode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGateLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGateStart)).EndInit();
            this.ResumeLayout(false);

        }
        #region MyGate
        /// <summary>
        /// The ALGate object that this control refers to.
        /// </summary>
        protected ALGate MyGate = null;

        /// <summary>
        /// Handler attached to the gate's GateModified event.
        /// </summary>
        protected delegateGateModified MyGateModifiedDelegate = null;

        /// <summary>
        /// The ALGate object that this control refers to.
        /// </summary>
        public ALGate Gate
        {
            // Returns the gate as assigned, or null.
            get { return MyGate; }
            set
            {
                // Detach must run while MyGate still points at the old gate, because it
                // unsubscribes from that gate's event.
                DetachGateChangedHandler();
                // Clears the delegate even when Detach skipped, so Attach below always creates a
                // fresh one bound to the new gate.
                MyGateModifiedDelegate = null;
                MyGate = value;
                // Assigning null only releases the old gate; the controls and the group caption
                // keep their previous contents.
                if (MyGate != null)
                {
                    // The group box caption shows the gate's name.
                    grpGate.Text = MyGate.GateName;
                    // Fill before subscribing, so the initial fill cannot be re-entered through
                    // GateModified.
                    FillForm();
                    // Subscribe last; from here on, changes made to the gate elsewhere refresh
                    // this form.
                    AttachGateModifiedHandler();
                }
            }
        }
        #endregion MyGate
        #region Events
        /// <summary>
        /// Attaches the GateModifed event handler so that each time
        /// a gate is modified (subclass of ALGate fires the event) that
        /// this control is updated.
        /// </summary>
        protected void AttachGateModifiedHandler()
        {
            // Without a gate there is nothing to subscribe to, and the delegate stays null.
            if (MyGate != null)
            {
                // Reuse the existing delegate if there is one; the Gate setter clears it first so
                // a new one is created per gate.
                if(MyGateModifiedDelegate == null)
                    MyGateModifiedDelegate = new delegateGateModified(MyGate_GateModified);
                // Adds this control's handler to the gate's event.
                MyGate.GateModified += MyGateModifiedDelegate;
            }
        }

        /// <summary>
        /// Detaches the GateModified event handler.
        /// </summary>
        protected void DetachGateChangedHandler()
        {
            // Both must be set: the delegate to remove and the gate it was added to; otherwise the
            // call does nothing.
            if (MyGateModifiedDelegate != null && MyGate != null)
            {
                // Removing the same delegate instance that was added is what detaches it.
                MyGate.GateModified -= MyGateModifiedDelegate;
                // Nulling the field lets the next Attach create a new delegate.
                MyGateModifiedDelegate = null;
            }
        }

        /// <summary>
        /// This method is called when a gate is changed.
        /// Updates this control to reflect the new properties.
        /// </summary>
        protected void MyGate_GateModified()
        {
            // Skip the refresh when the change came from this control's own handler or a fill is
            // already running; otherwise writing a field would refill every control mid-edit.
            if (SuppressGateChangeEventCounter > 0)
                return;
            // Raise the counter so the refill's own control events do not write back to the gate.
            SuppressGateChangeEventCounter++;
            // FillForm re-reads every field, not only the one that changed.
            FillForm();
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the color picker's color changes, update the gate's color.
        /// </summary>
        protected void alColorPicker1_ColorChanged(object sender, System.EventArgs e)
        {
            // The picker's event is also raised when FillForm sets its Color; the counter makes
            // that case return here.
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // The color is written only when a gate is assigned.
            if (MyGate != null)
                MyGate.GateColor = alGateColorPicker1.Color;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes, update the gate.
        /// </summary>
        protected void chkAbsolute_CheckedChanged(object sender, System.EventArgs e)
        {
            // Returns during fills, so only a user click reaches the gate.
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Copies the checkbox state into the gate's AbsoluteThreshold flag.
            if (MyGate != null)
                MyGate.AbsoluteThreshold = chkAbsoluteThreshold.Checked;
            SuppressGateChangeEventCounter--;
        }
        
        /// <summary>
        /// When the radio buttons are checked, change the gate peak mode.
        /// </summary>
        protected void GateModeRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // This handler is shared by all three radio buttons and fires both for the button that
            // becomes checked and for the one that is unchecked; each time it assigns the mode of
            // whichever button is checked at that moment.
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Without a gate no mode is written, but the collection settings refresh below still
            // runs and returns early.
            if (MyGate != null)
            {
                if (rbRisingEdge.Checked)
                {
                    MyGate.PeakMode = ALPeakMode.RisingEdgeCrossing;
                }
                else if (rbFallingEdge.Checked)
                {
                    MyGate.PeakMode = ALPeakMode.FallingEdgeCrossing;
                }
                else if (rbData.Checked)
                {
                    // If no button is checked, PeakMode is left as it was.
                    MyGate.PeakMode = ALPeakMode.Data;
                }
            }
            // Refresh the collection group so it becomes enabled or disabled for the new mode,
            // e.g. switching to Data enables all the peak and TOF checkboxes.
            FillCollectionSettings();
            // Restore the counter only after the refresh, which raises and lowers it again inside.
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the textbox value changes, change the gate to the new start.
        /// </summary>
        protected void nudGateStart_ValueChanged(object sender, System.EventArgs e)
        {
            // Returns while a fill is setting the spinner, so the gate is not rewritten with its
            // own value.
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Converts the microsecond display back to seconds: 25.000 in the spinner becomes
            // 0.000025 s.
            MyGate.StartInSeconds = nudGateStart.Value / (decimal)1e6;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the textbox value changes, change the gate to the new width.
        /// </summary>
        protected void nudGateLength_ValueChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Same microsecond-to-second conversion as the start, e.g. 10.000 becomes 0.00001 s.
            MyGate.LengthInSeconds = nudGateLength.Value / (decimal)1e6;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the textbox value changes, change the gate to the new threshold voltage.
        /// </summary>
        protected void nudThreshold_ValueChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // The threshold is passed through unscaled.
            MyGate.ThresholdVoltage = nudThreshold.Value;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkAbsPeak_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Each peak checkbox writes only its own flag in the gate's collection settings.
            MyGate.CollectionSettings.CollectAbsolutePeak = chkAbsPeak.Checked;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkPosPeak_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            MyGate.CollectionSettings.CollectPositivePeak = chkPosPeak.Checked;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkNegPeak_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            MyGate.CollectionSettings.CollectNegativePeak = chkNegPeak.Checked;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkAbsTOF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Store the TOF flag first, then keep its dependent thickness flag consistent with it.
            MyGate.CollectionSettings.CollectAbsoluteTOF = chkAbsTOF.Checked;
            // Turning TOF off also clears and disables its thickness option, so thickness is never
            // left set without its TOF.
            if (!chkAbsTOF.Checked)
            {      
                // The settings flag is cleared directly because the checkbox change on the next
                // line fires chkAbsThk_CheckedChanged while the counter is raised, and that
                // handler then returns without writing.
                MyGate.CollectionSettings.CollectThicknessAbsoluteTOF=false;
                chkAbsThk.Checked = false;
                chkAbsThk.Enabled = false;
            }
            else
            {
                // Turning TOF back on only re-enables the thickness box; it stays unchecked until
                // the user checks it.
                chkAbsThk.Enabled = true;
            }
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkPosTOF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Same pattern as the absolute TOF handler: store the flag, then clear and disable the
            // positive thickness option or re-enable it.
            MyGate.CollectionSettings.CollectPositiveTOF = chkPosTOF.Checked;
            if (!chkPosTOF.Checked)
            {      
                MyGate.CollectionSettings.CollectThicknessPositiveTOF=false;
                chkPosThk.Checked = false;
                chkPosThk.Enabled = false;
            }
            else
            {
                chkPosThk.Enabled = true;
            }
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkNegTOF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Same pattern for the negative TOF and its thickness option.
            MyGate.CollectionSettings.CollectNegativeTOF = chkNegTOF.Checked;
            if (!chkNegTOF.Checked)
            {      
                MyGate.CollectionSettings.CollectThicknessNegativeTOF=false;
                chkNegThk.Checked = false;
                chkNegThk.Enabled = false;
            }
            else
            {
                chkNegThk.Enabled = true;
            }            
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkRETOF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Same pattern for the rising-edge TOF and its thickness option.
            MyGate.CollectionSettings.CollectTOFRisingEdge = chkRETOF.Checked;
            if (!chkRETOF.Checked)
            {
                MyGate.CollectionSettings.CollectThicknessTOFRisingEdge=false;
                chkREThk.Checked = false;
                chkREThk.Enabled = false;
            }
            else
            {
                chkREThk.Enabled = true;
            }            
        
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// When the checkbox changes update the collection settings.
        /// </summary>
        protected void chkFETOF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Same pattern for the falling-edge TOF and its thickness option.
            MyGate.CollectionSettings.CollectTOFFallingEdge = chkFETOF.Checked;
            if (!chkFETOF.Checked)
            {
                MyGate.CollectionSettings.CollectThicknessTOFFallingEdge=false;
                chkFEThk.Checked = false;
                chkFEThk.Enabled = false;
            }
            else
            {
                chkFEThk.Enabled = true;
            }
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// Set the channel.
        /// </summary>
        protected void cbChannel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // The combo index, 0 to 3 for its four items, is stored as the channel number; this is
            // the inverse of the assignment in FillForm.
            MyGate.Channel = cbChannel.SelectedIndex;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// Writes the CollectWF flag; the checkbox is editable only for the gate named "Absolute",
        /// as set in FillCollectionSettings.
        /// </summary>
        private void chkWFs_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            MyGate.CollectionSettings.CollectWF = chkWFs.Checked;
            SuppressGateChangeEventCounter--;
        }

        /// <summary>
        /// Each thickness handler writes only its own flag; the rule that thickness requires its
        /// TOF is kept by the Enabled state set in the TOF handlers and in FillCollectionSettings.
        /// </summary>
        private void chkAbsThk_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Also reached when the absolute TOF handler unchecks this box, but that happens with
            // the counter raised, so this line is skipped.
            MyGate.CollectionSettings.CollectThicknessAbsoluteTOF = chkAbsThk.Checked;
            SuppressGateChangeEventCounter--;
        }

        private void chkPosThk_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Writes the positive thickness flag on a user click only.
            MyGate.CollectionSettings.CollectThicknessPositiveTOF = chkPosThk.Checked;
            SuppressGateChangeEventCounter--;
        }

        private void chkNegThk_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Writes the negative thickness flag on a user click only.
            MyGate.CollectionSettings.CollectThicknessNegativeTOF = chkNegThk.Checked;
            SuppressGateChangeEventCounter--;
        }

        private void chkREThk_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Writes the rising-edge thickness flag on a user click only.
            MyGate.CollectionSettings.CollectThicknessTOFRisingEdge = chkREThk.Checked;
            SuppressGateChangeEventCounter--;
        }

        private void chkFEThk_CheckedChanged(object sender, EventArgs e)
        {
            if (SuppressGateChangeEventCounter > 0)
                return;
            SuppressGateChangeEventCounter++;
            // Writes the falling-edge thickness flag on a user click only.
            MyGate.CollectionSettings.CollectThicknessTOFFallingEdge = chkFEThk.Checked;
            SuppressGateChangeEventCounter--;
        }
        #endregion Events
    }

}
