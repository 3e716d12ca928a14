/*
 * Specializes the AL8xGT acquisition class for a board with real-time gates (RTG). It builds
 * RTG-specific board and parameter objects. During setup it maps up to two GateNode_RTG gates onto
 * the hardware's RTG peak detectors, converting start and length from microseconds to samples, and
 * lengthens the hardware record to fit them. When results come back, it copies each enabled RTG
 * gate's readings into an AcqResult_RTG and undoes the setup's 2-sample shift for ABS-parented
 * gates. It can also DMA raw data into a caller's buffer, using the plain or hardware-averaged
 * transfer.
 */
using System;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for AL8XGT_RTG.
	/// </summary>
	public class AL8xGT_RTG:nsAPI.AL8xGT
	{
		#region Constructors
		/// <summary>
		/// Defaults to board 0, one channel and high-speed mode.
		/// </summary>
		public AL8xGT_RTG():this(0,1,true){}
		public AL8xGT_RTG(int boardnumber,int NumChannels,bool HighSpeed):base(boardnumber,NumChannels,HighSpeed)
		{
		}
		//Sets up AL8xGT_RTG::board
		override protected void CreateOurObjects(int boardnumber, int NumChannels)
		{
			board = new nsHardware.nsAL8xGT_RTG.AL8xGT_RTG((long)BoardNumber,true,this.highSpeed);
			this.SetNumChannels(NumChannels);
			m_APHW = new nsHardware.AcqParams_AL8xGT_RTG(board);
			m_AP = new nsAPI.AcqParams_AL8xGT_RTG();
		}

		#endregion
		protected override bool IsSpecialGate(GateNode gate)
		{
			if( gate is GateNode_RTG)
				return true;
			else
				return false;
		}
		protected override nsHardware.AcqParams_AL8xGT BuildHWParam()
		{

			return new nsHardware.AcqParams_AL8xGT_RTG(board);

		}
		//Sets up AL8xGT::m_APHW
		override protected void SetupPeakDetectors()
		{

			base.SetupPeakDetectors ();
			// Master gate start in samples, minus the hardware acquisition start. For example, 2
			// us at 100 MHz gives 200, and with AcqStart 150 the result is 50.
			int acqstart = (int)(((double)master.Start.us * (double)m_AP.SampleRate.MHz) - m_APHW.AcqStart);
			int NegativeOffsetDelay = m_APHW.Processing.NegativeOffsetDelay;
			nsHardware.AcqParams_AL8xGT_RTG ap = (nsHardware.AcqParams_AL8xGT_RTG)m_APHW;
			nsAPI.GateNode tree = m_AP.GateTree;
			int GateCount=0;
			int MaxRTGLength=0;


			foreach(nsAPI.GateNode gate in tree.AllChildren)
			{

				if (gate is nsAPI.GateNode_RTG)
				{
					// The hardware has two RTG peak detectors, so a third RTG gate throws.
					if (GateCount >= 2)
					{
						throw new nsAPI.exAPI("There can be only two RTG Gates.");
					}

					nsAPI.GateNode_RTG rtggate= (nsAPI.GateNode_RTG)gate;
					// Detectors are filled from index 0 upward, in the order AllChildren returns
					// the RTG gates.
					nsHardware.RTG_GateSetup rtgGS = ap.RTG_Processing.RTG_PeakDetectors[GateCount].RTGGate;
					rtgGS.Enable = true;
					rtgGS.GateName = rtggate.ID;
					int offset = 0;
					// Gates under ABS use the absolute reference and get 2 samples taken off. For
					// example, start 1 us at 100 MHz (100) plus acqstart 50 plus delay 4, minus 2,
					// gives 152. Other gates use FSF1 with no shift.
					if (tree.Parent(rtggate.ID)=="ABS")
					{
						ap.RTG_Processing.RTG_PeakDetectors[GateCount].Reference = nsHardware.eReference.Absolute;
						offset =(int)(rtggate.Start.us*m_AP.SampleRate.MHz) + acqstart + NegativeOffsetDelay - 2;
					}
					else
					{
						ap.RTG_Processing.RTG_PeakDetectors[GateCount].Reference = nsHardware.eReference.FSF1;
						offset =(int)(rtggate.Start.us*m_AP.SampleRate.MHz) + acqstart + NegativeOffsetDelay;
					}
					rtgGS.Offset = offset;
					rtgGS.Length = (int)(rtggate.Length.us*m_AP.SampleRate.MHz);
					// For example, 100 us at 100 MHz is 10000 samples, which throws.
					if (rtgGS.Length > 8192)
					{
						throw new nsAPI.exAPI("RTG can't exceed 8192 Samples.");
					}
					if (rtgGS.Length > MaxRTGLength)
						MaxRTGLength = rtgGS.Length;

					// Turns the fractional threshold into a 16-bit fixed value. For example, 0.5
					// becomes 16384.
					rtgGS.Threshold = (short)(rtggate.Threshold*32768);
					rtgGS.ThresholdA = rtggate.ThresholdA;
					rtgGS.ThresholdB = rtggate.ThresholdB;
					rtgGS.ThresholdC = rtggate.ThresholdC;
					GateCount++;
				}
			}


			// RTG records are longer. Need to account for this in HW
			// acqlength.
			ap.AcqLength = ap.AcqLength + MaxRTGLength + 20;

		}
		protected override nsHardware.AcqParams_AL8xGT AP_To_HW(nsAPI.AcqParams_AL8xGT ap)
		{
			nsHardware.AcqParams_AL8xGT aphw = base.AP_To_HW (ap);
			nsHardware.AcqParams_AL8xGT_RTG hwGT = (nsHardware.AcqParams_AL8xGT_RTG)aphw;

			return hwGT;
		}
		protected override AcqResult BuildAcqResult(nsHardware.Result rHW, nsAPI.AcqParams_AL8xGT ap)
		{
			AcqResult aud= new AcqResult_RTG(ap);
			return aud;
		}
		protected override AcqResult AcqResultFromHW(nsHardware.Result rHW)
		{
			// The casts assume the base produced an AcqResult_RTG and that the raw result is a
			// Result_RTG. BuildAcqResult here creates an AcqResult_RTG.
			AcqResult_RTG rtgResult = (AcqResult_RTG)base.AcqResultFromHW (rHW);
			nsHardware.Result_RTG rawResult = (nsHardware.Result_RTG)rHW;
			int s = 0;
			for (int i = 0; i < rawResult.RTGGates.Length; i++)
				if (rawResult.RTGGates[i].Enabled)
					s++;
			rtgResult.RTGGateResults = new RTGGateResult[s];
			// Copies the first s raw entries, matching the detectors that SetupPeakDetectors
			// enables from index 0.
			for (int i = 0; i < s; i++)
			{
				nsHardware.RTGGateResult rg = rawResult.RTGGates[i];
				RTGGateResult r = new RTGGateResult(	rg.Start,
													rg.Length,
													rg.Threshold,
													rg.APA,
													rg.APF,
													rg.TOFAP,
													rg.ECF,
													rg.TOFTC,
													rg.EAF,
													rg.TOFTA,
													rg.EBF,
													rg.TOFTB,
													rg.Name,
													rg.Enabled);
				string parent = m_AP.GateTree.Parent(rg.Name);
				// Adds back the 2 samples removed from ABS gates during setup.
				if (parent == "ABS") 
					r.Start+=2;
				rtgResult.RTGGateResults[i] = r;

			}

			return rtgResult;
		}
		unsafe public void PerformDMAIntoUserBuffer(void* ptr, int size, bool DebugFill)
		{
			byte* pb;
			// Fills the buffer with 0xAD so that bytes the DMA does not write stand out.
			if (DebugFill)
			{
				pb = (byte*)ptr;
				for (int i=0;i<size;i++)
					pb[i] = Convert.ToByte(0xAD);
			}
			nsHardware.AcqParams_AL8xGT_RTG ap = (nsHardware.AcqParams_AL8xGT_RTG)m_APHW;
			// Zero means no hardware averaging.
			if (ap.NumberOfResultsToHWAverage == 0)
				board.DoDMATransfer(ptr,size);
			else
				board.DoHWAveragedDMATransfer(ptr,size);
		}
		public int DMASize(nsHardware.AcqParams_AL8xGT ap,int numTriggers)
		{
			int result = 0;
			
				result=((nsHardware.nsAL8xGT_RTG.AL8xGT_RTG)board).DMASize(ap,numTriggers);
			
			return result;
		}
		public override nsAPI.AcqResult BuildNewAcqResult(nsAPI.AcqParams_AL8xGT Ap)
		{
			nsAPI.AcqResult_RTG r = new nsAPI.AcqResult_RTG(Ap);
			return r;
		}
		public override nsAPI.AcqResult PeakDetect(nsHardware.Result ravg, nsAPI.AcqParams_AL8xGT Ap, nsAPI.GateNode GateTree)
		{


			AcqResult s =	base.PeakDetect(ravg,Ap,GateTree);
			return s;
		}
	}
}
