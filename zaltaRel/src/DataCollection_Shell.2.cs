/*
 * Reads waveforms from a board in blocks until a requested total is reached or collection is
 * stopped, and hands each block to a data event. Each block is fetched either as hardware results
 * or as acquisition results, depending on the return-type flag passed to the base. In slow DMA
 * mode each block waits until enough triggers have arrived. After every block, the thread priority
 * is raised or lowered according to how far the board's trigger count runs ahead of what has been
 * read. Exceptions end the loop and leave ErrorHappened and ErrorString set for the caller to
 * inspect.
 */
using System;
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware;

namespace zaltaRel
{
    public class DataCollection_Shell : DataCollectionBase
    {
        private ALShell board_Shell = null;
        /// <summary>
        /// Set together with ErrorString when CollectData ends on an exception; CollectData never
        /// clears either one.
        /// </summary>
        public bool ErrorHappened = false;
        public string ErrorString = "";

        public DataCollection_Shell(int BoardNumber, IBoard brd, nsNorriRix.nsAPI.AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType)
            : base(BoardNumber, brd, a, t, n, SlowDMA, STF, HardwareReturnType)
        {
            // The board passed in must be an ALShellBoard whose Board is an ALShell, or
            // construction fails with an invalid cast.
            board_Shell = (ALShell)((ALShellBoard)brd).Board;
        }

        public override void CollectData()
        {
            // Block size starts at NumToCollect and shrinks on the last pass, e.g. total 250 with
            // blocks of 100 gives 100, 100, 50.
            int ThisNumberToCollect = NumToCollect;

            int TotalCollected = 0;
            int NumCollected = 0;
            // Reset on each call, so every run starts in slow DMA waiting until SwitchToFastDMA
            // turns it off.
            SkipSlowDMA = false;
            int currState = 0;
            int lastState = currState;
            try
            {
                while (TotalCollected < TotalToCollect && OKtoContinue)
                {
                    int NumLeft = TotalToCollect - TotalCollected;

                    if (NumLeft < NumToCollect)
                        ThisNumberToCollect = NumLeft;
                    if (SlowDMA && !SkipSlowDMA)
                    {
                        // Polls every 50 ms until the board's trigger count covers what has been
                        // read plus this block, so the read is not issued ahead of the triggers;
                        // clearing OKtoContinue ends the wait.
                        while (OKtoContinue && NumCollected + ThisNumberToCollect > board.TriggerCount)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                    if (OKtoContinue)
                    {
                        Result[] HWResult = null;

                        AcqResult[] Result = null;
                        if (hardwareReturnType)
                        {
                            HWResult = board_Shell.CollectFreeRunningHW(ThisNumberToCollect);
                        }
                        else
                        {
                            Result = board_Shell.CollectFreeRunning(ThisNumberToCollect);
                        } 
                        // Counters are sampled after the read so the event reports the board state
                        // that follows this block.
                        uint NumTriggers = board.TriggerCount;
                        uint NumInMem = board.NumWFInMemory;

                        NumCollected += ThisNumberToCollect;
                        bool OK;
                        if (hardwareReturnType)
                        {
                            OK = FireDataEventHW(BoardNumber, HWResult, NumTriggers, NumInMem);
                        }
                        else
                        {
                            OK = FireDataEvent(BoardNumber, Result, NumTriggers, NumInMem);
                        }

                        // A false return from the data event stops the loop after this block,
                        // which is still counted in TotalCollected.
                        if (!OK)
                        {
                            this.OKtoContinue = false;
                        }
                        TotalCollected += ThisNumberToCollect;
                        // Unread triggers as a percentage of waveforms in memory, e.g. 700
                        // triggers, 400 read and 500 in memory give 60, which is state 2 and
                        // Highest priority.
                        double PctLeft = (double)((double)board.TriggerCount - NumCollected) / NumInMem * 100.0;
                        if (PctLeft > 50.0) 
                            currState = 2;
                        else if (PctLeft > 10.0)
                            currState = 1;
                        else
                            currState = 0;
                        // Priority changes only on a state change; states 0 and 1 both set
                        // AboveNormal.
                        if (currState != lastState)
                        {
                            if (currState == 0)
                                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                            else if (currState == 1)
                                System.Threading.Thread.CurrentThread.Priority =
                                    System.Threading.ThreadPriority.AboveNormal;
                            else
                                System.Threading.Thread.CurrentThread.Priority =
                                    System.Threading.ThreadPriority.Highest;

                            lastState = currState;
                        }
                        // Once SwitchToFastDMA is set, later passes skip the trigger wait.
                        if (SwitchToFastDMA) SkipSlowDMA = true;
                    }
                }
            }
            catch(nsNorriRix.nsAPI.exDMATimeout exDMATimeout)
            {
                // A DMA timeout is shown as no triggers found, and the exception text is kept in
                // ErrorString.
                this.OKtoContinue = false;
                FireDisplayErrorEvent("No Triggers found.");
                ErrorHappened = true;
                ErrorString = "DMA Timeout " + exDMATimeout.Message;
            }
            catch(Exception exception)
            {
                this.OKtoContinue = false;
                // Other exceptions display their full ToString, but only the Message is stored in
                // ErrorString.
                FireDisplayErrorEvent("Error During Collecting: " + exception.ToString());
                ErrorHappened = true;
                ErrorString = "Error Data " + exception.Message;
            }
        }
    }
}
