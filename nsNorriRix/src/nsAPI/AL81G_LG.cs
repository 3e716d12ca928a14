/*
 * Adapts the generic AL1G API to the AL81G_LG board. It builds the board and both parameter
 * objects, and treats GateNode_LG gates as special. When hardware parameters are built, each such
 * gate is copied into the linear gate of the first peak detector. The acquisition is also
 * lengthened by the board's extra length.
 */
using nsNorriRix.nsHardware;
using System.Xml.Serialization;
using nsNorriRix.nsHardware.nsAL81G_LG;
using nsNorriRix.nsHardware.nsAL4108_LG;
using Microsoft.Win32.SafeHandles;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsAPI
{
    public class AL81G_LG : AL1G
    {
        #region Construction
        public AL81G_LG() : this(0) { }
        public AL81G_LG(int boardnumber) : base(boardnumber) { }
        #endregion

        protected override void CreateObjects(int boardnumber)
        {
            board = new nsNorriRix.nsHardware.nsAL81G_LG.AL81G_LG((long)boardnumber);
            // The hardware parameter object sees the board through its IProcessingCaps view, so
            // this cast throws if the board does not implement it.
            m_APHW = new nsNorriRix.nsHardware.AcqParams_AL81G_LG((IProcessingCaps)board);
            m_AP = new AcqParams_AL81G_LG();
        }

        protected override bool IsSpecialGate(GateNode gate)
        {
            return gate is GateNode_LG;
        }
        protected override nsNorriRix.nsHardware.AcqParams_AL1G BuildHWParam()
        {
            return new nsNorriRix.nsHardware.AcqParams_AL81G_LG((IProcessingCaps)board);
        }

        protected override void SetupSpecialGate(nsNorriRix.nsHardware.AcqParams_AL1G ap, GateNode gate, int offset)
        {
            nsNorriRix.nsHardware.AcqParams_AL81G_LG alg = (nsNorriRix.nsHardware.AcqParams_AL81G_LG)ap;
            GateNode_LG lg = (GateNode_LG)gate;
            LG_GateSetup setup = alg.LG_Processing.LG_PeakDetector[0].LinearGate;
            setup.Enable = true;
            setup.GateName = lg.ID;
            setup.Offset = offset;
            // Converts microseconds to samples at the API sample rate, truncating: 2 us at 100 MHz
            // gives 200.
            setup.Length = (int)(lg.Length.us * m_AP.SampleRate.MHz);
            // The threshold is a fraction of full scale: 0.5 gives 16384.
            setup.Threshold = (short)(lg.Threshold * 32768);
            setup.increment = lg.increment;
            setup.encoderLogic = lg.encoderLogic;
            // A gate whose parent is "ABS" uses the absolute reference, and any other parent uses
            // FSF1.
            if (master.Parent(lg.ID) == "ABS") alg.LG_Processing.LG_PeakDetector[0].Reference = eReference.Absolute;
            else alg.LG_Processing.LG_PeakDetector[0].Reference = eReference.FSF1;
        }

        protected override nsNorriRix.nsHardware.AcqParams_AL1G AP_To_HW(AcqParams_AL1G ap)
        {
            nsNorriRix.nsHardware.AcqParams_AL1G rap = base.AP_To_HW(ap);
            // The cast requires ap to be AcqParams_AL81G_LG, otherwise it throws.
            rap.AcqLength += ((AcqParams_AL81G_LG)ap).ExtraAcquisitionLength;
            return rap;
        }
    }
}
