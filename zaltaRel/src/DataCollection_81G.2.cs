/*
 * Defines a collection class that adds nothing of its own and inherits all behaviour from
 * DataCollectionBase.
 */
using ALTypes2;
using nsALNetTypes;
using nsNorriRix.nsBoardInterfaces;
using nsNorriRix.nsDAQManager;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
	public class DataCollection_81G : DataCollectionBase
	{
		/// <summary>
		/// Forwards every argument unchanged, in the same order, to the base constructor.
		/// </summary>
		public DataCollection_81G(int BoardNumber,IBoard brd,AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType) : base(BoardNumber, brd, a, t, n, SlowDMA, STF, HardwareReturnType) { }
	}
}
