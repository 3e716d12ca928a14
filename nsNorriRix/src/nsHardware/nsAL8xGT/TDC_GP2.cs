/*
 * Drives a TDC-GP2 chip through six hardware registers: size, write data, read data, command,
 * control/status and a countdown timer. Every transfer stages a bit count in the size register and
 * any payload in the write register, then writes the command byte. Each public setter first polls
 * the status busy bit through WaitBusy. The constructor resets the chip and proves it responds by
 * writing register 1 and reading the value back. While automatic mode is set, any access that does
 * not bypass the guard throws.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL8xGT
{
    /// <summary>
    /// Class that abstracts the TDC-GP2 access
    /// </summary>
    public class TDC_GP2
    {
        const byte cmdWrite = 0x80; /*  write command on operation mode 00  */
        const byte cmdRead = 0xB0; /*  read command on operation mode 00  */
        const byte cmdInit = 0x70; /*  Initialization command on operation mode 00  */
        const byte cmdReset = 0x50; /*  Reset command (POR), clear all registers except config  */
        const byte cmdStartCycle = 0x01; /*  Start cycle on operation mode 00  */
        const byte cmdStartTemp = 0x02; /*  Start temperature measurement on operation mode 00  */
        const byte cmdStartResonator = 0x03; /*  Start resonator preparation period on operation mode 00 */
        const byte cmdStartCalib = 0x04; /*  Start Calibration cycle on operation mode 00 */

        private TRegister regSize;
        private TRegister regWrite;
        private TRegister regRead;
        private TRegister regCommand;
        private TRegister regControl;
        private TRegister timer;

        private bool inAutomaticMode;

        /// <summary>
        /// Throws ApplicationException if the register 5 readback does not match, so a constructed
        /// instance has already passed this echo test.
        /// </summary>
        public TDC_GP2(TRegister Size, TRegister Write, TRegister Read, TRegister Command, TRegister Control, TRegister Timereg)
        {
            inAutomaticMode = false;
            regSize = Size;
            regWrite = Write;
            regRead = Read;
            regCommand = Command;
            regControl = Control;
            timer = Timereg;

            this.WaitBusy(false);
            regControl.Set((byte)0x8);
            this.WaitBusy(false);

            this.HardwareReset();
            this.Reset();

            // 0x55 is the top byte of the 24-bit value written here, and the check below expects
            // it back through register 5.
            this.WriteRegister(0x1, 0x554100);
            byte rValue = (byte)this.ReadRegister(0x05);

            if (rValue != 0x55)  // should equal 0x55
            {
                throw new System.ApplicationException("TDC_GP2 did not Respond.");
            }

        }


        /// <summary>
        /// Polls bit 7 of Status until it clears. The loop stops after 50000 polls or once the
        /// timer, read as a signed int, goes negative. If the bit is still set after the loop, it
        /// throws. Passing true skips only the automatic-mode guard, not the wait.
        /// </summary>
        public void WaitBusy(bool ignoreAutomatic)
        {

            if ((!ignoreAutomatic) && (inAutomaticMode))
                throw new System.ApplicationException("Can't touch the TDC Registers while in Automatic Mode");
            
            int i = 0;
            int MAXTRIALS = 50000;

            timer.Set(0x7A120);  // ~ 0.5s timer
    
            bool done = false;
            while ((!done) && (((int)timer.Get()) > -1) && (i < MAXTRIALS))
            {
                if ((this.Status & 0x80) == 0)
                {
                    done = true;
                    break;   // It exits the loop
                }
                i++;
            }

            if ((this.Status & 0x80) == 0x80)
            {
                throw new System.ApplicationException("Timeout waiting for TDC");
            }
        }

        /// <summary>
        /// Polls bit 5 of Status, which reads 0 when an interrupt is pending. On timeout it returns
        /// false instead of throwing, and GetBinSize and ResetandClearRegisters ignore that result.
        /// </summary>
        public bool WaitForInterrupt()
        {
            int i = 0;
            timer.Set(0x7A120);   //0.5s timer

            bool fInterrupt = false;
            while ((!fInterrupt) && (((int)timer.Get()) > -1))
            {
                if ((this.Status & 0x20) == 0)
                {
                    fInterrupt = true;
                    break;
                }
                i++;
            }
            return fInterrupt;
        }

        /// <summary>
        /// Loads a fixed configuration, runs a calibration cycle and divides 250000 by the top 16
        /// bits of register 0. For example, r = 1000 gives 250. If the result is 0, it returns 0
        /// instead of dividing.
        /// </summary>
        public decimal GetBinSize()
        {
            this.WaitBusy(false);
            this.WriteRegister(0x00, 0x210640);
            this.WriteRegister(0x01, 0x554100);
            this.WriteRegister(0x02, 0xe00000); // 16 clocks
            this.WriteRegister(0x03, 0x380000);
            this.WriteRegister(0x04, 0x200000);
            this.WriteRegister(0x05, 0x0);

            this.StartCalibrate();
            this.WaitForInterrupt();
            decimal ret = 0;
            // Register 1 is rewritten before register 0 is read. This changes the value that the
            // readback below returns.
            this.WriteRegister(0x01, 0x670000);
            uint r = this.ReadRegister(0x0) >> 16;
            if (r > 0) {
                ret = (decimal)(250000.0 / r);
            } else  {
                return 0;
            }

            return ret;
        }

         /*
        * Set the SIZE register (General Configuration)
        * This is really just setting the size in bits of the
        * data to be written to the TDC.  We'll handle the 
        * docuemnted TDCSIZE-1 style in the code
        */
        public byte TDCSIZE
        {
            // The hardware holds size minus one, so this getter and setter convert. Setting 32
            // stores 31, and reading then returns 32.
            get
            {
                return (byte)(regSize.Get() + 1);
            }
            set
            {
                this.WaitBusy(false);
                regSize.Set((byte)(value - 1));
            }
        }
        /**
        * Set the Data to be written
        */
        public uint TDCWRITEDATA
        {
            set
            {
                this.WaitBusy(false);
                regWrite.Set(value);
            }
        }

        /**
     * Get the Data that was read
     */
        public uint TDCREADDATA
        {
            get
            {
                this.WaitBusy(false);
                return regRead.Get();
            }
        }

        /**
 * Set the Command Register
 */
        public byte TDCCMD
        {
            get
            {
                return (byte)regCommand.Get();
            }
            set
            {
                this.WaitBusy(false);
                regCommand.Set(value);
            }
        }

         /**
    * Get the Control Register
    */
        public byte TDCCONTROL
        {
            get
            {
                return (byte)regControl.Get();
            }
            set
            {
                this.WaitBusy(false);
                regControl.Set(value);
            }
        }

        /**
 * Get the STATUS Register
 */
        public byte Status
        {
            // The TDCCONTROL getter does not call WaitBusy. That matters because WaitBusy polls
            // this property, and a waiting getter would recurse.
            get
            {
                return this.TDCCONTROL;
            }
        }

        /// <summary>
        /// Size and data must be staged before the command byte, because writing the command starts
        /// the transfer.
        /// </summary>
        public void WriteRegister(byte Register, uint value)
        {
            this.TDCSIZE = 32;
            this.TDCWRITEDATA = value;
            this.TDCCMD = (byte)(cmdWrite | Register);
        }

        /// <summary>
        /// Unlisted register numbers leave mask at 0 and the size unchanged, so those reads return
        /// 0. A 40-bit read keeps only its low 32 bits through the mask.
        /// </summary>
        public uint ReadRegister(byte Register)
        {
            uint mask = 0;
            switch (Register)
            {
                case 0x00:
                case 0x01:
                case 0x02:
                case 0x03:
                    this.TDCSIZE = 40;
                    mask = 0xFFFFFFFF;
                    break;
                case 0x04: // fall through
                case 0x0A:
                    this.TDCSIZE = 24;
                    mask = 0x0000FFFF;
                    break;
                case 0x05:
                    this.TDCSIZE = 16;
                    mask = 0x000000FF;
                    break;
            }
            // Numbers from 0x0A upward map to the chip address minus 0x0A. For example, 0x0A reads
            // address 0 with a 24-bit size and a 16-bit mask.
            if (Register >= 0x0a)
            {
                Register -= 0x0a;
            }

            this.TDCWRITEDATA = 0; // Hey this forces us to write some data to get data back in 40bit format
            this.TDCCMD = (byte)(cmdRead | Register);
            return this.TDCREADDATA & mask;
        }

        /// <summary>
        /// Pulses bit 4 of the control register high and then low, waiting for the chip to be idle
        /// before each write.
        /// </summary>
        public void HardwareReset()
        {
            this.WaitBusy(false);
            this.TDCCONTROL = 0x10;  // Set bit 4
            this.WaitBusy(false);
            this.TDCCONTROL = 0x00;
        }

        /// <summary>
        /// The entry wait passes true so that automatic mode can be turned off while it is active.
        /// Register 0x0A is read before bit 6 is set.
        /// </summary>
        public void SetAutomaticMode(bool flag)
        {
            this.WaitBusy(true);
            if (flag)
            {
                this.ReadRegister(0x0A);
                this.WaitBusy(true);
                // The compound setter calls WaitBusy(false), so it must run before inAutomaticMode
                // becomes true, or it would throw.
                this.TDCCONTROL |= 0x40;
                this.inAutomaticMode = true;
            }
            else
            {
                // The flag is cleared first because clearing bit 6 goes through the guarded
                // TDCCONTROL setter.
                this.inAutomaticMode = false;
                this.TDCCONTROL &= 0xBF;
            }
        }

        /// <summary>
        /// Repeats the constructor's reset pair and loads the same set as GetBinSize except
        /// register 2. It then runs a temperature measurement, waits for its interrupt and issues a
        /// final reset command.
        /// </summary>
        public void ResetandClearRegisters()
        {
            this.WaitBusy(false);
            this.HardwareReset();
            this.Reset();
            this.WriteRegister(0x00, 0x210640);
            this.WriteRegister(0x01, 0x554100);
            this.WriteRegister(0x02, 0xe80000);
            this.WriteRegister(0x03, 0x380000);
            this.WriteRegister(0x04, 0x200000);
            this.WriteRegister(0x05, 0x0);
            this.StartTemp();
            this.WaitForInterrupt();
            this.Reset();
        }

        /// <summary>
        /// An 8-bit transfer carries only the command byte, so the write register is left
        /// untouched.
        /// </summary>
        private void WriteCommand(byte cmd)
        {
            this.TDCSIZE = 8;
            this.TDCCMD = cmd;
        }
        public void Reset()
        {
            this.WriteCommand(cmdReset);
        }
        public void Init()
        {
            WriteCommand(cmdInit);
        }

        public void StartCycle()
        {
            WriteCommand(cmdStartCycle);
        }

        public void StartCalibrate()
        {
            WriteCommand(cmdStartCalib);
        }

        public void StartResonator()
        {
            WriteCommand(cmdStartResonator);
        }

        public void StartTemp()
        {
            WriteCommand(cmdStartTemp);
        }

    }
}
