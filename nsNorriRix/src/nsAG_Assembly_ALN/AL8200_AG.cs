/*
 * Drives an AL8200 with analogue gate outputs. Creating the hardware installs the analogue-gate
 * hardware object. Programming the processing section runs the base programming first, then writes
 * the FSF follower settings and both analogue gates from the parameters. Finally it writes back
 * three WDG registers as the base left them. Encoder programming is replaced by an empty override.
 */
using System;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL1G;
using nsNorriRix.nsHardware.nsAL212;
using nsNorriRix.nsHardware.nsAL8200;

namespace nsAG_Assembly_ALN
{
	public class AL8200_AG : AL8200
	{
		private const int STARTOFFSET = 23;
		private const int STARTFSFOFFSET = 33;
		private const int SFSFCORRECT = 12;

		public HW_8200_AG hardware_8200_AG;

		#region Constructors

		public AL8200_AG()
			: this((long)(0))
		{
		}

		public AL8200_AG(Int64 BoardNumber)
			: this(BoardNumber, true)
		{
		}

		public AL8200_AG(Int64 BoardNumber, bool LoadRBF)
			: base(BoardNumber, LoadRBF)
		{
		}
		#endregion Constructors

		protected override void CreateHardware(Int64 BoardNumber, bool LoadRBF, eBaseRate_AL212 rate)
		{
        // One object is stored in all three fields, so base code reaching the board through
        // hardware or AL8200_hardware gets the analogue-gate hardware.
        hardware_8200_AG = new HW_8200_AG(BoardNumber, LoadRBF);
        AL8200_hardware = hardware_8200_AG;
        hardware = AL8200_hardware;
		}

		public override string BoardType
		{
			get
			{
				return "AL8200_AG";
			}
		}

		/// <summary>
		/// Packs a shift into bits 24–31 and a multiplier into bits 16–23. Lengths of 0 or 1 return
		/// 0 before the division by Len-1. For Len 256: x = 65280/255 = 256, l2 = floor(8-7) = 1,
		/// Shift = 11, Multiplier = floor(256/2) = 128, giving 0x0B800000. The multiplier always
		/// lands in 128..255.
		/// </summary>
		private UInt32 CalcTOFScale(Int32 Len){
			if (Len <= 1)
				return 0;
			Double x = 65280.0 / (Len - 1.0);
			Int32 l2 = (Int32) Math.Floor(Math.Log(x, 2) - 7);  
			Int32 Shift = l2 + 10;
			Int32 Multiplier = (Int32) Math.Floor(x/Math.Pow(2, l2));
			UInt32 Scale = ((UInt32)Shift) << 24 | ((UInt32) Multiplier) << 16;
 
			return Scale;
	
   }
		// all values are in samples (e.g. 4 ns)
		protected override void ProgramProcessingSection(AcqParams_AL212 ap)
		{
			base.ProgramProcessingSection(ap);  // generic pgming

			// Save Processing stuff we don't use
			UInt32 WDGOffSV = hardware.FPGA.WDGOFF;
			UInt32 WDGLenSV = hardware.FPGA.WDGLEN;
			UInt32 WDGNASV = hardware.FPGA.WDGNA;

			AcqParams_AL8200_AG tap = (AcqParams_AL8200_AG)ap;
			FPGA_8200_AG FPGA = hardware_8200_AG.AL8200_FPGA_AG;

			FPGA.FOLAGOFF = (uint)((uint)tap.AnalogueFSF.gateStart + STARTFSFOFFSET);
			FPGA.FOLAGLEN = (uint)tap.AnalogueFSF.gateLength;
			FPGA.FOLAGTHRES = (ushort)tap.AnalogueFSF.threshold;

			AG_GateSetup gs = tap.AnalogueGates[0];

			// Writes 3 when the gate is enabled and 1 when it is not; 0 is never written.
			FPGA.AG0_ENABLE = (byte)(gs.enable ? 3 : 1);
			FPGA.AG0_LENGTH = (uint)gs.gateLength;
			FPGA.AG0_SCALE = CalcTOFScale(gs.gateLength);
			// The follow flag also picks the start correction: following the FSF adds SFSFCORRECT,
			// otherwise STARTOFFSET. For gateStart 100 the register gets 112 or 123.
			if (gs.followFSF)
			{
				FPGA.AG0_FOLLOW = (byte)1;
				FPGA.AG0_START = (uint)gs.gateStart + SFSFCORRECT;
			}
			else
			{
				FPGA.AG0_FOLLOW = (byte)0;
				FPGA.AG0_START = (uint)gs.gateStart + STARTOFFSET;
			}

			gs = tap.AnalogueGates[1];

			FPGA.AG1_ENABLE = (byte)(gs.enable ? 3 : 1);
			FPGA.AG1_LENGTH = (uint)gs.gateLength;
			FPGA.AG1_SCALE = CalcTOFScale(gs.gateLength);
			if (gs.followFSF)
			{
				FPGA.AG1_FOLLOW = (byte)1;
				FPGA.AG1_START = (uint)gs.gateStart + SFSFCORRECT;
			}
			else
			{
				FPGA.AG1_FOLLOW = (byte)0;
				FPGA.AG1_START = (uint)gs.gateStart + STARTOFFSET;
			}


			FPGA.AG_AGRECTIFICATION = (byte)tap.AGRectification;
			FPGA.AG_WFRECTIFICATION = (byte)tap.WFRectification;
			FPGA.AG_WFBINARYMODE = (byte)(tap.WaveformBinaryMode ? 1 : 0);

			// Restore the Processing stuff we don't use that got overwitten
			hardware.FPGA.WDGOFF = WDGOffSV;
			hardware.FPGA.WDGLEN = WDGLenSV;
			hardware.FPGA.WDGNA = WDGNASV;

		}

		protected override void ProgramEncoderParams(AcqParams_AL212 ap)
		{
			// do nothing  Needed this because if we don't call this Base's version, HW8200 version
			// gets called because that's what hardware was originally assigned when BuildObjects called hardware.CreateWaveformReaders
			// for AL1G we can't call 8200 version because reset register is different.
		}
	}
}
