/*
 * Acquisition parameters that add nothing to AcqParams_AL1G; the copy constructor and Clone keep
 * the copy typed as AcqParams_AL500.
 */
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL212;
using nsNorriRix.nsHardware.nsAL8200;
using nsNorriRix.nsHardware.nsAL1G;

namespace nsNorriRix.nsAPI
{
    public class AcqParams_AL500 : AcqParams_AL1G
    {
        public AcqParams_AL500() : base() { }

        public AcqParams_AL500( AcqParams_AL500 ap ) : base (ap) {}

        public override object Clone()
        {
            return new AcqParams_AL500(this);
        }
    }
}
