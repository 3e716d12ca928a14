/*
 * Acquisition parameters for a single-channel board. The constructor that takes processing
 * capabilities fills default trigger, window and clock settings, one default channel entry, and a
 * processing setup sized from the capabilities. The copy constructor relies on the base copy and
 * then clones each channel entry. The parameterless constructor always throws.
 */
using System;
namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for AcqParams212.
	/// </summary>
	[Serializable]
	public class AcqParams_AL212 : AcqParams
	{
		private const int	cAL212_NumberChannels = 1;
		public	eClockSource_AL212	ClockSource;
		public ChanParams_AL212[]   ChanParams;

		/// <summary>
		/// Constructor For C# apps checked.
		/// </summary>
		public AcqParams_AL212() { throw new Exception("Invalid Constructor Call for AcqParams_AL212"); }
		public AcqParams_AL212 (SupportHW.IProcessingCaps pc) : base (cAL212_NumberChannels) {

			SampleRateDivisor = (int) 0;	
			TriggerMode = eTriggerMode.Software;
			TriggerPol = 1;
			AcqStart = 0;
			AcqLength = 4;  
			WaveformStart = 0;
			WaveformLength = 4;  
			BNCThreshold = (int) 2048;
			ClockSource = eClockSource_AL212.Internal_OutputOff;
			_EncTrigger = new EncTrigger ();
			
            ChanParams = new ChanParams_AL212 [NumberChannels];
            for (int i = 0; i < NumberChannels; i++)
                ChanParams[i] = new ChanParams_AL212 ();

            Processing = new ProcessingSetup (pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector);
		}
		
		/// <summary>
		/// Constructor called on either 212 or 1g doing a copy checked
		/// </summary>
		public AcqParams_AL212 (AcqParams_AL212 ap) : base (ap) {
			
			// Channels are cloned so the copy can change without touching the source's channel
			// objects; the cast requires each entry's Clone to return a ChanParams_AL212 or a
			// subclass of it.
			ChanParams = new ChanParams_AL212 [NumberChannels];
			for (int i = 0; i < NumberChannels; i++)
				ChanParams[i] = (ChanParams_AL212) ap.ChanParams[i].Clone ();
	
			ClockSource = ap.ClockSource;
		}

		public virtual object Clone() { return new AcqParams_AL212 (this); }
	}
}
