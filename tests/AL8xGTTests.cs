using System;
using System.Linq;
using nsNorriRix.nsAPI;
using hw = nsNorriRix.nsHardware;
using Xunit;

// The 8xGT family (AL8xGT, AL8xGT_RTG) on the board stand-in: boards 8003 (1.5 GHz style, feature
// map with interleave, dual channel and both PLLs), 8005 (0.5 GHz style, no feature map) and 8010
// (the unsupported 1 GHz style), whose inputs see wave8.txt on both channels, and 8004 (1.5 GHz
// style) whose inputs see cal8.txt, a calibration sine.
public class AL8xGTTests
{
	static readonly int GT3 = Boards.Index(8003), GT05 = Boards.Index(8005), D1000 = Boards.Index(8010), CAL = Boards.Index(8004);

	static AcqParams_AL8xGT Params(AcqParams_AL8xGT ap)
	{
		ap.AddGate("ABS", new Time(0.0), new Time(0.4), 0, "ABS", eEdgeMode.Rising, 0, false);
		ap.AddGate("G1", new Time(0.01), new Time(0.05), 0.01, "ABS", eEdgeMode.Rising, 0, false);
		return ap;
	}

	// the channel's waveform holds the sample file's first n samples
	static void AssertSampleFile(AcqResult r, int channel, int n)
	{
		for (int i = 0; i < n; i++)
			Assert.Equal(Boards.Sample(i, 100), r.GetWaveformSByte(channel, i));
	}

	[Fact]
	public void DriverFindsAndOpensThe8xGTs()
	{
		Assert.Equal(new[] { eBoardType.AL8xGT3, eBoardType.AL8xGT05A }, new[] { Boards.Driver.boards[GT3].BoardType, Boards.Driver.boards[GT05].BoardType });
		AL8xGT a = new AL8xGT(GT3, 2, true);
		Assert.Equal(new object[] { "AL8xGT", 8003, 3 }, new object[] { a.BoardType, a.SerialNumber, a.subSystemID });
		Assert.Equal(2, a.GetCapabilities.Channels.Length);
		Assert.Contains("PLL Speed     : 1.5 GHz", a.Diagnostics);
		Assert.DoesNotContain("UNLOCKED", a.Diagnostics);           // the memory and receive PLLs locked at open
		Assert.Contains("Memory Size   : 536,870,912", a.Diagnostics); // two 256 MB modules from their SPD EEPROMs
		Assert.Contains("0F0: ", a.DumpFPGARegs);
		AL8xGT b = new AL8xGT(GT05, 1);
		Assert.Equal(new object[] { 1, 8005 }, new object[] { b.GetCapabilities.Channels.Length, b.SerialNumber });
		Assert.Contains("Unsupported Board Type", Assert.ThrowsAny<Exception>(() => new AL8xGT(D1000, 1)).Message);
		AL8xGT_RTG rtg = new AL8xGT_RTG(GT3, 1, false);
		Assert.Equal(new object[] { "AL8xGT RTG", 8003 }, new object[] { rtg.BoardType, rtg.SerialNumber });
	}

	[Fact]
	public void CollectAcquisitionGivesBothChannelsTheInputWithSoftwareGates()
	{
		AcqParams_AL8xGT ap = Params(new AcqParams_AL8xGT());
		ap.NumberOfResultsToAverage = 1;
		AcqResult[] rs = new AL8xGT(GT3, 2).CollectAcquisition(ap, 2);
		Assert.Equal(2, rs.Length);
		AssertSampleFile(rs[1], 0, 38);
		AssertSampleFile(rs[1], 1, 38);
		GateResultElement g = rs[1].GateResults.Single(x => x.Name == "G1");
		Assert.True(g.PPF);
		Assert.Equal(Enumerable.Range(g.Start, g.Length).Max(i => Boards.Sample(i, 100)), g.PPA >> 8);
		ap.TriggerMode = AcqParams.eTriggerMode.InternalRepRate;     // the board's own repetition rate
		AssertSampleFile(new AL8xGT(GT3, 2).CollectAcquisition(ap, 1)[0], 1, 38);
	}

	[Fact]
	public void StreamingPullsFramesAsTheyCome()
	{
		AL8xGT a = new AL8xGT(GT3, 2);
		hw.AcqParams_AL8xGT hwap = a.StartCollectionWithHWAP(Params(new AcqParams_AL8xGT()), 0);
		byte[] raw = a.CollectFreeRunningRawData(2);                  // two frames as the board sends them
		AcqResult[] r = a.CollectFreeRunning(3);
		hw.Result[] h = a.CollectFreeRunningHW(3);
		a.StopCollection();
		Assert.Equal(new[] { 3, 3 }, new[] { r.Length, h.Length });
		AssertSampleFile(r[2], 1, 38);
		Assert.Equal(0x447B00, h[2].Status & 0xFFFF00);
		Assert.Equal(Boards.Sample(5, 100), (sbyte)h[2].Waveforms[0].Data[5]);
		int frame = raw.Length / 2, wl = (hwap.WaveformLength * 2 + 3) / 4 * 4;
		for (int t = 0; t < 2; t++)
		{
			Assert.Equal(0x447B00, BitConverter.ToInt32(raw, t * frame + wl) & 0xFFFF00);
			Assert.Equal(Boards.Sample(5, 100), (sbyte)raw[t * frame + 2 * 5 + 1]); // channel B's sample 5
		}

		AcqParams_AL8xGT full = new AcqParams_AL8xGT();                // a gate reaching past the window
		full.AddGate("ABS", new Time(0.0), new Time(0.4), 0, "ABS", eEdgeMode.Rising, 0, false);
		full.AddGate("G1", new Time(0.0), new Time(0.6), 0.01, "ABS", eEdgeMode.Rising, 0, false);
		a.StartCollection(full, 2);                                  // every second trigger the whole acquisition
		r = a.CollectFreeRunning(4);
		a.StopCollection();
		Assert.Equal(new[] { false, true, false, true }, r.Select(x => x.Waveforms[0].FullWaveform));
		Assert.Equal(a.FullWFDownloadLength, r[3].Waveforms[1].NumDataPoints);
		AssertSampleFile(r[2], 1, 38);
		for (int i = 0; i < 38; i++)
			Assert.Equal(Boards.Sample(i, 100), r[3].GetWaveformSByte(1, r[3].Waveforms[1].FWDExtraSamplesAtStart + i));
		a.StartCollection(full, 2);                                  // one trigger at a time: each result as long as its data
		int[] n = Enumerable.Range(0, 3).Select(i => a.CollectFreeRunning(1)[0].Waveforms[1].NumDataPoints).ToArray();
		a.StopCollection();
		Assert.Equal(new[] { r[2].Waveforms[1].NumDataPoints, a.FullWFDownloadLength, r[2].Waveforms[1].NumDataPoints }, n);
	}

	[Fact]
	public void HardwareAveragingAndRTGResults()
	{
		AcqParams_AL8xGT ap = Params(new AcqParams_AL8xGT());
		ap.AveragingMode = AcqParams.eAveragingMode.Hardware;
		ap.NumberOfResultsToAverage = 4;
		AcqResult[] rs = new AL8xGT(GT3, 2).CollectAcquisition(ap, 2);
		Assert.Equal(2, rs.Length);
		AssertSampleFile(rs[1], 0, 38);                               // the average of four equal frames
		GateResultElement g = rs[1].GateResults.Single(x => x.Name == "G1"); // peak detected on the average
		Assert.True(g.PPF);
		Assert.Equal(Enumerable.Range(1, 5).Max(i => Boards.Sample(i, 100)), g.PPA >> 8); // G1's samples 1 to 5

		AcqParams_AL8xGT_RTG rp = (AcqParams_AL8xGT_RTG)Params(new AcqParams_AL8xGT_RTG());
		rp.AddGate("R1", new Time(0.01), new Time(0.05), 0.01, "ABS", 0, 0.5, 0.5, 0.5);
		rp.AddGate("R2", new Time(0.1), new Time(0.05), 0.01, "ABS", 0, 0.5, 0.5, 0.5);
		rp.AveragingMode = AcqParams.eAveragingMode.Hardware;
		rp.NumberOfResultsToAverage = 2;
		AL8xGT_RTG rtg = new AL8xGT_RTG(GT3, 1, false);
		AcqResult[] rr = rtg.CollectAcquisition(rp, 2);
		AssertSampleFile(rr[1], 0, 38);
		RTGGateResult[] rgs = ((AcqResult_RTG)rr[1]).RTGGateResults;
		Assert.Equal(new object[] { "R1", "R2", 5 }, new object[] { rgs[0].Name, rgs[1].Name, rgs[0].Length }); // the RTG gates asked for
		foreach (RTGGateResult rg in rgs)
		{
			Assert.True(rg.APF);
			Assert.Equal(Boards.Sample(rg.TOFAP, 100), rg.APA >> 8);  // its peak: the input at the peak's time
		}
		AssertSampleFile(rtg.CollectAcquisition(rp, 1)[0], 0, 38);
	}

	[Fact]
	public void ClockSourceIDLedAndProfileRegister()
	{
		AL8xGT a = new AL8xGT(GT3, 2);
		a.UseExternal10MHz();
		Assert.True(a.PLLLocked);
		Assert.Contains("Clock Type    : External", a.board.Diagnostics);
		a.UseInternalClock();
		Assert.Contains("Clock Type    : Internal", a.board.Diagnostics);
		Assert.Contains("500 KHz", Assert.Throws<hw.exHardware>(() => a.UseExternalClock(new Frequency(10.25))).Message);
		a.SetIDLed();
		Assert.Equal(hw.nsAL8xGT.LedColors.Green, a.board.hardware.FPGA.LED1);
		a.ClearIDLed();
		Assert.Equal(hw.nsAL8xGT.LedColors.Black, a.board.hardware.FPGA.LED1);
		a.SetProfileRegister(hw.nsAL8xGT.eProfileRegister.APIDone);
		Assert.Equal((byte)hw.nsAL8xGT.eProfileRegister.APIDone, a.board.hardware.FPGA.PROFILE);
		a.board.hardware.FPGA.WriteByte(209, 0x10);	// B's trigger lock; A's is unlocked
		Assert.Equal(new[] { 0, 1 }, new int[] { a.board.hardware.FPGA.ATRIGLOCK, a.board.hardware.FPGA.BTRIGLOCK });
	}

	[Fact]
	public void MonitorsEepromsAndCalibrationPhase()
	{
		AL8xGT a = new AL8xGT(GT3, 2);
		string d = a.Diagnostics;
		Assert.Contains("FPGA Temperature : 45 deg C", d);            // the ADM1032s on both I2C buses
		Assert.Contains("Brd  Temperature : 35 deg C", d);
		Assert.Contains("+5 Volts bus Supply   4.99 Volts", d);       // the ADS7830 test A/Ds
		Assert.Contains("Dual Channel", d);                          // the feature map of the user EEPROM
		Assert.Contains("TDC Init      : False", d);                  // the stand-in measures no TDC range
		a.board.DiagFunction(7);                                     // and answers again
		Assert.Equal(hw.nsAL8xGT.LedColors.Green, a.board.hardware.FPGA.LED1);
		Assert.DoesNotContain("Dual Channel", new AL8xGT(GT05, 1).Diagnostics);

		hw.SupportHW.EEPROM_24xx64 rom = a.board.hardware.userEEPROM;
		rom.Data[12] = 7;                                            // customer number
		rom.Write();
		Assert.Equal(7, new hw.SupportHW.EEPROM_24xx64(a.board.hardware.FPGA.i2c_1).Data[12]);
		rom.Data[12] = 0;
		rom.Write();

		Assert.Equal(0.0, a.board.ReturnPhase());                    // both channels see the same input
	}

	[Fact]
	public void CalibrationKeptInEeprom()
	{
		hw.nsAL8xGT.AL8xGT b = new AL8xGT(CAL, 2).board;
		b.Adjustoffsets("A_FINEOFFSET", "B_FINEOFFSET");
		ushort offset = b.hardware.dacs["A_FINEOFFSET"];
		Assert.InRange(offset, 2049, 2400);                           // the input's baseline is 2 codes low
		Assert.Equal(offset, b.hardware.dacs["B_FINEOFFSET"]);
		hw.nsAL8xGT.AL8xGT h = new AL8xGT(GT3, 2).board;
		h.Adjustoffsets("A_FINEOFFSET", "B_FINEOFFSET");
		Assert.InRange(h.hardware.dacs["A_FINEOFFSET"], 1900, 2039);    // wave8's baseline is a little high
		b.AdjustGain();
		ushort gain = b.hardware.dacs["A_FINEGAIN"];
		Assert.InRange(gain, 2049, 2400);                             // its sine a little under full scale
		b.Calibrate();
		Assert.Equal(0.0, b.ReturnPhase());

		hw.nsAL8xGT.Calibration_Data cal = b.hardware.cal;
		Assert.True(cal.DefaultedCalibration);
		cal.ChanA[0] = new hw.nsAL8xGT.Calibration(gain, 8, 1227, offset);
		Array.Copy(cal.ToEEPROMArray(), b.hardware.userEEPROM.Data, 8192);
		b.hardware.userEEPROM.Write();
		cal = new AL8xGT(CAL, 2).board.hardware.cal;
		Assert.False(cal.DefaultedCalibration);
		Assert.Equal(new object[] { 8004, gain, offset }, new object[] { cal.serialNumber, cal.ChanA[0].Gain, cal.ChanA[0].AD_Offset });
	}

	[Fact]
	public void RTGDmaIntoACallersBuffer()
	{
		AL8xGT_RTG rtg = new AL8xGT_RTG(GT3, 1, false);
		hw.AcqParams_AL8xGT hwap = rtg.StartCollectionWithHWAP(Params(new AcqParams_AL8xGT_RTG()), 0);
		int size = rtg.DMASize(hwap, 2);
		IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
		try
		{
			// the caller's pointer, as an unsafe caller passes it
			typeof(AL8xGT_RTG).GetMethod("PerformDMAIntoUserBuffer").Invoke(rtg, new object[] { buf, size, true });
			byte[] data = new byte[size];
			System.Runtime.InteropServices.Marshal.Copy(buf, data, 0, size);
			rtg.StopCollection();
			int frame = size / 2, wl = (hwap.WaveformLength + 3) / 4 * 4;
			for (int t = 0; t < 2; t++)
			{
				Assert.Equal(0x447B00, BitConverter.ToInt32(data, t * frame + wl) & 0xFFFF00);
				Assert.Equal(Boards.Sample(7, 100), (sbyte)data[t * frame + 7]);
			}
		}
		finally { System.Runtime.InteropServices.Marshal.FreeHGlobal(buf); }
	}

	[Fact]
	public void BoardTabCollectsTheInput()
	{
		using (zaltaRel.Acq8xGTBoardControl c = new zaltaRel.Acq8xGTBoardControl())
		{
			// the controller's adapter over the board, as AcqMultiControl hands it in
			c.Board = (zaltaRel.IBoard)Activator.CreateInstance(typeof(zaltaRel.IBoard).Assembly.GetType("zaltaRel.AL8xGTBoard"), new AL8xGT(GT3, 1, false));
			AcqResult got = null;
			c.eventFreeRunResult += delegate(AcqResult r) { got = r; };
			c.CollectAndDisplay();
			Assert.Equal("", c.gateControl.scope.DiagText);
			AssertSampleFile(got, 0, 38);
		}
	}
}
