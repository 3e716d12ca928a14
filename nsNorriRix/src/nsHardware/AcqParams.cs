using System;
using nsNorriRix.nsHardware.nsAL1G;
using nsNorriRix.nsHardware.SupportHW;
using nsNorriRix.nsHardware.nsAL81G_LG;

namespace nsNorriRix
{
    namespace nsHardware
    {
        [Serializable]
        public abstract class AcqParams : IEncTrigger
        {
            public readonly int NumberChannels = 1;

            public int SampleRateDivisor;
            public int InterpolationFactor = 1;
            public bool SetAllAcqParameters = true;
            public eTriggerMode TriggerMode;
            public int AdvancedTriggerValue;
            public byte TriggerPol;
            public int AcqStart;
            public int AcqLength;
            public int WaveformStart;
            public int WaveformLength;
            public int FullWaveFormDownloads;
            public int MultiTriggerCount = 0;
            public int MultiTriggerHoldoff = 0;
            public int BNCThreshold;
            public EncTrigger _EncTrigger;
            public ProcessingSetup Processing;

            // used to house intermediate result that we need to hold onto to change acqparams
            // into useful values
            protected internal int CorrectedAcqLength = 0;
            protected internal int CorrectedStart = 0;
            protected internal int CorrectedWaveformLength = 0;
            protected internal bool PreTrigger = false;
            // keep track of processed data while threads are running
            protected internal int ProcessedTriggers = 0;
            protected internal int GranularityOffset = 0;

            //this is the number of samples after the first downloaded sample for which to download (if in sample ring mode)
            //THIS SHOULD BE MODIFIED IF YOU CHANGE ACQSTART AFTER SOFTWARE SETS IT
            //AS YOU CAN NEVER SET ACQSTART BACK TO 0
            public int isExtraStartSamples_SR;  

            // will be used after we have set the new acq params and assigned them to the member
            // variables above
            protected internal int NormalWaveformLength = 0;
            protected internal int FullWaveformLength = 0;
            protected internal int TransferedNormalWaveformLength = 0;
            protected internal int TransferedFullWaveformLength = 0;

            protected internal int isAStart_AR = 0;   //This is set even if no alog samples are downloaded
            protected internal int isDStart_DR = 0;   //This is set even if no digital samples are download
            protected internal int isIStart_SR = 0;   //This is the *first* sample downloaded, should be zero if full waveform is downloaded (included padding)

            protected internal int isALength = 0;
            protected internal int isDLength = 0;
            protected internal int isILength = 0;
            protected internal int isDMAWaveformLength = 0;
            protected internal int isDMAFullWaveformLength = 0;

            // for alog, we have only one length, for digital, we have 2
            public int isDMAResultSize = 0;

            public bool isExtendedFormat = false;   //The "extended format" is the processing moose as well as the response header that may be in the DMA data

            protected AcqParams()
            {
                throw new Exception("Invalid Constructor Call for AcqParams");
            }
            // nsHardware must know the number of channels
            protected AcqParams(int NumberChannels)
            {
                this.NumberChannels = NumberChannels;
            }

            protected AcqParams(AcqParams ap)
            {
              
                this.NumberChannels = ap.NumberChannels;
                this.SampleRateDivisor = ap.SampleRateDivisor;
                this.InterpolationFactor = ap.InterpolationFactor;
                this.SetAllAcqParameters = ap.SetAllAcqParameters;
                this.TriggerMode = ap.TriggerMode;
                this.TriggerPol = ap.TriggerPol;
                this.AcqStart = ap.AcqStart;
                this.AcqLength = ap.AcqLength;
                this.WaveformStart = ap.WaveformStart;
                this.WaveformLength = ap.WaveformLength;
                this.FullWaveFormDownloads = ap.FullWaveFormDownloads;
                this.MultiTriggerCount = ap.MultiTriggerCount;
                this.MultiTriggerHoldoff = ap.MultiTriggerHoldoff;
                this.ProcessedTriggers = ap.ProcessedTriggers;
                this.BNCThreshold = ap.BNCThreshold;
                this._EncTrigger = ap._EncTrigger;
                this.AdvancedTriggerValue = ap.AdvancedTriggerValue;

                this.Processing = new ProcessingSetup(ap.Processing);

                this.isAStart_AR = ap.isAStart_AR;
                this.isDStart_DR = ap.isDStart_DR;
                this.isIStart_SR = ap.isIStart_SR;

                this.isALength = ap.isALength;
                this.isDLength = ap.isDLength;
                this.isILength = ap.isILength;
                this.isDMAWaveformLength = ap.isDMAWaveformLength;
                this.isDMAFullWaveformLength = ap.isDMAFullWaveformLength;
                this.isDMAResultSize = ap.isDMAResultSize; 
            }

            public EncTrigger EncTrigger
            {
                get { return _EncTrigger; }
                set { _EncTrigger = value; }
            }
            // the string representation of the AcqParams
            public override string ToString()
            {
                string ret = "";
                ret += "SRD= " + this.SampleRateDivisor + "\n";
                ret += "AcqStart= " + this.AcqStart + "\n";
                ret += "AcqLen= " + this.AcqLength + "\n";
                ret += "WFStart= " + this.WaveformStart + "\n";
                ret += "WFLength= " + this.WaveformLength + "\n";

                return ret;
            }
        }

        /// <summary>
        /// Description of AcqParams_AL1G.
        /// </summary>
        [Serializable]
        public class AcqParams_AL1G : AcqParams
        {
            // defines the number of channels for this type of board
            private const int cAL1G_NumberChannels = 1;

            // eventually we will use hardware to set the trigger level instead of shifting the
            // waveform.  In order to compare trigger level with the other NDT systems, we need
            // to show the trigger level shifted back to where it would be in a AL8xGT
            public eInputRange_AL1G InputRange;
            public int ADOffset;

            // store the Signal Threshold, which is used as a non-A/B trigger validation
            // it is *not* the trigger level which is defined by BNCThreshold
            //
            // In order to compare trigger level with the other NDT systems, we need
            // to show the trigger level shifted back to where it would be in a AL8xGT
            public int SignalThreshold;

            public AcqParams_AL1G()
                : base()
            {
                throw new Exception("Invalid Constructor Call for AcqParams_AL1G");
            }
            public AcqParams_AL1G(IProcessingCaps pc)
                : base(cAL1G_NumberChannels){
                this.SampleRateDivisor = 0;
                this.TriggerMode = eTriggerMode.Software;
                this.TriggerPol = 1;
                this.AcqStart = 0;
                this.AcqLength = 4;
                this.WaveformStart = 0;
                this.WaveformLength = 4;
                this.BNCThreshold = 0x800;
                this.SignalThreshold = 0x800;// this needs to be adjust to range, but not processing will be done, 
                this.ADOffset = 0x0000;

                this._EncTrigger = new EncTrigger();

                this.InputRange = eInputRange_AL1G.IR_1000;
                // processing is the same for any board which offers it...
                this.Processing = new ProcessingSetup(pc.NumFollowers,pc.NumPeakDetectors, pc.NumGatesPerPeakDetector);
            }

            public AcqParams_AL1G(AcqParams_AL1G ap) : base(ap)
            {
                InputRange = ap.InputRange;
                this.SignalThreshold = ap.SignalThreshold;

                this.ADOffset = ap.ADOffset;
            }

            public virtual object Clone()
            {
                return new AcqParams_AL1G(this);
            }
        }

        [Serializable]
        public class AcqParams_AL81G_LG : AcqParams_AL1G
        {
            public LG_ProcessingSetup LG_Processing;

            public AcqParams_AL81G_LG()
                : base()
            {
                throw new Exception("Invalid Constructor Call for AcqParams_AL81G_LG");
            }
            public AcqParams_AL81G_LG(IProcessingCaps pc)
                : base(pc)
            {
                LG_Processing = new LG_ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector, pc.NumSPPeakDetectors);
                this.Processing = LG_Processing;
            }
            public AcqParams_AL81G_LG(AcqParams_AL81G_LG ap) : base(ap)
            {
                this.LG_Processing = new LG_ProcessingSetup(ap.LG_Processing);
                this.Processing = this.LG_Processing;
            }
            public override object Clone()
            {
                return new AcqParams_AL81G_LG(this);
            }
        }
    }
}
