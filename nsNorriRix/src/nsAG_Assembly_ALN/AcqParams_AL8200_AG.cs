/*
 * Holds the analogue gate settings at hardware level: one FSF gate setup, an array of gate setups,
 * two rectification modes and a binary waveform flag, on top of the AL8200 parameters. Clone makes
 * a deep copy through the copy constructor.
 */
using System;

namespace nsAG_Assembly_ALN
{
	/// <summary>
	/// Summary description for AcqParams_AL8200_AG.
	/// </summary>
	[Serializable]
	public class AcqParams_AL8200_AG : nsNorriRix.nsHardware.AcqParams_AL8200 {

		public AG_GateSetup		AnalogueFSF;
		public AG_GateSetup[]	AnalogueGates;
		public eAG_Rectification	AGRectification;
		public eAG_Rectification	WFRectification;
		public bool				WaveformBinaryMode;

		public AcqParams_AL8200_AG (nsNorriRix.nsHardware.SupportHW.IProcessingCaps pc) : base (pc) {
			
            AnalogueFSF = new AG_GateSetup ();
            // Two gates by default, matching the indexes 0 and 1 that the board's processing
            // programming reads.
            AnalogueGates = new AG_GateSetup[2];
            for (int i = 0; i < AnalogueGates.Length; i++)
                AnalogueGates[i] = new AG_GateSetup ();
		}
		/// <summary>
		/// Constructor called on a copy from nice
		/// </summary>
		/// <param name="ap"></param>
		public AcqParams_AL8200_AG (AcqParams_AL8200_AG ap) : base (ap) {

			AnalogueFSF = new AG_GateSetup (ap.AnalogueFSF);
			// The copy keeps the source's array length and builds a new AG_GateSetup for each
			// entry, so the copy shares no gate objects with the source.
			AnalogueGates = new AG_GateSetup [ap.AnalogueGates.Length];
			for (int i = 0; i < AnalogueGates.Length; i++) AnalogueGates[i] = new AG_GateSetup (ap.AnalogueGates[i]);
			AGRectification = ap.AGRectification;
			WFRectification = ap.WFRectification;
			WaveformBinaryMode = ap.WaveformBinaryMode;
		}

		public override object Clone() { return new AcqParams_AL8200_AG (this); }
	}
}
