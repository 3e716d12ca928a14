/*
 * Brings up one acquisition board and exposes its low-level services. The constructor creates the
 * FPGA object through the overridable CreateFPGA, reads the feature map from the user EEPROM over
 * the FPGA's I2C bus, resolves the base clock rate, powers up the DAC bank and programs the clock
 * PLL. ProgramPLL depends on _baseRate and Features, so it must run after both are set. The class
 * also reads test voltages, busy-waits on the FPGA timer and pre-distorts gain curves, and
 * DACS_212 wraps a single DAC addressed by index or by name.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL212
{
    public class HW_212
    {
        public EEPROM_24xx64 userEEPROM;
        public DACS_212 dacs;
        public FPGA_212 FPGA;
        private eBaseRate_AL212 _baseRate;
        public ALFeatureMap Features;

        // The FeatureMap is a 32 bit int that tells us about what features are available with out specific board

        // Public Functions
        public HW_212(long BoardNumber)
            : this(BoardNumber, false)
        {
        }

        public HW_212(long BoardNumber, bool LoadRBF)
            : this(BoardNumber, LoadRBF, eBaseRate_AL212.Default)
        {

        }

        /// <summary>
        /// Order matters: the FPGA comes first, because the EEPROM, DACs and PLL all reach the
        /// hardware through it. The rate is chosen only on revision 2 boards: an explicit BaseRate
        /// wins, otherwise a valid feature map with DefaultPLL 1 forces 200 MHz, and otherwise
        /// _baseRate is left unassigned.
        /// </summary>
        public HW_212(long BoardNumber, bool LoadRBF, eBaseRate_AL212 BaseRate)
        {
            try
            {
                this.CreateFPGA(BoardNumber, LoadRBF);

                this.userEEPROM = new EEPROM_24xx64(this.FPGA.i2c);

                // Read FeatureMap get features and baseRate
                Features = new ALFeatureMap(userEEPROM.Data);
                if (IsRevB_Board)
                {
                    // Do we have an override
                    if (BaseRate != eBaseRate_AL212.Default)
                    {
                        this._baseRate = BaseRate;
                    }
                    else
                    {
                        // Check Eeprom
                        if (Features.ValidFearuteMap)
                        {
                            if (Features.DefaultPLL == 1)
                                this._baseRate = eBaseRate_AL212.Force_200MHz;
                        }
                    }
                }

                // Derived boards can reject the board here, while the base check always passes.
                if (!this.CheckCustomerNumber())
                {
                    throw new exHardware(String.Format("The Customer Number is invalid for this Board."));
                }

                this.dacs = new DACS_212(this.FPGA.RegDac1);

                // Default settling values 
                dacs.SetSettleTime(0, 600000);		// A Input Offset = 600uS
                dacs.SetSettleTime(1, 600000);		// B Input Offset = 600uS

                // Revisions above 250 are written to PCBREV as 0, but ProgramPLL and IsRevB_Board
                // still read BoardRevision directly.
                int rev = FPGA.BoardRevision;
                if (rev > 250)
                {
                    rev = 0;
                }

                FPGA.PCBREV = (byte)rev;
                this.ProgramPLL();

                // FPGA.TGC6dBGain=1 for all but AL210
                if (rev == 1)
                {
                    FPGA.TGC6dBGAIN = 0;
                }
                else
                {
                    FPGA.TGC6dBGAIN = 1;
                }

                /*
                 * This is required so the DACs work...
                 */
                FPGA.ENCPOWER = 1;


                /*
                 * Turn on Taxi and MaxTrigtRate
                 */
                if (IsRevB_Board)
                {
                    FPGA.MAXEN_Trigout = 1;
                    FPGA.DISGLITCH = 1;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary>
        /// Called from the base constructor before any other setup, so an override must set FPGA
        /// and cannot rely on anything a derived constructor body would assign.
        /// </summary>
        protected virtual void CreateFPGA(long BoardNumber, bool LoadRBF)
        {
            FPGA = new FPGA_212(BoardNumber, LoadRBF);
        }

        /// <summary>
        /// Overriden in H500 to check ranges and enforce customer number
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckCustomerNumber()
        {
            return true;
        }

        /// <summary>
        /// A channel above 15 throws. The result is ADCDATA times the channel's factor divided by
        /// 1000, plus 2.048; ADCDATA 1000 on channel 0 gives 1000 × 0.0112 + 2.048 = 13.248 V.
        /// </summary>
        public double ReadTestAD(int channel)
        {
            // Returns volts corresponding to the selected test channel on the A/D

            double[] impedances = { 11.2, 11.2, 1.665, 1.000, 1.000, 1.000, 1.665, 4.65, 1.665, 3.000, 1.665, 2.000, 1.665, 1.665, 1.100, 1.665 };
            if (channel > 15)
                throw new exHardware("Invalid Test A/D Channel Number");

            FPGA.ADCSEL = (byte)channel;
            int i = 0;
            // Polls at most 1,000,000 times for the conversion to finish, then throws a timeout.
            while (this.FPGA.ADCBUSY == 1)
            {
                i++;
                if (i > 1000000) throw new exHardware("Timeout Waiting for Test A/D");
            }

            // Because of the timing it takes for the uP to do the above, we want to sample the
            // correct ADCDATA and would like to wait till the next one comes in, so force another conversion.
            FPGA.ADCSEL = (byte)channel;
            i = 0;
            while (this.FPGA.ADCBUSY == 1)
            {
                i++;
                if (i > 1000000) throw new exHardware("Timeout Waiting for Test A/D");
            }

            double ad = this.FPGA.ADCDATA * (impedances[channel] / 1000) + 2.048;
            return ad;
        }

        

        // Private/protected Functions
        protected void pll_set(long data)
        {
            // Shifts the low 24 bits of data out MSB first: each PLLSC pulse clocks in the bit on
            // PLLSD, and the final PLLCILE pulse latches the word, so higher bits of data are
            // ignored.
            FPGA.PLLCILE = 0;
            FPGA.PLLSC = 0;

            for (int i = 23; i >= 0; i--)
            {
                FPGA.PLLSD = (byte)((data >> i) & 1);
                FPGA.PLLSC = 1;
                FPGA.PLLSC = 0;
            }

            FPGA.PLLCILE = 1;
            FPGA.PLLCILE = 0;
        }

        /// <summary>
        /// Uses the same 24-bit MSB-first shift as pll_set on the revision 2 lines: MAXPLLCE is
        /// raised before the shift and left at 1, and MAXPLLLE is pulsed to latch the word.
        /// </summary>
        protected void pll_set_max(long data)
        {

            FPGA.MAXPLLCE = 1;
            FPGA.MAXPLLLE = 0;
            FPGA.MAXPLLCLK = 0;

            for (int i = 23; i >= 0; i--)
            {
                FPGA.MAXPLLDAT = (byte)((data >> i) & 1);
                FPGA.MAXPLLCLK = 1;
                FPGA.MAXPLLCLK = 0;
            }

            FPGA.MAXPLLLE = 1;
            FPGA.MAXPLLLE = 0;
        }

        /// <summary>
        /// Programs the PLL according to board revision, and revisions other than 0, 1 and 2 get no
        /// PLL writes. Both paths end by polling PLLSTATUS until it reads 1, TIMER drops below 0 or
        /// 500000 reads pass, whichever comes first.
        /// </summary>
        protected void ProgramPLL()
        {
            int i, nummes;
            bool lock_b;

            if (FPGA.BoardRevision == 0 || FPGA.BoardRevision == 1)
            {
                // The first two words double as a link test: PLLSTATUS must read 1 after the first
                // and 0 after the second, or an exception is thrown.
                pll_set(0x032L);
                if (this.FPGA.PLLSTATUS != 1)
                    throw new exHardware("Communications with the PLL could not be established");

                pll_set(0x072L);
                if (this.FPGA.PLLSTATUS != 0)
                    throw new exHardware("Communications with the PLL could not be established");

                pll_set(0x01aL);

                // Revisions 1 and 0 differ only in this word.
                if (FPGA.BoardRevision == 1)
                {
                    pll_set(0x093L);
                }
                else
                {
                    pll_set(0x013L);	// original value
                }
                pll_set(0x100028L);
                pll_set(0x03201L);

                i = 0;
                nummes = 500000;
                FPGA.TIMER = 7500000; // 30ms
                lock_b = false;
                while (!lock_b && FPGA.TIMER > -1 && i < nummes)
                {
                    lock_b = (this.FPGA.PLLSTATUS == 1);
                    i++;
                }
            }
            else if (FPGA.BoardRevision == 2)
            {
                pll_set_max(0x032L);
                pll_set_max(0x072L);
                pll_set_max(0x01aL);

                // Force_200MHz selects MAXMode 0 and its word set, and any other rate takes the
                // 250 MHz path with MAXMode 1. A valid feature map must advertise PLL10 or PLL15
                // for the chosen rate, while an invalid map skips the check.
                if (this._baseRate == eBaseRate_AL212.Force_200MHz)
                {
                    
                    if (Features.ValidFearuteMap)
                    {
                        if (!Features.PLL10)
                            throw new exHardware("This board does not support a 200 MHz PLL");
                    }

                    this.FPGA.MAXMode = 0;
                    pll_set_max(0x093L);
                    pll_set_max(0x1000c8L);
                    pll_set_max(0x01901L);
                }
                else
                {
                    // 250 MHz..
                    if (Features.ValidFearuteMap)
                    {
                        if (!Features.PLL15)
                            throw new exHardware("This board does not support a 250 MHz PLL");
                    }

                    this.FPGA.MAXMode = 1;
                    pll_set_max(0x093L);
                    pll_set_max(0x1000c8L);
                    pll_set_max(0x01f09L);
                }
                i = 0;
                // Unlike the revision 0/1 path, status is sampled once before TIMER is loaded, so
                // an already locked PLL skips the loop.
                lock_b = (FPGA.PLLSTATUS == 1);
                nummes = 500000;
                FPGA.TIMER = 7500000;
                while (!lock_b && FPGA.TIMER > -1 && i < nummes)
                {
                    lock_b = (this.FPGA.PLLSTATUS == 1);
                    i++;
                }
            }
        }
        
        public void WaitForDACSettle() { this.dacs.WaitForDACSettle(); }
        /// <summary>
        /// Busy-waits until the FPGA timer, loaded with delay, goes negative, with no poll limit.
        /// </summary>
        public void HWWait(int delay)
        {
            this.FPGA.TIMER = delay;
            while (this.FPGA.TIMER > -1) ;
        }

        /// <summary>
        /// oldgain models the gain actually reached as moving 1/5.51 of the way toward each written
        /// value, so each write overshoots the request. Example: InitialGain 1000 and Gains {2000}
        /// give corrected[0] = 1000 × 5.51 + 1000 + 0.5, truncated to 6510, and oldgain becomes
        /// 1000 + 5510/5.51 = 2000. Values are clamped to 0..16383 before oldgain is updated. The
        /// result has Gains.Length + 1 entries, the last repeating the final requested gain, and
        /// empty Gains gives {0}.
        /// </summary>
        public short[] CorrectedGains(short InitialGain, short[] Gains)
        {
            // InitialGain and Gains are full scale
            // Returns corrected gains with same dimensions

            double gscale = 5.51;
            short gmax = 16383;
            short gmin = 0;

            short[] corrected = new short[Gains.Length + 1];
            double oldgain = InitialGain;
            for (int i = 0; i < Gains.Length; i++)
            {
                corrected[i] = (short)Math.Max(gmin, Math.Min(gmax, (Gains[i] - oldgain) * gscale + oldgain + .5));
                oldgain += (corrected[i] - oldgain) / gscale;
            }
            // Make the length of corrected the same as gains to make things simple
            if (Gains.Length > 0)
                corrected[Gains.Length] = Gains[Gains.Length - 1];
            return corrected;
        }


        // Properties
        public bool IsRevB_Board
        {
            get
            {
                return FPGA.BoardRevision == 2;
            }
        }

        /// <summary>
        /// Revision 2 reports 250 for Force_250MHz or Default and 200 for any other setting, and
        /// other revisions always report 200.
        /// </summary>
        public int BaseRate
        {
            get
            {
                if (IsRevB_Board)
                {
                    if (_baseRate == eBaseRate_AL212.Force_250MHz || _baseRate == eBaseRate_AL212.Default)
                    {
                        return 250;
                    }
                    else
                    {
                        return 200;
                    }
                }
                else
                {
                    return 200;
                }
            }
        }

        // Inner Classed
        public class DACS_212
        {
            // Private Variables
            private IDAC[] adacs;	//array of Max5306

            // Constructor
            public DACS_212(IRegDAC RegDac1)
            {
                // Only one DAC exists, so every channel maps to adacs[0], which is powered up at
                // construction.
                this.adacs = new IDAC[1];
                this.adacs[0] = new Max5306(ref RegDac1);

                foreach (IDAC a in adacs)
                    a.PowerUp();
            }

            // Conventience Methods
            public void SetSettleTime(byte chan, int value)
            {
                this.adacs[0].SetSettleTime(chan, value);
            }

            /// <summary>
            /// Sleeps once for the longest pending settle time, then clears them all so a repeat
            /// call returns at once; a TimeSpan tick is 100 ns, and the sleep lasts 10 × max ticks.
            /// </summary>
            public void WaitForDACSettle()
            {
                int max = 0;
                foreach (IDAC a in adacs)
                {
                    if (a.SettleTime > max)
                        max = a.SettleTime;
                    a.SettleTime = 0;
                }

                if (max > 0)
                {
                    System.TimeSpan ts = new System.TimeSpan(10 * max);
                    System.Threading.Thread.Sleep(ts);
                }
            }

            /// <summary>
            /// The channel checks accept 0 through 8, and the limits are the same for every
            /// channel.
            /// </summary>
            public int MaxValue(byte chan)
            {
                if (chan > 8)
                    throw new exInvalidChannel(chan);
                return this.adacs[0].MaxValue;
            }

            public int MinValue(byte chan)
            {
                if (chan > 8)
                    throw new exInvalidChannel(chan);
                return this.adacs[0].MinValue;
            }

            public void SetDAC(byte chan, UInt16 value)
            {
                if (chan > 8)
                    throw new exInvalidChannel(chan);

                byte idac = 0;
                // chan % 8 picks the output on the single DAC.
                byte channel = (byte)(chan % 8);

                this.adacs[idac][channel] = value;
            }

            public UInt16 ReadDAC(byte chan)
            {
                if (chan > 8)
                    throw new exInvalidChannel(chan);

                byte idac = 0;
                byte channel = (byte)(chan % 8);

                return this.adacs[idac][channel];
            }

            public UInt16 this[byte index]
            {
                get { return this.ReadDAC(index); }
                set { this.SetDAC(index, value); }
            }

            public int Resolution(string Name)
            {
                return this.adacs[0].Resolution;
            }

            /// <summary>
            /// Maps the eight named outputs to indices 0..7, and any other name throws.
            /// </summary>
            private byte NameToIndex(string Name)
            {
                switch (Name)
                {
                    case "A_InputOffset": return 0;
                    case "B_InputOffset": return 1;
                    case "VideoBalance": return 2;
                    case "ADOffset": return 3;
                    case "ThresholdTrigRef": return 4;
                    case "BNCTriggerRef": return 5;
                    case "ADVernierGain": return 6;
                    case "VideoBias": return 7;
                    default: throw new ApplicationException("Invalid DAC Name, " + Name);
                }
            }

            /// <summary>
            /// Lets callers address outputs by name, so dacs["VideoBias"] reads channel 7.
            /// </summary>
            public UInt16 this[String sindex]
            {
                get
                {
                    UInt16 r = 0;
                    r = this.ReadDAC(NameToIndex(sindex));
                    return r;
                }
                set
                {
                    this.SetDAC(NameToIndex(sindex), value);
                }
            }
        }

    }
}
