using System.Linq;

namespace zaltaRel
{
    /// <summary>Optimized class for collecting from AL81G.</summary>
    internal class DataCollection_81G : DataCollectionBase
    {
        private nsNorriRix.nsAPI.AL1G board_81G;

        /// <summary>Constructs a DataCollection_81G object.</summary>
        /// <param name="BoardNumber">The number assigned to this board (invalid for now).</param>
        /// <param name="brd">A reference to an AL81G board object.</param>
        /// <param name="setup">Filled in with the correct information for this AL81G.</param>
        /// <param name="TotalToCollect">The total number of triggers to collect.</param>
        /// <param name="n">The number to collect per reply.</param>
        /// <param name="SlowDMA">Slow down the start of DMA.</param>
        /// <param name="STF">Switch to fast DMA at the end of the collection.</param>
        /// <param name="HardwareReturnType">Indicates if the type of data that will be produced. <c>true</c> for hardware and <c>false</c> for library mode.</param>
        public DataCollection_81G(int BoardNumber, IBoard brd,
            nsNorriRix.nsAPI.AcqParams setup, int TotalToCollect, int n,
            bool SlowDMA, bool STF, bool HardwareReturnType)
            : base(BoardNumber, brd, setup, TotalToCollect, n, SlowDMA, STF, HardwareReturnType)
        {
            board_81G = (nsNorriRix.nsAPI.AL1G)((AL81GBoard)brd).Board;
        }
    }
}
