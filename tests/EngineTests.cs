using System;
using System.IO;
using System.Linq;
using System.Threading;
using nsNorriRix.nsAPI;
using zaltaRel;
using Xunit;

// U1: the controls' engine (AcqControllerBase) as the panel's Collect N runs it, on a stand-in board
// of each family, in the tabs' default trigger mode (Auto-Software).
public class EngineTests
{
	[Fact]
	public void CollectNFromTheBoardsThatTheConfigNames()
	{
		int[] serials = { 8003, 41080, 1001, 2120 };
		Assert.NotEqual(serials, Boards.Driver.boards.Take(4).Select(b => b.SerialNumber));	// not the driver's order
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), cwd = Environment.CurrentDirectory;
		Directory.CreateDirectory(dir);
		// IGNORE=false without a HIGHSPEED key: the boards in the order of the serial numbers given
		File.WriteAllText(Path.Combine(dir, "ALN_Controls_Config.xml"), "<BoardNumbers><add key=\"IGNORE\" value=\"false\" />" +
			string.Concat(serials.Select((s, i) => "<add key=\"Board" + i + "\" value=\"" + s + "\" />")) + "</BoardNumbers>");
		AcqControllerBase engine;
		Environment.CurrentDirectory = dir;
		try { engine = new AcqControllerBase(4); }
		finally { Environment.CurrentDirectory = cwd; Directory.Delete(dir, true); }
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
}
