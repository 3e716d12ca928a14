using System;
using System.Threading;

namespace nsNorriRix.nsHardware.nsAL8xGT
{
    public class Calibration_8xGT
    {
        #region Constants

        /// <summary>
        /// Frequency of the calibration point
        /// The generated sine isn't perfect at this timebase,
        /// so we do a complex average using a perfect sine
        /// </summary>
        const double CALIBRATION_FREQ = (double)60;

        const int NUMBEROFPOINTS = 2000;

        const int CALIBRATIONPOINTS = 5000;


        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Sampling rate of the digitizer
        /// </summary>
        double SamplingRate;

        /// <summary>
        /// Digitizer performing the calibration
        /// </summary>
        protected AL8xGT board;

        // These values are stored during a calibration and restored when it
        // is done.  This is so that when we change some obscure setting in
        // calibration mode, it doesn't stick once the app restarts
        private Byte InterleaveW, GainA, GainB, calibratestatus, TriggerPositioning;

        /// <summary>
        /// Integrated value of a Sine wave.  
        /// </summary>
        double[] sines;

        /// <summary>
        /// Integrated value of a cosine wave
        /// </summary>
        double[] cosines;

        /// <summary>
        /// The function used to measure any quantitity associated with a given set of DAC values
        /// </summary>
        DelMeasure Measure;

        public delegate void DelMeasure(out double resultA, out double resultB, int length);

        #endregion Private Fields



        /// <summary>
        /// Constructs a new calibration engine for the specified instrument
        /// </summary>
        /// <param name="board"></param>
        public Calibration_8xGT(AL8xGT board)
        {
            this.board = board;
            SamplingRate = board.Constants.SamplingRate;
        }

        /// <summary>
        /// Sets up an acquisiton as a baseline for calibration
        /// All settings are restored at the end of a collection
        /// </summary>
        /// <param name="length">Length of the acquisition</param>
        /// <param name="calibrate">Whether the board is in calibration mode</param>
        /// <remarks>Interleave, Calibration Mode and Gains are saved</remarks>
        protected void SetupAcquisition(int length, bool calibrate)
        {
            // Initialize the board into a well-known state
            board.hardware.FPGA.AENABLE = 0;
            board.hardware.FPGA.GENABLE = 0;
            board.hardware.FPGA.GENCLR = 1;
            board.hardware.FPGA.GENCLR = 0;
            board.hardware.FPGA.FIFOCLR = 1;
            board.hardware.FPGA.FIFOCLR = 0;
            board.hardware.FPGA.PDENABLE = 1;
            board.hardware.FPGA.FOVERRUN = 1;
            board.hardware.FPGA.AOFOVERFLOW = 1;
            board.hardware.FPGA.TRIGCNT = 0;

            // Set a buch of FPGA Registers to calibration mode
            InterleaveW = board.hardware.FPGA.INTERLEAVEW;  // Get the current value of interleave
            board.hardware.FPGA.INTERLEAVEW = 0;

            GainA = board.hardware.FPGA.AGAIN;
            GainB = board.hardware.FPGA.BGAIN;

            if (true == calibrate)
            {
                board.hardware.FPGA.AGAIN = 0;
                board.hardware.FPGA.BGAIN = 0;
            }
            
            calibratestatus = board.hardware.FPGA.CALIBRATE;
            board.hardware.FPGA.CALIBRATE = calibrate == true ? (byte)1 : (byte)0;

            TriggerPositioning = board.hardware.FPGA.NOTRIGPOS;
            board.hardware.FPGA.NOTRIGPOS = 1;

            // Ignore the interpolator: it messes data up in raw mode
            board.hardware.FPGA.INTPMODE = 0;

            // Setup the watchdog
            board.hardware.FPGA.WDGOFF = 0;
            board.hardware.FPGA.WDGLEN = (uint)(length + 4);
            board.hardware.FPGA.WDGNA = 0;

            // Configure acquisition parameters
            board.hardware.FPGA.ACQLEN = (UInt32)(length + 4);  // Set acqlen high so we can just ignore WDGOFF interrupts
            board.hardware.FPGA.CACQLEN = (UInt32)((length + 4) / 1024 + 2);  // Set cacqlen to generate WDGNA interrupts, whihc we ignore

            board.hardware.FPGA.MAXDMATFERCNT = (length +4) /2;
            board.hardware.FPGA.NUMWF = 2;   // This is super-important.  It keeps shot from just dropping out before it starts

            // Make sure a bunch of unused features are turned off
            board.hardware.FPGA.FPOSTDELAY = 0;
            board.hardware.FPGA.SAMPLERATE = 0;
            board.hardware.FPGA.WDEC = 0;
            board.hardware.FPGA.PRETRIGGER = 0;
            board.hardware.FPGA.TRIGSRC = 0;
            board.hardware.FPGA.BNCOUT = 0;
            board.hardware.FPGA.BNCOUTPUT = 0;
            board.hardware.FPGA.SMCOUT = 0;

            // Time out the FPGA
            board.hardware.FPGA.TIMER = 500000;
            while (board.hardware.FPGA.TIMER > 0) ;

            // Wait until settings on the board take effect (sequence doesn't seem to matter)
            board.hardware.dacs.WaitForDACSettle();
        }

        /// <summary>
        /// Collects a single waveform
        /// </summary>
        /// <param name="wf0">Buffer to receive records for channel 0</param>
        /// <param name="wf1">Buffer to receive records for channel 1</param>
        /// <param name="length">Length of the acquisition</param>
        /// <param name="calibrate">Whether the board is in calibration mode</param>
        protected void CollectWaveform(out sbyte[] wf0, out sbyte[] wf1, int length, bool calibrate)
        {
            // Prime the board
            SetupAcquisition(length, calibrate);

            // Enable the engines
            board.hardware.FPGA.GENABLE = 1;
            board.hardware.FPGA.AENABLE = 1;

            // Starting acquisition is not quite synchronous, so we must delay to let this take effect
            TimeSpan t = new TimeSpan(50);
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed < t) ;
            
            // Fire the trigger and start an acquisition
            board.hardware.FPGA.SWTRIG = 1;

            // Now read the data back
            wf0 = new sbyte[length];
            wf1 = new sbyte[length];
            
            int i = 0;
            while (i < length)
            {
                board.hardware.FPGA.TIMER = 500000; // Hack!!  Wait for the data to arrive 
                while (board.hardware.FPGA.AOFEMPTY == (UInt32)1)
                    if (board.hardware.FPGA.TIMER < 0)
                        throw new exHardware("<Calibration_8XG> Timeout waiting for Data");

                UInt32 data = board.hardware.FPGA.DATA;
                wf0[i] = (sbyte)(data & 0xff);
                wf1[i] = (sbyte)((data & 0xff00) >> 8 );
                wf0[i + 1] = (sbyte)((data & 0xff0000) >> 16);
                wf1[i + 1] = (sbyte)((data & 0xff000000) >> 24);
                i += 2;
            }

            UInt32 dummy;
            int i1 = 0;
            int i2 = 0;
            // Hack: Empty the data fifo so we don't get an overflow on the next 
            // acquisition
            while (board.hardware.FPGA.AOFEMPTY == (UInt32)0)
            {
                dummy = board.hardware.FPGA.DATA;
                i1++;
                if ((dummy & (UInt32)(0xffff00)) == (UInt32)(0x444d00))
                    i2++;
            }


            // Disable the engines
            board.hardware.FPGA.GENABLE = 0;
            board.hardware.FPGA.AENABLE = 0;

            // Restore the values we may have overwritten
            board.hardware.FPGA.INTERLEAVEW = InterleaveW;

            board.hardware.FPGA.AGAIN = GainA;
            board.hardware.FPGA.BGAIN = GainB;
            board.hardware.FPGA.CALIBRATE = calibratestatus;

            board.hardware.FPGA.NOTRIGPOS = TriggerPositioning;
        }

        /// <summary>
        /// Merges 2 sbyte waveforms covering 2 channels into a single 
        /// interleaved channel covering the sbyte stream
        /// </summary>
        /// <param name="wf">The merged output waveform</param>
        /// <param name="wf0">Channel 0</param>
        /// <param name="wf1">Channel 1</param>
        protected void MergeWaveform(out sbyte[] wf, sbyte[] wf0, sbyte[] wf1)
        {
            wf = new sbyte[wf0.Length * 2];
            int i = 0;
            int j = 0;
            while (j < wf0.Length)
            {
                wf[i++] = wf0[j];
                wf[i++] = wf1[j++];
            }
        }

        /// <summary>
        /// Measures the instantaneous phase difference between 2 sampled inputs wf0 and wf1
        /// </summary>
        /// <param name="wf0"></param>
        /// <param name="wf1"></param>
        /// <returns>The phase delta in degrees</returns>
        protected double MeasurePhase(sbyte[] wf0, sbyte[] wf1)
        {
            double refsig = SamplingRate / (2.0 * CALIBRATION_FREQ);

            double tempA = 0, tempB = 0, tempC = 0, tempD = 0;

            if (wf0.Length != wf1.Length)
            {
                throw new exHardware(
                    "<Calibration_8XG> Waveform Lenghts must be the same length");
            }

            for (int j = 0; j < wf0.Length; j++)
            {
                // integrate the waveform against sine and cosine
                tempA += (Math.Cos((double)j * 2.0 * Math.PI / refsig)) * wf0[j];
                tempB += (Math.Sin((double)j * 2.0 * Math.PI / refsig)) * wf0[j];
                tempC += (Math.Cos((double)j * 2.0 * Math.PI / refsig)) * wf1[j];
                tempD += (Math.Sin((double)j * 2.0 * Math.PI / refsig)) * wf1[j];
            }

            // Normalize the integrated values
            tempA = 2.0*tempA / (wf0.Length * 127);
            tempB = 2.0*tempB / (wf0.Length * 127);
            tempC = 2.0*tempC / (wf1.Length * 127);
            tempD = 2.0*tempD / (wf1.Length * 127);

            double CdotC = tempA * tempC + tempB * tempD;
            double CdotS = tempB * tempC - tempA * tempD;

            double PhaseDelta = Math.Atan2(CdotS, CdotC) * refsig / (2.0 * Math.PI);

            return PhaseDelta;
        }

        /// <summary>
        /// Collect a waveform and return the average
        /// </summary>
        /// <param name="baselineA"></param>
        /// <param name="baselineB"></param>
        /// <param name="length">Length of the acquisiton</param>
        protected void GetBaseLine(out double baselineA, out double baselineB, int length)
        {
            sbyte[] wf0, wf1;
            CollectWaveform(out wf0, out wf1, length, false);

            long totalA = 0;
            long totalB = 0;
            for (int i = 0; i < length; i++)
            {
                totalA += wf0[i];
                totalB += wf1[i];
            }

            baselineA = ((double)totalA) / ((double)length);
            baselineB = ((double)totalB) / ((double)length);
        }

        /// <summary>
        /// Determines the frequency fo a waveform by detecting the average interval between
        /// zero crossings
        /// </summary>
        /// <param name="wf">The wavefrom to measure</param>
        /// <param name="Length">Length of the waveform</param>
        /// <returns>frequency Hz</returns>
        private double MeasureFrequency(sbyte[] wf, int Length)
        {
            int i, start;
            int ctr;
            sbyte sg;

            int zeroend = 0;

            // find starting point on waveform
            i = 0;
            sg = (sbyte)((wf[0] > 0) ? 1 : -1);
            while ((wf[i] == 0) && (i < (Length - 10 - 1)))
            {
                i++;
                sg = (sbyte)((wf[i] > 0) ? 1 : -1);
            }

            // make sure it isn't where periodic trigger kicked in
            // sometimes it keeps shifting
            if (i > 5)
            {
                throw new System.ApplicationException("Error in MeasureFrequency: Bad input signal");
            }

            // skip to next zero crossing
            i += 3;
            while ((i < Length) && (sg * wf[i] > -3))
            {
                i++;
            }
            if (i == Length)
            {
                throw new System.ApplicationException("Error in MeasureFrequency: No zero crossing found");
            }
            start = i;

            // detect crossings stopping at a pair of points at zero or
            // skipping the crossing
            ctr = 0;
            while (i < Length)
            {
                // find next crossing
                i += 10;
                while ((i < Length) && (sg * wf[i] < 3)) i++;

                // crossed positive, look for negative
                i += 10;
                while ((i < Length) && (sg * wf[i] > -3)) i++;

                // if no crossing, we're done
                if (i < Length)
                {
                    zeroend = i;
                    ctr++;
                }
            }
            if (ctr == 0)
            {
                throw new System.ApplicationException("Error in MeasureFrequency: Only one zero crossing found");
            }

            return ((double)(zeroend - start)) / ((double)ctr);
        }

        /// <summary>
        /// Measures the NdT amplitude of a signal
        /// </summary>
        /// <param name="wf"></param>
        /// <returns></returns>
        private double MeasureAmplitude(sbyte[] wf)
        {
            int i;

            double tempsineNdT = 0;
            double tempcosNdT = 0;
            for (i = 0; i < wf.Length; i++)
            {
                tempsineNdT += cosines[i] * wf[i];
                tempcosNdT += sines[i] * wf[i];
            }
            tempsineNdT = 2.0 * tempsineNdT / ((double)wf.Length * 127.5);
            tempcosNdT = 2.0 * tempcosNdT / ((double)wf.Length * 127.5);

            return Math.Sqrt(tempsineNdT * tempsineNdT + tempcosNdT * tempcosNdT);
        }

        /// <summary>
        /// Acquires a waveform using the (initialized) acquisition parameters and 
        /// determines the percusion and sine components of the spectrum at the signal
        /// frequency (2*carrier) and returns the amplitude: sqrt(sine^2 + percusion^2)
        /// This is the magnitude of the NdT component at 60Hz on these digitizers
        /// </summary>
        /// <param name="length">Number of points to collect</param>
        /// <returns>NdT Gain</returns>
        public void GetAmplitudes(out double AmplitudeA, out double AmplitudeB, int Length)
        {
            sbyte[] wf0;
            sbyte[] wf1;
            CollectWaveform(out wf0, out wf1, Length, false);

            AmplitudeA = MeasureAmplitude(wf0);
            AmplitudeB = MeasureAmplitude(wf1);

        }
        #region manage DACs

        public void AdjustGain()
        {
            sines = new double[CALIBRATIONPOINTS];
            cosines = new double[CALIBRATIONPOINTS];


            sbyte[] wf0, wf1, wf;
            CollectWaveform(out wf0, out wf1, CALIBRATIONPOINTS, false);
            MergeWaveform(out wf, wf0, wf1);

            //The wavefrom effectively has double the carrier freq since we interleave
            //two identival waveforms - frequency is really the average time between
            //zero crossings
            double freq = 0.5 * MeasureFrequency(wf, 10000);
            CalculateSineTable(freq, SamplingRate, ref sines, ref cosines);

            board.hardware.dacs["A_FINEGAIN"] = (UInt16)((board.hardware.dacs.MaxValue("A_FINEGAIN") + board.hardware.dacs.MinValue("A_FINEGAIN") + 1) / 2);
            board.hardware.dacs["B_FINEGAIN"] = (UInt16)((board.hardware.dacs.MaxValue("B_FINEGAIN") + board.hardware.dacs.MinValue("B_FINEGAIN") + 1) / 2);
            Measure = new DelMeasure(GetAmplitudes);
            Adjust("A_FINEGAIN", "B_FINEGAIN", 1.0);
        }

        public void AdjustGain(bool IsChannelA)
        {
            sines = new double[CALIBRATIONPOINTS];
            cosines = new double[CALIBRATIONPOINTS];

            sbyte[] wf0, wf1, wf;
            CollectWaveform(out wf0, out wf1, CALIBRATIONPOINTS, false);

            wf = IsChannelA ? wf0 : wf1;
            double freq = MeasureFrequency(wf, CALIBRATIONPOINTS);
            if (freq < 0.1)
                throw new System.ApplicationException("No valid input signal; cannot determine frequency");

            CalculateSineTable(freq, SamplingRate, ref sines, ref cosines);

            string DAC = IsChannelA ? "A_FINEGAIN" : "B_FINEGAIN";
            board.hardware.dacs[DAC] = (UInt16)((board.hardware.dacs.MaxValue(DAC) + board.hardware.dacs.MinValue(DAC) + 1) / 2);
            Measure = new DelMeasure(GetAmplitudes);
            Adjust(DAC, IsChannelA, 1.0);
        }

        /// <summary>
        /// Adjusts a pair of offset DACs to get a given baseline over a given number of samples
        /// </summary>
        /// <param name="A_OffsetDAC">Offset DAC name of channel A</param>
        /// <param name="B_OffsetDAC">Offset DAC name of channel B</param>
        /// <param name="baseline">The value in counts of precent fullscale</param>
        public void AdjustOffsets(string A_OffsetDAC, string B_OffsetDAC, double baseline)
        {
            board.hardware.dacs[A_OffsetDAC] = (UInt16)((board.hardware.dacs.MaxValue(A_OffsetDAC) + board.hardware.dacs.MinValue(A_OffsetDAC) + 1) / 2);
            board.hardware.dacs[B_OffsetDAC] = (UInt16)((board.hardware.dacs.MaxValue(B_OffsetDAC) + board.hardware.dacs.MinValue(B_OffsetDAC) + 1) / 2);
            Measure = new DelMeasure(GetBaseLine);
            Adjust(A_OffsetDAC, B_OffsetDAC, baseline);
        }

        /// <summary>
        /// Adjusts a pair of DACs to produce a given value of the Measure
        /// delgate
        /// </summary>
        /// <param name="A_DAC">DAC name of channel A</param>
        /// <param name="B_DAC">DAC name of channel B</param>
        /// <param name="target">Target value for the Measure delegate</param>
        public void Adjust(string A_DAC, string B_DAC, double target)
        {
            UInt16 A,B, Acheapbstep, Bcheapbstep;
            double A_result, B_result, lastA_result, lastB_result;
            bool A_IsHorrible = true;
            bool B_IsHorrible = true;

            // This is the increment/decrement amout for the DACs
            Acheapbstep = (UInt16)board.hardware.dacs.Resolution(A_DAC);
            Bcheapbstep = (UInt16)board.hardware.dacs.Resolution(B_DAC);

            // Read the current settings of the DAC
            A = board.hardware.dacs[A_DAC];
            B = board.hardware.dacs[B_DAC];

            // Get the inital output of the Measurement function
            Measure(out A_result, out B_result, CALIBRATIONPOINTS);

            // as long as until one finds a DAC adjustment reduces the differnce from target
            // or until we get on the other side of target
            // or until neither DAC goes the right way at any time
            while (A_IsHorrible || B_IsHorrible)
            {

                // Invert the sign if we are moving the cheap step amount
                if (A_IsHorrible)
                {
                    if (A_result > target)
                    {
                        A -= Acheapbstep;
                    }
                    else
                    {
                        A += Acheapbstep;
                    }
                }
                // Invert the sign if we are moving the cheap step amount
                if (B_IsHorrible)
                {
                    if (B_result > target)
                    {
                        B -= Bcheapbstep;
                    }
                    else
                    {
                        B += Bcheapbstep;
                    }
                }

                if (A > board.hardware.dacs.MaxValue(A_DAC) || A < board.hardware.dacs.MinValue(A_DAC))
                {
                    throw new System.ApplicationException("Attempting to set DAC to invalid value");
                }

                if (B > board.hardware.dacs.MaxValue(B_DAC) || B < board.hardware.dacs.MinValue(B_DAC))
                {
                    throw new System.ApplicationException("Error in Measure(): Attempting to set DAC to invalid value");
                }
                lastA_result = A_result;
                lastB_result = B_result;
                board.hardware.dacs[A_DAC] = A;
                board.hardware.dacs[B_DAC] = B;
                board.hardware.dacs.WaitForDACSettle();

                Measure(out A_result, out B_result, CALIBRATIONPOINTS);

                // Check whether we got further from target with our step
                if (A_IsHorrible && ((lastA_result - target) * (A_result - target)) < 0.0)
                {
                    A_IsHorrible = false;
                    // If so, step back to prior result
                    if (Math.Abs(A_result - target) > Math.Abs(lastA_result - target))
                    {
                        if (lastA_result > target)
                        {
                            A += Acheapbstep;
                        }
                        else
                        {
                            A -= Acheapbstep;
                        }
                    }
                }
                if (B_IsHorrible && ((lastB_result - target) * (B_result - target)) < 0.0 )
                {
                        B_IsHorrible = false;
                    // If so, step back to prior result
                    if (Math.Abs(B_result - target) > Math.Abs(lastB_result - target))
                    {
                        if (lastB_result > target)
                        {
                            B += Bcheapbstep;
                        }
                        else
                        {
                            B -= Bcheapbstep;
                        }
                    }
                }
            } // while either result is on the wrong side of target

            // set the final values, which are closest to target 
            board.hardware.dacs[A_DAC] = A;
            board.hardware.dacs[B_DAC] = B;
            board.hardware.dacs.WaitForDACSettle();
        }

        /// <summary>
        /// Adjusts a single DAC to produce a given value of the Measure
        /// delgate
        /// </summary>
        /// <param name="DAC">DAC name to adjust</param>
        /// <param name="target">Target value for the Measure delegate</param>
        public void Adjust(string DAC, bool IsChannelA, double target)
        {
            UInt16 temp, cheapbstep;
            double A_result, B_result, result, lastresult;
            bool IsHorrible = true;

            // This is the increment/decrement amout for the DACs
            cheapbstep = (UInt16)board.hardware.dacs.Resolution(DAC);

            // Read the current settings of the DAC
            temp = board.hardware.dacs[DAC];

            // Get the inital output of the Measurement function
            Measure(out A_result, out B_result, CALIBRATIONPOINTS);
            result = IsChannelA ? A_result : B_result;

            // as long as until one finds a DAC adjustment reduces the differnce from target
            // or until we get on the other side of target
            // or until neither DAC goes the right way at any time
            while (IsHorrible)
            {

                // Invert the sign if we are moving the cheap step amount
                if (result > target)
                {
                    temp -= cheapbstep;
                }
                else
                {
                    temp += cheapbstep;
                }

                if (temp > board.hardware.dacs.MaxValue(DAC) || temp < board.hardware.dacs.MinValue(DAC))
                {
                    throw new System.ApplicationException("Attempting to set DAC to invalid value");
                }

                lastresult = result;
                board.hardware.dacs[DAC] = temp;
                board.hardware.dacs.WaitForDACSettle();

                Measure(out A_result, out B_result, CALIBRATIONPOINTS);
                result = IsChannelA ? A_result : B_result;

                // Check whether we got further from target with our step
                if (IsHorrible && ((lastresult - target) * (result - target)) < 0.0)
                {
                    IsHorrible = false;
                    // If so, step back to prior result
                    if (Math.Abs(result - target) > Math.Abs(lastresult - target))
                    {
                        if (lastresult > target)
                        {
                            temp += cheapbstep;
                        }
                        else
                        {
                            temp -= cheapbstep;
                        }
                    }
                }
            } // while either result is on the wrong side of target

            // set the final values, which are closest to target 
            board.hardware.dacs[DAC] = temp;
            board.hardware.dacs.WaitForDACSettle();
        }

        /// <summary>
        /// Adjusts an offset DAC to get a given base line within 1 count
        /// </summary>
        /// <param name="OffsetDAC">DAC Name</param>
        /// <param name="baseline">The value in counts</param>
        public void AdjustOffsets(string OffsetDAC, double baseline)
        {
            UInt16 cheapbstep = (UInt16)board.hardware.dacs.Resolution(OffsetDAC);
            UInt16 slidingvalue = (UInt16)((board.hardware.dacs.MaxValue(OffsetDAC)
                + board.hardware.dacs.MinValue(OffsetDAC) + 1) / 2);
            board.hardware.dacs[OffsetDAC] = slidingvalue;
            board.hardware.dacs.WaitForDACSettle();

            double tempresultA, tempresultB;
            GetBaseLine(out tempresultA, out tempresultB, CALIBRATIONPOINTS);
            double result = (tempresultA + tempresultB) / 2.0;
            double resultlast;

            do
            {
                // Invert the sign if we are moving the cheap step amount
                if (result > baseline)
                {
                    slidingvalue -= cheapbstep;
                }
                else
                {
                    slidingvalue += cheapbstep;
                }

                if (slidingvalue > board.hardware.dacs.MaxValue(OffsetDAC) || slidingvalue < board.hardware.dacs.MinValue(OffsetDAC))
                {
                    throw new System.ApplicationException("Attempting to set DAC to invalid value");
                }

                resultlast = result;
                board.hardware.dacs[OffsetDAC] = slidingvalue;
                board.hardware.dacs.WaitForDACSettle();

                GetBaseLine(out tempresultA, out tempresultB, CALIBRATIONPOINTS);

                result = (tempresultA + tempresultB) / 2.0;
            }
            while ((( resultlast - baseline) * (result - baseline)) >= 0.0);

            if (Math.Abs(result - baseline) > Math.Abs(resultlast - baseline))
            {
                if (resultlast > baseline)
                {
                    slidingvalue += cheapbstep;
                }
                else
                {
                    slidingvalue -= cheapbstep;
                }
            }
            board.hardware.dacs[OffsetDAC] = slidingvalue;
            board.hardware.dacs.WaitForDACSettle();
        }

        #endregion manage DACs

        /// <summary>
        /// Resets gains, offsets and delays to their defaults and measures the phase between the channels
        /// </summary>
        /// <returns>The phase delta between the channels</returns>
        public double Calibrate()
        {
            board.hardware.FPGA.AGAIN = 0;
            board.hardware.FPGA.BGAIN = 0;

            board.hardware.dacs["A_FINEGAIN"] = 2048;
            board.hardware.dacs["B_FINEGAIN"] = 2048;
            board.hardware.dacs["A_FINEOFFSET"] = 2048;
            board.hardware.dacs["B_FINEOFFSET"] = 2048;
            board.hardware.dacs["A_INPUTOFFSET"] = 2048;
            board.hardware.dacs["B_INPUTOFFSET"] = 2048;

            board.hardware.FPGA.IODELAYA = 0;
            board.hardware.FPGA.IODELAYB = 0;
            board.hardware.FPGA.A_OFFSET = 0;
            board.hardware.FPGA.B_OFFSET = 0;

            return ReturnPhase();
       }

        public double ReturnPhase()
        {
            sbyte[] wf0, wf1;
            CollectWaveform(out wf0, out wf1, NUMBEROFPOINTS, true);

            //This assumes board was calibrated when this function is called
            double phase = MeasurePhase(wf0, wf1);

            return phase;
        }

        private void CalculateSineTable(double Frequency, double SamplingRate, 
            ref double[] sine, ref double[] cosine)
        {
            // They really ought to be the same
            if( sine.Length != cosine.Length )
                throw new System.ApplicationException(
                    "Error while generating sine/cosine tables: arrays must be " 
                    + "of equal length");

            for(int i = 0; i < sine.Length; i++)
            {
                sine[i] = Math.Sin((2.0*Math.PI*i)/Frequency);
                cosine[i] = (Math.Cos((2.0*Math.PI*i)/Frequency));
            }

        }
    }
}
