/*
 * A board driver that reuses the AL1G flow but uses HW_81G_LG hardware and one linear-gate peak
 * detector. ProgramProcessingSection runs the base programming first. It then writes the
 * detector's reference, gate geometry and mode flags, passes the gate increment through transfer
 * step 14, and restores the WDG gate registers it saved at the start. ParseReturnData lets the
 * base parse its part first. If the linear gate is enabled, it then reads five 32-bit words after
 * that part, builds a gate result placed in the last Gates slot, and adds those 20 bytes to the
 * reported size.
 */
using System;
using nsNorriRix.nsHardware.nsAL1G;

namespace nsNorriRix.nsHardware.nsAL81G_LG
{
	public class AL81G_LG : AL1G
	{
		/// <summary>
		/// Holds the same object as the base hardware field, giving typed access to the LG-specific
		/// FPGA registers.
		/// </summary>
		public HW_81G_LG AL81G_LG_hardware;

		public AL81G_LG(long BoardNumber)
			: this(BoardNumber, true)
		{ }

		public AL81G_LG(long BoardNumber, bool LoadRBF)
			: base(BoardNumber, LoadRBF)
		{ }

		protected override void CreateHardware(long BoardNumber, bool LoadRBF)
		{
			AL81G_LG_hardware = new HW_81G_LG(BoardNumber, LoadRBF);
			hardware = AL81G_LG_hardware;
		}

		public override string BoardType
		{
			get
			{
				return "AL81G_LG";
			}
		}

		protected override void ProgramProcessingSection(AcqParams_AL1G ap)
		{
			base.ProgramProcessingSection(ap);
			// The WDG registers are captured after the base has programmed them and written back
			// at the end. The base's values therefore stay in effect after the peak-detector
			// writes below.
			UInt32 wOffsetRemember = hardware.FPGA.WDGOFF;
			UInt32 wLengthRemember = hardware.FPGA.WDGLEN;
			UInt32 wNARemember = hardware.FPGA.WDGNA;

			AcqParams_AL81G_LG ap81G = (AcqParams_AL81G_LG)ap;
			LG_GateSetup lgGate = ap81G.LG_Processing.LG_PeakDetector[0].LinearGate;

			// NGPR selects which of eight GPRS registers gets the detector's reference; a value
			// outside 0..7 writes none of them.
			switch (hardware.FPGA.NGPR)  // gate  to be pos prim ref
			{
				case 0: hardware.FPGA.GPRS0 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 1: hardware.FPGA.GPRS1 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 2: hardware.FPGA.GPRS2 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 3: hardware.FPGA.GPRS3 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 4: hardware.FPGA.GPRS4 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 5: hardware.FPGA.GPRS5 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 6: hardware.FPGA.GPRS6 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
				case 7: hardware.FPGA.GPRS7 = (Byte)ap81G.LG_Processing.LG_PeakDetector[0].Reference; break;
			}

			// The register holds the gate offset minus one, so an offset of 10 is written as 9.
			hardware.FPGA.PDOFF = (UInt32)(lgGate.Offset - 1);
			hardware.FPGA.PDGLEN = (UInt32)lgGate.Length;
			hardware.FPGA.PDTHRES = (UInt16)lgGate.Threshold;
			hardware.FPGA.PDMODEABS = (Byte)(lgGate.Absmode ? 1 : 0);
			hardware.FPGA.PDMODEEN = (Byte)(lgGate.Enable ? 1 : 0);
			AL81G_LG_hardware.AL81G_LG_FPGA.LG_ENCLOGIC = (Byte)(lgGate.encoderLogic ? 1 : 0);

			// After PDTRANS is set to 14, PDOFF and PDGLEN are written again, now with the
			// increment and the increment shifted right by 31. The offset and length written above
			// go out before this step.
			hardware.FPGA.PDTRANS = 14;
			hardware.FPGA.PDOFF = lgGate.increment;
			hardware.FPGA.PDGLEN = lgGate.increment >> 31;
            
			hardware.FPGA.PDTRANS = 15;
			hardware.FPGA.WDGOFF = wOffsetRemember;
			hardware.FPGA.WDGLEN = wLengthRemember;
			hardware.FPGA.WDGNA = wNARemember;
		}

		protected override Result ParseReturnData(byte[] data, int Offset, AcqParams_AL1G ap, out int SizeOfResult)
		{
			int sizeOfAL1GData = 0;
			Result theResult = base.ParseReturnData(data, Offset, ap, out sizeOfAL1GData);

			// The base reports how many bytes it consumed; the linear-gate words start there,
			// counted from Offset.
			int runBufPtr = sizeOfAL1GData;
			int totalSizeToSubtract = ap.isExtraStartSamples_SR;
			AcqParams_AL81G_LG ap81G = (AcqParams_AL81G_LG)ap;

			if (ap81G.LG_Processing.LG_PeakDetector[0].LinearGate.Enable)
			{
				uint[] lgResultArray = new uint[5];
				
				// Each word is little-endian: bytes 0x10, 0x00, 0x00, 0x00 give 16.
				for (int i = 0; i < 5; i++)
					lgResultArray[i] = ((uint)(data[runBufPtr + i * 4 + 3 + Offset]) << 24) + ((uint)(data[runBufPtr + i * 4 + 2 + Offset]) << 16) + ((uint)(data[runBufPtr + i * 4 + 1 + Offset]) << 8) + data[runBufPtr + i * 4 + Offset];

				HWGateResult newLGGateResult = new HWGateResult(lgResultArray);

				// Create the second gate result for the last gate which is used
				// to measure the Linear Gate distance from the peak of the follower
				newLGGateResult.Enabled = true;
				LG_GateSetup lgGate = ap81G.LG_Processing.LG_PeakDetector[0].LinearGate;
				ProcessingSetup processing = ap81G.Processing;

				newLGGateResult.Name = lgGate.GateName;

				int Offset0 = 0;
				// Hardware uses FSF inputs from front panel, so we do not need to add it.
				switch (ap81G.LG_Processing.LG_PeakDetector[0].Reference)
				{
					case eReference.FSF1: if (theResult.Followers[0].Found) Offset0 = theResult.Followers[0].TOF; else Offset0 = processing.Followers[0].Offset; break;
					case eReference.FSF2: 
						if (theResult.Followers[1].Found) Offset0 = theResult.Followers[1].TOF; 
						else if (processing.Followers[1].Reference == 0)
						{
							if (theResult.Followers[0].Found) Offset0 = theResult.Followers[0].TOF + processing.Followers[1].Offset;
							else Offset0 = processing.Followers[0].Offset + processing.Followers[1].Offset;
						}
						else Offset0 = processing.Followers[1].Offset;
						break;
					case eReference.FSF3: if (theResult.Followers[2].Found) Offset0 = theResult.Followers[2].TOF; else Offset0 = processing.Followers[2].Offset; break;
					case eReference.FSF4: 
						if (theResult.Followers[3].Found) Offset0 = theResult.Followers[3].TOF;
						else if (processing.Followers[3].Reference == 0)
						{
							if (theResult.Followers[2].Found) Offset0 = theResult.Followers[2].TOF + processing.Followers[3].Offset;
							else Offset0 = processing.Followers[2].Offset + processing.Followers[3].Offset;
						}
						else Offset0 = processing.Followers[3].Offset; 
							break;
					default: Offset0 = 0; break;
				}
				// With a gate offset of 100, a reference of 340 and a NegativeOffsetDelay of 20,
				// Start is 420.
				newLGGateResult.Start = lgGate.Offset + Offset0 - processing.NegativeOffsetDelay;
				newLGGateResult.Length = lgGate.Length;
				newLGGateResult.Threshold = lgGate.Threshold;
				// Only times larger than the extra start sample count are shifted: with 8 extra
				// samples, 50 becomes 42, while 5 stays unchanged.
				if (newLGGateResult.TOFRE > totalSizeToSubtract) newLGGateResult.TOFRE -= totalSizeToSubtract; ;
				if (newLGGateResult.TOFFE > totalSizeToSubtract) newLGGateResult.TOFFE -= totalSizeToSubtract; ;
				if (newLGGateResult.TOFPP > totalSizeToSubtract) newLGGateResult.TOFPP -= totalSizeToSubtract; ;
				if (newLGGateResult.TOFNP > totalSizeToSubtract) newLGGateResult.TOFNP -= totalSizeToSubtract; ;
				// Replaces whatever the base put in the last gate slot.
				theResult.Gates[theResult.Gates.Length - 1] = newLGGateResult;
				runBufPtr += 20;
			}

			// The reported size is the base size plus 20 when the linear gate is enabled, and the
			// base size alone otherwise.
			SizeOfResult = runBufPtr;

			return theResult;
		}

		/// <summary>
		/// Matches the single detector at index 0 used throughout programming and parsing.
		/// </summary>
		public override int NumSPPeakDetectors
		{
			get
			{
				return 1;
			}
		}
	}
}
