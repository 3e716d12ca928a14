using System;
using System.IO;
using System.Linq;
using System.Threading;
using nsNorriRix.nsAPI;
using zaltaRel;
using Xunit;

// The controls' engine (AcqControllerBase) as the panel's Collect N runs it, on a stand-in board
// of each family, in the tabs' default trigger mode (Auto-Software).
public class EngineTests
{
	// IGNORE=false without a HIGHSPEED key: the boards in the order of the serial numbers given
	static AcqControllerBase Engine(int[] serials)
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), cwd = Environment.CurrentDirectory;
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "ALN_Controls_Config.xml"), "<BoardNumbers><add key=\"IGNORE\" value=\"false\" />" +
			string.Concat(serials.Select((s, i) => "<add key=\"Board" + i + "\" value=\"" + s + "\" />")) + "</BoardNumbers>");
		Environment.CurrentDirectory = dir;
		try { return new AcqControllerBase(serials.Length); }
		finally { Environment.CurrentDirectory = cwd; Directory.Delete(dir, true); }
	}

	[Fact]
	public void CollectNFromTheBoardsThatTheConfigNames()
	{
		int[] serials = { 8003, 41080, 1001, 2120 };
		Assert.NotEqual(serials, Boards.Driver.boards.Take(4).Select(b => b.SerialNumber));	// not the driver's order
		AcqControllerBase engine = Engine(serials);
		Assert.Equal(serials, engine.boards.Select(b => b.SerialNumber));

		int[] points = new int[4];
		bool done = false;
		engine.DataEvent += delegate(int b, AcqResult[] r, uint t, uint m) { points[b] += r.Length; return true; };
		engine.CollectDoneEvent += delegate { done = true; };
		foreach (AcqParams ap in engine.AcqParams)
		{
			Assert.Equal(AcqParams.eTriggerMode.Software, ap.TriggerMode);
			ap.AddGate("ABS", new Time(0.0), new Time(1.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		}
		engine.AsyncCollectData(3, 1);
		for (int i = 0; i < 400 && !done; i++)
			Thread.Sleep(50);
		Assert.Equal(new[] { 3, 3, 3, 3 }, points);
	}

	[Fact]	// hardware events carry the board's results
	public void HardwareEventsCarryTheResults()
	{
		AcqControllerBase engine = Engine(new[] { 41080 });
		engine.HardwareEvents = true;
		int points = 0;
		bool done = false;
		engine.dataEventHW += delegate(int b, nsNorriRix.nsHardware.Result[] r, uint t, uint m) { points += r.Length; return true; };
		engine.CollectDoneEvent += delegate { done = true; };
		engine.AcqParams[0].AddGate("ABS", new Time(0.0), new Time(1.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		engine.AsyncCollectData(3, 1);
		for (int i = 0; i < 200 && !done; i++)
			Thread.Sleep(50);
		Assert.Equal(3, points);
	}

	[Fact]	// Collect N again while one runs: the done event reports the error
	public void SecondCollectNWhileOneRunsIsReportedAsAnError()
	{
		AcqControllerBase engine = Engine(new[] { 2120 });
		int points = 0;
		string error = null;
		engine.DataEvent += delegate(int b, AcqResult[] r, uint t, uint m) { points += r.Length; return true; };
		engine.CollectDoneEvent += delegate(bool e, string s) { if (e) error = s; };
		engine.AcqParams[0].AddGate("ABS", new Time(0.0), new Time(1.0), 0, "ABS", eEdgeMode.Rising, 0, false);
		engine.AsyncCollectData(100000, 1);
		for (int i = 0; i < 200 && points == 0; i++)
			Thread.Sleep(50);
		engine.AsyncCollectData(1, 1);
		for (int i = 0; i < 200 && error == null; i++)
			Thread.Sleep(50);
		engine.STOPCollecting();
		Assert.Equal("CollectAll is All ready running.", error);
	}
}
