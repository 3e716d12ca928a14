/*
 * Drives one acquisition board through its register window `P`. Each hardware register or bit
 * field is a `TRegister` built in `SetupRegisters` from a byte offset, a width, and for bit fields
 * a mask plus the position of the mask's lowest bit. The public properties below forward to those
 * objects, narrowing the `uint` from `Get` to the property's type. The constructor runs a fixed
 * order: check the device ID, set DMA descriptors, build the registers, optionally load the FPGA
 * image, then wrap the three DAC register pairs. `_RSSEL` is shared state: the FOL properties
 * write it before every access to choose which bank the one set of FOL registers reaches.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;
namespace nsNorriRix.nsHardware.nsAL1G
{
	/// <summary>
	/// Builds on `Base_FPGA` for `P`, `DeviceID`, `ReadByte` and the image loading hooks; `WEP` is
	/// the member here that touches the serial EEPROM.
	/// </summary>
	public class FPGA_1G: Base_FPGA, ISerialEEProm
	{
		//GETTER/SETTER REGISTERS-------
		protected TRegister _MCR;
		protected TRegister _INTPMODE;
		protected TRegister _FIFOCLR;
		protected TRegister _GENABLE;
		protected TRegister _PDENABLE;
		protected TRegister _PDADDCLR;
		protected TRegister _FEMPTY;
		protected TRegister _FAEMPTY;
		protected TRegister _FOVERRUN;
		protected TRegister _OFEMPTY;
		protected TRegister _OFFULL;
		protected TRegister _NGPR;

		/// <summary>
		/// The watchdog fields reuse offsets 0x04, 0x08 and 0x0C, the same addresses as `_PDOFF`,
		/// `_PDGLEN` and `_PDTHRES`, so both groups reach the same hardware words.
		/// </summary>
		protected TRegister _WDGOFF;
		protected TRegister _WDGLEN;
		protected TRegister _WDGNA;

		protected TRegister _PDOFF;
		protected TRegister _PDGLEN;
		protected TRegister _PDTHRES;
		protected TRegister _PDMODEEN;
		protected TRegister _PDMODEABS;
		protected TRegister _PDTRANS;
		protected TRegister _PDGATENUM;

		/// <summary>
		/// Bank selector in the low three bits of 0x10; it picks which bank the FOL fields below
		/// address.
		/// </summary>
		protected TRegister _RSSEL;
		/// <summary>
		/// The GPRS fields pair up per byte: the odd index sits in bits 4–6 and the even index in
		/// bits 0–2 of bytes 0x11 to 0x14.
		/// </summary>
		protected TRegister _GPRS1;
		protected TRegister _GPRS0;
		protected TRegister _GPRS3;
		protected TRegister _GPRS2;
		protected TRegister _GPRS5;
		protected TRegister _GPRS4;
		protected TRegister _GPRS7;
		protected TRegister _GPRS6;
		/// <summary>
		/// One set of FOL registers serves every bank; the bank is chosen only by the value last
		/// written to `_RSSEL`.
		/// </summary>
		protected TRegister _FOLOFF;
		protected TRegister _FOLLEN;
		protected TRegister _FOLTHRES;
		protected TRegister _FOLMODEA;
		protected TRegister _FOLMODEPT;
		protected TRegister _FOLREF;
		protected TRegister _FOLNEGOFF;

		/// <summary>
		/// Most encoder fields are bits of the control bytes 0x20 and 0x21; the rest are word or
		/// long registers from 0x22 to 0x34.
		/// </summary>
		protected TRegister _ENCMODE;
		protected TRegister _ENCSLSTART;
		protected TRegister _ENCCLRCNT;
		protected TRegister _ENCREAD;
		protected TRegister _ENCDIR;
		protected TRegister _ENCDIRPOL;
		protected TRegister _ENCTRIGEN;
		protected TRegister _ENCZEROEDGE;
		protected TRegister _ENCZEROCE;
		protected TRegister _ENCICR;
		protected TRegister _ENCPOWEROK;
		protected TRegister _ENCCWMODE;
		protected TRegister _ENCREFSF;
		protected TRegister _ENCSPDIGOUT;
		protected TRegister _ENCSDOSTATE;
		protected TRegister _ENCSDMODE;
		protected TRegister _ENCPOWER;
		protected TRegister _ENCINC;
		protected TRegister _ENCLLP;
		protected TRegister _ENCULP;
		protected TRegister _ENCCP;
		protected TRegister _ENCTRIGCOUNT;
		protected TRegister _ENCHIDIR;
		protected TRegister _ENCLOWDIR;
		protected TRegister _ENCDATA;
		protected TRegister _ENCTRIGINTERFACE;

		protected TRegister _DATA;

		protected TRegister _TRIGCNT;

		protected TRegister _FPGAVERSION;

		/// <summary>
		/// `_ACR` spans the whole byte at 0x80, and the fields after it are bit fields inside that
		/// same byte.
		/// </summary>
		protected TRegister _ACR;
		protected TRegister _IVR;
		protected TRegister _PPPRE;
		protected TRegister _GENCLR;
		protected TRegister _DMAABORT;
		protected TRegister _AENABLE;
		protected TRegister _PLLSECLOCK;
		protected TRegister _PLLPRILOCK;

		protected TRegister _AMR;
		protected TRegister _AOFOVERFLOW;
		protected TRegister _AOFEMPTY;
		protected TRegister _ACS;
		protected TRegister _DIVSEL;
		protected TRegister _PRETRIGGER;
		protected TRegister _FPOSTDELAY;
		protected TRegister _CPOSTDELAY;
		protected TRegister _CACQLEN;
		protected TRegister _ACQLEN;
		protected TRegister _NUMWF;

		protected TRegister _ATC;
		protected TRegister _SWTRIG;
		protected TRegister _TRIGPOL;
		protected TRegister _TRIGSRC;

		protected TRegister _UPPRE;
		protected TRegister _UPEN;
		protected TRegister _UPCS;
		protected TRegister _UPCLK;
		protected TRegister _UPDATA;
		protected TRegister _UPDRIVE;

		/// <summary>
		/// Each DAC has a 12‑bit data word and a single bit in the odd byte after it; `RegDac_1G`
		/// joins each pair.
		/// </summary>
		protected TRegister _ODW;
		protected TRegister _ODD;
		protected TRegister _GDW;
		protected TRegister _GDD;
		protected TRegister _TDW;
		protected TRegister _TDD;

		/// <summary>
		/// `_ADS` and `_ADRD` share the word at 0x9C: bit 15 and the low 12 bits.
		/// </summary>
		protected TRegister _ADS;
		protected TRegister _ADRD;
		protected TRegister _ADCMD;

		protected TRegister _BNCCON;
		protected TRegister _BNCTERM;
		protected TRegister _BNCOUTEN;
		protected TRegister _BNCOUT;
		protected TRegister _BNCPOL;
		protected TRegister _BNCSRC;
		protected TRegister _DACBUSY;

		protected TRegister _SMCCON;
		protected TRegister _SMCOUT;
		protected TRegister _SMCPOL;
		protected TRegister _SMCSRC;

		protected TRegister _SAMPLERATE;
		protected TRegister _PCBREV;

		protected TRegister _MTHOLDOFF;
		protected TRegister _MTCNT;

		/// <summary>
		/// Configuration control for loading the FPGA image; `ProgramFPGA` is built on these
		/// fields.
		/// </summary>
		protected TRegister _FCC;
		protected TRegister _FCCDONE;
		protected TRegister _FCCSTATUS;
		protected TRegister _FCCREADY;
		protected TRegister _FCCCONF;
		protected TRegister _FCCDATA;
		//GETTER/SETTER-------
		public byte MCR
		{
			// Most properties below pass values straight through: the getter casts the `uint` from
			// `Get` down to the property type, which keeps only the low bits, and the setter
			// widens it back.
			get { return (byte)_MCR.Get(); }
			set { _MCR.Set(value); }
		}
		public byte INTPMODE
		{
			get { return (byte)_INTPMODE.Get(); }
			set { _INTPMODE.Set(value); }
		}
		public byte FIFOCLR
		{
			get { return (byte)_FIFOCLR.Get(); }
			set { _FIFOCLR.Set(value); }
		}
		public byte GENABLE
		{
			get { return (byte)_GENABLE.Get(); }
			set { _GENABLE.Set(value); }
		}
		public byte PDENABLE
		{
			get { return (byte)_PDENABLE.Get(); }
			set { _PDENABLE.Set(value); }
		}
		public byte PDADDCLR
		{
			get { return (byte)_PDADDCLR.Get(); }
			set { _PDADDCLR.Set(value); }
		}
		/// <summary>
		/// Status flags such as this one have no setter, so an assignment fails at compile time.
		/// </summary>
		public byte FEMPTY
		{
			get { return (byte)_FEMPTY.Get(); }
		}
		public byte FAEMPTY
		{
			get { return (byte)_FAEMPTY.Get(); }
		}
		public byte FOVERRUN
		{
			get { return (byte)_FOVERRUN.Get(); }
			set { _FOVERRUN.Set(value); }
		}
		public byte OFEMPTY
		{
			get { return (byte)_OFEMPTY.Get(); }
		}
		public byte OFFULL
		{
			get { return (byte)_OFFULL.Get(); }
		}
		public byte NGPR
		{
			get { return (byte)_NGPR.Get(); }
		}

		/// <summary>
		/// Shares offset 0x04 with `PDOFF`, so writing one changes what the other reads.
		/// </summary>
		public uint WDGOFF
		{
			get { return _WDGOFF.Get(); }
			set { _WDGOFF.Set(value); }
		}
		public uint WDGLEN
		{
			get { return _WDGLEN.Get(); }
			set { _WDGLEN.Set(value); }
		}
		/// <summary>
		/// Exposed as `uint` but mapped to a word register at 0x0C, the same address as `PDTHRES`.
		/// </summary>
		public uint WDGNA
		{
			get { return _WDGNA.Get(); }
			set { _WDGNA.Set(value); }
		}


		public uint PDOFF
		{
			get { return _PDOFF.Get(); }
			set { _PDOFF.Set(value); }
		}

		public uint PDGLEN
		{
			get { return _PDGLEN.Get(); }
			set { _PDGLEN.Set(value); }
		}
		public ushort PDTHRES
		{
			get { return (ushort)_PDTHRES.Get(); }
			set { _PDTHRES.Set(value); }
		}
		public byte PDMODEEN
		{
			get { return (byte)_PDMODEEN.Get(); }
			set { _PDMODEEN.Set(value); }
		}
		public byte PDMODEABS
		{
			get { return (byte)_PDMODEABS.Get(); }
			set { _PDMODEABS.Set(value); }
		}
		/// <summary>
		/// `PDTRANS` and `PDGATENUM` are both full-byte registers at 0x0F, so they read and write
		/// the same byte.
		/// </summary>
		public byte PDTRANS
		{
			get { return (byte)_PDTRANS.Get(); }
			set { _PDTRANS.Set(value); }
		}
		public byte PDGATENUM
		{
			get { return (byte)_PDGATENUM.Get(); }
			set { _PDGATENUM.Set(value); }
		}

		/// <summary>
		/// GPRS0 is bits 0–2 of 0x11; with three bits, the useful range is 0–7.
		/// </summary>
		public byte GPRS0
		{
			get { return (byte)_GPRS0.Get(); }
			set { _GPRS0.Set(value); }
		}
		public byte GPRS1
		{
			get { return (byte)_GPRS1.Get(); }
			set { _GPRS1.Set(value); }
		}
		public byte GPRS2
		{
			get { return (byte)_GPRS2.Get(); }
			set { _GPRS2.Set(value); }
		}
		public byte GPRS3
		{
			get { return (byte)_GPRS3.Get(); }
			set { _GPRS3.Set(value); }
		}
		public byte GPRS4
		{
			get { return (byte)_GPRS4.Get(); }
			set { _GPRS4.Set(value); }
		}
		public byte GPRS5
		{
			get { return (byte)_GPRS5.Get(); }
			set { _GPRS5.Set(value); }
		}
		public byte GPRS6
		{
			get { return (byte)_GPRS6.Get(); }
			set { _GPRS6.Set(value); }
		}
		public byte GPRS7
		{
			get { return (byte)_GPRS7.Get(); }
			set { _GPRS7.Set(value); }
		}

		/// <summary>
		/// The bank select must be written before the access, because `_FOLOFF` has one address for
		/// every bank. The select and the access are two separate register operations, so a select
		/// written by another caller between them changes which bank is used.
		/// </summary>
		public uint FOL1OFF
		{
			get { _RSSEL.Set(0); return _FOLOFF.Get(); }
			set { _RSSEL.Set(0); _FOLOFF.Set(value); }
		}
		public uint FOL1LEN
		{
			get { _RSSEL.Set(0); return _FOLLEN.Get(); }
			set { _RSSEL.Set(0); _FOLLEN.Set(value); }
		}
		public ushort FOL1THRES
		{
			get { _RSSEL.Set(0); return (ushort)_FOLTHRES.Get(); }
			set { _RSSEL.Set(0); _FOLTHRES.Set(value); }
		}
		public byte FOL1MODEA
		{
			get { _RSSEL.Set(0); return (byte)_FOLMODEA.Get(); }
			set { _RSSEL.Set(0); _FOLMODEA.Set(value); }
		}
		public byte FOL1MODEPT
		{
			get { _RSSEL.Set(0); return (byte)_FOLMODEPT.Get(); }
			set { _RSSEL.Set(0); _FOLMODEPT.Set(value); }
		}


		/// <summary>
		/// Bank 1. Reading `FOL2OFF` and then `FOL1OFF` gives each bank's own value only because
		/// each getter writes its select first.
		/// </summary>
		public uint FOL2OFF
		{
			get { _RSSEL.Set(1); return _FOLOFF.Get(); }
			set { _RSSEL.Set(1); _FOLOFF.Set(value); }
		}
		public uint FOL2LEN
		{
			get { _RSSEL.Set(1); return _FOLLEN.Get(); }
			set { _RSSEL.Set(1); _FOLLEN.Set(value); }
		}
		public ushort FOL2THRES
		{
			get { _RSSEL.Set(1); return (ushort)_FOLTHRES.Get(); }
			set { _RSSEL.Set(1); _FOLTHRES.Set(value); }
		}
		public byte FOL2MODEA
		{
			get { _RSSEL.Set(1); return (byte)_FOLMODEA.Get(); }
			set { _RSSEL.Set(1); _FOLMODEA.Set(value); }
		}
		public byte FOL2MODEPT
		{
			get { _RSSEL.Set(1); return (byte)_FOLMODEPT.Get(); }
			set { _RSSEL.Set(1); _FOLMODEPT.Set(value); }
		}
		/// <summary>
		/// Only banks 1 and 3 (`FOL2REF`, `FOL4REF`) have a REF property; no accessor reads bit 0
		/// of 0x1E for banks 0 and 2.
		/// </summary>
		public byte FOL2REF
		{
			get { _RSSEL.Set(1); return (byte)_FOLREF.Get(); }
			set { _RSSEL.Set(1); _FOLREF.Set(value); }
		}

		public uint FOL3OFF
		{
			get { _RSSEL.Set(2); return _FOLOFF.Get(); }
			set { _RSSEL.Set(2); _FOLOFF.Set(value); }
		}
		public uint FOL3LEN
		{
			get { _RSSEL.Set(2); return _FOLLEN.Get(); }
			set { _RSSEL.Set(2); _FOLLEN.Set(value); }
		}
		public ushort FOL3THRES
		{
			get { _RSSEL.Set(2); return (ushort)_FOLTHRES.Get(); }
			set { _RSSEL.Set(2); _FOLTHRES.Set(value); }
		}
		public byte FOL3MODEA
		{
			get { _RSSEL.Set(2); return (byte)_FOLMODEA.Get(); }
			set { _RSSEL.Set(2); _FOLMODEA.Set(value); }
		}
		public byte FOL3MODEPT
		{
			get { _RSSEL.Set(2); return (byte)_FOLMODEPT.Get(); }
			set { _RSSEL.Set(2); _FOLMODEPT.Set(value); }
		}

		public uint FOL4OFF
		{
			get { _RSSEL.Set(3); return _FOLOFF.Get(); }
			set { _RSSEL.Set(3); _FOLOFF.Set(value); }
		}
		public uint FOL4LEN
		{
			get { _RSSEL.Set(3); return _FOLLEN.Get(); }
			set { _RSSEL.Set(3); _FOLLEN.Set(value); }
		}
		public ushort FOL4THRES
		{
			get { _RSSEL.Set(3); return (ushort)_FOLTHRES.Get(); }
			set { _RSSEL.Set(3); _FOLTHRES.Set(value); }
		}
		public byte FOL4MODEA
		{
			get { _RSSEL.Set(3); return (byte)_FOLMODEA.Get(); }
			set { _RSSEL.Set(3); _FOLMODEA.Set(value); }
		}
		public byte FOL4MODEPT
		{
			get { _RSSEL.Set(3); return (byte)_FOLMODEPT.Get(); }
			set { _RSSEL.Set(3); _FOLMODEPT.Set(value); }
		}
		public byte FOL4REF
		{
			get { _RSSEL.Set(3); return (byte)_FOLREF.Get(); }
			set { _RSSEL.Set(3); _FOLREF.Set(value); }
		}

		/// <summary>
		/// Uses bank 6. The word at 0x14 overlaps the low half of `_FOLOFF`, so the selected bank
		/// decides what this address means.
		/// </summary>
		public ushort FOLNEGOFF
		{
			get { _RSSEL.Set(6); return (ushort)_FOLNEGOFF.Get(); }
			set { _RSSEL.Set(6); _FOLNEGOFF.Set(value); }
		}

		/// <summary>
		/// `ENCMODE` is the whole byte at 0x20. Writing it replaces every encoder control bit
		/// exposed by the properties that follow.
		/// </summary>
		public byte ENCMODE
		{
			get { return (byte)_ENCMODE.Get(); }
			set { _ENCMODE.Set(value); }
		}
		/// <summary>
		/// `ENCSLSTART` and `ENCCLRCNT` have setters only; neither can be read back through these
		/// properties.
		/// </summary>
		public byte ENCSLSTART
		{
			set { _ENCSLSTART.Set(value); }
		}
		public byte ENCCLRCNT
		{
			set { _ENCCLRCNT.Set(value); }
		}
		public byte ENCREAD
		{
			get { return (byte)_ENCREAD.Get(); }
			set { _ENCREAD.Set(value); }
		}
		public byte ENCDIR
		{
			get { return (byte)_ENCDIR.Get(); }
			set { _ENCDIR.Set(value); }
		}
		public byte ENCDIRPOL
		{
			get { return (byte)_ENCDIRPOL.Get(); }
			set { _ENCDIRPOL.Set(value); }
		}
		public byte ENCTRIGEN
		{
			get { return (byte)_ENCTRIGEN.Get(); }
			set { _ENCTRIGEN.Set(value); }
		}
		public byte ENCZEROEDGE
		{
			get { return (byte)_ENCZEROEDGE.Get(); }
			set { _ENCZEROEDGE.Set(value); }
		}
		public byte ENCZEROCE
		{
			get { return (byte)_ENCZEROCE.Get(); }
			set { _ENCZEROCE.Set(value); }
		}
		public byte ENCICR
		{
			get { return (byte)_ENCICR.Get(); }
			set { _ENCICR.Set(value); }
		}
		/// <summary>
		/// Bit 7 of 0x21 can be read only; `ENCICR` writes cover the whole byte, including this
		/// bit.
		/// </summary>
		public byte ENCPOWEROK
		{
			get { return (byte)_ENCPOWEROK.Get(); }
		}
		public byte ENCCWMODE
		{
			get { return (byte)_ENCCWMODE.Get(); }
			set { _ENCCWMODE.Set(value); }
		}
		public byte ENCREFSF
		{
			get { return (byte)_ENCREFSF.Get(); }
			set { _ENCREFSF.Set(value); }
		}
		public byte ENCSPDIGOUT
		{
			get { return (byte)_ENCSPDIGOUT.Get(); }
			set { _ENCSPDIGOUT.Set(value); }
		}
		public byte ENCSDOSTATE
		{
			get { return (byte)_ENCSDOSTATE.Get(); }
			set { _ENCSDOSTATE.Set(value); }
		}
		public byte ENCSDMODE
		{
			get { return (byte)_ENCSDMODE.Get(); }
			set { _ENCSDMODE.Set(value); }
		}
		public byte ENCPOWER
		{
			get { return (byte)_ENCPOWER.Get(); }
			set { _ENCPOWER.Set(value); }
		}
		public ushort ENCINC
		{
			get { return (ushort)_ENCINC.Get(); }
			set { _ENCINC.Set(value); }
		}
		public uint ENCLLP
		{
			get { return _ENCLLP.Get(); }
			set { _ENCLLP.Set(value); }
		}
		public uint ENCULP
		{
			get { return _ENCULP.Get(); }
			set { _ENCULP.Set(value); }
		}
		/// <summary>
		/// The getter sets `ENCREAD` (bit 5 of 0x20) before reading the 32‑bit position at 0x2C.
		/// Assigning 0 writes 1 to `ENCCLRCNT` (bit 6 of 0x20) and does not write 0x2C. Any other
		/// value throws `exFPGARegister`.
		/// </summary>
		public uint ENCCP
		{
			get { _ENCREAD.Set(1); return _ENCCP.Get(); }
			set {
				if (value == 0)
					_ENCCLRCNT.Set(1);
				else
					throw new exFPGARegister("Encoder Current Position Register can only be set to zero");
			}
		}
		/// <summary>
		/// Read-only word at 0x30.
		/// </summary>
		public ushort ENCTRIGCOUNT
		{
			get { return (ushort)_ENCTRIGCOUNT.Get(); }
		}
		public byte ENCHIDIR
		{
			get { return (byte)_ENCHIDIR.Get(); }
			set { _ENCHIDIR.Set(value); }
		}
		public byte ENCLOWDIR
		{
			get { return (byte)_ENCLOWDIR.Get(); }
			set { _ENCLOWDIR.Set(value); }
		}

		/// <summary>
		/// `ENCDATA` is the word at 0x34, and `ENCTRIGINTERFACE` is the low three bits of that same
		/// address, so writing either one affects the other.
		/// </summary>
		public ushort ENCDATA
		{
			get { return (ushort)_ENCDATA.Get(); }
			set { _ENCDATA.Set(value); }
		}
		public byte ENCTRIGINTERFACE
		{
			get { return (byte)_ENCTRIGINTERFACE.Get(); }
			set { _ENCTRIGINTERFACE.Set(value); }
		}
		/// <summary>
		/// The setter ignores the assigned value and always writes 0, so any assignment clears the
		/// count.
		/// </summary>
		public uint TRIGCNT
		{
			get { return _TRIGCNT.Get(); }
			set { _TRIGCNT.Set(0); }
		}

		/// <summary>
		/// Read-only 32‑bit value at 0x7C.
		/// </summary>
		public uint FPGAVERSION
		{
			get { return _FPGAVERSION.Get(); }
		}
		public byte ACR
		{
			get { return (byte)_ACR.Get(); }
			set { _ACR.Set(value); }
		}
		/// <summary>
		/// `IVR` is the two-bit field in bits 6–7 of 0x80.
		/// </summary>
		public byte IVR
		{
			get { return (byte)_IVR.Get(); }
			set { _IVR.Set(value); }
		}
		public byte PPPRE
		{
			get { return (byte)_PPPRE.Get(); }
			set { _PPPRE.Set(value); }
		}
		public byte GENCLR
		{
			get { return (byte)_GENCLR.Get(); }
			set { _GENCLR.Set(value); }
		}
		public byte DMAABORT
		{
			get { return (byte)_DMAABORT.Get(); }
			set { _DMAABORT.Set(value); }
		}
		public byte AENABLE
		{
			get { return (byte)_AENABLE.Get(); }
			set { _AENABLE.Set(value); }
		}
		public byte PLLSECLOCK
		{
			get { return (byte)_PLLSECLOCK.Get(); }
		}
		public byte PLLPRILOCK
		{
			get { return (byte)_PLLPRILOCK.Get(); }
		}

		public byte AMR
		{
			get { return (byte)_AMR.Get(); }
			set { _AMR.Set(value); }
		}
		public byte AOFOVERFLOW
		{
			get { return (byte)_AOFOVERFLOW.Get(); }
			set { _AOFOVERFLOW.Set(value); }
		}
		public byte AOFEMPTY
		{
			get { return (byte)_AOFEMPTY.Get(); }
		}
		/// <summary>
		/// Four-bit read-only field in bits 2–5 of 0x81, so its values range from 0 to 15.
		/// </summary>
		public byte ACS
		{
			get { return (byte)_ACS.Get(); }
		}
		public byte DIVSEL
		{
			get { return (byte)_DIVSEL.Get(); }
			set { _DIVSEL.Set(value); }
		}
		public byte PRETRIGGER
		{
			get { return (byte)_PRETRIGGER.Get(); }
			set { _PRETRIGGER.Set(value); }
		}
		public ushort FPOSTDELAY
		{
			get { return (ushort)_FPOSTDELAY.Get(); }
			set { _FPOSTDELAY.Set(value); }
		}
		public uint CPOSTDELAY
		{
			get { return _CPOSTDELAY.Get(); }
			set { _CPOSTDELAY.Set(value); }
		}
		public uint CACQLEN
		{
			get { return _CACQLEN.Get(); }
			set { _CACQLEN.Set(value); }
		}
		public uint ACQLEN
		{
			get { return _ACQLEN.Get(); }
			set { _ACQLEN.Set(value); }
		}
		public uint NUMWF
		{
			get { return _NUMWF.Get(); }
			set { _NUMWF.Set(value); }
		}

		public byte ATC
		{
			get { return (byte)_ATC.Get(); }
			set { _ATC.Set(value); }
		}
		public byte ADS
		{
			get { return (byte)_ADS.Get(); }
			set { _ADS.Set(value); }
		}
		/// <summary>
		/// Converts a 12‑bit two's-complement reading to a signed int. For raw values up to 2047
		/// the result equals the raw value; higher values have 4096 subtracted. For example, raw
		/// 4095 gives −1, raw 2048 gives −2048, and raw 2047 stays 2047.
		/// </summary>
		public int ADRD
		{
			get { int j = (int)_ADRD.Get(); if (j > 2047) j = -1 * (4096 - j); return j; }
		}
		public byte ADCMD
		{
			get { return (byte)_ADCMD.Get(); }
			set { _ADCMD.Set(value); }
		}

		public byte SWTRIG
		{
			get { return (byte)_SWTRIG.Get(); }
			set { _SWTRIG.Set(value); }
		}
		public byte TRIGPOL
		{
			get { return (byte)_TRIGPOL.Get(); }
			set { _TRIGPOL.Set(value); }
		}
		public byte TRIGSRC
		{
			get { return (byte)_TRIGSRC.Get(); }
			set { _TRIGSRC.Set(value); }
		}

		public byte BNCCON
		{
			get { return (byte)_BNCCON.Get(); }
			set { _BNCCON.Set(value); }
		}
		public byte BNCTERM
		{
			get { return (byte)_BNCTERM.Get(); }
			set { _BNCTERM.Set(value); }
		}
		public byte BNCOUTEN
		{
			get { return (byte)_BNCOUTEN.Get(); }
			set { _BNCOUTEN.Set(value); }
		}
		public byte BNCOUT
		{
			get { return (byte)_BNCOUT.Get(); }
			set { _BNCOUT.Set(value); }
		}
		public byte BNCPOL
		{
			get { return (byte)_BNCPOL.Get(); }
			set { _BNCPOL.Set(value); }
		}
		public byte BNCSRC
		{
			get { return (byte)_BNCSRC.Get(); }
			set { _BNCSRC.Set(value); }
		}
		/// <summary>
		/// Same bit as `_ODW` (bit 7 of 0x97), the busy register that `RegDac1` uses.
		/// </summary>
		public byte DACBUSY
		{
			get { return (byte)_DACBUSY.Get(); }
			set { _DACBUSY.Set(value); }
		}
		public byte SMCCON
		{
			get { return (byte)_SMCCON.Get(); }
			set { _SMCCON.Set(value); }
		}
		public byte SMCOUT
		{
			get { return (byte)_SMCOUT.Get(); }
			set { _SMCOUT.Set(value); }
		}
		public byte SMCPOL
		{
			get { return (byte)_SMCPOL.Get(); }
			set { _SMCPOL.Set(value); }
		}
		public byte SMCSRC
		{
			get { return (byte)_SMCSRC.Get(); }
			set { _SMCSRC.Set(value); }
		}

		public byte UPPRE
		{
			get { return (byte)_UPPRE.Get(); }
			set { _UPPRE.Set(value); }
		}
		public byte UPEN
		{
			get { return (byte)_UPEN.Get(); }
			set { _UPEN.Set(value); }
		}
		public byte UPCS
		{
			get { return (byte)_UPCS.Get(); }
			set { _UPCS.Set(value); }
		}
		public byte UPCLK
		{
			get { return (byte)_UPCLK.Get(); }
			set { _UPCLK.Set(value); }
		}
		/// <summary>
		/// Bit 1 of 0x95 can be read only; the neighbouring UP bits can also be set.
		/// </summary>
		public byte UPDATA
		{
			get { return (byte)_UPDATA.Get(); }
		}
		public byte UPDRIVE
		{
			get { return (byte)_UPDRIVE.Get(); }
			set { _UPDRIVE.Set(value); }
		}
		public byte PCBREV
		{
			get { return (byte)_PCBREV.Get(); }
			set { _PCBREV.Set(value); }
		}
		public byte SAMPLERATE
		{
			get { return (byte)_SAMPLERATE.Get(); }
			set { _SAMPLERATE.Set(value); }
		}
		/// <summary>
		/// Read-only 32‑bit register at 0x40.
		/// </summary>
		public uint DATA
		{
			get { return _DATA.Get(); }
		}
		/// <summary>
		/// 3‑byte register at 0xA4–0xA6; `MTCNT` is the byte right after it, at 0xA7.
		/// </summary>
		public uint MTHOLDOFF
		{
			get { return _MTHOLDOFF.Get(); }
			set { _MTHOLDOFF.Set(value); }
		}
		public byte MTCNT
		{
			get { return (byte)_MTCNT.Get(); }
			set { _MTCNT.Set(value); }
		}


		public byte FCC
		{
			get { return (byte)_FCC.Get(); }
			set { _FCC.Set(value); }
		}
		public byte FCCDONE
		{
			get { return (byte)_FCCDONE.Get(); }
		}
		public byte FCCSTATUS
		{
			get { return (byte)_FCCSTATUS.Get(); }
		}
		public byte FCCREADY
		{
			get { return (byte)_FCCREADY.Get(); }
		}
		/// <summary>
		/// Sleeps 50 ms before reading and after writing. `ProgramFPGA` writes this property twice,
		/// so each load waits at least 200 ms in total, counting its own 100 ms sleep.
		/// </summary>
		public byte FCCCONF
		{
			get { System.Threading.Thread.Sleep(50); return (byte)_FCCCONF.Get(); }
			set { _FCCCONF.Set(value); System.Threading.Thread.Sleep(50); }
		}
		/// <summary>
		/// `ProgramFPGA` writes each image byte through this setter.
		/// </summary>
		public byte FCCDATA
		{
			get { return (byte)_FCCDATA.Get(); }
			set { _FCCDATA.Set(value); }
		}


		/// <summary>
		/// Joins a DAC data register with its busy bit so callers can set a value and poll for
		/// completion.
		/// </summary>
		protected class RegDac_1G : IRegDAC
		{
			private IRegister DataReg;
			private IRegister BusyReg;
			public RegDac_1G(IRegister Data, IRegister Busy)
			{
				DataReg = Data;
				BusyReg = Busy;
			}
			public ushort Data
			{
				// Writes the value first and raises the busy bit after it. This property has no
				// getter.
				set { DataReg.Set(value); BusyReg.Set(1); }
			}
			public bool Busy
			{
				// True only when the busy register reads exactly 1.
				get { return BusyReg.Get() == 1; }
				set { BusyReg.Set((uint)(value ? 1 : 0)); }
			}
		}


		/// <summary>
		/// Assigned at the end of the constructor, after the registers exist.
		/// </summary>
		public IRegDAC RegDac1;
		public IRegDAC RegDac2;
		public IRegDAC RegDac3;
		//CONSTRUCTOR-------
		public FPGA_1G(Int64 BoardNumber) : this(BoardNumber, true) { }
		/// <summary>
		/// `CheckDeviceID` runs before anything touches the board, so a wrong device throws before
		/// any register is written. `SetupRegisters` must run before `ProgramFPGA`, because loading
		/// uses the FCC fields. The one-argument constructor passes `true`, so it always loads the
		/// image.
		/// </summary>
		public FPGA_1G(Int64 BoardNumber, bool LoadRBF)
			: base(BoardNumber, LoadRBF)
		{
			//check the DeviceID to see if there is a connection to the board?
			CheckDeviceID();

			//Set the DMA Descriptors here
			P.SetDMADesc(0x60251);

			//setup our registers
			SetupRegisters();

			//Program the FPGA
			if (LoadRBF) ProgramFPGA();

			// Each wrapper takes the 12‑bit data word first and the busy bit from the odd byte
			// after it second.
			RegDac1 = new RegDac_1G(_ODD, _ODW);
			RegDac2 = new RegDac_1G(_GDD, _GDW);
			RegDac3 = new RegDac_1G(_TDD, _TDW);

		}
		/// <summary>
		/// A virtual method called from the constructor, so an override runs before any derived
		/// constructor body. An override must still assign the FCC fields and the six DAC fields,
		/// because the constructor uses them right after this call.
		/// </summary>
		protected virtual void SetupRegisters()
		{
			// The byte at 0x00 is exposed both whole (`_MCR`) and as bit fields; the mask and
			// shift in each pair agree (0xC0 goes with 6).
			_MCR = new TRegByte(P, 0x00);
			_INTPMODE = new TRegister(P, 0x00, eREG_SIZE.RBW_BYTE, 0xC0, 6);
			_FIFOCLR = new TRegister(P, 0x00, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_GENABLE = new TRegister(P, 0x00, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_PDENABLE = new TRegister(P, 0x00, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_PDADDCLR = new TRegister(P, 0x00, eREG_SIZE.RBW_BYTE, 0x01, 0);

			// Status flags in bits 3–7 of 0x01.
			_FEMPTY = new TRegister(P, 0x01, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_FAEMPTY = new TRegister(P, 0x01, eREG_SIZE.RBW_BYTE, 0x40, 6);
			_FOVERRUN = new TRegister(P, 0x01, eREG_SIZE.RBW_BYTE, 0x20, 5);
			_OFEMPTY = new TRegister(P, 0x01, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_OFFULL = new TRegister(P, 0x01, eREG_SIZE.RBW_BYTE, 0x08, 3);

			_NGPR = new TRegByte(P, 0x03);

			// Watch Dog
			_WDGOFF = new TRegLong(P, 0x04);
			// The same offsets are assigned again to the post-discriminator fields below, so both
			// groups share hardware.
			_WDGLEN = new TRegLong(P, 0x08);
			_WDGNA = new TRegWord(P, 0x0C);

			// Post Discriminator
			_PDOFF = new TRegLong(P, 0x04);
			// `_PDMODEEN` and `_PDMODEABS` are bits 1 and 0 of 0x0E.
			_PDGLEN = new TRegLong(P, 0x08);
			_PDTHRES = new TRegWord(P, 0x0C);
			_PDMODEEN = new TRegister(P, 0x0E, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_PDMODEABS = new TRegister(P, 0x0E, eREG_SIZE.RBW_BYTE, 0x01, 0);
			_PDTRANS = new TRegByte(P, 0x0F);
			// Same offset as `_PDTRANS`.
			_PDGATENUM = new TRegByte(P, 0x0F);

			// Fault Detectors
			_RSSEL = new TRegister(P, 0x10, eREG_SIZE.RBW_BYTE, 0x07, 0);

			// Bytes 0x11 to 0x14; 0x14 is also the first byte of `_FOLOFF` and `_FOLNEGOFF`.
			_GPRS1 = new TRegister(P, 0x11, eREG_SIZE.RBW_BYTE, 0x70, 4);
			_GPRS0 = new TRegister(P, 0x11, eREG_SIZE.RBW_BYTE, 0x07, 0);
			_GPRS3 = new TRegister(P, 0x12, eREG_SIZE.RBW_BYTE, 0x70, 4);
			_GPRS2 = new TRegister(P, 0x12, eREG_SIZE.RBW_BYTE, 0x07, 0);
			_GPRS5 = new TRegister(P, 0x13, eREG_SIZE.RBW_BYTE, 0x70, 4);
			_GPRS4 = new TRegister(P, 0x13, eREG_SIZE.RBW_BYTE, 0x07, 0);
			_GPRS7 = new TRegister(P, 0x14, eREG_SIZE.RBW_BYTE, 0x70, 4);
			_GPRS6 = new TRegister(P, 0x14, eREG_SIZE.RBW_BYTE, 0x07, 0);

			// FOL block at 0x14–0x1E, reached per bank through `_RSSEL`.
			_FOLOFF = new TRegLong(P, 0x14);
			_FOLLEN = new TRegLong(P, 0x18);
			_FOLTHRES = new TRegWord(P, 0x1C);
			_FOLMODEA = new TRegister(P, 0x1E, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_FOLMODEPT = new TRegister(P, 0x1E, eREG_SIZE.RBW_BYTE, 0x40, 6);
			_FOLREF = new TRegister(P, 0x1E, eREG_SIZE.RBW_BYTE, 0x01, 0);
			_FOLNEGOFF = new TRegWord(P, 0x14);

			// Encoders
			_ENCMODE = new TRegByte(P, 0x20);
			// Bit fields of the byte at 0x20, bit 7 down to bit 0.
			_ENCSLSTART = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_ENCCLRCNT = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x40, 6);
			_ENCREAD = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x20, 5);
			_ENCDIR = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_ENCDIRPOL = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_ENCTRIGEN = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_ENCZEROEDGE = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_ENCZEROCE = new TRegister(P, 0x20, eREG_SIZE.RBW_BYTE, 0x01, 0);

			_ENCICR = new TRegByte(P, 0x21);
			_ENCPOWEROK = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_ENCCWMODE = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x20, 5);
			_ENCREFSF = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_ENCSPDIGOUT = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_ENCSDMODE = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_ENCSDOSTATE = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_ENCPOWER = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x01, 0);

			// Offsets 0x22, 0x24, 0x28, 0x2C and 0x30 follow each other by register width: word,
			// long, long, long, word.
			_ENCINC = new TRegWord(P, 0x22);
			_ENCLLP = new TRegLong(P, 0x24);
			_ENCULP = new TRegLong(P, 0x28);
			_ENCCP = new TRegLong(P, 0x2C);
			_ENCTRIGCOUNT = new TRegWord(P, 0x30);
			_ENCHIDIR = new TRegister(P, 0x32, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_ENCLOWDIR = new TRegister(P, 0x32, eREG_SIZE.RBW_BYTE, 0x01, 0);
			_ENCDATA = new TRegWord(P, 0x34);
			// Overlaps `_ENCDATA` at 0x34.
			_ENCTRIGINTERFACE = new TRegister(P, 0x34, eREG_SIZE.RBW_BYTE, 0x07, 0);

			_DATA = new TRegLong(P, 0x40);

			// 32‑bit registers at 0x68 and 0x7C.
			_TRIGCNT = new TRegLong(P, 0x68);
			_FPGAVERSION = new TRegLong(P, 0x7C);

			// DAQ Registers
			_ACR = new TRegByte(P, 0x80);
			// Bit fields of 0x80.
			_IVR = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0xC0, 6);
			_PPPRE = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x20, 5);
			_GENCLR = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_DMAABORT = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_AENABLE = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_PLLSECLOCK = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_PLLPRILOCK = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x01, 0);

			_AMR = new TRegByte(P, 0x81);
			_AOFOVERFLOW = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_AOFEMPTY = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x40, 6);
			// The mask 0x3C with shift 2 gives a four-bit field.
			_ACS = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x3C, 2);
			_DIVSEL = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_PRETRIGGER = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x01, 0);

			_FPOSTDELAY = new TRegWord(P, 0x82);
			_CPOSTDELAY = new TRegLong(P, 0x84);
			_CACQLEN = new TRegLong(P, 0x88);
			_ACQLEN = new TRegLong(P, 0x8c);
			_NUMWF = new TRegLong(P, 0x90);

			_ATC = new TRegByte(P, 0x94);
			_SWTRIG = new TRegister(P, 0x94, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_TRIGPOL = new TRegister(P, 0x94, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_TRIGSRC = new TRegister(P, 0x94, eREG_SIZE.RBW_BYTE, 0x07, 0);
			// Out of address order: three bytes at 0xA4 followed by `_MTCNT` at 0xA7.
			_MTHOLDOFF = new TReg3Byte(P, 0xA4);
			_MTCNT = new TRegByte(P, 0xA7);

			// The UP fields are bits 0–5 of 0x95.
			_UPPRE = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x20, 5);
			_UPEN = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x10, 4);
			_UPCS = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_UPCLK = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_UPDATA = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_UPDRIVE = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x01, 0);

			// DAC registers: each data word at 0x96, 0x98 or 0x9A keeps 12 bits, and each busy bit
			// is bit 7 of the next odd byte.
			_ODW = new TRegister(P, 0x97, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_ODD = new TRegister(P, 0x96, eREG_SIZE.RBW_WORD, 0x0FFF, 000);
			_GDW = new TRegister(P, 0x99, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_GDD = new TRegister(P, 0x98, eREG_SIZE.RBW_WORD, 0x0FFF, 000);
			_TDW = new TRegister(P, 0x9B, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_TDD = new TRegister(P, 0x9A, eREG_SIZE.RBW_WORD, 0x0FFF, 000);

			// Bit 15 and the low 12 bits of the same word at 0x9C.
			_ADS = new TRegister(P, 0x9C, eREG_SIZE.RBW_WORD, 0x8000, 15);
			_ADRD = new TRegister(P, 0x9C, eREG_SIZE.RBW_WORD, 0x0FFF, 000);
			_ADCMD = new TRegByte(P, 0x9E);

			// Ext Clk / Ext Trg

			_BNCCON = new TRegByte(P, 0x9F);
			// Bit fields of 0x9F; `_BNCOUT` is two bits wide (mask 0x30).
			_BNCTERM = new TRegister(P, 0x9F, eREG_SIZE.RBW_BYTE, 0x80, 7);
			_BNCOUTEN = new TRegister(P, 0x9F, eREG_SIZE.RBW_BYTE, 0x40, 6);
			_BNCOUT = new TRegister(P, 0x9F, eREG_SIZE.RBW_BYTE, 0x30, 4);
			_BNCPOL = new TRegister(P, 0x9F, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_BNCSRC = new TRegister(P, 0x9F, eREG_SIZE.RBW_BYTE, 0x07, 0);
			// Same address and bit as `_ODW`.
			_DACBUSY = new TRegister(P, 0x97, eREG_SIZE.RBW_BYTE, 0x80, 7);

			// Same layout as the BNC byte without its bits 6 and 7.
			_SMCCON = new TRegByte(P, 0xA0);
			_SMCOUT = new TRegister(P, 0xA0, eREG_SIZE.RBW_BYTE, 0x30, 4);
			_SMCPOL = new TRegister(P, 0xA0, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_SMCSRC = new TRegister(P, 0xA0, eREG_SIZE.RBW_BYTE, 0x07, 0);

			// Boards wide Regsiters
			_SAMPLERATE = new TRegByte(P, 0xA1);
			_PCBREV = new TRegByte(P, 0xBF);

			// FCC bits: 0 is CONF, 1 is READY, 2 is STATUS and 3 is DONE.
			_FCC = new TRegByte(P, 0xFC);
			_FCCDONE = new TRegister(P, 0xFC, eREG_SIZE.RBW_BYTE, 0x08, 3);
			_FCCSTATUS = new TRegister(P, 0xFC, eREG_SIZE.RBW_BYTE, 0x04, 2);
			_FCCREADY = new TRegister(P, 0xFC, eREG_SIZE.RBW_BYTE, 0x02, 1);
			_FCCCONF = new TRegister(P, 0xFC, eREG_SIZE.RBW_BYTE, 0x01, 0);
			_FCCDATA = new TRegByte(P, 0x00); // ADDED TO SPEED PROGRAMMING !!BASE OFFSET IS 0!!


		}

		/// <summary>
		/// Virtual; accepts exactly four IDs. The two IDs checked by `ConfigTagName` are 4264 and
		/// 4184; the other two (37032, 36952) fall to its else branch.
		/// </summary>
		protected virtual void CheckDeviceID()
		{
			//AL1G4 Device ID is: 37032
			//AL1G  Device ID is: 4264
			if ((DeviceID != 37032) && (DeviceID != 4264) && (DeviceID != 36952) && (DeviceID != 4184)) //Lite devices added to list
			{
				throw new exHardware("DeviceID does not match an AL1G, AL1G4, AL500, or AL5004");
			}
		}
		/// <summary>
		/// The status mask 0x0D keeps bits 0, 2 and 3 (CONF, STATUS, DONE) and ignores READY.
		/// `READY` (0x05) means CONF and STATUS are set, and `DONE` (0x0D) means all three are set,
		/// so `ERROR` and `DONE` share one value.
		/// </summary>
		protected void ProgramFPGA()
		{

			byte ERROR = 0x0D;
			byte START = 0x00;
			byte READY = 0x05;
			byte DONE = 0x0D;

			// An empty array skips the loop, leaving the final status check to decide the result.
			byte[] rbf = GetRBFArray();
			// Lowers CONF; the masked status must then be 0.
			FCCCONF = 0;

			if ((FCC & ERROR) != START)
			{
				throw new exFPGALoadFailed("FPGA Load Failed to Start.");
			}

			// Raises CONF to begin the transfer.
			FCCCONF = 0x01;

			for (int i = 0; i < rbf.Length; i++)
			{

				// Checked before each byte, so a status change after the last byte is caught only
				// by the final check. Each byte costs one FCC read and one FCCDATA write.
				if ((FCC & ERROR) != READY)  
					throw new exFPGALoadFailed("FPGA Load Failed during Loading.");

				FCCDATA = rbf[i];
			}

			// Gives the device time to reach the DONE state before the final status read.
			System.Threading.Thread.Sleep(100);

			// Passes only if CONF, STATUS and DONE are all set.
			if ((FCC & ERROR) != DONE)
			{
				throw new exFPGALoadFailed("FPGA Load Failed to Finish.");
			}
		}
		/// <summary>
		/// Waits by performing `calls` reads of offset 0; zero or a negative count returns at once.
		/// How long it waits depends on bus read time.
		/// </summary>
		public void FPGADelay(int calls)
		{
			for (int i = 0; i < calls; i++)
			{
				ReadByte(0);
			}
		}
		/// <summary>
		/// Writes the base class's `pciEEPROM` contents through `P`.
		/// </summary>
		public void WEP()
		{
			// write eeprom value
			P.SerialEepromWrite(pciEEPROM);
		}
		/// <summary>
		/// The parameter hides the `DeviceID` property. IDs 4264 and 4184 get the first tag; every
		/// other ID gets the second.
		/// </summary>
		protected override string ConfigTagName(ushort DeviceID)
		{	
				//AL1G4 Device ID is: 37032
				//AL1G  Device ID is: 4264
			// Lite also map to here
			if (DeviceID == 4264 || DeviceID == 4184)
				return "AL1G_RBFFileName";
			else
				return "AL1G4_RBFFileName";
		}
		/// <summary>
		/// Uses the same ID split as `ConfigTagName` to pick one of two embedded image resources.
		/// </summary>
		protected override string RBFResourceName(ushort DeviceID)
		{
					//AL1G4 Device ID is: 37032
			//AL1G  Device ID is: 4264
			if (DeviceID == 4264 || DeviceID == 4184)
				return "nsNorriRix.RBF_Files.al81g_b_0_3_b.rbf";
			else
				return "nsNorriRix.RBF_Files.al81g_b_400_0_3_b.rbf";
		}
	}
}
