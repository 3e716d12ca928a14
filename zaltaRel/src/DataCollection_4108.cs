/*
 * Pulls waveform batches from the board in chunks until the requested total is reached or
 * OKtoContinue is cleared, passing each batch to the data event. In slow DMA mode it first waits
 * until enough triggers have occurred for the next batch. It raises the thread priority as the
 * backlog of untaken waveforms grows. Exceptions are caught and kept in ErrorHappened and
 * ErrorString rather than thrown to the caller.
 */
using System;
using Microsoft.Win32;

using System.Threading;

namespace zaltaRel {
	/// <summary>
	/// Summary description for DataCollection.
	/// </summary>

	public class DataCollection_4108: DataCollectionBase  {

		private nsNorriRix.nsAPI.AL4108 board_4108;
		public bool ErrorHappened = false;
		public string ErrorString = "";

		public DataCollection_4108(int BoardNumber, IBoard brd, nsNorriRix.nsAPI.AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType): base(BoardNumber, brd, a, t, n, SlowDMA, STF, HardwareReturnType) {
			// The cast throws if brd is not an AL4108Board.
			board_4108 = (nsNorriRix.nsAPI.AL4108)((AL4108Board)brd).Board;
		}

		public override void CollectData() {
		
			int CollectNow = NumToCollect;
			int CollectLeft;
			int ActualCollected = 0;
			int SlowDMACollected = 0;

			SkipSlowDMA = false;

			int Toggle = 0;
			int OldToggle = 0;
			try {
				while (ActualCollected < TotalToCollect && OKtoContinue) {
					CollectLeft = TotalToCollect - ActualCollected;
					// Only the last pass shrinks: with TotalToCollect 250 and NumToCollect 100,
					// passes take 100, 100 and 50.
					if (CollectLeft < NumToCollect) CollectNow = CollectLeft;
					if (SlowDMA && !SkipSlowDMA) {
					// Polls every 50 ms until triggers cover what was already taken plus this
					// batch; clearing OKtoContinue ends the wait.
					while (OKtoContinue && ((SlowDMACollected + CollectNow) > (long) board.TriggerCount))
						Thread.Sleep(50);
					}

					if (OKtoContinue) {
						nsNorriRix.nsHardware.Result[] r = null;
						nsNorriRix.nsAPI.AcqResult[] a = null;
						if (hardwareReturnType) {
							r = board_4108.CollectFreeRunningHW(CollectNow);
						} else {
							a = board_4108.CollectFreeRunning(CollectNow);
						}
						uint Count = board.TriggerCount; //DataTriggerCount
						uint WFInMemory = (uint) board.NumWFInMemory; //dataWFInMemory
						SlowDMACollected += CollectNow;
						bool OKtoConInner;
						if (hardwareReturnType) {
							OKtoConInner = FireDataEventHW(BoardNumber, r, Count, WFInMemory);
						} else {
							OKtoConInner = FireDataEvent(BoardNumber, a, Count, WFInMemory);
						}
						// A handler returning false stops the loop, but this batch still counts as
						// collected.
						if (!OKtoConInner) {
							OKtoContinue=false;
						}

						ActualCollected += CollectNow; //added to ensure we stop when done.

						// Backlog as a percent of memory: 600 triggers, 500 collected and 1000 in
						// memory give 10, which is not above 10, so Toggle is 0.
						double percentLeft = (double)(board.TriggerCount - SlowDMACollected) / WFInMemory * 100.0;
						if (percentLeft > 50)
						{
							Toggle = 2;
						}
						else if (percentLeft > 10)
						{
							Toggle = 1;
						}
						else
						{
							Toggle = 0;
						}
						// Priority is set only when the band changes.
						if (Toggle != OldToggle)
						{
							if (Toggle == 0)
							{
								Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
							}
							else if (Toggle == 1)
							{
								Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
							}
							else
							{
								Thread.CurrentThread.Priority = ThreadPriority.Highest;
							}
							OldToggle = Toggle;
						}

						// Once fast DMA is requested, trigger waits stay off for the rest of the
						// run.
						if (this.SwitchToFastDMA) {
							SkipSlowDMA = true;
						}
					} //end of the if collect aborted...
				} //end of while

			}  catch (nsNorriRix.nsAPI.exDMATimeout ex) {
				OKtoContinue = false;
				FireDisplayErrorEvent("No Triggers found.");
				ErrorHappened = true;
				ErrorString = "DMA Timeout " + ex.Message;
			}
			catch(Exception e) {
				OKtoContinue = false;
				FireDisplayErrorEvent("Error During Collecting: " + e.ToString());
				ErrorHappened = true;
				ErrorString = "Error Data " + e.Message;
			}
		}


	}
}
