using System;

namespace nsNorriRix.nsHardware.nsAL8xGT
{
    /// <summary>
    /// NDT Gain and step gain (and possibly offsets) used to describe a channel's sensitivity curve
    /// </summary>
    public struct Calibration
    {
        public UInt16 Gain;
        public UInt16 StepGain;
        public UInt16 In_Offset;
        public UInt16 AD_Offset;

        public Calibration(UInt16 gain, UInt16 stepgain, UInt16 inoffset, UInt16 adoffset)
        {
            this.Gain = gain;
            this.StepGain = stepgain;
            this.In_Offset = inoffset;
            this.AD_Offset = adoffset;
        }
    }
}
