/*
 * Stateless helpers used by the acquisition API. They average blocks of acquired results,
 * optionally aligned on the first follower's time of flight, and convert waveforms between byte,
 * sbyte and little-endian short arrays. They also apply an 8-bit FIR filter and run a software
 * peak-detection pass. SWPeakDetect ties the conversions together: it converts or filters each
 * waveform, runs a peak detector over it with a gate tree, and writes the processed samples and
 * per-gate results into the caller's AcqResult.
 */
using System;

namespace nsNorriRix.nsAPI
{
   using nsNorriRix.nsHardware;
	
   /// <summary>
   /// A few function that don't fit anywhere else.  These are used internally.
   /// </summary>
   internal class MiscFunctions
   {
      private MiscFunctions()
      {
      }
 
      /// <summary>
      /// Groups rHW into consecutive blocks of avgNum and averages each block point by point,
      /// giving rHW.Length / avgNum results; leftovers past the last full block are dropped. For
      /// example, 10 results with avgNum 3 average entries 0-2, 3-5 and 6-8. rHW must not be empty,
      /// since rHW[0] is read first. With avgNum below 2 the input array is returned as is.
      /// </summary>
      public static Result[]  AverageResult (Result[] rHW, bool AlignWaveforms,int avgNum)
      {
         nsHardware.AcqParams m_AP = (nsHardware.AcqParams) rHW[0].ap;
         if (avgNum < 2)
            return rHW;
         else
         {
            int NumCAvgAcqs = rHW.Length / avgNum;
            Result[] res = new Result[NumCAvgAcqs];
            Result Res = null;
           
            // Only Signed8Bit and Signed16Bit data are summed; other types leave Total at zero.
            for (int w=0;w<rHW[0].Waveforms.Length;w++)
            {
               bool dataSigned = (rHW[0].Waveforms[w].DataType == Waveform.eDataType.Signed8Bit);    
               bool data16bit = (rHW[0].Waveforms[w].DataType == Waveform.eDataType.Signed16Bit);    
               int WFl = rHW[0].Waveforms[w].NumDataPoints;

               for (int n_res = 0;n_res < NumCAvgAcqs;n_res++)
               {
                  ///// Total added for averaging.
                  int[] Total = new int[WFl];
					
                  // The most negative and most positive shifts seen in the block. They mark the
                  // edge samples that a shifted waveform did not cover.
                  int maxNeg = 0;
				
                  int maxPos = 0;
                  // Number of waveforms actually summed, used as the divisor.
                  int ntotal = 0;
				
                  // Will init on loop
                  int refOffset = -1;
				
                  // Index in rHW of the first acquisition of this block.
                  int offsetN = n_res * avgNum;
                  for (int ntot = 0; ntot < avgNum; ntot++)
                  {
                     int offset = 0;
                     bool ok = true;
                     // With alignment on, an acquisition whose first follower was not found is
                     // skipped. The first one found becomes the reference, and each other is
                     // shifted by the reference TOF minus its own. For example, reference 100 and
                     // own 97 give offset 3, so sample i takes that waveform's sample i - 3.
                     if (AlignWaveforms)
                     {
                        if (!rHW[offsetN + ntot].Followers[0].Found)
                        {
                           ok = false;
                        }
                        else
                        {
                           if (refOffset < 0)
                           {
                              refOffset = offsetN +ntot;
                           }
                           offset = rHW[refOffset].Followers[0].TOF -rHW[offsetN + ntot].Followers[0].TOF;

                           if (offset < maxNeg) maxNeg = offset;
                           if (offset > maxPos) maxPos = offset;
                        }
                     }
                     // If no follower was found anywhere in the block, the last acquisition is
                     // summed unshifted. This keeps ntotal at one or more, so the division below
                     // never divides by zero.
                     if ((ntot == avgNum - 1) && (refOffset < 0))
                     {
                        ok = true;
                     }
                     if (ok)
                     {
                        ntotal++;
                        if (dataSigned)
                        {
                           // The byte array is reinterpreted as sbyte without copying.
                           sbyte [] wf = (sbyte []) (Array) rHW[offsetN + ntot].Waveforms[w].Data;
                           for (int i=0;i<WFl;i++)
                           {
                              int t2 = i - offset;
                              if (t2 >= 0 && t2 < WFl)
                              {
                                 Total[i] += wf[t2]; 
                              }
                           }
                        }
                        if (data16bit)
                        {
                           byte[] wf = (byte []) rHW[offsetN + ntot].Waveforms[w].Data;
                           for (int i=0;i<WFl;i++)
                           {
                              int t2 = i - offset;
                              if (t2 >= 0 && t2 < WFl)
                              {
                                 // Two bytes per sample, low byte first, cast to short to restore
                                 // the sign. For example, 0xFE, 0xFF give -2.
                                 Total[i] += (short) (wf[t2 * 2] + (wf[t2 * 2 + 1] << 8)); 
                              }
                           }
                        }
                     }
                  }
                  // maxNeg becomes a magnitude for the upper edge test. At the lower edge, maxPos
                  // 3 zeroes samples 0 to 2, which a waveform shifted by 3 left uncovered.
                  maxNeg = System.Math.Abs(maxNeg);
                  int size = WFl;
                  // 16-bit results need two bytes per point.
                  if (data16bit)
                     size *= 2;
                  // A new Result is built per block with the first waveform; each waveform copies
                  // the start-from-trigger offset and data type from the first input.
                  if (w == 0)
                     res[n_res] = new Result(rHW[0].ap,size,rHW[0].Followers.Length,rHW[0].Gates.Length,rHW[0].Waveforms.Length);
                  Res = res[n_res];
                  Res.Waveforms[w].WaveformDataStartFromTrigger = 
                     rHW[0].Waveforms[w].WaveformDataStartFromTrigger;
                  Res.Waveforms[w].DataType = rHW[0].Waveforms[w].DataType;
                  for (int i=0;i<WFl;i++)
                  {
                     if (i < maxPos || i >  WFl - maxNeg) 
                     {
                        if (dataSigned)
                        {
                           Res.Waveforms[w].Data[i] = 0;
                        }
                        if (data16bit)
                        {
                           Res.Waveforms[w].Data[i * 2]     = 0;
                           Res.Waveforms[w].Data[i * 2 + 1] = 0;
                        }
                     }
                     else
                     {
                        if (dataSigned)
                        {
                           // Integer division truncates toward zero, so a total of -7 over 2
                           // waveforms gives -3. The byte cast keeps the two's-complement low
                           // byte, so the value reads back correctly as sbyte.
                           Res.Waveforms[w].Data[i] = (byte) (Total[i] / ntotal);
                        }
                        if (data16bit)
                        {
                           // Written low byte first, the inverse of the read above.
                           short t = (short) (Total[i] / ntotal);
                           Res.Waveforms[w].Data[i * 2]      = (byte) (t & 0xFF);
                           Res.Waveforms[w].Data[i * 2 + 1]  = (byte) (t >> 8);
                        }
                     }
                  }
               }
            }
            return res;
         }
      }

      /// <summary>
      /// Reads a byte as two's complement: 200 gives -56, and 127 stays 127.
      /// </summary>
      public static int ConvByte(byte b)
      {
         if (b >= 128)
         {
            return(-1 * (256 - (int) b));
         }
         else
         {
            return b;
         }
      }

      /// <summary>
      /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. The result is then
      /// clamped to -128..127, so 300.2 gives 127.
      /// </summary>
      public static sbyte RoundAndSaturateByte(double x)
      {
         sbyte res;

         double dF = System.Math.Round(x);

         if (dF > 127)
            res = 127;
         else if (dF < -128)
            res = -128;
         else
            res = (sbyte) dF;
         return res;
      }

      /// <summary>
      /// Same array seen as sbyte with no copy, so writes through either reference show in both.
      /// </summary>
      public static sbyte [] ConvertWFToSByte(byte[] wf)
      {
         sbyte [] asb = ((sbyte [])(Array)(wf));
         return asb;
      }

      /// <summary>
      /// Same array seen as byte with no copy.
      /// </summary>
      public static byte[] ConvertWFToByte(sbyte [] wf)
      {
         byte[] asb = ((byte[])(Array)(wf));
         return asb;
      }



      /// <summary>
      /// Combines byte pairs low byte first, so 0x34, 0x12 give 0x1234. An odd trailing byte is
      /// ignored.
      /// </summary>
      public static short[] ConvertByteAToShortA(byte[] wf)
      {
         int len = wf.Length/2;
         short[] ret = new short[len];
         for (int i=0; i<len; i++)
         {
            ret[i] = (short) (wf[i * 2] + (wf[i * 2 + 1] << 8));
         }

         return ret;
      }

      /// <summary>
      /// Splits each short into its low then high byte, the inverse of ConvertByteAToShortA.
      /// </summary>
      public static byte[] ConvertShortAToByteA(short[] wf)
      {
         int len = wf.Length * 2;
         byte[] ret = new byte[len];
         for (int i=0; i<wf.Length; i++)
         {
            ret[i * 2] =     (byte) (wf[i] & 0xFF);
            ret[i * 2 + 1] = (byte) (wf[i] >> 8);
         }

         return ret;
      }
	  

      /// <summary>
      /// Causal FIR over signed 8-bit samples. Output m sums h[k] times sample m + k - (ntaps - 1),
      /// so the last tap weights the current sample and samples before index 0 count as zero. For
      /// example, with h = {0.5, 0.5}, output 3 is the mean of samples 2 and 3, rounded and
      /// saturated to sbyte.
      /// </summary>
      public static sbyte [] ApplyFIRFilter8(byte[] wf, double[] h)
      {
         int      ntaps   = h.Length;
         int      Length  = wf.Length;
         sbyte [] newData = new sbyte[Length];
    
         for (int m = 0; m < Length; m++)
         {   
            double sum = 0;
            for (int k = 0; k < ntaps; k++)
            {
               int rawdataindex = m + k - (ntaps - 1);
               if (rawdataindex >= 0)
                  sum += (sbyte) wf[rawdataindex] * (h[k]);
            }
            newData[m] = RoundAndSaturateByte(sum);
         }

         return newData;
      }

      public static short[] ApplyFIRFilter16(byte[] wf, double[] h)
      {
         int      ntaps   = h.Length;
         short [] data    = ConvertByteAToShortA(wf);
         short [] newData = new short[data.Length];

         for (int m = 0; m < data.Length; m++)
         {   
            double sum = 0;
            for (int k = 0; k < ntaps; k++)
            {
               int rawdataindex = m + k - (ntaps - 1);
               if (rawdataindex >= 0)
                  sum += data[rawdataindex] * (h[k]);
            }
            newData[m] = (short) System.Math.Max(short.MinValue, System.Math.Min(short.MaxValue, System.Math.Round(sum)));
         }

         return newData;
      }

      #region SW Peak Detect
      /// <summary>
      /// Runs over each waveform of rHW: it picks an 8- or 16-bit detector and parameters,
      /// optionally FIR-filters the samples, and runs the detector against SWGateTree. It then
      /// stores the processed samples in r.Waveforms[w] and appends a GateResultElement for each
      /// result whose gate lies on channel w. gAdded runs across all waveforms, and r.GateResults,
      /// when null, is sized from the first waveform's result count. r is updated in place and also
      /// returned.
      /// </summary>
      public static AcqResult SWPeakDetect(Result rHW, AcqParams m_AP, GateNode SWGateTree, ref AcqResult r)
      {
         int gAdded = 0;
         for (int w=0;w<rHW.Waveforms.Length;w++)
         {
            // Here dataSigned is true only for Signed16Bit data, and it selects the 16-bit path
            // throughout.
            bool dataSigned = (rHW.Waveforms[w].DataType == Waveform.eDataType.Signed16Bit);    

            PeakDetectorBase pd;
            PDWFParam wfp;
            if (!dataSigned)
            {
               pd = new PeakDetector8();
               wfp = new PDWFParam(m_AP.SampleRate, m_AP.ChanParams[w].InputRange, m_AP.WaveformStart, m_AP.AcqStart, 8);    
            }
            else
            {
               pd = new PeakDetector16();
               wfp = new PDWFParam(m_AP.SampleRate, m_AP.ChanParams[w].InputRange, m_AP.WaveformStart, m_AP.AcqStart, 16);
            }
            PDWaveForm wf;
            if (m_AP.ApplyWaveFormFIRFilter)
            {
               if (!dataSigned)
               {
                  wf = new PDWaveForm(ApplyFIRFilter8(rHW.Waveforms[w].Data, m_AP.WaveFormFIRFilter) , wfp);
               }
               else
               {
                  wf = new PDWaveForm(ApplyFIRFilter16(rHW.Waveforms[w].Data, m_AP.WaveFormFIRFilter), wfp);
               }
            }
            else
            {
               if (!dataSigned)
               {
                  wf = new PDWaveForm(ConvertWFToSByte(rHW.Waveforms[w].Data), wfp);
               }
               else
               {
                  wf = new PDWaveForm(ConvertByteAToShortA(rHW.Waveforms[w].Data), wfp);
               }
            }
            pd.GateTree = SWGateTree;
            pd.WaveFormToProcess = wf;
				
            PeakDetectorResults[] PeakRes = pd.Results;
            if (r.Waveforms == null)
            {
               r.Waveforms = new Waveform[rHW.Waveforms.Length];
            }

            r.Waveforms[w] = new Waveform();
            r.Waveforms[w].DataType = rHW.Waveforms[w].DataType;
            r.Waveforms[w].WaveformDataStartFromTrigger = rHW.Waveforms[w].WaveformDataStartFromTrigger;
            // The stored data is the filtered or converted samples, turned back into a byte array.
            if (!dataSigned)
            {
               r.Waveforms[w].Data = ConvertWFToByte(wf.wfDataByte);	
            }
            else
            {
               r.Waveforms[w].Data = ConvertShortAToByteA(wf.wfDataShort);	
            }

            if (r.GateResults == null)
            {
               r.GateResults = new GateResultElement[PeakRes.Length];
            }
            // Acquisition start in samples, added to every time below. For example, 2 µs at 100
            // MHz gives 200.
            int AcqStartOffset = (int) (m_AP.AcqStart.us * m_AP.SampleRate.MHz);
            for (int i = 0; i < PeakRes.Length; i++)
            {
               GateResultElement gre = new GateResultElement("ABS");
               gre.Name = PeakRes[i].GateID;
               gre.Length = PeakRes[i].Length;
               gre.Threshold = PeakRes[i].Thresh;

               // The gate is looked up by result id in m_AP.GateTree, not SWGateTree. Results
               // whose gate is on another channel are skipped for this waveform.
               GateNode g = m_AP.GateTree.Gate(PeakRes[i].GateID);
               if (g.Channel == w)
               {
                  if (g.Children.Length > 0) // If this gate has children, it must be a follower gate.
                  {
                     gre.Follower = true;
                     gre.Start    = PeakRes[i].Start;
                     // A follower records only the edge its mode picks: rising gives TRE and REF,
                     // anything else gives TFE and FEF.
                     if (g.Mode == eEdgeMode.Rising)
                     {
                        gre.TRE = PeakRes[i].Start + PeakRes[i].TRE + AcqStartOffset;  
                        gre.REF = PeakRes[i].PosEdgeFound;
                     }
                     else
                     {
                        gre.TFE = PeakRes[i].Start + PeakRes[i].TFE + AcqStartOffset;  
                        gre.FEF = PeakRes[i].NegEdgeFound;
                     }
                  }
                  else
                  {
                     // A plain gate records its channel, parent, peak amplitudes, found flags and
                     // all four times, each offset by the result's Start and AcqStartOffset.
                     gre.Follower = false;
                     gre.Channel  = g.Channel;
                     gre.Parent   = m_AP.GateTree.Parent(PeakRes[i].GateID);
                     gre.Start    = PeakRes[i].Start;
                     gre.PPA      = PeakRes[i].PPA;
                     gre.PPF      = PeakRes[i].PosPeakFound;
                     gre.NPA      = PeakRes[i].NPA;
                     gre.NPF      = PeakRes[i].NegPeakFound;
                     gre.REF      = PeakRes[i].PosEdgeFound;
                     gre.FEF      = PeakRes[i].NegEdgeFound;
                     gre.TFE      = PeakRes[i].Start + PeakRes[i].TFE + AcqStartOffset;  
                     gre.TNP      = PeakRes[i].Start + PeakRes[i].TNP + AcqStartOffset;  
                     gre.TPP      = PeakRes[i].Start + PeakRes[i].TPP + AcqStartOffset;  
                     gre.TRE      = PeakRes[i].Start + PeakRes[i].TRE + AcqStartOffset;  
                  }
                  r.GateResults[gAdded] = gre;
                  gAdded++;
               }
            }
         }
         return r;
      } 
      #endregion
   }
}
