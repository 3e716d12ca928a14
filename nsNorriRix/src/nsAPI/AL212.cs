/*
 * Drives an AL212 digitizer board through the IALAPI interface. It turns acquisition parameters
 * given in microseconds, MHz and millivolts into hardware counts, and turns hardware results back
 * into gate results. A collection first stores the caller's parameters in m_AP. AP_To_HW then
 * converts them, calling SetParamsFromGateTree to place the acquisition window, and
 * SetupPeakDetectors maps the gate tree onto hardware followers and peak detectors before the
 * board is read. Results come back either as hardware gate results through AcqResultFromHW or
 * ResultBaseFromHW, or through software peak detection on averaged waveforms. The shared fields
 * m_AP, m_APHW, master and SWGateTree carry state from setup to result building, so
 * StartCollection precedes CollectFreeRunning, and CollectAcquisition refuses to start while
 * Collecting is set.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Remoting.Messaging;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL212;
using nsNorriRix.nsHardware.SupportHW;
using System.Timers;


namespace nsNorriRix.nsAPI
{
    /// <summary>
    /// Holds one board instance. The protected virtual hooks (CreateObjects, BuildapHW, AP_To_HW,
    /// SetParamsFromGateTree, MakeCaps and the result builders) let a subclass change the hardware
    /// parameter type or the conversion while reusing the collection flow.
    /// </summary>
    public class AL212:IALAPI
    {
        /// <summary>
        /// Base clock rate in MHz. The 200 here is only a starting value: CreateObjects replaces it
        /// with the board's own rate, and that rate is then used for every divisor and for the
        /// sample-rate table.
        /// </summary>
        protected int BaseRate = 200;
        public  nsHardware.nsAL212.AL212 board;
		/// <summary>
		/// Hardware parameters from the latest conversion. StartCollection replaces this object
		/// with the one board.StartCollection returns, and properties such as StartingSamples and
		/// LengthSamples read from it.
		/// </summary>
		protected nsHardware.AcqParams_AL212 m_APHW;
        /// <summary>
        /// API parameters of the current collection. SetParamsFromGateTree writes the computed
        /// acquisition and waveform start times back into this object, which is the caller's own
        /// instance once a collection has assigned it.
        /// </summary>
        protected AcqParams_AL212 m_AP;
        /// <summary>
        /// Gate tree passed to software peak detection whenever averaged results are produced.
        /// </summary>
        protected GateNode SWGateTree;
        /// <summary>
        /// Gate tree used by SetupPeakDetectors and by both result builders to look up followers
        /// and parents; it is reset from m_AP.GateTree during every setup.
        /// </summary>
        protected GateNode master = new GateNode();
        protected bool mFollowerEdgeRising = false;
        /// <summary>
        /// Set to 0 or 2 by SetParamsFromGateTree, depending on which branch places the acquisition
        /// start.
        /// </summary>
        protected int SampleOffset = 0;
        /// <summary>
        /// True from the start to the end of a collection; only CollectAcquisition checks it before
        /// starting.
        /// </summary>
        protected bool Collecting = false;
        private Capabilities _Caps;
        /// <summary>
        /// Copied into every converted encoder-trigger setup by AP_To_HW.
        /// </summary>
        private bool _UpdateDigitalIO = true;
        private delegate Result CollectDataDelegate(nsHardware.AcqParams_AL212 ap);
        /// <summary>
        /// When true, non-averaged free-running results are built by AcqResultFromHW, the builder
        /// CollectAcquisition uses, instead of ResultBaseFromHW.
        /// </summary>
        public bool UseSameReturnForBothCollections = false;
        /// <summary>
        /// Opens board 0 in high-speed mode.
        /// </summary>
        public AL212()
            : this(0)
        {

        }
        public AL212(int boardnumber)
        {
            // CreateObjects runs before MakeCaps because it loads BaseRate from the hardware, and
            // the capabilities' sample-rate table is built from that value.
            CreateObjects(boardnumber, true);
            _Caps = MakeCaps();
        }
        public AL212(int boardNumber, bool HighSpeed)
        {
            CreateObjects(boardNumber, HighSpeed);
            _Caps = MakeCaps();
        }
        /// <summary>
        /// Creates the board and both parameter objects. A HighSpeed of false forces a 200 MHz base
        /// rate, while true leaves the rate to the board's constructor; in both cases BaseRate is
        /// then read back from the hardware.
        /// </summary>
        protected virtual void CreateObjects(int boardnumber, bool HighSpeed)
        {
            if (HighSpeed)
            {
                board = new nsHardware.nsAL212.AL212(boardnumber);
            }
            else
            {
                board = new nsHardware.nsAL212.AL212(boardnumber, nsHardware.nsAL212.eBaseRate_AL212.Force_200MHz);
            }
            m_APHW = new nsHardware.AcqParams_AL212(board);
            m_AP = new AcqParams_AL212();
            BaseRate = board.hardware.BaseRate;
        }
        public string BoardType { get { return board.BoardType; } }
        public int SerialNumber
        {
            get
            {
                return board.SerialNumber;
            }
        }
        public int FPGAVersion
        {
            get
            {
                return board.FPGAVersion;
            }
        }
        public int OEMNumber { get { return board.OEMNumber; } }
        public int subVendorID { get { return board.subVendorID;} }
        public int subSystemID { get { return board.subSystemID; } }
        public string DumpFPGARegs
        {
            get
            {
                return board.DumpFPGARegs();
            }
        }
        public string Diagnostics
        {
            get
            {
                string s = BoardType + " API Diagnostics" + "\n";
                s += "------------------" + "\n";
                // Splits v.FullName() on commas into at most four parts and prints the second part
                // after ALN_API in the report header.
                Version v = new Version();
                string[] sa = v.FullName().Split(new char[] { ',' }, 4);
                s += String.Format("ALN_API{0}\n\n", sa[1]);
                s += board.Diagnostics;
                return s;
            }
        }

        public string DiagnosticsBurnin { get { return board.DiagnosticsBurnIn; } }
        public Capabilities GetCapabilities { get { return _Caps; } }
        /// <summary>
        /// Converts a sample rate in MHz to the hardware divisor, BaseRate / sr - 1, truncated
        /// toward zero. With BaseRate 200, 50 MHz gives 3. A rate of 30 MHz gives 5.67, truncated
        /// to 5, which GetSampRate maps back to 33.33 MHz rather than 30.
        /// </summary>
        protected int GetSampRateDivisor(double sr)
        {
            return (int)(BaseRate / sr - 1);
        }
        /// <summary>
        /// Inverse of GetSampRateDivisor: divisor d selects BaseRate / (d + 1) MHz, so d = 0 is the
        /// full base rate.
        /// </summary>
        protected double GetSampRate(int d)
        {
            return (double)BaseRate / (double)(d + 1);
        }
        /// <summary>
        /// Builds the capability set. It lists 256 sample rates from BaseRate down to BaseRate /
        /// 256 (200, 100, 66.67 and so on for 200 MHz), and one channel with a single Direct mode
        /// without TGC or AC coupling. Its three gate types have parent lists that put FA under
        /// ABS, FB under ABS or FA, and DAT under ABS, FA or FB.
        /// </summary>
        protected virtual Capabilities MakeCaps()
        {
            Capabilities c = new Capabilities();
            c.SampleRates = new Frequency[256];
            for (int i = 0; i < 256; i++)
                c.SampleRates[i] = new Frequency((double)BaseRate / (double)(i + 1));
            string[] FParent = new string[] { "ABS" };
            GateCapabilities FA = new GateCapabilities("FA", 2, FParent);
            string[] FBParent = new string[] { "ABS", "FA" };
            GateCapabilities FB = new GateCapabilities("FB", 2, FBParent);
            string[] Datparent = new string[] { "ABS", "FA", "FB" };
            GateCapabilities DAT = new GateCapabilities("DAT", 200, Datparent);
            GateCapabilities[] Caps = new GateCapabilities[] { FA, FB, DAT };
            c.Channels = new ChanCaps[1];
            c.Channels[0] = new ChanCaps();
            c.Channels[0].Mode = new ChanModes[1];
            c.Channels[0].Mode[0] = new ChanModes();
            c.Channels[0].Mode[0].Name = "Direct";
            c.Channels[0].Mode[0].TGC = false;
            c.Channels[0].Mode[0].ACCoupled = false;
            c.Channels[0].GateCaps = Caps;
            return c;
        }
        /// <summary>
        /// Reads the current encoder/digital IO data register on each access.
        /// </summary>
        public int EncData { get { return board.hardware.FPGA.ENCDATA; } }
        /// <summary>
        /// StartingSamples, LengthSamples, ThresholdCnts and InputRangeCnts report values from the
        /// latest conversion in m_APHW; the last two report channel 0 only.
        /// </summary>
        public int StartingSamples
        {
            get
            {
                return m_APHW.AcqStart;
            }
        }

        public int LengthSamples
        {
            get
            {
                return m_APHW.AcqLength;
            }
        }
        public int ThresholdCnts
        {
            get
            {
                return m_APHW.ChanParams[0].SignalThreshold;
            }
        }
        public int InputRangeCnts
        {
            get
            {
                return m_APHW.ChanParams[0].InputRange;
            }
        }
        /// <summary>
        /// Sample width reported by this class; a subclass may override it.
        /// </summary>
        public virtual int BitsPerSample { get { return 12; } }
        // This function was added to allow this class to be polymorphic, by being overriden by 4-8-1 board 
        protected virtual nsHardware.AcqParams_AL212 BuildapHW(nsHardware.nsAL212.AL212 board)
        {
            return new nsHardware.AcqParams_AL212(board);
        }
        /// <summary>
        /// Translates API parameters into a new hardware parameter object. Callers assign m_AP = ap
        /// first, because the sample-rate branch below and SetParamsFromGateTree read and write
        /// m_AP rather than ap.
        /// </summary>
        protected virtual nsHardware.AcqParams_AL212 AP_To_HW(AcqParams_AL212 ap)
        {
            // Dual-profile range calculation is chosen when channel 0 takes input channel B. This
            // one flag is then passed to every CalcInputRange call, for all channels.
            bool revB_dualProfile = ((ChanParams_AL212)ap.ChanParams[0]).InputChannel == eInputChannel.B;
            nsHardware.AcqParams_AL212 apHW = BuildapHW(board);
            SetParamsFromGateTree(apHW, ap);
            apHW.Processing.Enable = true;
            apHW.BNCThreshold = board.CalcBNCTriggerRange((int)ap.BNCThreshold.mV);
            apHW.ClockSource = (nsHardware.eClockSource_AL212)ap.ClockSource;
            // Rates up to BaseRate use the divisor path, and faster rates use divisor 0 with
            // interpolation. With BaseRate 200, 100 MHz gives divisor 1 and factor 1, while 400
            // MHz picks factor 2.
            decimal csr = Convert.ToDecimal(m_AP.SampleRate.MHz);
            if (csr <= BaseRate) //normal processing
            {
                apHW.SampleRateDivisor = GetSampRateDivisor(m_AP.SampleRate.MHz);
                apHW.InterpolationFactor = 1;
            }
            else // interpolation processing
            {
                apHW.SampleRateDivisor = 0;
                // Adding 0.5 before the int cast rounds the requested rate to the nearest MHz, so
                // 1599.7 MHz still matches 8 x 200 and selects factor 8. A rate that matches none
                // of 2x, 4x or 8x leaves the factor as BuildapHW created it.
                if ((int)(csr + .5m) == BaseRate * 2) apHW.InterpolationFactor = 2;
                if ((int)(csr + .5m) == BaseRate * 4) apHW.InterpolationFactor = 4;
                if ((int)(csr + .5m) == BaseRate * 8) apHW.InterpolationFactor = 8;
            }
            apHW.MultiTriggerCount = ap.MultiTriggerCount;
            // The holdoff is converted at 62.5 counts per microsecond and truncated, so 10 us
            // becomes 625 and 0.01 us becomes 0.
            apHW.MultiTriggerHoldoff = (int)(ap.MultiTriggerHoldoff.us * 62.5);
            apHW.TriggerPol = ap.TriggerPol;
            apHW.TriggerMode = (nsHardware.eTriggerMode)ap.TriggerMode;
            apHW.AdvancedTriggerValue = ap.AdvancedTriggerValue;
            apHW.EncTrigger.Mode = (nsHardware.eEncoderMode)ap.EncTrigger.Mode;
            apHW.EncTrigger.DigitalIO = ap.EncTrigger.DigitalIO;
            apHW.EncTrigger.DigitalIO_Dir0 = ap.EncTrigger.DigitalIO_Dir0;
            apHW.EncTrigger.DigitalIO_Dir1 = ap.EncTrigger.DigitalIO_Dir1;
            apHW.EncTrigger.Increment = ap.EncTrigger.Increment;
            apHW.EncTrigger.LowerLimitPosition = ap.EncTrigger.LowerLimitPosition;
            apHW.EncTrigger.Select = ap.EncTrigger.Select;
            apHW.EncTrigger.UpperLimitPosition = ap.EncTrigger.UpperLimitPosition;
            apHW.EncTrigger.ClearCounters = ap.EncTrigger.ClearCounters;
            apHW.EncTrigger.UpdateDigitalIO = _UpdateDigitalIO;
            apHW.EncTrigger.EnableDualTrigger = ap.EncTrigger.EnableDualTrigger;
            // Each dual-trigger delay is divided by 20 before the cast to ushort; a delay of 100
            // becomes 5.
            apHW.EncTrigger.DualTriggerDelay1 = (ushort)(ap.EncTrigger.DualTriggerDelay1 / 20);
            apHW.EncTrigger.DualTriggerDelay2 = (ushort)(ap.EncTrigger.DualTriggerDelay2 / 20);
            apHW.EncTrigger.DualTriggerDelay3 = (ushort)(ap.EncTrigger.DualTriggerDelay3 / 20);
            apHW.EncTrigger.DualTriggerDelay4 = (ushort)(ap.EncTrigger.DualTriggerDelay4 / 20);
            
            // Setup Channels / TGC & Processing
            for (int i = 0; i < ap.ChanParams.Length; i++)
            {
                // Each API channel fills the hardware channel at the same index, so
                // apHW.ChanParams holds at least as many entries as ap.ChanParams.
                nsHardware.ChanParams_AL212 chap = apHW.ChanParams[i];
                ChanParams_AL212 ap212 = (ChanParams_AL212)ap.ChanParams[i];
                chap.ACCoupled = ap212.ACCoupled;
                // A zero input range is replaced by 1 V in the caller's channel object itself. The
                // change therefore persists after the call and also feeds the threshold
                // calculation below.
                if (ap212.InputRange.V == 0d) ap212.InputRange.V = 1d;
                chap.InputRange = board.CalcInputRange(revB_dualProfile, ap212.VideoENA, (short)ap212.InputRange.mV);
                chap.InputChannel = (nsHardware.eInputChannel)ap212.InputChannel;
                chap.InputOffset = ap212.InputOffset;

                chap.ADOffset = ap212.ADOffset;

                // The threshold count depends on the already converted InputOffset and on the
                // input range in millivolts, so both are set before this line.
                chap.SignalThreshold = board.CalcThresholdTriggerRange((int)ap212.SignalThreshold.mV, chap.InputOffset, ap212.InputRange.mV);
                chap.Term50Ohm = ap212.Term50Ohm;
                
                // handle Rev B specific params
                chap.RevB_AlternateChannels = ap212.RevB_AlternateChannels;
                chap.RevB_Attenuate = ap212.RevB_Attenuate;
                chap.RevB_DirectMode = ap212.RevB_DirectMode;
                chap.RevB_DualProfile = ap212.RevB_DualProfile;
                chap.VideoENA = ap212.VideoENA;
                
                // TGC for a direct channel - 2.0
                int d = 50;
                // TGC times are converted at 50 counts per microsecond, the d set above: a 2 us
                // gate start becomes 100.
                chap.TGC.GateStart = (int)(ap212.TGC.GateStart.us * d);
                chap.TGC.Holdoff = (int)(ap212.TGC.Holdoff.us * d);
                chap.TGC.ApplyFilter = ap212.TGC.ApplyFilter;
                chap.TGC.Mode = (nsHardware.eTGCMode)ap212.TGC.Mode;
                // Holdoffs above 5 counts are shortened by 5, so 1 us (50 counts) becomes 45; a
                // holdoff of 5 or less is left as is.
                if (chap.TGC.Holdoff > 5) chap.TGC.Holdoff = chap.TGC.Holdoff - 5;

                // TGC Profile - 2.0
                chap.TGC.GainProfile = new short[ap212.TGC.GainProfile.Length];
                int i2 = 0;
                for (i2 = 0; i2 < chap.TGC.GainProfile.Length; i2++)
                {
                    // Entries from 50 to 5000 mV are converted. Any other value repeats the
                    // previous converted entry, or, for the first entry, the channel's InputRange
                    // count, so for 1000, 20 and 2000 mV the second entry copies the first. If the
                    // conversion throws, the entry keeps the new array's default of 0.
                    int mV = (int)ap212.TGC.GainProfile[i2].mV;
                    if (mV >= 50 & mV <= 5000)
                    {
                        try
                        {
                            chap.TGC.GainProfile[i2] = board.CalcInputRange(revB_dualProfile, chap.VideoENA, (short)mV);
                        }
                        catch (Exception ex) { }

                    }
                    else
                    {
                        if (i2 > 0) chap.TGC.GainProfile[i2] = chap.TGC.GainProfile[i2 - 1];
                        else chap.TGC.GainProfile[i2] = (short)chap.InputRange;
                    }
                }

                // Rev B Specific - Secondary TGC 
                if (ap212.RevB_SecondaryTGCProfile.GainProfile.Length > 0)
                {
                    // The secondary profile is rebuilt only when the API supplies entries;
                    // otherwise the hardware object keeps what BuildapHW gave it. Its entries
                    // follow the same 50 to 5000 mV rule as the primary profile.
                    chap.RevB_SecondaryTGCProfile.GainProfile = new short[ap212.RevB_SecondaryTGCProfile.GainProfile.Length];
                    i2 = 0;
                    for (i2 = 0; i2 < chap.RevB_SecondaryTGCProfile.GainProfile.Length; i2++)
                    {
                        int mV = (int)ap212.RevB_SecondaryTGCProfile.GainProfile[i2].mV;
                        if (mV >= 50 & mV <= 5000)
                        {
                            try
                            {
                                chap.RevB_SecondaryTGCProfile.GainProfile[i2] = board.CalcInputRange(revB_dualProfile, chap.VideoENA, (short)mV);
                            }
                            catch (Exception ex) { }

                        }
                        else
                        {
                            if (i2 > 0) chap.RevB_SecondaryTGCProfile.GainProfile[i2] = chap.RevB_SecondaryTGCProfile.GainProfile[i2 - 1];
                            else chap.RevB_SecondaryTGCProfile.GainProfile[i2] = (short)chap.InputRange;
                        }
                    }
                }
            }
            
            return apHW;
        }
        /// <summary>
        /// Places the acquisition window in samples from the gate tree and the requested waveform
        /// window. It records the chosen start times in m_AP and SampleOffset, so m_AP ends up
        /// holding the positions the hardware will actually use.
        /// </summary>
        protected virtual void SetParamsFromGateTree(nsHardware.AcqParams_AL212 apHW, AcqParams_AL212 ap)
        {
            // FInd the end of all the active gates
            double tstart = double.MaxValue;
            double tend = 0.0d;
            // tstart and tend span the gates: the tree extent when the root has child gates,
            // otherwise the root gate itself.
            double WFStart = ap.GateTree.Start.us;
            double WFEnd = ap.GateTree.Length.us;
            try
            {
                double offset = 0, length = 0;
                GateNode g = ap.GateTree;
                if (g.Children.Length > 0)
                {
                    offset = g.TreeStart.us;
                    length = g.TreeEnd.us;
                }
                else
                {
                    offset = g.Start.us;
                    length = g.Start.us + g.Length.us;
                }
                if (length > tend)
                    tend = length;
                if (offset < tstart)
                    tstart = offset;
            }
            catch { }
            // An empty or inverted span is widened to one microsecond, so the gate window always
            // has a nonzero length.
            if (tend <= tstart) tend = tstart + 1d;
            int downloadstart = (int)(tstart * ap.SampleRate.MHz);
            int downloadend = (int)(tend * ap.SampleRate.MHz);
            // wfstart and wfend mark the waveform window taken from the root gate's Start and
            // Length.
            int wfstart = (int)(WFStart * ap.SampleRate.MHz);
            int wfend = wfstart + (int)(WFEnd * ap.SampleRate.MHz);
            // With averaging, the waveform window is widened so it covers both the gate span and
            // the requested waveform.
            if (ap.NumberOfResultsToAverage > 0)
            {
                wfstart = Math.Min(downloadstart, wfstart);
                wfend = Math.Max(downloadend, wfend);
            }
            // When the gates begin at least two samples after the waveform, acquisition starts at
            // the waveform start with no offset. Example at 100 MHz: a tree spanning 12 to 15 us
            // with the root starting at 10 us gives downloadstart 1200 and wfstart 1000, so
            // AcqStart is 1000 and WaveformStart 0.
            if (downloadstart - wfstart >= 2)
            {
                apHW.AcqStart = wfstart;
                apHW.WaveformStart = 0;
                m_AP.AcqStart = new Time((double)apHW.AcqStart / ap.SampleRate.MHz);
                m_AP.WaveformStart = this.m_AP.AcqStart;
                m_AP.WaveformStart_Samples = apHW.AcqStart;
                SampleOffset = 0; 
            }
            else
            {
                // Otherwise acquisition starts two samples before the gate span, and the waveform
                // start is measured from there. Example at 100 MHz: a childless root at 10 us
                // lasting 5 us gives downloadstart and wfstart of 1000, so AcqStart becomes 998
                // and WaveformStart 2.
                apHW.AcqStart = downloadstart;
                apHW.WaveformStart = wfstart - downloadstart;
                apHW.AcqStart -= 2;   // adjust acq start by 2
                apHW.WaveformStart += 2;   // Move waveform start up by two
                m_AP.AcqStart = new Time((double)apHW.AcqStart / ap.SampleRate.MHz);
                m_AP.WaveformStart = new Time(((double)apHW.AcqStart + (double)apHW.WaveformStart) / ap.SampleRate.MHz);
                m_AP.WaveformStart_Samples = apHW.AcqStart + apHW.WaveformStart;
                SampleOffset = 2; 
            }
            m_AP.AcqStart_Samples = apHW.AcqStart;
            // The length runs from AcqStart to the later of the two ends, plus two samples. In the
            // example above, wfend 1500 gives 1500 - 998 + 2 = 504.
            if (downloadend > wfend)
                apHW.AcqLength = downloadend - apHW.AcqStart + 2;
            else
                apHW.AcqLength = wfend - apHW.AcqStart + 2;
            if (apHW.WaveformStart < 0) apHW.WaveformStart = 0;
            // With averaging, the waveform spans the whole acquisition less two samples (502 in
            // the example); otherwise it is the requested length, so 5 us at 100 MHz gives 500
            // samples.
            if (ap.NumberOfResultsToAverage > 0)
                apHW.WaveformLength = apHW.AcqLength - 2;
            else
                apHW.WaveformLength = (int)(WFEnd * ap.SampleRate.MHz);
        }
        /// <summary>
        /// Finds a peak detector for a gate on the given reference: 0 is absolute, 1 to 4 are
        /// followers FSF1 to FSF4, and any other value is treated as absolute. Detectors are
        /// scanned in order, and the first one without enabled gates is claimed for this reference
        /// with start unchanged. A detector already on the same reference is shared only if its
        /// EndingOffset plus two is below start and it has a free gate slot. If no detector fits,
        /// exAPI is thrown.
        /// </summary>
        private PeakDetectorSetup GetAvailablePeakDetector(ref int start, byte reference)
        {
            PeakDetectorSetup pd;
            int gateCount = 0;
            for (int i = 0; i < m_APHW.Processing.PeakDetectors.Length; i++)
            {
                pd = m_APHW.Processing.PeakDetectors[i];
                gateCount = pd.NumberOfEnabledGates;

                eReference eRef;
                switch (reference)
                {
                    case 0: eRef = eReference.Absolute; break;
                    case 1: eRef = eReference.FSF1; break;
                    case 2: eRef = eReference.FSF2; break;
                    case 3: eRef = eReference.FSF3; break;
                    case 4: eRef = eReference.FSF4; break;
                    default: eRef = eReference.Absolute; break;
                }

                if (gateCount == 0)
                {
                    pd.Reference = eRef;
                    return pd;
                }

                if (pd.Reference == eRef)
                {
                    if (pd.EndingOffset + 2 < start)
                    {
                        if (gateCount < pd.Gates.Length)
                        {
                            // Example: an EndingOffset of 100 and a start of 150 pass the check
                            // (102 < 150), and start is returned as 50.
                            start = start - pd.EndingOffset;  //subtract the front side delay so the next element starts after this one
                            return pd;
                        }
                    }
                }
            }
            throw new nsNorriRix.nsAPI.exAPI("Can't set up peak detectors");
        }
        /// <summary>
        /// Maps m_AP.GateTree onto hardware resources in m_APHW. Follower gates go to follower
        /// slots, leaf gates directly under the root go to absolute peak detectors, and leaf
        /// children of each follower go to detectors referenced to that follower. This needs
        /// m_APHW.AcqStart from AP_To_HW, and it sets master, which the result builders read later.
        /// </summary>
        private void SetupPeakDetectors()
        {
            master = m_AP.GateTree;
            // Offset of the root gate from the acquisition start, in samples. In the 998 example,
            // a root at 10 us and 100 MHz gives 1000 - 998 = 2.
            int RecorderOffsetSamples = (int)(master.Start.us * m_AP.SampleRate.MHz - m_APHW.AcqStart);
            ChanParams_AL212 precP = (ChanParams_AL212)m_AP.ChanParams[0];
            FollowerSetup fs;
            int temp;
            GateNode[] ff = master.Followers;
            // Follower gates fill hardware follower slots by index, and slots beyond the number of
            // followers are disabled. A follower whose parent is ABS gets reference 1 and an
            // offset that includes RecorderOffsetSamples. Any other follower gets reference 0, and
            // the result builders resolve it by adding the preceding follower's time of flight.
            for (int i = 0; i < m_APHW.Processing.Followers.Length; i++)
            {
                fs = m_APHW.Processing.Followers[i];
                if (i < ff.Length)
                {
                    GateNode gn = ff[i];
                    try
                    {
                        string parent = master.Parent(ff[i].ID);
                        if (parent == "ABS") {
                            temp = RecorderOffsetSamples;
                            fs.Reference = 1;
                        }
                        else {
                            temp = 0;
                            fs.Reference = 0;
                            }
                        fs.Offset = (int)(gn.Start.us * m_AP.SampleRate.MHz) + temp;
                        fs.Length = (int)(gn.Length.us * m_AP.SampleRate.MHz);
                        // Thresholds are fractions scaled to 16-bit counts, so 0.5 becomes 16384.
                        fs.Threshold = (short)(gn.Threshold * 32768.0);
                        fs.Channel = (byte)gn.Channel;
                        fs.PosThresCross = true;
                        fs.AbsValue = gn.RectifyPeakData;
                        fs.Enable = true;
                        // The crossing direction comes from the gate mode: mode 0 selects a
                        // positive crossing, and any other mode a negative one.
                        fs.PosThresCross = gn.Mode == 0 ? true : false;
                        fs.GateName = ff[i].ID;
                    }
                    catch { }
                }
                else
                {
                    fs.Enable = false;
                }
            }
            m_APHW.Processing.PeakDetectors.Initialize();
            PeakDetectorSetup pds;
            int AbsNegativeOffset = 0;
            // AbsNegativeOffset first collects the most negative start, in samples, of any leaf
            // gate under a follower; it starts from 0.
            for (int i = 0; i < ff.Length; i++)
            {
                string FollowerName = ff[i].ID;
                GateNode[] childrenGates = master.Gate(FollowerName).Children;
                for (int j = 0; j < childrenGates.Length; j++)
                {
                    if (childrenGates[j].Children.Length == 0)
                    {
                        int tempStart = (int)(childrenGates[j].Start.us * m_AP.SampleRate.MHz);
                        if (tempStart < AbsNegativeOffset)
                            AbsNegativeOffset = tempStart;
                    }
                }
            }
            // The hardware delay is two samples plus the size of that most negative start. A leaf
            // at -0.3 us at 100 MHz gives -30 and a delay of 32, and with no negative starts the
            // delay is 2. Follower-child gate offsets below are shifted by the same amount.
            AbsNegativeOffset = 2 - AbsNegativeOffset;
            m_APHW.Processing.NegativeOffsetDelay = (short)AbsNegativeOffset;
            int start;
            int index;
            try
            {
                // Leaf gates directly under the root use absolute detectors, with offsets measured
                // from the acquisition start through RecorderOffsetSamples. Gates that have
                // children of their own are not placed here, and any failure in this block is
                // reported as exAPI.
                GateNode[] absChildrenGates = master.Children;
                for (int i = 0; i < absChildrenGates.Length; i++)
                {
                    if (absChildrenGates[i].Children.Length == 0)
                    {
                        start = (int)(absChildrenGates[i].Start.us * m_AP.SampleRate.MHz) + RecorderOffsetSamples;
                        pds = GetAvailablePeakDetector(ref start, 0);
                        // The new gate takes the slot at the detector's current count of enabled
                        // gates, and the slot is created if it is empty.
                        index = pds.NumberOfEnabledGates;
                        // if PeakDetector.Gates[index] isn't instantiated take care of it
                        if (pds.Gates[index] == null)
                            pds.Gates[index] = new nsHardware.GateSetup();
                        pds.Gates[index].Offset = start;
                        pds.Gates[index].Length = (int)(absChildrenGates[i].Length.us * m_AP.SampleRate.MHz);
                        pds.Gates[index].Threshold = (short)(absChildrenGates[i].Threshold * 32768.0);
                        pds.Gates[index].GateName = absChildrenGates[i].ID;
                        pds.Gates[index].Channel = (byte)absChildrenGates[i].Channel;
                        pds.Gates[index].Enable = true;
                        pds.Gates[index].Absmode = absChildrenGates[i].RectifyPeakData;
                    }
                }
            }

            catch
            {
                throw new nsNorriRix.nsAPI.exAPI("Can't set up peak detectors");
            }
            // Leaf children of follower k are placed on detectors referenced to FSF(k+1), so the
            // first follower maps to FSF1. An exAPI from placement propagates. Other exceptions
            // raised while looking up the follower gate are ignored, and that follower's children
            // are skipped.
            for (int k = 0; k < ff.Length; k++)
            {
                GateNode[] children;
                try
                {
                    string FollowerName = ff[k].ID;
                    children = master.Gate(FollowerName).Children;
                    try
                    {
                        if (children.Length > 0)
                        {
                            for (int i = 0; i < children.Length; i++)
                            {
                                if (children[i].Children.Length == 0)
                                {
                                    start = (int)(children[i].Start.us * m_AP.SampleRate.MHz) + AbsNegativeOffset;
                                    pds = GetAvailablePeakDetector(ref start, (byte)(k+1));
                                    index = pds.NumberOfEnabledGates;
                                    // if PeakDetector.Gates[index] isn't instantiated take care of it
                                    if (pds.Gates[index] == null)
                                        pds.Gates[index] = new nsHardware.GateSetup();
                                    pds.Gates[index].Offset = start;
                                    pds.Gates[index].Length = (int)(children[i].Length.us * m_AP.SampleRate.MHz);
                                    pds.Gates[index].Threshold = (short)(children[i].Threshold * 32768.0);
                                    pds.Gates[index].GateName = children[i].ID;
                                    pds.Gates[index].Channel = (byte)children[i].Channel;
                                    pds.Gates[index].Enable = true;
                                    pds.Gates[index].Absmode = children[i].RectifyPeakData;
                                    pds.Gates[index].ParentGateName = ff[k].ID;
                                }
                            }
                        }
                    }
                    catch
                    {
                        throw new nsNorriRix.nsAPI.exAPI("Can't set up peak detectors");
                    }
                }
                catch (nsNorriRix.nsAPI.exAPI)
                {
                    throw;
                }
                catch { }
            }
            // Runs last, so that the acquisition length covers every gate just placed.
            ValidatePeakDetectors(m_APHW);
        }
        /// <summary>
        /// Lengthens the acquisition so it reaches the end of every enabled detector gate; the
        /// length is never shortened. A gate on a follower-referenced detector also adds that
        /// follower's offset and length. Example: a gate at offset 50 with length 100 on FSF1, with
        /// follower 0 at offset 300 and length 200, ends at 650, which raises an AcqLength of 504
        /// to 650.
        /// </summary>
        private void ValidatePeakDetectors(nsHardware.AcqParams_AL212 ap)
        {
            PeakDetectorSetup[] pds = ap.Processing.PeakDetectors;
            FollowerSetup[] fs = ap.Processing.Followers;
            int maxStart = 0;
            int followerIndex;
            int end;
            for (int i = 0; i < pds.Length; i++)
            {
                followerIndex = -1;
                switch (pds[i].Reference)
                {
                    case eReference.FSF1:
                        followerIndex = 0;
                        break;
                    case eReference.FSF2:
                        followerIndex = 1;
                        break;
                    case eReference.FSF3:
                        followerIndex = 2;
                        break;
                    case eReference.FSF4:
                        followerIndex = 3;
                        break;
                }

                for (int j = 0; j < pds[i].NumberOfEnabledGates; j++)
                {
                        end = pds[i].Gates[j].Length + pds[i].Gates[j].Offset;
                        if (followerIndex >= 0) end += fs[followerIndex].Offset + fs[followerIndex].Length;
                        if (end > maxStart)
                            maxStart = end;
                }
            }
            if (maxStart > ap.AcqLength)
                ap.AcqLength = maxStart;
        }
        /// <summary>
        /// Starts an encoder-triggered scan line on the board.
        /// </summary>
        public void EncTrigMultiShotStart()
        {
            board.EncTriggerScanLineStart();
        }
        public int FullWFDownloadLength
        {
            get
            {
                return m_APHW.AcqLength;
            }
        }
        public bool RisingEdgeMode
        {
            get
            {
                return this.mFollowerEdgeRising;
            }
            set
            {
                mFollowerEdgeRising = value;
            }
        }
        /// <summary>
        /// Factory hook that lets a subclass return its own AcqResult type for ResultBaseFromHW.
        /// </summary>
        protected virtual AcqResult BuildNewResult(AcqParams ap, int Length)
        {
            return new AcqResult(ap);
        }
        /// <summary>
        /// Builds an API result from a hardware result. It is used for non-averaged free-running
        /// results unless UseSameReturnForBothCollections is set. Waveforms are copied field by
        /// field into new Waveform objects. Gate results list enabled followers first, in slot
        /// order, then every hardware gate, so the array holds the enabled follower count plus
        /// rHW.Gates.Length entries.
        /// </summary>
        protected virtual AcqResult ResultBaseFromHW(Result rHW)
        {
            AcqResult acqResult = BuildNewResult(m_AP, rHW.Waveforms[0].Data.Length);
            acqResult.Status = rHW.Status;
            acqResult.EncoderValue = rHW.EncoderValue;
            acqResult.HighTime = rHW.HighTime;
            acqResult.LowTime = rHW.LowTime;
            acqResult.NumberOfTriggerOverruns = rHW.NumberOfTriggerOverruns;
            acqResult.Waveforms = new Waveform[rHW.Waveforms.Length];
            for (int i = 0; i < acqResult.Waveforms.Length; i++)
            {

                acqResult.Waveforms[i] = new Waveform();
                acqResult.Waveforms[i].FullWaveform = rHW.Waveforms[i].FullWaveform;
                acqResult.Waveforms[i].Data = rHW.Waveforms[i].Data;
                acqResult.Waveforms[i].DataType = rHW.Waveforms[i].DataType;
                acqResult.Waveforms[i].WaveformDataStartFromTrigger = rHW.Waveforms[i].WaveformDataStartFromTrigger;
            }
            PeakDetectorResults[] pds = new PeakDetectorResults[rHW.Gates.Length];

            nsHardware.AcqParams_AL212 ap212 = (nsHardware.AcqParams_AL212)rHW.ap;

            ProcessingSetup ps = ap212.Processing;
            int glcount = 0;
            for (int i = 0; i < ps.Followers.Length; i++)
            {
                if (ps.Followers[i].Enable)
                {
                    glcount++;
                }
            }
            glcount += rHW.Gates.Length;
            acqResult.GateResults = new GateResultElement[glcount];
            int index = 0;
            // AcqStart converted to samples; this value is added to each hardware gate time below.
            int WFStart = (int)(m_AP.AcqStart.us * m_AP.SampleRate.MHz);
            // Follower slot i is matched to master.Followers[i], so master still holds the tree
            // set during SetupPeakDetectors.
            GateNode[] ff = master.Followers;
            for (int i = 0; i < ps.Followers.Length; i++)
            {
                FollowerSetup fs = ps.Followers[i];
                if (fs.Enable)
                {
                    string thisid = ff[i].ID;
                    string parent = master.Parent(thisid);
                    int offset = 0;
                    // A follower not referenced to ABS starts after the previous follower's time
                    // of flight, so that value is added to its configured offset.
                    if (fs.Reference != 1)
                    {
                        offset = rHW.Followers[i - 1].TOF;
                    }
                   
                    GateResultElement gl1 = new GateResultElement(thisid);
                    gl1.Start = m_APHW.Processing.Followers[i].Offset + offset;
                    gl1.Length = m_APHW.Processing.Followers[i].Length;
                    gl1.Threshold = m_APHW.Processing.Followers[i].Threshold;
                    gl1.Follower = true;
                    // Positive-crossing followers report into the rising-edge fields and others
                    // into the falling-edge fields; here, follower times are not shifted by
                    // WFStart.
                    if (fs.PosThresCross)
                    {
                        gl1.TRE = rHW.Followers[i].TOF;
                        gl1.REF = rHW.Followers[i].Found;
                    }
                    else
                    {
                        gl1.TFE = rHW.Followers[i].TOF;
                        gl1.FEF = rHW.Followers[i].Found;
                    }
                    acqResult.GateResults[index++] = gl1;
                }
            }
            // Hardware gates are copied in order. Their four time-of-flight values are shifted by
            // WFStart, while start, length and threshold stay as the hardware reported them.
            for (int i = 0; i < rHW.Gates.Length; i++)
            {
                HWGateResult hwgl1 = rHW.Gates[i];
                
                GateResultElement gl = new GateResultElement(
                    hwgl1.Start,
                    hwgl1.Length,
                    hwgl1.Threshold,
                    hwgl1.PPA,
                    hwgl1.NPA,
                    hwgl1.PPF,
                    hwgl1.TOFPP + WFStart,
                    hwgl1.NPF,
                    hwgl1.TOFNP + WFStart,
                    hwgl1.REF,
                    hwgl1.TOFRE + WFStart,
                    hwgl1.FEF,
                    hwgl1.TOFFE + WFStart,
                    hwgl1.Name,
                    hwgl1.ParentName,
                    hwgl1.Enabled,
                    false,
                    hwgl1.Channel);
                acqResult.GateResults[index++] = gl;
            }
            return acqResult;
        }
        /// <summary>
        /// Runs one blocking collection. It stores ap, converts it and sets up the detectors, reads
        /// NumTriggers times the averaging count from the board, averages if asked, and builds
        /// results. Example: 10 triggers with averaging 4 read 40 results. Averaged, these give 10
        /// results by software peak detection; with DisableAveraging set, all 40 come back with
        /// hardware gate results.
        /// </summary>
        public AcqResult[] CollectAcquisition(AcqParams_AL212 ap, int NumTriggers)
        {
            if (Collecting) 
            { 
                throw new nsNorriRix.nsAPI.exAPI("Already Collecting, Can't start another collection.");
            } 
            try
            {
                Collecting = true;
                m_AP = ap;
                // When the FIR filter flag is set, an averaging count of 0 is raised to 1 on the
                // caller's object. This routes the results through averaging and software peak
                // detection below.
                if (m_AP.ApplyWaveFormFIRFilter)
                {
                    if (m_AP.NumberOfResultsToAverage == 0)
                        m_AP.NumberOfResultsToAverage = 1;
                }
                // The gate tree is kept before conversion. AP_To_HW runs before SetupPeakDetectors
                // because the detector offsets use the converted AcqStart.
                SWGateTree = m_AP.GateTree;
                m_APHW = AP_To_HW(m_AP);
                SetupPeakDetectors();
                int avg = m_AP.NumberOfResultsToAverage;
                if(avg == 0) {
                    avg = 1;
                }
                Result[] results = board.CollectData(m_APHW,NumTriggers * avg);
                if(m_AP.NumberOfResultsToAverage > 0 && !m_AP.DisableAveraging) {
                    results = MiscFunctions.AverageResult(results,m_AP.AlignedAveraging, avg);
                }
                // The flag is cleared once the board read is done, before the results are built.
                Collecting = false;
                int ar;
                if(m_AP.DisableAveraging) {
                    ar = NumTriggers * avg;
                } else {
                    ar = NumTriggers;
                }
                AcqResult[] retResult = new AcqResult[ar];
                for (int i = 0; i < retResult.Length; i++)
                {
                    if (m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)  // if ignore averaging we should get result directly from board 
                    {
                        retResult[i] = AcqResultFromHW(results[i]);
                    }
                    else
                    {
                        AcqResult unPacked = new AcqResult(m_AP);
                        retResult[i] = MiscFunctions.SWPeakDetect(results[i], m_AP, SWGateTree, ref unPacked);
                    }
                }
                return retResult;
            }
            catch (nsHardware.exDMATimeout ex)
            {
                // Both failure paths clear Collecting so that a later call can start. A hardware
                // DMA timeout is rethrown as the API's exDMATimeout, and every other error becomes
                // exAPI with an API- prefix.
                Collecting = false;
                throw new nsNorriRix.nsAPI.exDMATimeout(ex.Message);
            }
            catch (Exception ex)
            {
                Collecting = false;
                throw new nsNorriRix.nsAPI.exAPI("API-" + ex.Message);
            }
        }
        /// <summary>
        /// Prepares parameters the same way CollectAcquisition does, then starts a continuous
        /// collection; unlike CollectAcquisition, it does not check Collecting first.
        /// trigsBetweenWFs goes to FullWaveFormDownloads, and m_APHW is replaced by the object the
        /// board returns, which CollectFreeRunning then reads.
        /// </summary>
        public void StartCollection(AcqParams_AL212 ap, int trigsBetweenWFs)
        {
            m_AP = ap;
            if (m_AP.ApplyWaveFormFIRFilter)
            {
                if (m_AP.NumberOfResultsToAverage == 0)
                    m_AP.NumberOfResultsToAverage = 1;
            }
            SWGateTree = m_AP.GateTree;
            m_APHW = AP_To_HW(m_AP);
            SetupPeakDetectors();
            Collecting = true;
       
            m_APHW.FullWaveFormDownloads = trigsBetweenWFs;
            m_APHW = board.StartCollection(m_APHW);
        }
        /// <summary>
        /// Reads triggerCount times the averaging count of results from a collection begun by
        /// StartCollection, using the m_AP, m_APHW and SWGateTree that call left behind. Without
        /// averaging, each result is converted directly. With averaging, results are averaged in
        /// groups and passed through software peak detection, giving results.Length / avg results:
        /// 12 results with avg 4 give 3, and any remainder is dropped.
        /// </summary>
        public AcqResult[] CollectFreeRunning(int triggerCount)
        {
            try
            {
                int avg = m_AP.NumberOfResultsToAverage;
                if(avg < 1){
                    avg = 1;
                }
                Result[] results = board.CollectFreeRunData(m_APHW,triggerCount * avg);
                // Needs to reset to zero at the end of the collection, so put them back to zero here
                m_APHW.EncTrigger.ClearCounters =  false;
                AcqResult[] apresults;
                if (m_AP.NumberOfResultsToAverage == 0)
                {
                    apresults = new AcqResult[results.Length];
                    for(int i=0;i<apresults.Length;i++) {
                        if(!UseSameReturnForBothCollections) {
                            apresults[i] = ResultBaseFromHW(results[i]);
                        }
                        else {
                            apresults[i] = AcqResultFromHW(results[i]);
                        }
                    }
                }
                else
                {
                    // WaveformData
                    apresults = new AcqResult[results.Length/avg];
                    Result[] avgResults = MiscFunctions.AverageResult(results, m_AP.AlignedAveraging, avg);
                    for (int i = 0; i < apresults.Length; i++)
                    {
                        AcqResult unPacked = new AcqResult(m_AP);
                        apresults[i] = MiscFunctions.SWPeakDetect(avgResults[i], m_AP, SWGateTree, ref unPacked);
                    }
                }
                return apresults;
            }
            catch (nsHardware.exDMATimeout hex)
            {
                // A DMA timeout clears Collecting. Other errors are wrapped as exAPI without the
                // API- prefix and leave Collecting as it was, so StopCollection is still needed.
                Collecting = false;
                throw new nsNorriRix.nsAPI.exDMATimeout(hex.Message);
            }
            catch (Exception ex)
            {
                throw new nsNorriRix.nsAPI.exAPI(ex.Message);
            }
        }
        public void StopCollection()
        {
            // Stops the board first and only then clears the flag.
            board.StopCollection();
            Collecting = false;
        }
        /// <summary>
        /// Rounds with Math.Round's default to-even rule, so 2.5 gives 2 and 3.5 gives 4, then
        /// clamps to the signed byte range: 130.4 gives 127 and -200 gives -128.
        /// </summary>
        private sbyte RoundAndSaturateByte(double x)
        {
            sbyte tmp;
            double r = Math.Round(x);
            if (r > 127.0)
                tmp = 127;
            else if (r < -128.0)
                tmp = -128;
            else
                tmp = (sbyte)r;
            return tmp;
        }
        /// <summary>
        /// Causal FIR filter: output n sums wf[n + k - (N - 1)] times h[k], so h[N - 1] weighs the
        /// current sample and h[0] the oldest, and samples before the start count as zero. The
        /// output has the input's length, and each sum is rounded and clamped to -128..127.
        /// Example: h = {0.5, 0.5} on {10, 20} gives 5, then 15.
        /// </summary>
        private sbyte[] ApplyFIRFilter8(sbyte[] wf, double[] h)
        {
            int numOfCoeffs = h.Length;
            int numOfSamples = wf.Length;
            sbyte[] filteredData = new sbyte[numOfSamples];

            for (int n = 0; n < numOfSamples; n++)
            {
                double temp = 0.0;			//Accumulators
                for (int k = 0; k < numOfCoeffs; k++)
                {
                    int index = n + k - (numOfCoeffs - 1);
                    if (index >= 0)
                    {
                        temp += (double)wf[index] * h[k];
                    }
                }
                //Round and store data
                filteredData[n] = RoundAndSaturateByte(temp);
            }

            return filteredData;
        }
        /// <summary>
        /// Same filter as ApplyFIRFilter8, but for 16-bit samples. The rounded sum is clamped to
        /// -32768..32767 before the cast, so large sums saturate instead of wrapping.
        /// </summary>
        private Int16[] ApplyFIRFilter16(Int16[] wf, double[] h)
        {
            int numOfCoeffs = h.Length;
            int numOfSamples = wf.Length;
            Int16[] filteredData = new Int16[numOfSamples];

            for (int n = 0; n < numOfSamples; n++)
            {
                double temp = 0.0;			//Accumulators
                for (int k = 0; k < numOfCoeffs; k++)
                {
                    int index = n + k - (numOfCoeffs - 1);
                    if (index >= 0)
                    {
                        temp += (double)wf[index] * h[k];
                    }
                }
                //Round and store data
                filteredData[n] = (Int16)Math.Max(Int16.MinValue, Math.Min(Int16.MaxValue, Math.Round(temp)));
            }

            return filteredData;
        }
        /// <summary>
        /// Both are live FPGA register reads on each access.
        /// </summary>
        public uint TriggerCount { get { return board.hardware.FPGA.TRIGCNT; } }
        public uint NumWFInMemory { get { return board.hardware.FPGA.NUMWF; } }

        /// <summary>
        /// Decides whether AP_To_HW tells the encoder trigger to update the digital IO; a change
        /// takes effect at the next conversion.
        /// </summary>
        public bool UpdateDigitalIO { get { return _UpdateDigitalIO; } set { _UpdateDigitalIO = value; } }

        /// <summary>
        /// Writes the low and high direction registers as 1 for true and 0 for false, then writes
        /// Data to ENCDATA.
        /// </summary>
        public void SetDigitalIO(ushort Data, bool DirectionHigh, bool DirectionLow)
        {
            board.hardware.FPGA.ENCLOWDIR = (byte)(DirectionLow ? 0x01 : 0x00);
            board.hardware.FPGA.ENCHIDIR = (byte)(DirectionHigh ? 0x01 : 0x00);
            board.hardware.FPGA.ENCDATA = Data;
        }
        /// <summary>
        /// Returns the current ENCDATA register value.
        /// </summary>
        public ushort GetDigitalIO(ushort Data)
        {
            return board.hardware.FPGA.ENCDATA;
        }
        /// <summary>
        /// Gets the encoder count
        /// </summary>
        public int EncCount { get { return board.EncCount; } }
        /// <summary>
        /// Clears the encoder count
        /// </summary>
        public void ClearEncCount()
        {
            board.ClearEncCount();
        }
        /// <summary>
        /// Software trigger issued
        /// </summary>
        public void IssueSoftwareTrigger()
        {
            board.IssueSoftwareTrigger();
        }
        /// <summary>
        /// Factory hook that lets a subclass return its own AcqResult type for AcqResultFromHW.
        /// </summary>
        protected virtual AcqResult BuildAcqResult(nsHardware.Result rHW, AcqParams_AL212 ap)
        {
            return new AcqResult(ap);
        }
        /// <summary>
        /// Builds an API result from a hardware result. It serves CollectAcquisition without
        /// averaging and, when UseSameReturnForBothCollections is set, free-running reads. It
        /// differs from ResultBaseFromHW in three ways: waveform objects are shared with rHW
        /// instead of copied, follower starts are one sample earlier and their edge times are
        /// shifted by WFStart, and gates whose parent is ABS get two samples added to their start.
        /// </summary>
        protected virtual AcqResult AcqResultFromHW(Result rHW)
        {
            AcqResult acqResult = BuildAcqResult(rHW, m_AP);
            nsHardware.AcqParams ap = (nsHardware.AcqParams)rHW.ap;
            acqResult.Status = rHW.Status;

            acqResult.Waveforms = new Waveform[rHW.Waveforms.Length];
            for (int i = 0; i < rHW.Waveforms.Length; i++)
            {
                acqResult.Waveforms[i] = rHW.Waveforms[i];
            }
            ProcessingSetup ps = ap.Processing;
            int glcount = 0;
            for (int i = 0; i < ps.Followers.Length; i++)
                if (ps.Followers[i].Enable)
                    glcount++;
            glcount += rHW.Gates.Length;
            acqResult.GateResults = new GateResultElement[glcount];
            int index = 0;
            int WFStart = (int)(m_AP.AcqStart.us * m_AP.SampleRate.MHz);
            GateNode[] ff = master.Followers;
            for (int i = 0; i < ps.Followers.Length; i++)
            {
                FollowerSetup fs = ps.Followers[i];
                if (fs.Enable)
                {
                    string thisid = ff[i].ID;
                    string parent = master.Parent(thisid);
                    int offset = 0;
                    if (fs.Reference != 1)
                    {
                        offset = rHW.Followers[i - 1].TOF;
                    }

                    GateResultElement gl1 = new GateResultElement(thisid);
                    gl1.Start = m_APHW.Processing.Followers[i].Offset + offset - 1;
                    gl1.Length = m_APHW.Processing.Followers[i].Length;
                    gl1.Threshold = m_APHW.Processing.Followers[i].Threshold;
                    gl1.Follower = true;
                    if (fs.PosThresCross)
                    {
                        gl1.TRE = rHW.Followers[i].TOF + WFStart;
                        gl1.REF = rHW.Followers[i].Found;
                    }
                    else
                    {
                        gl1.TFE = rHW.Followers[i].TOF + WFStart;
                        gl1.FEF = rHW.Followers[i].Found;
                    }
                    acqResult.GateResults[index++] = gl1;
                }
            }
            for (int i = 0; i < rHW.Gates.Length; i++)
            {

                HWGateResult hwgl1 = rHW.Gates[i];
                GateResultElement gl = new GateResultElement(
                    hwgl1.Start,
                    hwgl1.Length,
                    hwgl1.Threshold,
                    hwgl1.PPA,
                    hwgl1.NPA,
                    hwgl1.PPF,
                    hwgl1.TOFPP + WFStart,
                    hwgl1.NPF,
                    hwgl1.TOFNP + WFStart,
                    hwgl1.REF, 
                    hwgl1.TOFRE + WFStart,
                    hwgl1.FEF,
                    hwgl1.TOFFE + WFStart,
                    hwgl1.Name,
                    hwgl1.ParentName,
                    hwgl1.Enabled,
                    false,
                    hwgl1.Channel);
                string parent = m_AP.GateTree.Parent(hwgl1.Name);
                // Only gates directly under ABS are moved; follower children keep the start the
                // hardware reported.
                if (parent == "ABS") gl.Start += 2;
                acqResult.GateResults[index++] = gl;
            }
            return acqResult;
        }

        /// <summary>
        /// Read from the hardware on each access.
        /// </summary>
        public bool IsRevB_Board { get { return board.hardware.IsRevB_Board; } }

    }
}
