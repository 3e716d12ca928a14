using System;
using System.Diagnostics;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsALShell
{
    [Serializable]
    public class ALShell : IALBoard, IProcessingCaps, IDisposable
    {
        #region Constructor
        public ALShell(long BoardNumber) : this(BoardNumber, true, false) { }
        #endregion

        #region Class Attributes
        protected long AmountOfMemory = 0;
        public Constants_ALShell Constants;
        public TraceSwitch tsMainTrace = new TraceSwitch("ALNHardware", "ALN Hardware");
        public TraceSwitch tsDataTrace = new TraceSwitch("ALNHardwareData", "ALN Hardware Data");
        protected bool TDCInited = false;
        private Result[] ResultCache;
        private int WhichGateCache;
        private int NumGatesCache;
        private uint[] GateDataCache = new uint[5];


        #endregion

        #region Instance Attributes
        // Internal State
        protected int SampleRate;

        // Configured values
        protected bool highSpeed;
        protected long boardNumber;
        protected long DMATimeouts;
        protected long MarkerErrors;
        protected long TriggerOverRuns;
        #endregion

        public ALShell(long BoardNumber, bool LoadRBF, bool HighSpeed)
        {
            LogMessage(tsMainTrace.TraceInfo, String.Format("Board {0}", BoardNumber), "Creating Shell");
            this.DisplayLogLevels();
            highSpeed = HighSpeed;
            boardNumber = BoardNumber;
            DMATimeouts = 0;
            AmountOfMemory = 100 << 20;

            this.CreateConstants(this.AmountOfMemory);
            SampleRate = 1000;
            TDCInited = true;
            EncCount = 0;

            LogMessage(tsMainTrace.TraceInfo, Diagnostics, "Diagnostics");
        }

        #region Port of Dispose Patter
        //Destructor
        ~ALShell()
        {
            Dispose(false);
        }

        //Implements Dispose
        public void Dispose()
        {

            Dispose(true);

            GC.SuppressFinalize(this);
        }

        //This is where you free resources
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.triggerSimulating = false;
                if (TriggerSimulationThread != null)
                {
                    TriggerSimulationThread.Abort();                   
                }

            }
            else
            {
                //should be protected resources if disposing is false

            }

        }
        #endregion

        #region Hardware Simulation Setup
        protected void CreateConstants(long MemoryAmount)
        {
            Constants = new Constants_ALShell(MemoryAmount);
        }
        #endregion

        #region Implement IALBoard

        public virtual string BoardType
        {
            get { return "ALShell"; }
        }

        private System.Threading.Thread TriggerSimulationThread = null;
        private byte[] cacheDMABuffer = new byte[0];
        private volatile bool triggerSimulating = false;
        private volatile uint requestedTriggers = 0;
        private volatile uint _trigCnt = 0;

        public uint TrigCnt
        {
            get { return _trigCnt; }
        }

        public int BaseRate
        {
            get { return SampleRate; }
        }

        public IProcessingCaps PC
        {
            get { return this; }
        }

        public int SerialNumber
        {
            get { return (int)boardNumber; }
        }

        public double SamplingRate
        {
            get { return BaseRate; }
        }

        public int FPGAVersion
        {
            get
            {
                return 0;
            }
        }

        public int OEMNumber
        {
            get { return 0; }
            set
            {
            }
        }
        public int subSystemID
        {
            get { return 0; }
            set
            {
            }
        }

        public int subVendorID
        {
            get { return 0; }
            set
            {
            }
        }

        public int CustomerNumber
        {
            get { return 0; }
            set
            {
            }
        }

        public string DumpFPGARegs()
        {
            return "FPGARegs";
        }

        public string DumpPLXRegs()
        {
            return "PLXRegs";
        }

        public string DumpPciConfig()
        {
            return "PCIConfig";
        }
        private bool _diagnosticsFlag = true;
        public bool DiagnosticsFlag
        {
            get { return _diagnosticsFlag; }
        }

        public string Diagnostics
        {
            get
            {
                String s;


                s = BoardType + " Diagnostics\n";
                s += "------------------\n";
#if DEBUG
                s += "   DEBUG Build\n";
#else
                s += "   RELEASE Build\n";
#endif
                s += "------------------\n";

                Version v = new Version();

                String[] fvalues;

                string fullVersion = v.FullName();
                fvalues = fullVersion.Split(new Char[] { ',' }, 4);

                s += String.Format("ALN_Hardware{0}\n\n", fvalues[1]);
                s = s + "Serial Number : " + SerialNumber.ToString() + "\n";
                s = s + "Customer #    : " + CustomerNumber.ToString() + "\n";
                s = s + "FPGA Version  : " + FPGAVersion.ToString("X6") + "\n";
                s = s + "TDC Init      : " + TDCInited.ToString() + "\n";
                s += "FB Revision   : ";
                s += "\n";
                s += "-------Hardware Supported Features-------\n";
                s += "-----------------------------------------\n";
                s += "-----------------------------------------\n";
                s += "-----------------------------------------\n";

                s += String.Format("Trigger Timeouts : {0:d}\n", DMATimeouts);
                s += String.Format("Trigger OverRuns : {0:d}\n", TriggerOverRuns);
                s += String.Format("Marker DWords    : {0:d}\n", MarkerErrors);
                s += "-----------------------------------------\n";

                s += this.DumpFPGARegs();
                return s;
            }
        }

        public string DiagnosticsBurnIn
        {
            get
            {
                _diagnosticsFlag = true;
                String s;

                s = BoardType + " Burnin\n";
                s += "------------------\n";
                s += String.Format("subSystemID      : 0x{0:X4} \n", subSystemID);
                s = s + "TDC Init         : " + TDCInited.ToString() + "\n";
                s += "FB Revision      : ";
                s += "\n" +
                    "\n";

                return s;
            }
        }

        public int NumFollowers
        {
            get { return 4; }
        }

        public int NumPeakDetectors
        {
            get { return 4; }
        }
        // For Kraken there are no second processing peak detectors.
        public int NumSPPeakDetectors
        {
            get { return 0; }
        }

        public int NumGatesPerPeakDetector
        {
            get { return 5 * 6; }
        }

        public int CalcBNCTriggerRange(int mV)
        {
            /// This assumes that mV are 0..8500
            int t = 0;
            t = 2031 - (int)((double)mV / 3.132);

            if (t < 0) t = 0;
            if (t > 4095) t = 4095;

            return t;
        }

        public int CalcThresholdTriggerRange(int Thres_mV, double inRange_mV)
        {
            int LocalRange;

            LocalRange = (int)((double)Thres_mV / inRange_mV * 256.0);
            if (LocalRange > 0x7F)
            {
                LocalRange = 127;
            }
            else if (LocalRange < -128)
            {
                LocalRange = -128;
            }

            return LocalRange;
        }

        private int RoundInt(int Value, int Gran)
        {
            int Rem = Value % Gran;

            if (Rem > 0)
                return (Value + Gran - Rem);
            else
                return Value;
        }

        private eTriggerMode TriggerSource
        {
            get { return eTriggerMode.Undefined; }
            set { }
        }

        /// <summary>
        /// This Procedure will compute various values needed by the IntervalSimultion. They are put into the AcqParams structure. 
        /// These value are:
        /// PrimaryDecimation
        /// SecondaryDecimation
        /// AStart
        /// DStart
        /// IStart
        /// ALength
        /// DLength
        /// iLength
        /// ExtraStartSamples
        /// </summary>
        /// <param name="ap">The AcqParms structure in which to store the computed values (will be changed)</param>
        protected virtual void CalculateISvars(AcqParams_ALShell ap)
        {
            int AcqStart = ap.AcqStart;
            int AcqLength = ap.AcqLength;
            int WFStart = ap.WaveformStart;
            int WFLength = ap.WaveformLength;
            eTriggerMode TriggerMode = ap.TriggerMode;
            int SampleRateDiv = (int)ap.SampleRateDivisor + 1;
            int iFactor = ap.InterpolationFactor;
            int LocalChannels = ap.Interleave ? 0 : ap.numChannels;

            int Remainder = SampleRateDiv;
            int PriDec = 0;

            if (ap.DecimationMode == AcqParams_ALShell.eDecimationMode.Primary)
            {
                while ((Remainder > 1) && ((Remainder % 2) == 0) && (PriDec < 2))
                {
                    PriDec++;
                    Remainder >>= 1;
                }
            }
            ap.isPriDeci = PriDec;
            ap.isSRD = Remainder;

            int SecDec = Remainder;

            int isAStart = AcqStart;
            isAStart += Constants.AcqOffsetCorrection_AR(TriggerMode, LocalChannels, highSpeed) * iFactor / SecDec;
            isAStart += Constants.PrimaryDecimationCorrection_AR(PriDec);

            int isDStart = (isAStart >= 0) ? (isAStart / iFactor * SecDec) : ((isAStart - iFactor + 1) / iFactor * SecDec);
            isDStart -= Constants.IntOffset_AR(iFactor);

            int isIStart = isDStart;
            isIStart = (isIStart + Constants.IntOffset_AR(iFactor)) * iFactor / SecDec;

            int ExtraStartSamples = isAStart - isIStart;

            int isALength = (AcqLength + ExtraStartSamples + Constants.ILengthCorrection_SR(iFactor) + (iFactor - 1)) / iFactor * SecDec;
            int isDLength = (isALength - 1) / SecDec + 1;
            int isILength = isDLength * iFactor - Constants.ILengthCorrection_SR(iFactor);

            ap.isExtraStartSamples_SR = ExtraStartSamples;
            ap.isAStart_AR = isDStart;
            ap.isDStart_DR = isDStart;
            ap.isIStart_SR = isIStart;
            ap.isALength = isALength;
            ap.isDLength = isDLength;
            ap.isILength = isILength;
            Debug.Assert((isAStart - isIStart) >= 0, "AcqStart - isIStart is Negative", "In CalcISvars the Calculation (AcqStart - isIStart)  is Negative. This will cause incorrect Data and DMA Timeouts.");
        }

        protected virtual void ProgramAcqSection(AcqParams_ALShell ap)
        {
            int _WaveformStart = ap.WaveformStart;
            int _WaveformLength = ap.WaveformLength;
            int _FullWaveFormDownloads = ap.FullWaveFormDownloads;
            eTriggerMode _TriggerMode = ap.TriggerMode;
            int _InterpolationFactor = ap.InterpolationFactor;
            int _MultiTriggerCount = ap.MultiTriggerCount;
            int _MultiTriggerHoldoff = ap.MultiTriggerHoldoff;

            int isSRD = ap.isSRD;
            int isAStart = ap.isAStart_AR;
            int isIStart = ap.isIStart_SR;
            int isALength = ap.isALength;
            int isILength = ap.isILength;
            int isExtraStartSamples = ap.isExtraStartSamples_SR;

            int BlockSize = Constants.BlockSize;
            if (ap.numChannels == 1)
            {
                BlockSize *= 2;
            }

            int i;
            // Calculate Buffer Boundary Adjustments

            int BufferOffset, StartPad;
            uint BufferCount;
            if ((isAStart) >= Constants.PrePostBoundary_AR)
            {
                i = isAStart - Constants.PrePostBoundary_AR;
                StartPad = (i % BlockSize);
                BufferOffset = (int)(i / BlockSize);
                BufferCount = (uint)((isALength + StartPad + (BlockSize * 2 - 1) + 16 * isSRD) / BlockSize);
            }
            else
            {
                i = Constants.PrePostBoundary_AR - 1 - isAStart;
                // because of the extra sample in the acquisition we are looking at 
                // i - 1 to prevent an off by one error.
                BufferOffset = (int)(i / BlockSize);
                StartPad = (i % BlockSize);
                BufferCount = (uint)((isALength + StartPad + (BlockSize * 2 - 1) + 16 * isSRD + 256) / BlockSize);
                if (BufferCount <= (BufferOffset + 1))
                {
                    BufferCount = (uint)(BufferOffset + 2); // Largest Possible Pad Word
                }
                if (BufferCount < 4)
                {
                    // Handle Very small acquisition sizes.
                    BufferCount = 4;
                }
            }

            // Calculate Trigger Issue Rate

            int trigTime = (highSpeed ? 128 : 151);
            int MT;
            if (_MultiTriggerHoldoff > 0)
            {
                if (_MultiTriggerCount == 0) _MultiTriggerCount = 1;
                MT = 0;
                if (ap.numChannels == 2)
                {
                    MT = (int)((long)trigTime * (long)(BufferOffset + BufferCount + 3));
                }
                else
                {
                    MT = (int)((long)trigTime * (long)(BufferOffset + (BufferCount * 2) + 3));
                }
                if (_MultiTriggerHoldoff < MT)
                {
                    _MultiTriggerHoldoff = MT;
                }
            }
            else
            {
                _MultiTriggerCount = 1;
            }

            // Program the HardWare
            TriggerSource = ap.TriggerMode;

            int DMARoundingFactor = (ap.numChannels == 1) ? 4 : 2;
            ap.isDMAWaveformLength = RoundInt(_WaveformLength, DMARoundingFactor) * ap.numChannels;
            if (ap.isDMAWaveformLength < 4)
            {
                ap.isDMAWaveformLength = 4;
            }

            ap.isDMAFullWaveformLength = RoundInt(isILength, DMARoundingFactor) * ap.numChannels;
            if (ap.isDMAFullWaveformLength < 4)
            {
                ap.isDMAFullWaveformLength = 4;
            }
        }

        protected virtual void ProgramProcessingSection(AcqParams_ALShell ap)
        {
            ProcessingSetup pSetup = ap.Processing;

            // Calc DMA Size  for return
            ap.isDMAResultSize = 4;
            if (ap.Processing.Enable)
            {
                ap.isDMAResultSize += ((4 * 4) + ap.Processing.NumberOfTotalGates * 4 * 5);
                ap.isExtendedFormat = true;
                ap.isDMAResultSize += 12;
            }
        }

        // Channel Params go into Analog Board
        protected virtual void ProgramChannelParams(AcqParams_ALShell ap)
        {
            int inRange1 = ap.ChanParams[0].InputRange;
            int inRange2 = ap.ChanParams[1].InputRange;
            int off1 = ap.ChanParams[0].InputOffset;
            int off2 = ap.ChanParams[1].InputOffset;
            int ADOff1 = ap.ChanParams[0].ADOffset;
            int ADOff2 = ap.ChanParams[1].ADOffset;

            if (ap.numChannels == 1)
            {
                inRange2 = inRange1;
                off2 = off1;
                ADOff2 = ADOff1;
            }
        }

        protected virtual void ProgramEncoderParams(AcqParams_ALShell ap)
        {
        }

        protected virtual void ProgramAcqParams(AcqParams_ALShell ap)
        {
            if (ap.Interleave && (ap.numChannels == 2))
            {
                throw new exHardware("<ProgramAcqParams> Interleave must have numChannels of 1.");
            }
            this.CalculateISvars(ap);
            this.ProgramAcqSection(ap);
            this.ProgramProcessingSection(ap);
            if (ap.SetAllAcqParameters)
            {
                this.ProgramChannelParams(ap);
                this.ProgramEncoderParams(ap);
            }
        }

        protected virtual AcqParams_ALShell validate(AcqParams_ALShell ap)
        {
            AcqParams_ALShell nap = (AcqParams_ALShell)ap.Clone();

            // Validation tests
            if (nap.FullWaveFormDownloads > 254)
            {
                throw new exInvalidAcqParam("<ALShell.validate> FullWaveFormDownloads must be less than 255");
            }
            return nap;
        }

        protected virtual int CalcDMASize(AcqParams_ALShell ap, int numTriggers)
        {
            int DMAPerTriggerSize = ap.isDMAWaveformLength + ap.isDMAResultSize;
            int DMASize = DMAPerTriggerSize * numTriggers;

            if (ap.FullWaveFormDownloads > 0)
            {
                /// than computed the DMATransfer deterministically
                int TriggerCount = ap.ProcessedTriggers;
                int numFullWaveformTriggers = 0;

                for (int i = 0; i < numTriggers; ++i)
                {
                    TriggerCount++;
                    if ((TriggerCount % ap.FullWaveFormDownloads) == 0)
                    {
                        ++numFullWaveformTriggers;
                    }
                }
                int DMAExtraWFD = ap.isDMAFullWaveformLength - ap.isDMAWaveformLength;
                DMASize = DMASize + numFullWaveformTriggers * DMAExtraWFD;
            }
            return DMASize;
        }

        unsafe public void DoDMATransfer(void* ptr, int size)
        {

        }
        #endregion
        #region Return Data Parsing

        protected virtual void ParseWaveformData(byte[] data, int Offset, int Len, int GranOff, Result r, AcqParams_ALShell ap, bool FullDownload)
        {
            byte[] Chan1 = r.Waveforms[0].Data;
            int i;

            if (ap.numChannels == 1)
            {
                r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
                for (i = 0; i < Len; ++i)
                {
                    Chan1[i] = data[i + Offset + GranOff];
                }
            }
            else
            {
                byte[] Chan2 = r.Waveforms[1].Data;
                r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
                r.Waveforms[1].DataType = Waveform.eDataType.Signed8Bit;
                for (i = 0; i < Len; ++i)
                {
                    Chan1[i] = data[i * 2 + Offset + GranOff];
                    Chan2[i] = data[i * 2 + Offset + GranOff + 1];
                }
            }

            i = 0;
            while (i < r.Waveforms.Length)
            {
                if (FullDownload)
                {
                    // Full Waveform
                    r.Waveforms[i].FullWaveform = true;
                    r.Waveforms[i].WaveformDataStartFromTrigger = (ap.AcqStart);
                    r.Waveforms[i].FWDExtraSamplesAtStart = ap.WaveformStart;
                }
                else
                {
                    // Normal Waveform
                    r.Waveforms[i].FullWaveform = false;
                    r.Waveforms[i].WaveformDataStartFromTrigger = (ap.AcqStart + ap.WaveformStart);
                    r.Waveforms[i].FWDExtraSamplesAtStart = 0;
                }
                i++;
            }
        }


        protected virtual Result BuildNewResult(AcqParams_ALShell ap, int WaveformLength, int NumGates)
        {
            if (ap.numChannels == 1)
            {
                return new Result(ap, WaveformLength, 4, NumGates, 1);
            }
            else
            {
                return new Result(ap, WaveformLength, 4, NumGates, 2);
            }
        }

        protected virtual void ParseReturnData(byte[] data, int Offset, AcqParams_ALShell ap, int Overruns, out int SizeOfResult, ref Result Result)
        {
            int WaveformLen = 0;
            int WaveformDMALen = 0;
            bool FullWaveformDownload;
            int TotalOverruns = 0;
            int DelStart = 0;

            int ExtraStartSamples = ap.isExtraStartSamples_SR;
            if ((ap.FullWaveFormDownloads > 0) && ((ap.ProcessedTriggers % ap.FullWaveFormDownloads) == 0))
            {
                WaveformLen = ap.AcqLength;
                WaveformDMALen = ap.isDMAFullWaveformLength;
                DelStart = ExtraStartSamples;
                FullWaveformDownload = true;
            }
            else
            {
                WaveformLen = ap.WaveformLength;
                WaveformDMALen = ap.isDMAWaveformLength;
                FullWaveformDownload = false;
            }

            // check data marker
            /// Compute address of 24bit marker word in Data.
            int MarkerDWordOffset = WaveformDMALen * Constants.NumBytesPerSample + Offset;
            int MarkerDWord = data[MarkerDWordOffset + 3] << 24;
            MarkerDWord += data[MarkerDWordOffset + 2] << 16;
            MarkerDWord += data[MarkerDWordOffset + 1] << 8;
            MarkerDWord += data[MarkerDWordOffset];

            if ((MarkerDWord & 0x00FFFF00) != 0x00444D00)
            {
                MarkerErrors++;
                int MarkerRegister = data[MarkerDWordOffset + 4 + 3] << 24;
                MarkerRegister += data[MarkerDWordOffset + 4 + 2] << 16;
                MarkerRegister += data[MarkerDWordOffset + 4 + 1] << 8;
                MarkerRegister += data[MarkerDWordOffset + 4];

                string MFErrorString = MarkerDWord.ToString("X8") + " <-> "
                    + data[MarkerDWordOffset - 4].ToString("X2")
                    + data[MarkerDWordOffset - 3].ToString("X2")
                    + data[MarkerDWordOffset - 2].ToString("X2")
                    + data[MarkerDWordOffset - 1].ToString("X2")
                    + " - "
                    + data[MarkerDWordOffset + 4].ToString("X2")
                    + data[MarkerDWordOffset + 5].ToString("X2")
                    + data[MarkerDWordOffset + 6].ToString("X2")
                    + data[MarkerDWordOffset + 7].ToString("X2");
                if (tsMainTrace.TraceError)
                {
                    LogMessage(true, MFErrorString, "Invalid Marker DWord");
                    this.LogAcqParams(ap);
                }
                if (tsDataTrace.TraceInfo)
                {
                    LogMessage(true, Offset.ToString(), "Offset=");
                    LogMessage(true, MarkerDWordOffset.ToString(), "MDOffset=");
                    LogDataBlock(data, 0, data.Length);
                }
                else if (tsDataTrace.TraceError)
                {
                    LogMessage(true, Offset.ToString(), "Offset=");
                    LogMessage(true, MarkerDWordOffset.ToString(), "MDOffset=");
                    LogDataBlock(data, Offset, ((MarkerDWordOffset - Offset) + 4));
                }

                throw new exInvalidMarkerDWord(MFErrorString);
            }

            // Build Result from Params and Data
			if (Result == null || Result.Waveforms[0].Data.Length != WaveformLen)
			{
				Result = BuildNewResult(ap, WaveformLen, NumGatesCache);
			}
			WhichGateCache = 0;
			Result r = Result; // readonly ref.

			r.SampleRate = BaseRate * (ap.Interleave ? 2 : 1) * (decimal)ap.InterpolationFactor / (decimal)
                (ap.SampleRateDivisor + 1);
            ParseWaveformData(data, Offset, WaveformLen, 0, r, ap, FullWaveformDownload);
            r.Status = MarkerDWord;
            r.NumberOfTriggerOverruns = Overruns;
            int ReturnFTIndex = WaveformDMALen + 4;

            if (ap.Processing.Enable)
            {
                // Decode Extended Information
                if (ap.isExtendedFormat)
                {
                    int extendedDWord0 = (data[ReturnFTIndex + 3 + Offset] << 24) + (data[ReturnFTIndex + 2 + Offset] << 16)
                                + (data[ReturnFTIndex + 1 + Offset] << 8) + data[ReturnFTIndex + Offset];
                    ReturnFTIndex += 4;
                    int extendedDWord1 = (data[ReturnFTIndex + 3 + Offset] << 24) + (data[ReturnFTIndex + 2 + Offset] << 16)
                                + (data[ReturnFTIndex + 1 + Offset] << 8) + data[ReturnFTIndex + Offset];
                    ReturnFTIndex += 4;
                    int extendedDWord2 = (data[ReturnFTIndex + 3 + Offset] << 24) + (data[ReturnFTIndex + 2 + Offset] << 16)
                                + (data[ReturnFTIndex + 1 + Offset] << 8) + data[ReturnFTIndex + Offset];
                    ReturnFTIndex += 4;

                    // Decode Extended DWords and fill Result
                    r.EncoderValue = extendedDWord0;
                    r.HighTime = extendedDWord1;
                    r.LowTime = extendedDWord2;
                }
                else
                {
                    r.EncoderValue = Int32.MinValue;
                    r.HighTime = Int32.MinValue;
                    r.LowTime = Int32.MinValue;
                }
				ProcessingSetup ProSetup = ap.Processing; // readonly ref.
				// Find Followers in returned Data
				r.Followers[0].SetData((uint)(data[ReturnFTIndex + 3 + Offset] << 24) + (uint)(data[ReturnFTIndex + 2 + Offset] << 16)
                    + (uint)(data[ReturnFTIndex + 1 + Offset] << 8) + (uint)(data[ReturnFTIndex + Offset]));
                r.Followers[1].SetData((uint)(data[ReturnFTIndex + 7 + Offset] << 24) + (uint)(data[ReturnFTIndex + 6 + Offset] << 16)
                    + (uint)(data[ReturnFTIndex + 5 + Offset] << 8) + (uint)(data[ReturnFTIndex + 4 + Offset]));
                r.Followers[2].SetData((uint)(data[ReturnFTIndex + 11 + Offset] << 24) + (uint)(data[ReturnFTIndex + 10 + Offset] << 16)
                    + (uint)(data[ReturnFTIndex + 9 + Offset] << 8) + (uint)(data[ReturnFTIndex + 8 + Offset]));
                r.Followers[3].SetData((uint)(data[ReturnFTIndex + 15 + Offset] << 24) + (uint)(data[ReturnFTIndex + 14 + Offset] << 16)
                    + (uint)(data[ReturnFTIndex + 13 + Offset] << 8) + (uint)(data[ReturnFTIndex + 12 + Offset]));
				if (r.Followers[0].TOF > 0) r.Followers[0].TOF -= ap.GranularityOffset;
				if (r.Followers[1].TOF > 0) r.Followers[1].TOF -= ap.GranularityOffset;
				if (r.Followers[2].TOF > 0) r.Followers[2].TOF -= ap.GranularityOffset;
				if (r.Followers[3].TOF > 0) r.Followers[3].TOF -= ap.GranularityOffset;

				int j;
                for (j = 0; j < r.Followers.Length; j++)
                {
                    r.Followers[j].Name = ProSetup.Followers[j].GateName;
                }
                ReturnFTIndex += 16;

                HWGateResult PreviousValidGate = null;
                int Reference;
                int ReferenceTOF;
                int peakDetectors = ProSetup.PeakDetectors.Length;
                for (int j0 = 0; j0 < peakDetectors; j0++)
                {
                    int numberOfEnabledGates = ProSetup.PeakDetectors[j0].NumberOfEnabledGates;
                    for (int j1 = 0; j1 < numberOfEnabledGates; j1++)
                    {
                        // Got a gate in the list so decode it
                        for (j = 0; j < GateDataCache.Length; j++)
                        {
                            GateDataCache[j] = (uint)(data[ReturnFTIndex + j * 4 + 3 + Offset] << 24)
                                + (uint)(data[ReturnFTIndex + j * 4 + 2 + Offset] << 16)
                                + (uint)(data[ReturnFTIndex + j * 4 + 1 + Offset] << 8)
                                + (uint)(data[ReturnFTIndex + j * 4 + Offset]);
                        }

                        HWGateResult rGate = r.Gates[WhichGateCache];
                        if (rGate == null)
                        {
                            rGate = new HWGateResult(GateDataCache);
                        }
                        else
                        {
                            rGate.SetData(GateDataCache);
                        }
                        rGate.Enabled = true;
                        rGate.Name = ProSetup.PeakDetectors[j0].Gates[j1].GateName;
                        rGate.ParentName = ProSetup.PeakDetectors[j0].Gates[j1].ParentGateName;
                        rGate.Channel = ProSetup.PeakDetectors[j0].Gates[j1].Channel;
                        ReferenceTOF = 0;

                        if (j1 == 0)
                        {
                            // Leading Followers
                            switch (ProSetup.PeakDetectors[j0].Reference)
                            {
                                case eReference.FSF1:
                                    DelStart = ProSetup.NegativeOffsetDelay;
                                    if (r.Followers[0].Found)
                                        ReferenceTOF = r.Followers[0].TOF;
                                    else
                                        ReferenceTOF = ProSetup.Followers[0].Offset;
                                    break;
                                case eReference.FSF2:
                                    DelStart = ProSetup.NegativeOffsetDelay;
                                    if (r.Followers[1].Found)
                                        ReferenceTOF = r.Followers[1].TOF;
                                    else
                                    {
                                        if (ProSetup.Followers[1].Reference == 0)
                                        {
                                            if (r.Followers[0].Found)
                                                ReferenceTOF = r.Followers[0].TOF + ProSetup.Followers[1].Offset;
                                            else
                                                ReferenceTOF = ProSetup.Followers[0].Offset + ProSetup.Followers[1].Offset;
                                        }
                                        else
                                        {
                                            ReferenceTOF = ProSetup.Followers[1].Offset;
                                        }
                                    }
                                    break;
                                case eReference.FSF3:
                                    DelStart = ProSetup.NegativeOffsetDelay;
                                    if (r.Followers[2].Found)
                                        ReferenceTOF = r.Followers[2].TOF;
                                    else
                                        ReferenceTOF = ProSetup.Followers[2].Offset;
                                    break;
                                case eReference.FSF4:
                                    DelStart = ProSetup.NegativeOffsetDelay;
                                    if (r.Followers[3].Found)
                                        ReferenceTOF = r.Followers[3].TOF;
                                    else

                                        if (ProSetup.Followers[3].Reference == 0)
                                    {
                                        if (r.Followers[2].Found)
                                            ReferenceTOF = r.Followers[2].TOF + ProSetup.Followers[3].Offset;
                                        else
                                            ReferenceTOF = ProSetup.Followers[2].Offset + ProSetup.Followers[3].Offset;
                                    }
                                    else
                                    {
                                        ReferenceTOF = ProSetup.Followers[3].Offset;
                                    }
                                    break;
                                default: // There is no reference so just put the input at the offset
                                    DelStart = 0;
                                    ReferenceTOF = 0;
                                    break;
                            }
                            rGate.Start = ((ProSetup.PeakDetectors[j0].Gates[j1].Offset) + ReferenceTOF - DelStart);
                        }
                        else
                        {
                            // Using the gate position of the prior gate as time T=0
                            ReferenceTOF = (PreviousValidGate.Start + PreviousValidGate.Length);
                            rGate.Start = (ProSetup.PeakDetectors[j0].Gates[j1].Offset) + ReferenceTOF;
                        }
                        rGate.Length = ProSetup.PeakDetectors[j0].Gates[j1].Length;
                        rGate.Threshold = ProSetup.PeakDetectors[j0].Gates[j1].Threshold;
                        if (rGate.TOFPP > 0) rGate.TOFPP -= ap.GranularityOffset;
                        if (rGate.TOFNP > 0) rGate.TOFNP -= ap.GranularityOffset;
                        if (rGate.TOFFE > 0) rGate.TOFFE -= ap.GranularityOffset;
                        if (rGate.TOFRE > 0) rGate.TOFRE -= ap.GranularityOffset;
                        r.Gates[WhichGateCache] = rGate;
                        PreviousValidGate = rGate;
                        ReturnFTIndex += 20;
                        WhichGateCache++;
                    }
                }
            }

            SizeOfResult = ReturnFTIndex;

            // Load Back References
            r.BackReference = new object[5];
            (r.BackReference)[1] = ap;
            (r.BackReference)[2] = "RegDump";
            (r.BackReference)[3] = null;
            (r.BackReference)[4] = null;
        }
        #endregion

        #region Data Collection Methods
        virtual public AcqParams_ALShell StartCollection(AcqParams_ALShell ap)
        {
            LogMessage(tsMainTrace.TraceInfo, "", "Start Collection");
            AcqParams_ALShell ValidAP = validate(ap);
            ResultCache = null;
            NumGatesCache = ValidAP.Processing.NumberOfTotalGates;
            this.ProgramAcqParams(ValidAP);
            if (tsMainTrace.TraceVerbose)
            {
                this.LogAcqParams(ValidAP);
            }

            // Reset Trigger Count
            ValidAP.ProcessedTriggers = 0;
            this._trigCnt = 0;
            // Enable DMA
            if (TriggerSimulationThread != null)
            {
                triggerSimulating = false;
                TriggerSimulationThread.Join(1000);
            }
            TriggerSimulationThread = new System.Threading.Thread(this.TriggerSimulator);
            TriggerSimulationThread.Name = "Trigger Simulator";
            triggerSimulating = true;
            TriggerSimulationThread.Start();
            TimeSpan tssleep = new TimeSpan(50);
            System.Threading.Thread.Sleep(tssleep);

            // Enable Trigger Generation
            requestedTriggers = 1;
            if (ap.TriggerMode == eTriggerMode.InternalRepRate)
            {
            }

            return ValidAP;
        }

        public Result[] CollectFreeRunData(AcqParams_ALShell ValidAP, int numTriggers)
        {
            if (this.tsMainTrace.TraceVerbose)
            {
                int trigCnt = (int)this._trigCnt;
                int numProcessedTriggers = ValidAP.ProcessedTriggers;
                int BoardCnt = trigCnt - numProcessedTriggers;
                this.LogMessage(this.tsMainTrace.TraceVerbose, string.Format("numTriggers={0}", numTriggers),
                    "Collect Free Run Data");
                this.LogMessage(true, string.Format("TrigCnt={0}, numProcessedTriggers={1}, OnBoard={2}", trigCnt,
                    numProcessedTriggers, BoardCnt), "Trigger Counts");
            }
			// Set DMA Variables
			int SizeOfDMA = this.CalcDMASize(ValidAP, numTriggers);
            this.LogMessage(this.tsMainTrace.TraceVerbose, string.Format("SizeofDMA={0}", SizeOfDMA), "DMA Size");
            if (this.cacheDMABuffer.Length < SizeOfDMA)
            {
                this.cacheDMABuffer = new byte[SizeOfDMA];
            }
			//// Set Up DMA
			byte[] data = this.cacheDMABuffer;
			for (int i = 0; i < SizeOfDMA; ++i)
			{
				data[i] = 0xAD;
			}

			if (this.tsMainTrace.TraceVerbose)
            {
                this.LogMessage(true, String.Format("\n{0}", "Shell DumpRegs"),
                    "Register MaxDMATFERCNT Write");

                this.LogMessage(true, String.Format("\n{0}", "Shell DumpRegs"), "Register Dump Before DMA");
            }

            if ((ValidAP.TriggerMode == eTriggerMode.Undefined) ||
                (ValidAP.TriggerMode == eTriggerMode.SoftwareSMCOutDisable))
            {
                // Generate trigger issue
                this.LogMessage(this.tsMainTrace.TraceVerbose, "", "SoftwareTrigger");
            }

            // Generate Data
            try
            {
                this.GenerateData(data, ValidAP, numTriggers);
            }
            catch (Exception ex)
            {
                //Process and disable DMA
                string HWStatus = "Shell DumpRegs";
                this.DMATimeouts = this.DMATimeouts + 1;
                if (this.tsMainTrace.TraceError)
                {
                    this.LogMessage(true, String.Format("\n{0}", "Shell DumpRegs"), "DMA Timeout");
                    this.LogMessage(true, ex.Message, "DMA Timeout exception detail");
                }
                if (this.tsDataTrace.TraceError)
                {
                    this.LogDataBlock(data, 0, data.Length);
                }
                throw new exDMATimeout(ex.Message + "\n" + HWStatus);
            }
            int trigCount = numTriggers;
            if (this.tsMainTrace.TraceVerbose)
            {
                this.LogMessage(true, String.Format("\n{0}", "Shell DumpRegs"), "Register Dump After DMA");
            }
            if (this.tsDataTrace.TraceVerbose)
            {
                this.LogDataBlock(data, 0, data.Length);
            }
            //Get trigErrors from HW
            int trigErrors = 0;
            if (trigErrors > 0)
            {
                this.TriggerOverRuns = this.TriggerOverRuns + 1;
            }
            int Off = 0;
            int SOR = 0;
            // Parse Data
            if ((ResultCache == null) || (ResultCache.Length != trigCount))
            {
                ResultCache = new Result[trigCount];
            }
            Result[] ResultsArray = ResultCache; // readonly ref;
            for (int trig0 = 0; trig0 < trigCount; ++trig0)
            {
                ValidAP.ProcessedTriggers++;
                this.ParseReturnData(data, Off, ValidAP, trigErrors, out SOR, ref ResultsArray[trig0]);
                Off += SOR;
            }

            return ResultsArray;
            #endregion
        }

        private void TriggerSimulator()
        {
            while (triggerSimulating)
            {
                if (requestedTriggers > 0)
                {
                    this._trigCnt++;
                    System.Threading.Thread.Sleep(10);
                }
                else
                {
                    System.Threading.Thread.Sleep(0);
                }
            }
            triggerSimulating = false;
        }

        private void GenerateData(byte[] data, AcqParams_ALShell ap, int numTriggers)
        {
            while (this._trigCnt < numTriggers)
            {
                System.Threading.Thread.Sleep(1000);
            }
            if (this._trigCnt < numTriggers)
            {
                throw new exDMATimeout("Timeout when simulating DMA Transfer!");
            }
            int ProcessedTriggers = ap.ProcessedTriggers + 1;
			int WaveformLen = 0;
			int WaveformDMALen = 0;
			int DelStart = 0;
			int ExtraStartSamples = ap.isExtraStartSamples_SR;
			bool FullWaveformDownload;
			int DataOffset = 0;
			for (int i = 0; i < numTriggers; i++)
			{
				if ((ap.FullWaveFormDownloads > 0) && ((ProcessedTriggers % ap.FullWaveFormDownloads) == 0))
				{
					WaveformLen = ap.AcqLength;
					WaveformDMALen = ap.isDMAFullWaveformLength;
					DelStart = ExtraStartSamples;
					FullWaveformDownload = true;
				}
				else
				{
					WaveformLen = ap.WaveformLength;
					WaveformDMALen = ap.isDMAWaveformLength;
					FullWaveformDownload = false;
				}
				int acqEnd = ap.AcqStart;
				if (ap.WaveformStart > 0)
				{
					acqEnd += ap.WaveformStart;
				}
				ap.wfGenerator.GenerateWaveform(data, ap.ChanParams[0].InputRange,
					(decimal)SampleRate / (ap.SampleRateDivisor + 1), acqEnd,
					WaveformDMALen, DataOffset);
				// Write data marker to buffer
				 int MarkerDWordOffset = (WaveformDMALen * Constants.NumBytesPerSample) + DataOffset;
				data[MarkerDWordOffset + 3] = (byte)(0);
				data[MarkerDWordOffset + 2] = (byte)(0x44);
				data[MarkerDWordOffset + 1] = (byte)(0x4D);
				data[MarkerDWordOffset + 0] = (byte)(0x00);

				int ReturnFTIndex = MarkerDWordOffset + 4;
				if (ap.Processing.Enable && ap.isExtendedFormat)
				{
					ReturnFTIndex += 12;
				}
				ReturnFTIndex += ap.Processing.Enable ? 4 * 4 : 0;
				ProcessingSetup pSetup = ap.Processing; // readonly ref
				int pdarrayRank = ap.Processing.Enable ? pSetup.PeakDetectors.Length : 0;
				for (int j0 = 0; j0 < pdarrayRank; j0++)
				{
					int PeakDetectorEnabledGates = pSetup.PeakDetectors[j0].NumberOfEnabledGates;
					for (int j1 = 0; j1 < PeakDetectorEnabledGates; j1++)
					{
						ReturnFTIndex += 4 * 5;
					}
				}
				DataOffset = ReturnFTIndex;
				ProcessedTriggers++;
			}
		}

		public void StopCollection()
        {
            this.LogMessage(this.tsMainTrace.TraceInfo, "", "Stop Collection");
            this.triggerSimulating = false;
            this.cacheDMABuffer = new byte[0];
        }

		// Single convinient method
		public Result[] CollectData(AcqParams_ALShell ap, int numTriggers)
		{
			this.LogMessage(tsMainTrace.TraceVerbose, "", "CollectData");
			AcqParams_ALShell vAP = this.StartCollection(ap);
			// Collect Data
			requestedTriggers = (uint)numTriggers;
			while (this._trigCnt < requestedTriggers)
			{
				System.Threading.Thread.Sleep(0);
			}
			Result[] results = this.CollectFreeRunData(vAP, numTriggers);
			this.StopCollection();

			return results;
		}

		#region IEncoder Implement
		public void EncTriggerScanLineStart()
        {
            LogMessage(tsMainTrace.TraceInfo, "", "EncTriggerScanLineStart");
        }

        public void IssueSoftwareTrigger()
        {
            LogMessage(tsMainTrace.TraceInfo, "", "IssueSoftwareTrigger");
        }

        private int _encCount = 0;
        public int EncCount
        {
            get { return _encCount; }
            set { _encCount = value; }
        }

        public void ClearEncCount()
        {
            _encCount = 0;
        }
        #endregion

        #region ITemperatureMonitor Implement
        public int ADCTemperature
        {
            get { return 0; }
        }

        public int FPGATemperature
        {
            get { return 0; }
        }
        #endregion

        #region IDiagnostics

        public void DiagFunction(int type)
        {
            switch (type)
            {
                case 0:
                    ClearDiagCounters();
                    break;
            }
        }

        public void ClearDiagCounters()
        {
            this.DMATimeouts = 0;
            this.MarkerErrors = 0;
            this.TriggerOverRuns = 0;
        }
        #endregion

        #region LogAcqParam
        //Helper function that can be called from LogSwitch
        protected void LogMessage(bool Log, string Message, string Title)
        {
            if (Log)
            {
                System.Diagnostics.Trace.WriteLine(Message, String.Format("{0}:{1}", DateTime.Now.ToString(), Title));
            }
        }

        //Helper function that can be called from LogSwitch
        protected void LogAcqParams(AcqParams_ALShell ap)
        {
            System.IO.MemoryStream serializationStream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
            formatter.Serialize(serializationStream, ap);
            byte[] APSoap = serializationStream.ToArray();
            serializationStream.Close();
            char[] AP = new char[APSoap.Length];
            for (int i = 0; i < AP.Length; i++) { AP[i] = (char)APSoap[i]; }
            String s = new string(AP);
            System.Diagnostics.Trace.Write(s, String.Format("{0}:{1}\n", DateTime.Now.ToString(), "AcqParams"));
        }

        unsafe protected void LogDataBlock(byte* data, int start, int length)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("Start={0}, Length={1}", start, length), "DataBlock");
            String sText = "000000: ";
            for (int i = 0; i < length; i++)
            {
                sText = sText + data[i + start].ToString("X2") + " ";
                if (((i + 1) % 8 == 0) && ((i + 1) % 16 != 0))
                {
                    sText += "- ";
                }
                if ((i + 1) % 16 == 0)
                {
                    System.Diagnostics.Trace.WriteLine(sText, "Data Dump");
                    sText = (i + 1).ToString("X6") + ": ";
                }
            }
            if (length % 16 != 0)
            {
                System.Diagnostics.Trace.WriteLine(sText, "Data Dump");
            }
        }

        protected void LogDataBlock(byte[] data, int start, int length)
        {
            unsafe
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Start={0}, Length={1}", start, length), "DataBlock");
                String sText = "000000: ";
                for (int i = 0; i < length; i++)
                {
                    sText = sText + data[i + start].ToString("X2") + " ";
                    if (((i + 1) % 8 == 0) && ((i + 1) % 16 != 0))
                    {
                        sText += "- ";
                    }
                    if ((i + 1) % 16 == 0)
                    {
                        System.Diagnostics.Trace.WriteLine(sText, "Data Dump");
                        sText = (i + 1).ToString("X6") + ": ";
                    }
                }
                if (length % 16 != 0)
                {
                    System.Diagnostics.Trace.WriteLine(sText, "Data Dump");
                }
            }
        }

        public void DisplayLogLevels()
        {
            if (this.tsMainTrace.TraceVerbose)
            {
                this.LogMessage(true, "Verbose", "tsMainTrace");
            }
            else if (this.tsMainTrace.TraceInfo)
            {
                this.LogMessage(true, "Info", "tsMainTrace");
            }
            else if (this.tsMainTrace.TraceWarning)
            {
                this.LogMessage(true, "Warning", "tsMainTrace");
            }
            else if (this.tsMainTrace.TraceError)
            {
                this.LogMessage(true, "Error", "tsMainTrace");
            }
            if (this.tsDataTrace.TraceVerbose)
            {
                this.LogMessage(true, "Verbose", "tsDataTrace");
            }
            else if (this.tsDataTrace.TraceInfo)
            {
                this.LogMessage(true, "Info", "tsDataTrace");
            }
            else if (this.tsDataTrace.TraceWarning)
            {
                this.LogMessage(true, "Warning", "tsDataTrace");
            }
            else if (this.tsDataTrace.TraceError)
            {
                this.LogMessage(true, "Error", "tsDataTrace");
            }
        }
        #endregion

        #region Opaque Hardware Support

        protected void LoadPositioningLUT(uint[] data)
        {
        }

        private uint[] BuildTDCTable(ushort min, ushort max, decimal BinSize)
        {
            if (min >= max)
            {
                throw new ApplicationException("Invalid min and max during call to BuildTDCTable");
            }
            uint[] TableEntries = new uint[0];

            return TableEntries;

        }
        #endregion
    }

}
