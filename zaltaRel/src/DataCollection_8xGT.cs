using System;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL8xGT;
using System.Threading;
using nsNorriRix.nsAPI;

namespace zaltaRel
{
    /// <summary>
    /// The optimized class that handles collecting data for the Diagnostic program.
    /// </summary>
    /// <remarks>
    /// <para>The original DataCollection object implemented the AL212 multi-shot
    /// trigger mode. This mode integrates 100K triggers into a single waveform before exiting.
    /// That is what is done for acquisition instruments.</para>
    /// 
    /// <para>In the case of the 81GT diagnostics program though this mode needed to be 
    /// replaced because individual waveforms for each trigger are returned and each waveform
    /// needs to be stored. This is done because the 81GT can return a limited number of waveforms
    /// (set in the software) and needs a data element per waveform for each trigger.</para>
    /// </remarks>
    public class DataCollection_8xGT : DataCollectionBase
    {
        private nsNorriRix.nsAPI.AL8xGT board_8xGT;

        /// <summary>True if an error happend during the collection process.</summary>
        public bool ErrorHappened = false;
        /// <summary>Contains errors detected in the collection.</summary>
        public string ErrorString = "";

        /// <summary>
        /// Constructs a DataCollection_8xGT object.
        /// </summary>
        /// <remarks>
        /// <para>The waveform priority buffer is used to store important waveforms and 
        /// that waveform subset is returned with the higher priority.</para>
        /// 
        /// <para>During calibrate and noise and non specific triggering the widths 
        /// are not used and so only the order or the widths is important. Important 
        /// for calibrate, background noise, background rms an clock noise.</para>
        /// 
        /// <para>The times based on vop are not currently used and so even though in 
        /// calibrate mode the user may specify the wrong value it will not cause an error.</para>
        /// 
        /// <para>On AL82GT and AL81GT: Note that bridge detection is disabled when 
        /// priority buffer is used(errors if used incorrectly) and so waveforms will always 
        /// be returned, just not the full record length.</para>
        /// </remarks>
        /// <param name="BoardNumber"><para>The number assigned to this board (invalid for now).</para>
        /// <seealso cref="IBoard.SerialNumber"/></param>
        /// <param name="brd">A reference to an AL8xGT board object.</param>
        /// <param name="a">Filled in with the correct information for this AL8xGT.</param>
        /// <param name="t">The total number of triggers to collect.</param>
        /// <param name="n">The number to collect per reply.</param>
        /// <param name="SlowDMA">Slow down the start of DMA.</param>
        /// <param name="STF">Switch to fast DMA at the end of the collection.</param>
        /// <param name="HardwareReturnType">Indicates if the type of data that will be produced. <c>true</c> for hardware and <c>false</c> for library mode.</param>
        public DataCollection_8xGT(int BoardNumber, IBoard brd, nsNorriRix.nsAPI.AcqParams a,
            int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType) 
            : base(BoardNumber, brd, a, t, n, SlowDMA, STF, HardwareReturnType)
        {
            board_8xGT = (nsNorriRix.nsAPI.AL8xGT)((AL8xGTBoard)brd).Board;
        }

        /// <summary>Performs the data collection for the board.</summary>
        /// <remarks><para>The collection loop sends data back to the client.</para></remarks>
        public override void CollectData()
        {
            int Current = this.NumToCollect;
            int NumTotalCollected = 0;
            int NumTotalFired = 0;
            
            // Don't call slow DMA en no triggers are at the board.
            this.SkipSlowDMA = false;

            // Used for running the priority level thread and the DMA write speed.
            int Usage = 0, NewUsage = 0;
            try
            {
                while ((NumTotalCollected < this.TotalToCollect) && this.OKtoContinue)
                {
                    board_8xGT.board.hardware.FPGA.LED2 = LedColors.Black;
                    board_8xGT.SetProfileRegister(eProfileRegister.ScanManWait);

                    // Calculate the number to collect per transfer and 
                    // get the last few when we are close to the end.
                    int LeftToCollect = this.TotalToCollect - NumTotalCollected;
                    if (LeftToCollect < this.NumToCollect) Current = LeftToCollect;

                    // Handle triggers returning more slowly because of too
                    // small of a reset time at worst case for each trigger.
                    // Don't call if low number of trigs.
                    if (this.SlowDMA && !this.SkipSlowDMA)
                    {
                        while (this.OKtoContinue && 
                            (NumTotalFired + Current > (UInt32)this.board.TriggerCount))
                        {
                            Thread.Sleep(50);  // waits for some triggers to get built
                        }
                    }
                    if (this.OKtoContinue)
                    {
                        Result[] waveforms = null;
                        AcqResult[] resultsAL = null;
                        if (this.hardwareReturnType)
                        {
                            waveforms = board_8xGT.CollectFreeRunningHW(Current);
                        }
                        else
                        {
                            resultsAL = board_8xGT.CollectFreeRunning(Current);
                        }
                        UInt32 AcceptedTriggers = this.board.TriggerCount;
                        UInt32 MaxAcqInMemory = this.board.NumWFInMemory;

                        NumTotalFired = NumTotalFired + Current;   // Update count

                        board_8xGT.SetProfileRegister(eProfileRegister.DataEvent);
                        bool ok = false;
                        if (this.hardwareReturnType)
                        {
                            ok = FireDataEventHW(BoardNumber, waveforms, AcceptedTriggers, MaxAcqInMemory);
                        }
                        else
                        {
                            ok = FireDataEvent(BoardNumber, resultsAL, AcceptedTriggers, MaxAcqInMemory);
                        }
                        board_8xGT.SetProfileRegister(eProfileRegister.EventDone);
                        if (ok == false)  // Indicates user does NOT want any more data
                        {
                            this.OKtoContinue = false;
                        }
                        NumTotalCollected = NumTotalCollected + Current;

                        // Adjust thread priority so that when we are in danger of 
                        // missing triggers because we are behind in the data 
                        // processing then raise the priority.

                        // Figure out how far we are behind the collection.
                        double dl = ((double)board.TriggerCount - (double)NumTotalFired) / 
                            MaxAcqInMemory * 100.0;

                        if (dl > 50)
                            NewUsage = 2; // highest
                        else if (dl > 10)
                            NewUsage = 1; // above normal
                        else
                            NewUsage = 0; // normal, but above only matters for Vista

                        // cut down on thread switching being that they are expensive
                        if (NewUsage != Usage)
                        {
                            if (NewUsage == 0)
                                System.Threading.Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
                            else if (NewUsage == 1)
                                System.Threading.Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
                            else
                                System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Highest;
                            Usage = NewUsage;
                        }

                        if (this.SwitchToFastDMA)
                        {
                            this.SkipSlowDMA = true;
                        }
                    }
                } // End main while loop
            } // End Try
            catch (nsNorriRix.nsAPI.exDMATimeout timeout) // No waveform got caught in DMA.
            {
                this.OKtoContinue = false;  // Quit after this one
                this.FireDisplayErrorEvent("No Triggers found.");   // Trigger send it down.
                ErrorHappened = true;
                ErrorString = "DMA Timeout " + timeout.Message;

            }
            catch (Exception e) // Other exceptions.
            {
                this.OKtoContinue = false;  // Quit after this one
                this.FireDisplayErrorEvent("Error During Collecting: " + e.ToString());
                ErrorHappened = true;
                ErrorString = "Error Data " + e.Message;

            }
            board_8xGT.SetProfileRegister(eProfileRegister.IDLE);
        } // End CollectData
    }
}
