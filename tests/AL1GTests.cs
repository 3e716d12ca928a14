using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware.SupportHW;
using exHardware = nsNorriRix.nsHardware.exHardware;
using eReference = nsNorriRix.nsHardware.eReference;
using FPGA_81G_LG = nsNorriRix.nsHardware.nsAL81G_LG.FPGA_81G_LG;
using zaltaRel;
using Xunit;

// The 81G family (AL1G, AL1G_D, AL500, AL81G_LG) on the board stand-in, through nsAPI as a caller
// joins it: the boards of Boards with serials 1001 (AL1G), 1004 (AL1G4 with linear gates) and 5001 (AL500).
public class AL1GTests
{
	static readonly Dictionary<string, AL1G> open = new Dictionary<string, AL1G>();

	/// <summary>The board with this serial number opened as this nsAPI class, once for all tests.</summary>
	static AL1G Board(string kind, int serial)
	{
		if (!open.ContainsKey(kind))
			open[kind] = (AL1G)Activator.CreateInstance(typeof(IALAPI).Assembly.GetType("nsNorriRix.nsAPI." + kind), Boards.Index(serial));
		return open[kind];
	}

	static T Params<T>(T ap, double MHz) where T : AcqParams_AL1G
	{
		ap.SampleRate = new Frequency(MHz);
		ap.AddGate("ABS", new Time(0.0), new Time(2.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		return ap;
	}

	[Fact]
	public void DriverReportsTheKinds()
	{
		Assert.Equal(new[] { eBoardType.AL1G, eBoardType.AL1G, eBoardType.AL500 },
			new[] { 1001, 1004, 5001 }.Select(s => Boards.Driver.boards[Boards.Index(s)].BoardType).ToArray());
	}

	[Theory]
	[InlineData("AL1G", 1001, "AL81G", 258)]
	[InlineData("AL1G_D", 1001, "AL81G", 258)]
	[InlineData("AL500", 5001, "AL500", 255)]
	[InlineData("AL81G_LG", 1004, "AL81G_LG", 258)]
	public void OpensWithIdentityCapabilitiesAndDiagnostics(string kind, int serial, string type, int rates)
	{
		AL1G a = Board(kind, serial);
		Assert.Equal(type, a.BoardType);
		Assert.Equal(serial, a.SerialNumber);
		Assert.Equal(rates, a.GetCapabilities.SampleRates.Length);
		Assert.All(a.GetCapabilities.SampleRates, f => Assert.True(f.MHz > 0));
		Assert.Equal(27.0, a.Temperature);	// the test A/D reads 0 on channel 15
		Assert.Contains("Serial Number : " + serial, a.Diagnostics);
		Assert.Equal(kind == "AL81G_LG", a.Diagnostics.Contains("Linear Gates"));
		Assert.Matches(@"0F0: (\w\w (- )?){12}0D ", a.DumpFPGARegs);	// FCC: the FPGA took its image
	}

	[Fact]	// each class opens only its own kind of board
	public void ClassesRefuseOtherBoards()
	{
		Assert.Contains("AL1G", Assert.Throws<exHardware>(() => new AL1G(Boards.Index(5001))).Message);
		Assert.Contains("AL500", Assert.Throws<exHardware>(() => new AL500(Boards.Index(1001))).Message);
		Assert.Contains("LinearGates", Assert.Throws<exHardware>(() => new AL81G_LG(Boards.Index(1001))).Message);
	}

	[Fact]
	public void CollectAcquisitionReturnsTheWaveformWithSoftwareGateResults()
	{
		AcqParams_AL1G ap = Params(new AcqParams_AL1G(), 1000.0);
		ap.NumberOfResultsToAverage = 1;
		ap.AddGate("G", new Time(0.0), new Time(0.1), 0.1, "ABS", eEdgeMode.Rising, 0, false);
		AcqResult[] rs = Board("AL1G", 1001).CollectAcquisition(ap, 2);
		Assert.Equal(2, rs.Length);
		for (int i = 0; i < 2000; i++)
			Assert.Equal(Boards.Sample(i, 100), rs[1].GetWaveformSByte(0, i));
		GateResultElement g = rs[1].GateResults.Single(x => x.Name == "G");
		Assert.True(g.PPF && g.NPF);
		Assert.Equal(new[] { 95 * 256 + 128, -88 * 256 + 128 }, new int[] { g.PPA, g.NPA });	// the first period's peaks
	}

	[Fact]
	public void StreamsWithFullWaveformDownloads()
	{
		AL1G a = Board("AL500", 5001);
		a.StartCollection(Params(new AcqParams_AL500(), 500.0), 3);
		AcqResult[] rs = a.CollectFreeRunning(2).Concat(a.CollectFreeRunning(2)).Concat(a.CollectFreeRunning(2)).ToArray();
		a.StopCollection();
		Assert.Equal(6u, a.TriggerCount);
		Assert.Equal(new[] { false, false, true, false, false, true }, rs.Select(r => r.Waveforms[0].FullWaveform));
		for (int i = 0; i < 1000; i++)
		{
			Assert.Equal(Boards.Sample(i, 100), rs[4].GetWaveformSByte(0, i));
			Assert.Equal(Boards.Sample(i, 100), rs[5].GetWaveformSByte(0, i + 2));	// the acquisition starts 2 samples earlier
		}

		AcqParams_AL500 fp = Params(new AcqParams_AL500(), 500.0);
		fp.ApplyWaveFormFIRFilter = true;
		fp.WaveFormFIRFilter = new[] { 0.5, 0.5 };	// each sample becomes the mean of it and the one before
		a.StartCollection(fp, 0);
		AcqResult f = a.CollectFreeRunning(1)[0];
		a.StopCollection();
		for (int i = 1; i < 1000; i++)
			Assert.Equal((int)Math.Round((Boards.Sample(i - 1, 100) + Boards.Sample(i, 100)) / 2.0), f.GetWaveformSByte(0, i));
	}

	[Fact]
	public void EncoderSettingsAndDigitalIOReachTheBoard()
	{
		AL1G a = Board("AL1G", 1001);
		AcqParams_AL1G ap = Params(new AcqParams_AL1G(), 100.0);
		ap.EncTrigger.Mode = EncTrigger.eEncoderMode.CWCCW;
		ap.EncTrigger.Increment = 4;
		ap.EncTrigger.LowerLimitPosition = -10;
		ap.EncTrigger.UpperLimitPosition = 900;
		ap.EncTrigger.DigitalIO = 0x5A;
		ap.EncTrigger.DigitalIO_Dir1 = true;
		a.CollectAcquisition(ap, 1);
		nsNorriRix.nsHardware.nsAL1G.FPGA_1G f = a.board.hardware.FPGA;
		Assert.Equal(new long[] { 4, -10, 900, 1, 1, 1 }, new long[] { f.ENCINC, (int)f.ENCLLP, f.ENCULP, f.ENCSDMODE, f.ENCCWMODE, f.ENCHIDIR });
		Assert.Equal(0x5A, a.EncData);
		f.WriteByte(0x20, 0);
		f.ENCCP = 0;	// a zero position clears the count
		Assert.Equal(0x40, f.ReadByte(0x20) & 0x40);
		a.SetDigitalIO(0xC3, false, true);
		Assert.Equal(0xC3, a.GetDigitalIO(0));
		Assert.Equal(new byte[] { 0, 1 }, new[] { f.ENCHIDIR, f.ENCLOWDIR });
	}

	[Fact]	// the linear gate of AL81G_LG reaches its hardware setup, and its result comes back
	public void LinearGateReachesTheHardwareSetup()
	{
		AL1G a = Board("AL81G_LG", 1004);
		AcqParams_AL81G_LG ap = Params(new AcqParams_AL81G_LG(), 100.0);
		ap.AddGate("F", new Time(0.0), new Time(1.0), 0.25, "ABS", eEdgeMode.Rising, 0, false);
		ap.AddGate("L", new Time(0.5), new Time(2.0), 0.5, "F", 0, 7, true);
		AcqResult[] rs = a.CollectAcquisition(ap, 2);	// the second frame is found after the first's linear gate result
		GateResultElement l = rs[1].GateResults.Single(g => g.Name == "L");
		Assert.Equal(new[] { 200, 16384 }, new[] { l.Length, l.Threshold });	// 2 us at 100 MHz, half of full scale
		FPGA_81G_LG f = (FPGA_81G_LG)a.board.hardware.FPGA;
		Assert.Equal(1, f.LG_ENCLOGIC);
		Assert.Equal((byte)eReference.FSF1, f.GPRS7);	// the peak detector after the NGPR = 7 others follows F
	}

	[Fact]
	public void EepromsKeepWhatIsWritten()
	{
		nsNorriRix.nsHardware.nsAL1G.AL1G hw = Board("AL1G_D", 1001).board;
		hw.CustomerNumber = 0x1234;
		hw.hardware.userEEPROM.Write();
		hw.OEMNumber = 77;
		hw.hardware.FPGA.WEP();
		Assert.Equal(hw.hardware.userEEPROM.Data, new EEPROM_93CS56(hw.hardware.FPGA).Data);
		Assert.Equal(new byte[] { 0x34, 0x12 }, hw.hardware.userEEPROM.Data.Skip(13).Take(2));
		PCIBus bus = new PCIBus(Boards.Index(1001), false);
		Assert.Equal(77, bus.OEMNumber);
		bus.Dispose();
	}

	[Fact]	// the AL1G tab as AcqMultiControl builds it
	public void TabEditsTheParametersAndShowsTheWaveform()
	{
		AL1G a = Board("AL1G", 1001);
		Acq81GBoardControl tab = new Acq81GBoardControl();
		tab.Size = new System.Drawing.Size(760, 632);
		tab.Board = (IBoard)Activator.CreateInstance(typeof(IBoard).Assembly.GetType("zaltaRel.AL81GBoard"), a);
		Form form = new Form();
		form.Controls.Add(tab);
		form.Show();
		try
		{
			AL81GAcqControl acq = (AL81GAcqControl)tab.AcqControl;
			Assert.Equal("AL81G 1001", acq.gbBorder.Text);
			acq.cbSampRate.SelectedIndex = 3;
			acq.cbInputRange.SelectedIndex = 1;
			Assert.Equal(new[] { 500.0, 500.0 }, new[] { tab.AcqParams.SampleRate.MHz, tab.AcqParams.ChanParams[0].InputRange.mV });
			tab.CollectAndDisplay();
			short[] wf = tab.GateControl.GetWaveform(0).WaveformData;
			Assert.Equal(5000, wf.Length);	// the Absolute gate: 10 us
			for (int i = 0; i < 2000; i++)
				Assert.Equal(Boards.Sample(i, 100) << 8, wf[i]);
		}
		finally { form.Close(); }
	}
}
