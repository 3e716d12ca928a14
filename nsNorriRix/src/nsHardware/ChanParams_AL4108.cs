/*
 * Serializable channel parameters adding a VideoRec flag to ChanParams; the copy constructor
 * copies the base part through the ChanParams copy constructor, then the flag, and Clone returns
 * such a copy.
 */
using System;

namespace nsNorriRix.nsHardware
{
    /// <summary>
    /// Summary description for ChanParams_AL4108.
    /// </summary>
    [Serializable()]
    public class ChanParams_AL4108 : ChanParams
    {
        public bool VideoRec;

        public ChanParams_AL4108()
            : base()
        {
        }//	ChanParams_AL4108

        public ChanParams_AL4108(ChanParams_AL4108 c)
            : base((ChanParams)c)
        {
            VideoRec = c.VideoRec;
        }//	ChanParams_AL4108

        public virtual object Clone()
        {
            return new ChanParams_AL4108(this);
        }
    }//	ChanParams_AL4108
}//	nsNorriRix.nsHardware
