/*
 * Data collection for x200 boards passes every constructor argument unchanged to
 * DataCollectionBase and adds no members.
 */
using nsNorriRix;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
	///--------------------------------------------------------------------------------
	/// <summary>
	/// Data collection for x200 boards.
	/// </summary>
	///--------------------------------------------------------------------------------
	public class DataCollectionx200 : DataCollectionBase
	{
		/// <summary>
		/// Arguments are forwarded by position, so their order must match the base constructor.
		/// </summary>
		public DataCollectionx200( int BoardNumber, IBoard brd, nsNorriRix.nsAPI.AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType )
			: base( BoardNumber, brd, a, t, n, SlowDMA, STF, HardwareReturnType )
		{
		}
	}
}
