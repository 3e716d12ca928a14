/*
 * Adds the analogue-gate registers to the AL8200 FPGA register map. SetupRegisters first builds
 * the base registers, then one register object per analogue-gate field. The properties read or
 * write those objects, casting to byte, uint or bool. The three FOLAG properties go through the
 * base follower registers, each access preceded by writing 4 to the RSSEL register. The FPGA
 * configuration is chosen by PCI device ID and loaded from resources of this assembly.
 */
using System;
using System.Reflection;

namespace nsAG_Assembly_ALN
{
	using nsNorriRix.nsHardware.nsAL8200;

	/// <summary>
	/// Summary description for FPGA_8200_AG.
	/// </summary>
	[System.Serializable()]
	public class FPGA_8200_AG : FPGA_8200
	{
		#region Registers

		/// <summary>
		/// These fields are assigned only in SetupRegisters. Every property below dereferences one
		/// of them, so none can be used before that method has run.
		/// </summary>
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_POWERFAIL;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_POWER;			
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_AGRECTIFICATION;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_WFBINARYMODE;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_WFRECTIFICATION;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_BUSY;		
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_ENABLE;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_PEAKVAL;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_TOFVAL;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_START;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_LENGTH;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_SCALE;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG0_FOLLOW;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_ENABLE;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_PEAKVAL;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_TOFVAL;	
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_START;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_LENGTH;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_SCALE;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG1_FOLLOW;
		protected nsNorriRix.nsHardware.SupportHW.TRegister _AG_DIRECTDATA;

		#endregion

		#region Properties

		/// <summary>
		/// Both get and set write 4 to RSSEL before touching FOLOFF. Even reading changes RSSEL,
		/// and the select must come first each time because other code may have changed it in
		/// between. FOLAGLEN and FOLAGTHRES follow the same pattern.
		/// </summary>
		public uint FOLAGOFF
		{ 
			get 
			{
				_RSSEL.Set(4);
				return _FOLOFF.Get(); 
			} 
			set 
            { 
				_RSSEL.Set(4);
				_FOLOFF.Set(value); 
			} 
		}

		public uint FOLAGLEN
		{ 
			get 
			{
				_RSSEL.Set(4);
				return _FOLLEN.Get(); 
			} 
			set 
			{ 
				_RSSEL.Set(4);
				_FOLLEN.Set(value); 
			} 
		}

		public ushort FOLAGTHRES
		{ 
			get 
			{
				_RSSEL.Set(4);
				return (ushort)_FOLTHRES.Get();
			}
			set
			{ 
				_RSSEL.Set(4);
				_FOLTHRES.Set(value); 
			} 
		}

		/// <summary>
		/// AG_POWERFAIL and AG_BUSY have only getters, matching the RO marks in the register table.
		/// </summary>
		public Byte AG_POWERFAIL 
		{
			get { return (Byte)_AG_POWERFAIL.Get(); } 
		}
		public Byte AG_POWER 
		{
			get { return (Byte)_AG_POWER.Get(); } 
			set { _AG_POWER.Set(value); }
		}
		public Byte AG_WFBINARYMODE 
		{
			get { return (Byte)_AG_WFBINARYMODE.Get(); } 
			set { _AG_WFBINARYMODE.Set(value); }
		}
		public Byte AG_AGRECTIFICATION 
		{
			get { return (Byte)_AG_AGRECTIFICATION.Get(); } 
			set { _AG_AGRECTIFICATION.Set(value); }
		}
		public Byte 	AG_WFRECTIFICATION 	
		{
			get { return (Byte)_AG_WFRECTIFICATION.Get(); } 
			set { _AG_WFRECTIFICATION.Set(value); }
		}
		/// <summary>
		/// True only when the raw register value is exactly 1.
		/// </summary>
		public bool AG_BUSY		
		{
			get { return _AG_BUSY.Get()==1 ? true : false; } 
		}	
		/// <summary>
		/// AG0_ENABLE shares byte 0x20 with the power, rectification and follow fields. Each
		/// property reaches only its own masked bits through its register object.
		/// </summary>
		public Byte 	AG0_ENABLE	
		{	
			get { return (Byte)_AG0_ENABLE.Get(); } 
			set { _AG0_ENABLE.Set(value); }
		}	
		public Byte 	AG0_PEAKVAL	
		{	
			get { return (Byte)_AG0_PEAKVAL.Get(); } 
			set { _AG0_PEAKVAL.Set(value); }
		}	
		public Byte 	AG0_TOFVAL	
		{
			get { return (Byte)_AG0_TOFVAL.Get(); } 
			set { _AG0_TOFVAL.Set(value); }
		}	
		/// <summary>
		/// The start, length and scale properties are full uint registers built as TRegLong; the
		/// peak and TOF values are single bytes built as TRegByte.
		/// </summary>
		public uint 	AG0_START	
		{
			get { return _AG0_START.Get(); } 
			set { _AG0_START.Set(value); }
		}
		public uint 	AG0_LENGTH	
		{
			get { return _AG0_LENGTH.Get(); } 
			set { _AG0_LENGTH.Set(value); }
		}
		public uint 	AG0_SCALE	
		{
 			get { return _AG0_SCALE.Get(); } 
			set { _AG0_SCALE.Set(value); }
		}

		public Byte		AG0_FOLLOW
		{
			get { return (Byte)_AG0_FOLLOW.Get(); } 
			set { _AG0_FOLLOW.Set(value); }
		}	
		public Byte 	AG1_ENABLE	
		{
			get { return (Byte)_AG1_ENABLE.Get(); } 
			set { _AG1_ENABLE.Set(value); }
		}	
		public Byte 	AG1_PEAKVAL	
		{
			get { return (Byte)_AG1_PEAKVAL.Get(); } 
			set { _AG1_PEAKVAL.Set(value); }
		}	
		public Byte 	AG1_TOFVAL	
		{
			get { return (Byte)_AG1_TOFVAL.Get(); } 
			set { _AG1_TOFVAL.Set(value); }
		}	
		public uint 	AG1_START	
		{
			get { return _AG1_START.Get(); } 
			set { _AG1_START.Set(value); }
		}
		public uint 	AG1_LENGTH	
		{
			get { return _AG1_LENGTH.Get(); } 
			set { _AG1_LENGTH.Set(value); }
		}
		public uint 	AG1_SCALE	
		{
 			get { return _AG1_SCALE.Get(); } 
			set { _AG1_SCALE.Set(value); }
		}
		public Byte 	AG1_FOLLOW	
		{
			get { return (Byte)_AG1_FOLLOW.Get(); } 
			set { _AG1_FOLLOW.Set(value); }
		}
		public Byte 	AG_DIRECTDATA
		{
			get { return (Byte)_AG_DIRECTDATA.Get(); } 
			set { _AG_DIRECTDATA.Set(value); }
		}

		#endregion

		#region Construction/Serialization

		/// <summary>
		/// Without the flag argument, the RBF is loaded.
		/// </summary>
		public FPGA_8200_AG(long BoardNumber): this( BoardNumber, true)
		{
		}

		public FPGA_8200_AG(long BoardNumber, bool LoadRBF): base( BoardNumber, LoadRBF)
		{
		}

		#endregion

		protected override void SetupRegisters()
		{
			//This will call SetupRegisters of base class FPGA_8200, because SetupRegisters is defined
			//as virtual in base class. SetRegister is allowed in a derived class, however, you won't have
			//access to any private variables of the base class
			base.SetupRegisters();

			// Each TRegister gets its byte address, an access size, a bit mask and a bit position.
			// Byte 0x20 is packed: bit 7 power fail, bit 6 power, mask 0x30 from bit 4 for
			// rectification, bit 3 follow, and mask 0x03 from bit 0 for enable. So rectification 2
			// occupies the 0x20 bit.
			_AG_POWERFAIL =				new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x20, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x80, 7);	// #	0x20	7	RO	AG_supplyPFail
			_AG_POWER =					new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x20, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x40, 6);	// #	0x20	6	RW	AG_power ('0'=>Off) 
			_AG_AGRECTIFICATION =		new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x20, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x30, 4);	// #	0x20	5:4	RW	AG_dataDirection (11b => undefined)
			_AG0_FOLLOW =				new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x20, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x08, 3);	// #	0x20	3	RW	Gate0/Gate1	(1 = Gate1 slaved to Gate0)
			_AG0_ENABLE =				new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x20, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x03, 0);	// #	0x20	2:0	RW	AG0->enMode[2:0]
			// Byte 0x21 holds the waveform binary mode in bit 2 and the waveform rectification in
			// mask 0x03.
			_AG_WFBINARYMODE =			new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x21, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x04, 2);	// #	0x21	2	RW	AG_wfBinaryMode
			_AG_WFRECTIFICATION =		new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x21, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x03, 0);	// #	0x21	1:0	RW	AG_wfDataDirection (11b=>undefined)
			// Gate 0 occupies a block: peak and TOF bytes at 0x22 and 0x23, then three 4-byte
			// registers at 0x24, 0x28 and 0x2C for start, length and scale.
			_AG0_PEAKVAL =				new nsNorriRix.nsHardware.SupportHW.TRegByte( P, 0x22);																								// #	0x22		RW	AG0_ycoord
			_AG0_TOFVAL =				new nsNorriRix.nsHardware.SupportHW.TRegByte( P, 0x23);																								// #	0x23		RW	AG0_tofData
			_AG0_START =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x24);																								// # 0x24		RW	AG0_start
			_AG0_LENGTH =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x28);																								// # 0x28		RW	AG0_length
			_AG0_SCALE =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x2C);																								// # 0x2C		RW	AG0_scale
			// Gate 1 uses the same layout 0x10 higher. Its control byte 0x30 also carries the busy
			// flag in bit 7, and its data bytes and long registers sit at 0x32–0x3C.
			_AG_BUSY =					new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x30, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x80, 7);	// #	0x30	7	RO	AG_busyAG
			_AG1_FOLLOW =				new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x30, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x08, 3);	// #	0x30	3	RW	Gate0/Gate1
			_AG1_ENABLE =				new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x30, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x03, 0);	// #	0x30	2:0	RW	AG1->enMode[2:0]
			_AG1_PEAKVAL =				new nsNorriRix.nsHardware.SupportHW.TRegByte( P, 0x32);																								// #	0x32		RW	AG1_ycoord
			_AG1_TOFVAL =				new nsNorriRix.nsHardware.SupportHW.TRegByte( P, 0x33);																								// #	0x33		RW	AG1_tofData
			_AG1_START =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x34);																								// # 0x34		RW	AG1_start
			_AG1_LENGTH =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x38);																								// # 0x38		RW	AG1_length
			_AG1_SCALE =				new nsNorriRix.nsHardware.SupportHW.TRegLong( P, 0x3C);																								// # 0x3C		RW	AG1_scale
			// The direct-data flag sits apart from both gate blocks, at bit 1 of byte 0x81.
			_AG_DIRECTDATA =			new nsNorriRix.nsHardware.SupportHW.TRegister( P, 0x81, nsNorriRix.nsHardware.SupportHW.eREG_SIZE.RBW_BYTE, 0x02, 1);	// #	0x81	1	RW	AG_directData 	
		}

		/// <summary>
		/// Device IDs 0x1028 and 0x102c use one configuration tag. Every other ID gets the second
		/// tag, with no check that the ID is known.
		/// </summary>
		protected override string ConfigTagName(ushort DeviceID)
		{
			if (DeviceID == 0x1028 ||
				DeviceID == 0x102c)
				return "AL8200_AG_RBFFileName";
			else
				return "AL82004_AG_RBFFileName";
		}

		/// <summary>
		/// The same split as ConfigTagName picks one of two embedded RBF resource names.
		/// </summary>
		protected override string RBFResourceName(ushort DeviceID)
		{
			if (DeviceID == 0x1028 ||
				DeviceID == 0x102c)
				return "AG_Assembly.ALN_Hardware.RBF_Files.al8200_sdi_A_1_27.rbf";
			else
				return "AG_Assembly.ALN_Hardware.RBF_Files.al8200_sdi_400_A_1_27.rbf";
		}

		/// <summary>
		/// The executing assembly is the one holding this class, so the RBF resources named above
		/// must be embedded in it.
		/// </summary>
		protected override System.Reflection.Assembly GetRBFAssembly
		{
			get {return System.Reflection.Assembly.GetExecutingAssembly();}
		}
	}
}
