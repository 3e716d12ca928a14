/*
 * Edits the acquisition settings of one AL4108 board in a WinForms control that lays itself out in
 * code and writes every change into an AcqParams_AL4108 (_AP) from event handlers. The four
 * channels share one set of channel and TGC controls: cbChannel picks the channel,
 * ChannelToControls fills the controls with the loading flag set, ControlsToChannel stores them
 * back, and ApplyTGC turns that channel's TGC4108Params into its TGC gain profile. ToXML and
 * FromXML save and restore the settings together with each channel's profile form. Init must run
 * before the user or FromXML changes anything, since the handlers use board and _AP.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
	/// <summary>
	/// Acquisition settings control for the AL4108 board: four channels, each with its own
	/// input settings and TGC (linear, or drawn in a TGC4108ProfileForm).
	/// </summary>
	public class AL4108AcqControl : UserControl, IXMLConfig, IAcqControl
	{
		AL4108 board;
		AcqParams_AL4108 _AP;
		public string _ConfigNodeName;
		/// <summary>
		/// Handlers check this flag so that filling controls from the parameters doesn't write them
		/// back one control at a time, mid-way through.
		/// </summary>
		bool loading;		// true while the channel controls are filled from _AP

		const int NumChan = AcqParams_AL4108.NumberChannels;
		TGC4108Params[] tgc = new TGC4108Params[NumChan];
		TGC4108ProfileForm[] profileforms = new TGC4108ProfileForm[NumChan];
		static readonly string[] LogicKeys = { "Enable", "MaskA", "MaskB", "MaskC", "MaskD", "PolA", "PolB", "PolC", "PolD" };

		GroupBox gbBorder, gbAvg;
		ComboBox cbSampRate, cbTrigMode, cbClock, cbThrSource, cbChannel, cbSource;
		NumericUpDown nBNCThresh, nAvgCount, nMTHoldoff;
		public NumericUpDown nLowerLimit, nUpperLimit, nInc;
		NumericUpDown nInputRange, nInputOffset, nADOffset, nDirectRange, nVideoBalance;
		NumericUpDown nTGCOffset, nTGCDuration, nTGCEndGain;
		CheckBox chkAligned, chkMTrigger, cbAC, cbTerm, cbTGCEnable, cbFilter, cbUseProfile;
		/// <summary>
		/// Index i / 9 is the expression and i % 9 the column, so indices 0 and 9 are the two
		/// enable boxes.
		/// </summary>
		CheckBox[] cbLogic = new CheckBox[2 * 9];	// per expression: enable, mask A-D, polarity A-D
		Label lChannel;

		public AL4108AcqControl()
		{
			// Each channel gets its own TGC settings and profile form before the controls exist,
			// because the layout's handlers and Init read them.
			for (int ch = 0; ch < NumChan; ch++)
			{
				tgc[ch] = new TGC4108Params();
				tgc[ch].StartGain = 1000;
				tgc[ch].Offset = 0.12m;
				tgc[ch].Duration = 0.2m;
				tgc[ch].EndGain = 1000;
				profileforms[ch] = new TGC4108ProfileForm();
				profileforms[ch].ConfigNodeName = "TGCProfile" + ch;
				profileforms[ch].formTitle = "Channel " + (char)('A' + ch) + " TGC Profile";
			}
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The profile forms are not child controls and are shown with ShowDialog, which
				// does not dispose a form when it closes, so they are disposed here.
				foreach (TGC4108ProfileForm f in profileforms)
					f.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Layout
		void InitializeComponent()
		{
			SuspendLayout();
			gbBorder = new GroupBox();
			gbBorder.Dock = DockStyle.Fill;
			Controls.Add(gbBorder);

			GroupBox g = Group("Acquisition", 6, 16, 190, 116);
			cbSampRate = Combo(g, "Rate (MHz)", 18, cbSampRate_SelectedIndexChanged);
			cbTrigMode = Combo(g, "Trigger", 42, cbTrigMode_SelectedIndexChanged);
			cbClock = Combo(g, "Clock", 66, cbClock_SelectedIndexChanged);
			cbClock.Items.AddRange(new object[] { "Internal", "Internal, Out", "External", "Ext. Reference" });
			nBNCThresh = Num(g, "Threshold (V)", 90, -5, 5, 2, 0.5m, nBNCThresh_ValueChanged);

			gbAvg = g = Group("Averaging", 6, 136, 190, 92);
			nAvgCount = Num(g, "Averages", 18, 0, 65535, 0, 0, Avg_Changed);
			chkAligned = Check(g, "Aligned", 6, 42, 84, Avg_Changed);
			chkMTrigger = Check(g, "Multi-Trigger", 92, 42, 94, Avg_Changed);
			nMTHoldoff = Num(g, "Holdoff (uS)", 66, 0, 100000, 2, 0, Avg_Changed);

			g = Group("Encoder", 6, 232, 384, 46);
			nLowerLimit = Num(g, null, 18, int.MinValue, int.MaxValue, 0, 0, Encoder_Changed);
			nUpperLimit = Num(g, null, 18, int.MinValue, int.MaxValue, 0, 0, Encoder_Changed);
			nInc = Num(g, null, 18, 0, 0x7fff, 0, 0, Encoder_Changed);
			Place(g, "Lower", 6, nLowerLimit, 80);
			Place(g, "Upper", 132, nUpperLimit, 80);
			Place(g, "Inc", 258, nInc, 70);

			g = Group("Channel", 200, 16, 190, 212);
			lChannel = Caption(g, "Channel", 18);
			cbChannel = Combo(g, null, 18, cbChannel_SelectedIndexChanged);
			cbChannel.Items.AddRange(new object[] { "A", "B", "C", "D" });
			nInputRange = Num(g, "Range (mV)", 42, 20, 2000, 0, 1000, Channel_Changed);
			nInputOffset = Num(g, "Input Offset", 66, -2048, 2047, 0, 0, Channel_Changed);
			nADOffset = Num(g, "A/D Offset", 90, -2048, 2047, 0, 0, Channel_Changed);
			cbSource = Combo(g, "Source", 114, Channel_Changed);
			nDirectRange = Num(g, "Direct Range", 138, 0, 3, 0, 0, Channel_Changed);
			nVideoBalance = Num(g, "Video Balance", 162, 0, 4095, 0, 0, Channel_Changed);
			cbAC = Check(g, "AC Coupled", 6, 186, 84, Channel_Changed);
			cbTerm = Check(g, "50 Ohm", 92, 186, 90, Channel_Changed);

			g = Group("TGC", 394, 16, 220, 140);
			cbTGCEnable = Check(g, "Enable", 6, 18, 84, Channel_Changed);
			cbFilter = Check(g, "Filter", 92, 18, 90, Channel_Changed);
			nTGCOffset = Num(g, "Offset (uS)", 42, 0, 1000, 3, 0.12m, Channel_Changed);
			nTGCDuration = Num(g, "Duration (uS)", 66, 0.02m, 1000, 3, 0.2m, Channel_Changed);
			nTGCEndGain = Num(g, "End Gain (mV)", 90, 20, 2000, 0, 1000, Channel_Changed);
			cbUseProfile = Check(g, "Use Profile", 6, 114, 84, Channel_Changed);
			Button bProfile = new Button();
			bProfile.Text = "Profile...";
			bProfile.SetBounds(92, 112, 90, 23);
			bProfile.Click += new EventHandler(bProfile_Click);
			g.Controls.Add(bProfile);

			g = Group("Threshold Trigger", 394, 160, 220, 124);
			cbThrSource = Combo(g, "Source", 18, ThresholdTrigger_Changed);
			cbThrSource.Items.AddRange(new object[] { "Chan A", "Chan B", "Chan C", "Chan D", "Logic Exp 1", "Logic Exp 2" });
			Caption(g, "Mask", 0).SetBounds(LogicX(1), 42, 60, 14);
			Caption(g, "Polarity", 0).SetBounds(LogicX(5), 42, 70, 14);
			for (int k = 1; k < 9; k++)
				Caption(g, "ABCD".Substring((k - 1) % 4, 1), 0).SetBounds(LogicX(k) + 2, 56, 14, 14);
			for (int i = 0; i < cbLogic.Length; i++)
			{
				int k = i % 9;
				cbLogic[i] = Check(g, k == 0 ? "Exp" + (i / 9 + 1) : "", LogicX(k), 72 + (i / 9) * 24, k == 0 ? 54 : 18, ThresholdTrigger_Changed);
				cbLogic[i].Checked = k > 4;		// polarities default to true, as in ThresholdTriggerLogicExp
			}

			Size = new Size(620, 290);
			ResumeLayout(false);
		}

		GroupBox Group(string text, int x, int y, int w, int h)
		{
			GroupBox g = new GroupBox();
			g.Text = text;
			g.SetBounds(x, y, w, h);
			gbBorder.Controls.Add(g);
			return g;
		}

		/// <summary>
		/// Column 0 holds the wider Exp box at x 6; columns 1-8 start at 62 and step 19, so column
		/// 5 (Polarity A) sits at 138.
		/// </summary>
		static int LogicX(int k)
		{
			return k == 0 ? 6 : 62 + (k - 1) * 19;
		}

		static Label Caption(Control parent, string text, int y)
		{
			Label l = new Label();
			l.Text = text;
			l.SetBounds(6, y + 3, 86, 16);
			parent.Controls.Add(l);
			return l;
		}

		/// <summary>
		/// The caption and control are moved onto one row at x, with the control 40 pixels to the
		/// right; the Num calls pass a null caption so none is placed in the default column.
		/// </summary>
		static void Place(Control parent, string text, int x, Control c, int w)
		{
			Caption(parent, text, c.Top).SetBounds(x, c.Top + 3, 40, 16);
			c.SetBounds(x + 40, c.Top, w, c.Height);
		}

		static ComboBox Combo(Control parent, string text, int y, EventHandler h)
		{
			if (text != null) Caption(parent, text, y);
			ComboBox c = new ComboBox();
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			c.SetBounds(92, y, 92, 21);
			c.SelectedIndexChanged += h;
			parent.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// Value is set before ValueChanged is subscribed, so building the layout never runs a
		/// handler for these defaults.
		/// </summary>
		static NumericUpDown Num(Control parent, string text, int y, decimal min, decimal max, int places, decimal value, EventHandler h)
		{
			if (text != null) Caption(parent, text, y);
			NumericUpDown n = new NumericUpDown();
			n.SetBounds(92, y, 92, 20);
			n.Minimum = min;
			n.Maximum = max;
			n.DecimalPlaces = places;
			n.Increment = places == 0 ? 1 : 0.01m;
			n.Value = value;
			n.ValueChanged += h;
			parent.Controls.Add(n);
			return n;
		}

		static CheckBox Check(Control parent, string text, int x, int y, int w, EventHandler h)
		{
			CheckBox c = new CheckBox();
			c.Text = text;
			c.SetBounds(x, y, w, 20);
			c.CheckedChanged += h;
			parent.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// Clamps to the control's range instead of letting NumericUpDown throw; for example 5000
		/// mV stored in nInputRange shows as 2000.
		/// </summary>
		static void Set(NumericUpDown n, decimal v)
		{
			n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, v));
		}
		#endregion

		#region IAcqControl / IXMLConfig
		public AcqParams AcqParams { get { return _AP; } }

		public string ConfigNodeName
		{
			get { return _ConfigNodeName; }
			set { _ConfigNodeName = value; }
		}

		public void Init(AL4108 board)
		{
			this.board = board;
			_AP = new AcqParams_AL4108();
			gbBorder.Text = board.BoardType + " " + board.SerialNumber;

			Capabilities caps = board.GetCapabilities;
			for (int i = 0; i < caps.SampleRates.Length; i++)
				cbSampRate.Items.Add(caps.SampleRates[i].MHz.ToString("F2"));
			// Selects the third sample rate, so the board must report at least three; setting the
			// index runs the handler that writes _AP.SampleRate.
			cbSampRate.SelectedIndex = 2;

			cbTrigMode.Items.AddRange(new object[] { "Auto-Software", "External+", "External-", "Internal+", "Internal-",
				"Int Sync+", "Int Sync-", "Channel+", "Channel-", "Encoder AB", "Encoder CW", "Manual" });
			// Setting these indexes runs their handlers, which push the default trigger, clock and
			// threshold-source settings into _AP.
			cbTrigMode.SelectedIndex = 0;
			cbClock.SelectedIndex = 0;
			cbThrSource.SelectedIndex = 0;

			_AP.MultiTriggerCount = 0;
			_AP.ApplyWaveFormFIRFilter = false;
			foreach (ChanParams_AL4108 cp in _AP.ChanParams)
			{
				cp.InputRange = new Voltage(1);
				cp.ADOffset = 0;
				cp.InputOffset = 0;
				cp.ACCoupled = true;
				cp.Term50Ohm = true;
				cp.TGC.GainProfile = new Voltage[0];
			}
			// Called directly because nBNCThresh's 0.5 V default was set before its handler was
			// attached.
			nBNCThresh_ValueChanged(null, null);
			// Selecting channel A last runs ChannelToControls and then ApplyTGC for A only;
			// channels B-D keep the empty profile set above until they are selected or loaded from
			// XML.
			cbChannel.SelectedIndex = 0;
		}

		public void ShowHideAvgParams(bool Show)
		{
			gbAvg.Visible = Show;
		}

		public void ShowHideChanParams(bool Show)
		{
			lChannel.Visible = Show;
			cbChannel.Visible = Show;
		}

		public string ToXML()
		{
			Config c = new Config("<Settings/>");
			c["SampleRate"] = cbSampRate.SelectedIndex.ToString();
			c["Trigger"] = cbTrigMode.SelectedIndex.ToString();
			c["Clock"] = cbClock.SelectedIndex.ToString();
			c["Threshold"] = nBNCThresh.Value.ToString();
			c["NumWFsToAverage"] = nAvgCount.Value.ToString();
			c["AlignWFs"] = chkAligned.Checked.ToString();
			c["MultiTrigger"] = chkMTrigger.Checked.ToString();
			c["TriggerHoldoff"] = nMTHoldoff.Value.ToString();
			c["ThresholdSource"] = cbThrSource.SelectedIndex.ToString();
			for (int i = 0; i < cbLogic.Length; i++)
				c["LogicExp" + (i / 9 + 1) + LogicKeys[i % 9]] = cbLogic[i].Checked.ToString();
			c["EncLowerLimit"] = nLowerLimit.Value.ToString();
			c["EncUpperLimit"] = nUpperLimit.Value.ToString();
			c["EncInc"] = nInc.Value.ToString();

			string profiles = "";
			for (int ch = 0; ch < NumChan; ch++)
			{
				ChanParams_AL4108 cp = (ChanParams_AL4108)_AP.ChanParams[ch];
				TGC4108Params t = tgc[ch];
				string s = ch.ToString();
				c["InputRange" + s] = cp.InputRange.mV.ToString();
				c["InputOffset" + s] = cp.InputOffset.ToString();
				c["ADOffset" + s] = cp.ADOffset.ToString();
				c["Source" + s] = cp.Source.ToString();
				c["DirectRange" + s] = cp.InputRangeDirect.ToString();
				c["VideoBalance" + s] = cp.VideoBalance.ToString();
				c["ACCouple" + s] = cp.ACCoupled.ToString();
				c["Term50Ohm" + s] = cp.Term50Ohm.ToString();
				c["TGCEnable" + s] = t.Enable.ToString();
				c["TGCFilter" + s] = t.Filter.ToString();
				c["TGCOffset" + s] = t.Offset.ToString();
				c["TGCDuration" + s] = t.Duration.ToString();
				c["TGCEndGain" + s] = t.EndGain.ToString();
				c["UseProfile" + s] = t.useProfile.ToString();
				profiles += profileforms[ch].ToXML();
			}
			// Include strings for XSLT
			c["SampleRate_Description"] = cbSampRate.Text;
			c["Trigger_Description"] = cbTrigMode.Text;

			// The profile forms' XML follows the Settings element inside the node, and FromXML
			// finds each one by its own node name.
			return "<" + ConfigNodeName + ">" + c.ToXML() + profiles + "</" + ConfigNodeName + ">";
		}

		delegate void delegateFromXML(string XMLText);
		public void FromXML(string XMLText)
		{
			if (board == null)
				throw new ApplicationException("<AL4108AcqControl.FromXML> Board is not yet Initilazed");
			// Calls from another thread are passed to the UI thread and run there again.
			if (cbSampRate.InvokeRequired)
			{
				cbSampRate.Invoke(new delegateFromXML(FromXML), new object[] { XMLText });
				return;
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XMLText);
			// Takes the first Settings element in the document.
			Config c = new Config(doc.SelectSingleNode("//Settings").OuterXml);

			// Loading the combo and numeric boxes runs their handlers, so _AP is updated as each
			// value is applied.
			Load(cbSampRate, c, "SampleRate");
			Load(cbTrigMode, c, "Trigger");
			Load(cbClock, c, "Clock");
			Load(nBNCThresh, c, "Threshold");
			Load(nAvgCount, c, "NumWFsToAverage");
			Load(chkAligned, c, "AlignWFs");
			Load(chkMTrigger, c, "MultiTrigger");
			Load(nMTHoldoff, c, "TriggerHoldoff");
			Load(cbThrSource, c, "ThresholdSource");
			for (int i = 0; i < cbLogic.Length; i++)
				Load(cbLogic[i], c, "LogicExp" + (i / 9 + 1) + LogicKeys[i % 9]);
			Load(nLowerLimit, c, "EncLowerLimit");
			Load(nUpperLimit, c, "EncUpperLimit");
			Load(nInc, c, "EncInc");

			for (int ch = 0; ch < NumChan; ch++)
			{
				ChanParams_AL4108 cp = (ChanParams_AL4108)_AP.ChanParams[ch];
				TGC4108Params t = tgc[ch];
				string s = ch.ToString();
				// Channel values go straight into the parameters, with the current value as the
				// fallback; only the shown channel's controls are refreshed, by ChannelToControls
				// at the end.
				cp.InputRange = new Voltage((double)Dec(c, "InputRange" + s, (decimal)cp.InputRange.mV) / 1000);
				cp.InputOffset = (short)Dec(c, "InputOffset" + s, cp.InputOffset);
				cp.ADOffset = (int)Dec(c, "ADOffset" + s, cp.ADOffset);
				cp.Source = (int)Dec(c, "Source" + s, cp.Source);
				cp.InputRangeDirect = (int)Dec(c, "DirectRange" + s, cp.InputRangeDirect);
				cp.VideoBalance = (short)Dec(c, "VideoBalance" + s, cp.VideoBalance);
				cp.ACCoupled = Bool(c, "ACCouple" + s, cp.ACCoupled);
				cp.Term50Ohm = Bool(c, "Term50Ohm" + s, cp.Term50Ohm);
				// StartGain is not saved, so it is rebuilt from the loaded input range before the
				// TGC profile is applied.
				t.StartGain = (decimal)cp.InputRange.mV;
				t.Enable = Bool(c, "TGCEnable" + s, t.Enable);
				t.Filter = Bool(c, "TGCFilter" + s, t.Filter);
				t.Offset = Dec(c, "TGCOffset" + s, t.Offset);
				t.Duration = Dec(c, "TGCDuration" + s, t.Duration);
				t.EndGain = Dec(c, "TGCEndGain" + s, t.EndGain);
				t.useProfile = Bool(c, "UseProfile" + s, t.useProfile);
				XmlNode node = doc.SelectSingleNode("//" + profileforms[ch].ConfigNodeName);
				if (node != null)
					profileforms[ch].FromXML(node.OuterXml);
				ApplyTGC(ch);
			}
			ChannelToControls();
		}

		static void Load(ComboBox cb, Config c, string key)
		{
			// If reading or parsing the key throws, the control keeps its current value.
			try { cb.SelectedIndex = int.Parse(c[key]); } catch { }
		}

		static void Load(NumericUpDown n, Config c, string key)
		{
			try { Set(n, decimal.Parse(c[key])); } catch { }
		}

		static void Load(CheckBox b, Config c, string key)
		{
			try { b.Checked = bool.Parse(c[key]); } catch { }
		}

		static decimal Dec(Config c, string key, decimal def)
		{
			try { return decimal.Parse(c[key]); } catch { return def; }
		}

		static bool Bool(Config c, string key, bool def)
		{
			try { return bool.Parse(c[key]); } catch { return def; }
		}
		#endregion

		#region Event Handlers
		private void cbSampRate_SelectedIndexChanged(object sender, EventArgs e)
		{
			_AP.SampleRate = board.GetCapabilities.SampleRates[cbSampRate.SelectedIndex];
		}

		private void cbTrigMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (cbTrigMode.SelectedIndex)
			{
				case 0: _AP.TrigMode = "SW"; break;
				// Both polarities of each trigger source share one mode string; TriggerPol holds
				// the edge. Auto-Software and Manual leave TriggerPol as it was.
				case 1: _AP.TrigMode = "BNC"; _AP.TriggerPol = 1; break;
				case 2: _AP.TrigMode = "BNC"; _AP.TriggerPol = 0; break;
				case 3: _AP.TrigMode = "SMC"; _AP.TriggerPol = 1; break;
				case 4: _AP.TrigMode = "SMC"; _AP.TriggerPol = 0; break;
				case 5: _AP.TrigMode = "SMC_Sync"; _AP.TriggerPol = 1; break;
				case 6: _AP.TrigMode = "SMC_Sync"; _AP.TriggerPol = 0; break;
				case 7:
				case 8:		// "Channel+/-": the threshold trigger's edge follows the polarity
					_AP.TrigMode = "Threshold";
					_AP.TriggerPol = (byte)(cbTrigMode.SelectedIndex == 7 ? 1 : 0);
					_AP.ThresholdTrigger.EdgePol = cbTrigMode.SelectedIndex == 7;
					break;
				case 9:
					_AP.TrigMode = "Encoder"; _AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.Quadrature;
					break;
				case 10:
					_AP.TrigMode = "Encoder"; _AP.TriggerPol = 1;
					_AP.EncTrigger.Mode = EncTrigger.eEncoderMode.CWCCW;
					break;
				case 11: _AP.TrigMode = "Manual"; break;
			}
		}

		private void cbClock_SelectedIndexChanged(object sender, EventArgs e)
		{
			_AP.ClockSource = (AcqParams_AL4108.eClockSource)cbClock.SelectedIndex;
		}

		private void nBNCThresh_ValueChanged(object sender, EventArgs e)
		{
			Voltage volt = new Voltage((double)nBNCThresh.Value);
			_AP.BNCThreshold = volt;
			for (int i = 0; i < _AP.ChanParams.Length; i++)
				_AP.ChanParams[i].SignalThreshold = volt;
		}

		private void Avg_Changed(object sender, EventArgs e)
		{
			_AP.NumberOfResultsToAverage = (int)nAvgCount.Value;
			_AP.AlignedAveraging = chkAligned.Checked;
			// Multi-trigger takes its count from the averages box, and 0 turns it off.
			_AP.MultiTriggerCount = chkMTrigger.Checked ? _AP.NumberOfResultsToAverage : 0;
			_AP.MultiTriggerHoldoff = new Time((double)nMTHoldoff.Value);
		}

		private void Encoder_Changed(object sender, EventArgs e)
		{
			_AP.EncTrigger.LowerLimitPosition = (int)nLowerLimit.Value;
			_AP.EncTrigger.UpperLimitPosition = (int)nUpperLimit.Value;
			_AP.EncTrigger.Increment = (short)nInc.Value;
		}

		private void ThresholdTrigger_Changed(object sender, EventArgs e)
		{
			// InitializeComponent sets the polarity boxes' defaults before Init creates _AP, which
			// runs this handler with _AP still null.
			if (_AP == null) return;
			AcqParams_AL4108.ThresholdTriggerSettings tt = _AP.ThresholdTrigger;
			tt.Source = (AcqParams_AL4108.eThresholdTriggerSource)cbThrSource.SelectedIndex;
			tt.LogicExp1Enable = cbLogic[0].Checked;
			tt.LogicExp2Enable = cbLogic[9].Checked;
			// The mask and polarity boxes start after each enable box, at indices 1 and 10.
			SetLogicExp(tt.LogicExp1, 1);
			SetLogicExp(tt.LogicExp2, 10);
		}

		void SetLogicExp(AcqParams_AL4108.ThresholdTriggerLogicExp le, int i)
		{
			le.Mask_A = cbLogic[i].Checked;
			le.Mask_B = cbLogic[i + 1].Checked;
			le.Mask_C = cbLogic[i + 2].Checked;
			le.Mask_D = cbLogic[i + 3].Checked;
			le.Pol_A = cbLogic[i + 4].Checked;
			le.Pol_B = cbLogic[i + 5].Checked;
			le.Pol_C = cbLogic[i + 6].Checked;
			le.Pol_D = cbLogic[i + 7].Checked;
		}

		private void cbChannel_SelectedIndexChanged(object sender, EventArgs e)
		{
			ChannelToControls();
		}

		private void Channel_Changed(object sender, EventArgs e)
		{
			// loading keeps ChannelToControls from storing half-filled values, and the _AP check
			// covers events before Init.
			if (!loading && _AP != null)
				ControlsToChannel(cbChannel.SelectedIndex);
		}

		private void bProfile_Click(object sender, EventArgs e)
		{
			profileforms[cbChannel.SelectedIndex].ShowDialog();
			// ShowDialog returns when the form closes, so the new profile's length and end gain
			// are picked up here.
			ControlsToChannel(cbChannel.SelectedIndex);
		}
		#endregion

		#region Channel and TGC
		/// <summary>
		/// Fills the channel and TGC controls from the selected channel's parameters.
		/// </summary>
		void ChannelToControls()
		{
			int ch = cbChannel.SelectedIndex;
			ChanParams_AL4108 cp = (ChanParams_AL4108)_AP.ChanParams[ch];
			TGC4108Params t = tgc[ch];
			loading = true;
			Set(nInputRange, (decimal)cp.InputRange.mV);
			Set(nInputOffset, cp.InputOffset);
			Set(nADOffset, cp.ADOffset);
			// Clearing the list resets the selection and fires Channel_Changed, which loading
			// suppresses.
			cbSource.Items.Clear();		// only channels A and B have the direct input
			cbSource.Items.AddRange(ch < 2 ? new object[] { "TGC", "Video", "Direct" } : new object[] { "TGC", "Video" });
			// A channel C or D value of 2 (Direct) shows as Video, and the ControlsToChannel call
			// below then stores 1.
			cbSource.SelectedIndex = Math.Min(cp.Source, cbSource.Items.Count - 1);
			Set(nDirectRange, cp.InputRangeDirect);
			Set(nVideoBalance, cp.VideoBalance);
			cbAC.Checked = cp.ACCoupled;
			cbTerm.Checked = cp.Term50Ohm;
			cbTGCEnable.Checked = t.Enable;
			cbFilter.Checked = t.Filter;
			Set(nTGCOffset, t.Offset);
			Set(nTGCDuration, t.Duration);
			Set(nTGCEndGain, t.EndGain);
			cbUseProfile.Checked = t.useProfile;
			loading = false;
			// Stores the clamped values back and rebuilds this channel's TGC profile.
			ControlsToChannel(ch);
		}

		/// <summary>
		/// Stores the channel and TGC controls into the given channel's parameters.
		/// </summary>
		void ControlsToChannel(int ch)
		{
			ChanParams_AL4108 cp = (ChanParams_AL4108)_AP.ChanParams[ch];
			TGC4108Params t = tgc[ch];
			// The channel's fields are written under a lock on _AP, so code that also locks _AP
			// does not see them half-updated.
			lock (_AP)
			{
				cp.InputRange = new Voltage((double)nInputRange.Value / 1000);
				cp.InputOffset = (short)nInputOffset.Value;
				cp.ADOffset = (int)nADOffset.Value;
				cp.Source = cbSource.SelectedIndex;
				cp.InputRangeDirect = (int)nDirectRange.Value;
				cp.VideoBalance = (short)nVideoBalance.Value;
				cp.ACCoupled = cbAC.Checked;
				cp.Term50Ohm = cbTerm.Checked;
			}
			t.StartGain = nInputRange.Value;
			t.Enable = cbTGCEnable.Checked;
			t.Filter = cbFilter.Checked;
			t.Offset = nTGCOffset.Value;
			t.useProfile = cbUseProfile.Checked;
			if (t.useProfile)	// the profile form gives length and end gain
			{
				// The two boxes are filled from the profile form with loading set, so their
				// ValueChanged doesn't call back into this method; they are disabled below while
				// the profile is used.
				loading = true;
				Set(nTGCDuration, profileforms[ch].ProfileLength);
				Set(nTGCEndGain, profileforms[ch].EndGain);
				loading = false;
			}
			t.Duration = nTGCDuration.Value;
			t.EndGain = nTGCEndGain.Value;
			nTGCDuration.Enabled = !t.useProfile;
			nTGCEndGain.Enabled = !t.useProfile;
			// The direct range is editable only when the source is index 2, Direct.
			nDirectRange.Enabled = cp.Source == 2;
			ApplyTGC(ch);
		}

		/// <summary>
		/// Builds the channel's TGC gain profile (mV per 20 ns step) from its TGC4108Params:
		/// linear from the input range to the end gain, or the profile form's curve.
		/// </summary>
		void ApplyTGC(int ch)
		{
			TGC4108Params t = tgc[ch];
			lock (_AP)
			{
				TGC CPTGC = _AP.ChanParams[ch].TGC;
				// A disabled TGC only empties the gain profile; Holdoff and ApplyFilter keep their
				// last values, and the return releases the lock.
				if (!t.Enable)
				{
					CPTGC.GainProfile = new Voltage[0];
					return;
				}
				decimal[] profile;
				decimal holdoff = t.Offset;
				if (t.useProfile)
				{
					profile = profileforms[ch].Profile;
					// With a drawn profile, the form's start time is added to the offset.
					holdoff += profileforms[ch].StartTime;
				}
				else
				{
					// At least two points, so both ends are present and samples - 1 is never zero.
					// For example, a Duration of 0.2 with a 0.02 step gives 11 points; from 500 to
					// 1500 mV they rise 100 mV each.
					int samples = Math.Max(2, (int)(t.Duration / TGC4108ProfileForm.ProfileSteps) + 1);
					profile = new decimal[samples];
					for (int i = 0; i < samples; i++)
						profile[i] = t.StartGain + (t.EndGain - t.StartGain) * i / (samples - 1);
				}
				CPTGC.Holdoff = new Time((double)holdoff);
				CPTGC.ApplyFilter = t.Filter;
				CPTGC.GainProfile = new Voltage[profile.Length];
				// Each decimal point becomes one Voltage, in millivolts.
				for (int i = 0; i < profile.Length; i++)
					CPTGC.GainProfile[i].mV = (double)profile[i];
			}
		}
		#endregion
	}
}
