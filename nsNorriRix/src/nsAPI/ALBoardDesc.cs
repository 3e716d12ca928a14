/*
 * Holds a board type and serial number as two public, mutable fields.
 */
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsALShell;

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
