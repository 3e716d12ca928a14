/*
 * Programs two converter models through a serial interface exposed as two board registers: one
 * takes a whole command word, and the other reports busy. Each class keeps a cached copy of every
 * field. A setter masks its input, updates the cache, then rewrites the whole converter register
 * from all of that register's cached fields, so fields sharing a register can be set in any order.
 * Getters return cached values, not values read back from the converter.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
	public class ADC08D1500 : ADC08D1500Type
	{
		public const byte CONFIG = 1;
		public const byte I_OFFSET = 2;
		public const byte I_FSVA = 3;
		public const byte Q_OFFSET = 10;
		public const byte Q_FSVA = 11;
		public const byte DES_EN = 13;
		public const byte DES_COARSE= 14;
		public const byte DES_FINE= 15;

	
		/// <summary>
		/// sData receives complete command words, and sBusy is polled before each one.
		/// </summary>
		private IRegister sData, sBusy;
		private byte dcs, dcp, nde, ov, oe, 
			desen, acp, 
			insel, ads, cam;
		private int ioffset, ifsva, qoffset, qfsva, desfine;

		public ADC08D1500(IRegister SData, IRegister Busy)
		{
			sData = SData;
			sBusy = Busy;
		}

		private void WriteBit(byte b)
		{
			sData.Set(b);
		}

		/// <summary>
		/// Builds the word as 0x100000 | Address&lt;&lt;16 | Value, so Address 3 with Value 0x027F
		/// gives 0x13027F. It waits while sBusy reads 1 and then writes the word in one call; a
		/// busy flag that never clears keeps it waiting.
		/// </summary>
		public void WriteRegister(byte Address, ushort Value)
		{
			uint t;
			t = 0x100000;
			t |= (uint)(Address << 16);
			t |= Value;
			do{} while (sBusy.Get() == 0x1);
			sData.Set(t);
		}

		private void WriteConfig()
		{
			ushort t = 41215;
			// Each bit is already masked to 0 or 1 by its setter, so the shifts place them in bits
			// 12 down to 8 without overlap.
			t |= (ushort)((dcs << 12) | (dcp << 11) | (nde << 10) | (ov << 9) | (oe << 8));
			WriteRegister(CONFIG, t);
		}

		public byte DCS{get{return dcs;}		set{dcs = (byte)(value & 0x01); WriteConfig();}}
		public byte DCP{get{return dcp;}		set{dcp = (byte)(value & 0x01); WriteConfig();}}
		public byte nDE{get{return nde;}		set{nde = (byte)(value & 0x01); WriteConfig();}}
		public byte OV {get{return ov;}			set{ov  = (byte)(value & 0x01); WriteConfig();}}
		public byte OE {get{return oe;}			set{oe  = (byte)(value & 0x01); WriteConfig();}}

		/// <summary>
		/// mag must be at most 255 and goes into the high byte, and a positive sign adds 0x80.
		/// Example: mag 10 with sign 1 gives 0x7F | 0x80 | 0x0A00 = 0x0AFF.
		/// </summary>
		public void iOffset(int mag, int sign)
		{
			if (mag > 255) {throw new exHardware("<ADC08D1500> Invalid Offset");}
			ushort t = 127;
			byte m = (byte)mag;
			if (sign > 0) {t |= 0x80;}
			t |= (ushort)(m << 8);
			ioffset = t;
			WriteRegister(I_OFFSET, t);
		}

		/// <summary>
		/// Accepts 0 to 511 and caches the encoded word, so setting 4 makes the getter return 127 |
		/// 512 = 639.
		/// </summary>
		public int iFSVA{get{return ifsva;}		set{if (value > 511 || value < 0) {throw new exHardware("<ADC08D1500> Invalid FSVA");} 
																ushort t = 127;	t |= (ushort)(value << 7); ifsva = t;
																WriteRegister(I_FSVA, t);}}

		public void qOffset(int mag, int sign)
		{
			if (mag > 255) {throw new exHardware("<ADC08D1500> Invalid Offset");}
			ushort t = 127;
			byte m = (byte)mag;
			if (sign > 0) {t |= 0x80;}
			t |= (ushort)(m << 8);
			qoffset = t;
			WriteRegister(Q_OFFSET, t);
		}

		public int qFSVA{get{return qfsva;}		set{if (value > 511 || value < 0) {throw new exHardware("<ADC08D1500> Invalid FSVA");} 
																ushort t = 127;	t |= (ushort)(value << 7); qfsva = t;
																WriteRegister(Q_FSVA, t);}}

		private void WriteDES()
		{
			ushort t = 16383;
			// desen and acp go into bits 15 and 14, and both DES and ACP rewrite this register.
			t |= (ushort)((desen << 15) | (acp << 14));
			WriteRegister(DES_EN, t);
		}

		public byte DES{get{return desen;}			set{desen = (byte)((int)value & 0x01); WriteDES();}}
		public byte ACP{get{return acp;}			set{acp = (byte)((int)value & 0x01); WriteDES();}}

		private void WriteDES_COARSE()
		{
			ushort t = 2047;
			t |= (ushort)((insel << 15) | (ads << 14) | (cam << 11));
			WriteRegister(DES_COARSE, t);
		}	

		public byte IS{get{return insel;}			set{insel = (byte)(value & 0x01); WriteDES_COARSE();}}
		public byte ADS{get{return ads;}			set{ads = (byte)(value & 0x01); WriteDES_COARSE();}}
		/// <summary>
		/// CAM keeps three bits, which are placed at bits 11 to 13.
		/// </summary>
		public byte CAM{get{return cam;}			set{cam = (byte)(value & 0x07); WriteDES_COARSE();}}

		/// <summary>
		/// Uses the same encoding and getter behavior as iFSVA.
		/// </summary>
		public int DESFine {get{return desfine;}set{if (value > 511 || value < 0) {throw new exHardware("<ADC08D1500> Invalid DES Fine");} 
														ushort t = 127;	t |= (ushort)(value << 7); desfine = t;
														WriteRegister(DES_FINE, t);}}


		/// <summary>
		/// Interleave and InputSelect forward to DES and IS; ADC08D1520 maps the same names to DEN
		/// and ISE.
		/// </summary>
		public byte Interleave{get{return DES;}set{DES = value;}}
		public byte InputSelect{get{return IS;}set{IS = value;}}

	}

	/// <summary>
	/// Uses the same command-word path as ADC08D1500 with a different register map. It adds a
	/// calibration register, an extra config bit NSD and an extended config register, and has phase
	/// adjust registers in place of the DES ones.
	/// </summary>
	public class ADC08D1520 : ADC08D1500Type
	{
		public const byte CALIBRATION = 0;
		public const byte CONFIG = 1;
		public const byte I_OFFSET = 2;
		public const byte I_FSVA = 3;
		public const byte EXTENDCONFIG = 9;
		public const byte Q_OFFSET = 10;
		public const byte Q_FSVA = 11;
		public const byte SCP_FINE= 14;
		public const byte SCP_COARSE= 15;

	
		private IRegister sData, sBusy;
		/// <summary>
		/// These start values exist only in the cache. Nothing reaches the converter until a setter
		/// for the same register runs, and that setter then writes all of the register's cached
		/// fields.
		/// </summary>
		private byte cal = 0x0;
		private byte nsd = 0x1,dcs = 0x1, dcp = 0x0, nde = 0x0, ov = 0x1, oed = 0x0;
		private int ioffset = 0x0, ifsva = 0x0;
		private byte tpo = 0x0, rtd = 0x0,den = 0x0, ise = 0x0, dlf = 0x0;
		private int qoffset = 0x0, qfsva = 0x0, finephaseadjust = 0x0;
		private byte pol = 0x0;
		private ushort coarsephaseadjust = 0x0;
		private byte intermediatephaseadjust = 0x0;
		
		public ADC08D1520(IRegister SData, IRegister Busy)
		{
			sData = SData;
			sBusy = Busy;
		}

		private void WriteBit(byte b)
		{
			sData.Set(b);
		}
		public void WriteRegister(byte Address, ushort Value)
		{
			uint t;
			t = 0x100000;
			t |= (uint)(Address << 16);
			t |= Value;
			do{} while (sBusy.Get() == 0x1);
			sData.Set(t);
		}

		/// <summary>
		/// Writes the single masked bit as the whole register value.
		/// </summary>
		public byte CAL{get{return cal;}set{cal = (byte)(value & 0x01);WriteRegister(CALIBRATION, cal);}}

		private void WriteConfig()
		{
			ushort t = 33023;
			// nsd adds bit 13 to the same bit layout that ADC08D1500 uses.
			t |= (ushort)((nsd <<13)| (dcs << 12) | (dcp << 11) | (nde << 10) | (ov << 9) | (oed << 8));
			WriteRegister(CONFIG, t);
		}

		public byte NSD{get{return nsd;}		set{nsd = (byte)(value & 0x01); WriteConfig();}}
		public byte DCS{get{return dcs;}		set{dcs = (byte)(value & 0x01); WriteConfig();}}
		public byte DCP{get{return dcp;}		set{dcp = (byte)(value & 0x01); WriteConfig();}}
		public byte nDE{get{return nde;}		set{nde = (byte)(value & 0x01); WriteConfig();}}
		public byte OV {get{return ov;}			set{ov  = (byte)(value & 0x01); WriteConfig();}}
		public byte OED {get{return oed;}		set{oed  = (byte)(value & 0x01); WriteConfig();}}
		public void iOffset(int mag, int sign)
		{
			if (mag > 255) {throw new exHardware("<ADC08D1500> Invalid Offset");}
			ushort t = 127;
			byte m = (byte)mag;
			if (sign > 0) {t |= 0x80;}
			t |= (ushort)(m << 8);
			ioffset = t;
			WriteRegister(I_OFFSET, t);
		}

		public int iFSVA{get{return ifsva;}		set{if (value > 511 || value < 0) {throw new exHardware("<ADC08D1500> Invalid FSVA");} 
			ushort t = 127;	t |= (ushort)(value << 7); ifsva = t;
			WriteRegister(I_FSVA, t);}}

		private void WriteExtendedConfig()
		{
			ushort t = 1023;
			// The fields go to bits 15, 14, 13, 12 and 10.
			t |= (ushort)((tpo << 15) | (rtd << 14) | (den << 13) | (ise << 12)|(dlf<<10));
			WriteRegister(EXTENDCONFIG, t);
		}

		public byte TPO{get{return tpo;}		set{tpo = (byte)(value & 0x01); WriteExtendedConfig();}}
		public byte RTD{get{return rtd;}		set{rtd = (byte)(value & 0x01); WriteExtendedConfig();}}
		public byte DEN{get{return den;}		set{den = (byte)(value & 0x01); WriteExtendedConfig();}}
		public byte ISE{get{return ise;}		set{ise = (byte)(value & 0x01); WriteExtendedConfig();}}
		public byte DLF{get{return dlf;}		set{dlf = (byte)(value & 0x01); WriteExtendedConfig();}}
		public void qOffset(int mag, int sign)
		{
			if (mag > 255) {throw new exHardware("<ADC08D1500> Invalid Offset");}
			ushort t = 127;
			byte m = (byte)mag;
			if (sign > 0) {t |= 0x80;}
			t |= (ushort)(m << 8);
			qoffset = t;
			WriteRegister(Q_OFFSET, t);
		}

		public int qFSVA{get{return qfsva;}		set{if (value > 511 || value < 0) {throw new exHardware("<ADC08D1500> Invalid FSVA");} 
														ushort t = 127;	t |= (ushort)(value << 7); qfsva = t;
														WriteRegister(Q_FSVA, t);}}

		/// <summary>
		/// Accepts 0 to 255 and shifts it into the high byte. The getter returns the shifted word,
		/// so setting 3 reads back as 768.
		/// </summary>
		public int FinePhaseAdjust {get{return finephaseadjust;}set{if (value > 255 || value < 0) {throw new exHardware("<ADC08D1500> Invalid DES Fine");} 
																ushort t = (ushort)(value<<8); finephaseadjust = t;
																WriteRegister(SCP_FINE, t);}}

		private void WriteDES_COARSE()
		{
			ushort t = 127;
			// POL goes into bit 15, the five-bit coarse value from bit 10 and the three-bit
			// intermediate value from bit 7; each setter masks its value to that width first.
			t |= (ushort)((pol << 15) | (coarsephaseadjust << 10) | (intermediatephaseadjust << 7));
			WriteRegister(SCP_COARSE, t);
		}	

		public byte POL{get{return pol;}			set{pol = (byte)(value & 0x01); WriteDES_COARSE();}}
		public ushort CoarsePhaseAdjust{get{return coarsephaseadjust;}			set{coarsephaseadjust = (ushort)(value & 0x1f); WriteDES_COARSE();}}
		public byte IntermediatePhaseAdjust{get{return intermediatephaseadjust;}			set{intermediatephaseadjust = (byte)(value & 0x07); WriteDES_COARSE();}}

		public byte Interleave{get{return DEN;}set{DEN = value;}}
		public byte InputSelect{get{return ISE;}set{ISE = value;}}
	}
}
