/*
 * Processing setup extended with an array of RTG peak detectors. The sizing constructor fills all
 * NumRTG slots with fresh detectors, so no slot is null, and a count of 0 gives an empty array.
 * The copy constructor and Clone copy every detector, so the original and the copy stay
 * independent.
 */
using System;

namespace nsNorriRix.nsHardware
{
	[Serializable]
	public class RTG_ProcessingSetup : ProcessingSetup
	{
		public RTG_PeakDetectorSetup[] RTG_PeakDetectors;

		public RTG_ProcessingSetup(int NumFollowers, int NumPeakDetectors, int NumGates, int NumRTG) : base(NumFollowers, NumPeakDetectors, NumGates)
		{
			RTG_PeakDetectors = new RTG_PeakDetectorSetup[NumRTG];
			for (int i=0;i<RTG_PeakDetectors.Length;i++) 
			{
				RTG_PeakDetectors[i] = new RTG_PeakDetectorSetup();
			}
		}

		public RTG_ProcessingSetup(RTG_ProcessingSetup s) : base(s)
		{
			RTG_PeakDetectors = new RTG_PeakDetectorSetup[s.RTG_PeakDetectors.Length];
			for (int i=0;i<RTG_PeakDetectors.Length;i++) 
			{
				RTG_PeakDetectors[i] = new RTG_PeakDetectorSetup(s.RTG_PeakDetectors[i]);
			}
		}

		// clone method
		public override object Clone()
		{
			return new RTG_ProcessingSetup(this);
		}
	}
}
