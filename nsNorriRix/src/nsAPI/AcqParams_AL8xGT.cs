/*
 * Parameter set for a two-channel acquisition: clock source, trigger width, decimation mode, a
 * group of slice settings and one ChanParams_AL8xGT entry per channel. The default constructor
 * fills both channel slots with new objects. The copy constructor copies the base through
 * AcqParams, clones each channel object and copies every slice field, and Clone uses it, so a
 * clone shares no channel objects with its source. AutoDual exposes the class's members to COM
 * clients through a generated dual interface.
 */
using System.Runtime.InteropServices;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for AcqParams_AL8xGT.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AcqParams_AL8xGT : AcqParams
	{
		public enum eDecimationMode
		{
			Primary,
			Mixed,
			Secondary
		}
		
		public enum eClockSource
		{
			Internal_OutputOff,
			Internal_OutputOn,
			ExternalClock,
			ExternalReference
		}
		
		public enum eTriggerWidth
		{
			Normal,
			Medium,
			Long,
			EntireAcq
		}

		public eInputChannel			InputChannel	=	eInputChannel.A;

		/// <summary>
		/// Fixes the ChanParams array length in both constructors; the copy constructor reads this
		/// many entries from the source.
		/// </summary>
		public const int				NumberChannels=	2;
		public eClockSource				ClockSource;

		public eTriggerWidth			TriggerWidth;

		public eDecimationMode			DecimationMode = eDecimationMode.Secondary;
		public bool SliceEnable;
		public bool SliceContinous;
		public bool SliceFIFO;
		public uint SliceFIFOLength;
		public bool SliceThreshold;
		public bool SliceThresPol;
		public byte SliceThresChan;
		public uint SliceWinStart_1;
		public uint SliceWinStart_2;
		public uint SliceWinStart_3;
		public uint SliceWinStart_4;

		public uint SliceWinSize_1;
		public uint SliceWinSize_2;
		public uint SliceWinSize_3;
		public uint SliceThresLength;

		public uint TestSel;

		

		public AcqParams_AL8xGT():base()
		{
			TestSel=0;
			SliceEnable=false;
			SliceContinous=true;
			// Replaces the base ChanParams with one ChanParams_AL8xGT per channel, at index 0 and
			// 1.
			this.ChanParams = new ChanParams_AL8xGT[NumberChannels];
			for (int i=0; i<NumberChannels; i++)
			{
				this.ChanParams[i] = new ChanParams_AL8xGT();
			}
		}//	AcqParams_AL8xGT

		/// <summary>
		/// Copies AL8xGT parameters from given AcqParams.
		/// </summary>
		/// <param name="ap"></param>
		public AcqParams_AL8xGT(AcqParams_AL8xGT ap):base((AcqParams)ap)
		{
			this.InputChannel	=	ap.InputChannel;
			this.ClockSource	=	ap.ClockSource;
			this.ChanParams= new ChanParams_AL8xGT[AcqParams_AL8xGT.NumberChannels];
			for (int i=0; i<AcqParams_AL8xGT.NumberChannels; ++i)
			{
				// Each source entry must be a ChanParams_AL8xGT, or the cast throws
				// InvalidCastException; its Clone gives the copy its own channel object.
				ChanParams[i] = (ChanParams_AL8xGT)ap.ChanParams[i].Clone();
			}

			this.TriggerWidth= ap.TriggerWidth;

			this.DecimationMode = ap.DecimationMode;

			this.SliceEnable = ap.SliceEnable;
			this.SliceFIFO = ap.SliceFIFO;
			this.SliceFIFOLength = ap.SliceFIFOLength;
			this.SliceContinous = ap.SliceContinous;
			this.SliceThreshold = ap.SliceThreshold;
			this.SliceWinStart_1 = ap.SliceWinStart_1;
			this.SliceWinStart_2 = ap.SliceWinStart_2;
			this.SliceWinStart_3 = ap.SliceWinStart_3;
			this.SliceWinStart_4 = ap.SliceWinStart_4;
			this.SliceWinSize_1 = ap.SliceWinSize_1;
			this.SliceWinSize_2 = ap.SliceWinSize_2;
			this.SliceWinSize_3 = ap.SliceWinSize_3;
			this.SliceThresLength = ap.SliceThresLength;
			this.SliceThresPol = ap.SliceThresPol;
			this.SliceThresChan = ap.SliceThresChan;
			this.TestSel = ap.TestSel;
		}//	AcqParams_AL8xGT

		public override object Clone()
		{
			return new AcqParams_AL8xGT(this);
		}
	}//	AcqParams_AL8xGT
}//	namespace nsNorriRix.nsAPI
