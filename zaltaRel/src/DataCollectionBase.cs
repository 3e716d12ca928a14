using System;
using System.Runtime.CompilerServices;
using nsNorriRix.nsAPI;
using System.Threading;

namespace zaltaRel
{
    abstract public class DataCollectionBase
    {
        // Delegate place holders for events.
        private zaltaRel.delegateProcessDataAll dataEventHandler;
        private zaltaRel.delegateDataReadyHW dataEventHWHandler;
        private zaltaRel.delegateDisplayError displayErrorHandler;

        public event delegateProcessDataAll dataEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { dataEventHandler = dataEventHandler + value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { dataEventHandler = dataEventHandler - value; }
        }
        public event delegateDataReadyHW dataEventHW
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { dataEventHWHandler = dataEventHWHandler + value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { dataEventHWHandler = dataEventHWHandler - value; }
        }
        public event delegateDisplayError DisplayErrorEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { displayErrorHandler = displayErrorHandler + value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { displayErrorHandler = displayErrorHandler - value; }
        }

        /// <summary>
        /// <para>The number for this board (assigned at initialization).</para>
        /// <seealso cref="IBoard.SerialNumber"/>
        /// </summary>
        protected int BoardNumber;
        /// <summary>The board we are collecting from.</summary>
        protected IBoard board;
        /// <summary>The AcqParams to collect with.</summary>
        protected AcqParams ap;
        /// <summary>Total number of records for the user to collect.</summary>
        protected int TotalToCollect;
        /// <summary>Number of records to collect in each DMA transfer.</summary>
        protected int NumToCollect;
        /// <summary>Set to <c>true</c> to collect, <c>false</c> to stop collecting.</summary>
        public bool OKtoContinue;
        /// <summary>
        /// <para>Indicates if the type of data that will be produced. <c>true</c> for 
        /// hardware and <c>false</c> for library mode.</para>
        /// 
        /// <para>This flag is checked during construction and used to determine if the 
        /// correct object type can be allocated to store the results coming back from 
        /// the hardware.</para>
        /// </summary>
        protected bool hardwareReturnType;

        /// <summary>Indicates if DMA is currently transfering data slowly or quickly.</summary>
        public bool SlowDMA;
        /// <summary>Indicates if we should skip the next slow DMA.</summary>
        public bool SkipSlowDMA;
        /// <summary>Indicates if we should change into quick DMA mode.</summary>
        public bool SwitchToFastDMA;

        /// <summary>Constructs and initializes a DataCollectionBase object.</summary>
        /// <param name="BoardNumber">The number assigned to this board (invalid for now).</param>
        /// <param name="brd">The board object.</param>
        /// <param name="a">The AcqParams object designating how to collect.</param>
        /// <param name="t">Total number to collect from the board.</param>
        /// <param name="n">Number to collect from the board in each single DMA transfer.</param>
        /// <param name="SlowDMA">Set to <c>true</c> if DMA warmup or cool-down is needed.</param>
        /// <param name="STF">Set to <c>true</c> if DMA should switch into fast DMA after cooldown.</param>
        /// <param name="HardwareReturnType">Is the data hardware or library mode data?</param>
        public DataCollectionBase(int BoardNumber, IBoard brd, AcqParams a, int t, int n, 
            bool SlowDMA, bool STF, bool HardwareReturnType)
        {
            this.BoardNumber = BoardNumber;
            board = brd;
            ap = a;
            TotalToCollect = t;
            NumToCollect = n;
            OKtoContinue = true;

            this.SlowDMA = SlowDMA;
            this.SwitchToFastDMA = STF;

            hardwareReturnType = HardwareReturnType;
        }

        /// <summary>Fires the error event if there are any receivers.</summary>
        /// <param name="error">Error string to send to the reveiver.</param>
        protected virtual void FireDisplayErrorEvent(string error)
        {
            zaltaRel.delegateDisplayError handler = displayErrorHandler;
            if (handler != null)
                handler(error);
        }

        /// <summary>Fires the data event if there are any data receivers.</summary>
        /// <param name="BoardNumber">Board Number In library mode.</param>
        /// <param name="R">Array containing waveforms and header data.</param>
        /// <param name="AcceptedTriggers">Triggers Accepted on the board.</param>
        /// <param name="MaxAcqInMemory">Max Acq's per Burn.</param>
        /// <returns>The return-value of the event. Use <c>true</c> on success.</returns>
        protected bool FireDataEvent(int BoardNumber, AcqResult[] R, UInt32 AcceptedTriggers, 
            UInt32 MaxAcqInMemory)
        {
            zaltaRel.delegateProcessDataAll handler = dataEventHandler;
            if (handler != null)
            {
                return handler(BoardNumber, R, AcceptedTriggers, MaxAcqInMemory);
            }
            else
            {
                // If there are no receivers, we need to get out now, or we will loop forever.
                return false;
            }
        }

        /// <summary>Fires the data event if there are any data receivers.</summary>
        /// <param name="BoardNumber">Board Number In library mode.</param>
        /// <param name="R">Array containing waveforms and header data.</param>
        /// <param name="AcceptedTriggers">Triggers Accepted on the board.</param>
        /// <param name="MaxAcqInMemory">Max Acq's per Burn.</param>
        /// <returns>The return-value of the event. Use <c>true</c> on success.</returns>
        protected bool FireDataEventHW(int BoardNumber, nsNorriRix.nsHardware.Result[] R,
            UInt32 AcceptedTriggers, UInt32 MaxAcqInMemory)
        {
            zaltaRel.delegateDataReadyHW handler = dataEventHWHandler;
            if (handler != null)
            {
                return handler(BoardNumber, R, AcceptedTriggers, MaxAcqInMemory);
            }
            else
            {
                // If there are no receivers, we need to get out now, or we will loop forever.
                return false;
            }
        }

        // Tells the data collection engine to begin collecting on the board
        // and passing the collected data to the dataEvent.
        // The user can signal to stop the collecting by setting OKtoContinue flag to false.
        /// <summary>
        /// Tells the data collection engine to begin collecting on the board
        /// and passing the collected data to the dataEvent.
        /// The user can signal to stop the collecting by setting OKtoContinue flag to false.
        /// </summary>
        /// <remarks>
        /// <para>Note that the checks for waveforms in memory and pauses are to allow the client UI
        /// to be more responsive. If these pauses are optimized out of code or ignored the collection 
        /// time is not significantly impacted. Please leave this code as is.</para>
        /// </remarks>
        public virtual void CollectData()
        {
            int Current = NumToCollect;
            int NumTotalCollected = 0;
            int NumTotalFired = 0;
            SkipSlowDMA = false;
            while ((NumTotalCollected < TotalToCollect) && OKtoContinue)
            {
                // Calc last To Collect
                int LeftToCollect = TotalToCollect - NumTotalCollected;
                if (LeftToCollect < NumToCollect) Current = LeftToCollect;

                try
                {
                    // Handle triggers returning more slowly because of too small of a reset time 
                    // at worst case for each trigger.
                    if (SlowDMA && !SkipSlowDMA)    // Don't call if low number of trigs.
                    {

                        // This waiting is NOT a spin lock. We are waiting 
                        // for some triggers - the next system event - 
                        // when we have gathered enough to DMA up. 
                        while (OKtoContinue && (NumTotalFired + Current > (UInt32)board.TriggerCount))
                            System.Threading.Thread.Sleep(50);  // waits for some triggers to get built
                    }
                    if (OKtoContinue)
                    {
                        AcqResult[] R = board.CollectFreeRunning(Current);    // Collect waveforms
                        UInt32 AcceptedTriggers = board.TriggerCount;
                        UInt32 MaxAcqInMemory = board.NumWFInMemory;

                        NumTotalFired = NumTotalFired + Current;   // Update count
                        bool ok = false;
                        zaltaRel.delegateProcessDataAll handler = dataEventHandler;
                        if (handler != null)  // Any outside link?????
                        {
                            ok = handler(BoardNumber, R, AcceptedTriggers, MaxAcqInMemory);
                            if (ok == false)  // Indicates user does NOT want any more data
                            {
                                OKtoContinue = false;
                            }
                        }
                        NumTotalCollected = NumTotalCollected + Current;

                        // Adjust thread priority so that when we are in danger of missing 
                        // triggers because we are behind in the data processing then 
                        // raise the priority.

                        // NOTE that this loop NEEDS to be a button click thread, not a 
                        // dispatch thread. So if this function is called on the OPC or async delegate thread, 
                        // we need to spin off another thread.

                        // Figure out how far we are behind the collection.
                        double dl = ((double)board.TriggerCount - (double)NumTotalFired) /
                            (double)MaxAcqInMemory * 100.0;

                        if (dl > 50)   // Raise the priority as much as possible.
                            System.Threading.Thread.CurrentThread.Priority =
                                ThreadPriority.Highest;
                        else if (dl > 10)
                        {
                            // This may slow down the 81G program and should be looked at
                            // and removed if too slow, but we do need the data.
                            System.Threading.Thread.CurrentThread.Priority =
                                ThreadPriority.AboveNormal;
                        }
                        else
                            System.Threading.Thread.CurrentThread.Priority =
                                ThreadPriority.Normal;

                        if (SwitchToFastDMA)
                        {
                            SkipSlowDMA = true;
                        }
                    }
                }
                catch (exDMATimeout)     // No waveform got caught in DMA.
                {
                    OKtoContinue = false;  // Quit after this one
                    this.FireDisplayErrorEvent("No Triggers found.");   // Trigger send it down.
                }
                catch (Exception e)
                {
                    OKtoContinue = false;  // Quit after this one
                    this.FireDisplayErrorEvent("Error During Collecting: " + e.ToString());
                }

            }
        }
    }
}
