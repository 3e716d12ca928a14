/*
 * Register map for a board family that extends the 212 FPGA with an internal trigger delay, a
 * trigger skip, encoder enable-on-zero, encoder pin swap and two single-bit flags. SetupRegisters
 * binds each one to an address, plus a mask and shift for bit fields, once the base registers
 * exist. Each property reads or writes through its register. CheckDeviceID accepts four device
 * IDs; two of them select one config tag and embedded RBF resource, and the other two select the
 * alternate.
 */
namespace nsNorriRix.nsHardware.nsAL8200
{
	/// <summary>
	/// Summary description for FPGA_8200.
	/// </summary>
	public class FPGA_8200 : nsAL212.FPGA_212
	{		
		protected SupportHW.TRegister _INTERNALTRIGGERDELAY;
		protected SupportHW.TRegister _SMCTRIGGERSKIP;
		protected SupportHW.TRegister _ENCENONZERO; 
		protected SupportHW.TRegister _ENCSWAPPINS;
		protected SupportHW.TRegister _WFDGFSF;
		protected SupportHW.TRegister _TGCRELSYNC;

		#region C# Specific Code		

		public FPGA_8200(long BoardNumber) : this(BoardNumber, true) { }
		public FPGA_8200(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF) 
		{ 
		}

		public ushort INTERNALTRIGGERDELAY
		{
			get { return (ushort)_INTERNALTRIGGERDELAY.Get(); }
			set { _INTERNALTRIGGERDELAY.Set(value); }
		}

		public byte SMCTRIGGERSKIP
		{
			get { return (byte)_SMCTRIGGERSKIP.Get(); }
			set { _SMCTRIGGERSKIP.Set(value); }
		}
		
		public byte ENCENONZERO
		{
			get { return (byte)_ENCENONZERO.Get(); }
			set { _ENCENONZERO.Set(value); }
		}

		public byte ENCSWAPPINS
		{
			get { return (byte)_ENCSWAPPINS.Get(); }
			set { _ENCSWAPPINS.Set(value); }
		}

		public byte WFDGFSF
		{
			get { return (byte)_WFDGFSF.Get(); }
			set { _WFDGFSF.Set(value); }
		}

		public byte TGCRELSYNC
		{
			get { return (byte)_TGCRELSYNC.Get(); }
			set { _TGCRELSYNC.Set(value); }
		}

		#endregion
		
		#region ALFPGA Abstract Functions	

		protected override void SetupRegisters()
		{
			// Calling the base first keeps every 212 register available alongside the ones added
			// here.
			base.SetupRegisters();
			_INTERNALTRIGGERDELAY = new SupportHW.TRegWord(P, 172);
			_SMCTRIGGERSKIP = new SupportHW.TRegByte(P, 175);

			//Note there is no equivalent of CHXPKDETMODE for Triple Port boards, this is because the register is simply replicated around the block.
			
			//encoder enable on zero.
			_ENCENONZERO = new SupportHW.TRegister(P , 33, SupportHW.eREG_SIZE.RBW_BYTE, 64u, 6);
			// Both encoder bits share address 33: mask 64 with shift 6 is bit 6, and mask 2 with
			// shift 1 is bit 1.
			_ENCSWAPPINS = new SupportHW.TRegister(P , 33, SupportHW.eREG_SIZE.RBW_BYTE, 2u, 1);

			// Both flags are bit 5 (mask 32, shift 5), at addresses 0 and 208.
			_WFDGFSF = new SupportHW.TRegister(P , 0, SupportHW.eREG_SIZE.RBW_BYTE, 32u, 5);
			_TGCRELSYNC = new SupportHW.TRegister(P, 208, SupportHW.eREG_SIZE.RBW_BYTE, 32u, 5);
		}
		
		protected override void CheckDeviceID()
		{
			if ((DeviceID != 0x9028) && (DeviceID != 0x1028) && (DeviceID != 0x902c) && (DeviceID != 0x102c))
				throw new exHardware("DeviceID does not match an AL8200, AL82004, AL12200, or AL122004");
		}

		protected override string ConfigTagName(ushort DeviceID)
		{
			// IDs 0x1028 and 0x102c pick the AL8200 tag, and 0x9028 and 0x902c fall to the else
			// branch; RBFResourceName splits the same way.
			if (DeviceID == 0x1028 || DeviceID == 0x102c)
				return "AL8200_RBFFileName";
			else
				return "AL82004_RBFFileName";
		}

		protected override string RBFResourceName(ushort DeviceID)
		{
			if (DeviceID == 0x1028 || DeviceID == 0x102c)
				return "nsNorriRix.RBF_Files.al8200_b_0_1_2a.rbf";
			else
				return "nsNorriRix.RBF_Files.al8200_b_400_0_1_2D.rbf";
		}

		#endregion		
	}
}
