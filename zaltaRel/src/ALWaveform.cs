/*
 * Holds one sampled waveform as signed 16-bit values, together with its raw limits, voltage span,
 * sampling rate and start time, and converts between sample indices, times, voltages and screen
 * coordinates. The constructors and the InitialWaveformSetup overloads fill these shared fields,
 * widening 8-bit input to 16 bits by shifting it left eight places. The display methods turn a
 * window of samples into Point arrays. When there are no more samples than pixels they give one
 * point per sample; otherwise they give a min/max pair per pixel bin, taken from running extremes.
 * The FFT methods all start from GetFFTCommon and scale one view of the spectrum into a new
 * ALFFTWaveform. ToXML and FromXML save and restore the fields, with the samples stored as
 * big-endian bytes in Base64.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using Exocortex.DSP;

namespace zaltaRel
{

    /// <summary>
    /// Implements IXML through ToXML, FromXML and ConfigNodeName. Every conversion reads
    /// MyMinValue, MyMaxValue, MyMinVolts and MyMaxVolts, so a setup method or FromXML must run
    /// before any drawing, voltage or FFT call.
    /// </summary>
    public class ALWaveform : IXML
    {//Describes data from a waveform

        /// <summary>
        /// After 8-bit input the 8-bit value sits in the high byte, so a value from an sbyte array
        /// is a multiple of 256.
        /// </summary>
        protected short[] MyWaveformData;
        //short-- 16 bit

        protected int MyMinValue;
        //Limits what the hardware reads
        //Used for rails

        protected int MyMaxValue;
        //Limits what the hardware reads
        //Used for rails

        protected decimal MyMinVolts;
        //Minimum voltage value

        protected decimal MyMaxVolts;
        //Maximum voltage value

        protected decimal MySamplingRateHz = 0;
        //Count of samples per second

        protected decimal MyWaveformStartInSeconds;
        //For saving and loading waveform

        protected bool HWRectified;
        //Is rectified?  Doesn't require complex voltage set (-Volts, +Volts) and reduces
        //amount of usable resolution (-Volts, 0) yet still uses 0x0000 for 0
        public decimal StartInSeconds
        {
            // ConvertTimeToSample and ConvertSampleToTime add or subtract this when Absolute is
            // true; it is set only by a setup method or FromXML.
            get
            {
                return MyWaveformStartInSeconds;
            }
        }

        /// <summary>
        /// Only ConvertSampleToVoltage and ConvertVoltage read this flag. When it is set they use
        /// MyMaxVolts alone as the voltage span instead of MaxVolts minus MinVolts. Every
        /// InitialWaveformSetup overload resets it to false, and neither ToXML nor FromXML saves or
        /// restores it.
        /// </summary>
        public bool IsRectified
        {
            get
            {
                return HWRectified;
            }
            set
            {
                HWRectified = value;
            }
        }

        public decimal MinVoltage
        {
            get
            {
                return MyMinVolts;
            }
        }

        public decimal MaxVoltage
        {
            get
            {
                return MyMaxVolts;
            }
        }

        #region "Constructors"
        /// <summary>
        /// Fields the XML does not supply keep their defaults. Without a Settings element the
        /// length stays 0, so no samples are read.
        /// </summary>
        public ALWaveform(string XMLText)
        {
            FromXML(XMLText);
        }
        public ALWaveform(sbyte[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz)
        {
            // Int16.MinValue >> 8 is -128 and Int16.MaxValue >> 8 is 127, the 8-bit limits; the
            // setup shifts them back to -32768 and 32512. The voltage span is split evenly around
            // zero, so a VoltageRange of 10 gives -5 V to +5 V.
            InitialWaveformSetup(NewData, Int16.MinValue >> 8, Int16.MaxValue >> 8, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
        }
        public ALWaveform(byte[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz)
        {
            // Uses the same -128..127 raw limits as the sbyte constructor, shifted the same way by
            // the setup.
            InitialWaveformSetup(NewData, Int16.MinValue >> 8, Int16.MaxValue >> 8, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
        }
        public ALWaveform(short[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz)
        {
            // 16-bit input keeps the full short range, -32768 to 32767, with no shift.
            InitialWaveformSetup(NewData, Int16.MinValue, Int16.MaxValue, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
        }
        /// <summary>
        /// The short setup stores these limits unchanged, so they must already be on the 16-bit
        /// scale.
        /// </summary>
        public ALWaveform(short[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal WaveformStartInSeconds)
        {
            InitialWaveformSetup(NewData, MinValue, MaxValue, SamplingRateHz, MinVolts, MaxVolts, WaveformStartInSeconds);
        }
        /// <summary>
        /// Here the limits are on the 8-bit scale; the setup shifts them left eight places, so 127
        /// becomes 32512.
        /// </summary>
        public ALWaveform(sbyte[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds)
        {
            InitialWaveformSetup(NewData, MinValue, MaxValue, SamplingRateHz, MinVolts, MaxVolts, NewWaveformStartInSeconds);
        }
        #endregion

        #region "Initializers"
        public void InitialWaveformSetup(sbyte[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds)
        {
            //Convert from 8-bit to 16-bit
            short[] newData = new short[NewData.Length];
            for (int i = 0; i < NewData.Length; i++)
                newData[i] = (short)(NewData[i] << 8);

            MyWaveformData = newData;
            // The limits are scaled by the same factor of 256, so MyMaxValue - MyMinValue stays in
            // step with the widened samples that ConvertYSample and the FFT normalisation compare
            // against.
            MyMinValue = MinValue << 8;
            MyMaxValue = MaxValue << 8;
            MySamplingRateHz = SamplingRateHz;
            //Multiple convert to 16-bit by 256!
            MyMinVolts = MinVolts;
            MyMaxVolts = MaxVolts;
            MyWaveformStartInSeconds = NewWaveformStartInSeconds;
            HWRectified = false;
        }

        public void InitialWaveformSetup(byte[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds)
        {
            //Convert from 8-bit to 16-bit
            short[] newData = new short[NewData.Length];
            for (int i = 0; i < NewData.Length; i++)
            {
                // A byte is promoted to int and shifted, giving 0 to 65280. The cast to short
                // wraps the values from 128 upward into negatives: 128 becomes 32768, which is
                // stored as -32768.
                newData[i] = (short)(NewData[i] << 8);
            }
            MyWaveformData = newData;
            MyMinValue = MinValue << 8;
            MyMaxValue = MaxValue << 8;
            MySamplingRateHz = SamplingRateHz;
            //Multiple convert to 16-bit by 256!
            MyMinVolts = MinVolts;
            MyMaxVolts = MaxVolts;
            MyWaveformStartInSeconds = NewWaveformStartInSeconds;
            HWRectified = false;
        }

        public void InitialWaveformSetup(short[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds)
        {
            // Stores the caller's array itself, so later writes to that array show through
            // WaveformData and every conversion.
            MyWaveformData = NewData;
            MyMinValue = MinValue;
            MyMaxValue = MaxValue;
            MySamplingRateHz = SamplingRateHz;
            MyMinVolts = MinVolts;
            MyMaxVolts = MaxVolts;
            MyWaveformStartInSeconds = NewWaveformStartInSeconds;
            HWRectified = false;
        }
        #endregion

        public short[] WaveformData
        {
            get
            {
                // Returns the internal array, so writes by the caller change the waveform.
                return MyWaveformData;
            }
        }

        public decimal SamplingRateHz
        {
            get
            {
                // Stays 0 until a setup method or FromXML sets it.
                return MySamplingRateHz;
            }
        }

        #region "Display Translation Functions"
        /// <summary>
        /// Maps a pixel column back to a fractional sample index, the reverse of ConvertXSample.
        /// Scale is samples per pixel step: 1001 samples across 501 pixels gives 1000/500 = 2, so
        /// column StartX+10 maps to FirstSample+20. Only non-inverted X is handled; InvertedX true
        /// throws. A SizeX of 1 makes the divisor zero, and the decimal division throws.
        /// </summary>
        public decimal ConvertXPixel(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, int Value)
        {
            //Displays from right to left, hilarious, so it is not inversed
            long Input;
            if (!InvertedX)
            {
                Input = Value;
            }
            else
            {
                throw new Exception("Not implemented.");
            }
            //The amount to divide by
            decimal Scale = (decimal)(LengthInSamples - 1) / (SizeX - 1);
            return ((Input - StartX) * Scale) + FirstSample;
        }

        public decimal ConvertXSample(int StartX, int SizeX, bool InvertedX, int Value)
        {
            return ConvertXSample(0, MyWaveformData.Length, StartX, SizeX, InvertedX, Value);
        }

        /// <summary>
        /// Maps a sample index to an x coordinate, with Scale as pixels per sample step. Example:
        /// FirstSample 100, LengthInSamples 201, StartX 0 and SizeX 401 give Scale 2, so sample 150
        /// maps to x 100. Indices outside the window map outside StartX..StartX+SizeX-1 and are not
        /// clamped. A LengthInSamples of 1 makes the divisor zero.
        /// </summary>
        public decimal ConvertXSample(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, long Value)
        {
            //Displays from right to left, hilarious, so it is not inversed
            long Input;
            if (!InvertedX)
            {
                Input = Value;
            }
            else
            {
                throw new Exception("Not implemented.");
            }
            //The amount to divide by
            decimal Scale = (decimal)(SizeX - 1) / (decimal)(LengthInSamples - 1);
            return ((Input - FirstSample) * Scale) + StartX;
        }

        /// <summary>
        /// The same mapping for a fractional sample position, such as one returned by
        /// ConvertTimeToSample.
        /// </summary>
        public decimal ConvertXSample(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, decimal Value)
        {
            //Displays from right to left, hilarious, so it is not inversed
            decimal Input;
            if (!InvertedX)
            {
                Input = Value;
            }
            else
            {
                throw new Exception("Not implemented.");
            }
            //The amount to divide by
            decimal Scale = (decimal)(SizeX - 1) / (decimal)(LengthInSamples - 1);
            return ((Input - FirstSample) * Scale) + StartX;
        }

        /// <summary>
        /// Maps a raw value by its offset above MyMinValue, times (SizeY - 1)/(Range - 1). With
        /// 16-bit limits Range is 65535, so with StartY 0 and SizeY 101, -32768 maps to 0, 0 maps
        /// to about 50.0015 and 32767 maps to about 100.0015.
        /// </summary>
        protected decimal ConvertYSample(int StartY, int SizeY, bool InvertedY, short Value)
        {
            //Displays from bottom to top, not inversed
            int Input;
            int Range = MyMaxValue - MyMinValue;
            if (!InvertedY)
            {
                Input = Value;
            }
            else
            {
                // Reflects the value inside the raw range, giving MyMaxValue + MyMinValue - Value.
                // With 16-bit limits that is -1 - Value, so 32767 becomes -32768 and the large
                // values move to the small-y end.
                Input = Range - (Value - MyMinValue) + MyMinValue; ;
            }
            //The amount to divide by
            decimal Scale = (decimal)(SizeY - 1) / (decimal)(Range - 1);
            return ((Input - MyMinValue) * Scale) + StartY;
        }

        public decimal ConvertYVoltage(int StartY, int SizeY, bool InvertedY, decimal Value)
        {
            // Clamping first means a voltage outside MinVoltage..MaxVoltage is drawn at the
            // nearest limit.
            if (Value > MyMaxVolts)
                Value = MyMaxVolts;
            else if (Value < MyMinVolts)
                Value = MyMinVolts;

            return ConvertYSample(StartY, SizeY, InvertedY, (short)ConvertVoltage(Value));
        }

        /// <summary>
        /// Multiplies a raw value by volts per raw step, with no offset, so raw 0 is always 0 V.
        /// Example: 16-bit limits and -5..+5 V give 10/65535 V per step, so 32767 is about 4.99992
        /// V. When rectified, the span is MyMaxVolts alone, which halves the volts per step for a
        /// symmetric range.
        /// </summary>
        public decimal ConvertSampleToVoltage(decimal Value)
        {
            decimal QuantitativeRange = MyMaxValue - MyMinValue;
            decimal Range;
            if (HWRectified)
                Range = MyMaxVolts;
            else
                Range = MyMaxVolts - MyMinVolts;
            decimal VolsPerQuanta = Range / QuantitativeRange;

            return VolsPerQuanta * Value;
        }

        public decimal ConvertVoltageToSample(decimal value)
        {
            return ConvertVoltage(value);
        }

        /// <summary>
        /// Multiplies the voltage by raw steps per volt, less one half, with no offset, so 0 V
        /// always gives raw 0. Example: 16-bit limits and -5..+5 V give 65535/10 - 0.5 = 6553 steps
        /// per volt, so +5 V gives 32765 and -5 V gives -32765. ConvertYVoltage casts the result to
        /// short.
        /// </summary>
        protected decimal ConvertVoltage(decimal Value)
        {
            //-5 V = -32768
            //0V = 0
            //+5V = 32767

            decimal QuantitativeRange = (decimal)(MyMaxValue - MyMinValue);
            decimal Range;
            if (HWRectified)
                Range = MyMaxVolts;
            else
                Range = MyMaxVolts - MyMinVolts;

            //Quanta to volts ratio
            decimal QuantaPerVol = QuantitativeRange / Range;

            decimal oneHalfQuanta = (decimal)0.5f;

            QuantaPerVol -= oneHalfQuanta;

            return QuantaPerVol * Value;
        }

        /// <summary>
        /// Multiplies by the rate to get a fractional sample index; Absolute first subtracts the
        /// waveform's start time. Example: a 2 s start at 1000 Hz puts absolute time 2.5 s at
        /// sample 500.
        /// </summary>
        public decimal ConvertTimeToSample(decimal TimeInSeconds, bool Absolute)
        {
            if (Absolute)
                return ((TimeInSeconds - MyWaveformStartInSeconds) * MySamplingRateHz);
            else
                return (TimeInSeconds * MySamplingRateHz);
        }

        public decimal ConvertSampleToTime(decimal SampleNumber, bool Absolute)
        {
            // Reverses ConvertTimeToSample. A sampling rate of 0, the value before setup, makes
            // the division throw.
            if (Absolute)
                return (SampleNumber / MySamplingRateHz) + MyWaveformStartInSeconds;
            else
                return (SampleNumber / MySamplingRateHz);
        }
        #endregion

        #region "Display Data Functions"
        //Given that legth in samples is narrower than size in x of the bins, place the maximum of each of those bins
        //in order into each of two arrays, one of which contains the minimum value for each of the bins, and one
        //contains the maximum value for each of the bins.
        public int[] GetMinMaxBins(long FirstSample, long LengthInSamples, decimal BinSize)
        {
            // Signed form; the rectified form folds each sample to its magnitude before binning.
            return GetMinMaxBins(FirstSample, LengthInSamples, BinSize, false);
        }

        /// <summary>
        /// Returns floor(LengthInSamples / BinSize) pairs in a flat array, with the min at even
        /// indices and the max at odd ones. Sample offset i belongs to bin (int)(i / BinSize).
        /// Example: 10 samples with BinSize 2.5 gives 4 bins, covering offsets 0-2, 3-4, 5-7 and
        /// 8-9. Samples are read from FirstSample onward, so FirstSample + LengthInSamples must
        /// stay within the data.
        /// </summary>
        public int[] GetMinMaxBins(long FirstSample, long LengthInSamples, decimal BinSize, bool rectified)
        {
            int min_sample = int.MaxValue;
            int max_sample = int.MinValue;
            short[] data = this.MyWaveformData;

            int current_count_value = 0;
            int max_bins = 0;
            long local_length = LengthInSamples;

            // A trailing partial bin gets no slot: 10 samples at BinSize 3 give 3 pairs, and
            // sample 9 has nowhere to go.
            max_bins = (int)(System.Math.Floor(local_length / BinSize) * 2);
            int[] resultlist = new int[max_bins];

            double double_binsize = (double)BinSize;

            if (rectified)
            {
                //This loop will perform 2 tasks, find the min and max, and add the min and max to the correspoding output
                //bins that each sample falls between
                int bin = 0;
                short squared_value;
                for (long i = 0; i < LengthInSamples; i++)//LengthInSamples
                {
                    //We are going to do rectification here, as the bins thing is already there
                    //ABS isn't an option because -32768 is a legitamate nubmer
                    bin = (int)(i / double_binsize);
                    // Math.Abs throws OverflowException for short.MinValue, so -32768 is mapped to
                    // 32767 before that call.
                    if (data[i + FirstSample] == -32768)
                        squared_value = 32767;
                    else
                        squared_value = (short)(Math.Abs(data[i + FirstSample]));
                    // The running min and max take in the sample before the bin check. A pair
                    // written on a bin change therefore also includes the first sample of the next
                    // bin, which then starts that bin's running values.
                    if (squared_value < min_sample)
                    {
                        min_sample = squared_value;
                    }
                    if (squared_value > max_sample)
                    {
                        max_sample = squared_value;
                    }
                    // A higher bin index closes the previous bin: its pair is written and the
                    // running values restart from this sample. If BinSize is below 1, bin indices
                    // can be skipped, and the skipped slots stay 0.
                    if (bin > current_count_value)//On overflow
                    {
                        resultlist[current_count_value * 2] = min_sample;
                        resultlist[(current_count_value * 2) + 1] = max_sample;
                        //Reset the min and max, and add the value there so it don't get lost
                        max_sample = squared_value;
                        min_sample = squared_value;
                        current_count_value = bin;
                    }
                }
                // The rectified path writes the last open bin once, after the loop, and only if
                // that bin has a slot; samples of a partial tail bin are dropped.
                if ((bin * 2) + 1 < resultlist.Length)
                {
                    resultlist[bin * 2] = min_sample;
                    resultlist[(bin * 2) + 1] = max_sample;
                }
            }
            else
            {
                //This loop will perform 2 tasks, find the min and max, and add the min and max to the correspoding output
                //bins that each sample falls between
                int bin = 0;
                short local_sample;
                for (long i = 0; i < LengthInSamples; i++)//LengthInSamples
                {
                    bin = (int)(i / double_binsize);
                    local_sample = data[i + FirstSample];
                    if (local_sample < min_sample)
                    {
                        min_sample = local_sample;
                    }
                    if (local_sample > max_sample)
                    {
                        max_sample = local_sample;
                    }
                    if (bin > current_count_value)//On overflow
                    {
                        resultlist[current_count_value * 2] = min_sample;
                        resultlist[(current_count_value * 2) + 1] = max_sample;
                        //Reset the min and max, and add the value there so it don't get lost
                        max_sample = local_sample;
                        min_sample = local_sample;
                        current_count_value = bin;
                    }
                    // The signed path rewrites the current bin's slot on every sample, so its last
                    // bin is filled as well. The index check drops the partial tail bin.
                    if ((bin * 2) + 1 < resultlist.Length)
                    {
                        resultlist[bin * 2] = min_sample;
                        resultlist[(bin * 2) + 1] = max_sample;
                    }
                }
            }
            return resultlist;
        }

        /// <summary>
        /// Returns the screen point for one sample index, using the same X and Y mappings as
        /// GetWaveformPoints. An index outside the data is drawn at raw value 0 at its own x
        /// position. PeakPreserved reports whether the window has more samples than pixels;
        /// SamplesPerBin is always 1.
        /// </summary>
        public Point GetWaveformPoint(long PointSample, long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin)
        {
            PeakPreserved = false;
            SamplesPerBin = 1;
            //This checks if we should use the peaked or the sampled scaling down
            PeakPreserved = SizeX < (LengthInSamples);
            short[] data = this.MyWaveformData;
            Point[] resultlist = new Point[] { };
            long local_length = LengthInSamples;

            //Some error checking to keep the user input from doing anything unwanted
            if (FirstSample < 0)
            {
                local_length += FirstSample;
            }
            if (FirstSample + LengthInSamples > this.WaveformData.Length)
            {
                local_length += this.WaveformData.Length - (FirstSample + LengthInSamples);
            }
            long data_start = Math.Max(FirstSample, 0);

            Point result;
            if ((PointSample >= 0) && (PointSample < data.Length))
            {
                result = new Point((int)ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, PointSample), (int)ConvertYSample(StartY, SizeY, InvertedY, data[PointSample]));
            }
            else
            {
                result = new Point((int)ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, PointSample), (int)ConvertYSample(StartY, SizeY, InvertedY, 0));
            }
            return result;
        }

        public Point[] GetWaveformPoints(long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin)
        {
            // Signed-value form of the overload below.
            return GetWaveformPoints(FirstSample, LengthInSamples, StartX, StartY, SizeX, SizeY, InvertedX, InvertedY, false, out PeakPreserved, out SamplesPerBin);
        }

        public Point[] GetWaveformPoints(long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, bool rectified, out bool PeakPreserved, out decimal SamplesPerBin)
        {
            Point[] points = { };

            // Passes an empty array as the reuse buffer, so a fresh array is built whenever any
            // points are produced.
            return GetWaveformPoints(FirstSample, LengthInSamples, StartX, StartY, SizeX, SizeY, InvertedX, InvertedY, rectified, out PeakPreserved, out SamplesPerBin, points);
        }

        /// <summary>
        /// Turns a window of samples into screen points. When SizeX is at least LengthInSamples it
        /// gives one point per sample in range; otherwise it gives a min/max pair of points per
        /// pixel bin from GetMinMaxBins, which draw as vertical strokes. A caller may pass the
        /// previous result as points, and when its length matches, that array is filled in place.
        /// SamplesPerBin is left at 1 on both paths.
        /// </summary>
        public Point[] GetWaveformPoints(long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, bool rectified, out bool PeakPreserved, out decimal SamplesPerBin, Point[] points)
        {
            PeakPreserved = false;
            SamplesPerBin = 1;
            //This checks if we should use the peaked or the sampled scaling down
            PeakPreserved = SizeX < (LengthInSamples);
            short[] data = this.MyWaveformData;
            Point[] resultlist = new Point[] { };
            long local_length = LengthInSamples;
            //borderline cases
            if (FirstSample < 0)
            {
                // A negative FirstSample shortens the window by the samples before index 0:
                // FirstSample -10 with length 100 leaves 90.
                local_length += FirstSample;
            }
            if (FirstSample + LengthInSamples > this.WaveformData.Length)
            {
                // A window running past the end is cut back to the data: 500 samples with
                // FirstSample 450 and length 100 leave 50.
                local_length += this.WaveformData.Length - (FirstSample + LengthInSamples);
            }
            // No overlap with the data gives an empty array. A length of exactly 0 also ends with
            // no points.
            if (local_length < 0)
            {
                return new Point[] { };
            }
            else
            {
                // Reading starts at the first real sample. X positions are still computed against
                // the requested FirstSample and LengthInSamples, so a clipped window keeps its
                // place on screen.
                long data_start = Math.Max(FirstSample, 0);
                if (!PeakPreserved)
                //This is for an image in which the whole screen represents at least as many pixels as samples
                {
                    if (local_length > 0)
                    {
                        //Create the point array
                        bool newarray = false;
                        int resultlist_length = 0;
                        if (points != null)
                        {
                            resultlist_length = points.Length;
                        }
                        // The buffer is reused only when it holds exactly one point per sample in
                        // range.
                        if (resultlist_length == local_length)
                        {
                            resultlist = points;
                            newarray = false;
                        }
                        else
                        {
                            resultlist = new Point[local_length];
                            newarray = true;
                        }
                        short top;
                        if (rectified)
                        {
                            for (long i = data_start; i < local_length + data_start; i++)//EndX iteration
                            {
                                // short.MinValue has no positive short, so it is drawn as
                                // short.MaxValue; every other value uses its magnitude.
                                if (data[i] == short.MinValue)
                                    top = short.MaxValue;
                                else
                                    top = (short)Math.Abs(data[i]);
                                if (newarray == true)
                                {
                                    resultlist[i - data_start] = new Point();
                                }
                                // Point is a struct, so these assignments update the array element
                                // in place.
                                resultlist[i - data_start].X = (int)this.ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, i);
                                resultlist[i - data_start].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, top);
                            }//Next
                        }
                        else
                        {
                            for (long i = data_start; i < local_length + data_start; i++)//EndX iteration
                            {
                                top = (short)data[i];
                                if (newarray == true)
                                {
                                    resultlist[i - data_start] = new Point();
                                }
                                resultlist[i - data_start].X = (int)this.ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, i);
                                resultlist[i - data_start].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, top);
                            }//Next
                        }
                    }
                }
                else//This is for an image in which the window represents fewer pixels than samples.  This will result
                //in a comb filter appearance
                {
                    // Uses the requested length, not the clipped local_length, so the bin width
                    // keeps the full window's scale.
                    decimal samples_per_pixel = (decimal)LengthInSamples / (decimal)SizeX;
                    //0.5=>1024/2048
                    //1.0=>2048/2048
                    //2.0=>4096/2048
                    //2.88=>5900/2048 -0.00068
                    //2.88=>5903/2048 +0.0002

                    //Create the point array
                    int[] bins =
                        GetMinMaxBins(data_start, local_length, samples_per_pixel, rectified);
                    bool newarray = false;
                    int resultlist_length = 0;
                    if (points != null)
                    {
                        resultlist_length = points.Length;
                    }
                    // The buffer is reused only when it holds exactly two points per bin.
                    if (resultlist_length == bins.Length)
                    {
                        resultlist = points;
                        newarray = false;
                    }
                    else
                    {
                        resultlist = new Point[bins.Length];
                        newarray = true;
                    }
                    for (int i = 0; i < bins.Length / 2; i++)
                    {
                        //Garbage Collector hack...
                        if (newarray == true)
                        {
                            resultlist[i * 2] = new Point();
                            resultlist[i * 2 + 1] = new Point();
                        }
                        // For a positive FirstSample, bin i is drawn at column StartX + i. For
                        // zero or a negative FirstSample, the columns shift right by -FirstSample
                        // / samples_per_pixel, so data starting at index 0 lands where it falls in
                        // the requested window: FirstSample -200 at 2 samples per pixel shifts by
                        // 100 columns.
                        if (FirstSample > 0)
                        {
                            resultlist[i * 2].X = (int)(i + StartX);
                            resultlist[i * 2].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, (short)bins[i * 2]);
                            resultlist[i * 2 + 1].X = (int)(i + StartX);
                            resultlist[i * 2 + 1].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, (short)bins[i * 2 + 1]);
                        }
                        else
                        {
                            resultlist[i * 2].X = (int)((i + StartX) - (FirstSample / samples_per_pixel));
                            resultlist[i * 2].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, (short)bins[i * 2]);
                            resultlist[i * 2 + 1].X = (int)((i + StartX) - (FirstSample / samples_per_pixel));
                            resultlist[i * 2 + 1].Y = (int)this.ConvertYSample(StartY, SizeY, InvertedY, (short)bins[i * 2 + 1]);
                        }
                    }
                }
                return resultlist;
            }
        }

        /// <summary>
        /// Draws the whole waveform across SizeX pixels, with no reuse buffer. With no more samples
        /// than pixels each sample gets its own point. Otherwise running min and max are tracked,
        /// and each time the bin index (i / samples per pixel) rises, a min point and a max point
        /// are written at the x of the sample that crossed over. SamplesPerBin reports the bin
        /// width on that path.
        /// </summary>
        public Point[] GetFullWaveformPoints(int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin)
        {
            SamplesPerBin = 1;
            PeakPreserved = SizeX < MyWaveformData.Length;
            Point[] q = null;
            short[] data = this.MyWaveformData;

            if (!PeakPreserved)
            //This is for an image in which the whole screen represents at least as many pixels as samples
            {
                q = new Point[MyWaveformData.Length];

                for (int i = 0; i < MyWaveformData.Length; i++)//EndX iteration
                {
                    ref Point s = ref q[i];
                    s = new Point((int)this.ConvertXSample(StartX, SizeX, InvertedX, i), (int)this.ConvertYSample(StartY, SizeY, InvertedY, data[i]));

                }//Next
            }
            else//This is for an image in which the window represents fewer pixels than samples.  This will result
            //in a comb filter appearance
            {
                // Room for SizeX - 1 pairs. The last sample's bin index is at most SizeX - 1 and
                // only finished bins are written, so pairs 0 to SizeX - 2 fit and the final bin is
                // never written.
                q = new Point[(SizeX - 1) * 2];

                decimal samples_per_pixel = (decimal)MyWaveformData.Length / (decimal)SizeX;
                SamplesPerBin = samples_per_pixel;
                //0.5=>1024/2048
                //1.0=>2048/2048
                //2.0=>4096/2048
                //2.88=>5900/2048 -0.00068
                //2.88=>5903/2048 +0.0002

                int resultlist_current_count_value = 0;

                // Starting at the opposite extremes lets the first sample replace both.
                short max_sample = short.MinValue;
                short min_sample = short.MaxValue;

                //This loop will perform 2 tasks, find the min and max, and add the min and max to the correspoding output
                //bins that each sample falls between
                for (int i = 0; i < MyWaveformData.Length; i++)
                {
                    decimal resultlist_bin = (decimal)i / samples_per_pixel;
                    if (data[i] > max_sample)
                    {
                        max_sample = data[i];
                    }
                    if (data[i] < min_sample)
                    {
                        min_sample = data[i];
                    }
                    if ((int)resultlist_bin > resultlist_current_count_value)//On overflow
                    {
                        // The ref locals write straight into the array slots.
                        ref Point s = ref q[resultlist_current_count_value * 2];
                        s = new Point((int)this.ConvertXSample(StartX, SizeX, InvertedX, i), (int)this.ConvertYSample(StartY, SizeY, InvertedY, min_sample));
                        ref Point ss = ref q[resultlist_current_count_value * 2 + 1];
                        ss = new Point((int)this.ConvertXSample(StartX, SizeX, InvertedX, i), (int)this.ConvertYSample(StartY, SizeY, InvertedY, max_sample));


                        //Reset the min and max, and add the value there so it don't get lost
                        min_sample = data[i];
                        max_sample = data[i];
                        resultlist_current_count_value = (int)resultlist_bin;
                    }
                }
            }

            return q;
        }
        #endregion

        #region "FFT Materials"

        /// <summary>
        /// Gives the smallest power of two that is at least Length, and never less than 2: 1000
        /// gives 1024, 1024 gives 1024 and 1025 gives 2048.
        /// </summary>
        protected int GetNextHighestPowerOfTwo(int Length)
        {
            int i = 2;
            while (i < Length)
                i *= 2;
            return i;
        }

        /// <summary>
        /// Builds an interleaved complex array, with real parts at even indices and imaginary parts
        /// at odd ones. It has WhichPowerOfTwo points, at least 1024 and at least the sample count.
        /// Each sample is normalised to the real slot and everything else is zero, then the array
        /// is transformed forward in place. Example: 3000 samples give 4096 points in an 8192-float
        /// array. Callers read only the first half of the bins, because the spectrum of a real
        /// input is mirrored.
        /// </summary>
        public float[] GetFFTCommon(out int WhichPowerOfTwo, out int UpsampleFactor, out int InputArraySize, out int OutputArraySize)
        {
            //Setup the FFT part of the thing...
            //We need only half the power of two than we would like as output because there is redundant information in there..
            //We need to get the next highest power of two based on the stuff
            WhichPowerOfTwo = GetNextHighestPowerOfTwo(Math.Max(1024, this.WaveformData.Length));
            UpsampleFactor = 1;
            InputArraySize = WhichPowerOfTwo * 2 * UpsampleFactor;
            //In array is full resolution, out is half size for FFT output..
            OutputArraySize = WhichPowerOfTwo;

            //Complex, size should be twice what we expect for accuracy
            float[] Data = new float[InputArraySize];

            //Initialize the data as far as zeroes go.
            for (int i = 0; i < InputArraySize; i++)
            {
                Data[i] = 0;
            }
            //Store the waveform in an easier to use style
            for (int i = 0; i < this.WaveformData.Length; i++)
            {
                // Maps MyMinValue to -1 and MyMaxValue to +1. With 16-bit limits, raw 0 becomes
                // 1/65535, about 0.0000153, not exactly 0.
                Data[i * 2 * UpsampleFactor] = (float)((this.MyWaveformData[i] - this.MyMinValue)) / (float)((this.MyMaxValue - this.MyMinValue)) * 2 - 1;
            }
            //This is the FFT time...
            Fourier.FFT(Data, InputArraySize / 2, FourierDirection.Forward);
            //Now the FFT is done, and we know everything..

            return Data;
        }

        /// <summary>
        /// Scales the squared magnitudes of bins 1 to N/2-1 into shorts, leaving bin 0 (the DC
        /// term) at short.MinValue. Linear mode maps zero power to -32767 and the peak to 32766. dB
        /// mode maps the peak to 32767 and MindB below it to -32766, and clamps anything lower to
        /// short.MinValue.
        /// </summary>
        public ALFFTWaveform GetFFTPower(bool dBScales, double MindB)
        {
            int WhichPowerOfTwo, UpsampleFactor, InputArraySize, OutputArraySize;

            float[] Data = GetFFTCommon(out WhichPowerOfTwo, out UpsampleFactor, out InputArraySize, out OutputArraySize);

            //The resulting array is one dimensional
            int ResultantWaveformDataSize = Data.Length / 2 / 2 / UpsampleFactor;
            short[] ResultantWaveformData = new short[ResultantWaveformDataSize];


            //Range, min and max
            double FFTMagnitudeMax = Double.MinValue;
            double FFTMagnitudeMin = Double.MaxValue;

            //Basically set the max and min for absolute reference..
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                // Squared magnitude, re² + im²; bin 0 is left out of the search.
                double temp = (Math.Pow(Data[i * 2], 2) + Math.Pow(Data[i * 2 + 1], 2));
                if (temp > FFTMagnitudeMax)
                    FFTMagnitudeMax = (float)temp;
                if (temp < FFTMagnitudeMin)
                    FFTMagnitudeMin = (float)temp;
            }

            // Further down, a MindB of 0 means the floor is taken from the weakest bin. A zero
            // minimum is first replaced with 1e-09 so the logarithm stays finite. Example: a min
            // of 1e-6 and a max of 1 give MindB = 20 * log10(1e-6) = -120.
            ResultantWaveformData[0] = short.MinValue;

            //Not 0
            if (FFTMagnitudeMin == 0)
                FFTMagnitudeMin = 1e-09;

            //Calculate the necessary dynamic range..
            if (MindB == 0.0f)
                MindB = 20 * Math.Log10(FFTMagnitudeMin / FFTMagnitudeMax);


            //Normalizes the imaginary numbers to the minimum and maximum..
            if (!dBScales)
            {
                for (int i = 1; i < ResultantWaveformDataSize; i++)
                {
                    double temp = (Math.Pow(Data[i * 2], 2) + Math.Pow(Data[i * 2 + 1], 2));
                    double result = ((temp / FFTMagnitudeMax) * 0xFFFD) - 32767;
                    ResultantWaveformData[i] = (short)(result);
                }
            }
            else
            {
                for (int i = 1; i < ResultantWaveformDataSize; i++)
                {
                    double temp = (Math.Pow(Data[i * 2], 2) + Math.Pow(Data[i * 2 + 1], 2));
                    double db = 20.0 * Math.Log10(temp / FFTMagnitudeMax);
                    // With MindB -120, a bin 60 dB below the peak gives -0.5 * 65533 + 32767 =
                    // 0.5, which the cast truncates to 0.
                    double result = ((db / -MindB) * 0xFFFD) + 32767;
                    if (result < short.MinValue) result = short.MinValue;
                    ResultantWaveformData[i] = (short)(result);
                }
            }


            // Only dB mode passes MindB on, so that result records the floor that was used.
            if (dBScales)
                return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz, MindB);
            else
                return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz);
        }

        /// <summary>
        /// Same layout as GetFFTPower but uses the square root, so the values follow amplitude
        /// linearly: the peak bin becomes 32766, zero becomes -32767 and bin 0 is short.MinValue.
        /// </summary>
        public ALFFTWaveform GetFFTMagnitude()
        {
            int WhichPowerOfTwo, UpsampleFactor, InputArraySize, OutputArraySize;

            float[] Data = GetFFTCommon(out WhichPowerOfTwo, out UpsampleFactor, out InputArraySize, out OutputArraySize);

            //The resulting array is one dimensional
            int ResultantWaveformDataSize = Data.Length / 2 / 2 / UpsampleFactor;
            short[] ResultantWaveformData = new short[ResultantWaveformDataSize];


            //Range
            double FFTMagnitudeMax = Single.MinValue;

            //Basically set the max and min for absolute reference..
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Sqrt((Math.Pow(Data[i * 2], 2) + Math.Pow(Data[i * 2 + 1], 2)));
                if (temp > FFTMagnitudeMax)
                    FFTMagnitudeMax = (float)temp;
            }

            //This accounts for offset bin.

            ResultantWaveformData[0] = short.MinValue;
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Sqrt((Math.Pow(Data[i * 2], 2) + Math.Pow(Data[i * 2 + 1], 2)));
                ResultantWaveformData[i] = (short)((temp / FFTMagnitudeMax) * 0xFFFD - 32767);
            }

            return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz);
        }


        /// <summary>
        /// Writes the real part of bins 1 to N/2-1, with bin 0 set to 0. Values keep their sign and
        /// are divided by the output length rather than by the peak.
        /// </summary>
        public ALFFTWaveform GetFFTReal()
        {
            int WhichPowerOfTwo, UpsampleFactor, InputArraySize, OutputArraySize;

            float[] Data = GetFFTCommon(out WhichPowerOfTwo, out UpsampleFactor, out InputArraySize, out OutputArraySize);

            //The resulting array is one dimensional
            int ResultantWaveformDataSize = Data.Length / 2 / 2 / UpsampleFactor;
            short[] ResultantWaveformData = new short[ResultantWaveformDataSize];


            //Range Value
            double FFTMagnitudeMax = Single.MinValue;

            //Basically set the max and min for absolute reference..
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Abs(Data[i * 2]);
                if (temp > FFTMagnitudeMax)
                    FFTMagnitudeMax = (float)temp;
            }

            ResultantWaveformData[0] = 0;
            int scale = ResultantWaveformDataSize;

            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = (Data[i * 2]);
                // Example: with 2048 output bins, a real part of 1024 gives 0.5 * 32766 = 16383.
                ResultantWaveformData[i] = (short)((temp / scale) * 0x7FFE);
            }

            return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz);
        }

        /// <summary>
        /// Same scaling as GetFFTReal, applied to the imaginary parts in the odd slots.
        /// </summary>
        public ALFFTWaveform GetFFTImaginary()
        {
            int WhichPowerOfTwo, UpsampleFactor, InputArraySize, OutputArraySize;

            float[] Data = GetFFTCommon(out WhichPowerOfTwo, out UpsampleFactor, out InputArraySize, out OutputArraySize);

            //The resulting array is one dimensional
            int ResultantWaveformDataSize = Data.Length / 2 / 2 / UpsampleFactor;
            short[] ResultantWaveformData = new short[ResultantWaveformDataSize];


            //Range Value
            double FFTMagnitudeMax = Single.MinValue;

            //Basically set the max and min for absolute reference..
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Abs(Data[i * 2 + 1]);
                if (temp > FFTMagnitudeMax)
                    FFTMagnitudeMax = (float)temp;
            }


            //This accounts for offset bin.

            ResultantWaveformData[0] = 0;
            int scale = ResultantWaveformDataSize;
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = (Data[i * 2 + 1]);
                ResultantWaveformData[i] = (short)((temp / scale) * 0x7FFE);
            }

            return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz);
        }

        /// <summary>
        /// Writes each bin's phase from Atan2 divided by pi and scaled by 32766, so -pi..pi maps to
        /// -32766..32766 and a phase of pi/2 gives 16383; bin 0 is set to 0.
        /// </summary>
        public ALFFTWaveform GetFFTPhase()
        {
            int WhichPowerOfTwo, UpsampleFactor, InputArraySize, OutputArraySize;

            float[] Data = GetFFTCommon(out WhichPowerOfTwo, out UpsampleFactor, out InputArraySize, out OutputArraySize);

            //The resulting array is one dimensional
            int ResultantWaveformDataSize = Data.Length / 2 / 2 / UpsampleFactor;
            short[] ResultantWaveformData = new short[ResultantWaveformDataSize];


            //Range Value
            double FFTMagnitudeMax = Single.MinValue;

            //Basically set the max and min for absolute reference..
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Atan2((double)Data[i * 2 + 1], (double)Data[i * 2]);
                if (temp > FFTMagnitudeMax)
                    FFTMagnitudeMax = (float)temp;
            }
            ResultantWaveformData[0] = 0;
            // The divisor is pi, the largest magnitude Atan2 returns, which keeps every result
            // within short range.
            FFTMagnitudeMax = (float)Math.PI;
            for (int i = 1; i < ResultantWaveformDataSize; i++)
            {
                double temp = Math.Atan2((double)Data[i * 2 + 1], (double)Data[i * 2]);
                ResultantWaveformData[i] = (short)((temp / FFTMagnitudeMax) * 0x7FFE);
            }

            return new ALFFTWaveform(ResultantWaveformData, 0.0m, this.MyMaxVolts - this.MyMinVolts, this.MySamplingRateHz);
        }
        #endregion

        #region "XML Functions"
        /// <summary>
        /// Writes an element named ConfigNodeName holding a Settings block with the limits,
        /// voltages, rate, start time and sample count, followed by a Data element with the samples
        /// in Base64. FromXML reads this layout back in the same order. IsRectified is not written.
        /// </summary>
        public string ToXML()
        {
            StringWriter XMLText = new StringWriter();
            XmlTextWriter XMLData = new XmlTextWriter(XMLText);
            XMLData.Formatting = Formatting.Indented;

            Config XMLWaveformData = null;
            //Tag
            XMLData.WriteStartElement(this.ConfigNodeName);

            XMLWaveformData = new Config("<Settings/>");


            // The limits are saved after any 8-bit shift, so a reload gets the 16-bit scale
            // directly.
            XMLWaveformData["MinValue"] = this.MyMinValue.ToString();
            XMLWaveformData["MaxValue"] = this.MyMaxValue.ToString();
            XMLWaveformData["MinVolts"] = this.MyMinVolts.ToString();
            XMLWaveformData["MaxVolts"] = this.MyMaxVolts.ToString();
            XMLWaveformData["SamplingRateHz"] = this.MySamplingRateHz.ToString();
            XMLWaveformData["WaveformStartInSeconds"] = this.MyWaveformStartInSeconds.ToString();
            XMLWaveformData["WaveformDataLength"] = this.MyWaveformData.Length.ToString();
            XMLData.WriteRaw(XMLWaveformData.ToXML());

            //Points
            XMLData.WriteStartElement("Data");

            //Transcode from 16-bit shorts to a series of bytes
            byte[] points = new byte[MyWaveformData.Length * 2];
            for (int i = 0; i < MyWaveformData.Length; i++)
            {
                // High byte first: -2 (0xFFFE) is written as 0xFF then 0xFE. The short is promoted
                // to int before masking, so the mask keeps only the low two bytes.
                points[i * 2] = (byte)((MyWaveformData[i] & 0xFF00) >> 8);
                points[i * 2 + 1] = (byte)((MyWaveformData[i] & 0x00FF));
            }

            XMLData.WriteBase64(points, 0, points.Length);

            XMLData.WriteEndElement();
            //End Tag
            XMLData.WriteEndElement();
            return XMLText.ToString();
        }

        public string ConfigNodeName
        {
            get
            {
                return MyConfigNodeName;
            }

            set
            {
                MyConfigNodeName = value;
            }
        }

        /// <summary>
        /// FromXML overwrites this with the root element's name.
        /// </summary>
        protected string MyConfigNodeName = "ALWaveform";

        /// <summary>
        /// Expects ToXML's layout: a root element, then Settings, then an optional UseReal element,
        /// then Data. Each ReadOuterXml leaves the reader on the next sibling, which is why the
        /// name checks must run in this order. Fields that are not found keep their current values.
        /// </summary>
        public void FromXML(string XMLText)
        {

            StringReader XMLBuffer = new StringReader(XMLText);
            XmlTextReader XMLInput = new XmlTextReader(XMLBuffer);
            XMLInput.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
            XMLInput.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
            // An empty document returns with nothing changed.
            if (!XMLInput.Read())
                return;
            // Keeping the root's name means a later ToXML writes the same tag.
            this.ConfigNodeName = XMLInput.Name;
            int WaveformDataLength = 0;
            //Ignore StartElement
            bool success = XMLInput.Read();

            Config ConfigData;
            if (XMLInput.Name == "Settings")
            {
                ConfigData = new Config(XMLInput.ReadOuterXml());

                MyMinValue = int.Parse(ConfigData["MinValue"]);
                MyMaxValue = int.Parse(ConfigData["MaxValue"]);
                MyMinVolts = decimal.Parse(ConfigData["MinVolts"]);
                MyMaxVolts = decimal.Parse(ConfigData["MaxVolts"]);
                MySamplingRateHz = decimal.Parse(ConfigData["SamplingRateHz"]);
                MyWaveformStartInSeconds = decimal.Parse(ConfigData["WaveformStartInSeconds"]);
                WaveformDataLength = int.Parse(ConfigData["WaveformDataLength"]);
            }

            // Without a UseReal element the stored samples are loaded. With LoadRealData false the
            // array gets the stored length but is filled with zeros.
            bool LoadRealData = true;
            if (XMLInput.Name == "UseReal")
            {
                ConfigData = new Config(XMLInput.ReadOuterXml());

                LoadRealData = bool.Parse(ConfigData["LoadRealData"]);
            }

            if (XMLInput.Name == "Data")
            {
                // If Settings was absent the length is 0, and the result is an empty array.
                byte[] data = new byte[WaveformDataLength * 2];
                XMLInput.ReadBase64(data, 0, WaveformDataLength * 2);

                MyWaveformData = new short[WaveformDataLength];

                for (int i = 0; i < WaveformDataLength; i++)
                {
                    if (LoadRealData)
                    {
                        // Rebuilds each short high byte first, matching ToXML: 0xFF then 0xFE
                        // gives 0xFFFE, which the cast turns into -2.
                        MyWaveformData[i] = (short)(data[i * 2] << 8 | data[i * 2 + 1]);
                    }
                    else
                    {
                        MyWaveformData[i] = 0;
                    }
                }
            }
        }
        #endregion
    }
}
