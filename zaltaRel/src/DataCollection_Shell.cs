using System.Linq;

namespace zaltaRel
{
    /// <summary>Optimized Class for collecting from AL88G.</summary>
    internal class DataCollection_Shell : DataCollectionBase
    {
        private nsNorriRix.nsAPI.ALShell board_Shell;

        /// <summary>Constructs a DataCollection_Shell object.</summary>
        /// <param name="BoardNumber">The number assigned to this board (invalid for now).</param>
        /// <param name="brd">A reference to an ALShell board object.</param>
        /// <param name="setup">Filled in with the correct information for this ALShell.</param>
        /// <param name="TotalToCollect">The total number of triggers to collect.</param>
        /// <param name="n">The number to collect per reply.</param>
        /// <param name="SlowDMA">Slow down the start of DMA.</param>
        /// <param name="STF">Switch to fast DMA at the end of the collection.</param>
        /// <param name="HardwareReturnType">Indicates if the type of data that will be produced. <c>true</c> for hardware and <c>false</c> for library mode.</param>
        public DataCollection_Shell(int BoardNumber, IBoard brd,
            nsNorriRix.nsAPI.AcqParams setup, int TotalToCollect, int n,
            bool SlowDMA, bool STF, bool HardwareReturnType)
            : base(BoardNumber, brd, setup, TotalToCollect, n, SlowDMA, STF, HardwareReturnType)
        {
            board_Shell = (nsNorriRix.nsAPI.ALShell)((ALShellBoard)brd).Board;
        }
    }
}
