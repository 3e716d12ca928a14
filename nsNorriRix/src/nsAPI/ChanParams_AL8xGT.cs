/*
 * Extends ChanParams with an input offset and gain settings. The copy constructor passes c to the
 * ChanParams constructor and then copies its own four fields. Clone is overridden so a copy keeps
 * this type, and AutoDual exposes the class to COM through a dual interface.
 */
using System;

namespace nsNorriRix.nsAPI
{
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ChanParams_AL8xGT : ChanParams
    {
        public Int16 InputOffset = 0;
        public bool UsedBGain = false;
        public Int32 StepGain = 0;
        public Int32 FineGain = 0;

        public ChanParams_AL8xGT()
        {
        }
        public ChanParams_AL8xGT(ChanParams_AL8xGT c) : base((ChanParams)c)
        {
            InputOffset = c.InputOffset;
            UsedBGain = c.UsedBGain;
            StepGain = c.StepGain;
            FineGain = c.FineGain;
        }

        public override object Clone()
        {
            return new ChanParams_AL8xGT(this);
        }
    }
}
