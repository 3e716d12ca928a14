/*
 * Holds channel settings and copies them: Clone calls the copy constructor, which copies each
 * field and clones the TGC, and subclasses override Clone to keep their type.
 */
using System;
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
    public class ChanParams : ICloneable
    {
        public Voltage InputRange;
        public Voltage SignalThreshold;
        public TGC _tgc;
        public int ADOffset = 0;

        public ChanParams()
        {
            _tgc = new TGC();
        }

        public ChanParams(ChanParams c)
        {
            InputRange = c.InputRange;
            SignalThreshold = c.SignalThreshold;
            ADOffset = c.ADOffset;
            // The TGC is cloned, not assigned, so the copy does not share it with the source; a
            // null TGC throws here.
            _tgc = (TGC)c.TGC.Clone();
        }

        public virtual object Clone()
        {
            return new ChanParams(this);
        }

        public TGC TGC
        {
            get { return _tgc; }
            set { _tgc = value; }
        }
    }
}
