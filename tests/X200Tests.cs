/*
 * Runs the x200 boards (AL212, AL8200, AL8200_AG) through the nsAPI objects and the
 * Acqx200BoardControl tab, then checks the results against Boards.Sample and reads the FPGA's
 * register properties back to see what each call programmed. Open, Window and AssertSamples are
 * the shared steps: Open builds a new board object, Window sets the collection window,
 * AssertSamples compares every point. Each Open reads the board again, so EEPROM writes made
 * through one object show up in the next; the EEPROM test depends on this and clears its feature
 * map afterwards. Tests that change the process's working directory restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using nsNorriRix.nsAPI;
using FPGA_212 = nsNorriRix.nsHardware.nsAL212.FPGA_212;
using HW_212 = nsNorriRix.nsHardware.nsAL212.HW_212;
using zaltaRel;
using Xunit;

// The x200 family (AL212, AL8200, AL8200_AG) on the board stand-in, through nsAPI and the x200 tab
// as their callers use them. The waveform the boards see is Boards.Sample (wave16: 1500, wave8: 100).
public class X200Tests
{
	/// <summary>
	/// Each call builds a new AL212 for the driver index that Boards.Index gives for the serial;
	/// nothing is cached between calls.
	/// </summary>
	static AL212 Open(int serial) { return new AL212(Boards.Index(serial)); }

	/// <summary>
	/// Adds an ABS gate from 0 to the given number of microseconds and returns the same instance,
	/// so the call can wrap a constructor inline.
	/// </summary>
	static T Window<T>(T ap, double us) where T : AcqParams
	{
		ap.AddGate("ABS", new Time(0.0), new Time(us), 0, "ABS", eEdgeMode.Rising, 0, false);
		return ap;
	}

	static void AssertSamples(int length, Func<int, int> sample, int amplitude)
	{
		// The lower bound keeps an empty or short waveform from passing the loop unchecked; 200
		// points is the 2 us window at 100 MHz that the shortest tests use.
		Assert.True(length >= 200);
		for (int i = 0; i < length; i++)
			Assert.Equal(Boards.Sample(i, amplitude), sample(i));
	}

	static void AssertSamples(AcqResult r, int amplitude)
	{
		// The reader is chosen by amplitude: values above 127 don't fit a signed byte, so 1500
		// (AL212) is read as shorts and 100 (AL8200) as sbytes.
		AssertSamples(r.Waveforms[0].NumDataPoints, i => amplitude > 127 ? r.GetWaveformShort(0, i) : r.GetWaveformSByte(0, i), amplitude);
	}

	[Fact]
	public void DriverListsTheBoardsWithTheirKindsAndSerialNumbers()
	{
		// Boards are looked up by serial through Boards.Index, not by position in the driver's
		// list.
		ALBoardDesc[] b = Boards.Driver.boards;
		Assert.Equal(eBoardType.AL212, b[Boards.Index(2120)].BoardType);
		Assert.Equal(eBoardType.AL212, b[Boards.Index(2121)].BoardType);	// device id 0x902C
		Assert.Equal(eBoardType.AL8200, b[Boards.Index(8200)].BoardType);
	}

	[Theory]	// revision 2 (RevB, 250 MHz) and revision 1 (its PLL link test, 200 MHz)
	[InlineData(2120, "AL12250", 250)]
	[InlineData(2110, "AL12200", 200)]
	public void OpenReadsIdentityCapabilitiesAndDiagnostics(int serial, string type, int baseRate)
	{
		AL212 a = Open(serial);
		Assert.Equal(type, a.BoardType);
		Assert.Equal(serial, a.SerialNumber);
		// SampleRates[0] is the base rate, which differs by revision: 250 MHz for revision 2 and
		// 200 MHz for revision 1.
		Assert.Equal(baseRate, a.GetCapabilities.SampleRates[0].MHz);
		// The match includes the labels' padding and newlines, and the FPGA version as six
		// upper-case hex digits.
		Assert.Contains("Serial Number : " + serial + "\nCustomer #    : 0\nFPGA Version  : " + a.FPGAVersion.ToString("X6"), a.Diagnostics);
		Assert.Contains(type + " Burnin", a.DiagnosticsBurnin);
		Assert.StartsWith("000: ", a.DumpFPGARegs);
	}

	[Fact]	// the FPGA class checks the device id
	public void OpeningABoardOfAnotherKindThrows()
	{
		Assert.Contains("does not match an AL212", Assert.Throws<nsNorriRix.nsHardware.exHardware>(() => Open(8200)).Message);
	}

	[Fact]
	public void TestAdReadsTheSuppliesWithinTheirLimits()
	{
		AL212 a = Open(2120);
		HW_212 hw = a.board.hardware;
		// Test A/D channel 0 must read about 12.0 and channel 7 about -5.0, to one decimal place.
		Assert.Equal(12.0, hw.ReadTestAD(0), 1);
		Assert.Equal(-5.0, hw.ReadTestAD(7), 1);
		Assert.DoesNotContain("*\n", a.Diagnostics);	// no supply flagged out of range
		Assert.True(a.board.DiagnosticsFlag);
		// Channel 16 must throw, so valid channels are below 16.
		Assert.Throws<nsNorriRix.nsHardware.exHardware>(() => hw.ReadTestAD(16));
	}

	[Fact]	// software averaging and peak detection on the sample waveform
	public void CollectAcquisitionReturnsTheWaveformAndGateResultsComputedFromIt()
	{
		AcqParams_AL212 ap = Window(new AcqParams_AL212(), 4.0);
		ap.AddGate("G1", new Time(0.5), new Time(1.0), 0.01, "ABS", eEdgeMode.Rising, 0, false);
		ap.NumberOfResultsToAverage = 2;
		AcqResult[] rs = Open(2120).CollectAcquisition(ap, 2);
		Assert.Equal(2, rs.Length);
		AssertSamples(rs[1], 1500);
		GateResultElement g = rs[1].GateResults.Single(x => x.Name == "G1");
		int[] w = Enumerable.Range(50, 100).ToArray();	// 0.5 us for 1 us at 100 MHz
		Func<int, int> v = i => Boards.Sample(i, 1500);
		// Each expected value comes from Boards.Sample over indices 50-149. TPP and TNP use
		// OrderBy, which is stable, so when samples tie the earliest index wins. TRE is the first
		// index whose sample exceeds 0.01 * 32768 = 327.68.
		Assert.Equal(new[] { w.Max(v), w.OrderBy(i => -v(i)).First(), w.Min(v), w.OrderBy(v).First(), w.First(i => v(i) > 0.01 * 32768) },
			new[] { g.PPA, g.TPP, g.NPA, g.TNP, g.TRE });	// peaks, their times, the rising edge
		Assert.True(g.REF);

		// The same parameters are collected again with a two-tap filter on a newly opened board.
		ap.ApplyWaveFormFIRFilter = true;
		ap.WaveFormFIRFilter = new[] { 0.5, 0.5 };	// each sample becomes the mean of it and the one before
		AcqResult f = Open(2120).CollectAcquisition(ap, 1)[0];
		// The loop starts at 1 because sample 0 has no predecessor; Math.Round rounds halves to
		// even, so the expected value for a sum of 3 is 2.
		for (int i = 1; i < 400; i++)
			Assert.Equal((int)Math.Round((v(i - 1) + v(i)) / 2.0), f.GetWaveformShort(0, i));
	}

	[Fact]	// the 8-bit AL8200, without averaging (the board's own results)
	public void AL8200CollectsItsEightBitSamples()
	{
		AL8200 a = new AL8200(Boards.Index(8200));
		Assert.Equal("AL8250", a.BoardType);
		Assert.Equal(1000, a.GetCapabilities.SampleRates[0].MHz);	// 4 x 250 MHz, interpolated
		AssertSamples(a.CollectAcquisition(Window(new AcqParams_AL8200(), 4.0), 1)[0], 100);
	}

	[Fact]	// trigger counter
	public void StreamingDeliversAFramePerSoftwareTriggerAndEveryNthTheWholeAcquisition()
	{
		AL212 a = Open(2120);
		AcqParams_AL212 ap = Window(new AcqParams_AL212(), 2.0);
		// In ManualSoftware mode a frame is produced only when IssueSoftwareTrigger is called.
		ap.TriggerMode = AcqParams.eTriggerMode.ManualSoftware;
		a.StartCollection(ap, 2);
		for (int i = 0; i < 3; i++)
			a.IssueSoftwareTrigger();
		AcqResult[] rs = a.CollectFreeRunning(3);
		Assert.Equal(3u, a.TriggerCount);
		// With 2 passed to StartCollection, only the second of three frames is a full waveform.
		Assert.Equal(new[] { false, true, false }, rs.Select(r => r.Waveforms[0].FullWaveform));
		// Frame 3 is not a full waveform, yet it still holds at least 200 points that match the
		// sample waveform.
		AssertSamples(rs[2], 1500);
		Assert.Equal(a.FullWFDownloadLength, rs[1].Waveforms[0].NumDataPoints);
		Assert.Throws<exDMATimeout>(() => a.CollectFreeRunning(1));	// no trigger came
		a.StopCollection();
	}

	[Theory]	// the primary profile, and with RevB_DualProfile the secondary one after it
	[InlineData(false)]
	[InlineData(true)]
	public void TgcProfilesAreProgrammed(bool dual)
	{
		AL212 a = Open(2120);
		AcqParams_AL212 ap = Window(new AcqParams_AL212(), 2.0);
		ChanParams_AL212 cp = (ChanParams_AL212)ap.ChanParams[0];
		// Gated mode with a gate start of 1 us, a 0.5 us holdoff and two primary gain points.
		cp.TGC = new TGC { Mode = TGC.eTGCMode.Gated, GateStart = new Time(1.0), Holdoff = new Time(0.5),
			GainProfile = new[] { new Voltage(0.5), new Voltage(1.0) } };
		cp.RevB_SecondaryTGCProfile.GainProfile = new[] { new Voltage(2.0) };
		cp.RevB_DualProfile = dual;
		a.CollectAcquisition(ap, 1);
		FPGA_212 f = a.board.hardware.FPGA;
		// gate start 1 us in 20 ns steps, holdoff 25 steps less 5, gated; the secondary table at 0x10000
		Assert.Equal(new long[] { 50, 20, 1, dual ? 1 : 0, dual ? 0x10000 : 0, 1 }, new long[] { f.TGCAPTW, f.TGCAPH, f.TGCFOLLOW,
			f.TGCDUALPROFILE, f.TGCAPADDR, f.TGCAPVALUE & 1 });	// the last entry ends the table
		// TGCAPVALUE keeps the last table entry written: bit 0 ends the table, and bits 2-15 hold
		// 16383 minus the board's input-range code. With dual profiles that entry is the secondary
		// 2000 mV point; otherwise it is the primary's last point, 1000 mV.
		Assert.Equal(16383 - a.board.CalcInputRange(false, false, (short)(dual ? 2000 : 1000)), (int)(f.TGCAPVALUE >> 2 & 0x3FFF));
	}

	[Fact]
	public void EncoderSettingsAndDigitalIOReachTheBoard()
	{
		AL212 a = Open(2120);
		FPGA_212 f = a.board.hardware.FPGA;
		// The readback shows the two flags land in ENCHIDIR (1) and ENCLOWDIR (0).
		a.SetDigitalIO(0x1234, true, false);
		Assert.Equal(new[] { 0x1234, 0x1234, 1, 0 }, new int[] { a.GetDigitalIO(0), a.EncData, f.ENCHIDIR, f.ENCLOWDIR });
		AcqParams_AL212 ap = Window(new AcqParams_AL212(), 2.0);
		ap.EncTrigger = new EncTrigger { Mode = EncTrigger.eEncoderMode.StepDirection, Increment = 4, LowerLimitPosition = -100,
			UpperLimitPosition = 100, Select = 2, DigitalIO = 0x55, EnableDualTrigger = true, DualTriggerDelay1 = 200 };
		// With UpdateDigitalIO off, the EncTrigger's DigitalIO of 0x55 is not written, so 0x1234
		// survives the collection; switching it back on makes the next collection write 0x55.
		a.UpdateDigitalIO = false;
		a.CollectAcquisition(ap, 1);
		Assert.Equal(0x1234, a.GetDigitalIO(0));	// kept
		Assert.Equal(new long[] { 4, -100, 100, 1, 0, 2, 1, 10 }, new long[] { f.ENCINC, (int)f.ENCLLP, f.ENCULP,
			f.ENCSDMODE, f.ENCCWMODE, f.ENCSELECT, f.DUALTRIGGERENABLE, f.DUALTRIGGERDELAY1 });
		a.UpdateDigitalIO = true;
		a.CollectAcquisition(ap, 1);
		Assert.Equal(0x55, a.GetDigitalIO(0));
		f.WriteDWord(44, 123);	// the encoder has moved
		Assert.Equal(123, a.EncCount);
		a.ClearEncCount();
		Assert.Equal(0x40, f.ReadByte(32) & 0x40);	// ENCCLRCNT
		// The bit is cleared by hand, so the next check shows that writing ENCCP = 0 sets it again
		// and that it is not left over.
		f.WriteByte(32, 0);
		f.ENCCP = 0;	// a zero position clears the count too
		Assert.Equal(0x40, f.ReadByte(32) & 0x40);
		f.TCRSRC = 1;
		Assert.Equal(1, f.TCRSRC);
	}

	[Fact]
	public void AnalogueGateVariantProgramsItsGatesAndCollects()
	{
		nsAG_Assembly.AL8200_AG a = new nsAG_Assembly.AL8200_AG(Boards.Index(8200));
		Assert.Equal("AL8200_AG", a.BoardType);
		Assert.Equal(1000, a.GetCapabilities.SampleRates[0].MHz);
		nsAG_Assembly.AcqParams_AL8200_AG ap = Window(new nsAG_Assembly.AcqParams_AL8200_AG(), 4.0);
		ap.AnalogueFSF.gateStart = 5;
		ap.AnalogueGates[0] = new nsAG_Assembly_ALN.AG_GateSetup { enable = true, gateStart = 100, gateLength = 200 };
		ap.AnalogueGates[1] = new nsAG_Assembly_ALN.AG_GateSetup { followFSF = true, gateStart = 10 };
		ap.AGRectification = nsAG_Assembly.eAG_Rectification.FullWave;
		// Clone must copy the gate objects. The original still drives the collection with an FSF
		// start of 5 and a gate 0 start of 100 after the copy's values are zeroed.
		nsAG_Assembly.AcqParams_AL8200_AG copy = (nsAG_Assembly.AcqParams_AL8200_AG)ap.Clone();
		copy.AnalogueFSF.gateStart = copy.AnalogueGates[0].gateStart = 0;	// a copy's gates are its own
		nsAG_Assembly_ALN.AcqParams_AL8200_AG hw = new nsAG_Assembly_ALN.AcqParams_AL8200_AG(a.board);
		((nsAG_Assembly_ALN.AcqParams_AL8200_AG)hw.Clone()).AnalogueGates[1].gateStart = 9;
		Assert.Equal(0, hw.AnalogueGates[1].gateStart);
		AssertSamples(a.CollectAcquisition(ap, 1)[0], 100);
		nsAG_Assembly_ALN.FPGA_8200_AG f = ((nsAG_Assembly_ALN.AL8200_AG)a.board).hardware_8200_AG.AL8200_FPGA_AG;
		Assert.Equal(38u, f.FOLAGOFF);
		Assert.Equal(new long[] { 3, 123, 200, 0x0BA40000, 1, 1, 22, 3 }, new long[] { f.AG0_ENABLE, f.AG0_START,
			f.AG0_LENGTH, f.AG0_SCALE, f.AG1_ENABLE, f.AG1_FOLLOW, f.AG1_START, f.AG_AGRECTIFICATION });
	}

	[Fact]	// PCI EEPROM identity and OEM number, user EEPROM feature map (which sets the base rate)
	public void EepromsKeepTheOemNumberAndTheFeatureMap()
	{
		AL212 a = Open(2121);
		Assert.Equal(5, a.subSystemID);
		// The OEM number is set and FPGA.WEP is called before the board is reopened, and the new
		// object reads 4242 back.
		a.board.OEMNumber = 4242;
		a.board.hardware.FPGA.WEP();
		nsNorriRix.nsHardware.SupportHW.EEPROM_24xx64 e = a.board.hardware.userEEPROM;
		e.Data[8188] = 0x10; e.Data[8189] = 0x04; e.Data[8191] = 0x01;	// feature map: DefaultPLL (200 MHz), PLL10; its stamp
		e.write_page(8176);
		// Reopening reads the EEPROMs again, so the stamped feature map now sets the base rate to
		// 200 MHz.
		a = Open(2121);
		Assert.Equal(4242, a.OEMNumber);
		Assert.True(a.board.hardware.Features.ValidFearuteMap);
		Assert.Equal(200, a.GetCapabilities.SampleRates[0].MHz);
		e = a.board.hardware.userEEPROM;
		e.Data[8189] = 0x08;	// PLL15 only
		e.write_page(8176);
		// With only PLL15 in the map, opening at the default rate fails.
		Assert.Contains("does not support a 200 MHz PLL", Assert.Throws<nsNorriRix.nsHardware.exHardware>(() => Open(2121)).Message);
		// The hardware-level AL212 is opened with Force_250MHz, which succeeds where Open throws,
		// so the map can be cleared; later tests open 2121 expecting 250 MHz.
		e = new nsNorriRix.nsHardware.nsAL212.AL212(Boards.Index(2121), nsNorriRix.nsHardware.nsAL212.eBaseRate_AL212.Force_250MHz).hardware.userEEPROM;
		e.Data[8191] = 0;	// no map again, for the other tests
		e.write_page(8176);
		Assert.Equal(250, Open(2121).GetCapabilities.SampleRates[0].MHz);
	}

	[Fact]	// AL.NET.config in the working folder names the image, else the embedded one loads
	public void FpgaImageComesFromTheFileThatALNetConfigNames()
	{
		string dir = Path.Combine(Path.GetTempPath(), "x200-config-" + Guid.NewGuid()), cwd = Environment.CurrentDirectory;
		Directory.CreateDirectory(dir);
		// RBFPath points both image keys at the temporary folder, so the files are looked up there
		// by full path.
		File.WriteAllText(Path.Combine(dir, "AL.NET.config"), "<configuration><ALN_Hardware><add key=\"AL212_RBFFileName\" value=\"x.rbf\"/>" +
			"<add key=\"AL8xGT_10_RBFFileName\" value=\"y.rbf\"/>" +
			"<add key=\"RBFPath\" value=\"" + dir + "\"/></ALN_Hardware></configuration>");
		try
		{
			// CurrentDirectory is process-wide, so the finally block restores it before deleting
			// the folder.
			Environment.CurrentDirectory = dir;
			// While x.rbf is missing, opening throws exRBFFile and the message names the full path
			// it tried.
			Assert.Contains(Path.Combine(dir, "x.rbf"), Assert.Throws<nsNorriRix.nsHardware.exRBFFile>(() => Open(2120)).Message);
			// Two 0xFF bytes are enough for the board to open with this image.
			File.WriteAllBytes(Path.Combine(dir, "x.rbf"), new byte[] { 0xFF, 0xFF });
			Assert.Equal(2120, Open(2120).SerialNumber);
			// The AL8xGT key is resolved the same way: missing file throws, and a written file
			// lets the board open.
			Assert.Contains(Path.Combine(dir, "y.rbf"), Assert.Throws<nsNorriRix.nsHardware.exRBFFile>(() => new AL8xGT(Boards.Index(8003), 2)).Message);
			File.WriteAllBytes(Path.Combine(dir, "y.rbf"), new byte[] { 0xFF, 0xFF });
			Assert.Equal(8003, new AL8xGT(Boards.Index(8003), 2).SerialNumber);
		}
		finally { Environment.CurrentDirectory = cwd; Directory.Delete(dir, true); }
	}

	[Fact]	// the AL212 tab as AcqMultiControl builds it
	public void X200TabEditsTheParametersDrawsATgcProfileAndShowsTheWaveform()
	{
		AL212 a = Open(2120);
		Acqx200BoardControl tab = new Acqx200BoardControl();
		tab.Size = new System.Drawing.Size(776, 746);
		// The board wrapper is created by reflection from the assembly that holds IBoard, with the
		// AL212 passed to its constructor.
		tab.Board = (IBoard)Activator.CreateInstance(typeof(IBoard).Assembly.GetType("zaltaRel.ALx200Board"), a);
		Form form = new Form { Controls = { tab } };
		// The form is shown so the tab's controls get handles and handle events as they do in the
		// panel.
		form.Show();
		try
		{
			ALx200AcqControl acq = (ALx200AcqControl)tab.AcqControl;
			Assert.Equal("AL12250 2120", acq.gbBorder.Text);
			acq.nInputRangeA.Value = 500;
			Assert.Equal(500, tab.AcqParams.ChanParams[0].InputRange.mV);
			// Clicking Profile opens the profile form modally and blocks this thread; a WinForms
			// timer keeps ticking inside that modal loop, so its Tick edits the form and closes
			// it.
			Timer t = new Timer { Interval = 50, Enabled = true };
			t.Tick += delegate
			{
				TGCProfileForm p = Application.OpenForms.OfType<TGCProfileForm>().FirstOrDefault(x => x.Visible);
				if (p == null) return;
				// The timer is disposed on the first tick that finds the form, so the edits happen
				// once.
				t.Dispose();
				((CheckBox)p.Controls["cbEnable1"]).Checked = ((CheckBox)p.Controls["cbEnable2"]).Checked = true;
				((NumericUpDown)p.Controls["nTime2"]).Value = 0.5m;
				((NumericUpDown)p.Controls["nGain2"]).Value = 1500;
				p.Close();
			};
			((Button)acq.Controls.Find("bProfile", true)[0]).PerformClick();
			acq.cbUseProfile.Checked = true;
			acq.cbTGCEnable.Checked = true;
			Voltage[] gains = tab.AcqParams.ChanParams[0].TGC.GainProfile;
			Assert.Equal(21, gains.Length);	// 0.1 us to 0.5 us in 20 ns steps
			// The profile runs linearly from the 500 mV input range to 1500 mV over 20 steps, 50
			// mV each, so gains[1] is 550.
			Assert.Equal(new[] { 500.0, 550.0, 1500.0 }, new[] { gains[0].mV, gains[1].mV, gains[20].mV });
			tab.CollectAndDisplay();
			// The collection writes the profile's last point, 1500 mV, to the TGC table.
			Assert.Equal(16383 - a.board.CalcInputRange(false, false, 1500), (int)(a.board.hardware.FPGA.TGCAPVALUE >> 2 & 0x3FFF));
			short[] wf = tab.GateControl.GetWaveform(0).WaveformData;
			AssertSamples(wf.Length, i => wf[i], 1500);
			acq.cbUseProfile.Checked = false;
			// With the profile off, changing the range rebuilds the linear profile from the new
			// range.
			acq.nInputRangeA.Value = 1000;                              // the linear profile starts at the new range
			Assert.Equal(1000.0, tab.AcqParams.ChanParams[0].TGC.GainProfile[0].mV);
		}
		finally { form.Close(); }
	}
}
