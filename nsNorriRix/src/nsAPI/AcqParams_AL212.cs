/*
 * Holds the settings for a one-channel board: a single channel parameter object and a clock
 * source. The copy constructor builds a deep copy while holding a lock on the source, and Clone
 * uses it.
 */
namespace nsNorriRix.nsAPI
{
	public class AcqParams_AL212 : AcqParams
	{
	
		public enum eClockSource_AL212 : int
		{
			// Internal Sample Clock
			Internal_OutputOff = 0,
			Internal_OutputOn = 1,
			// External Sample Clock 
			ExternalClock = 2,
			// External Reference
			ExternalReference = 3,
		};

		public const int NumberChannels = 1;
		public eClockSource_AL212 ClockSource;

		public AcqParams_AL212() 
		{		
			// Fills every slot so that no channel entry is null. ClockSource keeps its default of
			// Internal_OutputOff (0).
			ChanParams = new ChanParams_AL212[NumberChannels];
			for (int ii = 0; ii < NumberChannels; ii++) 
			{
				ChanParams[ii] = new ChanParams_AL212();
			}
		}

		public AcqParams_AL212(AcqParams_AL212 ap) : base(ap)
		{		
			// The lock covers the channel clones and the clock source, so writers that lock the
			// same object cannot change them partway through the copy.
			lock(ap) 
			{
				ChanParams = new ChanParams_AL212[NumberChannels];

				for (int ii = 0; ii < NumberChannels; ii++) 
				{
					ChanParams[ii] = (ChanParams_AL212)ap.ChanParams[ii].Clone();
				}
				
				ClockSource = ap.ClockSource;
			}
		}

		override public object Clone() 
		{
			return new AcqParams_AL212(this);
		}

	}
}
