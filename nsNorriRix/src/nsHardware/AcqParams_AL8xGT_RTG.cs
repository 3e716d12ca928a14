/*
 * Holds AL8xGT acquisition parameters for real-time mode. It adds an RTG processing setup on top
 * of the base parameters and exposes several base values through public accessors. Both
 * constructors build a new RTG_ProcessingSetup and assign that same instance to Processing. Clone
 * goes through the copy constructor.
 */
using System;

namespace nsNorriRix.nsHardware
{
    /// <summary>
    /// Contains all the information neccessary to setup the acquisition for
    /// an AL8xGT board in real time mode
    /// </summary>
	[Serializable]
    public class AcqParams_AL8xGT_RTG : AcqParams_AL8xGT, IRTGAcqParams
    {
        public RTG_ProcessingSetup _RTG_Processing;
        public RTG_ProcessingSetup RTG_Processing { get { return _RTG_Processing; } set { _RTG_Processing = value; } }

        public int DMAResultSize { get { return isDMAResultSize; } set { isDMAResultSize = value; } }

        /// <summary>
        /// Trivial Constructor
        /// </summary>
        public AcqParams_AL8xGT_RTG(SupportHW.IProcessingCaps pc)
            : base(pc)
        {
            _RTG_Processing = new RTG_ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector, 2 );
            Processing = _RTG_Processing;
        }

        public AcqParams_AL8xGT_RTG(AcqParams_AL8xGT_RTG ap)
            : base ( (AcqParams_AL8xGT) ap)
        {
            // Builds a new setup from the source's RTG_Processing rather than reusing the source's
            // reference.
            _RTG_Processing = new RTG_ProcessingSetup(ap.RTG_Processing);
            // Set after the base copy so that Processing and RTG_Processing end up holding the
            // same new instance.
            Processing = _RTG_Processing;
        }

        /// <summary>
        /// Implementation of abstract cloner
        /// </summary>
        /// <returns></returns>
        public override Object Clone()
        {
            return new AcqParams_AL8xGT_RTG(this);
        }

        /// <summary>
        /// These Access_ properties pass base members through unchanged; only ProcessedTriggers can
        /// be written.
        /// </summary>
        public int Access_ProcessedTriggers { get { return ProcessedTriggers; } set { ProcessedTriggers = value; } }

        public int Access_isDMAFullWaveformLength { get { return isDMAFullWaveformLength; } }

        public int Access_isDMAWaveformLength { get { return isDMAWaveformLength; } }

        public int Access_GranularityOffset { get { return GranularityOffset; } }

    }
}
