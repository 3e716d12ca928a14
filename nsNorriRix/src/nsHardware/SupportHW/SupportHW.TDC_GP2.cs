using System;
namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Handles interface to the TDC_GP2 (Time to Digital converter) on the AL1G cards.
	/// See the TDC_GP2 Specs for more details about working with this device.
	/// </summary>
	public class TDC_GP2
	{
		const byte cmdWrite	= (byte)0x80;
		const byte cmdRead	= (byte)0xB0;
		const byte cmdInit	= (byte)0x70;
		const byte cmdReset	= (byte)0x50;
		const byte cmdStartCycle = (byte)0x1;
		const byte cmdStartTemp  = (byte)0x2;
		const byte cmdStartResonator = (byte)0x3;
		const byte cmdStartCalib = (byte)0x4;

		const byte TDC_CONTROL_RSTA  = (byte)0x08;
		const byte TDC_CONTROL_RSTH  = (byte)0x10;
		const byte TDC_CONTROL_INT   = (byte)0x20;
		const byte TDC_CONTROL_AUTEN = (byte)0x40;
		const byte TDC_CONTROL_BUSY  = (byte)0x80;
		
		TRegister regSize, regWrite, regRead, regCommand, regControl, timer;
		bool inAutomaticMode;

		#region Constructor
		/// <summary>
		/// Construct the object based upon the register level interface to the hardware.
		/// Requires that you pass a reference to the FPGA registers.  
		/// Throws an exception if the TDC_GP2 does not respond.
		/// </summary>
		public TDC_GP2(TRegister Size, TRegister Write, TRegister Read, TRegister Command, TRegister Control, TRegister Timereg)
		{
			inAutomaticMode = false;
			regSize		= Size;
			regWrite	= Write;
			regRead		= Read;
			regCommand	= Command;
			regControl	= Control;
			timer		= Timereg;
			WaitBusy(false);
			
			//* Assert reset */
			regControl.Set(TDC_CONTROL_RSTA);
			WaitBusy(false);

			HardwareReset();
			Reset();

			//* Set configuration 1 register */
			WriteRegister(1, 5587200);


			byte TDCResponse = (byte)ReadRegister(5);
			if (TDCResponse != 85)
				throw new ApplicationException("TDC_GP2 did not Respond.");
		}
		#endregion
		#region public methods
		/// <summary>
		/// Waits for the TDC_GP2 to become available for command.  Exits the routine only
		/// when the unit is ready or a timeout condition had exceeded.
		/// </summary>
		public void WaitBusy(bool ignoreAutomatic)
		{
			if (!ignoreAutomatic && inAutomaticMode)
				throw new ApplicationException("Can't touch the TDC Registers while in Automatic Mode");
			//* Wait for device ready */
			int	loopcount = 0;
			int timeout = 50000;
			timer.Set(500000);
			bool tm = false;
			while ((!tm) && ((int)timer.Get() > -1) && (loopcount < timeout))
			{
				if ((Status & TDC_CONTROL_BUSY) == 0)
				{
					tm = true;
					break;
				}
				loopcount ++;
			}
			if ((Status & TDC_CONTROL_BUSY) == TDC_CONTROL_BUSY)
				throw new ApplicationException("Timeout waiting for TDC");
		}
        /// <summary>
		/// Wait for the TDC_GP2 to assert the interrupt bit.
		/// </summary>
		/// <returns>Returns true if TDC_GP2 interrupted before timeout</returns>
        public bool WaitForInterrupt()
        {
			int loopcount = 0;
            //* until interrupt generated, or timeout */
			timer.Set(500000);
			bool tm = false;
			while ((tm == false) && ((int)timer.Get() > -1))
			{
				if ((Status & TDC_CONTROL_INT) == 0) 
				{
					tm = true;
					break;
				}
				loopcount++; 
			}

			return tm;
		}

		/// <summary>
		/// Sets the TDC_GP2 into calibration mode and determined what the Bin Size actually is.
		/// For a 40 MHz oscillator, the value should be approximately 24.564ps
		/// </summary>
		/// <returns></returns>
		public decimal GetBinSize()
		{
			WaitBusy(false);
			/* Write Configuration Registers to default values */
			WriteRegister(0, 0x210640);
			WriteRegister(1, 0x554100);
			WriteRegister(2, 0xE00000);
			WriteRegister(3, 0x380000);
			WriteRegister(4, 0x200000);
			WriteRegister(5, 0x000000);

			StartCalibrate();
			WaitForInterrupt();
			decimal retval = new decimal(0);

			/* Change to default Configuration 1, Start TDC */
			WriteRegister(1, 0x670000);

			/* Read result of calibration */
			UInt32 clk_value = (UInt32)ReadRegister(0) >> 16;
			if (clk_value != 0)
			{
				retval = (decimal)(250000.0 / (double)clk_value);
			}
			else
			{
				return 0;
			}
			return retval;
		}
		#endregion
		#region Public Properties
		public byte TDCSIZE 
		{
			get { return (byte)(regSize.Get() + 1);}
			set {WaitBusy(false); regSize.Set((byte)(value - 1));}
		}
		public UInt32 TDCWRITEDATA 
		{
			set {WaitBusy(false); regWrite.Set(value);}
		}
		public UInt32 TDCREADDATA 
		{
			get { WaitBusy(false); return regRead.Get();}
		}
		
		public byte TDCCMD 
		{
			get {return (byte)regCommand.Get();}
			set {WaitBusy(false); regCommand.Set(value);}
		}
		public byte TDCCONTROL 
		{
			get { return (byte)regControl.Get();}
			set {WaitBusy(false); regControl.Set(value);}
		}
		public byte Status {get{return TDCCONTROL;}}

		/// <summary>
		/// Writes a UInt32 to a specified TDC_GP2 Register.
		/// </summary>
		/// <param name="Register">The Register to write.  Valid Values are 0-5.</param>
		/// <param name="value">32 bits of Data, Left Shifted to the Proper Location for the selected register.</param>
		public void WriteRegister(byte Register, UInt32 value)
		{
			TDCSIZE = 32;                    /* 32 bit writes */
			TDCWRITEDATA = value;
			TDCCMD = (byte)(cmdWrite | Register);
		}

		/// <summary>
		/// Reads the value of a specified TDC_GP2 register.
		/// </summary>
		/// <param name="Register">The Register to Read.  Valid Values are 0-5 and 10.</param>
		/// <returns>32 bits of Data, Left Shifted to the Proper Location for the selected register.</returns>
		public UInt32 ReadRegister(byte Register)
		{
			UInt32 mask = 0;
			switch (Register)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					TDCSIZE = 40;	                /* 40 bit reads */
					mask = UInt32.MaxValue;
					break;
				case 4:
				case 10:
					TDCSIZE = 24;	                /* 24 bit reads */
					mask = 0xFFFF;
					break;
				case 5:
					TDCSIZE = 16;	                /* 16 bit read */
					mask = 0xff;
					break;
			}
			if (Register >= 10)
				Register -= 10;

			TDCWRITEDATA = 0;
			TDCCMD = (byte)(cmdRead | Register);
			
			//* return bits */
			return ((uint)TDCREADDATA & mask);
		}
		/// <summary>
		/// Toggles the Hardware Reset Line of the TDC_GP2.
		/// </summary>
		public void HardwareReset()
		{
			WaitBusy(false);
			// Assert reset, wait a little, deassert reset
			TDCCONTROL = TDC_CONTROL_RSTH;
			WaitBusy(false);
			TDCCONTROL = 0;
		}
		/// <summary>
		/// Sets the TDC_GP2 into Automatic mode.
		/// In this mode, the TDC_GP2 automatically does measurements and outputs the
		/// data on the PCI Bus.  There is no need for any other interaction
		/// Once in this mode, no other interactions are possible, so the GetBinSize
		/// and ResetandClearRegisters methods will fail.
		/// Method reuturns without error if the TDC_GP2 could not be put into automatic mode.
		/// </summary>
		public void SetAutomaticMode(bool flag)
		{
			WaitBusy(true);
			if (flag)
			{
				ReadRegister(0xA);                    /* read from status reg as dummy to start SPI cycle */
				WaitBusy(true);
				TDCCONTROL |= TDC_CONTROL_AUTEN;
				inAutomaticMode = true;
			}
			else
			{
				inAutomaticMode = false;
				TDCCONTROL &= unchecked((byte)~TDC_CONTROL_AUTEN);
			}
		}
		/// <summary>
		/// Tries to put the TDC_GP2 into a known state, by issuing a hardware and software
		/// reset, setting all of the config registers to defaults, and performing a temp
		/// cycle, that hopefully clears any stray interrupts, and leaves us in a valid
		/// state to do a temperature and bin size calibration.
		/// </summary>
		public void ResetandClearRegisters()
		{
			WaitBusy(false);
			HardwareReset();
			Reset();
			/* Set receive edge and TDC mode */
			WriteRegister(0, 0x210640);
			/* Write first default config register */
			WriteRegister(1, 0x554100);
			WriteRegister(2, 0xE80000);
			WriteRegister(3, 0x380000);
			WriteRegister(4, 0x200000);
			WriteRegister(5, 0x000000);

			StartTemp();
			WaitForInterrupt();
			Reset();
		}
		#endregion
		#region private methods
		private void WriteCommand(byte cmd)	/* 8 bit commands */
		{
			TDCSIZE = 8;
			TDCCMD = cmd;
		}
		#endregion
		#region command methods
		public void Reset()   { WriteCommand(cmdReset);}
		public void Init()    { WriteCommand(cmdInit);	 }
		public void StartCycle() { WriteCommand(cmdStartCycle); }
		public void StartCalibrate() { WriteCommand(cmdStartCalib); }
		public void StartResonator() { WriteCommand(cmdStartResonator); }
		public void StartTemp() { WriteCommand(cmdStartTemp); }
		#endregion
	}
}
