/*
 * Holds acquisition settings for the four-channel AL4108 board. The constructor fills default
 * trigger, timing, clock, channel and threshold-trigger values, and sizes processing from the
 * supplied capabilities. The copy constructor and Clone produce a copy whose channel and
 * threshold-trigger settings are new objects built from the source's.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware

{
    [Serializable]
    public class AcqParams_AL4108 : AcqParams
    {
        private const int cAL4108_NumberChannels = 4;

        public ThresholdTriggerSettings_AL4108 ThresholdTriggerSettings;
        public eClockSource_AL4108 ClockSource;
        public ChanParams_AL4108[] ChanParams;

        #region Constructors
        public AcqParams_AL4108()
        {
            // Always throws, so every instance must come from the capability-taking or copy
            // constructor.
            throw new System.Exception("Invalid Constructor Call for AcqParams_AL4108");
        }

        public AcqParams_AL4108(IProcessingCaps pc) : this(pc, cAL4108_NumberChannels)
        {
        }

        /// <summary>
        /// The channel count goes to the base, and ChanParams is then sized from the inherited
        /// NumberChannels.
        /// </summary>
        internal AcqParams_AL4108(IProcessingCaps pc, int NumChan) : base(NumChan)
        {
            SampleRateDivisor = 0;
            TriggerMode = eTriggerMode.Software;
            TriggerPol = 1;
            AcqStart = 0;
            AcqLength = 4;
            WaveformStart = 0;
            WaveformLength = 4;
            BNCThreshold = 2048;
            ClockSource = eClockSource_AL4108.Internal_OutputOff;

            //
            // new elements
            _EncTrigger = new EncTrigger();
            ChanParams = new ChanParams_AL4108[NumberChannels];
            for (int ch = 0; ch < NumberChannels; ch++)
                ChanParams[ch] = new ChanParams_AL4108();

            //
            // Processing Setup, for the 2 channel A/D card, we need a different number.
            //
            Processing = new ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector);
            ThresholdTriggerSettings = new ThresholdTriggerSettings_AL4108();
        }

        // Copy Constructor to make sure that we can get a copy out
        public AcqParams_AL4108(AcqParams_AL4108 ap)
            : base(ap)
        {
            // New channel objects are built from the source's, so editing the copy's channels
            // leaves the source unchanged; the source needs at least NumberChannels entries.
            ChanParams = new ChanParams_AL4108[NumberChannels];
            for (int ch = 0; ch < NumberChannels; ch++)
                ChanParams[ch] = new ChanParams_AL4108(ap.ChanParams[ch]);
            ThresholdTriggerSettings = new ThresholdTriggerSettings_AL4108(ap.ThresholdTriggerSettings);
            ClockSource = ap.ClockSource;
        }
        #endregion

        /// <summary>
        /// Returns a new instance made by the copy constructor.
        /// </summary>
        public virtual object Clone()
        {
            return new AcqParams_AL4108(this);
        }
    }
}
