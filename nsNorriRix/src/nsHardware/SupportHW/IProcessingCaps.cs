/*
 * Exposes read-only counts of followers, peak detectors, SP peak detectors and gates per detector.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    public interface IProcessingCaps
    {
        int NumFollowers {  get;  }
        int NumPeakDetectors {  get;  }
        int NumSPPeakDetectors {  get;  }
        int NumGatesPerPeakDetector {  get;  }
    }
}
