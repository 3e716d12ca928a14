/*
 * Adds no settings to ChanParams_AL212; its copy constructor and Clone override make cloning
 * return a ChanParams_AL8200 rather than the base type.
 */
using System;

namespace nsNorriRix.nsHardware
{
    [Serializable]
    public class ChanParams_AL8200 : ChanParams_AL212
    {
        public ChanParams_AL8200()
        {
        }

        public ChanParams_AL8200(ChanParams_AL8200 c) : base((ChanParams_AL212)c)
        {
        }

        public override object Clone()
        {
            return new ChanParams_AL8200(this);
        }
    }
}
