/*
 * Adapts the AL212 API layer to the AL8200 board, an 8-bit variant. CreateObjects builds the
 * hardware board and both parameter objects and stores the board's BaseRate, which MakeCaps later
 * reads to derive the offered sample rates. AP_To_HW lets the base class convert the shared
 * settings, then copies on the AL8200-only ones.
 */
namespace nsNorriRix.nsAPI
{
	public class AL8200 : AL212
	{
		public AL8200() : this(0) {}
		public AL8200(int boardnumber) : base(boardnumber) {}
		public AL8200(int boardNumber, bool HighSpeed) : base(boardNumber, HighSpeed) {}

		protected override void CreateObjects(int boardnumber, bool HighSpeed)
		{
			// Without HighSpeed the board is forced to a 200 MHz base rate; with it, the board
			// keeps its own rate.
			if( HighSpeed )
				board = new nsHardware.nsAL8200.AL8200(boardnumber);
			else
				board = new nsHardware.nsAL8200.AL8200(boardnumber, nsHardware.nsAL212.eBaseRate_AL212.Force_200MHz);

			m_APHW  = new nsHardware.AcqParams_AL8200(board);
			m_AP = new AcqParams_AL8200();
			BaseRate = board.hardware.BaseRate;
		}

		protected override AcqResult BuildNewResult(AcqParams ap, int Length)
		{
			return new AcqResult(ap);
		}

		protected override Capabilities MakeCaps()
		{
			Capabilities c = new Capabilities();
			// 258 rates: BaseRate times 4 and times 2, then BaseRate divided by 1 through 256.
			// With a 200 MHz base this gives 800, 400, 200, 100, 66.7 MHz, down to 0.78125 MHz.
			c.SampleRates = new Frequency[258];

			c.SampleRates[0] = new Frequency(BaseRate * 4.0);
			c.SampleRates[1] = new Frequency(BaseRate * 2.0);
			for( int i = 0; i < 256; i++ )
				c.SampleRates[i+2] = new Frequency((double)BaseRate / (i + 1));

			// Each gate lists the references it may start from, so a gate can only follow ABS or
			// gates declared before it.
			string[] cFA = new string[] {"ABS"};
			GateCapabilities FA = new GateCapabilities("FA", 2, cFA);

			string[] cFB = new string[] {"ABS", "FA"};
			GateCapabilities FB = new GateCapabilities("FB", 2, cFB);

			string[] cDAT = new string[] {"ABS", "FA", "FB"};
			GateCapabilities DAT = new GateCapabilities("DAT", 200, cDAT);

			GateCapabilities[] chcfFDNIR = new GateCapabilities[] {FA, FB, DAT};

			c.Channels = new ChanCaps[1];

			c.Channels[0].Mode = new ChanModes[1];
			c.Channels[0].Mode[0].Name = "Direct";
			c.Channels[0].Mode[0].TGC = false;
			c.Channels[0].Mode[0].ACCoupled = false;

			c.Channels[0].GateCaps = chcfFDNIR;

			return c;
		}

		protected override nsHardware.AcqParams_AL212 BuildapHW(nsHardware.nsAL212.AL212 board)
		{
			return new nsHardware.AcqParams_AL8200(board);
		}

		public override int BitsPerSample { get { return 8; } }

		protected override nsHardware.AcqParams_AL212 AP_To_HW(AcqParams_AL212 ap)
		{
			AcqParams_AL8200 temp8200 = (AcqParams_AL8200)ap;
			// The base call fills in the shared fields; only the four AL8200-specific settings are
			// copied below.
			nsHardware.AcqParams_AL8200 hw8200 = (nsHardware.AcqParams_AL8200)base.AP_To_HW(ap);

			hw8200.InternalTriggerDelay = temp8200.InternalTriggerDelay;
			hw8200.SMCTriggerSkip = temp8200.SMCTriggerSkip;
			hw8200.WaveformRelFSF = temp8200.WaveformRelFSF1;
			hw8200.EncEnOnZero = temp8200.EncEnOnZero;

			return hw8200;
		}
	}
}
