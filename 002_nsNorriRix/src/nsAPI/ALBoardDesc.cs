using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsALShell;
using nsNorriRix.nsHardware.nsALPR;
using nsNorriRix.nsHardware.nsAL2ALU;

namespace nsNorriRix.nsAPI
{
	public class ALBoardDesc
	{

		public eBoardType BoardType;
		public int SerialNumber;

		public ALBoardDesc()
		{
		}
	}
}
