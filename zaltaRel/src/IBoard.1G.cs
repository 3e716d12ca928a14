/*
 * Wraps an AL1G device so the collection code can use it through IBoard without knowing its type.
 * Each member forwards to the wrapped object, and CreateDataCollection builds the matching
 * DataCollection_81G.
 */
using System;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
    internal class AL81GBoard : IBoard
    {
        protected AL1G board = null;
        public AL81GBoard(AL1G board)
        {
            this.board = board;
        }

        public object Board
        {
            get { return board; }
            // The cast throws InvalidCastException for any object that is not an AL1G; null is
            // accepted and leaves the wrapper empty.
            set { this.board = (AL1G)value; }
        }

        public String BoardType
        {
            get { return board.BoardType; }
        }

        public DataCollectionBase CreateDataCollection(int BoardNumber, AcqParams a, int t, int n, 
            bool SlowDMA, bool STF, bool HardwareReturnType)
        {
            // Passes this wrapper because the DataCollection_81G constructor casts its board
            // argument back to AL81GBoard and reads Board.
            return new DataCollection_81G(BoardNumber, this, a, t, n, SlowDMA, STF, HardwareReturnType);
        }

        public String Diagnostics
        {
            get { return board.Diagnostics; }
        }

        public String DiagnosticsBurnin
        {
            get { return board.DiagnosticsBurnin; }
        }

        public Int32 SerialNumber
        {
            get { return board.SerialNumber; }
        }

        public UInt32 NumWFInMemory
        {
            get { return board.NumWFInMemory; }
        }

        /// <summary>
        /// CollectData polls this to wait until enough triggers have arrived and to measure how far
        /// behind it is.
        /// </summary>
        public UInt32 TriggerCount
        {
            get { return board.TriggerCount; }
        }

        public Int32 BitsPerSample
        {
            get { return board.BitsPerSample; }
        }

        public void EncTrigMultiShotStart()
        {
            board.EncTrigMultiShotStart();
        }

        public void StartCollection(AcqParams ap, Int32 trigsBetweenWFs)
        {
            // The parameters must be an AcqParams_AL1G, or the cast throws.
            board.StartCollection((AcqParams_AL1G)ap, trigsBetweenWFs);
        }

        public AcqResult[] CollectFreeRunning(Int32 triggerCount)
        {
            return board.CollectFreeRunning(triggerCount);
        }

        public void StopCollection()
        {
            board.StopCollection();
        }

        public void DiagTestFunction(int type)
        {
        }
    }
}
