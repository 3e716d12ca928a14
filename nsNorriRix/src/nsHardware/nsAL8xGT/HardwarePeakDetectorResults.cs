/*
 * Carries one follower, or one gate of a peak detector, through peak detection in
 * doHWPeakDetection: a constructor copies the setup, the scan fills in the found flags, amplitudes
 * and sample indices, and TOF then gives the position that dependent followers and gates are
 * placed from.
 */
using System;

namespace nsNorriRix
{
    namespace nsHardware
    {
        namespace nsAL8xGT
        {

            public class HardwarePeakDetectorResults
            {
                /// <summary>
                /// These flags start false and are set by the scan. For a follower, the caller then
                /// clears the edge flag of the polarity it does not use.
                /// </summary>
                public bool NegPeakFound = false;
                public bool NegEdgeFound = false;
                public bool PosPeakFound = false;
                public bool PosEdgeFound = false;

                public bool IsAFollower = false;
                public bool Enabled = false;
                public string GateID;
                public bool PosThresCross = false;
                public short PosPeak;
                public short NegPeak;
                /// <summary>
                /// Edge and peak times are absolute sample indices into the waveform, not offsets
                /// from the gate start.
                /// </summary>
                public int TFE;
                public int TRE;
                public int TNP;
                public int TPP;
                public short PPA;
                public short NPA;
                public int Thresh;
                public int Length;
                public int Start;
                public string ParentGateName;
                public byte FollowerReference;
                public nsHardware.eReference GateReference;
                public byte Channel;

                public HardwarePeakDetectorResults(FollowerSetup f)
                {
                    IsAFollower = true;
                    GateID = f.GateName;
                    Length = f.Length;
                    Start = f.Offset;
                    // Shifting right by 8 scales the setup threshold down to the range of the
                    // 8-bit samples.
                    Thresh = f.Threshold >> 8;
                    ParentGateName = f.ParentName;
                    FollowerReference = f.Reference;
                    Enabled = f.Enable;
                    PosThresCross = f.PosThresCross;
                    Channel = f.Channel;
                }

                public HardwarePeakDetectorResults(PeakDetectorSetup pd, GateSetup g)
                {
                    IsAFollower = false;
                    GateID = g.GateName;
                    Length = g.Length;
                    Start = g.Offset;
                    // The gate threshold is made non-negative before scaling, e.g. -5120 becomes
                    // 20, because the scan tests against both +Thresh and -Thresh.
                    Thresh = Math.Abs(g.Threshold) >> 8;
                    ParentGateName = g.ParentGateName;
                    // The reference comes from the detector, so every gate of one detector shares
                    // it.
                    GateReference = pd.Reference;
                    Enabled = g.Enable;
                    Channel = g.Channel;
                }

                /// <summary>
                /// A follower with a crossing reports the rising-edge index if it looks for
                /// positive crossings, otherwise the falling-edge index. With no crossing, TOF is
                /// Start, e.g. 100 for Start 100, and gates always get Start.
                /// </summary>
                public int TOF
                {
                    get
                    {
                        if (FollowerCrossingFound)
                        {
                            if (PosThresCross)
                                return TRE;
                            else
                                return TFE;
                        }
                        else
                            return Start;
                    }
                }

                public bool FollowerCrossingFound
                {
                    get
                    {
                        if (IsAFollower)
                            return (PosEdgeFound || NegEdgeFound);
                        return false;
                    }
                }

            }
        }
    }
}
