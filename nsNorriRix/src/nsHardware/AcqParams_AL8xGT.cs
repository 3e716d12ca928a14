/*
 * Defines per-channel settings for the acquisition boards and the two-channel AL8xGT acquisition
 * settings built on them. ChanParams holds common input, offset and TGC fields with defaults and a
 * copying constructor, and ChanParams_AL8xGT adds gain fields. AcqParams_AL8xGT fills default
 * trigger, decimation, slicing and test values, creates one ChanParams_AL8xGT per channel and
 * sizes processing from the given capabilities. Its copy constructor and Clone duplicate the local
 * fields and give the copy new channel objects.
 */
using System;

namespace nsNorriRix.nsHardware
{
	[Serializable]
	public abstract class ChanParams : ITGC
	{
		public int InputRange;
		public int ADOffset;
		public bool Term50Ohm;
		public bool ACCoupled;

		public int Source;
		#region AL4108Members
		public int InputRangeDirect;
		public short InputOffset;
		public short VideoBalance;
		#endregion
		#region AL880Members
		public int SignalThreshold;
		#endregion

		public TGC _tgc;

		protected ChanParams()
		{
			InputRange			= 0;
			ADOffset			= 0;
			Term50Ohm			= false;
			ACCoupled			= false;
			Source				= 0;
			InputRangeDirect	= 0;
			InputOffset			= 2048;
			VideoBalance		= 2048;
			SignalThreshold		= 2048;
			_tgc				= new TGC();
		}
		
		protected ChanParams(ChanParams c)
		{
			InputRange			= c.InputRange;
			ADOffset			= c.ADOffset;
			Term50Ohm			= c.Term50Ohm;
			ACCoupled			= c.ACCoupled;
			Source				= c.Source;
			InputRangeDirect	= c.InputRangeDirect;
			InputOffset			= c.InputOffset;
			VideoBalance		= c.VideoBalance;
			SignalThreshold		= c.SignalThreshold;
			// The TGC is rebuilt through its own constructor rather than shared by reference, so
			// the copy and the original hold separate TGC objects.
			_tgc				= new TGC(c._tgc);
		}

		/// <summary>
		/// Unlike the copy constructor, the setter stores the given object itself, so the caller
		/// and this channel share it afterwards.
		/// </summary>
		public TGC TGC
		{
			get {return _tgc;}
			set {_tgc = value;}
		}
	}

	[Serializable]
	public class ChanParams_AL8xGT : ChanParams
	{
		public bool UsedBGain = false;
		public int StepGain = 0;
		public int FineGain = 0;

		public ChanParams_AL8xGT()
		{
		}

		// Copy Constructor to Help with Keeping a Local Shadow Copy
		public ChanParams_AL8xGT(ChanParams_AL8xGT c) : base(c)
		{
			UsedBGain = c.UsedBGain;
			StepGain = c.StepGain;
			FineGain = c.FineGain;
		}

		public virtual object Clone()
		{
			return new ChanParams_AL8xGT(this);
		}
	}

	[Serializable]
	public class AcqParams_AL8xGT : AcqParams
	{
		/// <summary>
		/// Fixed channel count used by the public constructor and stored in numChannels.
		/// </summary>
		private const int cAL8xGT_NumberChannels = 2;

		public enum eDecimationMode
		{
			Primary = 0, Mixed = 1, Secondary = 2
		}

		public enum eTriggerWidth
		{
			Normal = 0,
			Medium = 1,
			Long = 2,
			EntireAcq = 3
		}

		public int NumberOfResultsToHWAverage = 0;
		public eDecimationMode DecimationMode;

		public ChanParams_AL8xGT[] ChanParams;
		public int numChannels;
		public bool Interleave;
		public eInputChannel InputChannel;
		public int isPriDeci = 0;
		public bool AlignedHWAveraging;
		public bool DisableHWAveraging;
		public int isSRD;
		public bool UseTDC;
		public eTriggerWidth triggerWidth;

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

		#region Constructors
		public AcqParams_AL8xGT()
		{
			// Always throws, so instances come only from the capability-taking or copy
			// constructor.
			throw new System.Exception("Invalid Constructor Call for AcqParams_AL8xGT");
		}

		public AcqParams_AL8xGT(SupportHW.IProcessingCaps pc) : this(pc, cAL8xGT_NumberChannels)
		{
		}

		/// <summary>
		/// ChanParams is sized from the inherited NumberChannels for any NumChan, while numChannels
		/// is set to the constant 2 regardless.
		/// </summary>
		internal AcqParams_AL8xGT(SupportHW.IProcessingCaps pc, int NumChan) : base(NumChan)
		{
			SampleRateDivisor		= 0;
			TriggerMode				= eTriggerMode.Software;
			TriggerPol				= 1;
			AcqStart				= 0;
			AcqLength				= 4;
			WaveformStart			= 0;
			WaveformLength			= 4;
			BNCThreshold			= 2048;

			//
			// local elements
			//
			numChannels				= cAL8xGT_NumberChannels;
			Interleave				= false;
			InputChannel			= eInputChannel.A;
			_EncTrigger				= new EncTrigger();
			isPriDeci				= 0;
			isSRD					= 0;
			triggerWidth			= eTriggerWidth.Normal;
			// SliceEnable is the only Slice field set here; the other Slice fields keep their
			// default zero or false until a caller sets them.
			SliceEnable				= false;
			TestSel					= 0;
			UseTDC					= true;

			// Secondary, value 2, is the default decimation mode.
			DecimationMode			= eDecimationMode.Secondary;

			ChanParams				= new ChanParams_AL8xGT[NumberChannels];
			for( int ch=0; ch < NumberChannels; ch++)
				ChanParams[ch]	= new ChanParams_AL8xGT();

			//
			// Processing Setup, for the 2 channel A/D card, we need a different number.
			//
			Processing				= new ProcessingSetup(pc.NumFollowers, pc.NumPeakDetectors, pc.NumGatesPerPeakDetector);
		}

		// Copy Constructor to make sure that we can get a copy out
		public AcqParams_AL8xGT(AcqParams_AL8xGT ap) : base(ap)
		{
			// Channel objects are rebuilt from the source's so the copy owns its own. The
			// remaining fields are plain values copied one by one, and any field added to the
			// class must also be copied here, or the copy will carry its default value.
			ChanParams				= new ChanParams_AL8xGT[NumberChannels];
			for( int ch=0; ch < NumberChannels; ch++)
				ChanParams[ch]	= new ChanParams_AL8xGT(ap.ChanParams[ch]);
			numChannels					= ap.numChannels;
			Interleave					= ap.Interleave;
			InputChannel				= ap.InputChannel;
			isPriDeci					= ap.isPriDeci;
			isSRD						= ap.isSRD;
			UseTDC						= ap.UseTDC;

			triggerWidth				= ap.triggerWidth;

			DecimationMode				= ap.DecimationMode;

			// These averaging fields are copied even though the main constructor leaves them at
			// their defaults of 0 and false.
			NumberOfResultsToHWAverage		= ap.NumberOfResultsToHWAverage;
			DisableHWAveraging				= ap.DisableHWAveraging;
			AlignedHWAveraging				= ap.AlignedHWAveraging;

			SliceEnable				= ap.SliceEnable;
			SliceContinous			= ap.SliceContinous;
			SliceFIFO				= ap.SliceFIFO;
			SliceFIFOLength			= ap.SliceFIFOLength;
			SliceThreshold			= ap.SliceThreshold;
			SliceThresPol			= ap.SliceThresPol;
			SliceThresChan			= ap.SliceThresChan;
			SliceWinStart_1			= ap.SliceWinStart_1;
			SliceWinStart_2			= ap.SliceWinStart_2;
			SliceWinStart_3			= ap.SliceWinStart_3;
			SliceWinStart_4			= ap.SliceWinStart_4;
			SliceWinSize_1			= ap.SliceWinSize_1;
			SliceWinSize_2			= ap.SliceWinSize_2;
			SliceWinSize_3			= ap.SliceWinSize_3;
			SliceThresLength		= ap.SliceThresLength;

			TestSel					= ap.TestSel;
		}

		#endregion

		public virtual object Clone()
		{
			return new AcqParams_AL8xGT(this);
		}
	}
}
