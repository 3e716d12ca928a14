/*
 * Holds the serializable per-channel settings: input range and offsets, channel choice,
 * termination, coupling, signal threshold, RevB front-end switches and two TGC profiles. The copy
 * constructor copies every field. Clone is virtual and calls the copy constructor, so a subclass
 * can override it to return its own type. The TGC and SecondaryTGC properties read and write the
 * _tgc and RevB_SecondaryTGCProfile fields to satisfy ITGC.
 */
using System;
using System.Linq;

namespace nsNorriRix.nsHardware
{
    [Serializable]
    public class ChanParams_AL212 : ITGC, ICloneable
    {
        public TGC _tgc;
        public int InputRange = 0;
        public int InputOffset = 0;
        public int ADOffset = 0;

        /// <summary>
        /// Input Channel Select.
        /// </summary>
        public eInputChannel InputChannel = eInputChannel.A;
        /// <summary>
        /// TRUE: Input channel A terminated in 50 Ohms.
        /// </summary>
        public bool Term50Ohm = false;
        /// <summary>
        /// TRUE: AC Input coupling on Input Channel A - Removes baseline DC offset.
        /// </summary>
        public bool ACCoupled = false;
        /// <summary>
        /// True: Enable the Out of band mode.  Recommended for video output only.
        /// </summary>
        public bool VideoENA = false;
        /// <summary>
        /// Range: 0 to 4095.  Gates with a Threshold below this value will not trigger.  Use lower values for small FOV and no cooling.
        /// </summary>
        public int SignalThreshold = 2048;

        /// <summary>
        /// Turns off TGC circuit used primarily for bench debugging
        /// </summary>
        public bool RevB_DirectMode = false;
        /// <summary>
        /// Turns on the front end low noise amplifier.  Used to reduce signal level from highly reflective material
        /// </summary>
        public bool RevB_Attenuate = false;
        /// <summary>
        /// Slows the sampling rate by x2
        /// </summary>
        public bool RevB_AlternateChannels = false;
        /// <summary>
        /// Backing field of the SecondaryTGC property; RevB_DualProfile has no initializer and so
        /// starts false.
        /// </summary>
        public TGC RevB_SecondaryTGCProfile;
        public bool RevB_DualProfile;

        /// <summary>
        /// Both TGC profiles start non-null here; the copy constructor builds copies of the
        /// source's profiles.
        /// </summary>
        public ChanParams_AL212()
        {
            _tgc = new TGC();
            RevB_SecondaryTGCProfile = new TGC();
        }

        /// <summary>
        /// Copies field by field, so a field added to the class must also be added here, or clones
        /// will carry its default value.
        /// </summary>
        public ChanParams_AL212(ChanParams_AL212 c)
        {
            InputRange = c.InputRange;
            InputOffset = c.InputOffset;
            ADOffset = c.ADOffset;
            InputChannel = c.InputChannel;
            Term50Ohm = c.Term50Ohm;
            ACCoupled = c.ACCoupled;
            VideoENA = c.VideoENA;
            SignalThreshold = c.SignalThreshold;
            // The primary profile goes through TGC's copy constructor, as does
            // RevB_SecondaryTGCProfile below.
            _tgc = new TGC(c._tgc);
            RevB_AlternateChannels = c.RevB_AlternateChannels;
            RevB_Attenuate = c.RevB_Attenuate;
            RevB_DirectMode = c.RevB_DirectMode;
            RevB_SecondaryTGCProfile = c.RevB_SecondaryTGCProfile == null ? null : new TGC(c.RevB_SecondaryTGCProfile);
            RevB_DualProfile = c.RevB_DualProfile;
        }

        public virtual object Clone()
        {
            return new ChanParams_AL212(this);
        }

        public TGC TGC
        {
            get
            {
                return _tgc;
            }
            set
            {
                _tgc = value;
            }
        }

        /// <summary>
        /// Secondary TGC profile for Dual TGC Version Avatar or Hydra 
        /// </summary>
        public TGC SecondaryTGC
        {
            get
            {
                return RevB_SecondaryTGCProfile;
            }
            set
            {
                RevB_SecondaryTGCProfile = value;
            }
        }
    }
}
