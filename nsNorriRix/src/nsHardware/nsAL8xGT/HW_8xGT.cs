using System;

namespace nsNorriRix.nsHardware.nsAL8xGT
{
	#region HW_8xGT
	[Serializable]
	public class HW_8xGT
	{
		//----------SLAVE CLASSES
		public SupportHW.EEPROM_24xx64 userEEPROM;
		public FPGA_8xGT FPGA;
		public DACS_8xGT dacs;
		public TestADConverters testads;

		public long AmountOfMemory;
		public SupportHW.ADC08D1500Type ADChip;
		public SupportHW.ADC08D1500 ADChip_00;
		public SupportHW.ADC08D1520 ADChip_20;
		public byte ADCType;
		public Calibration_Data cal;

		public SupportHW.ADM1032 TempMonitorFPGA;
		public SupportHW.ADM1032 TempMonitorADC;
		public SupportHW.TDC_GP2 gp2;
		public ALFeatureMap Features;

		// Memory
		public SupportHW.EEPROM_24xx02 spd_Memory0;
		public SupportHW.EEPROM_24xx02 spd_Memory1;
		public byte MemoryVersion;
		public byte MemoryStamp;

		// used to make sure that if we are in external mode 
		public bool extClock;

		public eBoardStyle boardStyle;
		public bool isxGTe
		{
			get
			{
                return FPGA.DeviceID == 0x8311;
			}
		}

		public HW_8xGT(long BoardNumber) : this(BoardNumber, true, false)
		{
		}

        public bool DemuxAlignedOK = false;

		public HW_8xGT(long BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			try
			{
				CreateFPGA(BoardNumber, LoadRBF, HighSpeed);

                boardStyle = FPGA.boardStyle;
				FPGA.PLLFLIP = 1;
				FPGA.ENCHIDIR = 0;
				FPGA.ENCLOWDIR = 0;
				FPGA.TESTPOWER = 0;
				FPGA.ENCPOWER = 0;
				FPGA.INTERLEAVEW = 0;
				FPGA.CALIBRATE = 0;
				FPGA.ADPOWER = 0;
				FPGA.AMPDISABLE = 0;
				FPGA.LED1 = LedColors.Yellow;
				FPGA.LED2 = LedColors.Yellow;
				FPGA.LED3 = LedColors.Yellow;
				FPGA.LED4 = LedColors.Yellow;
				FPGA.BNC50OHMS = 0;
				FPGA.BNCOUTPUT = 0;
				FPGA.USER_WP = 1;
				FPGA.EEPRE = 0;
				FPGA.CLOCK50OHMS = 0;
				FPGA.CLOCKMODE = 0;
				FPGA.ADCLOCKEN = 1;

				FPGA.PLLCHIPENABLE = 0;			// low-asserted enable for pll
				FPGA.IOENABLE = 1;
				FPGA.SELECT_3G = 1;
				FPGA.PLLCHIPENABLE = 1;			// low-asserted enable for pll

				try
				{
					//
					// this is a strange bit-- it turns on over-temp detection for
					// the A/D board, we need to check for a bad fan though, as the
					// registers tend to go bad
					//
					FPGA.REFENABLE = 1;				// low-asserted enable for pll
					FPGA.PCR_OVERTEMP = 1;
					// we need to power the new boards
					if( isxGTe )
						FPGA.PCR_POWERON = 1;

					//
					// start by initializing the memories.  We need to know how big the 
					// eventual data buffers are going to be.
					//
					userEEPROM	= new SupportHW.EEPROM_24xx64(FPGA.i2c_1);
					cal			= new Calibration_Data(userEEPROM.Data);
					cal.subBoardType = FPGA.subSystemID;
					Features	= new ALFeatureMap(userEEPROM.Data);
					int PCBRev		= FPGA.BoardRevision;
					if( PCBRev > 250 )
						PCBRev		= 0;
					FPGA.PCBREV	= (byte) PCBRev;

					// I tried to find the correct part first but that didn't work
					// that half the parts had moved.  What I am doing now is checking
					// for the new address, if that fails, look at the original address
					try
					{
						TempMonitorFPGA = new SupportHW.ADM1032(FPGA.i2c_3, 0x9A);
					}
					catch( SupportHW.exADM1032 )
					{
						TempMonitorFPGA = new SupportHW.ADM1032(FPGA.i2c_3, 0x98);
					}
					try
					{
						TempMonitorADC = new SupportHW.ADM1032(FPGA.i2c_1, 0x9A);
					}
					catch( SupportHW.exADM1032 )
					{
						TempMonitorADC = new SupportHW.ADM1032(FPGA.i2c_1, 0x98);
					}
					
					//
					// Board layout is different for D500 boards due to some PLL issues
					// when using SRD.  The PLL requires add an extra 16 clocks, or the 
					// logic works differently depending on the SRD value.
					//

					UseInternalClock(HighSpeed);

					//
					// Hard-Coded Stuff
					//
					// Card Pin-Out Information from the Service document.
					// ADChip_00 = Rev 0 ADC chip
					// ADChip_20 = Rev 1 ADC chip
					if( cal.componentRevision == 1 )
					{
						ADChip_20		= new SupportHW.ADC08D1520(FPGA._ADSERIAL, FPGA._ADBUSY);
						ADChip			= ADChip_20;
						dacs			= new DACS_8xGT(FPGA.i2c_1, ADChip_20);
					}
					else
					{
						ADChip_00		= new SupportHW.ADC08D1500(FPGA._ADSERIAL, FPGA._ADBUSY);
						ADChip			= ADChip_00;
						dacs			= new DACS_8xGT(FPGA.i2c_1, ADChip_00);
					}

					//
					// bring up the dacs, for some silly reason the initial values don't
					// follow the voltage setting logic
					//
					for(byte dt=0; dt < 8; dt++)
					{
						try
						{
							int offs	= (dacs.MaxValue(dt) + dacs.MinValue(dt) ) / 2;
							dacs.SetDAC(dt, (ushort) offs );
						}
						catch
						{}
					}

					dacs.WaitForDACSettle();

					//
					// by default add a 0.5 Volt offset
					//
					testads		= new TestADConverters(FPGA.i2c_1);
					FPGA.A_OFFSET		= 4;
					FPGA.B_OFFSET		= 0;

					// turn the amplifiers off by default
					FPGA.AMPDISABLE		= 1;
					//
					// I have to setup the memory before I use the A/D converter
					// I modified the Memory Controller a bit so that I would have all
					// 4 memory interfaces, so the parameters are different for the controller.
					SetupMemory();

					//
					// setup the basic A/D converter parameters
					//
					FPGA.NOGRAY				= 0;
					if( ADChip_00 != null )
					{
						ADChip_00.DCS			= 1;
						ADChip_00.DCP			= 0;
						ADChip_00.nDE			= 1;
						ADChip_00.OV			= 1;
						ADChip_00.OE			= 1;
						ADChip_00.ACP			= 1;
						ADChip_00.DES			= 0;	// Disable Embedded Serial Word
					}
					if( ADChip_20 != null )
					{
						ADChip_20.DCS			= 1;
						ADChip_20.DCP			= 0;
						ADChip_20.nDE			= 1;
						ADChip_20.OV			= 1;
						ADChip_20.OED			= 1;
						ADChip_20.DEN			= 0;
					}
					FPGA.PROFILE			= 1;
					CalibrateAD(true);
					FPGA.PROFILE			= 0xFF;

					//
					// if there is a GP2 chip, We use it now.  Turn off the encoders
					// as we don't need them then anyway
					//
					FPGA.ENCPOWER			= 1;
					try
					{
						gp2		= new SupportHW.TDC_GP2(FPGA._TDCSIZE, 
						                                FPGA._TDCWRITEDATA, 
						                                FPGA._TDCREADDATA, 
						                                FPGA._TDCCMD, 
						                                FPGA._TDCCONTROL, 
						                                FPGA._TIMER);
					}
					catch
					{
						FPGA.LED1 = LedColors.Yellow;
					}
				}
				catch( Exception e )
				{
					FPGA.LED1 = LedColors.Red;
					throw e;
				}
			}
			catch( Exception e )
			{
				throw e;
			}
			FPGA.LED1 = LedColors.Black;
			FPGA.LED2 = LedColors.Black;
			FPGA.LED3 = LedColors.Black;
		}

		protected virtual void CreateFPGA(long BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			FPGA	= new FPGA_8xGT(BoardNumber, LoadRBF, HighSpeed);
		}

		public void UseInternalClock(bool HighSpeed)
		{
			FPGA.AENABLE		= 0;
			FPGA.GENABLE		= 0;
			FPGA.MEMORYEN		= 0;
			
			FPGA.RXPLLRST				= 1;
			FPGA.MEMPLLRST				= 1;
			FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll

			FPGA.CLOCKMODE		= 0;
			FPGA.CLOCK50OHMS	= 0;

			// take the thing out of external mode
			int cnt2;
			for( cnt2=0; cnt2 < 100; cnt2++)
				HWWait(60000);

			FPGA.REFENABLE		= 1;				// low-asserted enable for pll
			FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll

			if( boardStyle == eBoardStyle.D1500 )
			{
				if( Features.ValidFearuteMap )
				{
					if( HighSpeed )
					{
						if( !Features.PLL15 )
						{
							throw new exHardware("This board does not support a 1.5 GHz PLL");
						}
					}
					else
					{
						if( !Features.PLL10 )
						{
							throw new exHardware("This board does not support a 1.0 GHz PLL");
						}
					}
					FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
					FPGA.SELECT_3G		= (byte) (HighSpeed ? 1 : 0);
					FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
				}
				else
				{
					FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
					FPGA.SELECT_3G		= (byte) (HighSpeed ? 1 : 0);
					FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
				}
			}
			else
			{
				FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
				FPGA.SELECT_3G		= 0;
				FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
			}

			ProgrammPLLLoop(boardStyle, 5000000);

			// the pll will change this speed, we need to setup for doing everything
			// off of the new pll
			for( cnt2=0; cnt2 < 100; cnt2++)
				HWWait(60000);

			FPGA.RXPLLRST		= 1;
			HWWait(10 * 1000);
			FPGA.RXPLLRST		= 0;

			FPGA.MEMPLLRST		= 1;
			HWWait(10 * 1000);
			FPGA.MEMPLLRST		= 0;
			HWWait(10 * 1000);
			FPGA.MEMORYEN		= 1;

			FPGA.LED4			= LedColors.Green;
			extClock			= false;
		}

		public void UseExternalClock(bool HighSpeed, long FrequencyInHz)
		{
			FPGA.AENABLE		= 0;
			FPGA.GENABLE		= 0;
			FPGA.MEMORYEN		= 0;
			
			FPGA.RXPLLRST				= 1;
			FPGA.MEMPLLRST				= 1;
			FPGA.REFENABLE				= 0;				// disable the internal pll
			FPGA.CLOCKMODE				= 3;
			FPGA.CLOCK50OHMS			= 0;

			if( boardStyle == eBoardStyle.D1500 )
			{
				if( Features.ValidFearuteMap )
				{
					if( HighSpeed )
					{
						if( !Features.PLL15 )
						{
							throw new exHardware("This board does not support a 1.5 GHz PLL");
						}
					}
					else
					{
						if( !Features.PLL10 )
						{
							throw new exHardware("This board does not support a 1.0 GHz PLL");
						}
					}
					//
					// use the internal PLL's, but this is just for the ADC's, MPL105
					// does not need them for ADC clock generation
					//
					FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
					FPGA.SELECT_3G		= (byte) (HighSpeed ? 1 : 0);
					FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
				}
				else
				{
					FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
					FPGA.SELECT_3G		= (byte) (HighSpeed ? 1 : 0);
					FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
				}
			}
			else
			{
				FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
				FPGA.SELECT_3G		= 0;
				FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll
			}

			ProgrammPLLLoop(boardStyle, FrequencyInHz);

			for( int i=0; i < 100; i++)
				HWWait(60000);

			FPGA.RXPLLRST		= 1;
			HWWait(10 * 1000);
			FPGA.RXPLLRST		= 0;

			FPGA.MEMPLLRST	= 1;
			HWWait(10 * 1000);
			FPGA.MEMPLLRST	= 0;

			HWWait(60000);
			FPGA.MEMORYEN	= 1;

			FPGA.LED4		= LedColors.Yellow;
			extClock		= true;
		}

		public virtual void ProgrammPLLLoop(eBoardStyle BoardStyle, long RefFrequenceInHz)
		{
			//
			// We had issues programming the pll where the first programming failed
			// on 10% of the boards.  Instead of fixing the problem, lets just reprogram
			// the pll if it did not lock 
			//
			ProgramPLL(BoardStyle, RefFrequenceInHz);
			int	wdt			= 0;
			int max			= 50000;
			FPGA.TIMER	= 500000;
			bool locked		= false;
			while( (locked == false) && ( FPGA.TIMER > -1 ) && ( wdt < max ) )
			{
				locked		= FPGA.PLLSTATUS == 1;
				wdt++;
			}

			if( locked == false )
			{
				//
				// we failed the first time, so lets try agian
				//
				ProgramPLL(BoardStyle, RefFrequenceInHz);
				wdt			= 0;
				max			= 50000;
				FPGA.TIMER	= 500000;
				locked		= false;
				while( (locked == false) && ( FPGA.TIMER > -1 ) && ( wdt < max ) )
				{
					locked		= FPGA.PLLSTATUS == 1;
					wdt++;
				}
			}
		}

		protected void ProgramPLL(eBoardStyle BoardStyle, long RefFrequenceInHz)
		{
			if( (RefFrequenceInHz % 500000) != 0 )
			{
				throw new exHardware("Reference Frequency Must be divisible by 500 KHz.");
			}

			//
			// PLL frequency Stuff
			//
			long div			= RefFrequenceInHz / 500000;
			long setuppart		= 0x040001 | ( div << 2 );
			uint outreg			= (uint) setuppart;
			FPGA.PLLD		= outreg;
			FPGA.PLLD		= 0x3168;
			int val1			= FPGA.PLLSTATUS;
			FPGA.PLLD		= 0x31E8;
			int val2			= FPGA.PLLSTATUS;
			FPGA.PLLD		= 0x3168;
			int val3			= FPGA.PLLSTATUS;
			FPGA.PLLD		= 0x3128;
			HWWait(250 * 1000);

			//
			// The swap on 3G is because of the misalignment of the Memories on D15
			// This bit essentially swaps the LSB and MSB from the ADChip, which allows
			// us to use the memory controller without modifications.
			//
			if( BoardStyle == eBoardStyle.D1500 )
			{
				if( FPGA.SELECT_3G == 0 )
				{
					// 1 GHz PLL clock
					FPGA.PLLD	= (12646914u);
				}
				else
				{
					// 3 GHz PLL clock
					FPGA.PLLD	= (00096002u);
				}
			}
			else if( BoardStyle == eBoardStyle.D500 )
			{
				// 500 MHz PLL clock
				FPGA.PLLD		= (12614914u);
			}
		}

		public byte DiagADC08()
		{
			ADCType				= 0;
			FPGA.PLLCHIPENABLE	= 0;			// low-asserted enable for pll
			FPGA.SELECT_3G		= 0;
			FPGA.PLLCHIPENABLE	= 1;			// low-asserted enable for pll


			try
			{
				FPGA.PLLD		= (0x40029);
				FPGA.PLLD		= (0x3128);
				System.Threading.Thread.Sleep(5);
				FPGA.PLLD		= (12646914u);
				System.Threading.Thread.Sleep(100);
				int wdt				= 0;
				int max				= 50000;
				FPGA.TIMER		= 500000;
				bool locked			= false;
				while( (locked == false) && ( FPGA.TIMER > -1 ) && ( wdt < max ) )
				{
					locked		= FPGA.LOCK_1_0 == 1;
					wdt++;
				}
				if( locked )
				{
					ADCType |= 1;
					// we are sucessfully locked
				}
			}
			catch { }
			return ADCType;
		}

		public void SetupMemory()
		{
			//
			// normal boards have 2 modules, and a different setup routine
			//
			// normal style setup for 8xG type boards.
			Normal8xGMemorySetup();
		}

		protected virtual bool CheckCustomerNumber()
		{
			return true;
		}

		public void WaitForDACSettle()
		{
			dacs.WaitForDACSettle();
		}

		public void HWWait(int delay)
		{
			FPGA.TIMER = delay;
			while( FPGA.TIMER > -1) {}
		}

		#region SetupMemories

		virtual protected void Normal8xGMemorySetup()
		{
			//
			// Normal Memory setup
			//
			try
			{
				spd_Memory0			= new SupportHW.EEPROM_24xx02(FPGA.i2c_3, 0xA0);
			}
			catch
			{
				throw new exHardware("<HW_8xGT> Could not find Memory Module Number 0");
			}

			try
			{
				spd_Memory1			= new SupportHW.EEPROM_24xx02(FPGA.i2c_3, 0xA2);
			}
			catch
			{
				throw new exHardware("<HW_8xGT> Could not find Memory Module Number 1");
			}

			//
			// Check the memory to make sure that they are valid
			//
			if( (spd_Memory0.Data[255] == 0xFF) || ( spd_Memory0.Data[255] == 0x00) )
			{
				throw new exHardware("<HW_8xGT> Invalid Memory Module 0.");
			}

			if( (spd_Memory0.Data[255] > 2 ) )
			{
				throw new exHardware("<HW_8xGT> Memory Module 0 requires an updated software driver version.\n Version Type is " + spd_Memory0.Data[255].ToString());
			}

			if( (spd_Memory1.Data[255] == 0xFF) || ( spd_Memory1.Data[255] == 0x00) )
			{
				throw new exHardware("<HW_8xGT> Invalid Memory Module 1.");
			}

			if( (spd_Memory1.Data[255] > 2 ) )
			{
				throw new exHardware("<HW_8xGT> Memory Module 1 requires an updated software driver version.\n Version Type is " + spd_Memory1.Data[255].ToString());
			}

			byte device_stamp_0		= spd_Memory0.Data[254];
			byte device_stamp_1		= spd_Memory1.Data[254];

			if( device_stamp_0 != device_stamp_1 )
			{
				throw new exMemorySPD("<HW_8xGT> Memory Modules Must be the Same Type.");
			}
			MemoryVersion			= spd_Memory0[255];
			MemoryStamp				= device_stamp_0;

			FPGA.MEMORYEN			= 0;
			FPGA.MEMORY				= device_stamp_0;
			int i2 = 0;
			int MAX = 50000;
			FPGA.PCR_MRESET			= 1;
			FPGA.PCR_MRESET			= 0;
			FPGA.MEMPLLRST			= 1;
			FPGA.MEMPLLRST			= 0;
			i2						= 0;
			FPGA.TIMER				= (50000);
			while( FPGA.TIMER > -1 && (i2 < MAX) ) 
			{
				i2++;
			}
			FPGA.MEMORYEN			= 1;
			i2						= 0;

			while( FPGA.MEMORYREADY == 0 && (i2 < MAX) ) 
			{
				i2++;
			}

			//
			// figure out how many MB are memory on the board:
			//
			long Amount;
			switch ( spd_Memory0.Data[31] )
			{
				case 1:
					Amount	= 1024 * 1024 * 1024;
					break;
				case 2:
					Amount	= (long) 2048 * 1024 * 1024;
					break;
				case 4:
					Amount	= 16 * 1024 * 1024;
					break;
				case 8:
					Amount	= 32 * 1024 * 1024;
					break;
				case 16:
					Amount	= 64 * 1024 * 1024;
					break;
				case 32:
					Amount	= 128 * 1024 * 1024;
					break;
				case 64:
					Amount	= 256 * 1024 * 1024;
					break;
				case 128:
					Amount	= 512 * 1024 * 1024;
					break;

				default:
					throw new exMemorySPD("<HW_8xGT> Invalid Module Size Detected");
			}
			if( (spd_Memory0.Data[5] & 0x01) == 1 )
				Amount	*= 2;

			// we have two modules in these systems, so we need to multiply by 2
			AmountOfMemory		= Amount * 2;
		}
		#endregion

		public void CalibrateAD(bool ClearADVals)
		{
			//
			// interleave changes the values for the fine gain/offs registers
			// so we turn it off while messing with things.
			//
			byte savedInter				= ADChip.Interleave;
			ADChip.Interleave			= 0;

			if( ClearADVals )
			{
				int offsetRange				= dacs.MaxValue("A_FINEOFFSET") - dacs.MinValue("A_FINEOFFSET");
				int gainRange				= dacs.MaxValue("A_FINEGAIN") - dacs.MinValue("A_FINEGAIN");
				dacs["A_FINEOFFSET"]		= (ushort) (offsetRange / 2);
				dacs["B_FINEOFFSET"]		= (ushort) (offsetRange / 2);
				dacs["A_FINEGAIN"]			= (ushort) (gainRange / 2);
				dacs["B_FINEGAIN"]			= (ushort) (gainRange / 2);
			}

			// disable groups
			FPGA.MEMORYEN				= 0;
			if( ADChip_00 != null )
			{
				FPGA.CALCOMMAND				= 1;
				FPGA.TIMER				= 500000;

				int i2						= 0;

				while( (FPGA.TIMER > -1) && (i2 < 100000) && ( FPGA.CALCOMMAND == 1) )
				{
					i2++;
				}
				if( FPGA.CALCOMMAND == 1 )
					throw new exHardware("<CalibrateAD>ADC08D15x0 did not Return from Calibration before Timeout");
			}
			if( ADChip_20 != null )
			{
				ADChip_20.CAL				= 1;
				FPGA.TIMER					= 500000;
				int i2						= 0;
				while( (FPGA.TIMER > -1) && (i2 < 100000) )
				{
					i2++;
				}
				if( FPGA.CALCOMMAND == 1 )
					throw new exHardware("<CalibrateAD>ADC08D15x0 did not Return from Calibration before Timeout");
				ADChip_20.TPO				= 0;
			}

			FPGA.RXPLLRST					= 1;
			FPGA.RXPLLRST					= 0;

			FPGA.MEMPLLRST					= 1;
			FPGA.MEMPLLRST					= 0;
			// enable groups
			FPGA.MEMORYEN				= 1;
			ADChip.Interleave			= savedInter;
		}

		#region EXTRA
		public void DiagGP2()
		{
			try
			{
				gp2		= new SupportHW.TDC_GP2(FPGA._TDCSIZE, FPGA._TDCWRITEDATA, FPGA._TDCREADDATA, FPGA._TDCCMD, FPGA._TDCCONTROL, FPGA._TIMER);
				FPGA.LED1	= LedColors.Green;
			}
			catch
			{
				FPGA.LED1	= LedColors.Yellow;
			}
		}
		#endregion
	}
	#endregion

}
