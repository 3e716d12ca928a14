/*
 * Adds analogue gate output settings to the AL8200 parameters: one gate setup named FSF, an array
 * of gate setups, two rectification modes and a binary waveform flag. The class is marked
 * serialisable. Clone goes through the copy constructor.
 */
using System;

namespace nsAG_Assembly
{
	[Serializable()]
	public class AcqParams_AL8200_AG : nsNorriRix.nsAPI.AcqParams_AL8200
	{
		public nsAG_Assembly_ALN.AG_GateSetup AnalogueFSF;

		public nsAG_Assembly_ALN.AG_GateSetup[] AnalogueGates;

		public eAG_Rectification AGRectification;
		public eAG_Rectification WFRectification;
		public Boolean WaveformBinaryMode;

		public AcqParams_AL8200_AG() 
		{		
			AnalogueFSF = new nsAG_Assembly_ALN.AG_GateSetup();
	
			// A default object always has exactly two gates.
			AnalogueGates = new nsAG_Assembly_ALN.AG_GateSetup[2];

			for (int ii = 0; ii < AnalogueGates.Length; ii++) 
			{
				AnalogueGates[ii] = new nsAG_Assembly_ALN.AG_GateSetup();
			}
		}

		public AcqParams_AL8200_AG(AcqParams_AL8200_AG ap) : base(ap) 
		{		
			AnalogueFSF = new nsAG_Assembly_ALN.AG_GateSetup(ap.AnalogueFSF);
			// The new array takes the source's length, so a copy keeps however many gates the
			// source holds rather than resetting to two.
			AnalogueGates = new nsAG_Assembly_ALN.AG_GateSetup[ap.AnalogueGates.Length];

			for (int ii = 0; ii < AnalogueGates.Length; ii++) 
			{
				AnalogueGates[ii] = new nsAG_Assembly_ALN.AG_GateSetup(ap.AnalogueGates[ii]);
			}
			AGRectification = ap.AGRectification;
			WFRectification = ap.WFRectification;
			WaveformBinaryMode = ap.WaveformBinaryMode;
		}

		override public Object Clone() 
		{
			return new AcqParams_AL8200_AG(this);
		}

	}
}
