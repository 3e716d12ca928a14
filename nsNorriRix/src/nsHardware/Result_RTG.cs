namespace nsNorriRix.nsHardware {
	/// <summary>
	/// Overrides default implementation of the Result Class so that RTGGates instead of peak detectors can be used.
	/// </summary>
	
	public class Result_RTG : Result
	{
		public RTGGateResult [] RTGGates;

		public Result_RTG (object ap, int WaveformLenght, int NumFollowers, int NumGates, int NumChannels, int NumRTG)
			: base (ap, WaveformLenght, NumFollowers, NumGates, NumChannels)
		{
			//Create the RTG Gates
			RTGGates = new RTGGateResult[NumRTG];
			for (int i = 0; i < RTGGates.Length; i++)
				RTGGates[i] = new RTGGateResult ();
		}
	}
}
