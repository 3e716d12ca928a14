using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using nsNorriRix.nsAPI;
using zaltaRel;
using Xunit;

// The controls as the controls example (MainForm) joins them, on the simulated board that its
// ALN_Controls_Config.xml (UseShell=1) adds. In a process of their own: there the stand-in of
// stubs/plx offers no board, so the simulated board has the only tab.
public class ControlsTests : IDisposable
{
	MainForm f = new MainForm();
	AcqShellBoardControl Tab;
	ALGateScopeControl Gates;

	public ControlsTests()
	{
		f.Show();
		Tab = (AcqShellBoardControl)f.Multi.BoardControls[0];
		Gates = Tab.GateControl;
	}

	public void Dispose() { f.Close(); }

	/// <summary>Pumps messages until done holds, while the collection threads run.</summary>
	static bool Pump(Func<bool> done, int ms = 10000)
	{
		DateTime end = DateTime.Now.AddMilliseconds(ms);
		while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
		return done();
	}

	static T Find<T>(Control c, string name) where T : Control { return (T)c.Controls.Find(name, true)[0]; }
	void Click(string text) { f.Controls[1].Controls.OfType<Button>().First(b => b.Text == text).PerformClick(); }	// the host's bar

	/// <summary>Answers the next modal dialog of type T from inside its own message loop.</summary>
	static void WhenShown<T>(Action<T> answer) where T : Form
	{
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
		t.Tick += delegate
		{
			T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
			if (d != null) { t.Dispose(); answer(d); }
		};
		t.Start();
	}

	/// <summary>Sets the Shell tab's generator through its controls (frequency and amplitude are list items).</summary>
	void Signal(string shape, string kHz, string mV, int burst, int noise)
	{
		Find<RadioButton>(Tab, "rb" + shape).Checked = true;
		Tab.cbFreq.SelectedItem = kHz;
		Tab.cbAmp.SelectedItem = mV;
		Find<NumericUpDown>(Tab, "nupdBurst").Value = burst;
		NumericUpDown n = Find<NumericUpDown>(Tab, "nupdNoise");
		n.Value = noise + 1;	// the tab shows 0 before its first change while the generator starts at 3
		n.Value = noise;
	}

	ALWaveform Shot() { Click("Single Shot"); return Gates.GetWaveform(0); }

	static int[] Pixels(Bitmap b) { return Enumerable.Range(0, b.Width * b.Height).Select(i => b.GetPixel(i % b.Width, i / b.Width).ToArgb()).ToArray(); }

	static int[] Pixels(Control c)
	{
		Bitmap b = new Bitmap(c.Width, c.Height);
		c.DrawToBitmap(b, new Rectangle(Point.Empty, c.Size));
		return Pixels(b);
	}

	[Fact]
	public void PanelCollectsNPointsFreeRunsSingleShotsAndStops()
	{
		int points = 0, shots = 0;
		bool done = false;
		f.Multi.dataEvent += delegate(int b, AcqResult[] r, uint t, uint m) { points += r.Length; return true; };
		f.Multi.collectDoneEvent += delegate(bool error, string s) { done = !error; };
		f.Multi.eventFreeRunResult += delegate { shots++; };

		ALWaveform before = Gates.GetWaveform(0);
		Click("Collect N");	// 10 points, one a batch
		Assert.True(Pump(() => done && f.Status.Text == "Collection done"));
		Assert.Equal(10, points);
		Assert.True(Pump(() => Gates.GetWaveform(0) != before));	// the A-scans reach the scope

		Click("Free Run");
		Assert.True(Pump(() => shots >= 3));
		Click("Stop Free Run");
		Assert.False(Tab.IsFreeRunning);
		int stopped = shots;
		Click("Single Shot");
		Assert.Equal(stopped + 1, shots);

		done = false;
		points = 0;
		f.Multi.AsyncCollectData(100000, 1, false);
		Assert.True(Pump(() => points > 0));
		Click("Stop");
		Assert.True(Pump(() => done, 3000));
		Assert.InRange(points, 1, 1000);
	}

	[Fact]
	public void EngineReadsItsConfigFileAndCollectsFromEachEnabledBoard()
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "ALN_Controls_Config.xml"), "<BoardNumbers><add key=\"UseShell\" value=\"2\" /></BoardNumbers>");
		string cwd = Environment.CurrentDirectory;
		Environment.CurrentDirectory = dir;
		AcqControllerBase engine;
		try { engine = new AcqControllerBase(0); }	// no board of the driver's: only the simulated ones
		finally { Environment.CurrentDirectory = cwd; }
		Assert.Equal(new[] { "ALShell", "ALShell" }, engine.boards.Select(b => b.BoardType));

		int[] points = new int[2];
		bool done = false;
		engine.DataEvent += delegate(int b, AcqResult[] r, uint t, uint m) { points[b] += r.Length; return true; };
		engine.CollectDoneEvent += delegate { done = true; };
		foreach (AcqParams ap in engine.AcqParams)
			ap.AddGate("ABS", new Time(1.0), new Time(10.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		engine.boardEnables[1] = false;
		engine.AsyncCollectData(3, 1);
		Assert.True(Pump(() => done));
		Assert.Equal(new[] { 3, 0 }, points);

		done = false;
		engine.boardEnables[1] = true;
		engine.AsyncCollectData(4, 2);	// two points a batch, from both boards at once
		Assert.True(Pump(() => done));
		Assert.Equal(new[] { 7, 4 }, points);
	}

	[Fact]
	public void ShellTabShapesTheWaveform()
	{
		// The scope window starts 1 us after the trigger and holds 10000 samples at 1 GHz: 1 MHz is
		// 1000 samples a period, 500 mV of the 1000 mV range is a quarter of the 8-bit scale.
		Signal("Square", "1000", "500", 3, 0);
		short[] d = Shot().WaveformData;
		Assert.True(d.Take(2000).All(v => Math.Abs(v) == 63 * 256));
		Assert.True(d.Skip(2000).All(v => v == 0));	// the burst of 3 periods has ended

		Signal("Sine", "500", "500", 30, 0);
		d = Shot().WaveformData;
		Assert.InRange(d[250] / 256, -45, -43);	// sin(225 deg) of 63.75: 2000 samples a period, from 1 us
		Assert.Equal(5, Enumerable.Range(1, d.Length - 1).Count(i => d[i - 1] <= 0 && d[i] > 0));

		Signal("Triangle", "1000", "1000", 1, 20);
		d = Shot().WaveformData;
		Assert.InRange(d[125] / 256, 0, 1);	// the burst ended at 1 us
		Assert.Contains(d, v => v != 0);	// noise
		Signal("Triangle", "1000", "1000", 30, 0);
		Assert.InRange(Shot().WaveformData[125] / 256, 62, 64);	// half of full scale on the ramp
	}

	[Fact]
	public void AcquisitionControlEditsReachTheAcquisition()
	{
		Signal("Sine", "1000", "500", 30, 0);
		ALShellAcqControl acq = (ALShellAcqControl)Tab.AcqControl;
		acq.cbInputRange.SelectedItem = "2000 mV";
		acq.cbSampRate.SelectedIndex = 1;	// 500 MHz
		ALWaveform wf = Shot();
		Assert.Equal(1.0m, wf.MaxVoltage);
		Assert.Equal(500000000m, wf.SamplingRateHz);
		Assert.Equal(5000, wf.WaveformData.Length);
		Assert.InRange(wf.ConvertSampleToVoltage(wf.WaveformData.Max()), 0.24m, 0.26m);
	}

	[Fact]
	public void ScopeDrawsTheWaveformTheGatesAndTheCursors()
	{
		Signal("Sine", "1000", "500", 30, 0);
		Shot();
		ALScopeControl2 scope = Gates.scope;
		scope.ShowMeasurementCursors = true;
		scope.XMeasurementCursorLeft = 100;
		scope.XMeasurementCursorRight = 300;
		int[] shown = Pixels(scope);
		foreach (Color c in new[] { scope.DataColor, Color.Yellow, Color.Blue, scope.StartCursorColor, scope.EndCursorColor })
			Assert.Contains(c.ToArgb(), shown);	// trace, FSF and Data2 gates, both cursors
	}

	[Fact]
	public void FftScopeShowsTheSpectrumWithPeakAndDbPoints()
	{
		Signal("Sine", "1000", "500", 30, 0);
		Find<Button>(Tab, "bOpenFFT").PerformClick();
		ALFFTScopeControl2 fft = (ALFFTScopeControl2)f.OwnedForms.Last().Controls[0];
		Shot();
		Assert.InRange(fft.PeakFrequencyMHz, 0.95m, 1.05m);
		Assert.True(fft.Left6dBDownMHz <= fft.Left3dBDownMHz && fft.Left3dBDownMHz < fft.PeakFrequencyMHz);
		Assert.True(fft.PeakFrequencyMHz < fft.Right3dBDownMHz && fft.Right3dBDownMHz <= fft.Right6dBDownMHz);
		Assert.InRange(fft.Span6dBDownMHz, 0.1m, 0.4m);

		Tab.cbFreq.SelectedItem = "2250";
		Shot();
		Assert.InRange(fft.PeakFrequencyMHz, 2.2m, 2.3m);
		string png = Path.GetTempFileName();
		fft.SaveSnapshotAsBitmap(png);
		using (Bitmap b = new Bitmap(png))
			Assert.Contains(fft.DataColor.ToArgb(), Pixels(b));
		fft.MouseMode = ALScopeMouseMode.Zoom;	// as its menu sets it: loads the zoom and pan cursors
		fft.MouseMode = ALScopeMouseMode.Pan;
	}

	[Fact]
	public void GatesAreAddedEditedAndRemovedAndShowTheirResults()
	{
		Signal("Sine", "1000", "500", 30, 0);
		ALGateTree tree = Gates.GateTree;
		TreeView tv = Find<TreeView>(Gates, "tvGateTree");
		tree.SelectGate("FSF");
		WhenShown<frmAddGate>(d =>
		{
			Find<TextBox>(d, "txtGateName").Text = "Echo";
			Find<NumericUpDown>(d, "nudGateStart").Value = 1;	// us after the FSF crossing
			Find<NumericUpDown>(d, "nudGateLength").Value = 2;
			Find<RadioButton>(d, "rbData").Checked = true;
			Find<Button>(d, "btnOK").PerformClick();
		});
		tv.ContextMenu.MenuItems[0].PerformClick();	// Add Gate
		Assert.Equal("FSF", tree.GetGate("Echo").FollowedGateName);
		Assert.Equal("Echo", tv.Nodes[0].Nodes[0].Nodes[2].Text);

		Find<NumericUpDown>(Gates, "nudThreshold").Value = 0.2m;	// the gate panel edits the selected gate
		Find<ALGateColorPicker>(Gates, "alGateColorPicker1").Color = Color.Lime;
		Assert.Equal(0.2m, tree.GetGate("Echo").ThresholdVoltage);
		Assert.Equal(Color.Lime, tree.GetGate("Echo").GateColor);

		Shot();
		tree.SelectGate("FSF");	// showing a gate in the panel keeps its results
		ALGateResults echo = tree.GetGate("Echo").Results;
		Assert.True(echo.PositivePeakFound && echo.NegativePeakFound);
		Assert.InRange(echo.PositivePeakVoltage, 0.24m, 0.26m);
		Assert.True(tree.GetGate("FSF").Results.RisingEdgeFound);
		Find<Button>(Tab, "bOpenResults").PerformClick();
		ListBox list = (ListBox)f.OwnedForms.Last().Controls[0];
		Assert.Contains(list.Items.Cast<string>(), s => s.StartsWith("Echo: +peak 0.2"));

		WhenShown<FormProgrammaticGates>(d =>
		{
			DataGridView grid = d.Controls.OfType<DataGridView>().First();
			grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Data2").Cells[4].Value = "0.3";
			grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Echo").Cells[0];
			d.Controls.OfType<Button>().First(b => b.Text == "Remove").PerformClick();
			d.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
		});
		Find<Button>(Gates, "bProgrammaticGates").PerformClick();
		Assert.Null(tree.GetGate("Echo"));
		Assert.Equal(0.3m, tree.GetGate("Data2").ThresholdVoltage);

		tree.SelectGate("Data1");
		tv.ContextMenu.MenuItems[1].PerformClick();	// Remove Gate
		Assert.Equal(new[] { "Absolute", "FSF", "Data2" }, tree.GetAllGateNames());
	}

	[Fact]
	public void SaveAndLoadRestoreTheWholeState()
	{
		ALShellAcqControl acq = (ALShellAcqControl)Tab.AcqControl;
		acq.cbInputRange.SelectedItem = "500 mV";
		Gates.GateTree.GetGate("FSF").ThresholdVoltage = 0.2m;
		Gates.GateTree.GetGate("Data1").CollectionSettings.CollectPositiveTOF = true;
		Gates.GateTree.SetResult("Data1", 0.25m, -0.2m, true, 0.0000005m, true, 0.000001m, false, 0, true, 0.0000002m);
		string xml = Gates.GateTree.ToXML();
		string path = Path.GetTempFileName();
		f.SaveState(path);

		acq.cbInputRange.SelectedItem = "2000 mV";
		Gates.GateTree.RemoveGate("Data1");
		Gates.GateTree.GetGate("FSF").ThresholdVoltage = 0.05m;
		Tab.BoardEnabled = false;
		f.LoadState(path);

		Assert.Equal("500 mV", acq.cbInputRange.SelectedItem);
		Assert.Equal(new[] { "Absolute", "FSF", "Data1", "Data2" }, Gates.GateTree.GetAllGateNames());
		Assert.Equal(xml, Gates.GateTree.ToXML());	// settings, results, collection settings, colours, followed gates
		Assert.True(Tab.BoardEnabled);
		Assert.Equal(0.25m, Shot().MaxVoltage);	// the loaded range reaches the acquisition
	}
}

// Parts of the controls on their own.
public class ControlPartsTests
{
	[Fact]	// a waveform's own XML loads back its samples
	public void WaveformXmlKeepsItsSamples()
	{
		ALWaveform w = new ALWaveform(new short[] { 1, -2, 300, -32768 }, 0.000001m, 1m, 100000000m);
		Assert.Equal(w.WaveformData, new ALWaveform(w.ToXML()).WaveformData);
	}

	[Fact]	// two profile points at the same time: a step, then the ramp
	public void TgcProfileWithTwoPointsAtTheSameTimeIsComputed()
	{
		using (TGC4108ProfileForm p = new TGC4108ProfileForm())
		{
			p.FromXML("<TGCProfile><add key=\"enable0\" value=\"True\" /><add key=\"time0\" value=\"0.1\" /><add key=\"gain0\" value=\"500\" />"
				+ "<add key=\"enable1\" value=\"True\" /><add key=\"time1\" value=\"0.1\" /><add key=\"gain1\" value=\"800\" />"
				+ "<add key=\"enable2\" value=\"True\" /><add key=\"time2\" value=\"0.2\" /><add key=\"gain2\" value=\"1000\" /></TGCProfile>");
			Assert.Equal(new[] { 500m, 800m, 840m, 880m, 920m, 1000m }, p.Profile);
		}
	}

	[Fact]	// a file's section is saved under its own name; a missing section gives an empty one
	public void ConfigSavesUnderItsSectionName()
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "<BoardNumbers><add key=\"UseShell\" value=\"2\" /></BoardNumbers>");
		new Config(file, "BoardNumbers").Save();
		Assert.Equal("2", new Config(file, "BoardNumbers")["UseShell"]);
		Assert.Equal("<Other />", new Config(file, "Other").ToXML());
		File.Delete(file);
	}
}
