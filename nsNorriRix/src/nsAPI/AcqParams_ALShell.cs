/*
 * Acquisition settings for the two-channel ALShell on top of AcqParams: input channel, decimation
 * mode, clock source, trigger width and the waveform-generator settings. The default constructor
 * creates two default channels and a default generator. The copy constructor gives the copy its
 * own channel and generator objects, so changing a copy leaves the source untouched.
 */
namespace nsNorriRix.nsAPI
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class AcqParams_ALShell : AcqParams
	{
		public enum eClockSource
		{
			Internal_OutputOff, Internal_OutputOn, ExternalClock,  ExternalReference
		}
		public enum eTriggerWidth
		{
			Normal,   
			Medium,  
			Long,
			EntireAcq		// Only in IT Mode
		};
		public enum eDecimationMode
		{
			Primary,
			Mixed,
			Secondary // only in IT mode
		}
		public const int NumberChannels = 2;
		public eInputChannel InputChannel = eInputChannel.A;
		public eDecimationMode DecimationMode = eDecimationMode.Secondary; 
		public eClockSource ClockSource; 
		public eTriggerWidth TriggerWidth;
		public WFParams_ALShell wfParams;	// our WaveForm Generator

		public AcqParams_ALShell() : base()
		{
			// Exactly two ChanParams_ALShell are always created, matching NumberChannels.
			this.ChanParams = new ChanParams_ALShell[2];
			for(int i = 0; i < 2; i++) 
			{
				this.ChanParams[i] = new ChanParams_ALShell();
			}
			wfParams = new WFParams_ALShell();
		}

		public AcqParams_ALShell(AcqParams_ALShell ap) : base((AcqParams)ap) 
		{
			InputChannel = ap.InputChannel;
			this.ClockSource = ap.ClockSource;
			this.ChanParams = new ChanParams_ALShell[2];
			for(int i = 0; i < 2; i++) 
			{
				// Each channel is cloned and cast to ChanParams_ALShell. A source channel of any
				// other ChanParams type makes the cast throw InvalidCastException, and a source
				// with fewer than two channels fails on the index.
				this.ChanParams[i] = (ChanParams_ALShell)ap.ChanParams[i].Clone();
			}
			this.TriggerWidth = ap.TriggerWidth;
			this.DecimationMode = ap.DecimationMode;
			this.wfParams = new WFParams_ALShell(ap.wfParams);
		}

		public override object Clone() 
		{
			return new AcqParams_ALShell(this);
		}


	}
}
