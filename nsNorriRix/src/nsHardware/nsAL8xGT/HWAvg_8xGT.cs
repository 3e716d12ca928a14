namespace nsNorriRix
{
    namespace nsHardware
    {
        namespace nsAL8xGT
        {
            public class HWAvg_8xGT
            {
                protected HardwarePeakDetectorResults[] hpf;

                protected AcqParams_AL8xGT ap = null;

                private int rawBufferSize = 0;
                private byte[] rawBuffer = null;

                public HWAvg_8xGT(AcqParams_AL8xGT ap)
                {
                    this.ap = ap;
                }

                ~HWAvg_8xGT()
                {
                    ap = null;
                    rawBuffer = null;
                    rawBufferSize = 0;
                }

                public AcqParams_AL8xGT AP
                {
                    get { return ap; }
                }

                /**** 
                * Note:  This version of HW averaging will not make changes to the resultSet for hardware peak detection or follower results.
                * The time of occurence (TOF) is not altered.  The occurence of a detection is always in the first HW avg'ed result.
                * AP information is available form the results header
                * ap: the acquisition parameters used for the acquisition
                ************************/
                public unsafe void doHWAveraging(void* inData, void* outData, int numTriggers)
                {
                    sbyte* data = (sbyte*)inData;
                    sbyte* avgBuf = (sbyte*)outData;
                    int numAveragedResults = numTriggers / ap.NumberOfResultsToHWAverage;
                    for (int numRes = 0; numRes < numAveragedResults; numRes++)
                    {
                        int startIndex = (ap.isDMAWaveformLength + ap.isDMAResultSize) * numRes;
                        // these offsets are applied to the result data
                        int numSamplesOffset = startIndex + ap.isDMAWaveformLength;
                        int dmaInfoEndOffset = numSamplesOffset + 4;
                        int resultOffset = dmaInfoEndOffset;

                        if (ap.Processing.Enable)
                        {
                            if (ap.isExtendedFormat)
                            {
                                resultOffset = dmaInfoEndOffset + 12;
                            }
                        }
                        //Averaging ===============================================================
                        // only average as far as the waveform length
                        for (int sample = 0; sample < ap.isDMAWaveformLength; sample++)
                        {
                            int tmp = 0;
                            int startTrig = numRes * ap.NumberOfResultsToHWAverage;
                            for (int curTrigger = startTrig; curTrigger < startTrig + ap.NumberOfResultsToHWAverage; curTrigger++)
                            {
                                tmp += data[(ap.isDMAWaveformLength + ap.isDMAResultSize) * curTrigger + sample];
                            }
                            avgBuf[startIndex + sample] = (sbyte)(tmp / ap.NumberOfResultsToHWAverage);
                        }
                        // Copy the header info to the new buffer
                        avgBuf[numSamplesOffset + 3] = (sbyte)'A';
                        avgBuf[numSamplesOffset + 2] = (sbyte)'D';
                        avgBuf[numSamplesOffset + 1] = (sbyte)0x7B;
                        avgBuf[numSamplesOffset + 0] = 0;

                        if (ap.Processing.Enable)
                        {
                            if (ap.isExtendedFormat)
                            {
                                // the extended header file of the HW processing is always a copy of raw data from the board
                                for (int i = 0; i < 12; i++)
                                {
                                    avgBuf[dmaInfoEndOffset + i] = data[(ap.isDMAWaveformLength + ap.isDMAResultSize) * numRes * ap.NumberOfResultsToHWAverage + ap.isDMAWaveformLength + 4 + i];
                                }
                            }
                        }
                        int sizeOfResultData;
                        doHWPeakDetection(&avgBuf[startIndex], resultOffset - startIndex, out sizeOfResultData);
                    }
                }

                protected virtual  unsafe void doHWPeakDetection(sbyte* data, int resultOffset, out int sizeOfResult)
                {
                    if ((ap != null) && ap.Processing.Enable)
                    {
                        ProcessingSetup pSetup = ap.Processing;
                        // resultOffset starts at the offset of the first rasised edge, we need to KNOW how big the original waveform + extended info is!
                        // WfmPt1's data array will be after this result.  
                        // if we are not doing HW avg, we can trash the waveform if we have do do HW peak detection.  We will have calculated the correct 
                        // location for the resut offset to start putting the hwpd results
                        // we are going to need to know the shot number, the wfm length, and if we are doing the extended header info to get the corret 
                        // value for resultOffset.  it is the shot number and wfm len we used to calculate startIndex in doHWAveraging

                        //Follower idx ====================
                        // doHWPeakDetection has to account for the reference in the followers.  Once we do follower idx, we have an absolute edge detect,
                        // which all other gates are positioning them selves off of so we have to add back in the start time for fsf2 and fsf4 if 
                        // they are referencing fsf1 and fsf3
                        hpf = new HardwarePeakDetectorResults[4];
                        byte numChannels = (byte)ap.numChannels;
                        for (int followerCnt = 0; followerCnt < 4; followerCnt++)
                        {
                            hpf[followerCnt] = new HardwarePeakDetectorResults(pSetup.Followers[followerCnt]);
                            uint* followerResult = (uint*)&data[resultOffset + 4 * followerCnt];
                            *followerResult = (uint)0;

                            if (hpf[followerCnt].Enabled == true)
                            {
                                int c = (ap.numChannels <= 1 ? 0 : hpf[followerCnt].Channel);

                                int offset = ((followerCnt == 1 || followerCnt == 3) && hpf[followerCnt].FollowerReference == 0 ? hpf[followerCnt - 1].TOF + hpf[followerCnt].Start : hpf[followerCnt].Start);
                                if (offset + hpf[followerCnt].Length < ap.WaveformLength)       // Don't use the last sample of waveform
                                {
                                    for (int idx = offset; idx < offset + hpf[followerCnt].Length; idx++)
                                    {
                                        sbyte sample = data[idx * numChannels + c];   // [1] timeOffset--Time at which max amp found

                                        //Positive edge detect ============
                                        if (!hpf[followerCnt].PosEdgeFound)
                                        {
                                            if (sample > hpf[followerCnt].Thresh)
                                            {
                                                if (idx > offset)
                                                {
                                                    if (!(data[idx * numChannels + c - numChannels] > hpf[followerCnt].Thresh))
                                                    {
                                                        hpf[followerCnt].PosEdgeFound = true;
                                                        hpf[followerCnt].TRE = idx;
                                                    }
                                                }
                                            }
                                        }
                                        //Negative edge detect ==============
                                        if (!hpf[followerCnt].NegEdgeFound)
                                        {
                                            if (sample < hpf[followerCnt].Thresh)
                                            {
                                                if (idx > offset)
                                                {
                                                    if (!(data[idx * numChannels + c - numChannels] < hpf[followerCnt].Thresh))
                                                    {
                                                        hpf[followerCnt].NegEdgeFound = true;
                                                        hpf[followerCnt].TFE = idx;
                                                    }
                                                }
                                            }
                                        } // end of if (!hpf[followerCnt].NegEdgeFound)
                                    } // End for(int idx=offset...

                                    if (hpf[followerCnt].PosThresCross)
                                    {
                                        hpf[followerCnt].NegEdgeFound = false;

                                        if (hpf[followerCnt].PosEdgeFound)
                                        {
                                            *(followerResult) = (uint)(hpf[followerCnt].TRE | 1 << 31);
                                        }
                                    }
                                    else if (!hpf[followerCnt].PosThresCross)
                                    {
                                        hpf[followerCnt].PosEdgeFound = false;

                                        if (hpf[followerCnt].NegEdgeFound)
                                        {
                                            *(followerResult) = (uint)(hpf[followerCnt].TFE | 1 << 31);
                                        }
                                    }
                                } // end if(start + hpf...
                            } // end if(enable...
                        } // end for(int followerCnt...

                        int pkDetIndex = resultOffset + 16;

                        for (int pkDetCnt = 0; pkDetCnt < pSetup.PeakDetectors.Length; pkDetCnt++)
                        {
                            PeakDetectorSetup pd = pSetup.PeakDetectors[pkDetCnt];
                            int numGates = pd.NumberOfEnabledGates;
                            HardwarePeakDetectorResults[] hpd = new HardwarePeakDetectorResults[numGates];
                            int curFollCount = 0;
                            int prevGateLen = 0;
                            for (int gateCnt = 0; gateCnt < pd.NumberOfEnabledGates; gateCnt++)
                            {
                                hpd[gateCnt] = new HardwarePeakDetectorResults(pd, pd.Gates[gateCnt]);

                                int c = (ap.numChannels <= 1 ? 0 : hpd[gateCnt].Channel);
                                // IMPORTANT: TNP, TPP, TRE, and TFE are now the byte offsets of the edge of each waveform.  They are not relative
                                // to the gate start.  We need to remove the gates reference start in the hardware results since there is no DMA length info
                                // this should be of the form TNP = hpd[gateCnt].TNP - offset

                                uint* indivPkDetRes = (uint*)&data[pkDetIndex];
                                *indivPkDetRes = (uint)0;
                                *(indivPkDetRes + 1) = (uint)0;
                                *(indivPkDetRes + 2) = (uint)0;
                                *(indivPkDetRes + 3) = (uint)0;
                                *(indivPkDetRes + 4) = (uint)0;

                                int offset = 0;

                                bool GateWillBeValid = true;
                                if (gateCnt == 0)
                                {
                                    switch (hpd[gateCnt].GateReference)
                                    {
                                        case nsHardware.eReference.FSF1:
                                            offset = hpf[0].TOF + hpd[gateCnt].Start - pSetup.NegativeOffsetDelay;
                                            if (!hpf[0].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF2:
                                            offset = (!hpf[1].FollowerCrossingFound && hpf[1].FollowerReference == 0 ? hpf[0].TOF + hpf[1].Start + hpd[gateCnt].Start 
                                                : hpf[1].TOF + hpd[gateCnt].Start) - pSetup.NegativeOffsetDelay;
                                            if (!hpf[1].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF3:
                                            offset = hpf[2].TOF + hpd[gateCnt].Start - pSetup.NegativeOffsetDelay;
                                            if (!hpf[2].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF4:
                                            offset = (!hpf[3].FollowerCrossingFound && hpf[3].FollowerReference == 0 ? hpf[2].TOF + hpf[3].Start + hpd[gateCnt].Start
                                                : hpf[3].TOF + hpd[gateCnt].Start) - pSetup.NegativeOffsetDelay;
                                            if (!hpf[3].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        default:
                                        case nsHardware.eReference.Absolute:
                                            offset = hpd[gateCnt].Start;
                                            break;
                                    }
                                }
                                else
                                {
                                    offset = prevGateLen + curFollCount + hpd[gateCnt].Start;
                                    switch (hpd[gateCnt].GateReference)
                                    {
                                        case nsHardware.eReference.FSF1:
                                            if (!hpf[0].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF2:
                                            if (!hpf[1].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF3:
                                            if (!hpf[2].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                        case nsHardware.eReference.FSF4:
                                            if (!hpf[3].FollowerCrossingFound)
                                                GateWillBeValid = false;
                                            break;
                                    }
                                }
                                curFollCount = offset;
                                prevGateLen = hpd[gateCnt].Length;
                                hpd[gateCnt].PosPeak = (short)hpd[gateCnt].Thresh;
                                hpd[gateCnt].PPA = (short)hpd[gateCnt].Thresh;
                                hpd[gateCnt].NegPeak = (short)-hpd[gateCnt].Thresh;
                                hpd[gateCnt].NPA = (short)-hpd[gateCnt].Thresh;
                                if (GateWillBeValid)
                                {
                                    if (offset + hpd[gateCnt].Length < ap.WaveformLength)
                                    {
                                        for (int idx = offset; idx < offset + hpd[gateCnt].Length; idx++)
                                        {
                                            sbyte sample = data[idx * numChannels + c];// [1] timeOffset--Time at which max amp found

                                            //Positive edge detect ============================
                                            if (sample > hpd[gateCnt].PosPeak && sample > hpd[gateCnt].Thresh)
                                            {
                                                hpd[gateCnt].PosPeakFound = true;
                                                hpd[gateCnt].PPA = sample;
                                                hpd[gateCnt].PosPeak = sample;
                                                hpd[gateCnt].TPP = idx;
                                            }
                                            //Negative edge detect ============================
                                            if (sample < hpd[gateCnt].NegPeak && sample < -hpd[gateCnt].Thresh)
                                            {
                                                hpd[gateCnt].NegPeakFound = true;
                                                hpd[gateCnt].NPA = sample;
                                                hpd[gateCnt].NegPeak = sample;
                                                hpd[gateCnt].TNP = idx;
                                            }
                                            //Positive edge detect ============
                                            if (!hpd[gateCnt].PosEdgeFound)
                                            {
                                                if (sample > hpd[gateCnt].Thresh)
                                                {
                                                    if (idx > offset)
                                                    {
                                                        if (!(data[idx * numChannels + c - numChannels] > hpd[gateCnt].Thresh))
                                                        {
                                                            hpd[gateCnt].PosEdgeFound = true;
                                                            hpd[gateCnt].TRE = idx;
                                                        }
                                                    }
                                                }
                                            }
                                            //Negative edge detect ==============
                                            if (!hpd[gateCnt].NegEdgeFound)
                                            {
                                                if (sample < hpd[gateCnt].Thresh)
                                                {
                                                    if (idx > offset)
                                                    {
                                                        if (!(data[idx * numChannels + c - numChannels] < hpd[gateCnt].Thresh))
                                                        {
                                                            hpd[gateCnt].NegEdgeFound = true;
                                                            hpd[gateCnt].TFE = idx;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // if the peaks are not the same as the threshold, negpeak will be negative
                                        *(indivPkDetRes+0) = (uint)(((uint)hpd[gateCnt].PPA) << 24 & 0xFFFF0000 | ((uint)hpd[gateCnt].NPA) << 8 & 0x0000FFFF);
                                        if (hpd[gateCnt].PosPeakFound) *(indivPkDetRes + 1) = (uint)(hpd[gateCnt].TPP | 1 << 31);
                                        if (hpd[gateCnt].NegPeakFound) *(indivPkDetRes + 2) = (uint)(hpd[gateCnt].TNP | 1 << 31);
                                        if (hpd[gateCnt].PosEdgeFound) *(indivPkDetRes + 3) = (uint)(hpd[gateCnt].TRE | 1 << 31);
                                        if (hpd[gateCnt].NegEdgeFound) *(indivPkDetRes + 4) = (uint)(hpd[gateCnt].TFE | 1 << 31);
                                    } // if(offset + hpd.Length < NumSamples)
                                } // if (GateWillBeValid...)
                                pkDetIndex += sizeof(uint) * 5; // look at the next five values in data, which will be the next hpd data
                            } // for(int gateCnt...
                        } // for (int pkDetCnt...

                        sizeOfResult = pkDetIndex;
                    }
                    else
                    {
                        sizeOfResult = 0;
                    }
                }

                private int CalcDMASize(AcqParams_AL8xGT ap, int numTriggers)
                {
                    int waveformLen = (ap.isDMAWaveformLength + ap.isDMAResultSize);
                    int bytes = waveformLen * numTriggers;
                    return bytes;
                }


                public byte[] getHWAvgBuffer(int size)
                {
                    if (rawBuffer == null || rawBufferSize < size)
                    {
                        rawBuffer = new byte[size];
                        rawBufferSize = size;
                    }
                    return rawBuffer;
                }
            }

        }
    }
}
