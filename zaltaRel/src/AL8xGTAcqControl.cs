/*
 * Lets the user edit acquisition settings for one board and keeps a parameter object, _AP, in step
 * with the controls. Init must run first: it stores the board, creates _AP and fills the lists,
 * and every change handler then writes its control's value straight into _AP. Channel settings
 * share one set of controls. Changing cbChannel reloads those controls from that channel's
 * ChanParams entry, and their handlers write edits back to the channel now selected. ToXML and
 * FromXML save and restore the controls as a Settings node, stepping cbChannel through each
 * channel. Restoring works by setting control values, so _AP is updated through the same handlers.
 */
using System;
using System.Text;
using System.Windows.Forms;
using nsNorriRix.nsAPI;
using nsNorriRix;
using System.Xml;


namespace zaltaRel
{
    public partial class AL8xGTAcqControl : UserControl, IXMLConfig, IAcqControl
    {
        /// <summary>
        /// Set only by Init; the source of the capabilities and of the group box caption.
        /// </summary>
        AL8xGT board = null;
        /// <summary>
        /// Created in Init. The handlers dereference it with no null check, so they rely on Init
        /// having run.
        /// </summary>
        AcqParams_AL8xGT _AP = null;
        public AcqParams AcqParams { get { return _AP; } }
        public string _ConfigNodeName = null;
        public string ConfigNodeName { get { return _ConfigNodeName; } set { _ConfigNodeName = value; } }

        /// <summary>
        /// Copy of the board's sample rates in the same order as the cbSampRate items, so a
        /// SelectedIndex maps straight back to a Frequency.
        /// </summary>
        Frequency[] sampleRates;

        public AL8xGTAcqControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the rate list from the board's capabilities and shows each rate in MHz to two
        /// places; a 125 MHz rate shows as "125.00". Selecting index 0 raises
        /// cbSampRate_SelectedIndexChanged, which writes _AP.SampleRate, so _AP must already exist.
        /// If the board reports no rates, setting index 0 on an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateSampleRates(bool OneChan)
        {
            int DefaultChoice = 0;
            cbSampRate.Items.Clear();
            Capabilities caps = board.GetCapabilities;
            sampleRates = new Frequency[caps.SampleRates.Length];
            for (int x = 0; x < caps.SampleRates.Length; x++)
            {
                sampleRates[x] = caps.SampleRates[x];
            }
            for (int i = 0; i < sampleRates.Length; i++)
            {
                cbSampRate.Items.Add(sampleRates[i].MHz.ToString("F2"));
            }
            cbSampRate.SelectedIndex = DefaultChoice;
        }

        /// <summary>
        /// _AP is created before any list is filled, because each SelectedIndex assignment below
        /// raises a handler that writes into it.
        /// </summary>
        public void Init(AL8xGT board)
        {
            this.board = board;
            _AP = new AcqParams_AL8xGT();
            gbBorder.Text     = board.BoardType + " " + board.SerialNumber;

            UpdateSampleRates(true);

            // Trigger Modes
            cbTrigMode.Items.Add("Auto-Software");
            // This order must match the cases in cbTrigMode_SelectedIndexChanged and the "Trigger"
            // index saved by ToXML; reordering the list changes what saved files mean.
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
            // Raises the trigger handler, so _AP starts with TrigMode "SW".
            cbTrigMode.SelectedIndex = 0;

            
            // Zero matches the unchecked multi-trigger box; chkMTrigger_CheckedChanged and
            // nAvgCount_ValueChanged keep it in step afterwards.
            _AP.MultiTriggerCount = 0;
            

            // Default FIR off.
            _AP.ApplyWaveFormFIRFilter = false;

            // Default the input ranges to +/-1V
            foreach (ChanParams_AL8xGT c in _AP.ChanParams)
            {
                c.InputRange = new Voltage(1);
                c.ADOffset = 0;
                // Each channel starts with an empty gain profile rather than none.
                c.TGC.GainProfile = new Voltage[0];
            }

            // The designer leaves these encoder limits with a maximum of 0, so they accept only 0
            // until this point widens them to the full Int32 range.
            nLowerLimit.Minimum = System.Int32.MinValue;
            nLowerLimit.Maximum = System.Int32.MaxValue;

            nUpperLimit.Minimum = System.Int32.MinValue;
            nUpperLimit.Maximum = System.Int32.MaxValue;

            // 0x7FFF is 32767, the largest Int16, so the Int16 cast in nInc_ValueChanged cannot
            // overflow.
            nInc.Maximum = 0x7FFF;

            // Raises cbChannel_SelectedIndexChanged, which loads channel 0 into the shared
            // controls; the 1 V range set above becomes 1000 mV and selects range index 1.
            cbChannel.SelectedIndex = 0;

            // Matches the designer's starting holdoff of 100. That value raises no ValueChanged,
            // so _AP would not pick it up otherwise.
            _AP.MultiTriggerHoldoff = new Time(100);
            
        }

        /// <summary>
        /// Lets FromXML call itself again on the control's own thread through Invoke.
        /// </summary>
        private delegate void delegateFromXML(string XMLText);

        /// <summary>
        /// Saves list positions and raw control values; the _Description keys are written for
        /// people and are never read back.
        /// </summary>
        public string ToXML()
        {
            Config configurator = new Config("<Settings/>");
            configurator["SampleRate"] = this.cbSampRate.SelectedIndex.ToString();
            configurator["Trigger"] = this.cbTrigMode.SelectedIndex.ToString();
            configurator["Threshold"] = this.nBNCThresh.Value.ToString();
         
            configurator["NumWFsToAverage"] = this.nAvgCount.Value.ToString();
            configurator["AlignWFs"] = this.chkAligned.Checked.ToString();
            configurator["DisableAvg"] = this.cbDisAvg.Checked.ToString();

            configurator["MultiTrigger"] = this.chkMTrigger.Checked.ToString();
            configurator["TriggerHoldoff"] = this.nMTHoldoff.Value.ToString();

            // Selecting each channel reloads the shared controls from _AP, and the loop then reads
            // them back. Keys carry the channel index, so channel 1 writes "InputRange1". The old
            // selection is put back afterwards.
            int oldSelectedIndex = cbChannel.SelectedIndex;
            for (int c = 0; c < _AP.ChanParams.Length; c++)
            {
                cbChannel.SelectedIndex = c;
                string suffix = c.ToString();
                configurator["InputRange" + suffix] = this.cbInputRange.SelectedIndex.ToString();
                configurator["InputOffset" + suffix] = this.nInputOffsetA.Value.ToString();
                configurator["ADOffset" + suffix] = this.nADOffsetA.Value.ToString();
                configurator["UsedB" + suffix] = this.cbUsedB.Checked.ToString();
                configurator["StepGain" + suffix] = this.ndB.Value.ToString();
                configurator["FineGain" + suffix] = this.nFineGain.Value.ToString();
                configurator["InputRange_Description" + suffix] = this.cbInputRange.Text;
            }
            cbChannel.SelectedIndex = oldSelectedIndex;

            configurator["EncLowerLimit"] = this.nLowerLimit.Value.ToString();
            configurator["EncUpperLimit"] = this.nUpperLimit.Value.ToString();
            configurator["EncInc"] = this.nInc.Value.ToString();

            // Add the fields that are purely for human interpretation
            configurator["SampleRate_Description"] = this.cbSampRate.Text;
            configurator["Trigger_Description"] = this.cbTrigMode.Text;
            
            string xml;
            // Wraps the Settings XML in an element named by ConfigNodeName.
            xml = "<" + ConfigNodeName + ">" + configurator.ToXML() + "</" + ConfigNodeName + ">";
            
            return xml;
        }

        /// <summary>
        /// Requires Init first; without a board it throws ApplicationException.
        /// </summary>
        public void FromXML(string XMLText)
        {
            if (board == null)
            {
                throw new ApplicationException("<AL8xGTAcqControl.FromXML> Board is not yet Initilazed");
            }
            // Called from another thread, it reruns itself on the UI thread and returns at once.
            if (cbSampRate.InvokeRequired)
            {
                cbSampRate.Invoke(new delegateFromXML(FromXML), XMLText);
                return;
            }

            XmlDocument tempXMLDoc = new XmlDocument();
            tempXMLDoc.LoadXml(XMLText);
            // "//Settings" matches the first Settings element at any depth, so the wrapper's name
            // is not checked. If there is none, settings is null and the OuterXml read throws.
            XmlNode settings = tempXMLDoc.SelectSingleNode("//Settings");
            Config configurator = new Config(settings.OuterXml);

            // Each key sits in its own try, so a missing, unparsable or out-of-range value leaves
            // that control as it was. An out-of-range value means an index past the list or a
            // number outside the NumericUpDown bounds.
            try { this.cbSampRate.SelectedIndex = Convert.ToInt32(configurator["SampleRate"]); }
            catch {}

            try { this.cbTrigMode.SelectedIndex = Convert.ToInt32(configurator["Trigger"]); }
            catch{}

            try { this.nBNCThresh.Value = Convert.ToDecimal(configurator["Threshold"]); }
            catch{}

            // Unlike the empty catches, this one and those below fall back to a default: the
            // minimum, or false for checkboxes.
            try 
            { 
                this.nAvgCount.Value = Convert.ToDecimal(configurator["NumWFsToAverage"]);
            }
            catch 
            { 
                this.nAvgCount.Value = this.nAvgCount.Minimum; 
            }
            
            try 
            { 
                this.chkAligned.Checked = Boolean.Parse(configurator["AlignWFs"]);
            }
            catch 
            { 
                this.chkAligned.Checked = false; 
            }

            // Multitrigger Holdoff
            try 
            { 
                nMTHoldoff.Value = Convert.ToDecimal(configurator["TriggerHoldoff"]);
                // Writes _AP directly as well, because restoring a value equal to the current one
                // raises no ValueChanged.
                _AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
            }
            catch 
            { 
                nMTHoldoff.Value = nMTHoldoff.Minimum; 
            }

            try 
            {  this.chkMTrigger.Checked = Boolean.Parse(configurator["MultiTrigger"]); }
            catch  { this.chkMTrigger.Checked = false; }

            // An unsuffixed "InputRange" key applies to channel 0 only, together with the other
            // unsuffixed channel keys. If it is missing or invalid, those keys are all skipped.
            // The suffixed per-channel keys read next override them when present.
            int oldSelectedIndex = cbChannel.SelectedIndex;
            cbChannel.SelectedIndex = 0;
            bool backwardsCompatibleMode = true; 
            try
            {
                this.cbInputRange.SelectedIndex = Int32.Parse(configurator["InputRange"]);
            }
            catch
            {
                backwardsCompatibleMode = false;
            }
    
            if(backwardsCompatibleMode)
            {
                try { this.nInputOffsetA.Value = Convert.ToDecimal(configurator["InputOffset"]); }
                catch { }

                try { this.nADOffsetA.Value = Convert.ToDecimal(configurator["ADOffset"]); }
                catch { }

                try { this.cbUsedB.Checked = Boolean.Parse(configurator["UsedB"]); }
                catch { this.cbUsedB.Checked = false; }

                try { this.ndB.Value = Convert.ToDecimal(configurator["StepGain"]); }
                catch { }
                
                try { this.nFineGain.Value = Convert.ToDecimal(configurator["FineGain"]); }
                catch { }

            }
            // Mirrors ToXML. Selecting each channel first means the control changes below land in
            // that channel's ChanParams entry.
            for (int c = 0; c < _AP.ChanParams.Length; c++)
            {
                cbChannel.SelectedIndex = c;
                string suffix = c.ToString();
                try
                {
                    this.cbInputRange.SelectedIndex = Int32.Parse(configurator["InputRange" + suffix]);
                }
                catch { }

                try { this.nInputOffsetA.Value = Convert.ToDecimal(configurator["InputOffset" + suffix]); }
                catch { }

                try { this.nADOffsetA.Value = Convert.ToDecimal(configurator["ADOffset" + suffix]); }
                catch { }

                try { this.cbUsedB.Checked = Boolean.Parse(configurator["UsedB" + suffix]); }
                catch { this.cbUsedB.Checked = false; }

                try { this.ndB.Value = Convert.ToDecimal(configurator["StepGain" + suffix]); }
                catch { }

                try { this.nFineGain.Value = Convert.ToDecimal(configurator["FineGain" + suffix]); }
                catch { }
            }
            // Restoring the selection reloads the controls for the channel the user was viewing.
            cbChannel.SelectedIndex = oldSelectedIndex;

            // Encoder Trigger Params
            try { this.nLowerLimit.Value = Convert.ToDecimal(configurator["EncLowerLimit"]); }
            catch { }
            try { this.nUpperLimit.Value = Convert.ToDecimal(configurator["EncUpperLimit"]); }
            catch { }
            try { this.nInc.Value = Convert.ToDecimal(configurator["EncInc"]); }
            catch { }

            try
            {
                this.cbDisAvg.Checked = Boolean.Parse(configurator["DisableAvg"]);
            }
            catch
            {
                this.cbDisAvg.Checked = false; 
            }
        }

        /// <summary>
        /// Maps the list position back to the Frequency stored by UpdateSampleRates.
        /// </summary>
        private void cbSampRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            Capabilities caps = board.GetCapabilities;
            _AP.SampleRate = sampleRates[cbSampRate.SelectedIndex];
        }

        /// <summary>
        /// Maps the list position to a mode string and a polarity, with 1 for the "+" entries and 0
        /// for "-". Software and Manual modes leave TriggerPol unchanged. The three encoder entries
        /// also set EncTrigger.Mode, and "Enc Custom" adds a fixed AdvancedTriggerValue.
        /// </summary>
        private void cbTrigMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbTrigMode.SelectedIndex)
            {
                case 0://Auto-Software
                    _AP.TrigMode = "SW";
                    break;

                case 1://External(BNC)+
                    _AP.TrigMode = "BNC";
                    _AP.TriggerPol = 1;
                    break;

                case 2://External(BNC)-
                    _AP.TrigMode = "BNC";
                    _AP.TriggerPol = 0;
                    break;

                case 3://Internal(SMC)+
                    _AP.TrigMode = "SMC";
                    _AP.TriggerPol = 1;
                    break;

                case 4://Internal(SMC)-
                    _AP.TrigMode = "SMC";
                    _AP.TriggerPol = 0;
                    break;

                case 5://A_Threshold+
                    _AP.TrigMode = "A_Threshold";
                    _AP.TriggerPol = 1;
                    break;

                case 6://A_Threshold-
                    _AP.TrigMode = "A_Threshold";
                    _AP.TriggerPol = 0;
                    break;

                case 7://B_Threshold+
                    _AP.TrigMode = "B_Threshold";
                    _AP.TriggerPol = 1;
                    break;

                case 8://B_Threshold-
                    _AP.TrigMode = "B_Threshold";
                    _AP.TriggerPol = 0;
                    break;

                case 9://Encoder AB
                    _AP.TrigMode = "Encoder";
                    _AP.TriggerPol = 1;
                    _AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
                    break;

                case 10://Encoder CW
                    _AP.TrigMode = "Encoder";
                    _AP.TriggerPol = 1;
                    _AP.EncTrigger.Mode = EncTrigger.eEncoderMode.CWCCW;
                    break;

                case 11://Enc Custom
                    _AP.TrigMode = "Advanced";
                    _AP.AdvancedTriggerValue = 0x3B0B;
                    _AP.TriggerPol = 1;
                    _AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
                    break;

                case 12: //Manual
                    _AP.TrigMode = "Manual";
                    break;

                default:
                    break;


            }
        }

        /// <summary>
        /// One threshold serves both the BNC trigger and every channel's signal threshold; a value
        /// of 0.25 puts 0.25 V in all of them.
        /// </summary>
        private void nBNCThresh_ValueChanged(object sender, EventArgs e)
        {
            Voltage thresh = new Voltage();
            thresh.V = (double)nBNCThresh.Value;
            this._AP.BNCThreshold = thresh;

            for (int c = 0; c < _AP.ChanParams.Length; c++)
            {
                _AP.ChanParams[c].SignalThreshold = thresh;
            }

        }

        /// <summary>
        /// Loads the shared per-channel controls from the channel selected in cbChannel. Each value
        /// set here raises its handler, which writes the same value back to that channel. A range
        /// not in the table leaves the range list unchanged.
        /// </summary>
        private void SetChanParamControlsFromAP()
        {
            int chan = cbChannel.SelectedIndex;
            ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[chan];
            switch ((int)chanParams.InputRange.mV)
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


            nInputOffsetA.Value = chanParams.InputOffset;
            nADOffsetA.Value = chanParams.ADOffset;

            cbUsedB.Checked = chanParams.UsedBGain;
            // Inverse of ndB_ValueChanged: a StepGain of 15 shows as 7. Any value of 8 or below
            // shows as 0.
            if (chanParams.StepGain > 8)
            {
                ndB.Value = chanParams.StepGain - 8;
            }
            else
            {
                ndB.Value = 0;
            }

            // Inverse of nFineGain_ValueChanged: a FineGain of 2272 gives 384 - 284 = 100. A
            // FineGain of 0 is shown as 0 because the formula would give 384, above the control's
            // maximum of 256.
            if (chanParams.FineGain == 0)
            {
                nFineGain.Value = 0;
            }
            else
            {
                nFineGain.Value = -1 * ((chanParams.FineGain / 8)-384);
            }

        }

        /// <summary>
        /// Same index-to-millivolt table as SetChanParamControlsFromAP; index 3 stores 250 mV on
        /// the selected channel. An index outside 0 to 5 stores an unchanged new Voltage().
        /// </summary>
        private void cbInputRange_ValueChanged(object sender, EventArgs e)
        {
                    
                    int chan = cbChannel.SelectedIndex;
                    Voltage MaxV = new Voltage();
                    switch (cbInputRange.SelectedIndex)
                    {
                        case 0:
                            MaxV.mV = 2000;
                            break;
                        case 1:
                            MaxV.mV = 1000;
                            break;
                        case 2:
                            MaxV.mV = 500;
                            break;
                        case 3:
                            MaxV.mV = 250;
                            break;
                        case 4:
                            MaxV.mV = 200;
                            break;
                        case 5:
                            MaxV.mV = 125;
                            break;

                    }
                        _AP.ChanParams[chan].InputRange = MaxV;        
        }

        private void nInputOffsetA_ValueChanged(object sender, EventArgs e)
        {
            int Chan = cbChannel.SelectedIndex;
            ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
            // The control's range of ±4095 fits Int16.
            chanParams.InputOffset = (Int16)nInputOffsetA.Value;
        }

        private void nADOffsetA_ValueChanged(object sender, EventArgs e)
        {
            int Chan = cbChannel.SelectedIndex;
            ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
            chanParams.ADOffset = (Int16)nADOffsetA.Value;
        }

        /// <summary>
        /// Checking the box switches the channel from the fixed input range to the dB and fine gain
        /// controls. The Enabled states are shared, so they follow whichever channel was loaded
        /// last.
        /// </summary>
        private void cbUsedB_CheckedChanged(object sender, EventArgs e)
        {
            int Chan = cbChannel.SelectedIndex;
            if (cbUsedB.Checked)
            {
                ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
                chanParams.UsedBGain = true;
                this.cbInputRange.Enabled = false;
                this.ndB.Enabled = true;
                this.nFineGain.Enabled = true;
            }
            else
            {
                ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
                chanParams.UsedBGain = false;
                this.cbInputRange.Enabled = true;
                this.ndB.Enabled = false;
                this.nFineGain.Enabled = false;
            }
        }

        private void ndB_ValueChanged(object sender, EventArgs e)
        {
            int Chan = cbChannel.SelectedIndex;
            ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
            // Stored with an offset of 8, so the control's 0 to 23 becomes a StepGain of 8 to 31.
            chanParams.StepGain = (Int16)this.ndB.Value + 8;
        }

        private void nFineGain_ValueChanged(object sender, EventArgs e)
        {
            int Chan = cbChannel.SelectedIndex;
            ChanParams_AL8xGT chanParams = (ChanParams_AL8xGT)_AP.ChanParams[Chan];
            // Stored reversed and scaled by 8: a control value of 256 gives (384 - 256) * 8 =
            // 1024, and 0 gives 3072.
            chanParams.FineGain = (Int16)((384 - (Int16)this.nFineGain.Value) * 8);
        }

        private void nLowerLimit_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.LowerLimitPosition = (int)this.nLowerLimit.Value;
        }
        private void nUpperLimit_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.UpperLimitPosition = (int)this.nUpperLimit.Value;
        }
        private void nInc_ValueChanged(object sender, EventArgs e)
        {
            // Safe to cast because Init caps the control at 0x7FFF.
            _AP.EncTrigger.Increment = (Int16)this.nInc.Value;
        }

        /// <summary>
        /// When multi-trigger is checked, the trigger count tracks the average count.
        /// chkMTrigger_CheckedChanged applies the same rule, so the order in which the two are set
        /// does not matter.
        /// </summary>
        private void nAvgCount_ValueChanged(object sender, EventArgs e)
        {
            _AP.NumberOfResultsToAverage = (int)this.nAvgCount.Value;
            if(this.chkMTrigger.Checked)
                _AP.MultiTriggerCount = this._AP.NumberOfResultsToAverage;
            else 
                _AP.MultiTriggerCount = 0;
        }

        private void chkAligned_CheckedChanged(object sender, EventArgs e)
        {
            _AP.AlignedAveraging = this.chkAligned.Checked;
        }

        private void cbDisAvg_CheckedChanged(object sender, EventArgs e)
        {
            _AP.DisableAveraging = this.cbDisAvg.Checked;
        }

        private void chkMTrigger_CheckedChanged(object sender, EventArgs e)
        {

            // Unchecking stores 0, matching the starting value set in Init.
            if (this.chkMTrigger.Checked)
                _AP.MultiTriggerCount = this._AP.NumberOfResultsToAverage;
            else
                _AP.MultiTriggerCount = 0;
        }

        /// <summary>
        /// The control's value in its own units is passed to Time unchanged.
        /// </summary>
        private void nMTHoldoff_ValueChanged(object sender, EventArgs e)
        {
            _AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
        }

        private void cbChannel_SelectedIndexChanged(object sender, EventArgs e)
        {

            this.SetChanParamControlsFromAP();
            
        }

        /// <summary>
        /// Changes visibility only; hidden controls still hold their values in _AP.
        /// </summary>
        public void ShowHideAvgParams(bool Show)
        {
            lblAverages.Visible = Show;
            nAvgCount.Visible = Show;
            chkAligned.Visible = Show;
            cbDisAvg.Visible = Show;
            chkMTrigger.Visible = Show;
            lblMTHoldoff.Visible = Show;
            nMTHoldoff.Visible = Show;

        }

        public void ShowHideChanParams(bool Show)
        {
            this.lChannel.Visible = Show;
            this.cbChannel.Visible = Show;
        }

        /// <summary>
        /// Not written by ToXML, so this choice is kept only in _AP.
        /// </summary>
        private void chkHWAvg_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkHWAvg.Checked)
                _AP.AveragingMode = AcqParams.eAveragingMode.Hardware;
            else
                _AP.AveragingMode = AcqParams.eAveragingMode.Software;
        }

        /// <summary>
        /// The dual-trigger settings below are not written by ToXML either.
        /// </summary>
        private void chkDTEnable_CheckedChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.EnableDualTrigger = this.chkDTEnable.Checked;
        }

        /// <summary>
        /// Delays map to the encoder trigger crosswise: the trigger delay goes to 1, the signal
        /// delay to 2, and the second trigger and signal delays to 3 and 4. The designer allows 0
        /// to 1310700 in steps of 16.
        /// </summary>
        private void nDTTrigDelay_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay1 = (int)this.nDTTrigDelay.Value;
        }

        private void nDTTrigDelay2_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay3 = (int)this.nDTTrigDelay2.Value;
        }

        private void nDTSigDelay_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay2 = (int)this.nDTSigDelay.Value;
        }

        private void nDTSigDelay2_ValueChanged(object sender, EventArgs e)
        {
            _AP.EncTrigger.DualTriggerDelay4 = (int)this.nDTSigDelay2.Value;
        }


    }
}
