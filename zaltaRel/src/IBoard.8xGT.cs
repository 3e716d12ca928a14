/*
 * Wraps an ALShell device for use through IBoard, forwarding each property and call to it.
 * CreateDataCollection returns a DataCollection_Shell bound to this wrapper, and the collection
 * loop then drives the board through TriggerCount, NumWFInMemory and CollectFreeRunning.
 */
using nsNorriRix.nsAPI;
using System;

namespace zaltaRel
{
    internal class ALShellBoard : IBoard
    {
        private ALShell board = null;
        public ALShellBoard(ALShell board)
        {
            this.board = board;
        }

        public object Board
        {
            get { return this.board; }
            // A value that is not an ALShell throws InvalidCastException.
            set { this.board = (ALShell)value; }
        }

        public String BoardType
        {
            get { return board.BoardType; }
        }

        public DataCollectionBase CreateDataCollection(int BoardNumber, AcqParams a, int t, int n, 
            bool SlowDMA, bool STF, bool HardwareReturnType)
        {
            // The DataCollection_Shell constructor casts its board argument to ALShellBoard, so
            // this wrapper must be passed rather than the raw ALShell.
            return new DataCollection_Shell(BoardNumber, this, a, t, n, SlowDMA, STF, false);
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
            // CollectData divides by this to find its backlog: with 150 triggers counted, 100
            // fired and 100 in memory it gets 50 percent and raises its thread to AboveNormal.
            get { return board.NumWFInMemory; }
        }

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
            board.StartCollection((AcqParams_ALShell)ap, trigsBetweenWFs);
        }

        public AcqResult[] CollectFreeRunning(Int32 triggerCount)
        {
            AcqResult[] R = board.CollectFreeRunning(triggerCount);
            return R;
        }

        public void StopCollection()
        {
            board.StopCollection();
        }

        public void DiagTestFunction(int type) {
            // Reaches the inner board member of ALShell to run its diagnostic function with the
            // given type.
            board.board.DiagFunction(type);
        }
    }
}
