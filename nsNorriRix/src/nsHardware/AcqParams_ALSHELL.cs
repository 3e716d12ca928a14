using System;

namespace nsNorriRix.nsHardware
{
    /// <summary>
    /// Defines PerChannel Paramters that are specific to ALShell
    /// </summary>
    [Serializable]
    public class ChanParams_ALShell : ChanParams
    {
        #region Constructors
        public ChanParams_ALShell() : base() { }

        public ChanParams_ALShell(ChanParams_ALShell c) : base(c)
        {
            this.UsedBGain = c.UsedBGain;
            this.StepGain = c.StepGain;
            this.FineGain = c.FineGain;
        }

        public virtual Object Clone() { return new ChanParams_ALShell(this); }

        public bool UsedBGain = false;
        public int StepGain = 0;
        public int FineGain = 0;
        #endregion
    }

    /// <summary>
    /// Contains all the information neccessary to setup the acquisition for
    /// a multichannel ALShell board
    /// </summary>
    [Serializable]
    public class AcqParams_ALShell : AcqParams
    {
        private const int cALShell_NumberChannels = 2;

        /// <summary>
        /// types of decimation: primary, secondary or mixed
        /// </summary>
        public enum eDecimationMode { Primary, Mixed, Secondary }

        /// <summary>
        /// Decimation mode used by the acquisition
        /// </summary>
        public eDecimationMode DecimationMode;

        /// <summary>
        /// Array of per-channel Parameters.
        /// </summary>
        public ChanParams_ALShell[] ChanParams;

        /// <summary>
        /// Number of channels to acquire.  Distinct from the output result size.
        /// </summary>
        public int numChannels;

        /// <summary>
        /// true to interleave the channels in the waveform for presentation.
        /// Fast and slow channels are internally separated by the hardware
        /// </summary>
        public bool Interleave;

        public eInputChannel InputChannel;

        /// <summary>
        /// Whether to use secondary format when deciamted data
        /// </summary>
        public int isPriDeci = 0;

        public bool AlignedHWAveraging;
        
        public bool DisableHWAveraging;

        public int NumberOfResultsToHWAverage = 0;
        
        /// <summary>
        /// Whether to use SRD format
        /// </summary>
        public int isSRD;

        /// <summary>
        /// Whether TDC should be HW based or soft based
        /// </summary>
        public bool UseTDC;

        /// <summary>
        /// Trivial Constructor
        /// </summary>
        public AcqParams_ALShell()
        {
            throw new System.Exception("Invalid Constructor Call for AcqParams_ALShell");
        }

        public AcqParams_ALShell(SupportHW.IProcessingCaps pc)
            : this(pc, cALShell_NumberChannels)
        {
        }

        internal AcqParams_ALShell(SupportHW.IProcessingCaps pc, int NumChan)
            : base(NumChan)
        {
            SampleRateDivisor = 0;
            TriggerMode = eTriggerMode.Software;
            TriggerPol = 1;
            AcqStart = 0;
            AcqLength = 4;
            WaveformStart = 0;
            WaveformLength = 4;
            BNCThreshold = 2048;

            numChannels = cALShell_NumberChannels;

            Interleave = false;

            InputChannel = eInputChannel.A;

            _EncTrigger = new EncTrigger();
            isPriDeci = 0;
            isSRD = 0;

            triggerWidth = eTriggerWidth.Normal;
            UseTDC = true;
            DecimationMode = eDecimationMode.Secondary;

            ChanParams = new ChanParams_ALShell[NumberChannels];
            for (int ch = 0; ch < NumberChannels; ch++) 
                ChanParams[ch] = new ChanParams_ALShell();
            
            Processing = new ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector);
            wfGenerator = new ALShell_WFGenerator(eWFGeneratorType.Sine, 200M, 1000M, 10, 3);
        }

        public AcqParams_ALShell(AcqParams_ALShell ap)
            : base( (AcqParams)ap )
        {
            ChanParams = new ChanParams_ALShell[NumberChannels];
            for (int ch = 0; ch < NumberChannels; ch++) 
                ChanParams[ch] = new ChanParams_ALShell(ap.ChanParams[ch]);

            numChannels = ap.numChannels;
            Interleave = ap.Interleave;
            InputChannel = ap.InputChannel;
            isPriDeci = ap.isPriDeci;
            isSRD = ap.isSRD;
            UseTDC = ap.UseTDC;
            triggerWidth = ap.triggerWidth;
            DecimationMode = ap.DecimationMode;
            NumberOfResultsToHWAverage = ap.NumberOfResultsToHWAverage;
            DisableHWAveraging = ap.DisableHWAveraging;
            AlignedHWAveraging = ap.AlignedHWAveraging;

            wfGenerator = new ALShell_WFGenerator(ap.wfGenerator);
        }

        public virtual Object Clone() { return new AcqParams_ALShell(this); }

        public eTriggerWidth triggerWidth;
        public ALShell_WFGenerator wfGenerator;
        public enum eTriggerWidth { Normal, Medium, Long, EntireAcq }
    }
}
