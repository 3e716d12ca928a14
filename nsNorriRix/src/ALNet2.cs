/*
 * Adds gate-based peak detection to the 8xGT averaging detector and defines an FPGA board class
 * with one extra byte register. After the base detector has written its own results, each enabled
 * gate scans its window of the interleaved sample buffer for the largest positive and negative
 * excursions beyond its threshold. It then finds crossings of three levels scaled from the largest
 * absolute peak. Each enabled gate appends a 20-byte record of five 32-bit words after the base
 * results. The board class picks its configuration tag and embedded bitstream resource by device
 * ID.
 */
using System;
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL8xGT;
using nsNorriRix.nsHardware.nsAL81G_LG;

namespace nsNorriRix
{
	namespace nsHardware
	{		
		namespace nsAL8xGT_RTG
		{
			public class HWAvg_8xGT_RTG : HWAvg_8xGT
			{
				/// <summary>
				/// Holds the same parameters that go to the base constructor, typed so the gate
				/// setup and the channel count can be read.
				/// </summary>
				private AcqParams_AL8xGT_RTG _rtg_ap;
				
				public HWAvg_8xGT_RTG(AcqParams_AL8xGT_RTG ap) : base(ap)
				{
					_rtg_ap = ap;
				}

				/// <summary>
				/// peak detector for AL8xGT_RTG
				/// </summary>
				/// <param name="data">pointer to beginning of data in hardware</param>
				/// <param name="resultOffset">offset to data</param>
				/// <param name="sizeOfResult">size of data</param>
				protected override unsafe void doHWPeakDetection(sbyte* data, int resultOffset, out int sizeOfResult)
				{
					int resultIndex = 0;
					int numChannels = _rtg_ap.numChannels;
					
					// The base detector runs first, and its out value is the byte position where
					// the gate records begin.
					base.doHWPeakDetection(data, resultOffset, out resultIndex);

					RTG_ProcessingSetup RTGProcessingSetup = _rtg_ap._RTG_Processing;
					for (int pd = 0; pd < RTGProcessingSetup.RTG_PeakDetectors.Length; pd++)
					{
						RTG_PeakDetectorSetup RTGPeakDetectorSetup = RTGProcessingSetup.RTG_PeakDetectors[pd];
						if (RTGPeakDetectorSetup.RTGGate.Enable)
						{
							HardwarePeakDetectorResults_RTG hprRTG =new HardwarePeakDetectorResults_RTG(RTGPeakDetectorSetup, RTGPeakDetectorSetup.RTGGate);
							int channelOffset;
							// With one channel the samples are contiguous. With more they are
							// interleaved, so the gate's channel selects the lane: with 2
							// channels, channel 1 and sample 10, the read is data[21].
							if (_rtg_ap.numChannels <= 1)
							{
								channelOffset = 0;
							}
							else
							{
								channelOffset = hprRTG.Channel;
							}

							
							// Zeroes the five-word record first, so a gate outside the waveform,
							// or one with no peaks, still leaves a defined record. The pointer is
							// then reset to the start of the record.
							uint* resultPtr = (uint*) &data[resultIndex];
							*resultPtr++ = 0;//Amp
							*resultPtr++ = 0 | 0; // TOF
							*resultPtr++ = 0 | 0; // NegativEdge
							*resultPtr++ = 0 | 0; // ThresholdA
							*resultPtr++ = 0 | 0; // ThrehsholdB
							resultPtr = (uint*) &data[resultIndex];

							
							// With an FSF1 reference the gate start counts from hpf[0].TOF,
							// otherwise from sample 0, and NegativeOffsetDelay is subtracted
							// either way: with TOF 100, Start 50 and delay 10 the start is 140.
							int gateStartInSigel = 0;
							if(hprRTG.GateReference == eReference.FSF1) // Gate follows FSF1
							{
								gateStartInSigel += hpf[0].TOF; // Start Of Frame in samples
							}
							gateStartInSigel += hprRTG.Start - RTGProcessingSetup.NegativeOffsetDelay;
							

							// Seeding the peaks with plus or minus the threshold means only
							// samples beyond the threshold can become peaks.
							hprRTG.PosPeak = (short)hprRTG.Thresh;
							hprRTG.PPA = (short)hprRTG.Thresh;
							hprRTG.NegPeak = (short)-hprRTG.Thresh;
							hprRTG.NPA = (short)-hprRTG.Thresh;
							hprRTG.APA  = (short)hprRTG.Thresh;
							// The gate end must lie strictly before WaveformLength: with start
							// 140, length 60 and waveform 200 the gate is skipped and the record
							// stays zero.
							if (gateStartInSigel + hprRTG.Length < _rtg_ap.WaveformLength) // Ensure gate lies in waveform
							{
								for (int idx = gateStartInSigel; idx < gateStartInSigel + hprRTG.Length; idx++)
								{
									sbyte dataPoint = data[idx * numChannels + channelOffset];
									if (dataPoint > hprRTG.PosPeak && dataPoint > hprRTG.Thresh) // new Pospeak
									{
										hprRTG.PosPeakFound = true;
										hprRTG.PPA = dataPoint;
										hprRTG.PosPeak = dataPoint;
										hprRTG.TPP = idx;
										hprRTG.APF = true;
										
										// APA tracks the largest absolute peak and TOFAP its
										// sample index. The strict comparison keeps the earlier
										// peak on a tie.
										if (hprRTG.PPA > hprRTG.APA) // new HighPeak
										{
											hprRTG.APA =hprRTG.PPA;
											hprRTG.TOFAP = hprRTG.TPP;
										}
									}
                        
									if (dataPoint <  hprRTG.NegPeak && dataPoint < -hprRTG.Thresh) // new Negpeak
									{
										hprRTG.NegPeakFound = true ;
										hprRTG.NPA = dataPoint;
										hprRTG.NegPeak = dataPoint;
										hprRTG.TNP = idx; 
										hprRTG.APF = true;
										if(Math.Abs(hprRTG.NPA) > hprRTG.APA) // new HighPeak
										{
											hprRTG.APA = Math.Abs(hprRTG.NPA);
											hprRTG.TOFAP = hprRTG.TNP; 
										}
									}
								}
								if (hprRTG.APF)
								{
									// The levels are fractions of APA truncated to int: with APA
									// 80 and ThresholdA 0.5 the level is 40.
									int NegEdgeLimit = (int)(hprRTG.ThresholdC * hprRTG.APA);
									int ThresholdATsh = (int)(hprRTG.ThresholdA * hprRTG.APA);
									int ThresholdBTsh = (int)(hprRTG.ThresholdB * hprRTG.APA);

									for (int idx = gateStartInSigel; idx < gateStartInSigel + hprRTG.Length; idx++)
									{
										sbyte dataPoint = data[idx * numChannels + channelOffset];

										// A rising crossing needs the current sample above the
										// level and the previous sample of the same channel (one
										// stride of numChannels back) at or below it. The first
										// gate sample is never counted, and only the first
										// crossing is kept.
										if (!hprRTG.ThresholdAFound && dataPoint > ThresholdATsh)
										{
											if (idx > gateStartInSigel)
											{
												if (data[(idx * numChannels + channelOffset - numChannels)] <= ThresholdATsh)
												{
													hprRTG.ThresholdAFound = true;
													hprRTG.TOFTA = idx; 
												}
											}
										}
										if (!hprRTG.ThresholdBFound && dataPoint > ThresholdBTsh)
										{
											if (idx > gateStartInSigel)
											{
												if (data[(idx * numChannels + channelOffset -  numChannels)] <= ThresholdBTsh)
												{
													hprRTG.ThresholdBFound = true;
													hprRTG.TOFTB = idx; 
												}
											}
										} 
										// The falling edge is the first sample that drops below
										// the ThresholdC level after a sample at or above it.
										if (!hprRTG.NegEdgeFound && dataPoint < NegEdgeLimit)
										{
											if (idx > gateStartInSigel)
											{
												if (data[(idx * numChannels + channelOffset - numChannels)] >= NegEdgeLimit)
												{
													hprRTG.NegEdgeFound = true;
													hprRTG.TFE = idx;
												}
											}
										}
									}

									*resultPtr++ = (uint)(0xFFFF & hprRTG.APA << 8 | 0xff0000 |0x80000000);
									// The next words hold the sample indices of the highest peak,
									// the falling edge and the A and B crossings, each tagged with
									// the top bit. A word whose event was not found keeps the zero
									// written earlier.
									if (hprRTG.APF) *resultPtr = (uint)(hprRTG.TOFAP | 0x80000000); 
									resultPtr++;
									if (hprRTG.NegEdgeFound) *resultPtr = (uint) hprRTG.TFE | 0x80000000;
									resultPtr++;
									if (hprRTG.ThresholdAFound) *resultPtr = (uint) hprRTG.TOFTA | 0x80000000;
									resultPtr++;
									if (hprRTG.ThresholdBFound) *resultPtr = (uint) hprRTG.TOFTB | 0x80000000;
								}
								else
								{
									*resultPtr = (uint) (hprRTG.APA << 8 | 0x80000000);  //APA 
								}
							}

							// Advances five 4-byte words for every enabled gate, even a skipped
							// one, so record positions follow the gate order.
							resultIndex += 20;
						}
					}
					// The total size is the base size plus 20 bytes per enabled gate.
					sizeOfResult = resultIndex;
				}



			}

			public class HardwarePeakDetectorResults_RTG : HardwarePeakDetectorResults
			{
				/// <summary>
				/// These are fractions of APA, copied from the gate setup.
				/// </summary>
				public double ThresholdA;
				public double ThresholdB;
				public double ThresholdC;
				/// <summary>
				/// Set on the first crossing only, so later crossings do not overwrite TOFTA and
				/// TOFTB.
				/// </summary>
				public bool ThresholdAFound = false;
				public bool ThresholdBFound = false;
				public short APA;
				public bool APF;
				public int TOFAP;
				public int TOFTA;
				public int TOFTB;

				public HardwarePeakDetectorResults_RTG(RTG_PeakDetectorSetup cpd, RTG_GateSetup g) : 
					base((PeakDetectorSetup)cpd, (GateSetup)g)
				{
					ThresholdA = g.ThresholdA;
					ThresholdB = g.ThresholdB;
					ThresholdC = g.ThresholdC; 
				}
			}
		}// nsAL8xGT_RTG
	} // nsHardware
}// nsNorriRix
namespace nsNorriRix

{
	namespace nsHardware
	{
		namespace nsAL81G_LG
		{
			public class FPGA_81G_LG : nsAL1G.FPGA_1G
			{

				/// <summary>
				/// Stays null until SetupRegisters runs.
				/// </summary>
				protected SupportHW.TRegister _LG_ENCLOGIC;

				/// <summary>
				/// Loads the bitstream by default.
				/// </summary>
				public FPGA_81G_LG(long BoardNumber) : this(BoardNumber, true)
				{
				}

				public FPGA_81G_LG(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
				{
				}

				public byte LG_ENCLOGIC
				{ 
					get {return (byte) _LG_ENCLOGIC.Get();}
					set {_LG_ENCLOGIC.Set(value);}
				}


				protected override void SetupRegisters()
				{
					base.SetupRegisters ();
                                        // Created after the base registers are set up.
                                        _LG_ENCLOGIC = new SupportHW.TRegister(P, 14, SupportHW.eREG_SIZE.RBW_BYTE, 4, 2);	// Write3 @ offset 14

				}

				protected override string ConfigTagName(UInt16 DeviceID)
				{
					// Two device IDs select one configuration tag, and any other ID selects the
					// second.
					if ((DeviceID == 0x10A8) || (DeviceID == 0x90A8)) 
						return "AL1G_LG_RBFFileName"; 
					else 
						return "AL1G4_LG_RBFFileName";  
				}			




				protected override string RBFResourceName(UInt16 DeviceID)
				{
                    // Uses the same device ID split as ConfigTagName to choose the embedded
                    // bitstream resource.
                    if ((DeviceID == 0x10A8) || (DeviceID == 0x90A8))
                        return "nsLG_Assembly.ALN_Hardware.RBF_Files.al81g_f_0_7_1.rbf";
                    else
                        return "nsLG_Assembly.ALN_Hardware.RBF_Files.al81g_f_400_0_7_1.rbf";
				}


				/// <summary>
				/// The bitstream resources are read from the assembly that contains this class.
				/// </summary>
				protected override System.Reflection.Assembly GetRBFAssembly {  get { return System.Reflection.Assembly.GetExecutingAssembly();} }
			}

		} // nsAL81G_LG
	} // nsHardware
} // norriRix
