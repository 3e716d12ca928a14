/*
 * Swaps the analogue-gate hardware board and parameter objects into the API-level AL8200. When API
 * parameters are converted, the base conversion runs first and the analogue gate settings are
 * copied onto its result.
 */
using nsHardware   = nsNorriRix.nsHardware;

namespace nsAG_Assembly
{
	public class AL8200_AG : nsNorriRix.nsAPI.AL8200
	{
		public AL8200_AG() : this(0) {}
		public AL8200_AG(int boardnumber) : base(boardnumber) {}

		protected override void CreateObjects(int boardnumber, bool HighSpeed)
		{
			board = new nsAG_Assembly_ALN.AL8200_AG(boardnumber);
			m_APHW  = new nsAG_Assembly_ALN.AcqParams_AL8200_AG(board);
			m_AP = new AcqParams_AL8200_AG();
			BaseRate = board.hardware.BaseRate;
		}

		protected override nsHardware.AcqParams_AL212 BuildapHW(nsHardware.nsAL212.AL212 board)
		{
			return new nsAG_Assembly_ALN.AcqParams_AL8200_AG(board);
		}

		protected override nsHardware.AcqParams_AL212 AP_To_HW(nsNorriRix.nsAPI.AcqParams_AL212 ap)
		{
			// Both casts throw InvalidCastException unless the caller passed the analogue-gate
			// parameter type and BuildapHW produced the matching hardware type.
			AcqParams_AL8200_AG ag_ap = (AcqParams_AL8200_AG)ap;
			nsAG_Assembly_ALN.AcqParams_AL8200_AG hw_ag_ap = (nsAG_Assembly_ALN.AcqParams_AL8200_AG)base.AP_To_HW(ap);

			hw_ag_ap.AnalogueFSF = ag_ap.AnalogueFSF;

			// The loop is bounded by the hardware array, which has two entries by default, so the
			// API array must hold at least that many.
			for( int i = 0; i < hw_ag_ap.AnalogueGates.Length; i++ )
				hw_ag_ap.AnalogueGates[i] = ag_ap.AnalogueGates[i];

			hw_ag_ap.AGRectification = (nsAG_Assembly_ALN.eAG_Rectification)ag_ap.AGRectification;
			hw_ag_ap.WFRectification = (nsAG_Assembly_ALN.eAG_Rectification)ag_ap.WFRectification;
			hw_ag_ap.WaveformBinaryMode = ag_ap.WaveformBinaryMode;

			return hw_ag_ap;
		}
	}
}
