/*
 * Specializes the API-level AL1G for one board model. CreateObjects builds the hardware board for
 * the given number, hardware acquisition parameters from its processing caps, and API acquisition
 * parameters.
 */
using nsNorriRix.nsHardware.nsAL1G;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.SupportHW;
namespace nsNorriRix.nsAPI
{
	public class AL1G_D : AL1G
	{
		public AL1G_D() : this(0)
		{
		}

		public AL1G_D(int boardnumber) : base(boardnumber)
		{
		}

		protected override void CreateObjects(int boardnumber)
		{
			board = new nsNorriRix.nsHardware.nsAL1G.AL1G_D((long)boardnumber);
			m_APHW = new nsNorriRix.nsHardware.AcqParams_AL1G((IProcessingCaps)board);
			m_AP = new AcqParams_AL1G();
		}
	}
}
