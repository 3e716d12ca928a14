/*
 * Adapts one AL8xGT digitizer object to the common IBoard interface. Every property and method
 * forwards straight to the wrapped object, and the adapter keeps no state of its own beyond that
 * reference. Data collections created here receive the adapter itself, so they reach the same
 * wrapped board.
 */
namespace zaltaRel
{
    class AL8xGTBoard : IBoard
    {
        #region Vars
        /// <summary>
        /// Every member dereferences this, so leaving it null makes calls throw
        /// NullReferenceException.
        /// </summary>
        private nsNorriRix.nsAPI.AL8xGT board = null;
        #endregion

        #region Constructors
        public AL8xGTBoard(nsNorriRix.nsAPI.AL8xGT board)
        {
            this.board = board;
        }
        #endregion

        #region Properties
        public object Board
        {
            get { return board; }
            // A null value passes the cast and clears the board. Any other type throws
            // InvalidCastException.
            set { board = (nsNorriRix.nsAPI.AL8xGT)value; }
        }

        public string BoardType
        {
            get { return board.BoardType; }
        }

        public DataCollectionBase CreateDataCollection(int BoardNumber, nsNorriRix.nsAPI.AcqParams a, int t, int n,
            bool SlowDMA, bool STF, bool HardwareReturnType)
        {
            // Hands over this adapter, not the raw board object.
            return new DataCollection_8xGT(BoardNumber, this, a, t, n, SlowDMA, STF, HardwareReturnType);
        }

        public string Diagnostics
        {
            get { return board.Diagnostics; }
        }

        public string DiagnosticsBurnin
        {
            get { return board.DiagnosticsBurnin; }
        }
        public int SerialNumber
        {
            get { return board.SerialNumber; }
        }
        public int BitsPerSample
        {
            get { return board.BitsPerSample; }
        }
        public uint NumWFInMemory
        {
            get { return board.NumWFInMemory; }
        }
        public uint TriggerCount
        {
            get { return board.TriggerCount; }
        }
        #endregion

        #region Methods
        public void EncTrigMultiShotStart()
        {
            board.EncTrigMultiShotStart();
        }
        public void StartCollection(nsNorriRix.nsAPI.AcqParams ap, int trigsBetweenWFs)
        {
            // The common parameters must really be an AcqParams_AL8xGT instance, or the cast fails
            // here.
            board.StartCollection((nsNorriRix.nsAPI.AcqParams_AL8xGT)ap, trigsBetweenWFs);
        }
        public nsNorriRix.nsAPI.AcqResult[] CollectFreeRunning(int triggerCount)
        {
            nsNorriRix.nsAPI.AcqResult[] acqResults = board.CollectFreeRunning(triggerCount);

            return acqResults;
        }
        public void StopCollection()
        {
            board.StopCollection();
        }
        public void DiagTestFunction(int type)
        {
            // Reaches through the wrapped object's own board member to run DiagFunction with the
            // given type code.
            board.board.DiagFunction(type);
        }

        #endregion
    }
}
