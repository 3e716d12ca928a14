/*
 * Wraps one sampled waveform, held either as signed bytes or as 16-bit samples, together with its
 * acquisition parameters. The constructor chosen fixes dataType, and Length and the indexer read
 * from the matching array, so consumers see one short-valued sequence whatever the storage.
 * PDWFParam bundles sample rate, input range, start times and bit depth.
 */
using System;

namespace nsNorriRix.nsAPI
{
    public class PDWaveForm
    {
        enum eDataType { Byte, Short };
        private eDataType dataType;

        private sbyte[] _wfDataByte;
        private short[] _wfDataShort;
        public PDWFParam wfParams;
        /// <summary>
        /// Only the array matching the constructor used is set; the other property returns null.
        /// </summary>
        public sbyte[] wfDataByte
        {
            get
            {
                return _wfDataByte;
            }
        }
        public short[] wfDataShort
        {
            get
            {
                return _wfDataShort;
            }
        }
        public int Length
        {
            get
            {
                if (dataType == eDataType.Byte)
                {
                    return _wfDataByte.Length;
                }
                else if (dataType == eDataType.Short)
                {
                    return _wfDataShort.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Byte samples widen to short unchanged, so 8-bit data stays within -128..127 while 16-bit
        /// data spans the full short range. An index outside the array throws.
        /// </summary>
        public short this[int index]
        {
            get
            {
                if (dataType == eDataType.Byte)
                {
                    return _wfDataByte[index];
                }
                else if (dataType == eDataType.Short)
                {
                    return _wfDataShort[index];
                }
                else
                {
                    return 0;
                }
            }
        }

        public PDWaveForm(sbyte[] data, PDWFParam param)
        {
            _wfDataByte = data;
            wfParams = param;
            dataType = eDataType.Byte;
        }

        public PDWaveForm(short[] data, PDWFParam param)
        {
            _wfDataShort = data;
            wfParams = param;
            dataType = eDataType.Short;
        }
    }


    public class PDWFParam
    {
        public Frequency sampRate;
        public Voltage inputRange;
        public Time WFStart;
        public Time AcqStart;
        /// <summary>
        /// The default of 8 is always replaced by the constructor's bits argument.
        /// </summary>
        public int dataBits = 8;

        public PDWFParam(Frequency samp_rate, Voltage input_range,Time start,Time acqStart, int bits)
        {
            sampRate = samp_rate;
            inputRange = input_range;
            WFStart = start;
            AcqStart = acqStart;
            dataBits = bits;
        }
    }
}
