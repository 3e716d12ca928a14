using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;

using nsNorriRix.nsHardware.SupportHW;
namespace nsNorriRix.nsHardware.nsAL4108
{
    /// <summary>
    /// Wrapper class for Virtual Registers and Memory associated with the AL4108.
    /// </summary>
    [Serializable]
    public class FPGA_4108 : Base_FPGA
    {
        /// <summary>
        /// The TRegisters which store the raw register values.
        /// </summary>
        protected TRegister _MCR,
                            _INTPMODE,
                            _FIFOCLR,
                            _GENABLE,
                            _WDGOFF,
                            _WDGLEN,
                            _WDGNA,
                            _PDOFF,
                            _PDGLEN,
                            _FEMPTY,
                            _FAEMPTY,
                            _FOVERRUN,
                            _OFEMPTY,
                            _OFFULL,
                            _PDENABLE,
                            _PDADDCLR,
                            _PDTHRES,
                            _PDCHAN,
                            _PDMODEEN,
                            _PDMODEABS,
                            _PDTRANS,
                            _PDGATENUM,
                            _NSPR,
                            _NGPR,
                            _RSSEL,
                            _GPRS1,
                            _GPRS0,
                            _GPRS3,
                            _GPRS2,
                            _GPRS5,
                            _GPRS4,
                            _GPRS7,
                            _GPRS6,
                            _GPRS9,
                            _GPRS8,
                            _GPRS11,
                            _GPRS10,
                            _GPRS13,
                            _GPRS12,
                            _FOLOFF,
                            _FOLLEN,
                            _FOLTHRES,
                            _FOLMODEA,
                            _FOLMODEPT,
                            _FOLCHAN,
                            _FOLREF,
                            _FOLNEGOFF,
                            _ENCMODE,
                            _ENCSLSTART,
                            _ENCCLRCNT,
                            _ENCREAD,
                            _ENCDIR,
                            _ENCDIRPOL,
                            _ENCTRIGEN,
                            _ENCZEROEDGE,
                            _ENCZEROCE,
                            _ENCICR,
                            _ENCPOWEROK,
                            _ENCCWMODE,
                            _ENCSELECT,
                            _ENCSDMODE,
                            _ENCPOWER,
                            _ENCINC,
                            _ENCLLP,
                            _ENCULP,
                            _ENCCP,
                            _ENCTRIGCOUNT,
                            _ENCHIDIR,
                            _ENCLOWDIR,
                            _ENCDATA,
                            _DATA,
                            _TRIGCNT,
                            _TIMER,
                            _FPGAVERSION,

                            _MAXDMATFERCNT,
                            _TRANSFERCNT,
                            _ACR,
                            _LED1,
                            _LED0,
                            _PPPRE,
                            _GENCLR,
                            _DMAABORT,
                            _AENABLE,
                            _UEEPROMWP,
                            _PCIBUSSPEED,

                            _AMR,
                            _AOFOVERFLOW,
                            _AOFEMPTY,
                            _ACS,
                            _ADDIRECT,
                            _PRETRIGGER,
                            _FPOSTDELAY,
                            _CPOSTDELAY,
                            _CACQLEN,
                            _ACQLEN,
                            _NUMWF,
                            _ATC,
                            _SWTRIG,
                            _TRIGPOL,
                            _TRIGSRC,
                            _BNCCON,
                            _BNCTERM,
                            _BNCOUTEN,
                            _BNCOUT,
                            _BNCPOL,
                            _BNCSRC,
                            _SMCCON,
                            _DACHACK,
                            _DACBUSY,
                            _DACSEL1,
                            _SMCOUT,
                            _SMCPOL,
                            _SMCSRC,
                            _SAMPLERATE,
                            _DACDATA,
                            _ADCBUSY,
                            _DACSEL2,
                            _ADCREADY,
                            _ADCDATA,
                            _ADCSEL,
                            _MTHOLDOFF,
                            _MTCNT,
                            _INTCNT,
                            _INTFLAG,
                            _INTPENDING,
                            _INTENABLE,
                            _I2CCMD,
                            _I2CDATA,
                            _TCRLE1E,
                            _TCRLE2E,
                            _TCRPOL,
                            _TCRSRC,
                            _TLE1AMASK,
                            _TLE1APOL,
                            _TLE1BMASK,
                            _TLE1BPOL,
                            _TLE1CMASK,
                            _TLE1CPOL,
                            _TLE1DMASK,
                            _TLE1DPOL,
                            _TLE2AMASK,
                            _TLE2APOL,
                            _TLE2BMASK,
                            _TLE2BPOL,
                            _TLE2CMASK,
                            _TLE2CPOL,
                            _TLE2DMASK,
                            _TLE2DPOL,
                            _ETSRATE,
                            _ETSINC,
                            _ETSDELAY,
                            _PCBREV,
                            _AINRANGE,
                            _ADCCOUPLE,
                            _A50TERM,
                            _AADSRC,
                            _BINRANGE,
                            _BDCCOUPLE,
                            _B50TERM,
                            _BADSRC,
                            _CDCCOUPLE,
                            _C50TERM,
                            _CADSRC,
                            _DDCCOUPLE,
                            _D50TERM,
                            _DADSRC,
                            _CCR,
                            _PLLSTATUS,
                            _PLLCILE,
                            _PLLSD,
                            _PLLSC,
                            _ADIMODE,
                            _CMS,

                            _TGCRESET,
                            _TGCENABLE,
                            _TGCFOLLOW,
                            _TGCTHRES,
                            _TGCAPH,
                            _TGCAPTW,
                            _TGCAPLEN,
                            _TGCAPADDR,
                            _TGCAPGAIN,
                            _TGCGAINA,
                            _TGCGAINB,
                            _TGCGAINC,
                            _TGCGAIND,

                            _DDCAAR,
                            _DDCWDH,
                            _DDCRDH,
                            _DDCC0,
                            _DDCC1,
                            _DDCC2,
                            _DDCC3,

                            _FCC,
                            _FCCDONE,
                            _FCCSTATUS,
                            _FCCREADY,
                            _FCCCONF,
                            _FCCDATA;

        /// <summary>
        /// I2C interface object.  Issue commands to the External I2C Buss through this object.
        /// </summary>
        public II2C i2c;

        /// <summary>
        /// Reg Interface of the Internal DAC.
        /// </summary>
        public IRegDAC RegDac1;
        /// <summary>
        /// Reg Interface of the External DAC (first connector)
        /// </summary>
        public IRegDAC RegDac2;
        /// <summary>
        /// Reg Interface of the External DAC (second connector)
        /// </summary>
        public IRegDAC RegDac3;

        #region Device Status Registers
        /// <summary>
        /// Master Control Register read/write controls the DMA engines
        /// </summary>
        public byte MCR
        {
            get
            {
                return (byte)_MCR.Get();
            }
            set
            {
                _MCR.Set(value);
            }
        }
        /// <summary>
        /// Interrupt Mode Register.  Select what causes an Interrupt.  Different settings can be made for AGateA, AGate A & BGate B and the Watchdog Timer
        /// </summary>
        public byte INTPMODE 
        {
            get 
            {
                return (byte)_INTPMODE.Get(); 
            }
            set 
            {
                _INTPMODE.Set((uint)value);
            } 
        }
        /// <summary>
        /// FIFO Clear Register.  Write to this register to clear the data from the specified FIFO and set a interrupt if its enabled
        /// </summary>
        public byte FIFOCLR 
        {
            get { return (byte)_FIFOCLR.Get(); } 
            set { _FIFOCLR.Set((uint)value); } 
        }

        /// <summary>
        /// Gating Enable Register.  Enables the Gating Circuitry for each gate
        /// </summary>
        public byte GENABLE 
        {
            get { return (byte)_GENABLE.Get(); } 
            set { _GENABLE.Set((uint)value); } 
        }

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
        
        /// <summary>
        /// FIFO Empty Flag Register.  Indicates if the currently selected Data FIFO is empty.
        /// </summary>
        public byte FEMPTY 
        {
            get { return (byte)_FEMPTY.Get(); } 
        }

        /// <summary>
        /// FIFO Almost Empty Flag Register.  Indicates if the currently selected Data FIFO is almost empty.
        /// </summary>
        public byte FAEMPTY 
        {
            get { return (byte)_FAEMPTY.Get(); } 
        }
        /// <summary>
        /// FIFO Overrun Flag Register.  Indicates if an Overrun has Occurred.  Write to the Register to clear the Overrun Flag.
        /// </summary>
        public byte FOVERRUN 
        {
            get { return (byte)_FOVERRUN.Get(); } 
            set { _FOVERRUN.Set((uint)value); } 
        }

        /// <summary>
        /// Output FIFO Empty Flag Register.  Indicates if the Output FIFO is empty.
        /// </summary>
        public byte OFEMPTY 
        {
            get { return (byte)_OFEMPTY.Get(); } 
        }

        /// <summary>
        /// Output FIFO Full Flag Register.  Indicates if the Output FIFO is full.
        /// </summary>
        public byte OFFULL 
        {
            get { return (byte)_OFFULL.Get(); } 
        }
        /// <summary>
        /// Peak Detect Enable Register.
        /// </summary>
        public byte PDENABLE 
        { 
            get { return (byte)_PDENABLE.Get(); }
            set { _PDENABLE.Set((uint)value); } 
        }
        /// <summary>
        /// Peak Detect Clear Address Register.  When the register bit is set all peaks are cleared at the next ACS.
        /// </summary>
        public byte PDADDCLR 
        { 
            get { return (byte)_PDADDCLR.Get(); }
            set { _PDADDCLR.Set((uint)value); }
        }

        public ushort PDTHRES 
        {
            get { return (ushort)_PDTHRES.Get(); } 
            set { _PDTHRES.Set((uint)value); } 
        }

        public byte PDMODEEN 
        {
            get { return (byte)_PDMODEEN.Get(); } 
            set { _PDMODEEN.Set((uint)value); } 
        }

        public byte PDMODEABS 
        {
            get { return (byte)_PDMODEABS.Get(); } 
            set { _PDMODEABS.Set((uint)value); } 
        }

        public byte PDCHAN 
        {
            get { return (byte)_PDCHAN.Get(); } 
            set { _PDCHAN.Set((uint)value); } 
        }

        public byte PDTRANS 
        {
            get { return (byte)_PDTRANS.Get(); } 
            set { _PDTRANS.Set((uint)value); } 
        }

        public byte PDGATENUM 
        {
            get { return (byte)_PDGATENUM.Get(); } 
            set { _PDGATENUM.Set((uint)value); } 
        }

        public byte NSPR 
        {
            get { return (byte)_NSPR.Get(); }
        }

        public byte NGPR 
        {
            get { return (byte)_NGPR.Get(); }
        }

        #endregion

        #region Gain and Reference Settings
        /// <summary>
        /// The 8 bit value for Side A Reference 1 and 2
        /// </summary>
        public byte GPRS0 
        { 
            get { return (byte)_GPRS0.Get(); } 
            set { _GPRS0.Set((uint)value); } 
        }
        /// <summary>
        /// The 8 bit value for Side A Reference 3 and 4
        /// </summary>
        public byte GPRS1 
        { 
            get { return (byte)_GPRS1.Get(); } 
            set { _GPRS1.Set((uint)value); } 
        }
        /// <summary>
        /// The 8 bit value for Side B Reference 1 and 2
        /// </summary>
        public byte GPRS2 
        { 
            get { return (byte)_GPRS2.Get(); } 
            set { _GPRS2.Set((uint)value); } 
        }
        /// <summary>
        /// The 8 bit value for Side B Reference 3 and 4
        /// </summary>
        public byte GPRS3 
        { 
            get { return (byte)_GPRS3.Get(); } 
            set { _GPRS3.Set((uint)value); } 
        }
        /// <summary>
        /// The 8 bit value for Side C Reference 1 and 2
        /// </summary>
        public byte GPRS4 
        { 
            get { return (byte)_GPRS4.Get(); } 
            set { _GPRS4.Set((uint)value);} 
        }
        /// <summary>
        /// The 8 bit value for Side C Reference 3 and 4
        /// </summary>
        public byte GPRS5 
        { 
            get { return (byte)_GPRS5.Get(); } 
            set { _GPRS5.Set( (uint) value); } 
        }
        /// <summary>
        /// The 8 bit value for Side D Reference 1 and 2
        /// </summary>
        public byte GPRS6 
        { 
            get 
            { 
                _RSSEL.Set((uint) 7 );
                return (byte)_GPRS6.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint) 7 );
                _GPRS6.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side D Reference 3 and 4
        /// </summary>
        public byte GPRS7 
        { 
            get 
            {
                _RSSEL.Set((uint)7);
                return (byte)_GPRS7.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint)7);
                _GPRS7.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side G Reference 1 and 2
        /// </summary>
        public byte GPRS8 
        { 
            get 
            {
                _RSSEL.Set((uint)7);
                return (byte)_GPRS8.Get(); 
            } 
            set
            {
                _RSSEL.Set((uint)7);
                _GPRS8.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side G Reference 3 and 4
        /// </summary>
        public byte GPRS9 
        { 
            get 
            { 
                _RSSEL.Set((uint) 7 );
                return (byte)_GPRS9.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint) 7);
                _GPRS9.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side H Reference 1 and 2
        /// </summary>
        public byte GPRS10 
        { 
            get 
            { 
                _RSSEL.Set((uint) 7 );
                return (byte)_GPRS10.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint) 7 );
                _GPRS10.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side H Reference 3 and 4
        /// </summary>
        public byte GPRS11 
        { 
            get 
            {
                _RSSEL.Set((uint)7);
                return (byte)_GPRS11.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint)7);
                _GPRS11.Set((uint)value); 
            }
        }
        /// <summary>
        /// The 8 bit value for Side I Reference 1 and 2
        /// </summary>
        public byte GPRS12 
        { 
            get 
            {
                _RSSEL.Set((uint)7);
                return (byte)_GPRS12.Get(); 
            } 
            set 
            {
                _RSSEL.Set((uint)7);
                _GPRS12.Set((uint)value); 
            } 
        }
        /// <summary>
        /// The 8 bit value for Side I Reference 3 and 4
        /// </summary>
        public byte GPRS13
        { 
            get 
            { 
                _RSSEL.Set((uint) 7 ); 
                return (byte)_GPRS13.Get(); 
            } 
            set 
            { 
                _RSSEL.Set((uint) 7 ); 
                _GPRS13.Set((uint)value); 
            } 
        }
        /// <summary>
        /// Set the Value of a GPR Register.
        /// </summary>
        /// <param name="num">Register Number</param>
        /// <param name="val">Reference Value</param>
        public void SetReference(int num, byte val)
        {
            switch (num)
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
                case 6:
                    GPRS6 = val;
                    break;
                case 7:
                    GPRS7 = val;
                    break;
                case 8:
                    GPRS8 = val;
                    break;
                case 9:
                    GPRS9 = val;
                    break;
                case 10:
                    GPRS10 = val;
                    break;
                case 11:
                    GPRS11 = val;
                    break;
                case 12:
                    GPRS12 = val;
                    break;
                case 13:
                    GPRS13 = val;
                    break;
            }
        }

        #endregion

        #region Advanced Gating Settings
        /// <summary>
        /// Side A Advanced Gate Offset
        /// </summary>
        public uint FOL1OFF 
        {
            get 
            { 
                _RSSEL.Set((uint)0);
                return _FOLOFF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLOFF.Set(value);
            }
        }
        /// <summary>
        /// Side A Advanced Gate Length
        /// </summary>
        public uint FOL1LEN 
        { 
            get 
            {
                _RSSEL.Set((uint)0);
                return _FOLLEN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLLEN.Set(value);
            }
        }
        /// <summary>
        /// Side A Advanced Gate Trigger Detection Threshold
        /// </summary>
        public ushort FOL1THRES 
        { 
            get 
            {
                _RSSEL.Set((uint)0);
                return (ushort)_FOLTHRES.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLTHRES.Set(value);
            }
        }
        /// <summary>
        /// Side A Advanced Gate Mode Register A Settings.
        /// </summary>
        public byte FOL1MODEA 
        {
            get 
            {
                _RSSEL.Set((uint)0);
                return (byte)_FOLMODEA.Get();
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLMODEA.Set((uint)value); 
            } 
        }
        /// <summary>
        /// Side A Advanced Gate Mode Register Settings for Peak or Trough triggering
        /// </summary>
        public byte FOL1MODEPT 
        { 
            get 
            {
                _RSSEL.Set( (uint) 0);
                return (byte)_FOLMODEPT.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLMODEPT.Set((uint)value); 
            } 
        }
        /// <summary>
        /// Side A Advanced Gate Channel Select
        /// </summary>
        public byte FOL1CHAN 
        { 
            get 
            { 
                _RSSEL.Set((uint)0); 
                return (byte)_FOLCHAN.Get();
            }
            set
            {
                _RSSEL.Set((uint)0);
                _FOLCHAN.Set((uint)value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Offset
        /// </summary>
        public uint FOL2OFF 
        { 
            get 
            {
                _RSSEL.Set( (uint) 1 ); 
                return _FOLOFF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLOFF.Set(value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Length
        /// </summary>
        public uint FOL2LEN 
        { 
            get 
            { 
                _RSSEL.Set( (uint) 1);
                return _FOLLEN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLLEN.Set(value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Trigger Detection Threshold
        /// </summary>
        public ushort FOL2THRES 
        { 
            get 
            {
                _RSSEL.Set( (uint) 1);
                return (ushort)_FOLTHRES.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLTHRES.Set(value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Mode Register A Settings.
        /// </summary>
        public byte FOL2MODEA 
        { 
            get 
            { 
                _RSSEL.Set( (uint) 1 );
                return (byte)_FOLMODEA.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLMODEA.Set((uint)value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Mode Register Settings for Peak or Trough triggering
        /// </summary>
        public byte FOL2MODEPT 
        { 
            get 
            {
                _RSSEL.Set( (uint) 1 );
                return (byte)_FOLMODEPT.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLMODEPT.Set((uint)value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Channel Select
        /// </summary>
        public byte FOL2CHAN 
        { 
            get 
            {
                _RSSEL.Set((uint)1);
                return (byte)_FOLCHAN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLCHAN.Set((uint)value);
            }
        }
        /// <summary>
        /// Side B Advanced Gate Reference Select
        /// </summary>
        public byte FOL2REF 
        { 
            get 
            {
                _RSSEL.Set((uint)1);
                return (byte)_FOLREF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)1);
                _FOLREF.Set((uint)value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Offset
        /// </summary>
        public uint FOL3OFF 
        { 
            get 
            {
                _RSSEL.Set( (uint) 2 );
                return _FOLOFF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLOFF.Set(value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Length
        /// </summary>
        public uint FOL3LEN 
        { 
            get 
            {
                _RSSEL.Set( (uint) 2 );
                return _FOLLEN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLLEN.Set(value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Trigger Detection Threshold
        /// </summary>
        public ushort FOL3THRES 
        { 
            get 
            {
                _RSSEL.Set( (uint) 2 );
                return (ushort)_FOLTHRES.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLTHRES.Set(value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Mode Register A Settings.
        /// </summary>
        public byte FOL3MODEA 
        { 
            get 
            {
                _RSSEL.Set( (uint) 2 );
                return (byte)_FOLMODEA.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLMODEA.Set((uint)value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Mode Register Settings for Peak or Trough triggering
        /// </summary>
        public byte FOL3MODEPT 
        {
            get 
            {
                _RSSEL.Set( (uint) 2 );
                return (byte)_FOLMODEPT.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLMODEPT.Set((uint)value);
            }
        }
        /// <summary>
        /// Side C Advanced Gate Channel Select
        /// </summary>
        public byte FOL3CHAN 
        { 
            get 
            { 
                _RSSEL.Set( (uint) 2 );
                return (byte)_FOLCHAN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)2);
                _FOLCHAN.Set((uint)value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Offset
        /// </summary>
        public uint FOL4OFF 
        { 
            get 
            {
                _RSSEL.Set( (uint) 3 );
                return _FOLOFF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLOFF.Set(value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Length
        /// </summary>
        public uint FOL4LEN 
        { 
            get 
            {
                _RSSEL.Set( (uint) 3 );
                return _FOLLEN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLLEN.Set(value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Trigger Detection Threshold
        /// </summary>
        public ushort FOL4THRES 
        { 
            get 
            {
                _RSSEL.Set( (uint) 3 ); 
                return (ushort)_FOLTHRES.Get();
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLTHRES.Set(value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Mode Register A Settings.
        /// </summary>
        public byte FOL4MODEA 
        { 
            get 
            {
                _RSSEL.Set( (uint)3 ); 
                return (byte)_FOLMODEA.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLMODEA.Set((uint)value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Mode Register Settings for Peak or Trough triggering
        /// </summary>
        public byte FOL4MODEPT 
        { 
            get 
            {
                _RSSEL.Set( (uint) 3 );
                return (byte)_FOLMODEPT.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLMODEPT.Set((uint)value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Channel Select
        /// </summary>
        public byte FOL4CHAN 
        { 
            get { 
                _RSSEL.Set( (uint) 3 ); 
                return (byte)_FOLCHAN.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLCHAN.Set((uint)value);
            }
        }
        /// <summary>
        /// Side D Advanced Gate Reference Select
        /// </summary>
        public byte FOL4REF 
        { 
            get 
            {
                _RSSEL.Set( (uint) 3 );
                return (byte)_FOLREF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)3);
                _FOLREF.Set((uint)value);
            }
        }
        /// <summary>
        /// Negative Flaw Offset.  Set this value to something other than zero to detect negative flaws.
        /// </summary>
        public ushort FOLNEGOFF 
        {
            get 
            { 
                _RSSEL.Set( (uint) 6 );
                return (ushort)_FOLNEGOFF.Get(); 
            }
            set
            {
                _RSSEL.Set((uint)6);
                _FOLNEGOFF.Set(value);
            }
        }


        #endregion

        #region Encoder Registers
        /// <summary>
        /// Encoder Mode Register
        /// </summary>
        public byte ENCMODE 
        { 
            get { return (byte)_ENCMODE.Get(); } 
            set { _ENCMODE.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Start Stop Encoder.
        /// </summary>
        public byte ENCSLSTART 
        {
            set { _ENCSLSTART.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Counter Clear.  Write any data value to this register to start or stop the encoder, depending on the value of the ENCSLSTART Register.
        /// </summary>
        public byte ENCCLRCNT 
        {
            set { _ENCCLRCNT.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Direction.  Returns currently Direction.  No effect when writen to.
        /// </summary>
        public byte ENCDIR 
        { 
            get { return (byte)_ENCDIR.Get(); } 
            set { _ENCDIR.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Direction Polarity
        /// </summary>
        public byte ENCDIRPOL 
        { 
            get { return (byte)_ENCDIRPOL.Get(); } 
            set { _ENCDIRPOL.Set((uint)value); }
        }
        /// <summary>
        /// Enable Trigger Counter on Encoder Direction.
        /// </summary>
        public byte ENCTRIGEN 
        { 
            get { return (byte)_ENCTRIGEN.Get(); } 
            set { _ENCTRIGEN.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Zero Detection Edge.  AL4108/RevA does not support this setting.  Defaults to zero (rising Edge)
        /// </summary>
        public byte ENCZEROEDGE 
        {
            get { return (byte)_ENCZEROEDGE.Get(); } 
            set { _ENCZEROEDGE.Set((uint)value); } 
        }
        /// <summary>
        /// Enable or Disable encoder Clock Enable.  AL4108/RevA does not support this feature.
        /// </summary>
        public byte ENCZEROCE 
        { 
            get { return (byte)_ENCZEROCE.Get(); } 
            set { _ENCZEROCE.Set((uint)value); } 
        }
        /// <summary>
        /// Enable or Disable Interrupt Clear on Direction Reversal.
        /// </summary>
        public byte ENCICR 
        { 
            get { return (byte)_ENCICR.Get(); } 
            set { _ENCICR.Set((uint)value); } 
        }
        /// <summary>
        /// ENCODER Roboclear Status Flag.
        /// </summary>
        public byte ENCPOWEROK 
        { 
            get { return (byte)_ENCPOWEROK.Get(); } 
        }
        /// <summary>
        /// Encoder Counter Width.
        /// </summary>
        public byte ENCCWMODE 
        { 
            get { return (byte)_ENCCWMODE.Get(); } 
            set { _ENCCWMODE.Set((uint)value); }
        }
        /// <summary>
        /// Encoder Select.  Encoder Type Selection
        /// </summary>
        public byte ENCSELECT 
        { 
            get { return (byte)_ENCSELECT.Get(); } 
            set { _ENCSELECT.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder.  Encoder Scan Direction.
        /// </summary>
        public byte ENCSDMODE 
        { 
            get { return (byte)_ENCSDMODE.Get(); } 
            set { _ENCSDMODE.Set((uint)value); }
        }
        /// <summary>
        /// Encoder Power Control
        /// </summary>
        public byte ENCPOWER 
        { 
            get { return (byte)_ENCPOWER.Get(); }
            set { _ENCPOWER.Set((uint)value); }
        }
        /// <summary>
        /// Encoder Increment Number
        /// </summary>
        public ushort ENCINC 
        { 
            get { return (ushort)_ENCINC.Get(); } 
            set { _ENCINC.Set((uint)value); } 
        }
        /// <summary>
        /// Low Encoder Position Limit.  When the encoder has reached this position the light will turn off.
        /// </summary>
        public uint ENCLLP 
        { 
            get { return _ENCLLP.Get(); } 
            set { _ENCLLP.Set(value); } 
        }
        /// <summary>
        /// High Encoder Position Limit.  When the cursor reaches this limit the light will turn on.
        /// </summary>
        public uint ENCULP 
        { 
            get { return _ENCULP.Get(); } 
            set { _ENCULP.Set(value); } 
        }
        /// <summary>
        /// Encoder Current Position.  Returns the current position of the encoder.  Write to this register zero in order to zero the encoder position.
        /// </summary>
        public uint ENCCP 
        { 
            get 
            { 
                _ENCREAD.Set((uint)1);
                return _ENCCP.Get(); 
            }
            set 
            {
                if( value == 0) _ENCCLRCNT.Set( 1 );
                else throw new exFPGARegister( "Encoder Current Position Register can only be set to zero" );
            }
        }
        /// <summary>
        /// Encoder Trigger counter.
        /// </summary>
        public ushort ENCTRIGCOUNT 
        { 
            get
            {
                _ENCREAD.Set((uint) 1);
                return (ushort)_ENCTRIGCOUNT.Get(); 
            }
        }
        /// <summary>
        /// Encoder High Position Direction.  Returns the direction the encoder was going when the cursor moved above the Upper Limit.
        /// </summary>
        public byte ENCHIDIR 
        { 
            get { return (byte)_ENCHIDIR.Get(); } 
            set { _ENCHIDIR.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Low Position Direction.  Returns the direction the encoder was going when the cursor moved below the Lower Limit.
        /// </summary>
        public byte ENCLOWDIR 
        { 
            get { return (byte)_ENCLOWDIR.Get(); } 
            set { _ENCLOWDIR.Set((uint)value); } 
        }
        /// <summary>
        /// Encoder Data Values.  Can only be used if ENCMODE is set to host control.
        /// </summary>
        public ushort ENCDATA 
        { 
            get { return (ushort)_ENCDATA.Get(); } 
            set { _ENCDATA.Set((uint)value); } 
        }
        #endregion
        #region Acquisition Registers
        #region Register Not Set.
        /// <summary>
        /// Maximum Number of PCI Long Transfers Allowed for a DMA Transfer.
        /// </summary>
        public int MAXDMATFERCNT 
        {
            get { return (int)_MAXDMATFERCNT.Get(); }
            set { _MAXDMATFERCNT.Set((uint) value); }
        }
        /// <summary>
        /// Transfer Count is sets the number of DMA Data Transfers completed since the last clearing of the Transfer Count Register.
        /// </summary>
        public uint TRANSFERCNT 
        { 
            get { return _TRANSFERCNT.Get(); } 
            set 
            {
                if( value == 0 ) _TRANSFERCNT.Set(0);
                else throw new exFPGARegister( "Transfer Count Register can only be set to zero" ); 
            } 
        }
        #endregion
        /// <summary>
        /// Acquisition Configuration Register (ACR).  Used in Bursting mode.
        /// </summary>
        public byte ACR 
        { 
            get { return (byte)_ACR.Get(); }
            set { _ACR.Set((uint)value); }
        }
        /// <summary>
        /// LED Overrride Setting.  Overrides the LED0 setting to turn the LED on.  no function if overruled by LED1
        /// </summary>
        public byte LED1 
        { 
            get { return (byte)_LED1.Get(); }
            set { _LED1.Set((uint)value); } 
        }
        /// <summary>
        /// LED Overrride Setting.  Overrides the LED1 setting to turn the LED off
        /// </summary>
        public byte LED0 
        { 
            get { return (byte)_LED0.Get(); } 
            set { _LED0.Set((uint)value); } 
        }
        /// <summary>
        /// Setting this register to one, inhibits the card from returning any post triggered data after the acquisition is triggered.
        /// </summary>
        public byte PPPRE 
        { 
            get { return (byte)_PPPRE.Get(); } 
            set { _PPPRE.Set((uint)value); } 
        }
        /// <summary>
        /// Acquisition Control 2.  General Clear Enable.  Writing one to the ACS bit clears all peaks
        /// </summary>
        public byte GENCLR 
        { 
            get { return (byte)_GENCLR.Get(); } 
            set { _GENCLR.Set( (uint) value); } 
        }
        /// <summary>
        /// AqAcquisition Control 2.  Writing one to the ACS bit results in a DMA termination. A DMA stop is required to complete an aborted acquisition. 
        /// </summary>
        public byte DMAABORT 
        { 
            get { return (byte)_DMAABORT.Get(); } 
            set { _DMAABORT.Set((uint)value); } 
        }
        /// <summary>
        /// Acquisition Control 2.  Aqusition Trigger Enable.  Disables Acquisition Trigger if zero.  Doesn't hurt to leave this register always enabled.
        /// </summary>
        public byte AENABLE 
        { 
            get { return (byte)_AENABLE.Get(); }
            set { _AENABLE.Set((uint)value); } 
        }
        /// <summary>
        /// AEEPROM Write-Protect Register. Serial EEPROM Write Enable. 
        /// </summary>
        public byte UEEPROMWP 
        {
            get { return (byte)_UEEPROMWP.Get(); }
            set { _UEEPROMWP.Set((uint)value); }
        }
        /// <summary>
        /// 1= PCI 66 Mhz board, 0= PCI 33.
        /// </summary>
        public byte PCIBUSSPEED 
        { 
            get { return (byte)_PCIBUSSPEED.Get(); }
        }
        /// <summary>
        /// Acquisition Mode Register. Resets acquisition address to zero
        /// </summary>
        public byte AMR 
        { 
            get { return (byte)_AMR.Get(); } 
            set { _AMR.Set((uint)value); } 
        }
        /// <summary>
        /// Acquisition Mode Register.  Returns the status of the Acquisition Overflow
        /// </summary>
        public byte AOFOVERFLOW 
        { 
            get { return (byte)_AOFOVERFLOW.Get(); } 
            set { _AOFOVERFLOW.Set((uint)value); } 
        }
        /// <summary>
        /// Returns the status of the ACQ Queue. 
        /// </summary>
        public byte AOFEMPTY 
        { 
            get { return (byte)_AOFEMPTY.Get(); } 
        }
        /// <summary>
        /// Acquisition Mode Register 2.  Indicates current Acquisition Mode Selected
        /// </summary>
        public byte ACS 
        { 
            get { return (byte)_ACS.Get(); } 
        }
        /// <summary>
        /// Acquisition Mode Registe 2.  1 Direct, 0 Burst
        /// </summary>
        public byte ADDIRECT 
        { 
            get { return (byte)_ADDIRECT.Get(); } 
            set { _ADDIRECT.Set((uint)value); } 
        }
        /// <summary>
        /// Acquisition Mode Register 2.  1=Old Trigger Mode Normal, 0 = Old Trigger Mode Delayed
        /// </summary>
        public byte PRETRIGGER 
        { 
            get { return (byte)_PRETRIGGER.Get(); } 
            set { _PRETRIGGER.Set((uint)value); } 
        }
        /// <summary>
        /// Acquisition Post-Data Delay and Burst Size Register.  This register sets up the Post Length for a Direct Acquisition and the Burst Size
        /// </summary>
        public ushort FPOSTDELAY 
        { 
            get { return (ushort)_FPOSTDELAY.Get(); } 
            set { _FPOSTDELAY.Set((uint)value); }
        }
        /// <summary>
        /// Acquisition Channel Post Delay Register.   This register is used only for old trigger modes.
        /// </summary>
        public uint CPOSTDELAY 
        { 
            get { return _CPOSTDELAY.Get(); } 
            set { _CPOSTDELAY.Set(value); } 
        }
        /// <summary>
        /// Channel Acquisition Length is the number of wordframes that will be acquired following each waveframe trigger.  Unused in Burst and Direct Acquisitions modes.
        /// </summary>
        public uint CACQLEN 
        { 
            get { return _CACQLEN.Get(); }
            set { _CACQLEN.Set(value); }
        }
        /// <summary>
        /// Acquisiton Length Register is the number of wordframes that will be acquired in a direct acquisition following a waveframe trigger.
        /// OR
        /// is the total number of wordframes cached before a burst is sent to the host.
        /// </summary>
        public uint ACQLEN 
        { 
            get { return _ACQLEN.Get(); }
            set { _ACQLEN.Set( value ); }
        }
        /// <summary>
        /// Indicates the total number of wordframes stored in memory or the number and size of bursts to be stored.
        /// </summary>
        public uint NUMWF 
        { 
            get { return _NUMWF.Get(); }
            set { _NUMWF.Set(value); }
        }
        /// <summary>
        /// Addition Trigger Counter.  Returns a count of the total number of additional triggers received since reset.  Contains the count as seen by the "Effective External Trigger"
        /// </summary>
        public byte ATC
        { 
            get { return (byte)_ATC.Get(); }
            set { _ATC.Set((uint)value); }
        }
        /// <summary>
        /// Additional Trigger Control.  Rising Edge Triggers for Additional Triggers
        /// </summary>
        public byte SWTRIG 
        {
            get { return (byte)_SWTRIG.Get(); } 
            set { _SWTRIG.Set((uint)value); }
        }
        /// <summary>
        /// Additional Trigger Polarity.  Sets the Trigger Polarity to Rising Edge if zero.
        /// </summary>
        public byte TRIGPOL 
        { 
            get { return (byte)_TRIGPOL.Get(); } 
            set { _TRIGPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Additional Trigger Source.  Sets the source of Additional Triggers
        /// </summary>
        public byte TRIGSRC 
        { 
            get { return (byte)_TRIGSRC.Get(); } 
            set { _TRIGSRC.Set((uint)value); } 
        }
        /// <summary>
        /// Trigger Input Control Register.  Controls the lower Section of the Trigger Connector (J1)
        /// </summary>
        public byte BNCCON 
        { 
            get { return (byte)_BNCCON.Get(); } 
            set { _BNCCON.Set((uint)value); } 
        }
        /// <summary>
        /// Trigger Terminatino Option if BNCCON is zero.  Turn 50 ohm termination on or off.
        /// </summary>
        public byte BNCTERM 
        { 
            get { return (byte)_BNCTERM.Get(); } 
            set { _BNCTERM.Set((uint)value);} 
        }
        /// <summary>
        /// Trigger Input TTL Output Enable if BNCCON is 1
        /// </summary>
        public byte BNCOUTEN 
        { 
            get { return (byte)_BNCOUTEN.Get(); }
            set { _BNCOUTEN.Set((uint)value); }
        }
        /// <summary>
        /// Trigger Input TTL Output Select if BNCCON is 1
        /// </summary>
        public byte BNCOUT 
        { 
            get { return (byte)_BNCOUT.Get(); } 
            set { _BNCOUT.Set((uint)value); } 
        }
        /// <summary>
        /// Trigger Input TTL Output Polarity Select if BNCCON is 1.  Rising Edge if zero.
        /// </summary>
        public byte BNCPOL 
        { 
            get { return (byte)_BNCPOL.Get(); }
            set { _BNCPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Trigger Input TTL OutputSource Select if BNCCON is 1
        /// </summary>
        public byte BNCSRC 
        { 
            get { return (byte)_BNCSRC.Get(); } 
            set { _BNCSRC.Set((uint)value); } 
        }
        /// <summary>
        /// SMCCON Register.  Controls the upper bank of the multifunction input port
        /// </summary>
        public byte SMCCON 
        { 
            get { return (byte)_SMCCON.Get(); }
            set { _SMCCON.Set((uint)value); }
        }
        /// <summary>
        /// Hold Acknowledge for External DACs
        /// </summary>
        public byte DACHACK 
        { 
            get { return (byte)_DACHACK.Get(); } 
            set { _DACHACK.Set((uint)value); } 
        }
        /// <summary>
        /// Busy Flag for External DACs
        /// </summary>
        public byte DACBUSY 
        { 
            get { return (byte)_DACBUSY.Get(); } 
            set { _DACBUSY.Set((uint)value); } 
        }
        /// <summary>
        /// External DAC Select Bit 1
        /// </summary>
        public byte DACSEL1 
        { 
            get { return (byte)_DACSEL1.Get(); }
            set { _DACSEL1.Set((uint)value); }
        }
        /// <summary>
        /// External DAC Select Bit 2
        /// </summary>
        public byte DACSEL2 
        { 
            get { return (byte)_DACSEL2.Get(); } 
            set { _DACSEL2.Set((uint)value); } 
        }
        /// <summary>
        /// Multifunciton Input Output One control
        /// </summary>
        public byte SMCOUT 
        { 
            get { return (byte)_SMCOUT.Get(); } 
            set { _SMCOUT.Set((uint)value); }
        }
        /// <summary>
        /// Multifunction Input Output Polarity control.  Zero sets Rising Edge Polarity
        /// </summary>
        public byte SMCPOL 
        { 
            get { return (byte)_SMCPOL.Get(); } 
            set { _SMCPOL.Set((uint)value); }
        }
        /// <summary>
        /// Multifunction Input Control Select
        /// </summary>
        public byte SMCSRC 
        { 
            get { return (byte)_SMCSRC.Get(); }
            set { _SMCSRC.Set((uint)value); }
        }
        /// <summary>
        /// Sample Rate Control Register
        /// </summary>
        public byte SAMPLERATE 
        { 
            get { return (byte)_SAMPLERATE.Get(); }
            set { _SAMPLERATE.Set((uint)value); }
        }
        /// <summary>
        /// DAC Control Register for both Internal and External DAC Channels
        /// </summary>
        public ushort DACDATA 
        { 
            get { return (ushort)_DACDATA.Get(); }
            set { _DACDATA.Set((uint)value); }
        }
        /// <summary>
        /// Indicates if the AL4108 is Busy.
        /// </summary>
        public byte ADCBUSY 
        { 
            get { return (byte)_ADCBUSY.Get(); } 
        }
        /// <summary>
        /// Indicates if the External DACs are Ready
        /// </summary>
        public byte ADCREADY 
        { 
            get { return (byte)_ADCREADY.Get(); }
        }
        /// <summary>
        /// Test DAC Data Register
        /// </summary>
        public int ADCDATA 
        { 
            get 
            {     
                int a = (int)_ADCDATA.Get();
                return -1 * (a - 2048);
            }
        }
        /// <summary>
        /// Test DAC Channel Selection
        /// </summary>
        public byte ADCSEL
        { 
            get { return (byte)_ADCSEL.Get(); }
            set { _ADCSEL.Set((uint)value); } 
        }
        /// <summary>
        /// Multi-Trigger Holdoff Register
        /// </summary>
        public uint MTHOLDOFF 
        { 
            get { return _MTHOLDOFF.Get(); }
            set { _MTHOLDOFF.Set((uint)value); }
        }
        /// <summary>
        /// Multi-Trigger Holdoff Count Register
        /// </summary>
        public byte MTCNT 
        { 
            get { return (byte)_MTCNT.Get(); }
            set { _MTCNT.Set((uint)value); }
        }
        /// <summary>
        /// Internal Counter Register
        /// </summary>
        public ushort INTCNT 
        { 
            get { return (ushort)_INTCNT.Get(); } 
            set { _INTCNT.Set((uint)value); } 
        }
        #endregion
        #region Interrupt Registeres
        /// <summary>
        /// Interrupt Flag Register ( Bit mapped)
        /// </summary>
        public byte INTPENDING 
        { 
            get { return (byte)_INTPENDING.Get(); }
            set { _INTPENDING.Set((uint)value); }
        }
        /// <summary>
        /// Interrupt Enable Register ( Bit Mapped )
        /// </summary>
        public byte INTENABLE 
        { 
            get { return (byte)_INTENABLE.Get(); } 
            set { _INTENABLE.Set((uint)value); } 
        }
        #endregion
        #region IIC Registers
        /// <summary>
        /// Interface for the internal IIC Buss
        /// </summary>
        public byte I2CCMD 
        { 
            get { return (byte)_I2CCMD.Get(); }
            set { _I2CCMD.Set((uint)value); } 
        }
        /// <summary>
        /// Data register for the internal IIC Buss
        /// </summary>
        public byte I2CDATA
        {
            get { return (byte)_I2CDATA.Get(); } 
            set { _I2CDATA.Set((uint)value); } 
        }



        #endregion


        #region Timebase/Sampling Registers
        /// <summary>
        /// Tracking Clock for TLE2
        /// </summary>
        public byte TCRLE1E 
        { 
            get { return (byte)_TCRLE1E.Get(); }
            set { _TCRLE1E.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking Clock Polarity for TLE2
        /// </summary>
        public byte TCRLE2E 
        { 
            get { return (byte)_TCRLE2E.Get(); } 
            set { _TCRLE2E.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking Clock Polarity
        /// </summary>
        public byte TCRPOL 
        { 
            get { return (byte)_TCRPOL.Get(); }
            set { _TCRPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking Clock Source.
        /// </summary>
        public byte TCRSRC 
        { 
            get { return (byte)_TCRSRC.Get(); } 
            set { _TCRSRC.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1A Mask
        /// </summary>
        public byte TLE1AMASK 
        { 
            get { return (byte)_TLE1AMASK.Get(); } 
            set { _TLE1AMASK.Set((uint)value);}
        }
        /// <summary>
        /// Tracking LE1A Polarity
        /// </summary>
        public byte TLE1APOL 
        { 
            get { return (byte)_TLE1APOL.Get(); }
            set { _TLE1APOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1B Mask
        /// </summary>
        public byte TLE1BMASK
        { 
            get { return (byte)_TLE1BMASK.Get(); } 
            set { _TLE1BMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1B Polarity
        /// </summary>
        public byte TLE1BPOL 
        { 
            get { return (byte)_TLE1BPOL.Get(); } 
            set { _TLE1BPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1C Mask
        /// </summary>
        public byte TLE1CMASK 
        { 
            get { return (byte)_TLE1CMASK.Get(); } 
            set { _TLE1CMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1C Polarity
        /// </summary>
        public byte TLE1CPOL 
        { 
             get { return (byte)_TLE1CPOL.Get(); } 
            set { _TLE1CPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1D Mask
        /// </summary>
        public byte TLE1DMASK 
        { 
            get { return (byte)_TLE1DMASK.Get(); } 
            set { _TLE1DMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE1D Polarity.
        /// </summary>
        public byte TLE1DPOL 
        { 
            get { return (byte)_TLE1DPOL.Get(); } 
            set { _TLE1DPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2A Mask
        /// </summary>
        public byte TLE2AMASK 
        { 
            get { return (byte)_TLE2AMASK.Get(); } 
            set { _TLE2AMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2A Polarity
        /// </summary>
        public byte TLE2APOL 
        { 
            get { return (byte)_TLE2APOL.Get(); }
            set { _TLE2APOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2B Mask
        /// </summary>
        public byte TLE2BMASK 
        {
            get { return (byte)_TLE2BMASK.Get(); }
            set { _TLE2BMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2B Polarity
        /// </summary>
        public byte TLE2BPOL 
        { 
            get { return (byte)_TLE2BPOL.Get(); }
            set { _TLE2BPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2C Mask
        /// </summary>
        public byte TLE2CMASK 
        { 
            get { return (byte)_TLE2CMASK.Get(); }
            set { _TLE2CMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2C polarity.
        /// </summary>
        public byte TLE2CPOL 
        { 
            get { return (byte)_TLE2CPOL.Get(); } 
            set { _TLE2CPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2D Mask
        /// </summary>
        public byte TLE2DMASK 
        { 
            get { return (byte)_TLE2DMASK.Get(); } 
            set { _TLE2DMASK.Set((uint)value); } 
        }
        /// <summary>
        /// Tracking LE2D Polarity
        /// </summary>
        public byte TLE2DPOL 
        { 
            get { return (byte)_TLE2DPOL.Get(); } 
            set { _TLE2DPOL.Set((uint)value); } 
        }
        /// <summary>
        /// Equivalent Time Sampling Sample Rate
        /// </summary>
        public byte ETSRATE 
        { 
            get { return (byte)_ETSRATE.Get(); } 
            set { _ETSRATE.Set((uint)value); } 
        }
        /// <summary>
        /// Equivalent Time Sampling Sample Increment.  Only if User Control is enabled.
        /// </summary>
        public byte ETSINC 
        { 
            get { return (byte)_ETSINC.Get(); }
            set { _ETSINC.Set((uint)value); } 
        }
        /// <summary>
        /// Equivalent Time Sampling Delay Time.  Only if User Control is enabled.
        /// </summary>
        public byte ETSDELAY 
        { 
            get { return (byte)_ETSDELAY.Get(); } 
            set { _ETSDELAY.Set((uint)value);} 
        }
        #endregion

        #region Analog Input Configuration Registers

        /// <summary>
        /// Printed Revision Number for the card.  0 = AL4108.
        /// </summary>
        public byte PCBREV 
        { 
            get { return (byte)_PCBREV.Get(); } 
            set { _PCBREV.Set((uint)value); } 
        }
        /// <summary>
        /// Analog Input Range Control Register
        /// </summary>
        public byte AINRANGE 
        { 
            get { return (byte)_AINRANGE.Get(); }
            set { _AINRANGE.Set((uint)value); } 
        }
        /// <summary>
        /// Analog Input DC Coupling Control
        /// </summary>
        public byte ADCCOUPLE 
        { 
            get { return (byte)_ADCCOUPLE.Get(); } 
            set { _ADCCOUPLE.Set((uint)value); }
        }
        /// <summary>
        /// Analog Input 50 ohm Termination Control
        /// </summary>
        public byte A50TERM 
        { 
            get { return (byte)_A50TERM.Get(); }
            set { _A50TERM.Set((uint)value); }
        }
        /// <summary>
        /// Analog Input Inverter Control
        /// </summary>
        public byte AADSRC 
        { 
            get { return (byte)_AADSRC.Get(); } 
            set { _AADSRC.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input Range Control Register
        /// </summary>
        public byte BINRANGE 
        { 
            get { return (byte)_BINRANGE.Get(); } 
            set { _BINRANGE.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input DC Coupling Control
        /// </summary>
        public byte BDCCOUPLE 
        { 
            get { return (byte)_BDCCOUPLE.Get(); } 
            set { _BDCCOUPLE.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input 50 ohm Termination Control
        /// </summary>
        public byte B50TERM 
        { 
            get { return (byte)_B50TERM.Get(); } 
            set { _B50TERM.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input Inverter Control
        /// </summary>
        public byte BADSRC 
        { 
            get { return (byte)_BADSRC.Get(); } 
            set { _BADSRC.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input DC Coupling Control
        /// </summary>
        public byte CDCCOUPLE 
        { 
            get { return (byte)_CDCCOUPLE.Get(); }
            set { _CDCCOUPLE.Set((uint)value); }
        }
        /// <summary>
        /// See Analog Input 50 ohm Termination Control
        /// </summary>
        public byte C50TERM 
        { 
            get { return (byte)_C50TERM.Get(); }
            set { _C50TERM.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input Inverter Control
        /// </summary>
        public byte CADSRC 
        { 
            get { return (byte)_CADSRC.Get(); } 
            set { _CADSRC.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input DC Coupling Control
        /// </summary>
        public byte DDCCOUPLE 
        { 
            get { return (byte)_DDCCOUPLE.Get(); }
            set { _DDCCOUPLE.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input 50 ohm Termination Control
        /// </summary>
        public byte D50TERM 
        { 
            get { return (byte)_D50TERM.Get(); } 
            set { _D50TERM.Set((uint)value); } 
        }
        /// <summary>
        /// See Analog Input Inverter Control
        /// </summary>
        public byte DADSRC 
        { 
            get { return (byte)_DADSRC.Get(); } 
            set { _DADSRC.Set((uint)value); } 
        }

        #endregion
        #region Clock and Channel Control Registers

        /// <summary>
        /// Clock and Channel Control Register.  Controls the secondary clock, the clock multiplier and the multiplier
        /// </summary>
        public byte CCR 
        { 
            get { return (byte)_CCR.Get(); } 
            set { _CCR.Set((uint)value); } 
        }
        /// <summary>
        /// PLL status Register.  Indicates that the PLL is synched ( 1 ) or not synched ( 0 ).
        /// </summary>
        public byte PLLSTATUS 
        { 
            get { return (byte)_PLLSTATUS.Get(); } 
        }
        /// <summary>
        /// PLL Cilie Register
        /// </summary>
        public byte PLLCILE 
        { 
            get { return (byte)_PLLCILE.Get(); } 
            set { _PLLCILE.Set((uint)value); }
        }
        /// <summary>
        /// PLL Sync Disble Register.
        /// </summary>
        public byte PLLSD 
        { 
            get { return (byte)_PLLSD.Get(); } 
            set { _PLLSD.Set((uint)value); }
        }
        /// <summary>
        /// PLL Sync Select Register.  0 = Internal, 1 = Aux Clock
        /// </summary>
        public byte PLLSC 
        { 
            get { return (byte)_PLLSC.Get(); } 
            set { _PLLSC.Set((uint)value); } 
        }
        /// <summary>
        /// ADI Mode Control Register.  0 = off, 1 60 mhz, 2 = 90 Mhz
        /// </summary>
        public byte ADIMODE 
        {
            get { return (byte)_ADIMODE.Get(); }
            set { _ADIMODE.Set((uint)value); } 
        }
        /// <summary>
        /// Channel Multiplxer Select
        /// </summary>
        public byte CMS 
        { 
            get { return (byte)_CMS.Get(); } 
            set { _CMS.Set((uint)value); } 
        }
        #endregion
        #region TGC Registers
        /// <summary>
        /// TGC Reset Register
        /// </summary>
        public byte TGCRESET 
        { 
            get { return (byte)_TGCRESET.Get(); }
            set { _TGCRESET.Set((uint)value); }
        }
        /// <summary>
        /// TGC Enable Register
        /// </summary>
        public byte TGCENABLE 
        { 
            get { return (byte)_TGCENABLE.Get(); } 
            set { _TGCENABLE.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Gateing Type.  0 = Rising Edge Order Mode, 1 = Falling Edge Order Mode, Connector is used.  0 or 1 = Gated Rising and Falling Edge TGC using all Gates.
        /// </summary>
        public byte TGCFOLLOW 
        {
            get { return (byte)_TGCFOLLOW.Get(); } 
            set { _TGCFOLLOW.Set((uint)value); } 
        }
        /// <summary>
        /// TGC "Gate Follow" Mode Threshold Range Select 0 = low range, 1 = high range
        /// </summary>
        public byte TGCTHRES 
        { 
            get { return (byte)_TGCTHRES.Get(); } 
            set { _TGCTHRES.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Gate Holdoff
        /// </summary>
        public ushort TGCAPH 
        { 
            get { return (ushort)_TGCAPH.Get(); } 
            set { _TGCAPH.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Gate Width
        /// </summary>
        public uint TGCAPTW 
        { 
            get { return _TGCAPTW.Get(); } 
            set { _TGCAPTW.Set(value); } 
        }
        /// <summary>
        /// TGC Profile Buffer Length
        /// </summary>
        public ushort TGCAPLEN 
        { 
            get { return (ushort)_TGCAPLEN.Get(); } 
            set { _TGCAPLEN.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Profile Buffer Address
        /// </summary>
        public ushort TGCAPADDR 
        { 
            get { return (ushort)_TGCAPADDR.Get(); }
            set { _TGCAPADDR.Set((uint)value); }
        }
        /// <summary>
        /// TGC Profile Buffer Gain Data
        /// </summary>
        public uint TGCAPGAIN 
        {
            get { return _TGCAPGAIN.Get(); }
            set { _TGCAPGAIN.Set((uint)value); }
        }
        /// <summary>
        /// TGC Constant Gain Register Channel A
        /// </summary>
        public byte TGCGAINA 
        { 
            get { return (byte)_TGCGAINA.Get(); } 
            set { _TGCGAINA.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Constant Gain Register Channel B
        /// </summary>
        public byte TGCGAINB 
        { 
            get { return (byte)_TGCGAINB.Get(); } 
            set { _TGCGAINB.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Constant Gain Register Channel C
        /// </summary>
        public byte TGCGAINC 
        { 
            get { return (byte)_TGCGAINC.Get(); } 
            set { _TGCGAINC.Set((uint)value); } 
        }
        /// <summary>
        /// TGC Constant Gain Register Channel D
        /// </summary>
        public byte TGCGAIND 
        { 
            get { return (byte)_TGCGAIND.Get(); } 
            set { _TGCGAIND.Set((uint)value); } 
        }
        #endregion

        #region Digital Down Converter Setting Registers
        /// <summary>
        /// DDC Address Register
        /// </summary>
        public byte DDCAAR 
        { 
            get { return (byte)_DDCAAR.Get(); } 
            set { _DDCAAR.Set((uint)value); } 
        }
        /// <summary>
        /// DDC High Order Byte Write Register
        /// </summary>
        public byte DDCWDH 
        { 
            get { return (byte)_DDCWDH.Get(); } 
            set { _DDCWDH.Set((uint)value); } 
        }
        /// <summary>
        /// DDC High Order Byte Write/Read Register
        /// </summary>
        public byte DDCRDH 
        { 
            get { return (byte)_DDCRDH.Get(); }
        }
        /// <summary>
        /// DDC Coefficient Read/Write register 0
        /// </summary>
        public ushort DDCC0 
        { 
            get { return (ushort)_DDCC0.Get(); } 
        }
        /// <summary>
        /// DDC Coefficient Read/Write register 1
        /// </summary>
        public ushort DDCC1 
        { 
            get { return (ushort)_DDCC1.Get(); } 
        }
        /// <summary>
        /// DDC Coefficient Read/Write register 2
        /// </summary>
        public ushort DDCC2 
        { 
            get { return (ushort)_DDCC2.Get(); } 
        }
        /// <summary>
        /// DDC Coefficient Read/Write register 3
        /// </summary>
        public ushort DDCC3 
        { 
            get { return (ushort)_DDCC3.Get(); } 
        }

        #endregion
        #region Miscellaneous Radioss Registers
        /// <summary>
        /// Returns the board's version
        /// </summary>
        public uint FPGAVERSION 
        { 
            get { return (uint)_FPGAVERSION.Get(); } 
        }


        /// <summary>
        /// Last DMA transfer LongWord read from memory.  Only valid if MCS = 0;
        /// </summary>
        public uint DATA 
        { 
            get { return (uint)_DATA.Get(); } 
        }

        /// <summary>
        /// Returns the low 32 bits of the Trigger Counter
        /// </summary>
        public uint TRIGCNT 
        { 
            get { return (uint)_TRIGCNT.Get(); } 
            set { _TRIGCNT.Set( (uint) 0 ); } 
        }

        /// <summary>
        /// Returns the low 32 bits of the Multi-Trigger Delay Counter
        /// </summary>
        public int TIMER 
        { 
            get { return (int)_TIMER.Get(); } 
            set { _TIMER.Set((uint)value); } 
        }
        /// <summary>
        /// ADV FPGA Control Register
        /// </summary>
        public byte FCC 
        { 
            get { return (byte)_FCC.Get(); } 
            set { _FCC.Set((uint)value); } 
        }
        /// <summary>
        /// FCC Done Register.  One if the FPGA is configure.
        /// </summary>
        public byte FCCDONE 
        { 
            get { return (byte)_FCCDONE.Get(); } 
        }
        /// <summary>
        /// FCC Status Register.  One if the FPGA Configuration CHIP is busy.
        /// </summary>
        public byte FCCSTATUS 
        { 
            get { return (byte)_FCCSTATUS.Get(); } 
        }
        /// <summary>
        /// FCC Ready Register.  One if the FCC is ready for data.  Zero if not.
        /// </summary>
        public byte FCCREADY 
        { 
            get { return (byte)_FCCREADY.Get(); } 
        }
        /// <summary>
        /// FCC configuration Register.  One resets the FPGA and starts configuration.  Zero stops configuration
        /// </summary>
        public byte FCCCONF 
        { 
            get 
            {
                TimeSpan tspan = new TimeSpan( (long)5e1 * TimeSpan.TicksPerMillisecond / 1000 );
                Thread.Sleep( tspan );
                return (byte)_FCCCONF.Get(); 
            }
            set
            {
                _FCCCONF.Set((uint)value);

                TimeSpan tspan = new TimeSpan( (long)5e1 * TimeSpan.TicksPerMillisecond / 1000 );
                Thread.Sleep( tspan ); 
            }
        }
        /// <summary>
        /// Data register for programming the FPGA.
        /// </summary>
        public byte FCCDATA 
        { 
            get { return (byte)_FCCDATA.Get(); } 
            set { _FCCDATA.Set((uint)value); } 
        }



        #endregion
        /// <summary>
        /// FPGA_4108 Constructor.  RBF is Programmed
        /// </summary>
        /// <param name="BoardNumber">Board based one</param>
        public FPGA_4108( long BoardNumber ) : this( BoardNumber, true )
        {
        }
        /// <summary>
        /// FPGA_4108 Constructor
        /// </summary>
        /// <param name="BoardNumber">Board based one</param>
        /// <param name="LoadRBF">If true the FPGA is programmed with the base RBF, else no programming is done</param>
        public FPGA_4108( long BoardNumber, bool LoadRBF ) : base( BoardNumber, LoadRBF )
        {
            if (DeviceID != 0x4018)
            {
                throw new exHardware("DeviceID does not match an AL4108");
            }
            P.SetDMADesc(393815);
            SetupRegisters();
            if (LoadRBF) ProgramFPGA();
            int Lockup = 500;
            uint val;
            do
            {
                val = P.Get_uint( 0x7c );
                if( val == 0xffffffff && Lockup-- == 0 )
                {
                    throw new exHardware( "FPGA Register Communications Failed" );
                }
            } while( val == 0xffffffff );

            TGCRESET = 0;
            if( TGCRESET == 1 ) throw new exHardware( "TGCReset Signal failed to set." );
            i2c = new I2C_4108(_I2CCMD, _I2CDATA);

            RegDac1 = new RegDac_4108(_DACDATA, _DACBUSY, _DACSEL1, _DACSEL2, 0);
            RegDac2 = new RegDac_4108(_DACDATA, _DACBUSY, _DACSEL1, _DACSEL2, 1);
            RegDac3 = new RegDac_4108(_DACDATA, _DACBUSY, _DACSEL1, _DACSEL2, 2);

        }




        /// <summary>
        /// Setup Objects into the registers.
        /// </summary>
        protected virtual void SetupRegisters()
        {
            _MCR = new TRegByte(P, 0);

            _INTPMODE = new TRegister(P, 0, eREG_SIZE.RBW_BYTE, 0xc0, 6);
            _FIFOCLR = new TRegister(P, 0, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _GENABLE = new TRegister(P, 0, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _WDGOFF = new TRegLong(P, 0x04);

            _WDGLEN = new TRegLong(P, 0x08);

            _WDGNA = new TRegByte(P, 0x0c);

            _PDOFF = new TRegLong(P, 0x04);

            _PDGLEN = new TRegLong(P, 0x08);

            _FEMPTY = new TRegister(P, 1, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _FAEMPTY = new TRegister(P, 1, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _FOVERRUN = new TRegister(P, 1, eREG_SIZE.RBW_BYTE, 0x20, 5);

            _OFEMPTY = new TRegister(P, 1, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _OFFULL = new TRegister(P, 1, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _PDENABLE = new TRegister(P, 0, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PDADDCLR = new TRegister(P, 0, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _PDTHRES = new TRegWord(P, 0x0c);

            _PDCHAN = new TRegister(P, 0x0e, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _PDMODEEN = new TRegister(P, 0x0e, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PDMODEABS = new TRegister(P, 0x0e, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _PDTRANS = new TRegByte(P, 0x0f);

            _PDGATENUM = new TRegByte(P, 0x0f);

            _NSPR = new TRegister(P, 3, eREG_SIZE.RBW_BYTE, 0xf0, 4);
            _NGPR = new TRegister(P, 3, eREG_SIZE.RBW_BYTE, 0x0f, 0);

            _RSSEL = new TRegister(P, 0x10, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS1 = new TRegister(P, 0x11, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS0 = new TRegister(P, 0x11, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS3 = new TRegister(P, 0x12, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS2 = new TRegister(P, 0x12, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS5 = new TRegister(P, 0x13, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS4 = new TRegister(P, 0x13, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS7 = new TRegister(P, 0x14, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS6 = new TRegister(P, 0x14, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS9 = new TRegister(P, 0x15, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS8 = new TRegister(P, 0x15, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS11 = new TRegister(P, 0x16, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS10 = new TRegister(P, 0x16, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _GPRS13 = new TRegister(P, 0x17, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS12 = new TRegister(P, 0x17, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _FOLOFF = new TRegLong(P, 0x14);

            _FOLLEN = new TRegLong(P, 0x18);

            _FOLTHRES = new TRegWord(P, 0x1c);

            _FOLMODEA = new TRegister(P, 0x1e, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _FOLMODEPT = new TRegister(P, 0x1e, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _FOLCHAN = new TRegister(P, 0x1e, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _FOLREF = new TRegister(P, 0x1e, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _FOLNEGOFF = new TRegWord(P, 0x14);

            _ENCMODE = new TRegByte(P, 0x20);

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
            _ENCSELECT = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x18, 3);
            _ENCSDMODE = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _ENCPOWER = new TRegister(P, 0x21, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _ENCINC = new TRegWord(P, 0x22);

            _ENCLLP = new TRegLong(P, 0x24);

            _ENCULP = new TRegLong(P, 0x28);

            _ENCCP = new TRegLong(P, 0x2c);

            _ENCTRIGCOUNT = new TRegWord(P, 0x30);

            _ENCHIDIR = new TRegister(P, 0x32, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _ENCLOWDIR = new TRegister(P, 0x32, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _ENCDATA = new TRegWord(P, 0x34);

            _DATA = new TRegLong(P, 0x40);

            _TRIGCNT = new TRegLong(P, 0x68);

            _TIMER = new TRegLong(P, 0x6c);

            _FPGAVERSION = new TRegLong(P, 0x7c);

            _MAXDMATFERCNT = new TRegLong(P, 0x70);

            _TRANSFERCNT = new TRegLong(P, 0x78);

            _ACR = new TRegByte(P, 0x80);

            _LED1 = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _LED0 = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _PPPRE = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _GENCLR = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _DMAABORT = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _AENABLE = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _UEEPROMWP = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PCIBUSSPEED = new TRegister(P, 0x80, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _AMR = new TRegByte(P, 0x81);

            _AOFOVERFLOW = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _AOFEMPTY = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _ACS = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x3c, 2);
            _ADDIRECT = new TRegister(P, 0x81, eREG_SIZE.RBW_BYTE, 0x02, 1);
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

            _BNCCON = new TRegByte(P, 0x95);

            _BNCTERM = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _BNCOUTEN = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _BNCOUT = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _BNCPOL = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _BNCSRC = new TRegister(P, 0x95, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _SMCCON = new TRegByte(P, 0x96);

            _DACHACK = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0xc0, 6);
            _DACBUSY = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _DACSEL1 = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _SMCOUT = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _SMCPOL = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _SMCSRC = new TRegister(P, 0x96, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _SAMPLERATE = new TRegByte(P, 0x97);

            _DACDATA = new TRegWord(P, 0x98);

            _ADCBUSY = new TRegister(P, 0x9c, eREG_SIZE.RBW_WORD, 0x8000, 15);
            _DACSEL2 = new TRegister(P, 0x9d, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _ADCREADY = new TRegister(P, 0x9c, eREG_SIZE.RBW_WORD, 0x1000, 12);
            _ADCDATA = new TRegister(P, 0x9c, eREG_SIZE.RBW_WORD, 0x0fff, 0);

            _ADCSEL = new TRegister(P, 0x9e, eREG_SIZE.RBW_BYTE, 0x0f, 0);

            _MTHOLDOFF = new TRegLong(P, 0xa0);

            _MTCNT = new TRegByte(P, 0xa4);

            _INTCNT = new TRegWord(P, 0xa8);

            _INTFLAG = new TRegByte(P, 0xaa);

            _INTPENDING = new TRegister(P, 0xaa, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _INTENABLE = new TRegister(P, 0xaa, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _I2CCMD = new TRegByte(P, 0xac);

            _I2CDATA = new TRegByte(P, 0xad);

            _TCRLE1E = new TRegister(P, 0xb0, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _TCRLE2E = new TRegister(P, 0xb0, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _TCRPOL = new TRegister(P, 0xb0, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TCRSRC = new TRegister(P, 0xb0, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _TLE1AMASK = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _TLE1APOL = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _TLE1BMASK = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _TLE1BPOL = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _TLE1CMASK = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TLE1CPOL = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _TLE1DMASK = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _TLE1DPOL = new TRegister(P, 0xb1, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _TLE2AMASK = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _TLE2APOL = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _TLE2BMASK = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _TLE2BPOL = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _TLE2CMASK = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TLE2CPOL = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _TLE2DMASK = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _TLE2DPOL = new TRegister(P, 0xb2, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _ETSRATE = new TRegByte(P, 0xbc);

            _ETSINC = new TRegByte(P, 0xbd);

            _ETSDELAY = new TRegByte(P, 0xbe);

            _PCBREV = new TRegByte(P, 0xbf);

            _AINRANGE = new TRegister(P, 0xc0, eREG_SIZE.RBW_BYTE, 0xc0, 6);
            _ADCCOUPLE = new TRegister(P, 0xc0, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _A50TERM = new TRegister(P, 0xc0, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _AADSRC = new TRegister(P, 0xc0, eREG_SIZE.RBW_BYTE, 0x03, 0);

            _BINRANGE = new TRegister(P, 0xc1, eREG_SIZE.RBW_BYTE, 0xc0, 6);
            _BDCCOUPLE = new TRegister(P, 0xc1, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _B50TERM = new TRegister(P, 0xc1, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _BADSRC = new TRegister(P, 0xc1, eREG_SIZE.RBW_BYTE, 0x03, 0);

            _CDCCOUPLE = new TRegister(P, 0xc2, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _C50TERM = new TRegister(P, 0xc2, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _CADSRC = new TRegister(P, 0xc2, eREG_SIZE.RBW_BYTE, 0x03, 0);

            _DDCCOUPLE = new TRegister(P, 0xc3, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _D50TERM = new TRegister(P, 0xc3, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _DADSRC = new TRegister(P, 0xc3, eREG_SIZE.RBW_BYTE, 0x03, 0);

            _CCR = new TRegByte(P, 0xc4);

            _PLLSTATUS = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _PLLCILE = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _PLLSD = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _PLLSC = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _ADIMODE = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x0c, 2);
            _CMS = new TRegister(P, 0xc4, eREG_SIZE.RBW_BYTE, 0x03, 0);

            _TGCRESET = new TRegister(P, 0xd0, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TGCENABLE = new TRegister(P, 0xd0, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _TGCFOLLOW = new TRegister(P, 0xd0, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _TGCTHRES = new TRegister(P, 0xd0, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _TGCAPH = new TRegWord(P, 0xd2);

            _TGCAPTW = new TRegLong(P, 0xd4);

            _TGCAPLEN = new TRegWord(P, 0xd8);

            _TGCAPADDR = new TRegWord(P, 0xda);

            _TGCAPGAIN = new TRegLong(P, 0xdc);

            _TGCGAINA = new TRegByte(P, 0xdf);

            _TGCGAINB = new TRegByte(P, 0xde);

            _TGCGAINC = new TRegByte(P, 0xdd);

            _TGCGAIND = new TRegByte(P, 0xdc);

            _DDCAAR = new TRegByte(P, 0xe0);

            _DDCWDH = new TRegByte(P, 0xe1);

            _DDCRDH = new TRegByte(P, 0xe2);

            _DDCC0 = new TRegWord(P, 0xe8);

            _DDCC1 = new TRegWord(P, 0xea);

            _DDCC2 = new TRegWord(P, 0xec);

            _DDCC3 = new TRegWord(P, 0xee);

            _FCC = new TRegByte(P, 0xfc);

            _FCCDONE = new TRegister(P, 0xfc, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _FCCSTATUS = new TRegister(P, 0xfc, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _FCCREADY = new TRegister(P, 0xfc, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _FCCCONF = new TRegister(P, 0xfc, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _FCCDATA = new TRegByte(P, 0x00);


        }


        /// <summary>
        /// Set Aux TGC Settings
        /// </summary>
        /// <param name="GainA"></param>
        /// <param name="GainB"></param>
        /// <param name="GainC"></param>
        /// <param name="GainD"></param>
        /// <param name="GainsA"></param>
        /// <param name="GainsB"></param>
        /// <param name="GainsC"></param>
        /// <param name="GainsD"></param>
        /// <param name="Mode"></param>
        /// <param name="GateStart"></param>
        /// <param name="Holdoff"></param>
        public void SetTGC(byte GainA, byte GainB, byte GainC, byte GainD, short[] GainsA, short[] GainsB, short[] GainsC, short[] GainsD, eTGCMode Mode, ushort GateStart, ushort Holdoff )
        {
            TGCENABLE = 0;
            TGCAPADDR = 0;
            TGCFOLLOW   = (byte) ( Mode == eTGCMode.Absolute ? 0 : 1 );
            TGCTHRES = ( byte ) ( Mode == eTGCMode.Gated_Rising ? 1 : 0 );

            TGCAPTW = GateStart;
            TGCAPH = Holdoff;
            uint data = (uint)(GainA << 24) + (uint)(GainB << 16) + (uint)((255 - GainC) << 8)+ (uint)(255 - GainD );
            TGCAPGAIN = data;

            int length = GainsA.Length;
            if( GainsB.Length > length ) length = GainsB.Length;
            if( GainsC.Length > length ) length = GainsC.Length;
            if( GainsD.Length > length ) length = GainsD.Length;
            if( length > 0 && length < 4 ) throw new exInvalidAcqParam( "TGC Profile Length must be at least 4 in Length" );

            if( length == 0 ) TGCAPLEN = (ushort)0; //GainA - GainD is the Profile
            else TGCAPLEN = (ushort)(length + 1 - 3);

            uint Profile = data;
            for (int index = 0; index < length; index++)
            {
                if( index < GainsA.Length )
                {
                    Profile &= 0x00ffffff;
                    Profile |= ( uint ) ( GainsA[index] << 24 );
                }
                if( index < GainsB.Length )
                {
                    Profile &= 0xff00ffff;
                    Profile |= ( uint ) ( GainsB[index] << 16 );
                }
                if( index < GainsC.Length )
                {
                    Profile &= 0xffff00ff;
                    Profile |= ( uint ) ( ( 255 - GainsC[index] ) << 8 );
                }
                if( index < GainsD.Length )
                {
                    Profile &= 0xffffff00;
                    Profile |= ( byte )( 255 - GainsD[index] );
                }
                TGCAPGAIN = Profile;
            }
            TGCENABLE = 1;
        }
        /// <summary>
        /// Programs the Registers with the Default RBF File
        /// </summary>
        protected void ProgramFPGA()
        {
            byte TestCCR = 13;
            byte ValCCR = 0x00;
            byte StartCCR = 0x05;
            byte DoneCCR = TestCCR;

            byte[] data = this.GetRBFArray();

            TimeSpan tspan = new TimeSpan((long)1 * TimeSpan.TicksPerMillisecond / 100);
            FCCCONF = 0;
            Thread.Sleep(tspan);
            if ((FCC & TestCCR) != ValCCR)
            {
                throw new exFPGALoadFailed("FPGA Load Failed to Start.");
            }

            FCCCONF = 0x01;
            tspan = new TimeSpan((long)8e1 * TimeSpan.TicksPerMillisecond / 10);
            Thread.Sleep(tspan);

            for (int i = 0; i < data.Length; i++)
            {
                if ((FCC & TestCCR) != StartCCR) 
                    throw new exFPGALoadFailed("FPGA Load Failed during Loading.");
                FCCDATA = data[i];
            }

            tspan = new TimeSpan((long) 1 * TimeSpan.TicksPerMillisecond / 100);
            Thread.Sleep(tspan);

            if ((FCC & TestCCR) != DoneCCR)
            {
                throw new exFPGALoadFailed("FPGA Load Failed to Finish.");
            }

        }

        /// <summary>
        /// Writes the EEPROM.  Do not use!!!!
        /// </summary>
        public void WEP()
        {
            P.SerialEepromWrite(pciEEPROM);
        }
        /// <summary>
        /// Get the Tag name for the FPGA Register File
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        protected override string ConfigTagName(ushort DeviceID)
        {
            return "AL4108_RBFFileName";
        }
        /// <summary>
        /// Get the Resouce name for the FPGA Register File
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        protected override string RBFResourceName(ushort DeviceID)
        {
            return "nsNorriRix.RBF_Files.al4108_b_0_1_2E.rbf";
        }

        /// <summary>
        /// Returns the Contents of the Registers in a dump format
        /// </summary>
        /// <param name="block">Blocks the Channel Settings</param>
        /// <returns>Summary String</returns>
        public string DumpRegsFullDesg(bool block)
        {
            string reg = "<   > ";
            string data = "";
            reg = "<PDT> ";
            data += reg + "000: ";

            for (int index = 0; index < 16; index++)
            {
                data += P.Get_byte(index).ToString("X2") + " ";
                if ((index+1) % 8 == 0 && (index+1) % 16 != 0)
                    data += "- ";
                if ((index+1) % 16 == 0)
                {
                    data += "\n";
                }
            }

            for (byte index = 0; index <= 7; index++)
            {
                P.Set_byte(16, index);
                data += reg + "010: ";
                for (int k = 16; k < 32; k++)
                {
                    data += P.Get_byte(k).ToString("X2") + " ";
                    if ((k+1) % 8 == 0 && (k+1) % 16 != 0)
                        data += "- ";
                    if ((k+1) % 16 == 0)
                    {
                        data += "\n";
                    }
                }
            }
            reg = "<ENC> ";
            data += reg + "020: ";
            for (int index = 32; index < 256; index++)
            {
                if (block == true && (index >= 0x40 && index < 0x60))
                {
                    data += "** ";
                }
                else
                {
                    data += P.Get_byte(index).ToString("X2") + " ";
                }
                if ((index+1) % 8 == 0 && (index+1) % 16 != 0)
                    data += "- ";
                if ((index+1) % 16 == 0)
                {
                    data += "\n";
                    if (index < 255)
                    {
                        if ((index+1) == 0x40)
                        {
                            reg = "<DAT> ";
                        }
                        if ((index+1) == 0x60)
                        {
                            reg = "<STS> ";
                        }
                        if ((index+1) == 0x80)
                        {
                            reg = "<ACQ> ";
                        }
                        if ((index+1) == 0xb0)
                        {
                            reg = "<TRG> ";
                        }
                        if ((index+1) == 0xc0)
                        {
                            reg = "<ANA> ";
                        }
                        if ((index+1) == 0xd0)
                        {
                            reg = "<TGC> ";
                        }
                        if ((index+1) == 0xe0)
                        {
                            reg = "<RES> ";
                        }
                        data += reg + (index+1).ToString("X3") + ": ";
                    }
                }
            }


            return data;
        }
        #region Internal Classes

        [Serializable]
        protected class RegDac_4108 : IRegDAC
        {
            #region Private Objects

            private byte DacSelect;

            /// <summary>
            /// The Register Associated with changing the DAC Data
            /// </summary>
            private IRegister DataReg;

            /// <summary>
            /// The Giant Status Register Associated with the Busy Flag
            /// </summary>
            private IRegister BusyReg;

            private IRegister SelReg2;
            private IRegister SelReg1;

            #endregion
            public RegDac_4108(IRegister Data, IRegister Busy, IRegister Sel1, IRegister Sel2, byte DacSelect)
            {
                this.DacSelect = DacSelect;
                DataReg = Data;
                BusyReg = Busy;
                SelReg1 = Sel1;
                SelReg2 = Sel2;
            }


            /// <summary>
            /// Changes the Data on the DAC (output)
            /// </summary>
            public ushort Data
            {
                set
                {
                    SelReg1.Set((uint)( DacSelect & 0x01 ));
                    SelReg2.Set((uint)( DacSelect >> 1 ) ); //No need to mask this bit
                    DataReg.Set(value);
                    BusyReg.Set(1);
                }
            }

            public bool Busy
            {
                get
                {
                    return ( BusyReg.Get() != 0 );
                }
                set
                {
                    BusyReg.Set( (uint ) ( value == true ? 1 : 0 ) );
                }
            }
        }
        /// <summary>
        /// Inner Class for the I2C of the AL4108
        /// </summary>
        [Serializable]
        protected class I2C_4108 : II2C
        {
            private IRegister DataReg;
            private IRegister CmdReg;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="CmdReg">The Command Register</param>
            /// <param name="DataReg">The Data Register</param>
            public I2C_4108(IRegister CmdReg, IRegister DataReg)
            {
                this.CmdReg = CmdReg;
                this.DataReg = DataReg;
            }
            #region II2C Members
            /// <summary>
            /// The Data field
            /// </summary>
            public byte Data
            {
                get
                {
                    return (byte)DataReg.Get();
                }
                set
                {
                    DataReg.Set(value);
                }
            }

            /// <summary>
            /// Send a command to the I2C bus.  This will block until the I2C is ready, but will return immeidatly after the command is sent.
            /// </summary>
            /// <param name="command">Command to send</param>
            /// <returns>true if commands ackowledged, false if not.</returns>
            public bool send_cmd(byte command)
            {
                byte busy = (1 << 4);
                // first check if the chain is idle
                while ((busy & (1 << 4)) == (1 << 4))
                    busy = (byte)CmdReg.Get();

                CmdReg.Set((byte)(command | (1 << 4)));

                // now  wait for I2C to become idle
                busy = (1 << 4);
                while ((busy & (1 << 4)) == (1 << 4))
                    busy = (byte)CmdReg.Get();
                return ((busy & (1 << 5)) == (1 << 5));
            }


            #endregion
        }


        #endregion

    }
}
