/*
 * Exposes the board's FPGA register block as typed properties, each reading or writing a TRegister
 * field that SetupRegisters binds to a byte offset, an access size and a bit mask. Some registers
 * are banked: the FOL properties write a bank number into RSSEL, and the SLICE window properties
 * write a code into SLICESEL, before they touch a shared data register. Most setters for the
 * fields at offsets 215 to 223 then raise IOUPDATE once IOBUSY clears. The constructor checks the
 * device ID, binds the registers, rewrites two words through Set_PLX_uint, derives the board style
 * from subSystemID and, when asked, loads a configuration image with ProgramFPGA. GetRBFArray
 * supplies that image from a configured file or an embedded resource, and ProgramFPGA feeds it
 * byte by byte into FCCDATA while checking the FCC status bits.
 */
using System;
using nsNorriRix.nsHardware.SupportHW;
using System.Reflection; // For assembly stuff.
using System.IO;
using System.Xml.Serialization;
using System.Threading;

namespace nsNorriRix
{ 
 namespace nsHardware
 {
  namespace nsAL8xGT
  {
   ///<summary>
   ///FPGA_8xGT is the AL8xGT specific register interface.
   ///</summary>
   [Serializable]
   public class FPGA_8xGT: Base_FPGA
   {
    /// <summary>
    /// Each TRegister field names one register or bit field. All of them stay null until
    /// SetupRegisters assigns them, so no property below may be used before that call. Several
    /// fields are built over the same byte offset and act as separate views of one hardware byte.
    /// </summary>
    protected TRegister _MCR;
    protected TRegister _INTPMODE;
    protected TRegister _FIFOCLR;
    protected TRegister _GENABLE;
    protected TRegister _PDENABLE;
    protected TRegister _EXTFORMAT;
    protected TRegister _PDADDCLR;
    protected TRegister _FEMPTY;
    protected TRegister _FAEMPTY;
    protected TRegister _FOVERRUN;
    protected TRegister _OFEMPTY;
    protected TRegister _OFFULL;
    protected TRegister _TESTSEL;
    protected TRegister _NGPR;
    protected TRegister _WDGOFF;
    protected TRegister _WDGLEN;
    protected TRegister _WDGNA;
    protected TRegister _PDOFF;
    protected TRegister _PDGLEN;
    protected TRegister _PDTHRES;
    protected TRegister _PDCHAN;
    protected TRegister _PDMODEEN;
    protected TRegister _PDMODEABS;
    protected TRegister _PDTRANS;
    protected TRegister _PDGATENUM;
    protected TRegister _RSSEL;
    protected TRegister _GPRS1;
    protected TRegister _GPRS0;
    protected TRegister _GPRS3;
    protected TRegister _GPRS2;
    protected TRegister _GPRS5;
    protected TRegister _GPRS4;
    protected TRegister _FOLOFF;
    protected TRegister _FOLLEN;
    protected TRegister _FOLTHRES;
    protected TRegister _FOLMODEA;
    protected TRegister _FOLMODEPT;
    protected TRegister _FOLCHAN;
    protected TRegister _FOLREF;
    protected TRegister _FOLNEGOFF;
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
    protected TRegister _ENCCWMODE;
    protected TRegister _ENCSELECT;
    protected TRegister _ENCSDMODE;
    protected TRegister _ENCINC;
    protected TRegister _ENCLLP;
    protected TRegister _ENCULP;
    protected TRegister _ENCCP;
    protected TRegister _ENCTRIGCOUNT;
    protected TRegister _ENCHIDIR;
    protected TRegister _ENCLOWDIR;
    protected TRegister _ENCDATA;
    protected TRegister _DATA;
    protected TRegister _OVERRUNCNT;
    protected TRegister _TRIGCNT;
    /// <summary>
    /// _TIMER is internal rather than protected, so other types in this assembly can reach the
    /// counter directly, bypassing the int-typed TIMER property.
    /// </summary>
    internal TRegister _TIMER;
    protected TRegister _MAXDMATFERCNT;
    protected TRegister _TRANSFERCNT;
    protected TRegister _FPGAVERSION;
    protected TRegister _ACR;
    protected TRegister _PPPRE;
    protected TRegister _GENCLR;
    protected TRegister _DMAABORT;
    protected TRegister _AENABLE;
    protected TRegister _PCIBUSSPEED;
    protected TRegister _AMR;
    protected TRegister _AOFOVERFLOW;
    protected TRegister _AOFEMPTY;
    protected TRegister _ACS;
    protected TRegister _ARM;
    protected TRegister _PRETRIGGER;
    protected TRegister _FPOSTDELAY;
    protected TRegister _CPOSTDELAY;
    protected TRegister _CACQLEN;
    protected TRegister _ACQLEN;
    protected TRegister _NUMWF;
    protected TRegister _ATC;
    protected TRegister _SWTRIG;
    protected TRegister _ACQMODE;
    protected TRegister _TRIGPOL;
    protected TRegister _TRIGSRC;
    protected TRegister _BNCCON;
    protected TRegister _NOGRAY;
    protected TRegister _NOTRIGPOS;
    protected TRegister _BNCOUT;
    protected TRegister _BNCPOL;
    protected TRegister _BNCSRC;
    protected TRegister _SMCCON;
    protected TRegister _NOFINETRIGPOS;
    protected TRegister _SMCOUT;
    protected TRegister _SMCPOL;
    protected TRegister _SMCSRC;
    protected TRegister _SAMPLERATE;
    protected TRegister _MEMORY;
    protected TRegister _MEMORYEN;
    protected TRegister _MEMORYREADY;
    protected TRegister _MEMORYHIGH;
    protected TRegister _MEMORYSIZE;
    protected TRegister _A_OFFSET;
    protected TRegister _B_OFFSET;
    protected TRegister _MTHOLDOFF;
    protected TRegister _MTCNT;
    protected TRegister _INTCNT;
    protected TRegister _INTFLAG;
    protected TRegister _INTPENDING;
    protected TRegister _INTENABLE;
    protected TRegister _I2CCMD;
    protected TRegister _I2CDATA;
    /// <summary>
    /// The TDC fields, like _ADBUSY and _ADSERIAL below, are internal so other code in the assembly
    /// can drive them directly. _TDCSIZE and _TDCLUTLOAD share one byte, and the TDC write and read
    /// data fields share one offset.
    /// </summary>
    internal TRegister _TDCSIZE;
    internal TRegister _TDCLUTLOAD;
    internal TRegister _TDCMIN;
    internal TRegister _TDCMAX;
    internal TRegister _TDCWRITEDATA;
    internal TRegister _TDCREADDATA;
    internal TRegister _TDCCMD;
    internal TRegister _TDCCONTROL;
    protected TRegister _PCBREV;
    protected TRegister _AGAIN_BUSY;
    protected TRegister _AGAIN;
    protected TRegister _BGAIN_BUSY;
    protected TRegister _BGAIN;
    protected TRegister _IOCR;
    protected TRegister _IOBUSY;
    protected TRegister _PLLUPDATE;
    protected TRegister _IOUPDATE;
    protected TRegister _IOENABLE;
    protected TRegister _PLLSTATUS;
    protected TRegister _REFENABLE;
    protected TRegister _DEMUX;
    protected TRegister _MEMORYLOCK;
    protected TRegister _DEMUXSTATUS;
    protected TRegister _BTRIGLOCK;
    protected TRegister _BDATALOCK;
    protected TRegister _ATRIGLOCK;
    protected TRegister _ADATALOCK;
    protected TRegister _SYNCDEMUX;
    protected TRegister _PLLD;
    protected TRegister _IOPOWER;
    protected TRegister _TESTPWRFAULT;
    protected TRegister _FANPWRFAULT;
    protected TRegister _ENCPWRFAULT;
    protected TRegister _ENCHIDIR2;
    protected TRegister _ENCLOWDIR2;
    protected TRegister _TESTPOWER;
    protected TRegister _ENCPOWER;
    protected TRegister _IOANALOG;
    protected TRegister _INTERLEAVEW;
    protected TRegister _CALIBRATE;
    protected TRegister _AMPDISABLE;
    protected TRegister _LED1;
    protected TRegister _LED2;
    protected TRegister _LED3;
    protected TRegister _LED4;
    protected TRegister _BNC50OHMS;
    protected TRegister _BNCOUTPUT;
    protected TRegister _USER_WP;
    protected TRegister _EEPRE;
    protected TRegister _IOCLOCK;
    protected TRegister _CLOCK50OHMS;
    protected TRegister _CLOCKMODE;
    protected TRegister _ADCLOCKEN;
    protected TRegister _PLLCHIPENABLE;
    protected TRegister _IODELAYA;
    protected TRegister _IODELAYB;
    protected TRegister _SCVERSION;
    protected TRegister _MI2C;
    protected TRegister _MI2C_DATA;
    protected TRegister _MI2C_CLOCK;
    protected TRegister _MI2C_DATA_DR;
    protected TRegister _MI2C_CLOCK_DR;
    protected TRegister _PCR;
    protected TRegister _PCR_MRESET;
    protected TRegister _PCR_INTEN;
    protected TRegister _PCR_OVERTEMP;
    protected TRegister _PCR_POWERON;
    protected TRegister _FCC;
    protected TRegister _FCCDONE;
    protected TRegister _FCCSTATUS;
    protected TRegister _FCCREADY;
    protected TRegister _FCCCONF;
    protected TRegister _FCCDATA;
    protected TRegister _DUALTRIGGERENABLE;
    protected TRegister _DUALTRIGGERDELAY1;
    protected TRegister _DUALTRIGGERDELAY2;
    protected TRegister _DUALTRIGGERDELAY3;
    protected TRegister _DUALTRIGGERDELAY4;
    protected TRegister _WFULL;
    protected TRegister _RFULL;
    protected TRegister _TRIGGER_D0;
    protected TRegister _FREEZE;
    protected TRegister _RS;
    protected TRegister _ADPOWER;
    protected TRegister _CHANNEL_B;
    protected TRegister _SINGLE_CHAN;
    protected TRegister _WDEC;
    protected TRegister _SELECT_3G;
    protected TRegister _LOCK_1_5;
    protected TRegister _LOCK_1_0;
    protected TRegister _CALRUN;
    internal TRegister _ADBUSY;
    protected TRegister _CALCOMMAND;
    protected TRegister _ADSYNC;
    internal TRegister _ADSERIAL;
    protected TRegister _PLLFLIP;
    protected TRegister _MEMPLLRST;
    protected TRegister _RXPLLRST;
    protected TRegister _PROFILE;
    protected TRegister _THRESHOLD;
    protected TRegister _TRIGWIDTH;
    protected TRegister _ARMCNT;
    protected TRegister _ENCFILTER;

    /// <summary>
    /// _SLICEVAL is a single data window, and the value in _SLICESEL decides which slicer setting
    /// it reaches. For that reason each SLICE_WINSTART, SLICE_WINSIZE and SLICE_THRESSIZE access
    /// writes the selector first.
    /// </summary>
    protected TRegister _SLICEVAL;
    protected TRegister _SLICESEL;

    protected TRegister _SLICEENABLE;
    protected TRegister _SLICECONT;
    protected TRegister _SLICETHRESHOLD;
    protected TRegister _SLICETHRESPOL;
    protected TRegister _SLICETHRESCHAN;
    protected TRegister _SLICEFIFO;
    protected TRegister _SLICEFIFOLENGTH;

    /// <summary>
    /// Full-byte view of offset 0. INTPMODE through PDADDCLR are narrower views of the same byte,
    /// so writing MCR replaces all of those bit fields at once.
    /// </summary>
    public byte MCR
    {
     get
     { return (byte)_MCR.Get();}
     set
     { _MCR.Set((uint)value);}
    }

    public byte INTPMODE
    {
     get
     { return (byte)_INTPMODE.Get();}
     set
     { _INTPMODE.Set((uint)value);}
    }

    public byte FIFOCLR
    {
     get
     { return (byte)_FIFOCLR.Get();}
     set
     { _FIFOCLR.Set((uint)value);}
    }

    public byte GENABLE
    {
     get
     { return (byte)_GENABLE.Get();}
     set
     { _GENABLE.Set((uint)value);}
    }

    public byte PDENABLE
    {
     get
     { return (byte)_PDENABLE.Get();}
     set
     { _PDENABLE.Set((uint)value);}
    }

    public byte EXTFORMAT
    {
     get
     { return (byte)_EXTFORMAT.Get();}
     set
     { _EXTFORMAT.Set((uint)value);}
    }

    public byte PDADDCLR
    {
     get
     { return (byte)_PDADDCLR.Get();}
     set
     { _PDADDCLR.Set((uint)value);}
    }

    /// <summary>
    /// The status bits at offset 1 are read-only here, except FOVERRUN, which has a setter as well.
    /// </summary>
    public byte FEMPTY
    {
     get
     { return (byte)_FEMPTY.Get();}
    }

    public byte FAEMPTY
    {
     get
     { return (byte)_FAEMPTY.Get();}
    }

    public byte FOVERRUN
    {
     get
     { return (byte)_FOVERRUN.Get();}
     set
     { _FOVERRUN.Set((uint) value);}
    }

    public byte OFEMPTY
    {
     get
     { return (byte)_OFEMPTY.Get();}
    }

    public byte OFFULL
    {
     get
     { return (byte)_OFFULL.Get();}
    }

    public byte NGPR
    {
     get
     { return (byte)_NGPR.Get();}
    }

    /// <summary>
    /// WDGOFF, WDGLEN and WDGNA use offsets 4, 8 and 12, which are the same offsets as PDOFF,
    /// PDGLEN and PDTHRES. Each pair therefore reaches the same hardware location under two names,
    /// at the widths SetupRegisters gives them.
    /// </summary>
    public uint WDGOFF
    {
     get
     { return _WDGOFF.Get();}
     set
     { _WDGOFF.Set(value);}
    }

    public uint WDGLEN
    {
     get
     { return _WDGLEN.Get();}
     set
     { _WDGLEN.Set(value);}
    }

    public uint WDGNA
    {
     get
     { return _WDGNA.Get();}
     set
     { _WDGNA.Set(value);}
    }

    public uint PDOFF
    {
     get
     { return _PDOFF.Get();}
     set
     { _PDOFF.Set(value);}
    }

    public uint PDGLEN
    {
     get
     { return _PDGLEN.Get();}
     set
     { _PDGLEN.Set(value);}
    }

    /// <summary>
    /// 16-bit view at offset 12. The cast keeps the low 16 bits of the value read.
    /// </summary>
    public ushort PDTHRES
    {
     get
     { return (ushort)_PDTHRES.Get();}
     set
     { _PDTHRES.Set((uint)value);}
    }

    public byte PDMODEEN
    {
     get
     { return (byte)_PDMODEEN.Get();}
     set
     { _PDMODEEN.Set((uint)value);}
    }

    public byte PDMODEABS
    {
     get
     { return (byte)_PDMODEABS.Get();}
     set
     { _PDMODEABS.Set((uint)value);}
    }

    /// <summary>
    /// PDCHAN covers only bit 4 of byte 14 (mask 0x10). PDMODEEN and PDMODEABS are bits 1 and 0 of
    /// that byte.
    /// </summary>
    public byte PDCHAN
    {
     get
     { return (byte)_PDCHAN.Get();}
     set
     { _PDCHAN.Set((uint)value);}
    }

    /// <summary>
    /// PDTRANS and PDGATENUM are both full-byte views of offset 15, so reading or writing one reads
    /// or writes the other.
    /// </summary>
    public byte PDTRANS
    {
     get
     { return (byte)_PDTRANS.Get();}
     set
     { _PDTRANS.Set((uint)value);}
    }

    public byte PDGATENUM
    {
     get
     { return (byte)_PDGATENUM.Get();}
     set
     { _PDGATENUM.Set((uint)value);}
    }

    /// <summary>
    /// The six GPRS fields pack two 3-bit values into each byte. Even-numbered ones use mask 0x07
    /// and odd-numbered ones use mask 0x70, at offsets 17, 18 and 19.
    /// </summary>
    public byte GPRS0
    {
     get
     { 
      return (byte)_GPRS0.Get();
     }
     set
     { 
      _GPRS0.Set((uint)value);
     }
    }

    public byte GPRS1
    {
     get
     { 
      return (byte)_GPRS1.Get();
     }
     set
     { 
      _GPRS1.Set((uint)value);
     }
    }

    public byte GPRS2
    {
     get
     { 
      return (byte)_GPRS2.Get();
     }
     set
     { 
      _GPRS2.Set((uint)value);
     }
    }

    public byte GPRS3
    {
     get
     { 
      return (byte)_GPRS3.Get();
     }
     set
     { 
      _GPRS3.Set((uint)value);
     }
    }

    public byte GPRS4
    {
     get
     { 
      return (byte)_GPRS4.Get();
     }
     set
     { 
      _GPRS4.Set((uint)value);
     }
    }

    public byte GPRS5
    {
     get
     { 
      return (byte)_GPRS5.Get();
     }
     set
     { 
      _GPRS5.Set((uint)value);
     }
    }

    /// <summary>
    /// Routes an index to one of the six GPRS properties. For example, SetReference(3, 5) writes 5
    /// into bits 4 to 6 of byte 18. A num outside 0 to 5 matches no case, and the call returns
    /// without writing anything.
    /// </summary>
    public void SetReference(int num, byte val)
    {
     switch ( num )
     {
      case 0:
       GPRS0 = val;
       break;
      case 1:
       GPRS1 = val;
       break;
      case 2:
       GPRS2 = val;
       break;
      case 3:
       GPRS3 = val;
       break;
      case 4:
       GPRS4 = val;
       break;
      case 5:
       GPRS5 = val;
       break;
     }
    }

    /// <summary>
    /// The FOL registers at offsets 20 to 30 are banked. Each FOLn property first writes n−1 into
    /// the 3-bit RSSEL field at offset 16 and then accesses the shared register. If that order is
    /// reversed, the access lands in whichever bank was selected last. Getters therefore write to
    /// the hardware as well.
    /// </summary>
    public uint FOL1OFF
    {
     get
     { 
      _RSSEL.Set(0);
      return _FOLOFF.Get();
     }
     set
     {
      _RSSEL.Set(0);
      _FOLOFF.Set(value);
     }
    }

    public uint FOL1LEN
    {
     get
     { 
      _RSSEL.Set(0);
      return _FOLLEN.Get();
     }
     set
     { 
      _RSSEL.Set(0);
      _FOLLEN.Set(value);
     }
    }

    public ushort FOL1THRES
    {
     get
     { 
      _RSSEL.Set(0);
      return (ushort)_FOLTHRES.Get();
     }
     set
     { 
      _RSSEL.Set(0);
      _FOLTHRES.Set((uint)value);
     }
    }

    public byte FOL1MODEA
    {
     get
     { 
      _RSSEL.Set(0);
      return (byte)_FOLMODEA.Get();
     }
     set
     { 
      _RSSEL.Set(0);
      _FOLMODEA.Set((uint)value);
     }
    }

    public byte FOL1MODEPT
    {
     get
     { 
      _RSSEL.Set(0);
      return (byte)_FOLMODEPT.Get();
     }
     set
     { 
      _RSSEL.Set(0);
      _FOLMODEPT.Set((uint)value);
     }
    }

    public byte FOL1CHAN
    {
     get
     { 
      _RSSEL.Set(0);
      return (byte)_FOLCHAN.Get();
     }
     set
     { 
      _RSSEL.Set(0);
      _FOLCHAN.Set((uint)value);
     }
    }

    /// <summary>
    /// FOL2 properties select bank 1. Only banks 1 and 3 have a REF property (FOL2REF and FOL4REF),
    /// both reaching bit 0 of byte 30.
    /// </summary>
    public uint FOL2OFF
    {
     get
     { 
      _RSSEL.Set(1);
      return _FOLOFF.Get();
     }
     set
     {
      _RSSEL.Set(1);
      _FOLOFF.Set(value);
     }
    }

    public uint FOL2LEN
    {
     get
     { 
      _RSSEL.Set(1);
      return _FOLLEN.Get();
     }
     set
     { 
      _RSSEL.Set(1);
      _FOLLEN.Set(value);
     }
    }

    public ushort FOL2THRES
    {
     get
     { 
      _RSSEL.Set(1);
      return (ushort)_FOLTHRES.Get();
     }
     set
     { 
      _RSSEL.Set(1);
      _FOLTHRES.Set((uint)value);
     }
    }

    public byte FOL2MODEA
    {
     get
     { 
      _RSSEL.Set(1);
      return (byte)_FOLMODEA.Get();
     }
     set
     { 
      _RSSEL.Set(1);
      _FOLMODEA.Set((uint)value);
     }
    }

    public byte FOL2MODEPT
    {
     get
     { 
      _RSSEL.Set(1);
      return (byte)_FOLMODEPT.Get();
     }
     set
     { 
      _RSSEL.Set(1);
      _FOLMODEPT.Set((uint)value);
     }
    }

    public byte FOL2CHAN
    {
     get
     { 
      _RSSEL.Set(1);
      return (byte)_FOLCHAN.Get();
     }
     set
     { 
      _RSSEL.Set(1);
      _FOLCHAN.Set((uint)value);
     }
    }

    public byte FOL2REF
    {
     get
     { 
      _RSSEL.Set(1);
      return (byte)_FOLREF.Get();
     }
     set
     {
      _RSSEL.Set(1);
      _FOLREF.Set((uint)value);
     }
    }

    /// <summary>
    /// FOL3 properties select bank 2, with the same select-then-access order as the other banks.
    /// </summary>
    public uint FOL3OFF
    {
     get
     { 
      _RSSEL.Set(2);
      return _FOLOFF.Get();
     }
     set
     {
      _RSSEL.Set(2);
      _FOLOFF.Set(value);
     }
    }

    public uint FOL3LEN
    {
     get
     { 
      _RSSEL.Set(2);
      return _FOLLEN.Get();
     }
     set
     { 
      _RSSEL.Set(2);
      _FOLLEN.Set(value);
     }
    }

    public ushort FOL3THRES
    {
     get
     { 
      _RSSEL.Set(2);
      return (ushort)_FOLTHRES.Get();
     }
     set
     { 
      _RSSEL.Set(2);
      _FOLTHRES.Set((uint)value);
     }
    }

    public byte FOL3MODEA
    {
     get
     { 
      _RSSEL.Set(2);
      return (byte)_FOLMODEA.Get();
     }
     set
     { 
      _RSSEL.Set(2);
      _FOLMODEA.Set((uint)value);
     }
    }

    public byte FOL3MODEPT
    {
     get
     { 
      _RSSEL.Set(2);
      return (byte)_FOLMODEPT.Get();
     }
     set
     { 
      _RSSEL.Set(2);
      _FOLMODEPT.Set((uint)value);
     }
    }

    public byte FOL3CHAN
    {
     get
     { 
      _RSSEL.Set(2);
      return (byte)_FOLCHAN.Get();
     }
     set
     { 
      _RSSEL.Set(2);
      _FOLCHAN.Set((uint)value);
     }
    }

    /// <summary>
    /// FOL4 properties select bank 3.
    /// </summary>
    public uint FOL4OFF
    {
     get
     { 
      _RSSEL.Set(3);
      return _FOLOFF.Get();
     }
     set
     {
      _RSSEL.Set(3);
      _FOLOFF.Set(value);
     }
    }

    public uint FOL4LEN
    {
     get
     { 
      _RSSEL.Set(3);
      return _FOLLEN.Get();
     }
     set
     { 
      _RSSEL.Set(3);
      _FOLLEN.Set(value);
     }
    }

    public ushort FOL4THRES
    {
     get
     { 
      _RSSEL.Set(3);
      return (ushort)_FOLTHRES.Get();
     }
     set
     { 
      _RSSEL.Set(3);
      _FOLTHRES.Set((uint)value);
     }
    }

    public byte FOL4MODEA
    {
     get
     { 
      _RSSEL.Set(3);
      return (byte)_FOLMODEA.Get();
     }
     set
     { 
      _RSSEL.Set(3);
      _FOLMODEA.Set((uint)value);
     }
    }

    public byte FOL4MODEPT
    {
     get
     { 
      _RSSEL.Set(3);
      return (byte)_FOLMODEPT.Get();
     }
     set
     { 
      _RSSEL.Set(3);
      _FOLMODEPT.Set((uint)value);
     }
    }

    public byte FOL4CHAN
    {
     get
     { 
      _RSSEL.Set(3);
      return (byte)_FOLCHAN.Get();
     }
     set
     { 
      _RSSEL.Set(3);
      _FOLCHAN.Set((uint)value);
     }
    }

    public byte FOL4REF
    {
     get
     { 
      _RSSEL.Set(3);
      return (byte)_FOLREF.Get();
     }
     set
     {
      _RSSEL.Set(3);
      _FOLREF.Set((uint)value);
     }
    }

    /// <summary>
    /// Uses select value 6 and a 16-bit view at offset 20, the same offset as the 32-bit FOLOFF
    /// window but under a different bank.
    /// </summary>
    public ushort FOLNEGOFF
    {
     get
     { 
      _RSSEL.Set(6);
      return (ushort)_FOLNEGOFF.Get();
     }
     set
     { 
      // The range check runs before RSSEL is written. A rejected value (0 or 1) therefore leaves
      // both the bank selection and the register untouched, and 2 is the smallest value accepted.
      if ( value < 2 )
       throw new exHardware("Negative Delay Must at least 2");
      _RSSEL.Set(6);
      _FOLNEGOFF.Set((uint)value);
     }
    }

    /// <summary>
    /// ENCMODE is the whole of byte 32. The encoder bits ENCSLSTART through ENCZEROCE are
    /// single-bit views into it, so writing ENCMODE overwrites all of them together.
    /// </summary>
    public byte ENCMODE
    {
     get
     { return (byte)_ENCMODE.Get();}
     set
     { _ENCMODE.Set((uint)value);}
    }

    /// <summary>
    /// ENCSLSTART and ENCCLRCNT have no getter. Their current state can only be seen through
    /// ENCMODE.
    /// </summary>
    public byte ENCSLSTART
    {
     set
     { _ENCSLSTART.Set((uint)value);}
    }

    public byte ENCCLRCNT
    {
     set
     { _ENCCLRCNT.Set((uint)value);}
    }

    public byte ENCDIR
    {
     get
     { return (byte)_ENCDIR.Get();}
     set
     { _ENCDIR.Set((uint)value);}
    }

    public byte ENCDIRPOL
    {
     get
     { return (byte)_ENCDIRPOL.Get();}
     set
     { _ENCDIRPOL.Set((uint)value);}
    }

    public byte ENCTRIGEN
    {
     get
     { return (byte)_ENCTRIGEN.Get();}
     set
     { _ENCTRIGEN.Set((uint)value);}
    }

    public byte ENCZEROEDGE
    {
     get
     { return (byte)_ENCZEROEDGE.Get();}
     set
     { _ENCZEROEDGE.Set((uint)value);}
    }

    public byte ENCZEROCE
    {
     get
     { return (byte)_ENCZEROCE.Get();}
     set
     { _ENCZEROCE.Set((uint)value);}
    }

    /// <summary>
    /// ENCICR is the whole of byte 33. ENCCWMODE (bit 5), ENCSELECT (two bits, mask 0x18) and
    /// ENCSDMODE (bit 2) are views inside it.
    /// </summary>
    public byte ENCICR
    {
     get
     { return (byte)_ENCICR.Get();}
     set
     { _ENCICR.Set((uint)value);}
    }

    public byte ENCCWMODE
    {
     get
     { return (byte)_ENCCWMODE.Get();}
     set
     { _ENCCWMODE.Set((uint)value);}
    }

    public byte ENCSELECT
    {
     get
     { return (byte)_ENCSELECT.Get();}
     set
     { _ENCSELECT.Set((uint)value);}
    }
        
    public byte ENCSDMODE
    {
     get
     { return (byte)_ENCSDMODE.Get();}
     set
     { _ENCSDMODE.Set((uint)value);}
    }

    public ushort ENCINC
    {
     get
     { return (ushort)_ENCINC.Get();}
     set
     { _ENCINC.Set((uint)value);}
    }

    public uint ENCLLP
    {
     get
     { return _ENCLLP.Get();}
     set
     { _ENCLLP.Set(value);}
    }

    public uint ENCULP
    {
     get
     { return _ENCULP.Get();}
     set
     { _ENCULP.Set(value);}
    }

    /// <summary>
    /// DUALTRIGGERENABLE is bit 7 of byte 50, the same byte that holds the ENCHIDIR and ENCLOWDIR
    /// bits.
    /// </summary>
    public byte DUALTRIGGERENABLE
    {
     get
     { return (byte)_DUALTRIGGERENABLE.Get();}
     set
     { _DUALTRIGGERENABLE.Set((uint)value);}
    }

    /// <summary>
    /// Delays 1 and 2 sit at offsets 60 and 62, while delays 3 and 4 sit at 56 and 58, so the
    /// numbering does not follow address order.
    /// </summary>
    public ushort DUALTRIGGERDELAY1
    {
     get
     { return (ushort)_DUALTRIGGERDELAY1.Get();}
     set
     { _DUALTRIGGERDELAY1.Set((uint)value);}
    }

    public ushort DUALTRIGGERDELAY2
    {
     get
     { return (ushort)_DUALTRIGGERDELAY2.Get();}
     set
     { _DUALTRIGGERDELAY2.Set((uint)value);}
    }

    public ushort DUALTRIGGERDELAY3
    {
     get
     { return (ushort)_DUALTRIGGERDELAY3.Get();}
     set
     { _DUALTRIGGERDELAY3.Set((uint)value);}
    }

    public ushort DUALTRIGGERDELAY4
    {
     get
     { return (ushort)_DUALTRIGGERDELAY4.Get();}
     set
     { _DUALTRIGGERDELAY4.Set((uint)value);}
    }

    /// <summary>
    /// A read first sets the ENCREAD bit in byte 32 and then reads the 32-bit count at offset 44.
    /// </summary>
    public uint ENCCP
    {
     get
     { 
      _ENCREAD.Set(1);
      return _ENCCP.Get();
     }
     set
     { 
      // Zero is handled specially: instead of writing 0 to the count, the setter sets the
      // ENCCLRCNT bit. Any nonzero value is written straight into the count register.
      if ( value == 0 )
       _ENCCLRCNT.Set(1);
      else
       _ENCCP.Set(value);
     }
    }

    /// <summary>
    /// Read-only. Like ENCCP, it writes ENCREAD before reading, and the 16-bit register at offset
    /// 48 is cast to ushort.
    /// </summary>
    public ushort ENCTRIGCOUNT
    {
     get
     { 
      _ENCREAD.Set(1);
      return (ushort)_ENCTRIGCOUNT.Get();
     }
    }

    /// <summary>
    /// The getter reads only the bit in byte 50. The setter keeps that bit and the ENCHIDIR2 bit in
    /// byte 215 in step.
    /// </summary>
    public byte ENCHIDIR
    {
     get
     { return (byte)_ENCHIDIR.Get();}
     set
     { 
      // Any nonzero value becomes 1. Clearing writes the byte-50 bit before ENCHIDIR2, while
      // setting writes ENCHIDIR2 first. The ENCHIDIR2 setter runs UpdateSerialIO, so when setting,
      // the byte-50 bit is written only after IOBUSY has cleared again.
      if ( value == 0 )
      {
       _ENCHIDIR.Set(0);
       ENCHIDIR2 = 0;
      }
      else
      {
       ENCHIDIR2 = 1;
       _ENCHIDIR.Set(1);
      }
     }
    }

    public byte ENCLOWDIR
    {
     get
     { return (byte)_ENCLOWDIR.Get();}
     set
     { 
      // Same ordering as ENCHIDIR, with ENCLOWDIR2 (byte 215, bit 3) as the copy pushed out
      // through UpdateSerialIO.
      if ( value == 0 )
      {
       _ENCLOWDIR.Set(0);
       ENCLOWDIR2 = 0;
      }
      else
      {
       ENCLOWDIR2 = 1;
       _ENCLOWDIR.Set(1);
      }
     }
    }

    public ushort ENCDATA
    {
     get
     { return (ushort)_ENCDATA.Get();}
     set
     { _ENCDATA.Set((uint)value);}
    }

    /// <summary>
    /// Read-only 32-bit view at offset 64.
    /// </summary>
    public uint DATA
    {
     get
     { 
      return _DATA.Get();
     }
    }

    public uint OVERRUNCNT
    {
     get
     { 
      return _OVERRUNCNT.Get();
     }
    }

    /// <summary>
    /// The setter ignores its value: any assignment writes 0. For example, TRIGCNT = 7 clears the
    /// counter rather than loading 7.
    /// </summary>
    public uint TRIGCNT
    {
     get
     { 
      return _TRIGCNT.Get();
     }
     set
     { 
      _TRIGCNT.Set(0);
     }
    }

    /// <summary>
    /// The unsigned 32-bit register is cast to int. In C#'s default unchecked context, readings of
    /// 0x80000000 and above come back negative, and a negative value set here is written as its
    /// two's-complement bit pattern.
    /// </summary>
    public int TIMER
    {
     get
     { 
      return (int)_TIMER.Get();
     }
     set
     { 
      _TIMER.Set((uint)value);
     }
    }

    public int MAXDMATFERCNT
    {
     get
     { 
      return (int)_MAXDMATFERCNT.Get();
     }
     set
     { 
      _MAXDMATFERCNT.Set((uint)value);
     }
    }

    /// <summary>
    /// The setter accepts only zero. Any other value throws exFPGARegister before the hardware is
    /// touched.
    /// </summary>
    public uint TRANSFERCNT
    {
     get
     { 
      return _TRANSFERCNT.Get();
     }
     set
     {
      if ( value == 0 )
       _TRANSFERCNT.Set(0);
      else
       throw new exFPGARegister("Transfer Count Register can only be set to zero");
     }
    }

    public uint FPGAVERSION
    {
     get
     { 
      return _FPGAVERSION.Get();
     }
    }

    /// <summary>
    /// ACR is the whole of byte 128. PPPRE, GENCLR, DMAABORT, AENABLE and PCIBUSSPEED are
    /// single-bit views of it.
    /// </summary>
    public byte ACR
    {
     get
     { return (byte)_ACR.Get();}
     set
     { _ACR.Set((uint)value);}
    }

    public byte PPPRE
    {
     get
     { return (byte)_PPPRE.Get();}
     set
     { _PPPRE.Set((uint)value);}
    }

    public byte GENCLR
    {
     get
     { return (byte)_GENCLR.Get();}
     set
     { _GENCLR.Set((uint)value);}
    }

    public byte DMAABORT
    {
     get
     { return (byte)_DMAABORT.Get();}
     set
     { _DMAABORT.Set((uint)value);}
    }

    public byte AENABLE
    {
     get
     { return (byte)_AENABLE.Get();}
     set
     { _AENABLE.Set((uint)value);}
    }

    /// <summary>
    /// Read-only bit 0 of byte 128.
    /// </summary>
    public byte PCIBUSSPEED
    {
     get
     { return (byte)_PCIBUSSPEED.Get();}
    }

    /// <summary>
    /// AMR is the whole of byte 129. AOFOVERFLOW, AOFEMPTY, ACS (four bits, mask 0x3C), ARM and
    /// PRETRIGGER are views of it. Only AOFOVERFLOW and PRETRIGGER can be written individually.
    /// </summary>
    public byte AMR
    {
     get
     { return (byte)_AMR.Get();}
     set
     { _AMR.Set((uint)value);}
    }

    public byte AOFOVERFLOW
    {
     get
     { return (byte)_AOFOVERFLOW.Get();}
     set
     { _AOFOVERFLOW.Set((uint)value);}
    }

    public byte AOFEMPTY
    {
     get
     { return (byte)_AOFEMPTY.Get();}
    }

    public byte ACS
    {
     get
     { return (byte)_ACS.Get();}
    }

    public byte ARM
    {
     get
     { return (byte)_ARM.Get();}
    }

    /// <summary>
    /// PRETRIGGER is bit 0 of byte 129, so writing it leaves ARM and the other bits of that byte to
    /// TRegister's handling.
    /// </summary>
    public byte PRETRIGGER
    {
     get
     { return (byte)_PRETRIGGER.Get();}
     set
     { _PRETRIGGER.Set((uint)value);}
    }

    public ushort FPOSTDELAY
    {
     get
     { return (ushort)_FPOSTDELAY.Get();}
     set
     { _FPOSTDELAY.Set((uint)value);}
    }

    public uint CPOSTDELAY
    {
     get
     { return _CPOSTDELAY.Get();}
     set
     { _CPOSTDELAY.Set((uint)value);}
    }

    public uint CACQLEN
    {
     get
     { return _CACQLEN.Get();}
     set
     { _CACQLEN.Set((uint)value);}
    }

    public uint ACQLEN
    {
     get
     { return _ACQLEN.Get();}
     set
     { _ACQLEN.Set((uint)value);}
    }

    public uint NUMWF
    {
     get
     { return _NUMWF.Get();}
     set
     { _NUMWF.Set((uint)value);}
    }

    /// <summary>
    /// ATC is the whole of byte 148. SWTRIG, ACQMODE, TRIGWIDTH, TRIGPOL and TRIGSRC are fields
    /// inside it. TRIGWIDTH's mask 0x30 lies within ACQMODE's mask 0x70, so those two properties
    /// share bits 4 and 5.
    /// </summary>
    public byte ATC
    {
     get
     { return (byte)_ATC.Get();}
     set
     { _ATC.Set((uint)value);}
    }

    public byte SWTRIG
    {
     get
     { return (byte)_SWTRIG.Get();}
     set
     { _SWTRIG.Set((uint)value);}
    }

    public byte ACQMODE
    {
     get
     { return (byte)_ACQMODE.Get();}
     set
     { _ACQMODE.Set((uint)value);}
    }

    public byte TRIGPOL
    {
     get
     { return (byte)_TRIGPOL.Get();}
     set
     { _TRIGPOL.Set((uint)value);}
    }

    public byte TRIGSRC
    {
     get
     { return (byte)_TRIGSRC.Get();}
     set
     { _TRIGSRC.Set((uint)value);}
    }

    /// <summary>
    /// BNCCON is byte 149 and SMCCON is byte 150. Each holds an output field (bits 4 and 5), a
    /// polarity bit (bit 3) and a 3-bit source field (bits 0 to 2), plus the NOGRAY, NOTRIGPOS and
    /// NOFINETRIGPOS flags.
    /// </summary>
    public byte BNCCON
    {
     get
     { return (byte)_BNCCON.Get();}
     set
     { _BNCCON.Set((uint)value);}
    }

    public byte NOGRAY
    {
     get
     { return (byte)_NOGRAY.Get();}
     set
     { _NOGRAY.Set((uint)value);}
    }

    public byte NOTRIGPOS
    {
     get
     { return (byte)_NOTRIGPOS.Get();}
     set
     { _NOTRIGPOS.Set((uint)value);}
    }

    public byte BNCOUT
    {
     get
     { return (byte)_BNCOUT.Get();}
     set
     { _BNCOUT.Set((uint)value);}
    }

    public byte BNCPOL
    {
     get
     { return (byte)_BNCPOL.Get();}
     set
     { _BNCPOL.Set((uint)value);}
    }

    public byte BNCSRC
    {
     get
     { return (byte)_BNCSRC.Get();}
     set
     { _BNCSRC.Set((uint)value);}
    }

    public byte SMCCON
    {
     get
     { return (byte)_SMCCON.Get();}
     set
     { _SMCCON.Set((uint)value);}
    }

    public byte NOFINETRIGPOS
    {
     get
     { return (byte)_NOFINETRIGPOS.Get();}
     set
     { _NOFINETRIGPOS.Set((uint)value);}
    }

    public byte SMCOUT
    {
     get
     { return (byte)_SMCOUT.Get();}
     set
     { _SMCOUT.Set((uint)value);}
    }

    public byte SMCPOL
    {
     get
     { return (byte)_SMCPOL.Get();}
     set
     { _SMCPOL.Set((uint)value);}
    }

    public byte SMCSRC
    {
     get
     { return (byte)_SMCSRC.Get();}
     set
     { _SMCSRC.Set((uint)value);}
    }

    public byte SAMPLERATE
    {
     get
     { return (byte)_SAMPLERATE.Get();}
     set
     { _SAMPLERATE.Set((uint)value);}
    }

    /// <summary>
    /// MEMORY is byte 152. MEMORYEN is bit 7, MEMORYREADY bit 6, MEMORYHIGH bits 4 and 5, and
    /// MEMORYSIZE bits 0 to 2.
    /// </summary>
    public byte MEMORY
    {
     get
     { return (byte)_MEMORY.Get();}
     set
     { _MEMORY.Set((uint)value);}
    }

    public byte MEMORYEN
    {
     get
     { return (byte)_MEMORYEN.Get();}
     set
     { _MEMORYEN.Set((uint)value);}
    }

    public byte MEMORYREADY
    {
     get
     { return (byte)_MEMORYREADY.Get();}
     set
     { _MEMORYREADY.Set((uint)value);}
    }

    public byte MEMORYHIGH
    {
     get
     { return (byte)_MEMORYHIGH.Get();}
     set
     { _MEMORYHIGH.Set((uint)value);}
    }

    public byte MEMORYSIZE
    {
     get
     { return (byte)_MEMORYSIZE.Get();}
     set
     { _MEMORYSIZE.Set((uint)value);}
    }

    /// <summary>
    /// A_OFFSET and B_OFFSET are 3-bit fields at offsets 153 and 154.
    /// </summary>
    public byte A_OFFSET
    {
     get
     { return (byte)_A_OFFSET.Get();}
     set
     { _A_OFFSET.Set((uint)value);}
    }

    public byte B_OFFSET
    {
     get
     { return (byte)_B_OFFSET.Get();}
     set
     { _B_OFFSET.Set((uint)value);}
    }

    public uint MTHOLDOFF
    {
     get
     { return _MTHOLDOFF.Get();}
     set
     { _MTHOLDOFF.Set(value);}
    }

    public byte MTCNT
    {
     get
     { return (byte)_MTCNT.Get();}
     set
     { _MTCNT.Set((uint)value);}
    }

    /// <summary>
    /// INTCNT is 16 bits at offset 168. INTFLAG is the full byte 170, which also holds INTPENDING
    /// (bit 7) and INTENABLE (bit 0).
    /// </summary>
    public ushort INTCNT
    {
     get
     { return (ushort)_INTCNT.Get();}
     set
     { _INTCNT.Set((uint)value);}
    }

    public ushort INTFLAG
    {
     get
     { return (ushort)_INTFLAG.Get();}
     set
     { _INTFLAG.Set((uint)value);}
    }

    public byte INTPENDING
    {
     get
     { return (byte)_INTPENDING.Get();}
     set
     { _INTPENDING.Set((uint)value);}
    }

    public byte INTENABLE
    {
     get
     { return (byte)_INTENABLE.Get();}
     set
     { _INTENABLE.Set((uint)value);}
    }

    /// <summary>
    /// I2CCMD and I2CDATA are the two bytes handed to the I2C_8xGT helper at the end of the
    /// constructor.
    /// </summary>
    public byte I2CCMD
    {
     get
     { return (byte)_I2CCMD.Get();}
     set
     { _I2CCMD.Set((uint)value);}
    }

    public byte I2CDATA
    {
     get
     { return (byte)_I2CDATA.Get();}
     set
     { _I2CDATA.Set((uint)value);}
    }

    public byte PCBREV
    {
     get
     { return (byte)_PCBREV.Get();}
     set
     { _PCBREV.Set((uint)value);}
    }

    /// <summary>
    /// Bit 7 of byte 192, the same byte that holds AGAIN's 5-bit value (mask 0x1F).
    /// </summary>
    public byte AGAIN_BUSY
    {
     get
     { return (byte)_AGAIN_BUSY.Get();}
     set
     { _AGAIN_BUSY.Set((uint)value);}
    }

    public byte AGAIN
    {
     get
     { return (byte)_AGAIN.Get();}
     set
     { 
      // Spins until AGAIN_BUSY reads 0 before writing, and again after writing. The setter returns
      // only once the busy bit has cleared after the write. Each pass re-reads the bit from
      // hardware.
      do
      {
      } while ( AGAIN_BUSY == 1);
      _AGAIN.Set((uint)value);
      do 
      {
      } while ( AGAIN_BUSY == 1);
     }
    }

    public byte BGAIN_BUSY
    {
     get
     { return (byte)_BGAIN_BUSY.Get();}
     set
     { _BGAIN_BUSY.Set((uint)value);}
    }

    public byte BGAIN
    {
     get
     { return (byte)_BGAIN.Get();}
     set
     { 
      // Same wait-write-wait sequence as AGAIN, using bit 7 of byte 193.
      do
      {
      } while ( BGAIN_BUSY == 1);
      _BGAIN.Set((uint)value);
      do 
      {
      } while ( BGAIN_BUSY == 1);
     }
    }

    /// <summary>
    /// IOCR is byte 208. It holds IOBUSY (bit 7), PLLUPDATE (5), IOUPDATE (4), IOENABLE (2),
    /// PLLSTATUS (1) and REFENABLE (0).
    /// </summary>
    public byte IOCR
    {
     get
     { return (byte)_IOCR.Get();}
     set
     { _IOCR.Set((uint)value);}
    }

    /// <summary>
    /// Polled by UpdateSerialIO, UpdateSerialIO_NoWait and the PLLD setter.
    /// </summary>
    public byte IOBUSY
    {
     get
     { 
      return (byte)_IOBUSY.Get();
     }
    }

    public byte PLLUPDATE
    {
     get
     { return (byte)_PLLUPDATE.Get();}
     set
     { _PLLUPDATE.Set((uint)value);}
    }

    /// <summary>
    /// Write-only strobe that the two UpdateSerialIO helpers set after IOBUSY clears.
    /// </summary>
    public byte IOUPDATE
    {
     set
     { _IOUPDATE.Set((uint)value);}
    }

    public byte IOENABLE
    {
     set
     { _IOENABLE.Set((uint)value);}
    }

    public byte PLLSTATUS
    {
     get
     { return (byte)_PLLSTATUS.Get();}
    }

    public byte REFENABLE
    {
     get
     { return (byte)_REFENABLE.Get();}
     set
     { _REFENABLE.Set((uint)value);}
    }

    /// <summary>
    /// Read-only status bits of byte 209: MEMORYLOCK (bit 7), DEMUXSTATUS (bits 5 and 6), then the
    /// four trigger and data lock bits.
    /// </summary>
    public byte MEMORYLOCK
    {
     get
     { return (byte)_MEMORYLOCK.Get();}
    }

    public byte DEMUXSTATUS
    {
     get
     { return (byte)_DEMUXSTATUS.Get();}
    }

    public byte BTRIGLOCK
    {
     get
     { return (byte)_BTRIGLOCK.Get();}
    }

    public byte BDATALOCK
    {
     get
     { return (byte)_BDATALOCK.Get();}
    }

    public byte ATRIGLOCK
    {
     get
     { return (byte)_ATRIGLOCK.Get();}
    }

    public byte ADATALOCK
    {
     get
     { return (byte)_ADATALOCK.Get();}
    }
    /// <summary>
    /// Write-only 24-bit value at offset 212. It waits until IOBUSY reads 0, writes the value, then
    /// sets PLLUPDATE. Unlike UpdateSerialIO, it returns without waiting for the update to finish.
    /// </summary>
    public uint PLLD
    {
     set
     { 
      do
      {
      } while ( IOBUSY == 1);
      _PLLD.Set(value);
      PLLUPDATE = 1;
     }
    }

    /// <summary>
    /// Fault bits 7 to 5 of byte 215 are read-only. The writable bits of that byte follow.
    /// </summary>
    public byte TESTPWRFAULT
    {
     get
     { 
      return (byte)_TESTPWRFAULT.Get();
     }
    }

    public byte FANPWRFAULT
    {
     get
     { 
      return (byte)_FANPWRFAULT.Get();
     }
    }

    public byte ENCPWRFAULT
    {
     get
     { 
      return (byte)_ENCPWRFAULT.Get();
     }
    }

    /// <summary>
    /// Writing updates bit 4 of byte 215 and then runs UpdateSerialIO, which waits for IOBUSY both
    /// before and after setting IOUPDATE.
    /// </summary>
    public byte ENCHIDIR2
    {
     get
     { 
      return (byte)_ENCHIDIR2.Get();
     }
     set
     { 
      _ENCHIDIR2.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte ENCLOWDIR2
    {
     get
     { return (byte)_ENCLOWDIR2.Get();}
     set
     { 
      _ENCLOWDIR2.Set((uint)value);
      UpdateSerialIO();
     }
    }

    /// <summary>
    /// Uses UpdateSerialIO_NoWait: the strobe is raised once IOBUSY clears, but the setter returns
    /// without waiting for the transfer to end.
    /// </summary>
    public byte TESTPOWER
    {
     get
     { return (byte)_TESTPOWER.Get();}
     set
     { 
      _TESTPOWER.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte ENCPOWER
    {
     get
     { 
      return (byte)_ENCPOWER.Get();}
     set
     { 
      _ENCPOWER.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    /// <summary>
    /// INTERLEAVEW, CALIBRATE, ADPOWER and AMPDISABLE share byte 216. ADPOWER uses the no-wait
    /// update, while the other three wait for the transfer.
    /// </summary>
    public byte INTERLEAVEW
    {
     get
     { return (byte)_INTERLEAVEW.Get();}
     set
     { 
      _INTERLEAVEW.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte CALIBRATE
    {
     get
     { return (byte)_CALIBRATE.Get();}
     set
     { 
      _CALIBRATE.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte ADPOWER
    {
     get
     { 
      return (byte)_ADPOWER.Get();
     }
     set
     { 
      _ADPOWER.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte AMPDISABLE
    {
     get
     { 
      return (byte)_AMPDISABLE.Get();
     }
     set
     { 
      _AMPDISABLE.Set((uint)value);
      UpdateSerialIO();
     }
    }

    /// <summary>
    /// Each LED is a 2-bit field of byte 217, from LED1 in bits 6 and 7 down to LED4 in bits 0 and
    /// 1. Values are cast between LedColors and the field, and each write is pushed out without
    /// waiting.
    /// </summary>
    public LedColors LED1
    {
     get
     { 
      return (LedColors)(byte)_LED1.Get();
     }
     set
     { 
      _LED1.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public LedColors LED2
    {
     get
     { 
      return (LedColors)(byte)_LED2.Get();
     }
     set
     { 
      _LED2.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public LedColors LED3
    {
     get
     { 
      return (LedColors)(byte)_LED3.Get();
     }
     set
     { 
      _LED3.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public LedColors LED4
    {
     get
     { 
      return (LedColors)(byte)_LED4.Get();
     }
     set
     { 
      _LED4.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    /// <summary>
    /// BNC50OHMS, BNCOUTPUT, USER_WP and EEPRE share byte 218, and every one of their setters waits
    /// for the serial update to complete.
    /// </summary>
    public byte BNC50OHMS
    {
     get
     { return (byte)_BNC50OHMS.Get();}
     set
     { 
      _BNC50OHMS.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte BNCOUTPUT
    {
     get
     { return (byte)_BNCOUTPUT.Get();}
     set
     { 
      _BNCOUTPUT.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte USER_WP
    {
     get
     { return (byte)_USER_WP.Get();}
     set
     { 
      _USER_WP.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public byte EEPRE
    {
     get
     { return (byte)_EEPRE.Get();}
     set
     { 
      _EEPRE.Set((uint)value);
      UpdateSerialIO();
     }
    }

    /// <summary>
    /// Byte 219: CLOCK50OHMS, CLOCKMODE, ADCLOCKEN and SELECT_3G push their change without waiting,
    /// while PLLCHIPENABLE waits. PLLFLIP, bit 7 of the same byte, has a setter with no update
    /// call.
    /// </summary>
    public byte CLOCK50OHMS
    {
     get
     { return (byte)_CLOCK50OHMS.Get();}
     set
     { 
      _CLOCK50OHMS.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte CLOCKMODE
    {
     get
     { return (byte)_CLOCKMODE.Get();}
     set
     { 
      _CLOCKMODE.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte ADCLOCKEN
    {
     get
     { return (byte)_ADCLOCKEN.Get();}
     set
     { 
      _ADCLOCKEN.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte SELECT_3G
    {
     get
     { return (byte)_SELECT_3G.Get();}
     set
     { 
      _SELECT_3G.Set((uint)value);
      UpdateSerialIO_NoWait();
     }
    }

    public byte PLLCHIPENABLE
    {
     get
     { return (byte)_PLLCHIPENABLE.Get();}
     set
     { 
      _PLLCHIPENABLE.Set((uint)value);
      UpdateSerialIO();
     }
    }

    /// <summary>
    /// 16-bit values at offsets 220 and 222. Each write is followed by a serial update that the
    /// setter waits on.
    /// </summary>
    public ushort IODELAYA
    {
     get
     { return (ushort)_IODELAYA.Get();}
     set
     { 
      _IODELAYA.Set((uint)value);
      UpdateSerialIO();
     }
    }

    public ushort IODELAYB
    {
     get
     { return (ushort)_IODELAYB.Get();}
     set
     { 
      _IODELAYB.Set((uint)value);
      UpdateSerialIO();
     }
    }

    /// <summary>
    /// Low four bits of byte 240.
    /// </summary>
    public byte SCVERSION
    {
     get
     { 
      return (byte)_SCVERSION.Get();
     }
    }

    /// <summary>
    /// Byte 244 is a bit-level port. MI2C_DATA and MI2C_CLOCK (bits 3 and 2) are read-only here,
    /// while the _DR bits (1 and 0) can also be written. I2C_Memory is built over the data bit and
    /// both _DR bits.
    /// </summary>
    public byte MI2C_DATA
    {
     get
     {
      return (byte)_MI2C_DATA.Get();
     }
    }

    public byte MI2C_CLOCK
    {
     get
     {
      return (byte)_MI2C_CLOCK.Get();
     }
    }

    public byte MI2C_DATA_DR
    {
     get
     { return (byte)_MI2C_DATA_DR.Get();}
     set
     { _MI2C_DATA_DR.Set((uint)value);}
    }

    public byte MI2C_CLOCK_DR
    {
     get
     { return (byte)_MI2C_CLOCK_DR.Get();}
     set
     { _MI2C_CLOCK_DR.Set((uint)value);}
    }

    /// <summary>
    /// The PCR bits live in byte 248. The full-byte _PCR field is read only by ProgramFPGA's
    /// lock-up check.
    /// </summary>
    public byte PCR_MRESET
    {
     get
     { 
      return (byte)_PCR_MRESET.Get();
     }
     set
     { 
      _PCR_MRESET.Set((uint)value);
     }
    }

    public byte PCR_INTEN
    {
     get
     { return (byte)_PCR_INTEN.Get();}
     set
     { 
      _PCR_INTEN.Set((uint)value);
     }
    }

    public byte PCR_OVERTEMP
    {
     get
     { 
      return (byte)_PCR_OVERTEMP.Get();
     }
     set
     { 
      _PCR_OVERTEMP.Set((uint)value);
     }
    }

    public byte PCR_POWERON
    {
     get
     { return (byte)_PCR_POWERON.Get();}
     set
     { 
      _PCR_POWERON.Set((uint)value);
     }
    }


    /// <summary>
    /// FCC is byte 252, the handshake register used by ProgramFPGA: bit 0 is FCCCONF, bit 1
    /// FCCREADY, bit 2 FCCSTATUS and bit 3 FCCDONE.
    /// </summary>
    public byte FCC
    {
     get
     { return (byte)_FCC.Get();}
     set
     { _FCC.Set((uint)value);}
    }

    public byte FCCDONE
    {
     get
     { 
      return (byte)_FCCDONE.Get();
     }
    }

    public byte FCCSTATUS
    {
     get
     { 
      return (byte)_FCCSTATUS.Get();
     }
    }

    public byte FCCREADY
    {
     get
     { 
      return (byte)_FCCREADY.Get();
     }
    }

    public byte FCCCONF
    {
     get
     {
      // 500 ticks of 100 ns each is a requested 50 µs pause before the read, and the setter
      // requests the same pause after writing. IODelay builds its delay by reading this property
      // in a loop.
      TimeSpan ts = new TimeSpan(500);
      System.Threading.Thread.Sleep(ts);
      return (byte)_FCCCONF.Get();
     }
     set
     {
      _FCCCONF.Set((uint)value);
      TimeSpan ts = new TimeSpan(500);
      System.Threading.Thread.Sleep(ts);
     }
    }

    /// <summary>
    /// A byte property backed by a 32-bit view at offset 0, the same offset as MCR, so each byte of
    /// image data is passed on as a 32-bit register write.
    /// </summary>
    public byte FCCDATA
    {
     get
     { 
      return (byte)_FCCDATA.Get();
     }
     set
     {
      _FCCDATA.Set((uint)value);
     }
    }

    /// <summary>
    /// Byte 155: WFULL is bit 7, RFULL bit 6, TRIGGER_D0 bit 3, FREEZE bit 2 and RS bits 0 and 1.
    /// </summary>
    public byte WFULL
    {
     get
     { 
      return (byte)_WFULL.Get();
     }
     set
     {
      _WFULL.Set((uint)value);
     }
    }

    public byte RFULL
    {
     get
     { return (byte)_RFULL.Get();}
     set
     { 
      _RFULL.Set((uint)value);
     }
    }

    public byte TRIGGER_D0
    {
     get
     { return (byte)_TRIGGER_D0.Get();}
     set
     { 
      _TRIGGER_D0.Set((uint)value);
     }
    }

    public byte FREEZE
    {
     get
     { return (byte)_FREEZE.Get();}
     set
     { 
      _FREEZE.Set((uint)value);
     }
    }

    public byte RS
    {
     get
     { return (byte)_RS.Get();}
     set
     { _RS.Set((uint)value);}
    }

    /// <summary>
    /// Byte 157: CHANNEL_B is bit 4, SINGLE_CHAN bit 3 and WDEC bits 0 to 2.
    /// </summary>
    public byte CHANNEL_B
    {
     get
     { return (byte)_CHANNEL_B.Get();}
     set
     { _CHANNEL_B.Set((uint)value);}
    }

    public byte SINGLE_CHAN
    {
     get
     { return (byte)_SINGLE_CHAN.Get();}
     set
     { _SINGLE_CHAN.Set((uint)value);}
    }

    public byte WDEC
    {
     get
     { return (byte)_WDEC.Get();}
     set
     { _WDEC.Set((uint)value);}
    }

    /// <summary>
    /// Byte 224 holds LOCK_1_0 (bit 7), LOCK_1_5 (6), CALRUN (5), ADBUSY (4), CALCOMMAND (1) and
    /// ADSYNC (0). ADSERIAL is a separate 32-bit word at offset 228.
    /// </summary>
    public byte LOCK_1_5
    {
     get
     { return (byte)_LOCK_1_5.Get();}
     set
     { _LOCK_1_5.Set((uint)value);}
    }

    public byte LOCK_1_0
    {
     get
     { return (byte)_LOCK_1_0.Get();}
     set
     { _LOCK_1_0.Set((uint)value);}
    }

    public byte CALRUN
    {
     get
     { return (byte)_CALRUN.Get();}
     set
     { _CALRUN.Set((uint)value);}
    }

    public byte ADBUSY
    {
     get
     { return (byte)_ADBUSY.Get();}
     set
     { _ADBUSY.Set((uint)value);}
    }

    public byte CALCOMMAND
    {
     get
     { return (byte)_CALCOMMAND.Get();}
     set
     { _CALCOMMAND.Set((uint)value);}
    }

    public byte ADSYNC
    {
     get
     { return (byte)_ADSYNC.Get();}
     set
     { 
      _ADSYNC.Set((uint)value);
     }
    }

    public uint ADSERIAL
    {
     get
     { return _ADSERIAL.Get();}
     set
     {
      _ADSERIAL.Set(value);
     }
    }

    /// <summary>
    /// PLLFLIP, MEMPLLRST and RXPLLRST are single bits exposed as uint. MEMPLLRST and RXPLLRST are
    /// bits 0 and 1 of byte 225.
    /// </summary>
    public uint PLLFLIP
    {
     get
     { return _PLLFLIP.Get();}
     set
     { _PLLFLIP.Set(value);}
    }

    public uint MEMPLLRST
    {
     get
     { return _MEMPLLRST.Get();}
     set
     { _MEMPLLRST.Set(value);}
    }

    public uint RXPLLRST
    {
     get
     { return _RXPLLRST.Get();}
     set
     { _RXPLLRST.Set(value);}
    }

    /// <summary>
    /// PROFILE is byte 158 and THRESHOLD is byte 176, both full-byte views.
    /// </summary>
    public byte PROFILE
    {
     get
     { return (byte)_PROFILE.Get();}
     set
     { _PROFILE.Set((uint)value);}
    }

    public byte THRESHOLD
    {
     get
     { return (byte)_THRESHOLD.Get();}
     set
     { _THRESHOLD.Set((uint)value);}
    }

    public uint SLICEVAL
    {
     get
     { return _SLICEVAL.Get();}
     set
     { _SLICEVAL.Set((uint)value);}
    }

    /// <summary>
    /// 3-bit selector at offset 84. It is built with eREG_SIZE.BYTE, unlike the RBW_BYTE fields
    /// around it.
    /// </summary>
    public byte SLICESEL
    {
     get
     { return (byte)_SLICESEL.Get(); }
     set
     { _SLICESEL.Set((uint)value);}
    }

    /// <summary>
    /// Byte 85 holds the slicer flags in bits 3 to 7 and SLICETHRESCHAN in bits 0 and 1.
    /// </summary>
    public byte SLICEFIFO
    {
     get
     { return (byte)_SLICEFIFO.Get();}
     set
     { _SLICEFIFO.Set((uint)value);}
    }

    public byte SLICEENABLE
    {
     get
     { return (byte)_SLICEENABLE.Get();}
     set
     { _SLICEENABLE.Set((uint)value);}
    }

    public byte SLICECONT
    {
     get
     { return (byte)_SLICECONT.Get();}
     set
     { _SLICECONT.Set((uint)value);}
    }
    public byte SLICETHRESHOLD
    {
     get
     { return (byte)_SLICETHRESHOLD.Get();}
     set
     { _SLICETHRESHOLD.Set((uint)value);}
    }
    public byte SLICETHRESPOL
    {
     get
     { return (byte)_SLICETHRESPOL.Get();}
     set
     { _SLICETHRESPOL.Set((uint)value);}
    }
     
    public byte SLICETHRESCHAN
    {
     get
     { return (byte)_SLICETHRESCHAN.Get();}
     set
     { _SLICETHRESCHAN.Set((uint)value);}
    }

    public uint SLICEFIFOLENGTH
    {
     get
     { return _SLICEFIFOLENGTH.Get();}
     set
     { 
      int iMaxSlice = 255;
      // The field mask 0x0FFF covers 12 bits, but the setter caps the value at 255. For example,
      // 255 is written, while 256 throws exHardware before any write.
      if ( value > iMaxSlice )
       throw new exHardware(string.Format("<FPGA_8xGT> Slicer FIFO Max Length is {0}",iMaxSlice));
      _SLICEFIFOLENGTH.Set((uint)value);
     }
    }

    /// <summary>
    /// Window starts use selector codes 4 to 7, window sizes use 0 to 2, and SLICE_THRESSIZE uses
    /// 3. Every getter and setter writes the code before touching SLICEVAL.
    /// </summary>
    public uint SLICE_WINSTART_1
    {
     get
     { 
      _SLICESEL.Set(4);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(4);
      _SLICEVAL.Set(value);
     }
    }

    /// <summary>
    /// Selector 0 reaches the first window size. There is no size property for the fourth window,
    /// whose start uses code 7.
    /// </summary>
    public uint SLICE_WINSIZE_1
    {
     get
     { 
      _SLICESEL.Set(0);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(0);
      _SLICEVAL.Set(value);
     }
    }

    public uint SLICE_WINSTART_2
    {
     get
     { 
      _SLICESEL.Set(5);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(5);
      _SLICEVAL.Set(value);
     }
    }

    public uint SLICE_WINSIZE_2
    {
     get
     { 
      _SLICESEL.Set(1);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(1);
      _SLICEVAL.Set(value);
     }
    }

    public uint SLICE_WINSTART_3
    {
     get
     { 
      _SLICESEL.Set(6);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(6);
      _SLICEVAL.Set(value);
     }
    }

    public uint SLICE_WINSIZE_3
    {
     get
     { 
      _SLICESEL.Set(2);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(2);
      _SLICEVAL.Set(value);
     }
    }

    public uint SLICE_WINSTART_4
    {
     get
     { 
      _SLICESEL.Set(7);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(7);
      _SLICEVAL.Set(value);
     }
    }

    /// <summary>
    /// Selector 3 reaches the threshold size through the same SLICEVAL window.
    /// </summary>
    public uint SLICE_THRESSIZE
    {
     get
     { 
      _SLICESEL.Set(3);
      return _SLICEVAL.Get();
     }
     set
     {
      _SLICESEL.Set(3);
      _SLICEVAL.Set(value);
     }
    }

    public byte TDCSIZE
    {
     // The register stores size minus one. Setting 16 writes 15, and a stored 15 reads back as 16.
     // A stored 255 reads back as 0 after the byte cast.
     get
     { return (byte)(_TDCSIZE.Get() + 1);}
     set
     { 
      // Zero is rejected because it has no minus-one encoding, so the setter throws instead of
      // writing.
      if ( value > 0 )
       _TDCSIZE.Set((uint)(value - 1));
      else
       throw new exHardware("Invalid value for TDCSize");
     }
    }

    /// <summary>
    /// Full-byte view of byte 179, the same byte as TDCSIZE, so its value includes the size field.
    /// </summary>
    public byte TDCLUTLOAD
    {
     get
     { return (byte)_TDCLUTLOAD.Get();}
     set
     { _TDCLUTLOAD.Set((uint)value);}
    }

    public ushort TDCMIN
    {
     get
     { return (ushort)_TDCMIN.Get();}
     set
     { _TDCMIN.Set((uint)value);}
    }

    public ushort TDCMAX
    {
     get
     { return (ushort)_TDCMAX.Get();}
     set
     { _TDCMAX.Set((uint)value);}
    }

    /// <summary>
    /// Write-only 3-byte view at offset 184. TDCREADDATA reads 4 bytes at the same offset.
    /// </summary>
    public uint TDCWRITEDATA
    {
     set
     { _TDCWRITEDATA.Set(value);}
    }

    public uint TDCREADDATA
    {
     get
     { return _TDCREADDATA.Get();}
    }

    public byte TDCCMD
    {
     get
     { return (byte)_TDCCMD.Get();}
     set
     { _TDCCMD.Set((uint)value);}
    }

    public byte TDCCONTROL
    {
     get
     { return (byte)_TDCCONTROL.Get();}
     set
     { _TDCCONTROL.Set((uint)value);}
    }

    /// <summary>
    /// A constant 1024, not read from hardware.
    /// </summary>
    public int TDCLUTSIZE
    {
     get
     { return 1024;}
    }

    public byte TRIGWIDTH
    {
     get
     { return (byte)_TRIGWIDTH.Get();}
     set
     { _TRIGWIDTH.Set((uint)value);}
    }

    public byte ARMCNT
    {
     get
     { return (byte)_ARMCNT.Get();}
     set
     { _ARMCNT.Set((uint)value);}
    }

    public byte ENCFILTER
    {
     get
     { return (byte)_ENCFILTER.Get();}
     set
     { _ENCFILTER.Set((uint)value);}
    }

    /// <summary>
    /// Waits until IOBUSY reads 0, sets IOUPDATE and returns at once. The next writer to the
    /// serial-IO bytes waits on IOBUSY in its own call.
    /// </summary>
    private void UpdateSerialIO_NoWait()
    {
     do
     {
     } while ( IOBUSY == 1);
     IOUPDATE = 1;
    }

    /// <summary>
    /// Starts the same way, then polls IOBUSY again until it reads 0, so the caller returns only
    /// after the busy bit clears once more.
    /// </summary>
    private void UpdateSerialIO()
    {
     do
     {
     } while ( IOBUSY == 1);
     IOUPDATE = 1;
     do
     {
     } while ( IOBUSY == 1);
    }

    /// <summary>
    /// Both helpers are assigned at the end of the constructor, after any FPGA load, so they are
    /// null until then.
    /// </summary>
    public II2C i2c_1;
    public II2C i2c_3;
    /// <summary>
    /// Set from bits 12 and 13 of subSystemID in the constructor. A value of 0x3000 in those bits
    /// matches no branch and leaves the field unchanged.
    /// </summary>
    public eBoardStyle boardStyle;
    
    /// <summary>
    /// 3-bit field in byte 1 (mask 0x07).
    /// </summary>
    public uint TESTSEL
    {
     get
     { 
      return _TESTSEL.Get();
     }
     set
     {
      _TESTSEL.Set((uint)value);
     }
    }

    /// <summary>
    /// The constructor passes this to ProgramFPGA. When true, the per-byte FCC status check during
    /// loading is skipped. Its initializer makes it false unless something changes it first.
    /// </summary>
    public bool FastRBFLoad = false;

    /// <summary>
    /// FPGA_8xGT Constructor
    /// </summary>
    public FPGA_8xGT(long BoardNumber):this(BoardNumber,true,false)
    {
    }
    /// <summary>
    /// The one-argument constructor forwards with LoadRBF true and HighSpeed false. HighSpeed
    /// matters only for a D1500 board.
    /// </summary>
    public FPGA_8xGT(long BoardNumber,bool LoadRBF,bool HighSpeed):
         base(BoardNumber,LoadRBF)
    {
     // CheckDeviceID is virtual and runs before SetupRegisters, so an override runs before any
     // register field exists.
     CheckDeviceID();

     P.SetDMADesc(7);
     // Must come before any property access below, since every property goes through the fields
     // assigned here.
     SetupRegisters();

     uint d;

     // Reprogram the PCI Chip
     d = P.Get_PLX_uint(8);
     // Clears every bit set in 0x103FFFF and then ORs in 0x30408. For example, 0xFFFFFFFF becomes
     // 0xFEFC0000 and then 0xFEFF0408, and 0 becomes 0x00030408.
     d = (uint)(d & ~0x103FFFFul);
     d |= 0x30408;
     P.Set_PLX_uint(8, d);

     d = P.Get_PLX_uint(176);
     // ORs 3<<4, which is 0x30, into the word at 176 and keeps its other bits.
     P.Set_PLX_uint(176, d | (3<<4));

     // Only bits 12 and 13 of subSystemID are tested. For example, 0x1234 & 0x3000 is 0x1000,
     // which selects D500.
     if ( ((ushort)this.subSystemID & 0x3000) == 0x0000 )
     {
      boardStyle = eBoardStyle.D1500;
     }
     else if ( ((ushort)this.subSystemID & 0x3000) == 0x1000 )
     {
      boardStyle = eBoardStyle.D500;
     }
     else if ( ((ushort)this.subSystemID & 0x3000) == 0x2000 )
     {
      boardStyle = eBoardStyle.D1000;
     }
     // With LoadRBF false, nothing is programmed and the FPGA is left as it was.
     if ( LoadRBF )
     {
      if ( boardStyle == eBoardStyle.D1500 )
      {
       if ( HighSpeed )
       {
        ProgramFPGA(eFPGAOptions.Base1_5Gig,FastRBFLoad);
       }
       else
       {
        ProgramFPGA(eFPGAOptions.Base1_0Gig,FastRBFLoad);
       }
      }
      else if ( boardStyle == eBoardStyle.D500 )
      {
       ProgramFPGA(eFPGAOptions.Base0_5Gig,FastRBFLoad);
      }
      else if ( boardStyle == eBoardStyle.D1000 )
      {
       // This throws only when LoadRBF is true. With LoadRBF false, a D1000 board is constructed
       // normally.
       throw new System.ApplicationException("Unsupported Board Type");
      }
     }
    
     // I2C_8xGT gets the command and data bytes plus a null third argument. I2C_Memory gets the
     // MI2C data bit and the two _DR bits of byte 244.
     i2c_1 = new I2C_8xGT(_I2CCMD,_I2CDATA,null);
     i2c_3 = new I2C_Memory(_MI2C_DATA,_MI2C_CLOCK_DR,_MI2C_DATA_DR);
    }

    /// <summary>
    /// Reads FCCCONF x times, and each read requests a 50 µs pause. An x of 0 or less returns
    /// immediately.
    /// </summary>
    private void IODelay(int x)
    {
     int v;
     for ( int i = 0; i < x; i++)
      v = FCCCONF;
    }

    protected virtual void CheckDeviceID()
    {
     // Only the IDs 0x20F7 and 0x8311 pass. Any other ID throws exHardware before registers are
     // set up.
     if ( (DeviceID != 0x20F7) && (DeviceID != 0x8311) )
     {
      throw new exHardware("DeviceID does not match an AL8xGT or AL8xGTe.");
     }
    }

    /// <summary>
    /// The UInt16-based lookups always throw here. Callers must use the eFPGAOptions overloads
    /// below.
    /// </summary>
    protected override string ConfigTagName(UInt16 DeviceID)
    {
     throw new nsNorriRix.nsHardware.exHardware("Can't use this Function for AL8xGT.");
    }

    protected override string RBFResourceName(UInt16 DeviceID)
    {
     throw new nsNorriRix.nsHardware.exHardware("Can't use this Function for AL8xGT.");
    }
    /// <summary>
    /// Device 0x8311 gets its own set of three configuration tag names, and every other ID gets the
    /// other set. An option outside the three enum members throws exHardware.
    /// </summary>
    protected virtual string ConfigTagName(eFPGAOptions Option)
    {
     if ( DeviceID == 0x8311 )
     {
      switch ( Option )
      {
       case eFPGAOptions.Base1_0Gig:
        return "AL8xGTe_10_RBFFileName";
       case eFPGAOptions.Base1_5Gig:
        return "AL8xGTe_15_RBFFileName";
       case eFPGAOptions.Base0_5Gig:
        return "AL8xGTe_05_RBFFileName";
       default:
        throw new exHardware("Invalid FPGA Option");
      }
     }
     else
     {
      switch ( Option )
      {
       case eFPGAOptions.Base1_0Gig:
        return "AL8xGT_10_RBFFileName";
       case eFPGAOptions.Base1_5Gig:
        return "AL8xGT_15_RBFFileName";
       case eFPGAOptions.Base0_5Gig:
        return "AL8xGT_05_RBFFileName";
       default:
        throw new exHardware("Invalid FPGA Option");
      }
     }
    }

    /// <summary>
    /// Returns the whole configuration image for the option. Any failure, including exRBFFile for a
    /// missing file, is rethrown as a new exRBFFile that carries the original exception text.
    /// </summary>
    protected virtual byte[] GetRBFArray(eFPGAOptions Option)
    {
     byte[] ByteArray;

     try
     {
      ReadConfig cfg = new ReadConfig();

      string f = cfg[ConfigTagName(Option)];
      // The tag value only decides the source. If it is empty, the image comes from an embedded
      // resource, and if not, it comes from a file.
      if ( f == "" )
      {
       Assembly _assembly = GetRBFAssembly;
       // If the resource name is not found, GetManifestResourceStream returns null. The exception
       // from the next line is then wrapped by the catch below.
       Stream rbfStream = _assembly.GetManifestResourceStream(RBFResourceName(Option));
            
       ByteArray = new byte[rbfStream.Length];

       rbfStream.Read(ByteArray,0,(int)rbfStream.Length);
       rbfStream.Close();
      }
      else
      {
       // The file lives in the directory named by RBFPath, or in the current directory when
       // RBFPath is empty. For example, tag "x.rbf" with no RBFPath gives x.rbf in the current
       // directory.
       f = cfg["RBFPath"];
       if ( f == "" ) f = ".";
       FileInfo fi = new FileInfo(Path.Combine(f, cfg[ConfigTagName(Option)]));
       if ( !fi.Exists ) 
       {
        throw new exRBFFile(fi.FullName);
       }
       // The file is read in one Read call sized by its length, and it is closed in the finally
       // block even if that read throws.
       FileStream RBFFile = new FileStream(fi.FullName,FileMode.Open,FileAccess.Read);
       try
       {
        ByteArray = new byte[fi.Length];
        RBFFile.Read(ByteArray,0,(int)fi.Length);
       }
       finally
       {
        RBFFile.Close();
       }
      }
     }
     catch ( Exception e )
     {
      throw new nsNorriRix.nsHardware.exRBFFile("Error Trying to Read RBF file. " + e.ToString());
     }
     return ByteArray;
    }

    /// <summary>
    /// Busy-waits for i outer passes of 1000 increments each. An i of 0 or less returns
    /// immediately.
    /// </summary>
    private void SomeDelay(int i)
    {
     for ( int a = 0; a < i; a++)
     {
      int b = 0;
      while ( b < 1000) b++;
     }
    }
    /// <summary>
    /// Selects one of three configuration images. The board style and HighSpeed pick one of them in
    /// the constructor.
    /// </summary>
    public enum eFPGAOptions
    {
     Base1_0Gig,
     Base1_5Gig,
     Base0_5Gig
    }

    public void ProgramFPGA(eFPGAOptions Option,bool FastRBFLoad)
    {
     // The mask keeps FCC bits 0, 2 and 3. Start needs all three low, loading needs bits 0 and 2
     // high with bit 3 low, and finish needs all three high. For example, an FCC of 0x07 masks to
     // 0x05 and passes the loading check, while 0x0F masks to 0x0D and fails it.
     byte constMask = 0x00D;   // Checks NCONFIG,NSTATUS, and CONFDONE
     byte StartMatch = 0x00;   // Conditions that must hold true before issuing RBF
     byte ProgramMatch = 0x05; // Conditions that must hold true during RBF
     byte FinishMatch = 0x0D;  // Conditions that must hold true after RBF issued

     // The image is read before the hardware is touched, so a missing or unreadable image fails
     // without disturbing the FPGA.
     byte[] RBFArray = GetRBFArray(Option);

     // 100 ticks, a requested 10 µs pause.
     TimeSpan t = new TimeSpan(100);

     // The two control values written before and after loading, 4344 and 4340, differ only in the
     // bit with value 4.
     if ( P8111 != null )
     {
      // Loading FPGA Disables the Interrupt, this
      // Disables the back of the card from interrupting the
      // port if it is plugged into a AL80LA regardless
      // of whether it is running. The AL8111Base object
      // uses this to determine if the hookup is active
      P8111.WriteMainControlRegister(4128,4344);
      // When P8111 is present, FCCCONF is written 0 here and again just below. Each write requests
      // its own 50 µs pause.
      FCCCONF = 0;
     }

     // Configure the FPGA
     FCCCONF = 0;
     Thread.Sleep(t);

     // Checked after clearing FCCCONF and pausing. If any of the three masked bits is still high,
     // loading stops before data is sent.
     if ( (FCC&constMask) != StartMatch )
      throw new exFPGALoadFailed("FPGA Load Failed to Start.");

     FCCCONF = 1;
     // 80000 ticks, a requested 8 ms pause after raising FCCCONF and before the first data byte.
     TimeSpan s = new TimeSpan(80000);
     Thread.Sleep(s);

     if ( !FastRBFLoad )
     {
      // Checks the masked status before every byte, so a failure throws with the byte index
      // reached. The message reads FCC again, so it shows a second sample rather than the value
      // that failed.
      for ( int i = 0; i < RBFArray.Length; i++ )
      {
       if ( (FCC&constMask) != ProgramMatch )
        throw new exFPGALoadFailed(string.Format("FPGA Load Failed during Loading. {0:X} @ {1}",FCC,i));
       FCCDATA = RBFArray[i];
      }
     }
     else
     {
      // Fast path: every byte is written with no status checks, and only the checks after the loop
      // can catch a failure.
      for ( int i = 0; i < RBFArray.Length; i++ )
      {
       FCCDATA = RBFArray[i];
      }
     }

     // 50 ms settling pause before the final checks.
     System.Threading.Thread.Sleep(50);
     // FCC, the PCR byte and the MI2C byte all reading 0xFF is treated as a locked-up bridge. This
     // is reported as exHardware rather than as a load failure.
     if ( (FCC == 0xFF) && (_PCR.Get() == 0xFF) && (_MI2C.Get() == 0xFF) )
     {
      throw new exHardware("Plx locked up on FPGA Load");
     }

     // All three masked bits must now be high, or the load is reported as unfinished.
     if ( (FCC&constMask) != FinishMatch )
      throw new exFPGALoadFailed("FPGA Load Failed to Finish.");
     // 8000 ticks, a requested 0.8 ms pause before interrupts are re-enabled.
     System.Threading.Thread.Sleep(new TimeSpan(8000));

     // Enable Interrupts now that the FPGA is loaded
     if ( P8111 != null )
     {
      P8111.WriteMainControlRegister(4128,4340);
     }
    
    }

    /// <summary>
    /// Binds every field to its location. Each bit field gets a byte offset, a size and a mask
    /// paired with the position of the mask's lowest set bit, for example 0xC0 with 6 or 0x70 with
    /// 4. Fields that share an offset are views of the same hardware byte.
    /// </summary>
    protected virtual void SetupRegisters()
    {
     // Offset 0 is reused at the end of this method for the 32-bit FCCDATA view.
     _MCR = new TRegByte(P,0); 
     _INTPMODE = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0xC0,6); 
     _FIFOCLR = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0x10,4); 
     _EXTFORMAT = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0x08,3); 
     _GENABLE = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0x04,2); 
     _PDENABLE = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0x02,1); 
     _PDADDCLR = new TRegister(P,0,eREG_SIZE.RBW_BYTE,0x01,0); 
     _FEMPTY = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x80,7); 
     _FAEMPTY = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x40,6); 
     _FOVERRUN = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x20,5); 
     _OFEMPTY = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x10,4); 
     _OFFULL = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x08,3); 
     _TESTSEL = new TRegister(P,1,eREG_SIZE.RBW_BYTE,0x07,0); 

     // Offsets 4, 8 and 12 are bound twice, once for the WDG names and once for the PD names
     // below.
     _NGPR = new TRegByte(P,3); 
     _WDGOFF = new TRegLong(P,4); 
     _WDGLEN = new TRegLong(P,8); 
     _WDGNA = new TRegByte(P,12); 
     _PDOFF = new TRegLong(P,4); 
     _PDGLEN = new TRegLong(P,8); 
     _PDTHRES = new TRegWord(P,12); 
     _PDCHAN = new TRegister(P,14,eREG_SIZE.RBW_BYTE,0x10,4); 
     _PDMODEEN = new TRegister(P,14,eREG_SIZE.RBW_BYTE,0x02,1); 
     _PDMODEABS = new TRegister(P,14,eREG_SIZE.RBW_BYTE,0x01,0); 
     _PDTRANS = new TRegByte(P,15); 
     _PDGATENUM = new TRegByte(P,15); 
     // The bank selector for the FOL window that starts at offset 20.
     _RSSEL = new TRegister(P,16,eREG_SIZE.RBW_BYTE,0x07,0); 
     _GPRS1 = new TRegister(P,17,eREG_SIZE.RBW_BYTE,0x70,4); 
     _GPRS0 = new TRegister(P,17,eREG_SIZE.RBW_BYTE,0x07,0); 
     _GPRS3 = new TRegister(P,18,eREG_SIZE.RBW_BYTE,0x70,4); 
     _GPRS2 = new TRegister(P,18,eREG_SIZE.RBW_BYTE,0x07,0); 
     _GPRS5 = new TRegister(P,19,eREG_SIZE.RBW_BYTE,0x70,4); 
     _GPRS4 = new TRegister(P,19,eREG_SIZE.RBW_BYTE,0x07,0); 
     // FOLOFF, FOLLEN, FOLTHRES and the byte-30 bits make up one bank. Which bank they reach
     // depends on the last RSSEL write.
     _FOLOFF = new TRegLong(P,20); 
     _FOLLEN = new TRegLong(P,24); 
     _FOLTHRES = new TRegWord(P,28); 
     _FOLMODEA = new TRegister(P,30,eREG_SIZE.RBW_BYTE,0x80,7); 
     _FOLMODEPT = new TRegister(P,30,eREG_SIZE.RBW_BYTE,0x40,6); 
     _FOLCHAN = new TRegister(P,30,eREG_SIZE.RBW_BYTE,0x10,4); 
     _FOLREF = new TRegister(P,30,eREG_SIZE.RBW_BYTE,0x01,0); 
     // A 16-bit view at offset 20, overlapping FOLOFF. Its property selects bank 6 first.
     _FOLNEGOFF = new TRegWord(P,20); 
     _ENCMODE = new TRegByte(P,32); 
     _ENCSLSTART = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x80,7); 
     _ENCCLRCNT = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x40,6); 
     _ENCREAD = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x20,5); 
     _ENCDIR = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x10,4); 
     _ENCDIRPOL = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x08,3); 
     _ENCTRIGEN = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ENCZEROEDGE = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x02,1); 
     _ENCZEROCE = new TRegister(P,32,eREG_SIZE.RBW_BYTE,0x01,0); 
     _ENCICR = new TRegByte(P,33); 
     _ENCCWMODE = new TRegister(P,33,eREG_SIZE.RBW_BYTE,0x20,5); 
     _ENCSELECT = new TRegister(P,33,eREG_SIZE.RBW_BYTE,0x18,3); 
     _ENCSDMODE = new TRegister(P,33,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ENCINC = new TRegWord(P,34); 
     _ENCLLP = new TRegLong(P,36); 
     _ENCULP = new TRegLong(P,40); 
     _ENCCP = new TRegLong(P,44); 
     _ENCTRIGCOUNT = new TRegWord(P,48); 
     // Byte 50 holds ENCHIDIR (bit 2), ENCLOWDIR (bit 0) and DUALTRIGGERENABLE (bit 7).
     _ENCHIDIR = new TRegister(P,50,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ENCLOWDIR = new TRegister(P,50,eREG_SIZE.RBW_BYTE,0x01,0); 
     _DUALTRIGGERENABLE     = new TRegister(P,50,eREG_SIZE.RBW_BYTE,0x80,7); 
     _ENCFILTER   = new TRegister(P,51,eREG_SIZE.RBW_BYTE,0x03,0); 
     _ENCDATA = new TRegWord(P,52); 
     // The four delay words fill offsets 56 to 63, with delays 3 and 4 placed before 1 and 2.
     _DUALTRIGGERDELAY1 = new TRegWord(P,60); 
     _DUALTRIGGERDELAY2 = new TRegWord(P,62); 
     _DUALTRIGGERDELAY3 = new TRegWord(P,56); 
     _DUALTRIGGERDELAY4 = new TRegWord(P,58); 
     _DATA = new TRegLong(P,64); 

     // Slicer registers span offsets 80 to 87: a 32-bit value, a selector byte, a flag byte and a
     // 16-bit FIFO length.
     _SLICEVAL = new TRegLong(P,80);
     _SLICESEL = new TRegister(P,84,eREG_SIZE.BYTE,0x07,0);
     _SLICEFIFO = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x08,3);
     _SLICEENABLE = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x10,4);
     _SLICECONT = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x20,5);
     _SLICETHRESHOLD = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x40,6);
     _SLICETHRESPOL = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x80,7);
     _SLICETHRESCHAN = new TRegister(P,85,eREG_SIZE.RBW_BYTE,0x03,0);
     // 16-bit access limited by mask 0x0FFF. The property setter caps writes at 255.
     _SLICEFIFOLENGTH = new TRegister(P,86,eREG_SIZE.WORD,0x0FFF,0);

     _OVERRUNCNT = new TRegLong(P,100); 
     _TRIGCNT = new TRegLong(P,104); 
     _TIMER = new TRegLong(P,108); 
     _MAXDMATFERCNT = new TRegLong(P,112); 
     _TRANSFERCNT = new TRegLong(P,120); 
     _FPGAVERSION = new TRegLong(P,124); 
     _ACR = new TRegByte(P,128); 
     _PPPRE = new TRegister(P,128,eREG_SIZE.RBW_BYTE,0x20,5); 
     _GENCLR = new TRegister(P,128,eREG_SIZE.RBW_BYTE,0x10,4); 
     _DMAABORT = new TRegister(P,128,eREG_SIZE.RBW_BYTE,0x08,3); 
     _AENABLE = new TRegister(P,128,eREG_SIZE.RBW_BYTE,0x04,2); 
     _PCIBUSSPEED = new TRegister(P,128,eREG_SIZE.RBW_BYTE,0x01,0); 
     _AMR = new TRegByte(P,129); 
     _AOFOVERFLOW = new TRegister(P,129,eREG_SIZE.RBW_BYTE,0x80,7); 
     _AOFEMPTY = new TRegister(P,129,eREG_SIZE.RBW_BYTE,0x40,6); 
     _ACS = new TRegister(P,129,eREG_SIZE.RBW_BYTE,0x3C,2); 
     _ARM = new TRegister(P,129,eREG_SIZE.RBW_BYTE,0x02,1); 
     _PRETRIGGER = new TRegister(P,129,eREG_SIZE.RBW_BYTE,0x01,0); 
     _FPOSTDELAY = new TRegWord(P,130); 
     _CPOSTDELAY = new TRegLong(P,132); 
     _CACQLEN = new TRegLong(P,136); 
     _ACQLEN = new TRegLong(P,140); 
     _NUMWF = new TRegLong(P,144); 
     _ATC = new TRegByte(P,148); 
     _SWTRIG = new TRegister(P,148,eREG_SIZE.RBW_BYTE,0x80,7); 
     _ACQMODE = new TRegister(P,148,eREG_SIZE.RBW_BYTE,0x70,4); 
     // This mask overlaps ACQMODE's bits 4 and 5 in the same byte.
     _TRIGWIDTH = new TRegister(P,148,eREG_SIZE.RBW_BYTE,0x30,4); 
     _TRIGPOL = new TRegister(P,148,eREG_SIZE.RBW_BYTE,0x08,3); 
     _TRIGSRC = new TRegister(P,148,eREG_SIZE.RBW_BYTE,0x07,0); 
     _BNCCON = new TRegByte(P,149); 
     _NOGRAY = new TRegister(P,149,eREG_SIZE.RBW_BYTE,0x80,7); 
     _NOTRIGPOS = new TRegister(P,149,eREG_SIZE.RBW_BYTE,0x40,6); 
     _BNCOUT = new TRegister(P,149,eREG_SIZE.RBW_BYTE,0x30,4); 
     _BNCPOL = new TRegister(P,149,eREG_SIZE.RBW_BYTE,0x08,3); 
     _BNCSRC = new TRegister(P,149,eREG_SIZE.RBW_BYTE,0x07,0); 
     _SMCCON = new TRegByte(P,150); 
     _NOFINETRIGPOS = new TRegister(P,150,eREG_SIZE.RBW_BYTE,0x40,6); 
     _SMCOUT = new TRegister(P,150,eREG_SIZE.RBW_BYTE,0x30,4); 
     _SMCPOL = new TRegister(P,150,eREG_SIZE.RBW_BYTE,0x08,3); 
     _SMCSRC = new TRegister(P,150,eREG_SIZE.RBW_BYTE,0x07,0); 
     _SAMPLERATE = new TRegByte(P,151); 
     _MEMORY = new TRegByte(P,152); 
     _MEMORYEN = new TRegister(P,152,eREG_SIZE.RBW_BYTE,0x80,7); 
     _MEMORYREADY = new TRegister(P,152,eREG_SIZE.RBW_BYTE,0x40,6); 
     _MEMORYHIGH = new TRegister(P,152,eREG_SIZE.RBW_BYTE,0x30,4); 
     _MEMORYSIZE = new TRegister(P,152,eREG_SIZE.RBW_BYTE,0x07,0); 
     _A_OFFSET = new TRegister(P,153,eREG_SIZE.RBW_BYTE,0x07,0); 
     _B_OFFSET = new TRegister(P,154,eREG_SIZE.RBW_BYTE,0x07,0); 
     // Byte 155 carries WFULL, RFULL, TRIGGER_D0, FREEZE and RS. Bits 4 and 5 are not bound to any
     // field.
     _WFULL = new TRegister(P,155,eREG_SIZE.RBW_BYTE,0x80,7);
     _RFULL = new TRegister(P,155,eREG_SIZE.RBW_BYTE,0x40,6); 
     _TRIGGER_D0 = new TRegister(P,155,eREG_SIZE.RBW_BYTE,0X08,3);
     _FREEZE = new TRegister(P,155,eREG_SIZE.RBW_BYTE,0x04,2); 
     _RS = new TRegister(P,155,eREG_SIZE.RBW_BYTE,0X03,0); 
     _CHANNEL_B = new TRegister(P,157,eREG_SIZE.RBW_BYTE,0x10,4); 
     _SINGLE_CHAN = new TRegister(P,157,eREG_SIZE.RBW_BYTE,0x08,3); 
     _WDEC = new TRegister(P,157,eREG_SIZE.RBW_BYTE,0X07,0); 
     _PROFILE = new TRegByte(P,158); 
     _MTHOLDOFF = new TRegLong(P,160); 
     _MTCNT = new TRegByte(P,164); 
     _ARMCNT = new TRegByte(P,166); 
     _INTCNT = new TRegWord(P,168); 
     _INTFLAG = new TRegByte(P,170); 
     _INTPENDING = new TRegister(P,170,eREG_SIZE.RBW_BYTE,0x80,7); 
     _INTENABLE = new TRegister(P,170,eREG_SIZE.RBW_BYTE,0x01,0); 
     _I2CCMD = new TRegByte(P,172);
     _I2CDATA = new TRegByte(P,173);
     _THRESHOLD = new TRegByte(P,176); 
     // TDCSIZE and TDCLUTLOAD are both full-byte views of 179.
     _TDCSIZE     = new TRegByte(P,179);
     _TDCLUTLOAD  = new TRegByte(P,179);
     _TDCMIN      = new TRegWord(P,180);
     _TDCMAX      = new TRegWord(P,182);
     // Write data is a 3-byte view and read data a 4-byte view, both at offset 184.
     _TDCWRITEDATA  = new TReg3Byte(P,184);
     _TDCREADDATA   = new TRegLong(P,184);
     _TDCCMD     = new TRegByte(P,188);
     _TDCCONTROL    = new TRegByte(P,189);
     _PCBREV = new TRegByte(P,191); 
     _AGAIN_BUSY = new TRegister(P,192,eREG_SIZE.RBW_BYTE,0x80,7); 
     _AGAIN = new TRegister(P,192,eREG_SIZE.RBW_BYTE,0x1F,0); 
     _BGAIN_BUSY = new TRegister(P,193,eREG_SIZE.RBW_BYTE,0x80,7); 
     _BGAIN = new TRegister(P,193,eREG_SIZE.RBW_BYTE,0x1F,0); 
     _IOCR = new TRegByte(P,208); 
     _IOBUSY = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x80,7); 
     _PLLUPDATE  = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x20,5);
     _IOUPDATE = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x10,4); 
     _IOENABLE = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x04,2); 
     _PLLSTATUS = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x02,1); 
     _REFENABLE = new TRegister(P,208,eREG_SIZE.RBW_BYTE,0x01,0); 
     _DEMUX = new TRegByte(P,209); 
     _MEMORYLOCK = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x80,7); 
     _DEMUXSTATUS = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x60,5); 
     _BTRIGLOCK = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x10,4); 
     _BDATALOCK = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x08,3); 
     _ATRIGLOCK = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ADATALOCK = new TRegister(P,209,eREG_SIZE.RBW_BYTE,0x02,1); 

     // 24-bit view at offset 212, written only through the PLLD setter.
     _PLLD = new TReg3Byte(P,212);
     _IOPOWER = new TRegByte(P,215); 
     _TESTPWRFAULT  = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x80,7); 
     _FANPWRFAULT = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x40,6); 
     _ENCPWRFAULT = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x20,5); 
     // These two bits mirror ENCHIDIR and ENCLOWDIR from byte 50 and are kept in step by those
     // setters.
     _ENCHIDIR2 = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x10,4); 
     _ENCLOWDIR2 = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x08,3); 
     _TESTPOWER = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ENCPOWER = new TRegister(P,215,eREG_SIZE.RBW_BYTE,0x01,0); 

     _IOANALOG = new TRegByte(P,216); 
     _INTERLEAVEW = new TRegister(P,216,eREG_SIZE.RBW_BYTE,0x08,3); 
     _CALIBRATE = new TRegister(P,216,eREG_SIZE.RBW_BYTE,0x04,2); 
     _ADPOWER = new TRegister(P,216,eREG_SIZE.RBW_BYTE,0x02,1); 
     _AMPDISABLE = new TRegister(P,216,eREG_SIZE.RBW_BYTE,0x01,0); 
     _LED1 = new TRegister(P,217,eREG_SIZE.RBW_BYTE,0xC0,6); 
     _LED2 = new TRegister(P,217,eREG_SIZE.RBW_BYTE,0x30,4); 
     _LED3 = new TRegister(P,217,eREG_SIZE.RBW_BYTE,0x0C,2); 
     _LED4 = new TRegister(P,217,eREG_SIZE.RBW_BYTE,0x03,0); 
     _BNC50OHMS   = new TRegister(P,218,eREG_SIZE.RBW_BYTE,0x20,5); 
     _BNCOUTPUT = new TRegister(P,218,eREG_SIZE.RBW_BYTE,0x10,4); 
     _USER_WP = new TRegister(P,218,eREG_SIZE.RBW_BYTE,0x02,1); 
     _EEPRE = new TRegister(P,218,eREG_SIZE.RBW_BYTE,0x01,0); 
     _IOCLOCK = new TRegByte(P,219); 
     _CLOCK50OHMS  = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x20,5); 
     _CLOCKMODE  = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x18,3); 
     _ADCLOCKEN  = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x04,2); 
     _SELECT_3G  = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x02,1); 
     _PLLCHIPENABLE  = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x01,0); 
     // Bit 7 of byte 219, a byte whose other bits are written together with a serial update.
     _PLLFLIP    = new TRegister(P,219,eREG_SIZE.RBW_BYTE,0x80,7); 
     _IODELAYA = new TRegWord(P,220); 
     _IODELAYB = new TRegWord(P,222); 
     _LOCK_1_0  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x80,7); 
     _LOCK_1_5  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x40,6); 
     _CALRUN  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x20,5); 
     _ADBUSY  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x10,4); 
     _CALCOMMAND  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x02,1); 
     _ADSYNC  = new TRegister(P,224,eREG_SIZE.RBW_BYTE,0x01,0); 
     // ADSERIAL is 32 bits at 228. The reset bits that follow sit in byte 225, between the
     // byte-224 flags and this word.
     _ADSERIAL  = new TRegLong(P,228); 
     _RXPLLRST = new TRegister(P,225,eREG_SIZE.RBW_BYTE,0x02,1); 
     _MEMPLLRST = new TRegister(P,225,eREG_SIZE.RBW_BYTE,0x01,0); 
     _SCVERSION = new TRegister(P,240,eREG_SIZE.RBW_BYTE,0x0F,0); 
     _MI2C = new TRegByte(P,244); 
     _MI2C_DATA = new TRegister(P,244,eREG_SIZE.RBW_BYTE,0x08,3); 
     _MI2C_CLOCK = new TRegister(P,244,eREG_SIZE.RBW_BYTE,0x04,2); 
     _MI2C_DATA_DR = new TRegister(P,244,eREG_SIZE.RBW_BYTE,0x02,1); 
     _MI2C_CLOCK_DR = new TRegister(P,244,eREG_SIZE.RBW_BYTE,0x01,0); 
     _PCR = new TRegByte(P,248); 
     _PCR_MRESET = new TRegister(P,248,eREG_SIZE.RBW_BYTE,0x08,3); 
     _PCR_INTEN = new TRegister(P,248,eREG_SIZE.RBW_BYTE,0x04,2); 
     _PCR_OVERTEMP = new TRegister(P,248,eREG_SIZE.RBW_BYTE,0x02,1); 
     _PCR_POWERON = new TRegister(P,248,eREG_SIZE.RBW_BYTE,0x01,0); 
     // Full-byte FCC, with its four single-bit views following. ProgramFPGA masks this byte with
     // 0x0D.
     _FCC = new TRegByte(P,252); 
     _FCCDONE = new TRegister(P,252,eREG_SIZE.RBW_BYTE,0x08,3); 
     _FCCSTATUS = new TRegister(P,252,eREG_SIZE.RBW_BYTE,0x04,2); 
     _FCCREADY = new TRegister(P,252,eREG_SIZE.RBW_BYTE,0x02,1); 
     _FCCCONF = new TRegister(P,252,eREG_SIZE.RBW_BYTE,0x01,0); 
     // FCCDATA is bound last, as a 32-bit view of offset 0.
     _FCCDATA = new TRegLong(P,0); 
    }
    /// <summary>
    /// Passes pciEEPROM to P.SerialEepromWrite.
    /// </summary>
    public void WEP()
    {
     P.SerialEepromWrite(pciEEPROM);
    }

    public void WSIPEP()
    {
     // Writes SIPEEPROM.Data through P8111. When P8111 is null, nothing is written and no error is
     // raised.
     if ( P8111 != null )
     {
      P8111.SerialSIPEepromWrite(this.SIPEEPROM.Data);
     }
    }
    /// <summary>
    /// Both device branches return the same three resource names, so here the device ID does not
    /// change the choice. An option outside the enum throws exHardware.
    /// </summary>
    protected virtual string RBFResourceName(eFPGAOptions Option)
    {
     if ( DeviceID == 0x8311 )
     {
      switch ( Option )
      {
       case eFPGAOptions.Base1_0Gig:
        return "nsNorriRix.RBF_Files.AL82GT_c_0_2_FE.rbf";
       case eFPGAOptions.Base1_5Gig:
        return "nsNorriRix.RBF_Files.AL83GT_c_0_2_FE.rbf";
       case eFPGAOptions.Base0_5Gig:
        return "nsNorriRix.RBF_Files.AL81GT_c_0_2_FE.rbf";
       default:
        throw new exHardware("Invalid FPGA Option");
      }
     }
     else
     {
      switch ( Option )
      {
       case eFPGAOptions.Base1_0Gig:
        return "nsNorriRix.RBF_Files.AL82GT_c_0_2_FE.rbf";
       case eFPGAOptions.Base1_5Gig:
        return "nsNorriRix.RBF_Files.AL83GT_c_0_2_FE.rbf";
       case eFPGAOptions.Base0_5Gig:
        return "nsNorriRix.RBF_Files.AL81GT_c_0_2_FE.rbf";
       default:
        throw new exHardware("Invalid FPGA Option");
      }
     }
    }
   }
  }
 }
}
