using System;
using System.IO;
using System.Linq;
using nsNorriRix.nsAPI;

// The boards of the PlxApi631 stand-in (stubs/plx) that the tests use: one settings file for the
// whole test run, because the stand-in reads it once, when it is first called.
public static class Boards
{
	// device, subsystem, serial, revision, sample file
	static readonly string[] Lines =
	{
		"device=0x102C subsystem=0x0000 serial=2120 revision=2 samples=wave16.txt",
		"device=0x1028 subsystem=0x0000 serial=8200 revision=2 samples=wave8.txt",
		"device=0x102C subsystem=0x0000 serial=2110 revision=1 samples=wave16.txt",
		"device=0x902C subsystem=0x0005 serial=2121 revision=2 samples=wave16.txt",
		"device=0x10A8 subsystem=0x0000 serial=1001 revision=1 samples=wave8.txt",
		"device=0x90A8 subsystem=0x0000 serial=1004 revision=1 samples=wave8.txt features=0000000000000101",
		"device=0x1058 subsystem=0x0000 serial=5001 revision=1 samples=wave8.txt",
		"device=0x4018 subsystem=0x0000 serial=41080 revision=1 samples=wave8.txt",
		"device=0x4018 subsystem=0x0001 serial=41081 revision=1 samples=wave8.txt features=0000000000000101",
		"device=0x20F7 subsystem=0x0003 serial=8003 revision=1 samples=wave8.txt features=00000000000F0001",
		"device=0x20F7 subsystem=0x1002 serial=8005 revision=1 samples=wave8.txt",
		"device=0x20F7 subsystem=0x2001 serial=8010 revision=1 samples=wave8.txt",
		"device=0x20F7 subsystem=0x0003 serial=8004 revision=1 samples=cal8.txt",
	};

	/// <summary>The waveform in the sample files: a decaying sine of 50 samples a period.</summary>
	public static int Sample(int i, int amplitude)
	{
		return (int)(amplitude * Math.Sin(2 * Math.PI * i / 50) * Math.Exp(-i / 300.0));
	}

	static readonly ALDriver driver = Setup();

	static ALDriver Setup()
	{
		string dir = Path.Combine(Path.GetTempPath(), "plx-boards-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "wave16.txt"), string.Join(" ", Enumerable.Range(0, 2000).Select(i => Sample(i, 1500))));
		File.WriteAllText(Path.Combine(dir, "wave8.txt"), string.Join(" ", Enumerable.Range(0, 2000).Select(i => Sample(i, 100))));
		// a calibration signal: a steady sine near full scale, 2 codes low
		File.WriteAllText(Path.Combine(dir, "cal8.txt"), string.Join(" ", Enumerable.Range(0, 6000).Select(i => (int)(126 * Math.Sin(2 * Math.PI * i / 50)) - 2)));
		File.WriteAllLines(Path.Combine(dir, "boards.txt"), Lines);
		Environment.SetEnvironmentVariable("PLX_BOARDS", Path.Combine(dir, "boards.txt"));
		return new ALDriver();
	}

	public static ALDriver Driver { get { return driver; } }

	/// <summary>The board number of the stand-in board with this serial number.</summary>
	public static int Index(int serial)
	{
		return Array.FindIndex(driver.boards, b => b.SerialNumber == serial);
	}
}
