/*
 * Defines a serializable acquisition-parameter set that extends AcqParams_AL4108 with an
 * LG_ProcessingSetup. Each constructor that succeeds points the inherited Processing field at the
 * same object as LG_Processing, so code using the base reference sees the LG setup. Clone makes
 * the copy through the copy constructor.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware
{
    [Serializable]
    public class AcqParams_AL4108_LG : AcqParams_AL4108
    {
        public LG_ProcessingSetup LG_Processing;
        public AcqParams_AL4108_LG()
        {
            // Always throws, so instances can only be built from an IProcessingCaps or by copying
            // another instance.
            throw (new Exception("Invalid Constructor Call for AcqParams_AL4108_LG"));
        }
        public AcqParams_AL4108_LG(IProcessingCaps pc)
            : base(pc)
        {
            // The processing caps give the counts of followers, peak detectors, gates per peak
            // detector and SP peak detectors that size the setup.
            LG_Processing = new LG_ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors,
                pc.NumGatesPerPeakDetector, pc.NumSPPeakDetectors);
            Processing = LG_Processing;
        }

        public AcqParams_AL4108_LG(AcqParams_AL4108_LG ap) : base(ap)
        {
            // Builds a new setup from the source's setup and gives it to the copy, so the copy and
            // the source do not share this reference.
            LG_Processing = new LG_ProcessingSetup(ap.LG_Processing);
            Processing = LG_Processing;
        }
        public override object Clone()
        {
            return new AcqParams_AL4108_LG(this);
        }
    }
}
