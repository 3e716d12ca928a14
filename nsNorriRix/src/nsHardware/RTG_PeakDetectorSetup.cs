/*
 * Peak detector setup that owns its own RTG gate. Copying builds a new gate from the source's
 * gate, so a clone never shares the gate object with its original.
 */
using System;

namespace nsNorriRix.nsHardware
{
	[Serializable]
	public class RTG_PeakDetectorSetup : PeakDetectorSetup
	{
		public RTG_GateSetup RTGGate;
		//
		// construtor for RTG_PeakDetectorSetup
		public RTG_PeakDetectorSetup() : base()
		{
			RTGGate = new RTG_GateSetup();
		}
		// copy constructor for RTG_PeakDetectorSetup
		public RTG_PeakDetectorSetup(RTG_PeakDetectorSetup p) : base(p)
		{
			RTGGate = new RTG_GateSetup(p.RTGGate);
		}

		// clone method
		public override object Clone()
		{
			return new RTG_PeakDetectorSetup(this);
		}
	}
}
