/*
 * Adds RTG processing to the AL8xGT board driver. CreateHardware builds the RTG hardware and an
 * RTG helper over its FPGA. Later steps check whether the acquisition parameters are the RTG kind:
 * if so they add register programming, an RTG averaging manager, a Result_RTG and extra parsing;
 * otherwise they fall back to the base AL8xGT behaviour.
 */
using nsNorriRix.nsHardware.nsAL8xGT;

namespace nsNorriRix.nsHardware.nsAL8xGT_RTG
{
	public class AL8xGT_RTG : AL8xGT
	{
		/// <summary>
		/// Stays null until CreateHardware runs, and both ProgramProcessingSection and
		/// ParseReturnData call through it.
		/// </summary>
		protected RTG RTG;
		public HW_8xGT_RTG hardware_8xGT_RTG = null;
		public AL8xGT_RTG() : this(0,true,false)
		{
		}

		public AL8xGT_RTG(long BoardNumber, bool LoadRBF, bool HighSpeed) : base (BoardNumber,LoadRBF,HighSpeed)
		{
		}

		protected override void CreateHardware(long BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			hardware_8xGT_RTG = new HW_8xGT_RTG(BoardNumber,LoadRBF,HighSpeed);
			// The base hardware field points at the same object, so base code and the RTG helper
			// drive one board.
			hardware = hardware_8xGT_RTG;
			RTG = new RTG(hardware_8xGT_RTG.AL8xGT_FPGA_RTG);
		}

		public override string BoardType
		{
			get
			{
				return "AL8xGT RTG";
			}
		}

		protected override void ProgramProcessingSection(AcqParams_AL8xGT ap)
		{
			base.ProgramProcessingSection(ap);

			AcqParams_AL8xGT_RTG apt = ap as AcqParams_AL8xGT_RTG;

			if (apt != null)
			{
				//Save watchdog registers, RTG still has it's own versions and it will act up if RTG's watchdog
				//is written into this code's variables.
				uint SaveWDOFF,SaveWDGLEN,SaveWDGNA;

				SaveWDOFF  = hardware.FPGA.WDGOFF;
				SaveWDGLEN = hardware.FPGA.WDGLEN;
				SaveWDGNA  = hardware.FPGA.WDGNA;

				RTG.ProgramRegisters(apt);

				hardware.FPGA.WDGOFF  = SaveWDOFF;
				hardware.FPGA.WDGLEN  = SaveWDGLEN;
				hardware.FPGA.WDGNA   = SaveWDGNA;

			}
		}

		public override void InitHWAveraging(AcqParams_AL8xGT ValidAP)
		{
			// D500 boards throw before a new manager is made, so HWAvgMgr keeps its earlier value.
			if (hardware.boardStyle == eBoardStyle.D500)
			{
				throw new exHardware("Hardware Averaging is not support on this Board.");
			}

			AcqParams_AL8xGT_RTG ap = ValidAP as AcqParams_AL8xGT_RTG;

			if (ap != null)
			{
				HWAvgMgr = new HWAvg_8xGT_RTG(ap);
			}
			else
			{
				HWAvgMgr = new HWAvg_8xGT(ValidAP);
			}
		}

		protected override Result BuildNewResult(AcqParams_AL8xGT ap, int WaveformLength, int NumGates)
		{
			AcqParams_AL8xGT_RTG apt = ap as AcqParams_AL8xGT_RTG;

			if (apt != null)
			{
				// The arguments match the plain Result except for the extra peak-detector count,
				// so three detectors pass 3.
				return new Result_RTG(ap,WaveformLength,4,NumGates,1,apt.RTG_Processing.RTG_PeakDetectors.Length);
			}
			else
			{
				return new Result(ap,WaveformLength,4,NumGates,1);
			}
		}

		protected override void ParseReturnData(byte[] data, int Offset, AcqParams_AL8xGT ap, int Overruns, out int SizeOfResult, ref Result Result)
		{
			base.ParseReturnData(data, Offset, ap, Overruns, out SizeOfResult, ref Result);
			Result result = Result;

			IRTGAcqParams apt = ap as IRTGAcqParams;

			if (apt != null)
			{
				// The RTG parser starts reading at the base's SizeOfResult and replaces it with
				// its own output value.
				this.RTG.ParseReturnData(result,data,Offset,apt,SizeOfResult,out SizeOfResult);
			}
		}

		public int DMASize(AcqParams_AL8xGT ap,int numTriggers)
		{
			return CalcDMASize(ap,numTriggers);
		}
	}
}
