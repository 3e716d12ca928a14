/*
 * Defines an acquisition-parameter type that adds nothing to its base, with a copy constructor
 * that Clone uses to return a same-typed copy.
 */
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware
{
	public class AcqParams_AL500 : AcqParams_AL1G
	{
        public AcqParams_AL500(IProcessingCaps pc) : base(pc) { }
        public AcqParams_AL500(AcqParams_AL500 ap) : base(ap) { }

        public override object Clone()
        {
            return new AcqParams_AL500(this);
        }
    }
}
