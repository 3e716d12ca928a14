/*
 * Hosts one tab per digitizer board and sends collection, display and settings work through
 * per-board controls and one shared acquisition controller. Init must run first: CreateACObject
 * reads the board count from the driver, builds the controller and a typed board control per
 * board, and subscribes to their events. AsyncCollectData copies each enabled board's parameters
 * and gate tree into the controller. Controller data callbacks park the newest batch in a
 * per-board slot, and a self-rearming thread timer marshals that slot to the UI for the selected
 * tab. ToXML and FromXML wrap each board control's own XML and two visibility flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using nsNorriRix.nsHardware;
using nsNorriRix.nsAPI;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;

namespace zaltaRel
{
    /// <summary>
    /// Index i in boards, gateControls, acqControls, boardControls and both waveform slot arrays
    /// refers to the same board; all six arrays are sized together in CreateACObject.
    /// </summary>
    public class AcqMultiControl : System.Windows.Forms.UserControl, IMultiEncoder,  IAcquisition, IXML
    {
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Set from the driver and then overwritten with the controller's NumBoards, so the
        /// controller's count sizes every array.
        /// </summary>
        int numBoards = 0;
        AcqControllerBase acqController;
        private IBoard[] boards;
        private ALGateScopeControl[] gateControls;
        private IAcqControl[] acqControls;
        private IBoardControl[] boardControls;
        /// <summary>
        /// One pending display result per board, written by the data callbacks and consumed and
        /// nulled by UpdateWaveforms or UpdateWaveformsHW.
        /// </summary>
        AcqResult[] waveformUpdates;
        Result[] waveformUpdatesHW;

        /// <summary>
        /// One-shot timer: it is armed with a period of -1, so each tick must re-arm it through
        /// Change.
        /// </summary>
        System.Threading.Timer updateTimer_new;

        /// <summary>
        /// Designer timer, disabled when a collection completes.
        /// </summary>
        private System.Windows.Forms.Timer updateTimer;

        //Events
        private delegateOpenFFT openFFTHandler;
        /// <summary>
        /// Synchronized add and remove hold a lock on this instance, so subscriptions made from
        /// different threads do not overwrite each other; the other events below follow the same
        /// pattern.
        /// </summary>
        public event delegateOpenFFT eventOpenFFT
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                openFFTHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                openFFTHandler -= value;
            }
        }

        private delegateOpenResult openResultsHandler;
        public event delegateOpenResult eventOpenResults
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                openResultsHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                openResultsHandler -= value;
            }
        }

        private delegateFreeRunResult freeRunResultHandler;
        public event delegateFreeRunResult eventFreeRunResult
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                freeRunResultHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                freeRunResultHandler -= value;
            }
        }


        private System.Windows.Forms.MethodInvoker boardEnableChangedHandler;
        public event System.Windows.Forms.MethodInvoker eventBoardEnableChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine and Delegate.Remove are the long form of += and -= used by the
                // other events.
                boardEnableChangedHandler = (System.Windows.Forms.MethodInvoker)System.Delegate.Combine(boardEnableChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                boardEnableChangedHandler = (System.Windows.Forms.MethodInvoker)System.Delegate.Remove(boardEnableChangedHandler, value);
            }
        }
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Chosen per collection by AsyncCollectData; when false, timer ticks skip display but
        /// still re-arm.
        /// </summary>
        bool displayAScans = true;

        public AcqMultiControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The single-callback constructor leaves the timer stopped until StartWaveformUpdating
            // calls Change.
            updateTimer_new = new System.Threading.Timer(new System.Threading.TimerCallback(UpdateTimer));
        }

        /// <summary>
        /// Sizes the tab control, then its pages, so the pages use the already updated tab control
        /// size.
        /// </summary>
        void AcqMultiControlAll_Load(object sender, System.EventArgs e)
        {
            DoSizing();
            DoTabSizing();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                updateTimer_new.Dispose();
            }
            base.Dispose(disposing);
        }


        private void FireOpenFFT(IFormInterface cnt)
        {
            if (openFFTHandler != null)
            {
                // Handlers run on the thread that raised the board control's event.
                openFFTHandler(cnt);	// Now call the event... 
            }
        }


        /// <summary>
        /// Switch named AcqMultiControlAll; TraceInfo gates the board-count message and
        /// TraceVerbose gates the serial-number listing.
        /// </summary>
        public TraceSwitch tsMainTrace = new TraceSwitch("AcqMultiControlAll", "Main Switch");

        /// <summary>
        /// Rebuilds the controller and every tab; calling it again replaces the arrays and the
        /// controller, and the new controller's events are wired again.
        /// </summary>
        void CreateACObject(bool EventType, bool FreeRunSoftwareTrigger, bool Start8xGTsIn1GHz)
        {
            // Driver instance used here only to count installed boards.
            ALDriver numboardObject = new ALDriver();
            // Create the number of boards from the system
            numBoards = numboardObject.boards.Length;
            Trace.WriteLineIf(tsMainTrace.TraceInfo, String.Format("Using {0} A/D Board(s)", numBoards), "CreateAMObject");

            // The trailing flag is passed straight to the controller; Init without it passes
            // false.
            acqController = new AcqControllerBase(numBoards, null, Start8xGTsIn1GHz);
            acqController.HardwareEvents = EventType;
            numBoards = acqController.NumBoards;

            if (tsMainTrace.TraceVerbose)
            {
                for (int i = 0; i < acqController.boards.Length; i++)
                {
                    Trace.WriteLine(String.Format("  Board {0} is SerialNumber {1}", i, acqController.boards[i].SerialNumber));
                }
            }

            this.boards = new IBoard[numBoards];
            this.gateControls = new ALGateScopeControl[numBoards];
            this.acqControls = new IAcqControl[numBoards];
            this.boardControls = new IBoardControl[numBoards];
            waveformUpdates = new AcqResult[numBoards];
            waveformUpdatesHW = new Result[numBoards];

            // Removes the designer placeholder page before board pages are added.
            tabControl1.Controls.Clear();

            for (int i = 0; i < numBoards; i++)
            {
                boards[i] = acqController.boards[i];

                TabPage tp = new TabPage("Board" + i.ToString());
                tp.Name = "Board" + i.ToString();
                // Page size matches DoTabSizing: 8 px narrower and 26 px shorter than the tab
                // control.
                tp.Size = new Size(this.tabControl1.Width - 8, this.tabControl1.Height - 26);


                IBoardControl brdCont = null;

                // Each board's runtime type chooses its control type; a board matching none of
                // these leaves brdCont null, so no tab is added and that index stays null in all
                // control arrays.
                if (boards[i] is ALx200Board)
                {
                    brdCont = new Acqx200BoardControl();
                    brdCont.Location = new System.Drawing.Point(0, 0);
                    brdCont.Name = "Acq8200BoardControl" + i.ToString();
                    brdCont.Size = new System.Drawing.Size(776, 746);
                    brdCont.Board = boards[i];

                    tp.Controls.Add(brdCont as Acqx200BoardControl);
                }
                if (boards[i] is AL81GBoard)
                {
                    brdCont = new Acq81GBoardControl();
                    brdCont.Location = new System.Drawing.Point(0, 0);
                    brdCont.Name = "Acq81GBoardControl" + i.ToString();
                    brdCont.Size = new System.Drawing.Size(760, 632);
                    brdCont.Board = boards[i];

                    tp.Controls.Add(brdCont as Acq81GBoardControl);
                }
                if (boards[i] is AL8xGTBoard)
                {
                    brdCont = new Acq8xGTBoardControl();
                    // Only the 8xGT control shows the external trigger option, and only when the
                    // controller uses an external trigger.
                    if (acqController.useExternalTrigger)
                    {
                        Acq8xGTBoardControl x = brdCont as Acq8xGTBoardControl;
                        x.ShowExternalTrigger = true;
                    }
                    brdCont.Location = new System.Drawing.Point(0, 0);
                    brdCont.Name = "Acq8xGTBoardControl" + i.ToString();
                    brdCont.Size = new System.Drawing.Size(760, 732);
                    brdCont.Board = boards[i];

                    tp.Controls.Add(brdCont as Acq8xGTBoardControl);
                }
                if (boards[i] is AL4108Board)
                {
                    brdCont = new Acq4108BoardControl();
                    brdCont.Location = new System.Drawing.Point(0, 0);
                    brdCont.Name = "Acq4108BoardControl" + i.ToString();
                    brdCont.Size = new System.Drawing.Size(760, 732);
                    brdCont.Board = boards[i];

                    tp.Controls.Add(brdCont as Acq4108BoardControl);
                }
                if (boards[i] is ALShellBoard)
                {
                    brdCont = new AcqShellBoardControl();
                    brdCont.Location = new System.Drawing.Point(0, 0);
                    brdCont.Name = "AcqShellBoardControl" + i.ToString();
                    brdCont.Size = new System.Drawing.Size(760, 732);
                    brdCont.Board = boards[i];

                    tp.Controls.Add(brdCont as AcqShellBoardControl);
                }

                // Board-control events are forwarded unchanged through this control's own events,
                // so callers subscribe once instead of per board.
                if (brdCont != null)
                {
                    brdCont.TabIndex = i;
                    gateControls[i] = brdCont.GateControl;
                    acqControls[i] = brdCont.AcqControl;
                    boardControls[i] = brdCont;
                    boardControls[i].eventOpenFFT += new delegateOpenFFT(AcqMultiControlAll_eventOpenFFT);
                    boardControls[i].eventBoardEnabledChanged += new MethodInvoker(AcqMultiControlAll_eventBoardEnabledChanged);
                    boardControls[i].eventOpenResults += new delegateOpenResult(AcqMultiControlAll_eventOpenResults);
                    boardControls[i].eventFreeRunResult += new delegateFreeRunResult(AcqMultiControlAll_eventFreeRunResult);

                    // Every board control gets the same software-trigger choice passed to Init.
                    brdCont.FreeRunSoftwareTrigger = FreeRunSoftwareTrigger;
                    // Replaces the BoardN caption with the control's own name; tp.Name stays
                    // BoardN.
                    tp.Text = brdCont.MyName;
                    tabControl1.Controls.Add(tp);
                }
            }
            // Controller events are routed to handlers that re-raise them through this control's
            // events.
            acqController.armedEvent += new delegateBoardsArmed(am_armedEvent);
            acqController.CollectDoneEvent += new delegateAsyncCollectDone(am_CollectDoneEvent);
            acqController.DataEvent += new delegateDataReady(am_DataEvent);
            acqController.dataEventHW += new delegateDataReadyHW(acqController_dataEventHW);
            acqController.DisplayErrorEvent += new delegateDisplayError(am_DisplayErrorEvent);
            acqController.statusEvent += new delegateStatusUpdate(am_statusEvent);

        }

        void AcqMultiControlAll_eventOpenResults(IFormInterface cnt)
        {
            FireeventOpenResults(cnt);
        }

        void AcqMultiControlAll_eventFreeRunResult(AcqResult r)
        {
            FireeventFreeRunResult(r);
        }

        private void FireBoardEnabledChanged()
        {
            if (boardEnableChangedHandler != null)
            {
                boardEnableChangedHandler();
            }
        }

        void AcqMultiControlAll_eventBoardEnabledChanged()
        {
            FireBoardEnabledChanged();
        }

        void AcqMultiControlAll_eventOpenFFT(IFormInterface cnt)
        {
            FireOpenFFT(cnt);
        }

        /// <summary>
        /// Two-flag overload; the 8xGT 1 GHz start flag is always false here.
        /// </summary>
        public void Init(bool EventType, bool FreeRunSoftwareTrigger)
        {
            CreateACObject(EventType, FreeRunSoftwareTrigger, false); // set by external trigger start - don't need 1GHz start
        }

        public void Init(bool EventType, bool FreeRunSoftwareTrigger, bool Start8xGTsIn1GHz)
        {
            CreateACObject(EventType, FreeRunSoftwareTrigger, Start8xGTsIn1GHz);
        }

        /* Gets the IBoards
             * 
             * @return */
        public IBoard[] Boards
        {
            // Returns the internal array itself, so writes into it change this control's board
            // list.
            get { return boards; }

        }

        /* Get the ALGateScopeControls
             * 
             * @return 
             */
        public ALGateScopeControl[] GateControls
        {
            get { return gateControls; }
        }

        /**
 * Get the ALAcqControls
 * 
 * @return 
 */
        public IAcqControl[] AcqControls
        {
            get { return acqControls; }
        }

        /**
 * Get the IBoardControls
 * 
 * @return 
 */
        public IBoardControl[] BoardControls
        {
            get { return boardControls; }
        }

        /// <summary>
        /// Tab index used as a board index; a TabControl reports -1 when no tab is selected.
        /// </summary>
        public int SelectedChannel
        {
            get { return tabControl1.SelectedIndex; }
        }

        public void CollectSingleShot()
        {
            // Single collection and display on the board whose tab is selected.
            boardControls[SelectedChannel].CollectAndDisplay();

        }


        /// <summary>
        /// Applies the same on or off state to every board control.
        /// </summary>
        public void TurnOnOffOtherControls(bool On)
        {
            foreach (IBoardControl ibc in boardControls)
                ibc.TurnOnOffOtherControls(On);
        }



        /// <summary>
        /// Batch size from the last AsyncCollectData call; only callback batches of exactly this
        /// length are queued for display.
        /// </summary>
        int pointsAtATime = 0;

        private void DisplayWaveformDuringAsync(int BoardNum, AcqResult b)
        {
            // Replaces any result still waiting, so only the newest batch per board is shown.
            waveformUpdates[BoardNum] = b;
        }
        private void DisplayWaveformDuringAsyncHW(int BoardNum, Result b)
        {
            waveformUpdatesHW[BoardNum] = b;
        }


        //Event Handlers
        //Hardware Event
        private void am_statusEvent(string s)
        {
            // Status text from the controller goes unchanged to this control's subscribers.
            if (statusHandler != null)
            {
                statusHandler(s);
            }
        }
        private delegateStatusUpdate statusHandler;
        public event delegateStatusUpdate statusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                statusHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                statusHandler -= value;
            }
        }
        //Hardware Event
        private void am_DisplayErrorEvent(string error)
        {
            // Error text from the controller goes unchanged to this control's subscribers.
            if (displayErrorHandler != null)
            {
                displayErrorHandler(error);
            }
        }
        private delegateDisplayError displayErrorHandler;
        public event delegateDisplayError displayErrorEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                displayErrorHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                displayErrorHandler -= value;
            }
        }

        /// <summary>
        /// Runs when the controller raises its data event; the display slot is filled before
        /// subscribers get the whole batch.
        /// </summary>
        private bool am_DataEvent(int BoardNum, AcqResult[] b, uint Triggers, uint MaxAcq)
        {
            int numPoints = b.Length;

            // For example, with PaT 50 a batch of 50 results queues b[49] for display, while a
            // shorter batch is only passed on.
            if (numPoints == pointsAtATime)
            {
                // we got a new scan to display.
                DisplayWaveformDuringAsync(BoardNum, b[numPoints - 1]);
            }
            delegateDataReady handler = dataHandler;
            if (handler != null)
            {
                handler(BoardNum, b, Triggers, MaxAcq);
            }

            return true; // return true so the hardware object doesn't free the memory (it will be freed later when the buffer is actually freed).
        }
        private bool acqController_dataEventHW(int BoardNum, nsNorriRix.nsHardware.Result[] b, uint Triggers, uint MaxAcq)
        {
            // Same flow as am_DataEvent for hardware results, filling waveformUpdatesHW instead.
            int numPoints = b.Length;

            if (numPoints == pointsAtATime)
            {
                // we got a new scan to display.
                DisplayWaveformDuringAsyncHW(BoardNum, b[numPoints - 1]);
            }

            if (dataHWHandler != null)
            {
                dataHWHandler(BoardNum, b, Triggers, MaxAcq);
            }

            return true; // return true so the hardware object doesn't free the memory (it will be freed later when the buffer is actually freed).
        }


        private delegateDataReady dataHandler;
        public event delegateDataReady dataEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dataHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dataHandler -= value;
            }
        }

        private delegateDataReadyHW dataHWHandler;
        public event delegateDataReadyHW dataEventHW
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dataHWHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dataHWHandler -= value;
            }
        }
        /// <summary>
        /// Drops every data subscriber at once, not through the remove accessor; dataEventHW
        /// subscribers stay.
        /// </summary>
        public void ClearDataEvent()
        {
            dataHandler = null;
        }

        /* Should be (?) called after the DataEvent
 */
        private void am_CollectDoneEvent(bool Error, string ErrorString)
        {
            // Stops the Forms timer before subscribers hear that the collection is done.
            updateTimer.Enabled = false;
            if (collectDoneHandler != null)
            {
                collectDoneHandler(Error, ErrorString);
            }
        }

        private delegateAsyncCollectDone collectDoneHandler;
        public event delegateAsyncCollectDone collectDoneEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                collectDoneHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                collectDoneHandler -= value;
            }
        }


        /*
 * Called when all boards are armed, i.e. measurement is ready to start.
 */
        private void am_armedEvent()
        {
            // The controller raises this once all boards are armed; it is passed on with no
            // arguments.
            if (armedHandler != null)
            {
                armedHandler();
            }
        }

        private delegateBoardsArmed armedHandler;
        public event delegateBoardsArmed armedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                armedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                armedHandler -= value;
            }
        }

        /// <summary>
        /// Reads only the selected tab's slot; slots for other boards keep their last result until
        /// overwritten.
        /// </summary>
        void UpdateWaveforms()
        {
            int sel = tabControl1.SelectedIndex;

            AcqResult AR = waveformUpdates[sel];

            if (AR != null)
            {
                // Results whose first waveform has 10 or fewer samples are not drawn but are still
                // cleared.
                if (AR.Waveforms[0].Data.Length > 10)
                {
                    boardControls[sel].DisplayWaveform(AR);
                }
                // Clearing the slot means each parked result is drawn at most once.
                System.Threading.Interlocked.CompareExchange(ref waveformUpdates[sel], null, AR);
            }
        }
        void UpdateWaveformsHW()
        {
            // Hardware-result counterpart of UpdateWaveforms, drawn through DisplayWaveformHW.
            int sel = tabControl1.SelectedIndex;

            Result AR = waveformUpdatesHW[sel];


            if (AR != null)
            {
                if (AR.Waveforms[0].Data.Length > 10)
                {
                    boardControls[sel].DisplayWaveformHW(AR);
                }
                System.Threading.Interlocked.CompareExchange(ref waveformUpdatesHW[sel], null, AR);
            }
        }

        void UpdateTimer(object sender)
        {
            if (displayAScans)
            {
                // Invoke blocks the timer thread until the UI thread finishes each update, so slot
                // reads and board-control drawing happen on the UI thread.
                if (tabControl1.InvokeRequired)
                {
                    tabControl1.Invoke(new System.Windows.Forms.MethodInvoker(UpdateWaveforms));
                    tabControl1.Invoke(new System.Windows.Forms.MethodInvoker(UpdateWaveformsHW));
                }
                else
                {
                    UpdateWaveforms();
                    UpdateWaveformsHW();
                }
            }
            // Re-arming only after the work is done keeps ticks from overlapping; the next tick
            // comes 10 ms after this one ends.
            updateTimer_new.Change(10, -1);
        }

        private void FireeventOpenResults(IFormInterface cnt)
        {
            if (openResultsHandler != null)
            {
                openResultsHandler(cnt);	// Now call the event... 
            }
        }


        private void FireeventFreeRunResult(AcqResult r)
        {
            if (freeRunResultHandler != null)
            {
                freeRunResultHandler(r);	// Now call the event... 
            }
        }

        /// <summary>
        /// Relies on array covariance: the same boardControls array is returned as IEncoder[].
        /// </summary>
        public IEncoder[] Encoders
        {
            get { return boardControls; }
        }

        /**
         * Stop the waiting for a trigger
         * 
         * */
        public void STOPCollecting()
        {
            // Passed straight to the controller; AbortCollecting below does the same with its own
            // call.
            acqController.STOPCollecting();
        }

        public void AbortCollecting()
        {
            acqController.AbortCollecting();
        }



        /// <summary>
        /// Length of the boards array, so it counts board slots including any left without a
        /// control.
        /// </summary>
        public int NumberofBoards()
        {
            return boards.Length;
        }

        public void StartFreeRunning()
        {
            // Stops the display timer first, so only the board controls' own free-run paths draw
            // while free running.
            StopWaveformUpdating();
            foreach (IBoardControl bc in boardControls)
            {
                bc.StartFreeRunningCollect();
            }
        }

        public void StopFreeRunning()
        {
            foreach (IBoardControl bc in boardControls)
            {
                bc.StopFreeRunningCollect();
                // Busy-waits per board while pumping the message queue, so the UI keeps processing
                // messages until that board reports it has stopped.
                while (bc.IsFreeRunning)
                {
                    Application.DoEvents();
                }
            }
        }

        public void StartWaveformUpdating()
        {
            // First tick after 100 ms; later ticks re-arm themselves at 10 ms.
            updateTimer_new.Change(100, -1);
        }

        public void StopWaveformUpdating()
        {
            // A due time of -1 disables the timer.
            updateTimer_new.Change(-1, -1);
        }

        /**
	 * Get the names of all of the gates on all of the boards
	 * @return 
	 */
        public string[] ScanNames()
        {
            // Names are collected board by board in boardControls order, then in each board's own
            // gate order.
            List<string> sn = new List<string>();

            // loop through boards
            for (int i = 0; i < boardControls.Length; i++)
            {
                string[] bsn = boardControls[i].ScanNames();
                // loop through gates
                foreach (string s in bsn)
                {
                    // For example, gate G2 on board 1 becomes Brd1:G2.
                    sn.Add(string.Format("Brd{0}:{1}", i, s));
                }
            }

            return sn.ToArray();
        }

        /// <summary>
        /// Samples covered by the Absolute gate: its length is turned into a Time by the same 1e6
        /// scaling used in AsyncCollectData, then el.sec is multiplied by the sample rate in Hz.
        /// </summary>
        public int WaveformSize(int chan)
        {
            double SperS = acqControls[chan].AcqParams.SampleRate.Hz;
            ALGate abs = GateControls[chan].GateTree.GetGate("Absolute");
            Time el = new Time(1e6 * (double)abs.LengthInSeconds);
            // The int cast truncates toward zero, so a product of 2000.9 gives 2000.
            int el_S = (int)((double)el.sec * SperS);
            return el_S;
        }

        public int BitsPerSample(int chan)
        {
            return boards[chan].BitsPerSample;
        }

        public short[] Waveform(int chan)
        {
            // Data of waveform 0 from that board's gate control.
            return GateControls[chan].GetWaveform(0).WaveformData;
        }

        /// <summary>
        /// Loads each enabled board's parameters and gates into the controller, records the batch
        /// size and starts the controller's collection; disabled boards are only marked off.
        /// </summary>
        public void AsyncCollectData(int NumPoints, int PaT, bool DisplayAScans)
        {
            displayAScans = DisplayAScans;
            for (int i = 0; i < acqControls.Length; i++)
            {
                if (boardControls[i].BoardEnabled)
                {
                    // The controller slot gets a Clone of the parameters shown in the board
                    // control, and the gates below are added to that Clone.
                    acqController.AcqParams[i] = (nsNorriRix.nsAPI.AcqParams)acqControls[i].AcqParams.Clone();

                    // ALShell parameters also take waveform settings built from the ALShell board
                    // control.
                    if (acqController.AcqParams[i] is nsNorriRix.nsAPI.AcqParams_ALShell)
                    {
                        (acqController.AcqParams[i] as nsNorriRix.nsAPI.AcqParams_ALShell).wfParams = new WFParams_ALShell((boardControls[i] as AcqShellBoardControl).WaveformSettings);
                    }
                    // add gates to AcqManager
                    Voltage InputRange = acqController.AcqParams[i].ChanParams[0].InputRange;
                    // Gates are added in the order GetAllGateNames returns them.
                    string[] gnames = GateControls[i].GateTree.GetAllGateNames();
                    foreach (string nam in gnames)
                    {
                        // The Absolute gate is always sent as ABS with a zero threshold and a
                        // rising-edge crossing mode.
                        if (nam == "Absolute")
                        {
                            ALGate gte = GateControls[i].GateTree.GetGate("Absolute");
                            Time ST = new Time(1e6 * (double)gte.AbsoluteStartInSeconds);
                            Time el = new Time(1e6 * (double)gte.LengthInSeconds);
                            // With waveforms not saved and a MultiTriggerCount below 2, the ABS
                            // length is cut to 0.01 in place of the gate's real length.
                            if (!boardControls[i].SaveWaveforms && acqController.AcqParams[i].MultiTriggerCount < 2)
                            {
                                el = new Time(0.01); // 10 ns gate for waveforms.
                            }
                            acqController.AcqParams[i].AddGate("ABS", ST, el, 0, "ABS", eEdgeMode.Rising, 0, false);
                        }
                        else
                        {
                            // Names with no tree node are skipped, so no gate is added for them.
                            ALGateTreeNode gnode = GateControls[i].GateTree.GetGateTreeNode(nam);
                            if (gnode != null)
                            {
                                Time ST = new Time(1e6 * (double)gnode.StartInSeconds);
                                Time el = new Time(1e6 * (double)gnode.LengthInSeconds);
                                // Threshold relative to half the input range of channel 0, e.g.
                                // 0.25 V with a 1 V range gives 0.25 / 0.5 = 0.5.
                                double thresh = (double)gnode.ThresholdVoltage / (InputRange.V / 2);
                                string fg = "";
                                // A gate following Absolute must name ABS, the name under which
                                // that gate was added above.
                                if (gnode.FollowedGateName == "Absolute")
                                    fg = "ABS";
                                else
                                    fg = gnode.FollowedGateName;

                                // Only gates with children take their edge mode from PeakMode:
                                // RisingEdgeCrossing maps over and any other mode becomes
                                // PeakMagnitude; leaf gates always use a rising-edge crossing.
                                if (gnode.NumberOfChildren > 0)
                                {
                                    eEdgeMode EM;
                                    if (gnode.PeakMode == ALPeakMode.RisingEdgeCrossing)
                                        EM = eEdgeMode.Rising;
                                    else
                                        EM = eEdgeMode.Falling;
                                    acqController.AcqParams[i].AddGate(nam, ST, el, thresh, fg, EM, 0, false);
                                }
                                else
                                {
                                    acqController.AcqParams[i].AddGate(nam, ST, el, thresh, fg, eEdgeMode.Rising, 0, false);
                                }
                            }
                        }
                    }
                    // add extra trigger for encoder
                    acqController.AcqParams[i].EncTrigger.DirectionControl = 0;
                    // Every enabled board gets the same fixed encoder-trigger direction settings,
                    // with counters not cleared.
                    acqController.AcqParams[i].EncTrigger.DirectionPol = 1;
                    acqController.AcqParams[i].EncTrigger.ClearCounters = false;
                    // boardEnables tells the controller which boards to run; it is written for
                    // every index, enabled or not.
                    acqController.boardEnables[i] = true;
                }
                else
                    acqController.boardEnables[i] = false;
            }
            // Set before collection starts, so the data callbacks compare against the new batch
            // size.
            pointsAtATime = PaT;
            acqController.AsyncCollectData(NumPoints, PaT);
        }

        public string ToXML()
        {
            XmlDocument mainDoc = new XmlDocument();

            // Root element that FromXML looks for.
            XmlElement acqMan = mainDoc.CreateElement("AcqManager");
            mainDoc.AppendChild(acqMan);

            for (int i = 0; i < boards.Length; i++)
            {
                XmlElement boardX = mainDoc.CreateElement("Board");
                boardX.SetAttribute("Channel", i.ToString());
                // Each board control's XML becomes the content of a Board element tagged with its
                // index as Channel.
                boardX.InnerXml = boardControls[i].ToXML();
                acqMan.AppendChild(boardX);
            }
            // Setting InnerXml reparses the whole content; bool.ToString writes True or False,
            // which Boolean.Parse reads back in FromXML.
            acqMan.InnerXml = acqMan.InnerXml + "<HideControls>" + _hideControls.ToString() + "</HideControls>";
            acqMan.InnerXml = acqMan.InnerXml + "<HideGateControls>" + _hideGateControls.ToString() + "</HideGateControls>";

            return mainDoc.OuterXml;
        }
        public void FromXML(string Xml)
        {
            XmlDocument mainDoc = new XmlDocument();
            // Malformed XML throws here, outside any try, so nothing is applied.
            mainDoc.LoadXml(Xml);

            // With a root other than AcqManager, acqMan is null; each lookup below then throws
            // inside its try, so boards keep their settings and both flags take their defaults.
            XmlNode acqMan = mainDoc.SelectSingleNode("AcqManager");
            for (int i = 0; i < boards.Length; i++)
            {
                try
                {
                    // Boards are matched by Channel index; a missing element leaves that board
                    // unchanged, and a board that throws does not stop the others.
                    XmlNode boardX = acqMan.SelectSingleNode("Board[@Channel='" + i.ToString() + "']");
                    if (boardX != null)
                        boardControls[i].FromXML(boardX.InnerXml);
                }
                catch
                { }
            }
            // A missing or unparsable HideControls gives false, the field's initial value.
            bool tmp1 = false;
            try
            {
                tmp1 = Boolean.Parse(acqMan.SelectSingleNode("HideControls").InnerText);
            }
            catch { }
            // Assigning through the property also pushes the value to every board control.
            this.HideControls = tmp1;

            // A missing or unparsable HideGateControls gives true, matching the field's initial
            // value.
            bool tmp2 = true;
            try
            {
                tmp2 = Boolean.Parse(acqMan.SelectSingleNode("HideGateControls").InnerText);
            }
            catch { }
            this.HideGateControls = tmp2;


        }





        private void AcqMultiControlAll_Resize(object sender, System.EventArgs e)
        {
            DoSizing();

        }
        private void DoSizing()
        {
            // Leaves a 20 px margin; Math.Max keeps the size at zero when the control is smaller
            // than 20 px.
            tabControl1.Size = new Size(Math.Max(0, this.Width - 20), Math.Max(0, this.Height - 20));
        }

        private bool _hideControls = false;
        private bool _hideGateControls = true;
        public bool HideControls
        {
            get
            {
                return _hideControls;
            }
            set
            {
                _hideControls = value;
                // Before Init the array is null, so the value is only stored.
                if (boardControls != null)
                {
                    foreach (IBoardControl bc in boardControls)
                    {
                        bc.HideControls = value;
                    }
                }
            }
        }
        public bool HideGateControls
        {
            get
            {
                return _hideGateControls;
            }
            set
            {
                _hideGateControls = value;
                // Before Init the array is null, so the value is only stored.
                if (boardControls != null)
                {
                    foreach (IBoardControl bc in boardControls)
                    {
                        bc.HideGateControls = value;
                    }
                }
            }
        }

        private void tabControl1_Resize(object sender, EventArgs e)
        {
            DoTabSizing();
        }

        private void DoTabSizing()
        {
            foreach (TabPage tp in tabControl1.Controls)
            {
                // Pages and board controls are given the same size, 8 px narrower and 26 px
                // shorter than the tab control.
                tp.Size = new Size(this.tabControl1.Width - 8, this.tabControl1.Height - 26);
            }
            if (boardControls != null)
            {
                foreach (IBoardControl bc in boardControls)
                {
                    // Skipped until Init has built the board controls.
                    bc.Size = new Size(this.tabControl1.Width - 8, this.tabControl1.Height - 26);
                }
            }
        }


        /// <summary>
        /// Designer layout: a tab control holding one placeholder page with a label, plus the Forms
        /// timer; CreateACObject clears that page once boards are known.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcqMultiControl));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.AccessibleDescription = null;
            this.tabControl1.AccessibleName = null;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.BackgroundImage = null;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Font = null;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Resize += new System.EventHandler(this.tabControl1_Resize);
            // 
            // tabPage1
            // 
            this.tabPage1.AccessibleDescription = null;
            this.tabPage1.AccessibleName = null;
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.BackgroundImage = null;
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Font = null;
            this.tabPage1.Name = "tabPage1";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // AcqMultiControlAll
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.tabControl1);
            this.Font = null;
            this.Name = "AcqMultiControlAll";
            this.Load += new System.EventHandler(this.AcqMultiControlAll_Load);
            this.Resize += new System.EventHandler(this.AcqMultiControlAll_Resize);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
