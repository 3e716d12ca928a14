namespace zaltaRel
{
    /// <summary>Optimized class for collecting from AL212.</summary>
    public class DataCollectionx200 : DataCollectionBase
    {
        private nsNorriRix.nsAPI.AL212 board_212;

        /// <summary>Constructs a DataCollectionx200 object.</summary>
        /// <param name="brd">A reference to an AL212 board object.</param>
        /// <param name="setup">Filled in with the correct information for this AL212.</param>
        /// <param name="BoardNumber">The number assigned to this board (invalid for now).</param>
        /// <param name="TotalToCollect">The total number of triggers to collect.</param>
        /// <param name="n">The number to collect per reply.</param>
        /// <param name="SlowDMA">Slow down the start of DMA.</param>
        /// <param name="STF">Switch to fast DMA at the end of the collection.</param>
        /// <param name="HardwareReturnType">Indicates if the type of data that will be produced. <c>true</c> for hardware and <c>false</c> for library mode.</param>
        public DataCollectionx200(int BoardNumber, IBoard brd, 
            nsNorriRix.nsAPI.AcqParams setup, int TotalToCollect, int n, 
            bool SlowDMA, bool STF, bool HardwareReturnType) 
            : base(BoardNumber, brd, setup, TotalToCollect, n, SlowDMA, STF, HardwareReturnType)
        {
            board_212 = (nsNorriRix.nsAPI.AL212)((ALx200Board)brd).Board;
        }
    }
}
