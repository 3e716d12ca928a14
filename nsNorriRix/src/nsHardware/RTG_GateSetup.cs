/*
 * Extends the gate setup with three threshold values that start at zero. The copy constructor
 * copies the base fields through the base constructor and the thresholds itself, and Clone returns
 * such a copy.
 */
using System;

namespace nsNorriRix.nsHardware
{
	[Serializable]
	public class RTG_GateSetup : GateSetup
	{
		public double ThresholdA;
		public double ThresholdB;
		public double ThresholdC;
		//
		// construtor for RTG_GateSetup
		public RTG_GateSetup()
		{
			ThresholdA = 0;
			ThresholdB = 0;
			ThresholdC = 0;
		}
		// copy constructor for Gate SEtup
		public RTG_GateSetup(RTG_GateSetup g) : base(g)
		{
			ThresholdA = g.ThresholdA;
			ThresholdB = g.ThresholdB;
			ThresholdC = g.ThresholdC;
		}

		// clone method
		public override object Clone()
		{
			return new RTG_GateSetup(this);
		}
	}
}
