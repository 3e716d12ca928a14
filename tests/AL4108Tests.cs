/*
 * Exercises the AL4108 family through the nsAPI classes and the zaltaRel tabs. Most tests open a
 * fresh AL4108 or AL4108_LG on the Plain or LG board index. Params gives each acquisition an
 * absolute gate and a software gate G1, and AssertSampleFile checks a channel's waveform against
 * Boards.Sample. The user EEPROM test puts the customer number back once it is done. The TGC test
 * only changes the calibration byte in the in-memory EEPROM image.
 */
using System;
using System.Linq;
using nsNorriRix.nsAPI;
using hw = nsNorriRix.nsHardware;
using zaltaRel;
using Xunit;

// The 4108 family (AL4108 and its one-, two-channel and C hardware, AL4108_LG) on the board
// stand-in: boards 41080 (plain) and 41081 (subsystem 1, linear gates in its feature map), whose
// inputs see wave8.txt on every channel.
public class AL4108Tests
{
	/// <summary>
	/// Both indices are looked up once, from their serial numbers, when the class is first used.
	/// </summary>
	static readonly int Plain = Boards.Index(41080), LG = Boards.Index(41081);

	/// <summary>
	/// This returns the same object it is given, so callers can chain it. The
	/// LinearGatesOfTheLGBoard test ignores the return value and relies on the gates being added in
	/// place.
	/// </summary>
	static AcqParams_AL4108 Params(AcqParams_AL4108 ap)
	{
		ap.AddGate("ABS", new Time(0.0), new Time(4.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		// G1 spans 0.5 to 1.0 us with a small threshold, so it finds peaks in the input for the
		// peak checks below.
		ap.AddGate("G1", new Time(0.5), new Time(1.0), 0.01, "ABS", eEdgeMode.Rising, 0, false);
		return ap;
	}

	// the channel's waveform from sample skip on holds the sample file's first n samples
	static void AssertSampleFile(AcqResult r, int channel, int skip, int n)
	{
		// Sample i of the file is compared with waveform sample skip + i. For example, skip 2
		// means waveform index 2 must hold the file's first sample.
		for (int i = 0; i < n; i++)
			Assert.Equal(Boards.Sample(i, 100), r.GetWaveformSByte(channel, skip + i));
	}

	[Fact]
	public void DriverFindsAndOpensThe4108s()
	{
		Assert.Equal(new[] { eBoardType.AL4108, eBoardType.AL4108 }, new[] { Boards.Driver.boards[Plain].BoardType, Boards.Driver.boards[LG].BoardType });
		AL4108 a = new AL4108(Plain);
		AL4108_LG lg = new AL4108_LG(LG);
		Assert.Equal(new object[] { "AL4108", 41080, 0 }, new object[] { a.BoardType, a.SerialNumber, a.subSystemID });
		Assert.Equal(new object[] { "AL4108_LG", 41081, 1 }, new object[] { lg.BoardType, lg.SerialNumber, lg.subSystemID });
		Assert.Equal(4, a.GetCapabilities.Channels.Length);
		Assert.Contains("Serial Number : 41080", a.Diagnostics);
		Assert.DoesNotContain("UNLOCKED", a.Diagnostics);            // the PLL locked at open
		Assert.Contains("-12V Bus supply", a.DiagnosticsBurnin);
		Assert.Equal(new[] { 12.0, -12.0, 5.0 }, new[] { 0, 1, 2 }.Select(k => Math.Round(a.board.hardware.ReadTestAD(k), 1)));
		Assert.Contains("<PDT> 000:", a.DumpFPGARegs);
		Assert.Throws<hw.exHardware>(() => a.board.hardware.ReadTestAD(16));
		// the plain board's feature map has no linear gates
		Assert.Contains("LinearGates", Assert.ThrowsAny<Exception>(() => new AL4108_LG(Plain)).Message);
	}

	[Fact]
	public void CollectAcquisitionGivesEveryChannelTheInputWithSoftwareGates()
	{
		AcqParams_AL4108 ap = Params(new AcqParams_AL4108());
		// Two results are averaged, and rs[1] is the second of the two collected.
		ap.NumberOfResultsToAverage = 2;
		AcqResult[] rs = new AL4108(Plain).CollectAcquisition(ap, 2);

		AcqResult r = rs[1];
		Assert.Equal(4, r.Waveforms.Length);
		for (int c = 0; c < 4; c++)
			AssertSampleFile(r, c, 0, 398);
		GateResultElement g = r.GateResults.Single(x => x.Name == "G1");
		sbyte max = sbyte.MinValue;
		// The expected peak comes from scanning channel 0 over the gate's own start and length.
		// The gate's PPA holds that peak in its upper byte, which is why it is shifted right by 8,
		// and TPP must point at a sample of that value.
		for (int i = g.Start; i < g.Start + g.Length; i++)
			max = Math.Max(max, r.GetWaveformSByte(0, i));
		Assert.True(g.PPF);
		Assert.Equal(max, g.PPA >> 8);
		Assert.Equal(max, r.GetWaveformSByte(0, g.TPP));
	}

	[Fact]
	public void StreamingBringsAWholeAcquisitionEveryNthTrigger()
	{
		AcqParams_AL4108 ap = Params(new AcqParams_AL4108());
		ap.AddGate("ABS", new Time(1.0), new Time(2.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		AL4108 a = new AL4108(Plain);
		// With 2 passed here, every second result brings the whole acquisition, as the expected
		// false, true, false, true shows.
		a.StartCollection(ap, 2);
		a.EncTrigMultiShotStart();
		AcqResult[] rs = a.CollectFreeRunning(3).Concat(a.CollectFreeRunning(1)).ToArray();
		a.StopCollection();

		Assert.Equal(new[] { false, true, false, true }, rs.Select(r => r.Waveforms[2].FullWaveform));
		AssertSampleFile(rs[0], 2, 0, 200);
		// the whole acquisition: the window starts 2 samples in
		Assert.Equal(new[] { 202, 2 }, new[] { rs[1].Waveforms[2].NumDataPoints, rs[1].Waveforms[2].FWDExtraSamplesAtStart });
		AssertSampleFile(rs[3], 2, 2, 200);

		// the C hardware arms itself once the PLX's DMA channel runs, and streams frames of 4 channels
		hw.nsAL4108.AL4108_C c = new hw.nsAL4108.AL4108_C(Plain);
		hw.AcqParams_AL4108 hap = new hw.AcqParams_AL4108(c);
		hap.AcqLength = hap.WaveformLength = 100;
		hap.Processing.Enable = false;
		c.StartCollection(hap);
		// Two frames of 404 bytes each are read. Each frame holds 100 samples for 4 interleaved
		// channels (400 bytes) followed by 4 more bytes.
		byte[] data = new byte[2 * 404];
		c.CollectStreamData(data, data.Length, true);
		Assert.Equal(1, c.hardware.FPGA.AENABLE);
		for (int i = 0; i < 100; i++)
			Assert.Equal(Boards.Sample(i, 100), (sbyte)data[404 + 4 * i + 3]);
		// The last 4 bytes of the second frame are compared only in their middle two bytes.
		Assert.Equal(0x444D00, BitConverter.ToInt32(data, 804) & 0xFFFF00);
	}

	[Fact]
	public void TGCProfileGoesToTheFPGAThroughTheChannelsCalibration()
	{
		AL4108 a = new AL4108(Plain);
		// This writes the calibration byte that the next assertions expect to find in the top byte
		// of TGCAPGAIN.
		a.board.hardware.userEEPROM.Data[16 + 6 + 2 * 4] = 50;         // channel A's gain at 100 mV
		AcqParams_AL4108 ap = Params(new AcqParams_AL4108());
		TGC tgc = ap.ChanParams[0].TGC;
		tgc.GainProfile = Enumerable.Repeat(new Voltage(0.1), 6).ToArray();
		tgc.Holdoff = new Time(1.0);
		tgc.GateStart = new Time(2.0);
		a.CollectAcquisition(ap, 1);

		hw.nsAL4108.FPGA_4108 f = a.board.hardware.FPGA;
		Assert.Equal(new object[] { 1, 4, 45, 100u }, new object[] { (int)f.TGCENABLE, (int)f.TGCAPLEN, (int)f.TGCAPH, f.TGCAPTW });
		Assert.Equal(50u, f.TGCAPGAIN >> 24);
		// A profile of 3 points is refused at collection time, while the 6 points above are
		// accepted.
		tgc.GainProfile = new Voltage[3];
		Assert.Contains("at least 4", Assert.Throws<exAPI>(() => a.CollectAcquisition(ap, 1)).Message);
	}

	[Fact]
	public void EncoderThresholdTriggerAndDigitalIOReachTheFPGA()
	{
		AL4108 a = new AL4108(Plain);
		AcqParams_AL4108 ap = Params(new AcqParams_AL4108());
		ap.TrigMode = "Threshold";
		ap.ThresholdTrigger.Source = AcqParams_AL4108.eThresholdTriggerSource.LogicExp1;
		ap.ThresholdTrigger.LogicExp1Enable = true;
		ap.ThresholdTrigger.LogicExp1.Mask_B = true;
		ap.ThresholdTrigger.LogicExp1.Pol_C = false;
		ap.EncTrigger.Mode = EncTrigger.eEncoderMode.StepDirection;
		ap.EncTrigger.Increment = 7;
		ap.EncTrigger.LowerLimitPosition = -20;
		ap.EncTrigger.UpperLimitPosition = 300;
		a.CollectAcquisition(ap, 1);

		hw.nsAL4108.FPGA_4108 f = a.board.hardware.FPGA;
		Assert.Equal(new object[] { 4, 4, 1, 1, 0, 0, 1 }, new object[] { (int)f.TRIGSRC, (int)f.TCRSRC, (int)f.TCRLE1E,
			(int)f.TLE1BMASK, (int)f.TLE1CMASK, (int)f.TLE1CPOL, (int)f.TLE1DPOL });
		Assert.Equal(new object[] { 1, 0, 7, 300, -20 }, new object[] { (int)f.ENCSDMODE, (int)f.ENCCWMODE, (int)f.ENCINC, (int)f.ENCULP, (int)f.ENCLLP });
		f.WriteByte(0x20, 0);
		// Bit 0x40 of register 0x20 is cleared first, so reading it as set afterwards shows that
		// the zero write caused it.
		f.ENCCP = 0;	// a zero position clears the count
		Assert.Equal(0x40, f.ReadByte(0x20) & 0x40);
		// The value is 16 bits wide here, and the direction flags true and false come back as
		// ENCHIDIR 1 and ENCLOWDIR 0.
		a.SetDigitalIO(0x1234, true, false);
		Assert.Equal(new object[] { (ushort)0x1234, 0x1234, 1, 0 }, new object[] { a.GetDigitalIO(0), a.EncData, (int)f.ENCHIDIR, (int)f.ENCLOWDIR });
	}

	[Fact]
	public void SetNumChannelsSwapsToTheOneAndTwoChannelHardware()
	{
		AL4108 a = new AL4108(Plain);
		for (int n = 1; n <= 2; n++)
		{
			// This changes the hardware object under the same AL4108, so capabilities must be read
			// again after each call.
			a.SetNumChannels(n);
			Assert.Equal("AL4108_" + n + "C", a.board.BoardType);
			Capabilities caps = a.GetCapabilities;
			Assert.Equal(n, caps.Channels.Length);
			AcqParams_AL4108 ap = Params(new AcqParams_AL4108());
			ap.SampleRate = caps.SampleRates[0];
			// For n = 1 and 2 the first rate is 400 and 200 MHz, and 1600 and 800 samples are
			// checked.
			Assert.Equal(400 / n, ap.SampleRate.MHz);
			AcqResult r = a.CollectAcquisition(ap, 2)[1];
			Assert.Equal(n, r.Waveforms.Length);
			for (int c = 0; c < n; c++)
				AssertSampleFile(r, c, 0, 1600 / n);
		}
		// Only one or two channels can be chosen here, so 3 throws.
		Assert.Throws<exAPI>(() => a.SetNumChannels(3));
	}

	[Fact]
	public void LinearGatesOfTheLGBoard()
	{
		AcqParams_AL4108_LG ap = new AcqParams_AL4108_LG();
		Params(ap);
		ap.AddGate("L1", new Time(0.5), new Time(1.0), 0.01, "ABS", 1, 5, false);
		ap.AddGate("G2", new Time(0.5), new Time(1.0), 0.01, "ABS", eEdgeMode.Rising, 1, false);
		AL4108_LG lg = new AL4108_LG(LG);
		// hardware results: the linear gate's block follows the gates' in every frame
		GateResultElement[] hwr = lg.CollectAcquisition(ap, 2)[1].GateResults;
		Assert.Contains(hwr, g => g.Name == "L1");
		Assert.Equal(1, hwr.Single(g => g.Name == "G2").Channel);
		// With averaging set to 1, the results are compared field by field. L1, on channel 1, must
		// match G1's start, peak and peak time.
		ap.NumberOfResultsToAverage = 1;
		AcqResult r = lg.CollectAcquisition(ap, 2)[1];
		GateResultElement g1 = r.GateResults.Single(g => g.Name == "G1"), l1 = r.GateResults.Single(g => g.Name == "L1");
		Assert.True(l1.PPF);
		Assert.Equal(new object[] { 1, g1.Start, g1.PPA, g1.TPP }, new object[] { l1.Channel, l1.Start, l1.PPA, l1.TPP });
	}

	[Fact]
	public void UserEEPROMKeepsWhatIsWritten()
	{
		AL4108 a = new AL4108(Plain);
		int customer = a.board.CustomerNumber;
		a.board.CustomerNumber = 4321;
		a.board.hardware.userEEPROM.Write();
		// A new AL4108 reads the EEPROM again, so this shows that the write reached the board
		// rather than only the cached value.
		Assert.Equal(4321, new AL4108(Plain).board.CustomerNumber);
		a.board.CustomerNumber = customer;
		// The original number is written back so that later tests see an unchanged EEPROM.
		a.board.hardware.userEEPROM.Write();
	}

	[Fact]
	public void TabShowsTheInputOfTheStandInBoard()
	{
		// as AcqMultiControl does: the tab over an AL4108Board over the board
		Type t = typeof(AcqMultiControl).Assembly.GetType("zaltaRel.AL4108Board");
		// AL4108Board is created by reflection from its type name in the zaltaRel assembly, then
		// wrapped by the tab.
		IBoard b = (IBoard)Activator.CreateInstance(t, new AL4108(Plain));
		using (Acq4108BoardControl tab = new Acq4108BoardControl())
		{
			tab.Board = b;
			Assert.Equal("AL4108 SN:41080", tab.MyName);
			Assert.IsType<AL4108AcqControl>(tab.AcqControl);
			tab.CollectAndDisplay();
			ALWaveform wf = tab.GateControl.GetWaveform(0);
			Assert.Equal(1000, wf.WaveformData.Length);                // the Absolute gate: 10 us
			for (int i = 0; i < 1000; i++)
				Assert.Equal(Boards.Sample(i, 100), wf.WaveformData[i] >> 8);
		}
	}

	[Fact]
	public void TGCProfileFormInterpolatesBetweenItsEnabledPoints()
	{
		TGC4108ProfileForm f = new TGC4108ProfileForm();
		f.FromXML("<TGCProfile><add key='enable0' value='True'/><add key='enable1' value='True'/><add key='enable2' value='True'/>"
			+ "<add key='gain0' value='100'/><add key='gain2' value='300'/></TGCProfile>");
		// points at 0.1, 0.2 and 0.3 us (the form's defaults) of 100, 500 and 300 mV, in 20 ns steps
		Assert.Equal(new[] { 100m, 180, 260, 340, 420, 500, 460, 420, 380, 340, 300 }, f.Profile);
		Assert.Equal(new object[] { 0.1m, 0.2m, 300m }, new object[] { f.StartTime, f.ProfileLength, f.EndGain });
	}
}
