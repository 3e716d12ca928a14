/*
 * Adds an internal trigger delay, a trigger skip and two flags to the single-channel parameters,
 * and replaces the channel entries built by the base constructor with ChanParams_AL8200 ones.
 * Clone is overridden so copies keep the derived type.
 */
using System;
namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for AcqParams212.
	/// </summary>
	[Serializable]
	public class AcqParams_AL8200 : AcqParams_AL212
	{
		public ushort	InternalTriggerDelay;
		public byte		SMCTriggerSkip;
		public bool		WaveformRelFSF;	
		public bool		EncEnOnZero;

		private AcqParams_AL8200() { throw new exHardware("Invalid Constructor Call for AcqParams_AL8200"); }
		public AcqParams_AL8200 (SupportHW.IProcessingCaps pc) : base (pc) {
			
            ChanParams = new ChanParams_AL8200 [NumberChannels];
            for (int i = 0; i < NumberChannels; i++)
				ChanParams[i] = new ChanParams_AL8200 ();
		}
		/// <summary>
		/// Constructor called on a copy from nice
		/// </summary>
		/// <param name="ap"></param>
		public AcqParams_AL8200 (AcqParams_AL8200 ap) : base (ap) {

			// The base copy constructor has already cloned the channels and the shared settings,
			// so only the fields added here are copied.
			InternalTriggerDelay = ap.InternalTriggerDelay;
			SMCTriggerSkip = ap.SMCTriggerSkip;
			WaveformRelFSF = ap.WaveformRelFSF;
			EncEnOnZero = ap.EncEnOnZero;
		}

		public override object Clone() { return new AcqParams_AL8200 (this); }
	}
}
