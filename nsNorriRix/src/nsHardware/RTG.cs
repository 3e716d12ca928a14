/*
 * Programs the RTG peak detectors into board registers and decodes their results from the returned
 * data buffer. ProgramRegisters turns detection off, loads each enabled gate's 128-entry threshold
 * table and gate parameters, grows DMAResultSize by 20 bytes per enabled gate and turns detection
 * back on. ParseReturnData must see the same RTG_PeakDetectors list, because it walks it in the
 * same order and expects one 20-byte block per enabled gate.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsHardware
{
	public class RTG
	{
        // hardware/registers
        private IRTGRegisters regs;


		/// <summary>
		/// Constructor, passed in the registers for access to the hardware.
		/// </summary>
		/// <param name="regs"></param>
		public RTG( IRTGRegisters regs )
		{
            this.regs = regs;			
		}

        /// <summary>
        /// Detection is held off with PDENABLE 0 while the registers are loaded and is turned back
        /// on at the end. Each call adds to a.DMAResultSize, so calling it twice on the same
        /// parameters counts the RTG bytes twice.
        /// </summary>
        public void ProgramRegisters( IRTGAcqParams a )
        {
            // Parse out Params Data First
            regs.PDENABLE = 0;

            // Count Gate Offset
            int PeakDetectorCount = a.RTG_Processing.PeakDetectors.Length;
            int NumResult = 0;

            // RTG detectors are addressed after the ordinary ones: detector i commits its gate
            // parameters to transfer slot PeakDetectorCount + 2i and its threshold table to the
            // next slot, so with 2 ordinary detectors, RTG detector 1 uses slots 4 and 5.
            for (int i = 0; i < a.RTG_Processing.RTG_PeakDetectors.Length; i++)
            {
                if (a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Enable)
                {
                    NumResult += 20;	// 20 bytes.
                    // Detector 0 takes RTGREF0, and every later detector writes RTGREF1.
                    if (i == 0)
                    {
                        regs.RTGREF0 = (uint)a.RTG_Processing.RTG_PeakDetectors[i].Reference;
                    }
                    else
                    {
                        regs.RTGREF1 = (uint)a.RTG_Processing.RTG_PeakDetectors[i].Reference;
                    }

                    // Setup Mem for thresholds first
                    for (UInt16 j = 0; j < 128; j++)
                    {
                        // Each of the 128 table entries scales the threshold by j and 256;
                        // ThresholdA 0.5 at j 10 gives 0.5 × 10 × 256 = 1280, and threshold C uses
                        // -j.
                        regs.THRESH1 = (UInt16)(a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.ThresholdA * j * 256.0);
                        regs.THRESH2 = (UInt16)(a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.ThresholdB * j * 256.0);
                        regs.THRESH3 = (UInt16)(a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.ThresholdC * -j * 256.0);
                        // Writing PDTRANS after the three thresholds commits entry j to the
                        // detector's table slot.
                        regs.PDTRANS = (byte)(PeakDetectorCount + 1 + (i * 2));
                    }

                    // Offset is written as one less than configured, while ParseReturnData adds
                    // gate.Offset unchanged when placing the gate.
                    regs.PDOFF = (UInt32)(a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Offset - 1);
                    regs.PDGLEN = (UInt32)a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Length;
                    regs.PDTHRES = (UInt16)a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Threshold;
                    regs.PDMODEEN = (Byte)(a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Enable ? 1 : 0);
                    // This write commits the offset, length, threshold and mode to the parameter
                    // slot, so it must come after them.
                    regs.PDTRANS = (byte)(PeakDetectorCount + (i * 2));
                }
                else
                {
                    // A disabled gate still has its mode cleared and committed to its slot, but no
                    // result bytes are reserved for it.
                    regs.PDMODEEN = 0;
                    regs.PDTRANS = (byte)(PeakDetectorCount + (i * 2));
                }
            }

            // Increment for RTG
            a.DMAResultSize += NumResult;
            regs.PDENABLE = 1;
        }

        /// <summary>
        /// Decodes one 20-byte block per enabled RTG gate, in RTG_PeakDetectors order, into
        /// resultRTG.RTGGates[i], so RTGGates needs a slot for every detector index. Blocks start
        /// at data[Index + Offset] and follow one another; SizeOfResult is Index plus the bytes
        /// consumed, and equals Index when AcqParam is not an IRTGAcqParams.
        /// </summary>
        public Result ParseReturnData(Result r, byte[] data, int Offset, object AcqParam, int Index, out int SizeOfResult)
        {
            // This is a hack, should be on interface
            int i;
            int NumResult = 0;
            AcqParams hack = AcqParam as AcqParams;
            IRTGAcqParams a = AcqParam as IRTGAcqParams; // Test to see if reg has RTG_Processing Attribute

            if (a != null)
            {

                // Count Peak Detector Setup
                for (i = 0; i < a.RTG_Processing.RTG_PeakDetectors.Length; i++)
                {
                    if (a.RTG_Processing.RTG_PeakDetectors[i].RTGGate.Enable)
                    {

                        RTG_GateSetup gate = a.RTG_Processing.RTG_PeakDetectors[i].RTGGate;
                        Result_RTG resultRTG = r as Result_RTG;

                        if (resultRTG != null)
                        {
                            UInt32[] results = new UInt32[5];
                            // Reads five little-endian 32-bit words, so bytes 01 02 00 00 give
                            // 0x00000201 = 513.
                            for (int j = 0; j < 5; j++)
                                results[j] = (UInt32)(data[Index + j * 4 + 3 + Offset] << 24) + (UInt32)(data[Index + j * 4 + 2 + Offset] << 16) + (UInt32)(data[Index + j * 4 + 1 + Offset] << 8) + data[Index + j * 4 + Offset]; ;

                            resultRTG.RTGGates[i] = new RTGGateResult(results);
                            resultRTG.RTGGates[i].Name = gate.GateName;
                            resultRTG.RTGGates[i].Enabled = gate.Enable;

                            // We have an RTGGateResult but we need to fix above correctly
                            int startA = 0; // Find FSF1
                            int NegativeOffsetDelay = 0;
                            ProcessingSetup proc = hack.Processing as ProcessingSetup;
                            // For an FSF1 reference, the gate is placed after follower 0: at its
                            // measured TOF if it was found, otherwise at the follower's configured
                            // Offset, less the setup's NegativeOffsetDelay. Other references use
                            // the gate offset alone.
                            if (a.RTG_Processing.RTG_PeakDetectors[i].Reference == eReference.FSF1)
                            {
                                NegativeOffsetDelay = proc.NegativeOffsetDelay;
                                if (r.Followers[0].Found)
                                    startA = r.Followers[0].TOF;
                                else
                                    startA = proc.Followers[0].Offset;
                            }
                            else // GRID
                            {
                                NegativeOffsetDelay = 0;
                            }

                            // Example: gate Offset 100, follower TOF 500 and NegativeOffsetDelay
                            // 20 give Start 580, while with a GRID reference Start is 100.
                            resultRTG.RTGGates[i].Start = gate.Offset + startA - NegativeOffsetDelay;
                            resultRTG.RTGGates[i].Length = gate.Length;
                            resultRTG.RTGGates[i].Threshold = gate.Threshold;

                            // Calculate ThresholdC, ThresholdB, & Threshold A
                            resultRTG.RTGGates[i].ThresholdC = (int)((double)resultRTG.RTGGates[i].APA * gate.ThresholdC);
                            resultRTG.RTGGates[i].ThresholdA = (int)((double)resultRTG.RTGGates[i].APA * gate.ThresholdA);
                            resultRTG.RTGGates[i].ThresholdB = (int)((double)resultRTG.RTGGates[i].APA * gate.ThresholdB);

                            // Fix ToF - Subtract of width of gate
                            if (resultRTG.RTGGates[i].TOFTC != 0)
                            {
                                // A zero TOFTC stays zero, and a non-zero one is shifted back by
                                // the gate length plus 3.
                                resultRTG.RTGGates[i].TOFTC -= (gate.Length + 3);
                            }

                            // TOFTA and TOFTB get the same shift only when APF is set; otherwise
                            // they are reported as 0.
                            if (resultRTG.RTGGates[i].APF == true)
                            {
                                resultRTG.RTGGates[i].TOFTA -= (gate.Length + 3);
                                resultRTG.RTGGates[i].TOFTB -= (gate.Length + 3);
                            }
                            else
                            {
                                resultRTG.RTGGates[i].TOFTA = 0;
                                resultRTG.RTGGates[i].TOFTB = 0;
                            }

                            // Done.

                            // Increment
                            NumResult += 20; // 20 bytes.
                            // Index stays fixed, so advancing Offset moves the read position to
                            // the next gate's block.
                            Offset += 20;
                        }
                        else
                        {
                            // A result object that is not a Result_RTG stops parsing with an
                            // exception once an enabled gate is met.
                            throw new System.ApplicationException("Invalid Result Type in ParseReturnData");
                        }
                    }
                }
            }

            // Std return
            SizeOfResult = Index + NumResult;
            return r;
        }
    }
}
