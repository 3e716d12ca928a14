using System;
using System.Reflection;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL8xGT_RTG
{
	[Serializable]
	public class FPGA_8xGT_RTG : nsHardware.nsAL8xGT.FPGA_8xGT, IRTGRegisters
	{
		protected TRegister _THRESH1;
		protected TRegister _THRESH2;
		protected TRegister _THRESH3;

		protected TRegister _RTGREF0;
		protected TRegister _RTGREF1;

		public ushort THRESH1 { get { return (ushort)_THRESH1.Get(); } set { _THRESH1.Set((uint)value); } }
		public ushort THRESH2 { get { return (ushort)_THRESH2.Get(); } set { _THRESH2.Set((uint)value); } }
		public ushort THRESH3 { get { return (ushort)_THRESH3.Get(); } set { _THRESH3.Set((uint)value); } }

		public uint RTGREF0 { get { _RSSEL.Set(7); return _RTGREF0.Get(); } set { _RSSEL.Set(7); _RTGREF0.Set(value); } }
		public uint RTGREF1 { get { _RSSEL.Set(7); return _RTGREF1.Get(); } set { _RSSEL.Set(7); _RTGREF1.Set(value); } }

		public FPGA_8xGT_RTG( long BoardNumber )
			: this( BoardNumber, true, false )
		{ }

		public FPGA_8xGT_RTG( long BoardNumber, bool LoadRBF, bool HighSpeed )
			: base( BoardNumber, LoadRBF, HighSpeed )
		{ }

		protected override void SetupRegisters()
		{
			base.SetupRegisters();

			_THRESH3 = new TRegWord( P, 4 );
			_THRESH1 = new TRegWord( P, 8 );
			_THRESH2 = new TRegWord( P, 12 );

			_RTGREF0 = new TRegister( P, 20, eREG_SIZE.RBW_BYTE, 0x07, 0 );
			_RTGREF1 = new TRegister( P, 20, eREG_SIZE.RBW_BYTE, 0x70, 4 );
		}

		protected override string ConfigTagName( eFPGAOptions Option )
		{
			if( DeviceID == 0x8311 )
			{
				switch( Option )
				{
					case eFPGAOptions.Base0_5Gig: return @"AL8xGTe_RTG_05_RBFFileName";
					case eFPGAOptions.Base1_0Gig: return @"AL8xGTe_RTG_10_RBFFileName";
					case eFPGAOptions.Base1_5Gig: return @"AL8xGTe_RTG_15_RBFFileName";
					default: throw new exHardware( "Invalid FPGA Option" );
				}
			}
			else
			{
				switch( Option )
				{
					case eFPGAOptions.Base0_5Gig: return @"AL8xGT_RTG_05_RBFFileName";
					case eFPGAOptions.Base1_0Gig: return @"AL8xGT_RTG_10_RBFFileName";
					case eFPGAOptions.Base1_5Gig: return @"AL8xGT_RTG_15_RBFFileName";
					default: throw new exHardware( "Invalid FPGA Option" );
				}
			}
		}

		protected override string RBFResourceName( eFPGAOptions Option )
		{
			if( DeviceID == 0x8311 )
			{
				switch( Option )
				{
					case eFPGAOptions.Base0_5Gig: return @"nsNorriRix.RBF_Files.AL81GT_e_01_02_FE.rbf";
					case eFPGAOptions.Base1_0Gig: return @"nsNorriRix.RBF_Files.AL82GT_e_01_02_FE.rbf";
					case eFPGAOptions.Base1_5Gig: return @"nsNorriRix.RBF_Files.AL83GT_e_120102FF.rbf";
					default: throw new exHardware( "Invalid FPGA Option" );
				}
			}
			else
			{
				switch( Option )
				{
					case eFPGAOptions.Base0_5Gig: return @"nsNorriRix.RBF_Files.AL81GT_e_01_02_FE.rbf";
					case eFPGAOptions.Base1_0Gig: return @"nsNorriRix.RBF_Files.AL82GT_e_01_02_FE.rbf";
					case eFPGAOptions.Base1_5Gig: return @"nsNorriRix.RBF_Files.AL83GT_e_120102FF.rbf";
					default: throw new exHardware( "Invalid FPGA Option" );
				}
			}
		}

		protected override Assembly GetRBFAssembly
		{
			get { return Assembly.GetExecutingAssembly(); }
		}
	}
}

namespace nsNorriRix.nsHardware.nsAL8xGT
{
	// I2C_Regs_8xGT - There are 2 sets of I2C registers:
	//  AL8xGT has a set of I2C registers that automatically generates the I2C cyles to interface with an EEPROM.
	//  AL8xGTe has a single I2C register set to bit-bang access a serial EEPROM.
	// This class wraps the I2C interface in a uniform method to access the memory for data.

	[Serializable]
	internal class I2C_8xGT : II2C
	{
		IRegister DataReg;	// The I2C data
		IRegister CmdReg;	// The command to be sent to the I2C interface
		IRegister InterfaceBusy;	// If non-null, this register can be used to wait for the I2C

		public I2C_8xGT( IRegister CmdReg, IRegister DataReg, IRegister Busy )
		{
			this.CmdReg = CmdReg;
			this.DataReg = DataReg;
			InterfaceBusy = Busy;
		}

		void WaitForInterface()
		{
			if( InterfaceBusy != null )
				do
				{
				} while( InterfaceBusy.Get() != 0 );
		}

		// Perform and EEPROM access.
		// Performs the entire I2C access and wait for completion.
		// When a READ, the result is placed into Data, and can be read out after this call.
		// When a WRITE, the data written is taking from the Data register.
		public byte Data
		{
			get { return (byte)DataReg.Get(); }
			set { DataReg.Set( value ); }
		}

		public bool send_cmd( byte command )
		{
			WaitForInterface();

			byte CmdResult = 16;
			while( ( CmdResult & 16 ) == 16 )
				CmdResult = (byte)CmdReg.Get();

			CmdReg.Set( (byte)( command | 16 ) );

			CmdResult = 16;
			while( ( CmdResult & 16 ) == 16 )
				CmdResult = (byte)CmdReg.Get();
			return ( CmdResult & 32 ) == 32;
		}
	}

	// I2C_8xGTe: The command register is a bit-mask of the operations to be performed.
	internal class I2C_Memory : II2C
	{
		IRegister Data_R;	// Data bit read
		IRegister Clk_W;		// Clock Enable
		IRegister Drive_W;	// Drive High

		byte PhantomData;
		bool busIDLE; // If true, no START condition has been issued.

		public I2C_Memory(
			IRegister Data_R,	// Data bit read
			IRegister Clk_W,	// Clock Enable
			IRegister Drive_W )	// Drive High
		{
			this.Data_R = Data_R;
			this.Clk_W = Clk_W;
			this.Drive_W = Drive_W;

			busIDLE = true;
			Clk_W.Set(0);
			delay();
			Drive_W.Set(0);
		}

		public byte Data
		{
			get { return PhantomData; }
			set { PhantomData = value; }
		}

		private void delay()
		{
			System.TimeSpan dur = new System.TimeSpan(20);
			System.Threading.Thread.Sleep(dur);
		}

		// The Start consists of driving CLK low, and transitioning SDA from hi to low.
		// For simplicity, we will forget the "min time to wait" between I2C accesses.
		void MakeStart()
		{
			Drive_W.Set(0);
			delay();
			Clk_W.Set(0);
			delay();
			Drive_W.Set(1);
			busIDLE = false;
			delay();
			Clk_W.Set(1);
			delay();
		}
		void MakeStop()
		{
			Clk_W.Set(1);
			delay();
			Drive_W.Set(1);
			delay();
			Clk_W.Set(0);
			delay();
			Drive_W.Set(0);
			delay();
			busIDLE = true;
		}

		public bool send_cmd( byte command )
		{
			bool AckOK = false;
			if( busIDLE && ( ( ( command & 1 ) != 0 ) || ( ( command & 8 ) == 0 ) ) )
				throw new exI2C( "Command without START or READ_CMD on IDLE bus." );

			// Make the start if requested
			if( ( command & 8 ) != 0 )
			{
				MakeStart();
			}

			// Now do the read or the write
			if( ( command & 1 ) != 0 )
			{
				// Tell the I2C oper that we won't be transmitting.
				PhantomData = 0;
				Drive_W.Set(0);
				delay();

				for( int b = 7; b >= 0; --b )
				{
					Clk_W.Set(0);
					delay();
					if( Data_R.Get() != 0 ) PhantomData |= (byte)( 1 << b );
					Clk_W.Set(1);
					delay();
				}
			}
			else // Must be a data write.
			{
				for( int b = 7; b >= 0; --b )
				{
					Drive_W.Set((PhantomData & (1 << b)) != 0 ? 0u : 1u);
					delay();
					Clk_W.Set(0);
					delay();
					Clk_W.Set(1);
					delay();
				}
			}

			// Do an Ack
			if( ( command & 2 ) != 0 )
			{
				Drive_W.Set(1);
			}
			else
			{
				Drive_W.Set(0);
			}
			
			delay();
			Clk_W.Set(0);
			delay();
			AckOK = Data_R.Get() == 0 ? true : false;
			Clk_W.Set(1);
			delay();

			if( ( command & 4 ) != 0 )
			{
				MakeStop();
			}

			return AckOK;
		}
	}
}
