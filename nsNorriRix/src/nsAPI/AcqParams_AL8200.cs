/*
 * Extends the AL212 settings with an internal trigger delay, a trigger skip count and two flags.
 * Copying runs the AL212 copy first, then copies these four fields under a lock on the source.
 */
using System;

namespace nsNorriRix.nsAPI
{
	public class AcqParams_AL8200 : AcqParams_AL212
	{
		public ushort InternalTriggerDelay;
		public byte SMCTriggerSkip;
		public Boolean EncEnOnZero;
		public Boolean WaveformRelFSF1;

		public AcqParams_AL8200() 
		{
		}

		/// <summary>
		/// The cast picks the AL212 copy constructor, so the channel settings and clock source are
		/// copied before this body runs.
		/// </summary>
		public AcqParams_AL8200(AcqParams_AL8200 ap) : base((AcqParams_AL212)ap)
		{
			lock(ap) 
			{
				InternalTriggerDelay = ap.InternalTriggerDelay;
				SMCTriggerSkip = ap.SMCTriggerSkip;
				EncEnOnZero = ap.EncEnOnZero;
				WaveformRelFSF1 = ap.WaveformRelFSF1;
			}
		}

		override public object Clone() 
		{
			return new AcqParams_AL8200(this);
		}

	}
}
