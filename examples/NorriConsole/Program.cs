// Console example for nsNorriRix: lists the boards that nsAPI.ALDriver finds, opens each (and,
// with the argument "shell", the simulated board nsAPI.ALShell), collects a few acquisitions with
// one software gate and prints the identity, the first samples and the gate results.
using System;
using System.Collections.Generic;
using nsNorriRix.nsAPI;

class Program
{
	static void Main(string[] args)
	{
		ALDriver driver = new ALDriver();
		Console.WriteLine("{0} board(s) found", driver.boards.Length);
		// Each board is kept together with a parameter object of its own family, because the
		// collection call below needs a matching pair.
		List<KeyValuePair<IALAPI, AcqParams>> boards = new List<KeyValuePair<IALAPI, AcqParams>>();
		for (int n = 0; n < driver.boards.Length; n++)
		{
			Console.WriteLine("board {0}: {1}, serial {2}", n, driver.boards[n].BoardType, driver.boards[n].SerialNumber);
			switch (driver.boards[n].BoardType)
			{
				case eBoardType.AL212: boards.Add(Pair(new AL212(n), new AcqParams_AL212())); break;
				case eBoardType.AL8200: boards.Add(Pair(new AL8200(n), new AcqParams_AL8200())); break;
				case eBoardType.AL1G: boards.Add(Pair(new AL1G(n), new AcqParams_AL1G())); break;
				case eBoardType.AL500: boards.Add(Pair(new AL500(n), new AcqParams_AL500())); break;
				case eBoardType.AL4108: boards.Add(Pair(new AL4108(n), new AcqParams_AL4108())); break;
				// Unknown boards are skipped. Any type not listed above is opened as AL8xGT with
				// the arguments 1 and false.
				case eBoardType.Unknown: break;
				default: boards.Add(Pair(new AL8xGT(n, 1, false), new AcqParams_AL8xGT())); break;
			}
		}
		// "shell" may appear anywhere among the arguments; it adds the simulated board after all
		// real ones.
		if (Array.IndexOf(args, "shell") >= 0)
			boards.Add(Pair(new ALShell(0, 1), new AcqParams_ALShell()));

		foreach (KeyValuePair<IALAPI, AcqParams> b in boards)
		{
			IALAPI board = b.Key;
			AcqParams ap = b.Value;
			Console.WriteLine("{0} serial {1} FPGA {2:X}", board.BoardType, board.SerialNumber, board.FPGAVersion);
			Console.WriteLine(board.Diagnostics);
			ap.NumberOfResultsToAverage = 1; // the gate results are then computed in software
			// Two gates are added: ABS from 0 to 20, and G1 from 1 to 10 with threshold 0.25,
			// referenced to ABS.
			ap.AddGate("ABS", new Time(0.0), new Time(20.0), 0, "ABS", eEdgeMode.Rising, 0, false);
			ap.AddGate("G1", new Time(1.0), new Time(10.0), 0.25, "ABS", eEdgeMode.Rising, 0, false);
			// Both values are cast to dynamic so the CollectAcquisition overload for the concrete
			// board and parameter types is picked at run time. A mismatched pair fails only at run
			// time. It asks for 3 acquisitions.
			AcqResult[] results = ((dynamic)board).CollectAcquisition((dynamic)ap, 3);
			foreach (AcqResult r in results)
			{
				Console.Write("samples:");
				// Prints the first 16 samples of channel 0. Boards with more than 8 bits per
				// sample are read as short, others as sbyte.
				for (int i = 0; i < 16; i++)
					Console.Write(" {0}", board.BitsPerSample > 8 ? r.GetWaveformShort(0, i) : r.GetWaveformSByte(0, i));
				Console.WriteLine();
				foreach (GateResultElement g in r.GateResults)
					Console.WriteLine("  gate {0}: PPA {1} at {2}, NPA {3} at {4}, rising edge {5} at {6}",
						g.Name, g.PPA, g.TPP, g.NPA, g.TNP, g.REF, g.TRE);
			}
		}
	}

	static KeyValuePair<IALAPI, AcqParams> Pair(IALAPI board, AcqParams ap)
	{
		return new KeyValuePair<IALAPI, AcqParams>(board, ap);
	}
}
