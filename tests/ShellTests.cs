using System;
using nsNorriRix.nsAPI;
using Xunit;

// The simulated board through nsAPI, as a caller uses it.
public class ShellTests
{
	static AcqParams_ALShell Params(WFParams_ALShell.WFType type, uint burst)
	{
		AcqParams_ALShell ap = new AcqParams_ALShell();
		ap.wfParams.type = type;
		ap.wfParams.AmpInMv = 500;
		ap.wfParams.FrequencyInKHz = 1000; // 100 samples a period at 100 MHz
		ap.wfParams.burst = burst;
		ap.wfParams.noise = 0;
		ap.AddGate("ABS", new Time(0.0), new Time(5.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		return ap;
	}

	[Theory]
	[InlineData(WFParams_ALShell.WFType.Sine, 36, 38)]      // 63.75 * sin(36 degrees)
	[InlineData(WFParams_ALShell.WFType.Triangle, 25, 26)]  // 63.75 * 10 / 25
	[InlineData(WFParams_ALShell.WFType.Square, 62, 64)]
	public void ShellGeneratesTheWaveformAskedFor(WFParams_ALShell.WFType type, int low, int high)
	{
		AcqResult r = new ALShell(0, 1).CollectAcquisition(Params(type, 2), 1)[0];
		// 500 mV of a 1 V range is a quarter of the 8-bit full scale of 255.
		Assert.InRange(r.GetWaveformSByte(0, 10), low, high);
		Assert.InRange(r.GetWaveformSByte(0, 25), 62, 64);
		Assert.InRange(r.GetWaveformSByte(0, 75), -64, -62);
		Assert.Equal(0, r.GetWaveformSByte(0, 250)); // the burst of 2 periods has ended
	}

	[Fact]	// a collection asked for while one runs is refused, and the running one stays busy
	public void ACollectionWhileOneRunsIsRefused()
	{
		ALShell s = new ALShell(0, 1);
		AcqParams_ALShell ap = Params(WFParams_ALShell.WFType.Sine, 2);
		s.StartCollection(ap, 0);
		try
		{
			for (int i = 0; i < 2; i++)
				Assert.Contains("Already Collecting", Assert.Throws<exAPI>(() => s.CollectAcquisition(ap, 1)).Message);
		}
		finally { s.StopCollection(); }
	}
}

public class ShellProcessingTests
{
	[Fact]
	public void SoftwareAveragingAndPeakDetectionFollowTheWaveform()
	{
		AcqParams_ALShell ap = new AcqParams_ALShell();
		ap.wfParams.AmpInMv = 500;
		ap.wfParams.FrequencyInKHz = 1000;
		ap.wfParams.burst = 3;
		ap.wfParams.noise = 0;
		ap.AveragingMode = AcqParams.eAveragingMode.Software;
		ap.NumberOfResultsToAverage = 4;
		ap.AddGate("ABS", new Time(0.0), new Time(5.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		ap.AddGate("F", new Time(0.0), new Time(3.0), 0.25, "ABS", eEdgeMode.Rising, 0, false);
		ap.AddGate("G", new Time(0.1), new Time(1.0), 0.1, "F", eEdgeMode.Rising, 0, false);

		AcqResult[] rs = new ALShell(0, 1).CollectAcquisition(ap, 2);

		Assert.Equal(2, rs.Length); // 8 triggers averaged by 4
		AcqResult r = rs[1];
		Assert.InRange(r.GetWaveformSByte(0, 25), 62, 64);
		GateResultElement f = r.GateResults[0], g = r.GateResults[1];
		Assert.True(f.Follower && f.REF);
		int crossing = 0;
		while (r.GetWaveformSByte(0, crossing) * 256 < 0.25 * 32768) crossing++;
		Assert.Equal(crossing + 10, g.Start); // G starts 0.1 us after F's crossing
		sbyte max = sbyte.MinValue, min = sbyte.MaxValue;
		for (int i = g.Start; i < g.Start + g.Length; i++)
		{
			max = System.Math.Max(max, r.GetWaveformSByte(0, i));
			min = System.Math.Min(min, r.GetWaveformSByte(0, i));
		}
		Assert.True(g.PPF && g.NPF);
		Assert.Equal(max, g.PPA >> 8);
		Assert.Equal(min, g.NPA >> 8);
		Assert.True(g.TNP > g.TPP);
	}
}
