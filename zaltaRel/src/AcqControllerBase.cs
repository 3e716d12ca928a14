/*
 * Builds a set of acquisition boards from the driver's board list and a configuration file, then
 * runs one collection across every enabled board with a background thread per board. The
 * constructor reads its settings, maps each slot to a driver index, and picks a board wrapper and
 * parameter type for each driver board type; shell boards are appended after the real ones.
 * CollectAll starts every enabled board, creates its collection object and thread, signals that
 * the boards are armed, waits for all threads and then stops every board. Data and error events
 * from the threads are forwarded to this object's own subscribers, and AsyncCollectData runs
 * CollectAll in the background, reporting the outcome through CollectDoneEvent.
 */
using System;
using System.Diagnostics;
using System.Threading;
using nsNorriRix.nsAPI;
using nsHardware=nsNorriRix.nsHardware;

namespace zaltaRel
{
	public class AcqControllerBase
	{
		public event delegateStatusUpdate statusEvent;
		public event delegateBoardsArmed armedEvent;
		public event delegateAsyncCollectDone CollectDoneEvent; 
		public event delegateDisplayError DisplayErrorEvent;
		public event delegateDataReady DataEvent;
		/// <summary>
		/// boards, AcqParams and boardEnables are parallel arrays indexed by slot, with real boards
		/// first and shell boards after them.
		/// </summary>
		public IBoard[] boards;
		public AcqParams[] AcqParams;
		public bool[] boardEnables;
		/// <summary>
		/// Holds the total slot count including shell boards, not the count passed to the
		/// constructor.
		/// </summary>
		public int NumBoards;
		/// <summary>
		/// Recreated by each CollectAll with one entry per slot; entries for disabled boards stay
		/// null, and threads follows the same layout.
		/// </summary>
		private DataCollectionBase[] collectThread;
		private Config cfg;
		public bool useExternalTrigger;		// Flag that all boards should use external trigger
		private IAsyncResult AsyncResult;
		/// <summary>
		/// A boxed bool that is read and written only under collectAllLock; it lets CollectAll
		/// reject a second call while one is already running.
		/// </summary>
		public object CollectAllRunning = false;
		private readonly object collectAllLock = new object();
        public TraceSwitch tsMainTrace = new TraceSwitch("AcqControllerSwitch","AcqController Trace Switch");
        private Thread[] threads;
        private bool hardwareEvents = false;

		public AcqControllerBase(int NumBoards)
			: this(NumBoards, null, false)
		{
 		}
		public AcqControllerBase(int NumBoards,delegateStatusUpdate dsu,bool Create8xGTAs1GHz)
		{
			bool IGNORE = true;
			bool HIGHSPEED=true;
			int ShellCount = 0;

			// Check To see if we should ignore User Defined Board Numbers
			try
			{
				// Each setting is parsed in its own try block, so a missing or malformed value
				// resets only that setting to its default.
				cfg = new Config("ALN_Controls_Config.xml","BoardNumbers");
				IGNORE = bool.Parse(cfg.GetKey("IGNORE","false"));
				HIGHSPEED = bool.Parse(cfg.GetKey("HIGHSPEED","true"));
			}
			catch
			{
				IGNORE = true;
				HIGHSPEED = true;
			}

			// Now see if to add Shell Cards, default is none.
			try
			{
				ShellCount = Int32.Parse(cfg.GetKey("UseShell","0"));
			}
			catch
			{
				ShellCount = 0;
			}

			// Should we both looking for an External Clock
			try
			{
				this.useExternalTrigger = bool.Parse(cfg.GetKey("ExternalClock","false"));
			}
			catch
			{
				this.useExternalTrigger = false;
			}

            // Should we change the HighSpeed Check because of some settings.
            if(Create8xGTAs1GHz)
            {
                // This affects only the board constructors that take HIGHSPEED: AL212, AL8200 and
                // the AL8100 group.
                HIGHSPEED = false;
            }

            // Real slots take serials from keys Board0, Board1 and so on, with 0 when a key is
            // unreadable; shell slots are numbered from 0. For example, 2 boards plus 1 shell
            // gives a length of 3 and SNList[2] = 0.
            int[] SNList = new int[NumBoards + ShellCount];

			// Try to read the board serial numbers from file.
			for(int i=0;i<NumBoards;i++)
			{
				try
				{
					SNList[i] = System.Convert.ToInt32(cfg["Board" + i.ToString()]);
				}
				catch
				{
					SNList[i] = 0;
				}
			}

			for(int i=NumBoards;i<NumBoards+ShellCount;i++)
			{
				SNList[i] = i-NumBoards;
			}

			if(dsu != null)
			{
				// Subscribing before the boards are created lets the caller receive the "Created
				// Board" status messages fired below.
				statusEvent += dsu;		// need to do this early, so we can catch the createing boards response
			}

			this.NumBoards = NumBoards + ShellCount;
			boards = new IBoard[NumBoards+ShellCount];				
			AcqParams = new AcqParams[NumBoards+ShellCount];
			boardEnables = new bool[NumBoards+ShellCount];
			nsNorriRix.nsAPI.ALDriver all = new nsNorriRix.nsAPI.ALDriver();	

			// Create the Boards
			for(int i=0;i<NumBoards;i++)
			{
				int CardNumber;

				// Look for the use of Serial Numbers to be false.
				if(IGNORE)
				{
					// Let Driver order them with lowest Serial Number being 0
					CardNumber = i;
				}
				else
				{
					// Locate Index Based on the Serial Number Present
					CardNumber = this.LocationBoardSerialNumber((int)SNList[i]);
				}

				// Get the type so we know what to access.
				nsNorriRix.nsAPI.eBoardType myBT = all.boards[CardNumber].BoardType;

				// The driver's board type selects both the wrapper class and the matching
				// AcqParams subtype. Every supported case also enables the slot.
				switch(myBT)
				{
					case eBoardType.AL212:
						AL212 al = new AL212(CardNumber,HIGHSPEED);
						boards[i] = new ALx200Board(al);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL212();
						boardEnables[i] = true;
						break;
					case eBoardType.AL8200:
						AL8200 a8200 = new AL8200(CardNumber,HIGHSPEED);
						boards[i] = new ALx200Board(a8200);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL8200();
						boardEnables[i] = true;
						break;
					case eBoardType.AL500:
						AL500 am81g = new AL500(CardNumber);
						boards[i] = new AL81GBoard(am81g);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL1G();
						boardEnables[i] = true;
						break;
					case eBoardType.AL1G:
						AL1G a1g = new AL1G(CardNumber);
						boards[i] = new AL81GBoard(a1g);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL1G();
						boardEnables[i] = true;
						break;
					case eBoardType.AL8810:
					case eBoardType.AL8300:
					case eBoardType.AL8500:
					case eBoardType.AL8360:
					case eBoardType.AL8860:
					case eBoardType.AL8510:
					case eBoardType.AL8370:
					case eBoardType.AL8870:
					case eBoardType.AL8125:
					// the names nsAPI.ALDriver gives the 8xGT boards
					case eBoardType.AL82G: case eBoardType.AL83G:
					case eBoardType.AL8xGT1: case eBoardType.AL8xGT2: case eBoardType.AL8xGT3:
					case eBoardType.AL8xGT15: case eBoardType.AL8xGT05: case eBoardType.AL8xGTS1:
					case eBoardType.AL8xGTS2: case eBoardType.AL8xGTS3: case eBoardType.AL8xGTS15:
					case eBoardType.AL8xGTS05: case eBoardType.AL8xGT05A: case eBoardType.AL8xGT052A:
					case eBoardType.AL8xGT10A: case eBoardType.AL8xGTS05A: case eBoardType.AL8xGTS052A:
					case eBoardType.AL8xGTS10A:
						// This group always passes false for the high-speed argument, unlike the
						// AL8100 group below, which passes HIGHSPEED.
						AL8xGT a8xgt = new AL8xGT(CardNumber,1,false);
						boards[i] = new AL8xGTBoard(a8xgt);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL8xGT();
						boardEnables[i] = true;
						break;
					case eBoardType.AL8100:
					case eBoardType.AL8145:
					case eBoardType.AL8215:
					case eBoardType.AL810P:
						AL8xGT a8xgt1 = new AL8xGT(CardNumber,1,HIGHSPEED);
						boards[i] = new AL8xGTBoard(a8xgt1);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL8xGT();
						boardEnables[i] = true;
						break;
					case eBoardType.AL4108:
						AL4108 al4108 = new AL4108(CardNumber);
						boards[i] = new AL4108Board(al4108);
						AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_AL4108();
						boardEnables[i] = true;
						break;
					// An unsupported type aborts construction with an exception. A serial of -1
					// gets its own message.
					default:
						if(all.boards[CardNumber].SerialNumber == -1)
						{
							throw new System.ApplicationException("Board Serial Number returned -1, Please try to reboot or Contact Northwind Instruments.");
						}
						else
						{
							throw new System.ApplicationException("Interface for " + myBT.ToString() + ", SN: " + all.boards[CardNumber].SerialNumber + " not yet supported.");
						}
				}
				String s = "Created Board " + i.ToString() + " SN: " + boards[i].SerialNumber.ToString();
				FireStatusEvent(s);
				Trace.WriteLineIf(tsMainTrace.TraceVerbose,s,"<AcqControllerAll(int)>");
			}

			// Now deal with the shell cards we need to add
			for(int i=NumBoards;i<NumBoards+ShellCount;i++)
			{
				// Shell boards are numbered from 0 at the first shell slot and are never looked up
				// in the driver list.
				ALShell shell = new ALShell(i-NumBoards,1,false);
				boards[i] = new ALShellBoard(shell);
				AcqParams[i] = new nsNorriRix.nsAPI.AcqParams_ALShell();
				boardEnables[i] = true;
			}
		}

        /// <summary>
        /// Use MultishotEvents Interrupts 
        /// </summary>
        public bool HardwareEvents
        {
            get
            {
                return this.hardwareEvents;
            }
            set
            {
                this.hardwareEvents = value;
            }
        }

		public uint NumberofAcquisitionsMemoryCanHold(int board)
		{
			return boards[board].NumWFInMemory;
		}

		public int NumberofBoards()
		{
			return boards.Length;
		}

		public void ClearDataEvent()
		{
			this.DataEvent = null;
		}
		/// <summary>
		/// Clears each running collection's continue flag, then waits for its thread to finish, so
		/// the call blocks until every thread has returned.
		/// </summary>
		public void STOPCollecting()
		{
			for (int i=0;i<NumBoards;i++)
			{
				if(this.collectThread != null)
				{
					if(collectThread[i] != null)
					{
						collectThread[i].OKtoContinue = false;
						this.threads[i].Join();
					}
				}
			}
		}
		/// <summary>
		/// Same signal as STOPCollecting, but the threads are aborted instead of joined.
		/// </summary>
		public void AbortCollecting()
		{
			for (int i=0;i<NumBoards;i++)
			{
				if(this.collectThread != null)
				{
                    if(collectThread[i] != null)
					{
						collectThread[i].OKtoContinue = false;
						this.threads[i].Abort();
					}

				}
			}
		}
        /// <summary>
        /// Synchronous Data Collection.  Doesn't return to caller until total is collected.
        /// </summary>
        /// <param name="total">Number of Acquisitions to collect.</param>
        /// <param name="n">Number of Points collected</param>
		public void CollectAll(int total, int n)
		{
            // Test to verify a previous async call has completed.

            if (total > 1) GC.Collect();
            // The check and set happen under one lock, so only one caller can claim the running
            // flag. The rejection throws before the try block below, so it leaves the running
            // call's flag untouched.
            lock (collectAllLock)
            {
                if ((bool)CollectAllRunning)
                {
                    System.Diagnostics.Trace.WriteLineIf(this.tsMainTrace.TraceError, "CollectAll Already Running", "<CollectAll>");
                    throw new System.ApplicationException("CollectAll is All ready running.");
                }
                else
                {
                    CollectAllRunning = true;
                }
            }
			try
			{
				// A thread name can be assigned only once, so it is set only when the thread has
				// none.
				if(Thread.CurrentThread.Name == null)
				{
					Thread.CurrentThread.Name = "AcqControllerAll CollectAll";
				}
				// Fresh arrays keep entries from a previous run from being stopped or joined
				// again.
				this.threads = new Thread[NumBoards];						// 2/1/05 Create here to make sure all our ok.
				collectThread = new DataCollectionBase[NumBoards];			// 2/1/05 Create here to make sure all our ok.
				for(int i=0;i<NumBoards;i++)
				{
					if(boardEnables[i])
					{	
						int n1 = total;
						// Each board is started before its collection object and thread exist, so
						// the hardware is running when the thread begins reading.
						this.boards[i].StartCollection(AcqParams[i],n);
						boards[i].EncTrigMultiShotStart();
						// In the software trigger modes the triggers come from the collection itself, so it can't wait for them first.
						bool softwareTrigger = AcqParams[i].TriggerMode == nsNorriRix.nsAPI.AcqParams.eTriggerMode.Software || AcqParams[i].TriggerMode == nsNorriRix.nsAPI.AcqParams.eTriggerMode.SoftwareSMCOutDisable;
						// The wait-for-trigger argument is false in the software trigger modes, so
						// those collections do not wait for a trigger before running.
						collectThread[i] = boards[i].CreateDataCollection(i,AcqParams[i],n1,n,!softwareTrigger,true,this.hardwareEvents);
                        collectThread[i].dataEvent += new delegateProcessDataAll(AcqControllerAll_dataevent);
                        collectThread[i].dataEventHW += new delegateDataReadyHW(AcqControllerBase_dataEventHW);
						collectThread[i].DisplayErrorEvent += new delegateDisplayError(AcqControllerAll_DisplayErrorEvent);
						this.threads[i] = new Thread(new ThreadStart(collectThread[i].CollectData));
						this.threads[i].Name = "Board " + i.ToString() + " Collect Thread";
						// Background threads do not keep the process alive if it exits during a
						// collection.
						this.threads[i].IsBackground = true;				// So it will exit with main process....
						threads[i].Start();
					}
				}
                
				// Fires once every enabled thread has been started, without waiting for any data.
				if(this.armedEvent != null)
				{
					this.armedEvent();
				}
				// Now wait for them all to exit so we can return !
				for(int i=0;i<NumBoards;i++)
				{
					// Only enabled slots have threads, so disabled slots are skipped here to avoid
					// joining a null entry.
					if(boardEnables[i])
					{
						threads[i].Join();
					}
				}
				// StopCollection is called on every slot, disabled ones included.
				for(int i=0;i<NumBoards;i++)
				{
					boards[i].StopCollection();
				}
                if (total > 1) GC.Collect();
			}
			catch
			{
				// On any failure, threads that are still alive are told to stop and are joined,
				// every board is stopped, and the original exception is rethrown.
				for(int i=0;i<NumBoards;i++)
				{
					if(threads != null && threads[i] != null && threads[i].IsAlive)
					{
						collectThread[i].OKtoContinue = false;
						threads[i].Join();
					}
				}
				for(int i=0;i<NumBoards;i++)
				{
					boards[i].StopCollection();
				}
				throw;
			}
			finally
			{
				// Clears the flag on success and on failure, so a later CollectAll can run.
				lock (this.collectAllLock)
				{
					CollectAllRunning = false;
				}
			}
		}
		/// <summary>
		/// NumPoints becomes CollectAll's total (the number of acquisitions) and PaT becomes n. The
		/// method returns at once, and the result is reported in AsyncCollectCallbackMethod.
		/// </summary>
		public void AsyncCollectData(int NumPoints,int PaT)
		{
			delegateCollect dc = new delegateCollect(CollectAll);
			AsyncResult = dc.BeginInvoke(NumPoints,PaT,new AsyncCallback(AsyncCollectCallbackMethod),dc);
		}
		#region Support Methods
		/// <summary>
		/// Linear search over a fresh driver list in which the first board whose serial matches
		/// wins. If no board matches, it throws instead of returning -1.
		/// </summary>
		private int LocationBoardSerialNumber(int Number)
		{
			int index = -1;
			nsNorriRix.nsAPI.ALDriver all = new nsNorriRix.nsAPI.ALDriver();	

			for(int i=0;i<all.boards.Length;i++)
			{
                if(System.Convert.ToInt32(all.boards[i].SerialNumber) == Number)
				{
					index = i;
					break;
				} 
			}
			if(index == -1)
				throw new ApplicationException("Can't locate the board Serial Number " + Number);
			return index;
		}
		/// <summary>
		/// EndInvoke rethrows any exception raised by CollectAll. Its message is passed to
		/// CollectDoneEvent with the error flag set, and the event is raised from the finally block
		/// so that it fires on success and failure alike.
		/// </summary>
		private void AsyncCollectCallbackMethod(IAsyncResult ar)
		{
			// be sure to capture the return value here as well as cleanup!
			bool collectError = false;
			string collectMessage = "";
			try
			{
				delegateCollect dc = (delegateCollect)ar.AsyncState;
				dc.EndInvoke(ar);
			}
			catch(Exception ex)
			{
				collectError = true;
				collectMessage = ex.Message;
			}
			finally
			{
				if(this.CollectDoneEvent != null)
				{
					this.CollectDoneEvent(collectError,collectMessage);
				}
			}
		}
		#endregion
		#region Event Wireup
		private void FireStatusEvent(string s)
		{
			if(this.statusEvent != null)
				statusEvent(s);
		}
		private void FireDisplayErrorEvent(string error)
		{
			if(this.DisplayErrorEvent != null)
				this.DisplayErrorEvent(error);
		}
		private void FireDataReadyEvent(int BoardNum,AcqResult[] b,UInt32 Triggers,UInt32 MaxAcq)
		{
			// Copying the delegate to a local means an unsubscribe between the check and the call
			// cannot leave a null to invoke.
			delegateDataReady handler = this.DataEvent;
			if(handler != null)
			{
				handler(BoardNum,b,Triggers,MaxAcq);
			}
		}
		private void AcqControllerAll_DisplayErrorEvent(string error)
		{
			FireDisplayErrorEvent(error);
		}
		/// <summary>
		/// Always returns true to the collection thread, whether or not anyone is subscribed to
		/// DataEvent.
		/// </summary>
		private bool AcqControllerAll_dataevent(int BoardNum,AcqResult[] b,UInt32 Triggers,UInt32 MaxAcq)
		{
			FireDataReadyEvent(BoardNum,b,Triggers,MaxAcq);
			return true;
		}
        public event delegateDataReadyHW dataEventHW;
        /// <summary>
        /// Returns false when there are no subscribers. With several subscribers, the multicast
        /// call returns the last handler's result.
        /// </summary>
        private bool FireDataReadyEventHW(int BoardNum, nsHardware.Result[] b, UInt32 Triggers, UInt32 MaxAcq)
        {
            if (this.dataEventHW != null)
            {
                return this.dataEventHW(BoardNum, b, Triggers, MaxAcq);
            }
            else
            {
                return false;
            }
        }
        private bool AcqControllerBase_dataEventHW(int BoardNum, nsHardware.Result[] b, UInt32 Triggers, UInt32 MaxAcq)
        {
            return FireDataReadyEventHW(BoardNum, b, Triggers, MaxAcq); 
        }
		#endregion

		#region Async Methods
		/// <summary>
		/// Matches CollectAll's signature so that BeginInvoke can run it on another thread.
		/// </summary>
		private delegate void delegateCollect(int total,int n);
		#endregion
	}
}
