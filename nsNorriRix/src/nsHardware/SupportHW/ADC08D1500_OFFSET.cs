/*
 * Two two-channel IDAC implementations that turn a 0..4095 value into settings on a shared chip
 * object: the first writes an offset magnitude plus a side flag, the second writes a scaled
 * full-scale value. Both keep a cached value and a state per channel. Channels start powered down,
 * PowerUp marks them uninitialized, and the first SetDAC on a channel writes the chip and marks it
 * ready. A chip write raises a pending settle time that WaitForSettle sleeps for and then clears.
 * ReadPhantom returns the cached value, while ReadDAC returns 0.
 */
using System;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
    [Serializable]
    public class ADC08D1500_OFFSET : IDAC
    {
        private UInt16[] Value;
        private eDACState[] State;
        private int[] SettleTimes;
        private int _SettleTime;
        private ADC08D1500Type chip;

        public ADC08D1500_OFFSET(ADC08D1500Type Chip)
        {
            chip = Chip;
            Value = new UInt16[2];
            State = new eDACState[2];
            SettleTimes = new int[2];
            for (int i = 0; i < 2; i++)
            {
                State[i] = eDACState.PoweredDown;
                // Settle times are in microseconds, because WaitForSettle turns them into 10 ticks
                // of 100 ns each, so 50000 gives a 50 ms sleep.
                SettleTimes[i] = 50000; // 50ms
            }
        }

        public void SetSettleTime(byte chan, int value)
        {
            // Only channels 0 and 1 exist; any larger byte is rejected before the arrays are
            // indexed.
            if (chan > 1)
                throw new exInvalidChannel(chan);
            SettleTimes[chan] = value;
        }

        public int SettleTime
        {
            get { return _SettleTime; }
            set { _SettleTime = value; }
        }
        #region IDAC Members

        public int MaxValue
        {
            get { return 4095; }
        }

        public int MinValue
        {
            get { return 0; }
        }

        public int Resolution
        {
            get { return 8; }
        }

        public void PowerUp()
        {
            for (int i = 0; i < 2; i++)
                State[i] = eDACState.Uninitlized;
        }

        public void PowerDown()
        {
            for (int i = 0; i < 2; i++)
                State[i] = eDACState.PoweredDown;
        }

        public void SetDAC(byte chan, UInt16 data)
        {
            if (chan > 1)
                throw new exInvalidChannel(chan);
            if (State[chan] == eDACState.PoweredDown)
                throw new exDACPoweredDown();
            // An unchanged value skips the chip write, unless the channel is uninitialized. After
            // PowerUp the first write therefore always reaches the chip, even if the cached value
            // already matches.
            if (Value[chan] != data || State[chan] == eDACState.Uninitlized)
            {
                Value[chan] = data;
                
                // the maximum shift is between min and 0 or max.
                if (chan == 0)
                {
                    // Values below 2047 send the distance below midscale with flag 1; all others
                    // send the distance above 2048 with flag 0, each divided by 8. For example,
                    // 1000 gives 1047/8 = 130 with flag 1, and 3000 gives 952/8 = 119 with flag 0.
                    // 2047 gives -1/8, which truncates to 0, so both ends reach at most 255.
                    if(data < 2047)
                        chip.iOffset((2047 - data) / 8, 1);
                    else
                        chip.iOffset((data - 2048) / 8, 0);
                }
                else
                {
                    if(data < 2047)
                        chip.qOffset((2047 - data) / 8, 1);
                    else
                        chip.qOffset((data - 2048) / 8, 0);
                }
                
                // The pending settle time keeps the largest channel time since the last wait.
                // Writes on channel 0 (50000) and channel 1 (20000) leave 50000.
                if (_SettleTime < SettleTimes[chan])
                    _SettleTime = SettleTimes[chan];
            }
            // The channel becomes ready even when the write was skipped as unchanged.
            State[chan] = eDACState.Ready;
        }

        public UInt16 ReadDAC(byte chan)
        {
            return 0;
        }

        public UInt16 ReadPhantom(byte chan)
        {
            if (chan > 1)
                throw new exInvalidChannel(chan);
            if (State[chan] == eDACState.PoweredDown)
                throw new exDACPoweredDown();
            if (State[chan] == eDACState.Uninitlized)
                throw new exDACUninitlized();
            return Value[chan];
        }

        #endregion IDAC Members

        #region IDAC Members


        /// <summary>
        /// Reading through the indexer returns the cached value and throws unless the channel is
        /// ready. Assigning through it goes through SetDAC, including its change check and settle
        /// bookkeeping.
        /// </summary>
        public UInt16 this[byte index]
        {
            get
            {
                return ReadPhantom(index);
            }
            set
            {
                SetDAC(index, value);
            }
        }

        #endregion

        public void WaitForSettle()
        {
            // One microsecond is 10 ticks, so 2000 µs becomes a TimeSpan of 20000 ticks, which is
            // 2 ms.
            TimeSpan ts = new TimeSpan((long)(10 * _SettleTime));
            Thread.Sleep(ts);
            // Clearing the pending time means the next wait covers only writes made after this
            // one.
            _SettleTime = 0;
        }
    }

    /// <summary>
    /// Same channel state machine and settle bookkeeping as the offset DAC; only the value sent to
    /// the chip differs.
    /// </summary>
    [Serializable]
    public class ADC08D1500_FSVA : IDAC
    {
        private UInt16[] Value;
        private eDACState[] State;
        private int[] SettleTimes;
        private int _SettleTime;
        private ADC08D1500Type chip;

        public ADC08D1500_FSVA(ADC08D1500Type Chip)
        {
            chip = Chip;
            Value = new UInt16[2];
            State = new eDACState[2];
            SettleTimes = new int[2];
            for (int i = 0; i < 2; i++)
            {
                State[i] = eDACState.PoweredDown;
                SettleTimes[i] = 50000; // 50ms
            }
        }

        public void SetSettleTime(byte chan, int value)
        {
            if (chan > 1)
                throw new exInvalidChannel(chan);
            SettleTimes[chan] = value;
        }

        public int SettleTime
        {
            get { return _SettleTime; }
            set { _SettleTime = value; }
        }
        #region IDAC Members

        public int MaxValue
        {
            get { return 4095; }
        }

        public int MinValue
        {
            get { return 0; }
        }

        public int Resolution
        {
            get { return 8; }
        }

        public void PowerUp()
        {
            for (int i = 0; i < 2; i++)
                State[i] = eDACState.Uninitlized;
        }

        public void PowerDown()
        {
            for (int i = 0; i < 2; i++)
                State[i] = eDACState.PoweredDown;
        }

        public void SetDAC(byte chan, UInt16 data)
        {
            if (chan > 1)
                throw new exInvalidChannel(chan);
            if (State[chan] == eDACState.PoweredDown)
                throw new exDACPoweredDown();
            if (Value[chan] != data || State[chan] == eDACState.Uninitlized)
            {
                // The full-scale setting is the value divided by 8, so 0..4095 maps to 0..511
                // (4095/8 = 511).
                Value[chan] = data;
                               
                // the maximum shift is between min and 0 or max.
                if (chan == 0)
                    chip.iFSVA = data/8;
                else
                    chip.qFSVA = data/8;

                if (_SettleTime < SettleTimes[chan])
                    _SettleTime = SettleTimes[chan];
            }
            State[chan] = eDACState.Ready;
        }

        public UInt16 ReadDAC(byte chan)
        {
            return 0;
        }

        public UInt16 ReadPhantom(byte chan)
        {
            if (chan > 1)
                throw new exInvalidChannel(chan);
            if (State[chan] == eDACState.PoweredDown)
                throw new exDACPoweredDown();
            if (State[chan] == eDACState.Uninitlized)
                throw new exDACUninitlized();
            return Value[chan];
        }

        #endregion IDAC Members

        #region IDAC Members


        public UInt16 this[byte index]
        {
            get
            {
                return ReadPhantom(index);
            }
            set
            {
                SetDAC(index, value);
            }
        }

        #endregion

        public void WaitForSettle()
        {
            TimeSpan ts = new TimeSpan((long)(10 * _SettleTime));
            Thread.Sleep(ts);
            _SettleTime = 0;
        }
    }
}
