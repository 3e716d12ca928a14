using System;
using System.Text;
using System.CodeDom.Compiler;
using System.Diagnostics;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL212
{
    /// <summary>
    /// Hardware Interface Class for the AL212 DAC Card.
    /// </summary>
    public class FPGA_212 : Base_FPGA
    {
        /// <summary>
        /// Constructor for the AL212 FPGA interface class.
        /// </summary>
        /// <param name="BoardNumber">Initializes the FPGA to the desired board number</param>
        public FPGA_212(long BoardNumber) : this(BoardNumber, true) { }

        public System.Threading.AutoResetEvent registerMutex = null; 

        /// <summary>
        /// Constructor for the AL212 FPGA interface class.
        /// </summary>
        /// <param name="BoardNumber">Initializes the FPGA to the desired board number</param>
        /// <param name="LoadRBF">Set to FALSE if you don't wan't to load a firmware update to the Altera Chip</param>
        public FPGA_212(long BoardNumber,bool LoadRBF) : base(BoardNumber,LoadRBF)
        {
            CheckDeviceID();
            P.SetDMADesc(393809);
            uint Fpga_address = P.FPGAAddress();
            Trace.WriteLine(string.Format(" FPGA Address: {0:X}", Fpga_address),string.Format("{0}:{1}",DateTime.Now.ToString() , "HW Info"));

            string reglog = DumpRegs(false);            // read the registers, just for info in the file

            Trace.WriteLine(string.Format(" FPGA Registers Pre Load: {0}",reglog),string.Format("{0}:{1}",DateTime.Now.ToString() , "RegSpace"));

            #region Register Setup for AL212
            SetupRegisters();
            #endregion

            if (LoadRBF)
                ProgramFPGA();

            this.i2c = new I2C_212(_UPDATAR, _UPCLKW, _UPDATAW, _UPWP);
            this.RegDac1 = new RegDac_212(_DACDATA,_DACBUSY);

            A50TERM = 0;
            B50TERM = 0;

            ADCCOUPLE = 0; 
            BDCCOUPLE = 0; 
            TGCRESET = 1; TGCRESET = 0;
        }

        #region register definitions
        /// <summary>
        /// Holds the Setup Registers
        /// </summary>
        protected virtual void SetupRegisters()
        {
            _MCR = new TRegByte(this.registerMutex, P, 0);
            _INTPMODE = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0xC0, 6);
            _FIFOCLR = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _EXTFORMAT = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _GENABLE = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _PDENABLE = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PDADDCLR = new TRegister(this.registerMutex, P, 0, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _FEMPTY = new TRegister(this.registerMutex, P, 1, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _FAEMPTY = new TRegister(this.registerMutex, P, 1, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _FOVERRUN = new TRegister(this.registerMutex, P, 1, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _OFEMPTY = new TRegister(this.registerMutex, P, 1, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _OFFULL = new TRegister(this.registerMutex, P, 1, eREG_SIZE.RBW_BYTE, 0x08, 3);

            _NGPR = new TRegByte(this.registerMutex, P, 3);

            _WDGOFF = new TRegLong(this.registerMutex, P, 4);
            _WDGLEN = new TRegLong(this.registerMutex, P, 8);
            _WDGNA = new TRegLong(this.registerMutex, P, 12);

            _PDOFF = new TRegLong(this.registerMutex, P, 4);
            _PDGLEN = new TRegLong(this.registerMutex, P, 8);
            _PDTHRES = new TRegWord(this.registerMutex, P, 12);
            _PDMODEEN = new TRegister(this.registerMutex, P, 14, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PDMODEABS = new TRegister(this.registerMutex, P, 14, eREG_SIZE.RBW_BYTE, 0x01, 0);
            _PDTRANS = new TRegByte(this.registerMutex, P, 15);
            _PDGATENUM = new TRegByte(this.registerMutex, P, 15);

            _RSSEL = new TRegister(this.registerMutex, P, 16, eREG_SIZE.RBW_BYTE, 0x07, 0);
            _GPRS1 = new TRegister(this.registerMutex, P, 17, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS0 = new TRegister(this.registerMutex, P, 17, eREG_SIZE.RBW_BYTE, 0x07, 0);
            _GPRS3 = new TRegister(this.registerMutex, P, 18, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS2 = new TRegister(this.registerMutex, P, 18, eREG_SIZE.RBW_BYTE, 0x07, 0);
            _GPRS5 = new TRegister(this.registerMutex, P, 19, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS4 = new TRegister(this.registerMutex, P, 19, eREG_SIZE.RBW_BYTE, 0x07, 0);
            _GPRS7 = new TRegister(this.registerMutex, P, 20, eREG_SIZE.RBW_BYTE, 0x70, 4);
            _GPRS6 = new TRegister(this.registerMutex, P, 20, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _FOLOFF = new TRegLong(this.registerMutex, P, 20);
            _FOLLEN = new TRegLong(this.registerMutex, P, 24);
            _FOLTHRES = new TRegWord(this.registerMutex, P, 28);
            _FOLMODEA = new TRegister(this.registerMutex, P, 30, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _FOLMODEPT = new TRegister(this.registerMutex, P, 30, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _FOLREF = new TRegister(this.registerMutex, P, 30, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _FOLNEGOFF = new TRegWord(this.registerMutex, P, 20);

            _ENCMODE = new TRegByte(this.registerMutex, P, 32);
            _ENCSLSTART = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _ENCCLRCNT = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _ENCREAD = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _ENCDIR = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _ENCDIRPOL = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _ENCTRIGEN = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _ENCZEROEDGE = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _ENCZEROCE = new TRegister(this.registerMutex, P, 32, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _ENCICR = new TRegByte(this.registerMutex, P, 33);
            _ENCPOWEROK = new TRegister(this.registerMutex, P, 33, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _ENCCWMODE = new TRegister(this.registerMutex, P, 33, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _ENCSELECT = new TRegister(this.registerMutex, P, 33, eREG_SIZE.RBW_BYTE, 0x18, 3);
            _ENCSDMODE = new TRegister(this.registerMutex, P, 33, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _ENCPOWER = new TRegister(this.registerMutex, P, 33, eREG_SIZE.RBW_BYTE, 0x01, 0);
            _ENCINC = new TRegWord(this.registerMutex, P, 34);
            _ENCLLP = new TRegLong(this.registerMutex, P, 36);
            _ENCULP = new TRegLong(this.registerMutex, P, 40);
            _ENCCP = new TRegLong(this.registerMutex, P, 44);
            _ENCTRIGCOUNT = new TRegWord(this.registerMutex, P, 48);

            _DUALTRIGGERENABLE = new TRegister(this.registerMutex, P, 50, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _ENCHIDIR = new TRegister(this.registerMutex, P, 50, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _ENCLOWDIR = new TRegister(this.registerMutex, P, 50, eREG_SIZE.RBW_BYTE, 0x01, 0);
            _ENCDATA = new TRegWord(this.registerMutex, P, 52);
            _DUALTRIGGERDELAY1 = new TRegWord(this.registerMutex, P, 60);
            _DUALTRIGGERDELAY2 = new TRegWord(this.registerMutex, P, 62);
            _DUALTRIGGERDELAY3 = new TRegWord(this.registerMutex, P, 56);
            _DUALTRIGGERDELAY4 = new TRegWord(this.registerMutex, P, 58);

            _DATA = new TRegLong(this.registerMutex, P, 64);
            _TRIGCNT = new TRegLong(this.registerMutex, P, 104);
            _TIMER = new TRegLong(this.registerMutex, P, 108);
            _TRANSFERCNT = new TRegLong(this.registerMutex, P, 120);
            _FPGAVERSION = new TRegLong(this.registerMutex, P, 124);

            _ACR = new TRegByte(this.registerMutex, P, 128);
            _LED1 = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _LED0 = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _PPPRE = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _GENCLR = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _DMAABORT = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _AENABLE = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _PLLSECLOCK = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PLLPRILOCK = new TRegister(this.registerMutex, P, 128, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _AMR = new TRegByte(this.registerMutex, P, 129);
            _AOFOVERFLOW = new TRegister(this.registerMutex, P, 129, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _AOFEMPTY = new TRegister(this.registerMutex, P, 129, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _ACS = new TRegister(this.registerMutex, P, 129, eREG_SIZE.RBW_BYTE, 0x3C, 2);
            _ADDIRECT = new TRegister(this.registerMutex, P, 129, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _PRETRIGGER = new TRegister(this.registerMutex, P, 129, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _FPOSTDELAY = new TRegByte(this.registerMutex, P, 130);
            _CPOSTDELAY = new TRegLong(this.registerMutex, P, 132);
            _CACQLEN = new TRegLong(this.registerMutex, P, 136);
            _ACQLEN = new TRegLong(this.registerMutex, P, 140);
            _NUMWF = new TRegLong(this.registerMutex, P, 144);

            _ATC = new TRegByte(this.registerMutex, P, 148);
            _SWTRIG = new TRegister(this.registerMutex, P, 148, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _TRIGPOL = new TRegister(this.registerMutex, P, 148, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TRIGSRC = new TRegister(this.registerMutex, P, 148, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _BNCCON = new TRegByte(this.registerMutex, P, 149);
            _BNCTERM = new TRegister(this.registerMutex, P, 149, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _BNCOUTEN = new TRegister(this.registerMutex, P, 149, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _BNCOUT = new TRegister(this.registerMutex, P, 149, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _BNCPOL = new TRegister(this.registerMutex, P, 149, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _BNCSRC = new TRegister(this.registerMutex, P, 149, eREG_SIZE.RBW_BYTE, 0x07, 0);
 
            _SMCCON = new TRegByte(this.registerMutex, P, 150);
            _DACBUSY = new TRegister(this.registerMutex, P, 150, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _SMCOUT = new TRegister(this.registerMutex, P, 150, eREG_SIZE.RBW_BYTE, 0x30, 4);
            _SMCPOL = new TRegister(this.registerMutex, P, 150, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _SMCSRC = new TRegister(this.registerMutex, P, 150, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _SAMPLERATE = new TRegByte(this.registerMutex, P, 151);
            _DACDATA = new TRegWord(this.registerMutex, P, 152);
            _ADCBUSY = new TRegister(this.registerMutex, P, 156, eREG_SIZE.RBW_WORD, 0x8000, 15);
            _ADCREADY = new TRegister(this.registerMutex, P, 156, eREG_SIZE.RBW_WORD, 0x1000, 12);
            _ADCDATA = new TRegister(this.registerMutex, P, 156, eREG_SIZE.RBW_WORD, 0xFFF, 0);

            _ADCSEL = new TRegister(this.registerMutex, P, 158, eREG_SIZE.RBW_BYTE, 0x0F, 0);

            _UPWP = new TRegister(this.registerMutex, P, 159, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _UPDATAR = new TRegister(this.registerMutex, P, 159, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _UPCLKR = new TRegister(this.registerMutex, P, 159, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _UPDATAW = new TRegister(this.registerMutex, P, 159, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _UPCLKW = new TRegister(this.registerMutex, P, 159, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _MTHOLDOFF = new TRegLong(this.registerMutex, P, 160);
            _MTCNT = new TRegByte(this.registerMutex, P, 164);
            _INTCNT = new TRegWord(this.registerMutex, P, 168);
            _INTFLAG = new TRegByte(this.registerMutex, P, 170);
            _INTPENDING = new TRegister(this.registerMutex, P, 170, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _INTENABLE = new TRegister(this.registerMutex, P, 170, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _DISGLITCH = new TRegister(this.registerMutex, P, 171, eREG_SIZE.RBW_BYTE, 0x1, 0);

            _TCRLE1E = new TRegister(this.registerMutex, P, 176, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _TCRLE2E = new TRegister(this.registerMutex, P, 176, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _TCRPOL = new TRegister(this.registerMutex, P, 176, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TCRSRC = new TRegister(this.registerMutex, P, 176, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _ETSRATE = new TRegByte(this.registerMutex, P, 188);
            _ETSINC = new TRegByte(this.registerMutex, P, 189);
            _ETSDELAY = new TRegByte(this.registerMutex, P, 190);

            _PCBREV = new TRegByte(this.registerMutex, P, 191);

            _CHANNELSEL = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _AUTOCHANGEINPUT = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _ADCCOUPLE = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _A50TERM = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x04, 2);            
            _BDCCOUPLE = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _B50TERM = new TRegister(this.registerMutex, P, 192, eREG_SIZE.RBW_BYTE, 0x01, 0);

            _VIDEOENA = new TRegister(this.registerMutex, P, 193, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _VIDEOSEL = new TRegister(this.registerMutex, P, 193, eREG_SIZE.RBW_BYTE, 0x07, 0);

            _CCR = new TRegByte(this.registerMutex, P, 196);
            _PLLSTATUS = new TRegister(this.registerMutex, P, 196, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _PLLCILE = new TRegister(this.registerMutex, P, 196, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _PLLSD = new TRegister(this.registerMutex, P, 196, eREG_SIZE.RBW_BYTE, 0x20, 5);
            _PLLSC = new TRegister(this.registerMutex, P, 196, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _CMS = new TRegister(this.registerMutex, P, 196, eREG_SIZE.RBW_BYTE, 0x3, 0);

            _TGCPROFILESELECT = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x80, 7);
            _TGCDUALPROFILE = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x40, 6);
            _TGCGAIN = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x10, 4);
            _TGCRESET = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x08, 3);
            _TGCENABLE = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x04, 2);
            _TGCFOLLOW = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x02, 1);
            _TGCTHRES = new TRegister(this.registerMutex, P, 208, eREG_SIZE.RBW_BYTE, 0x01, 0);
            _TGCAPH = new TRegWord(this.registerMutex, P, 210);
            _TGCAPTW = new TRegLong(this.registerMutex, P, 212);
            _TGCAPADDR = new TRegLong(this.registerMutex, P, 216);
            _TGCAPVALUE = new TRegLong(this.registerMutex, P, 220);

            _FCC = new TRegByte(this.registerMutex, P, 252);
            _FCCDONE = new TRegister(this.registerMutex, P, 252, eREG_SIZE.RBW_BYTE, 0x8, 3);
            _FCCSTATUS = new TRegister(this.registerMutex, P, 252, eREG_SIZE.RBW_BYTE, 0x4, 2);
            _FCCREADY = new TRegister(this.registerMutex, P, 252, eREG_SIZE.RBW_BYTE, 0x2, 1);
            _FCCCONF = new TRegister(this.registerMutex, P, 252, eREG_SIZE.RBW_BYTE, 0x1, 0);
            _FCCDATA = new TRegByte(this.registerMutex, P, 0);

            _MAXDirectAtt = new TRegister(this.registerMutex, P, 240, eREG_SIZE.RBW_BYTE, 0x4, 2);
            _MAXDirect = new TRegister(this.registerMutex, P, 240, eREG_SIZE.RBW_BYTE, 0x2, 1);
            _MAXEN_Trigout = new TRegister(this.registerMutex, P, 240, eREG_SIZE.RBW_BYTE, 0x1, 0);

            _MAXPLLCE = new TRegister(this.registerMutex, P, 244, eREG_SIZE.RBW_BYTE, 0x8, 3);
            _MAXPLLLE = new TRegister(this.registerMutex, P, 244, eREG_SIZE.RBW_BYTE, 0x4, 2);
            _MAXPLLDAT = new TRegister(this.registerMutex, P, 244, eREG_SIZE.RBW_BYTE, 0x2, 1);
            _MAXPLLCLK = new TRegister(this.registerMutex, P, 244, eREG_SIZE.RBW_BYTE, 0x1, 0);

            _MAXMode = new TRegister(this.registerMutex, P, 248, eREG_SIZE.RBW_BYTE, 0xf, 0);
        }
        
        protected TRegister _MCR;
        protected TRegister _INTPMODE;
        protected TRegister _FIFOCLR;
        protected TRegister _EXTFORMAT;
        protected TRegister _GENABLE;
        protected TRegister _PDENABLE;
        protected TRegister _PDADDCLR;
        protected TRegister _FEMPTY;
        protected TRegister _FAEMPTY;
        protected TRegister _FOVERRUN;
        protected TRegister _OFEMPTY;
        protected TRegister _OFFULL;
        protected TRegister _NGPR;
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
        protected TRegister _RSSEL;
        protected TRegister _GPRS1;
        protected TRegister _GPRS0;
        protected TRegister _GPRS3;
        protected TRegister _GPRS2;
        protected TRegister _GPRS5;
        protected TRegister _GPRS4;
        protected TRegister _GPRS7;
        protected TRegister _GPRS6;
        protected TRegister _FOLOFF;
        protected TRegister _FOLLEN;
        protected TRegister _FOLTHRES;
        protected TRegister _FOLMODEA;
        protected TRegister _FOLMODEPT;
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
        protected TRegister _ENCPOWEROK;
        protected TRegister _ENCCWMODE;
        protected TRegister _ENCSELECT;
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
        protected TRegister _DATA;
        protected TRegister _TRIGCNT;
        protected TRegister _TIMER;
        protected TRegister _TRANSFERCNT;
        protected TRegister _FPGAVERSION;
        protected TRegister _ACR;
        protected TRegister _LED1;
        protected TRegister _LED0;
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
        protected TRegister _ADDIRECT;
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
        protected TRegister _DACDATA;
        protected TRegister _ADCBUSY;
        protected TRegister _ADCREADY;
        protected TRegister _ADCDATA;
        protected TRegister _ADCSEL;
        protected TRegister _UPWP;
        protected TRegister _UPDATAR;
        protected TRegister _UPCLKR;
        protected TRegister _UPDATAW;
        protected TRegister _UPCLKW;
        protected TRegister _MTHOLDOFF;
        protected TRegister _MTCNT;
        protected TRegister _INTCNT;
        protected TRegister _INTFLAG;
        protected TRegister _INTPENDING;
        protected TRegister _INTENABLE;
        protected TRegister _DISGLITCH;
        protected TRegister _TCRLE1E;
        protected TRegister _TCRLE2E;
        protected TRegister _TCRPOL;
        protected TRegister _TCRSRC;
        protected TRegister _ETSRATE;
        protected TRegister _ETSINC;
        protected TRegister _ETSDELAY;
        protected TRegister _PCBREV;
        protected TRegister _CHANNELSEL;
        protected TRegister _AUTOCHANGEINPUT;
        protected TRegister _ADCCOUPLE;
        protected TRegister _A50TERM;
        protected TRegister _BDCCOUPLE;
        protected TRegister _B50TERM;
        protected TRegister _VIDEOENA;
        protected TRegister _VIDEOSEL;
        protected TRegister _CCR;
        protected TRegister _PLLSTATUS;
        protected TRegister _PLLCILE;
        protected TRegister _PLLSD;
        protected TRegister _PLLSC;
        protected TRegister _CMS;
        protected TRegister _TGCGAIN;
        protected TRegister _TGCRESET;
        protected TRegister _TGCENABLE;
        protected TRegister _TGCFOLLOW;
        protected TRegister _TGCTHRES;
        protected TRegister _TGCAPH;
        protected TRegister _TGCAPTW;
        protected TRegister _TGCAPADDR;
        protected TRegister _TGCAPVALUE;
        protected TRegister _TGCPROFILESELECT;
        protected TRegister _TGCDUALPROFILE;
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
        protected TRegister _MAXDirectAtt;
        protected TRegister _MAXDirect;
        protected TRegister _MAXEN_Trigout;
        protected TRegister _MAXPLLCE;
        protected TRegister _MAXPLLLE;
        protected TRegister _MAXPLLDAT;
        protected TRegister _MAXPLLCLK;
        protected TRegister _MAXMode;

        public II2C i2c;
        public IRegDAC RegDac1;

        #endregion

        /// <summary>
        /// Sets the Attenuation direct bit inside of the Max2055 register. 1 == Direct
        /// </summary>
        public byte MAXDirectAtt
        {
            set
            {
                _MAXDirectAtt.Set(value);
            }
            get
            {
                return (byte)_MAXDirectAtt.Get();
            }
        }

        /// <summary>
        /// Sets the Direct Enable bit inside of the Max2055 register. If this bit is off then the part is in pass thru. 1 == Direct
        /// </summary>
        public byte MAXDirect
        {
            set
            {
                _MAXDirect.Set(value);
            }
            get
            {
                return (byte)_MAXDirect.Get();
            }
        }

        /// <summary>
        /// Sets the Output Enable bit inside of the Max2055 register. 1 == Enable
        /// </summary>
        public byte MAXEN_Trigout
        {
            set
            {
                _MAXEN_Trigout.Set(value);
            }
            get
            {
                return (byte)_MAXEN_Trigout.Get();
            }
        }
        /// <summary>
        /// Sets the Chip Enable bit inside of the Max2055 register. 1 == Enable
        /// </summary>
        public byte MAXPLLCE
        {
            set
            {
                _MAXPLLCE.Set(value);
            }
            get
            {
                return (byte)_MAXPLLCE.Get();
            }
        }
        /// <summary>
        /// Sets the Load Enable bit inside of the Max2055 register. 1 == Enable
        /// </summary>
        public byte MAXPLLLE
        {
            set
            {
                _MAXPLLLE.Set(value);
            }
            get
            {
                return (byte)_MAXPLLLE.Get();
            }
        }
        /// <summary>
        /// Sets the SPI Data bit inside of the Max2055 register. The value is shifted out LSB first.
        /// </summary>
        public byte MAXPLLDAT
        {
            set
            {
                _MAXPLLDAT.Set(value);
            }
            get
            {
                return (byte)_MAXPLLDAT.Get();
            }
        }
        /// <summary>
        /// Sets the SPI Clock bit inside of the Max2055 register. 
        /// </summary>
        public byte MAXPLLCLK
        {
            set
            {
                _MAXPLLCLK.Set(value);
            }
            get
            {
                return (byte)_MAXPLLCLK.Get();
            }
        }
        /// <summary>
        /// Sets the Attenuation test mode of the Max2055. 1111 == normal 
        /// </summary>
        public byte MAXMode
        {
            set
            {
                _MAXMode.Set(value);
            }
            get
            {
                return (byte)_MAXMode.Get();
            }
        }
        /// <summary>
        /// Sets the Master Control Register (MCR) to the desired value
        /// </summary>
        public byte MCR
        {
            set
            {
                _MCR.Set(value);
            }
            get
            {
                return (byte)_MCR.Get();
            }
        }
        /// <summary>
        /// Sets the Interrupt Control Register (INTPMODE) to the desired value
        /// </summary>
        public byte INTPMODE
        {
            set
            {
                _INTPMODE.Set(value);
            }
            get
            {
                return (byte)_INTPMODE.Get();
            }
        }

        /// <summary>
        /// Sets the FIFO Control Clear (FIFOCLR) to the desired value
        /// </summary>
        public byte FIFOCLR
        {
            set
            {
                _FIFOCLR.Set(value);
            }
            get
            {
                return (byte)_FIFOCLR.Get();
            }
        }

        /// <summary>
        /// Sets the Gate Enable Bit to the desired value
        /// </summary>
        public byte GENABLE
        {
            set
            {
                _GENABLE.Set(value);
            }
            get
            {
                return (byte)_GENABLE.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Enable Bit
        /// </summary>
        public byte PDENABLE
        {
            set
            {
                _PDENABLE.Set(value);
            }
            get
            {
                return (byte)_PDENABLE.Get();
            }
        }

        /// <summary>
        /// Sets the External Format enable bit. If set then the external format is a two's compliment value.
        /// </summary>
        public byte EXTFORMAT
        {
            set
            {
                _EXTFORMAT.Set(value);
            }
            get
            {
                return (byte)_EXTFORMAT.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Index Clear bit to the desired value. This must be set then cleared to reset the Index value.
        /// </summary>
        public byte PDADDCLR
        {
            set
            {
                _PDADDCLR.Set(value);
            }
            get
            {
                return (byte)_PDADDCLR.Get();
            }
        }

        /// <summary>
        /// Gets the Empty Flag Value 
        /// </summary>
        public byte FEMPTY
        {
            get
            {
                return (byte)_FEMPTY.Get();
            }
        }

        /// <summary>
        /// Sets the Almost Empty Bit
        /// </summary>
        public byte FAEMPTY
        {
            get
            {
                return (byte)_FAEMPTY.Get();
            }
        }

        /// <summary>
        /// Sets the Overrun Flag Register. Used for clearing the flag when it is set
        /// </summary>
        public byte FOVERRUN
        {
            set
            {
                _FOVERRUN.Set(value);
            }
            get
            {
                return (byte)_FOVERRUN.Get();
            }
        }

        /// <summary>
        /// Gets the Input Empty Flag Value 
        /// </summary>
        public byte OFEMPTY
        {
            get
            {
                return (byte)_OFEMPTY.Get();
            }
        }

        /// <summary>
        /// Gets the Output Full Flag Value 
        /// </summary>
        public byte OFFULL
        {
            get
            {
                return (byte)_OFFULL.Get();
            }
        }

        /// <summary>
        /// Gets the number of general purpose registers (GPR) available.
        /// </summary>
        public byte NGPR
        {
            get
            {
                return (byte)_NGPR.Get();
            }
        }

        /// <summary>
        /// Sets the Watchdog Gate Offset to the desired value
        /// </summary>
        public uint WDGOFF
        {
            set
            {
                _WDGOFF.Set(value);
            }
            get
            {
                return _WDGOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Watchdog Gate Length to the desired value
        /// </summary>
        public uint WDGLEN
        {
            set
            {
                _WDGLEN.Set(value);
            }
            get
            {
                return _WDGLEN.Get();
            }
        }
        /// <summary>
        /// Sets the Watchdog Gate Negative offset to the desired value
        /// </summary>
        public uint WDGNA
        {
            set
            {
                _WDGNA.Set(value);
            }
            get
            {
                return _WDGNA.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Gate Offset to the desired value.
        /// </summary>
        public uint PDOFF
        {
            set
            {
                _PDOFF.Set(value);
            }
            get
            {
                return _PDOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Gate Length to the desired value.
        /// </summary>
        public uint PDGLEN
        {
            set
            {
                _PDGLEN.Set(value);
            }
            get
            {
                return _PDGLEN.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Threshold value.
        /// </summary>
        public ushort PDTHRES
        {
            set
            {
                _PDTHRES.Set(value);
            }
            get
            {
                return (ushort)_PDTHRES.Get();
            }
        }

        /// <summary>
        /// Enables the Threshold Feature in peak detect module.
        /// </summary>
        public byte PDMODEEN
        {
            set
            {
                _PDMODEEN.Set(value);
            }
            get
            {
                return (byte)_PDMODEEN.Get();
            }
        }

        /// <summary>
        /// Enables the Absolute Value Feature in peak detect module.
        /// </summary>
        public byte PDMODEABS
        {
            set
            {
                _PDMODEABS.Set(value);
            }
            get
            {
                return (byte)_PDMODEABS.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Transfer Operation.
        /// </summary>
        public byte PDTRANS
        {
            set
            {
                _PDTRANS.Set(value);
            }
            get
            {
                return (byte)_PDTRANS.Get();
            }
        }

        /// <summary>
        /// Sets the Peak Detect Gate Number used for En and Ex operations.
        /// </summary>
        public byte PDGATENUM
        {
            set
            {
                _PDGATENUM.Set(value);
            }
            get
            {
                return (byte)_PDGATENUM.Get();
            }

        }

        /// <summary>
        /// Sets the General Purpose Register 0 to the desired value
        /// </summary>
        public byte GPRS0
        {
            get
            {
                return (byte)_GPRS0.Get();
            }
            set
            {
                _GPRS0.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 1 to the desired value
        /// </summary>
        public byte GPRS1
        {
            get
            {
                return (byte)_GPRS1.Get();
            }
            set
            {
                _GPRS1.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 2 to the desired value
        /// </summary>
        public byte GPRS2
        {
            get
            {
                return (byte)_GPRS2.Get();
            }
            set
            {
                _GPRS2.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 3 to the desired value
        /// </summary>
        public byte GPRS3
        {
            get
            {
                return (byte)_GPRS3.Get();
            }
            set
            {
                _GPRS3.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 4 to the desired value
        /// </summary>
        public byte GPRS4
        {
            get
            {
                return (byte)_GPRS4.Get();
            }
            set
            {
                _GPRS4.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 5 to the desired value
        /// </summary>
        public byte GPRS5
        {
            get
            {
                return (byte)_GPRS5.Get();
            }
            set
            {
                _GPRS5.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 6 to the desired value
        /// </summary>
        public byte GPRS6
        {
            get
            {
                return (byte)_GPRS6.Get();
            }
            set
            {
                _GPRS6.Set(value);
            }
        }
        /// <summary>
        /// Sets the General Purpose Register 7 to the desired value
        /// </summary>
        public byte GPRS7
        {
            get
            {
                return (byte)_GPRS7.Get();
            }
            set
            {
                _GPRS7.Set(value);
            }
        }

        /// <summary>
        /// Sets the Feedback Level 1 gate offset
        /// </summary>
        public uint FOL1OFF
        {
            set
            {
                _RSSEL.Set(0x00);
                _FOLOFF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x00);
                return _FOLOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 1 gate length
        /// </summary>
        public uint FOL1LEN
        {
            set
            {
                _RSSEL.Set(0x00);
                _FOLLEN.Set(value);
            }
            get
            {
                _RSSEL.Set(0x00);
                return _FOLLEN.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 1 gate threshold
        /// </summary>
        public ushort FOL1THRES
        {
            set
            {
                _RSSEL.Set(0x00);
                _FOLTHRES.Set(value);
            }
            get
            {
                _RSSEL.Set(0x00);
                return (ushort)_FOLTHRES.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 1 absolute mode bit
        /// </summary>
        public byte FOL1MODEA
        {
            set
            {
                _RSSEL.Set(0x00);
                _FOLMODEA.Set(value);
            }
            get
            {
                _RSSEL.Set(0x00);
                return (byte)_FOLMODEA.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 1 trigger mode bit
        /// </summary>
        public byte FOL1MODEPT
        {
            set
            {
                _RSSEL.Set(0x00);
                _FOLMODEPT.Set(value);
            }
            get
            {
                _RSSEL.Set(0x00);
                return (byte)_FOLMODEPT.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 2 gate offset
        /// </summary>
        public uint FOL2OFF
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLOFF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return _FOLOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 2 gate length
        /// </summary>
        public uint FOL2LEN
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLLEN.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return _FOLLEN.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 2 gate threshold
        /// </summary>
        public ushort FOL2THRES
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLTHRES.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return (ushort)_FOLTHRES.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 2 absolute mode bit
        /// </summary>
        public byte FOL2MODEA
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLMODEA.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return (byte)_FOLMODEA.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 2 trigger mode bit
        /// </summary>
        public byte FOL2MODEPT
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLMODEPT.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return (byte)_FOLMODEPT.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 2 reference bit
        /// </summary>
        public byte FOL2REF
        {
            set
            {
                _RSSEL.Set(0x01);
                _FOLREF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x01);
                return (byte)_FOLREF.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 3 gate offset
        /// </summary>
        public uint FOL3OFF
        {
            set
            {
                _RSSEL.Set(0x02);
                _FOLOFF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x02);
                return _FOLOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 3 gate length
        /// </summary>
        public uint FOL3LEN
        {
            set
            {
                _RSSEL.Set(0x02);
                _FOLLEN.Set(value);
            }
            get
            {
                _RSSEL.Set(0x02);
                return _FOLLEN.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 3 gate threshold
        /// </summary>
        public ushort FOL3THRES
        {
            set
            {
                _RSSEL.Set(0x02);
                _FOLTHRES.Set(value);
            }
            get
            {
                _RSSEL.Set(0x02);
                return (ushort)_FOLTHRES.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 3 absolute mode bit
        /// </summary>
        public byte FOL3MODEA
        {
            set
            {
                _RSSEL.Set(0x02);
                _FOLMODEA.Set(value);
            }
            get
            {
                _RSSEL.Set(0x02);
                return (byte)_FOLMODEA.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 3 track mode bit
        /// </summary>
        public byte FOL3MODEPT
        {
            set
            {
                _RSSEL.Set(0x02);
                _FOLMODEPT.Set(value);
            }
            get
            {
                _RSSEL.Set(0x02);
                return (byte)_FOLMODEPT.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 4 gate offset
        /// </summary>
        public uint FOL4OFF
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLOFF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return _FOLOFF.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 4 gate length
        /// </summary>
        public uint FOL4LEN
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLLEN.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return _FOLLEN.Get();
            }
        }

        /// <summary>
        /// Sets the Feedback Level 4 gate threshold
        /// </summary>
        public ushort FOL4THRES
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLTHRES.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return (ushort)_FOLTHRES.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 4 absolute mode bit
        /// </summary>
        public byte FOL4MODEA
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLMODEA.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return (byte)_FOLMODEA.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 4 track mode bit
        /// </summary>
        public byte FOL4MODEPT
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLMODEPT.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return (byte)_FOLMODEPT.Get();
            }
        }

        /// <summary>
        /// Sets the feedback level 4 reference bit
        /// </summary>
        public byte FOL4REF
        {
            set
            {
                _RSSEL.Set(0x03);
                _FOLREF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x03);
                return (byte)_FOLREF.Get();
            }
        }

        public ushort FOLNEGOFF
        {
            set
            {
                _RSSEL.Set(0x06);
                _FOLNEGOFF.Set(value);
            }
            get
            {
                _RSSEL.Set(0x06);
                return (ushort)_FOLNEGOFF.Get();
            }
        }

        public byte ENCMODE
        {
            set
            {
                _ENCMODE.Set(value);
            }
            get
            {
                return (byte)_ENCMODE.Get();
            }
        }

        public byte ENCSLSTART
        {
            set
            {
                _ENCSLSTART.Set(value);
            }
        }

        public byte ENCCLRCNT
        {
            set
            {
                _ENCCLRCNT.Set(value);
            }
        }

        public byte ENCREAD
        {
            set
            {
                _ENCREAD.Set(value);
            }
            get
            {
                return (byte)_ENCREAD.Get();
            }
        }

        public byte ENCDIR
        {
            set
            {
                _ENCDIR.Set(value);
            }
            get
            {
                return (byte)_ENCDIR.Get();
            }
        }

        public byte ENCDIRPOL
        {
            set
            {
                _ENCDIRPOL.Set(value);
            }
            get
            {
                return (byte)_ENCDIRPOL.Get();
            }
        }

        public byte ENCTRIGEN
        {
            set
            {
                _ENCTRIGEN.Set(value);
            }
            get
            {
                return (byte)_ENCTRIGEN.Get();
            }
        }

        public byte ENCZEROEDGE
        {
            set
            {
                _ENCZEROEDGE.Set(value);
            }
            get
            {
                return (byte)_ENCZEROEDGE.Get();
            }
        }

        public byte ENCZEROCE
        {
            set
            {
                _ENCZEROCE.Set(value);
            }
            get
            {
                return (byte)_ENCZEROCE.Get();
            }
        }

        public byte ENCICR
        {
            set
            {
                _ENCICR.Set(value);
            }
            get
            {
                return (byte)_ENCICR.Get();
            }
        }

        public byte ENCPOWEROK
        {
            get
            {
                return (byte)_ENCPOWEROK.Get();
            }
        }

        public byte ENCCWMODE
        {
            set
            {
                _ENCCWMODE.Set(value);
            }
            get
            {
                return (byte)_ENCCWMODE.Get();
            }
        }

        public byte ENCSELECT
        {
            set
            {
                _ENCSELECT.Set(value);
            }
            get
            {
                return (byte)_ENCSELECT.Get();
            }
        }

        public byte ENCSDMODE
        {
            set
            {
                _ENCSDMODE.Set(value);
            }
            get
            {
                return (byte)_ENCSDMODE.Get();
            }
        }

        public byte ENCPOWER
        {
            set
            {
                _ENCPOWER.Set(value);
            }
            get
            {
                return (byte)_ENCPOWER.Get();
            }
        }

        public ushort ENCINC
        {
            set
            {
                _ENCINC.Set(value);
            }
            get
            {
                return (ushort)_ENCINC.Get();
            }
        }

        public uint ENCLLP
        {
            set
            {
                _ENCLLP.Set(value);
            }
            get
            {
                return _ENCLLP.Get();
            }
        }

        public uint ENCULP
        {
            set
            {
                _ENCULP.Set(value);
            }
            get
            {
                return _ENCULP.Get();
            }
        }

        public uint ENCCP
        {
            get
            {
                _ENCREAD.Set(1);
                return _ENCCP.Get();
            }
            set
            {
                if (value == 0)
                    _ENCCLRCNT.Set(1);
                else
                    throw new exFPGARegister("Encoder Current Position Register can only be set to zero");
            }
        }

        public ushort ENCTRIGCOUNT
        {
            get
            {
                return (ushort)_ENCTRIGCOUNT.Get();
            }
        }

        public byte ENCHIDIR
        {
            set
            {
                _ENCHIDIR.Set(value);
            }
            get
            {
                return (byte)_ENCHIDIR.Get();
            }
        }

        public byte ENCLOWDIR
        {
            set
            {
                _ENCLOWDIR.Set(value);
            }
            get
            {
                return (byte)_ENCLOWDIR.Get();
            }
        }

        public ushort ENCDATA
        {
            set
            {
                _ENCDATA.Set(value);
            }
            get
            {
                return (ushort)_ENCDATA.Get();
            }
        }

        /// <summary>
        /// Returns the current position of the wavefront counter. When used in restart mode the counter will start at 0 and increment each time a wavefront trigger arrives.
        /// This value also coresponds to the index of the current wavefront being captured. To reset the counter to zero set this property to zero.
        /// </summary>
        public uint TRANSFERCNT
        {
            set
            {
                if (value == 0)
                    _TRANSFERCNT.Set(0);
                else
                    throw new exFPGARegister("Transfer Count Register can only be set to zero");
            }
            get
            {
                return _TRANSFERCNT.Get();
            }
        }

        /// <summary>
        /// The Timer feature allows you to read a free running 32 Bit counter which is incremented at a 100 MHz rate. The IAL_GetTimer returns the value via a 
        /// software latch. The IAL_ResetTimer clears the counter value to zero. The Timer feature resets when power is cycled to the board.
        /// Reperesented as 2's compliment. This means that is will wrap back to 0x80000000 after incrementing to 0x7FFFFFFF.
        /// </summary>
        public int TIMER
        {
            set
            {
                _TIMER.Set((uint)value);
            }
            get
            {
                return (int)_TIMER.Get();
            }
        }

        /// <summary>
        /// Returns the version of VHDL code which the loaded Altera FPGA chip is running.
        /// </summary>
        public uint FPGAVERSION
        {
            get
            {
                return _FPGAVERSION.Get();
            }
        }
        /// <summary>
        /// Reads the Trigger Counter Variable. When you write any value to this address the value is cleared
        /// </summary>
        public uint TRIGCNT
        {
            set
            {
                _TRIGCNT.Set(0);
            }
            get
            {
                return (uint)_TRIGCNT.Get(); ;
            }
        }
        /// <summary>
        /// Sets the Acquisition Control Register (ACR) to the desired value
        /// </summary>
        public byte ACR
        {
            set
            {
                _ACR.Set(value);
            }
            get
            {
                return (byte)_ACR.Get();
            }
        }
        /// <summary>
        /// Sets the LED Control Register (LED1) to the desired value
        /// </summary>
        public byte LED1
        {
            set
            {
                _LED1.Set(value);
            }
            get
            {
                return (byte)_LED1.Get();
            }
        }
        /// <summary>
        /// Sets the LED Control Register (LED0) to the desired value
        /// </summary>        
        public byte LED0
        {
            set
            {
                _LED0.Set(value);
            }
            get
            {
                return (byte)_LED0.Get();
            }
        }

        /// <summary>
        /// Sets the Acquisition Control Register (ACR) bit "Preprocessor Enable" to the desired value
        /// </summary>
        public byte PPPRE
        {
            set
            {
                _PPPRE.Set(value);
            }
            get
            {
                return (byte)_PPPRE.Get();
            }
        }
        /// <summary>
        /// Sets the Acquisition Control Register (ACR) bit "General Clear" to the desired value
        /// </summary>
        public byte GENCLR
        {
            set
            {
                _GENCLR.Set(value);
            }
            get
            {
                return (byte)_GENCLR.Get();
            }
        }
        /// <summary>
        /// Sets the Acquisition Control Register (ACR) bit "SDMA Abort" to the desired value
        /// </summary>
        public byte DMAABORT
        {
            set
            {
                _DMAABORT.Set(value);
            }
            get
            {
                return (byte)_DMAABORT.Get();
            }
        }
        /// <summary>
        /// Sets the Acquisition Control Register (ACR) bit "Analog Enabled" to the desired value.
        /// If the Analog enabled bit is set to 1 then the gated analog output DAC is enabled.
        /// </summary>
        public byte AENABLE
        {
            set
            {
                _AENABLE.Set(value);
            }
            get
            {
                return (byte)_AENABLE.Get();
            }
        }
        /// <summary>
        /// Returns the Acquisition Control Register (ACR) bit "IO Secondary Clock Locked" flag. If this bit ever goes to zero, the Alpha/Beta IO clock has lost lock.
        /// </summary>
        public byte PLLSECLOCK
        {
            get
            {
                return (byte)_PLLSECLOCK.Get();
            }
        }
        /// <summary>
        /// Returns the Acquisition Control Register (ACR) bit "Posttrigger Clock Locked" flag. If this bit ever goes to zero, the Posttrigger PLL has lost lock.
        /// </summary>
        public byte PLLPRILOCK
        {
            get
            {
                return (byte)_PLLPRILOCK.Get();
            }
        }
        /// <summary>
        /// Sets the Analog Mapping Register (AMR) to the desired value
        /// </summary>
        public byte AMR
        {
            set
            {
                _AMR.Set(value);
            }
            get
            {
                return (byte)_AMR.Get();
            }
        }
        /// <summary>
        /// Sets the Analog Mapping Register (AMR) bit "Gated overflow" to TRUE to clear the flag
        /// </summary>
        public byte AOFOVERFLOW
        {
            set
            {
                _AOFOVERFLOW.Set(value);
            }
            get
            {
                return (byte)_AOFOVERFLOW.Get();
            }
        }
        /// <summary>
        /// Returns the Analog Mapping Register (AMR) bit "Gated/Input Empty" flag. If this value is = 1 then the respective input FIFO is empty.
        /// </summary>
        public byte AOFEMPTY
        {
            get
            {
                return (byte)_AOFEMPTY.Get();
            }
        }
        /// <summary>
        /// Returns the Analog Mapping Register (AMR) bit "Analog Channel Select" indicating the current channel being directed to the analog output. Non-Readable
        /// </summary>
        public byte ACS
        {
            get
            {
                return (byte)_ACS.Get();
            }
        }
        /// <summary>
        /// Sets the Analog Mapping Register (AMR) bit "Pass Through mode" to TRUE to enable directing acquired data directly to the analog output.
        /// when FALSE normal analog output operations apply.
        /// </summary>
        public byte ADDIRECT
        {
            set
            {
                _ADDIRECT.Set(value);
            }
            get
            {
                return (byte)_ADDIRECT.Get();
            }
        }
        /// <summary>
        /// Sets the Analog Mapping Register (AMR) bit "Pre Arm" to TRUE to enable prearm mode to be used while waiting for trigger
        /// </summary>
        public byte PRETRIGGER
        {
            set
            {
                _PRETRIGGER.Set(value);
            }
            get
            {
                return (byte)_PRETRIGGER.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (ACR) bit "Post Trigger Delay" to the delay count desired
        /// </summary>
        public ushort FPOSTDELAY
        {
            set
            {
                _FPOSTDELAY.Set(value);
            }
            get
            {
                return (ushort)_FPOSTDELAY.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (CPOSTDELAY) bit "Analog Delay" to the delay count desired
        /// </summary>
        public uint CPOSTDELAY
        {
            set
            {
                _CPOSTDELAY.Set(value);
            }
            get
            {
                return _CPOSTDELAY.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (CACQLEN) bit "Capture Acquisition" to the length count desired
        /// </summary>
        public uint CACQLEN
        {
            set
            {
                _CACQLEN.Set(value);
            }
            get
            {
                return _CACQLEN.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (ACQLEN) bit "DMA Register" to the length count desired
        /// </summary>
        public uint ACQLEN
        {
            set
            {
                _ACQLEN.Set(value);
            }
            get
            {
                return _ACQLEN.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (NUMWF) bit "Number Of Waveforms" to the value desired
        /// </summary>
        public uint NUMWF
        {
            set
            {
                _NUMWF.Set(value);
            }
            get
            {
                return _NUMWF.Get();
            }
        }
        /// <summary>
        /// Sets the ACQuisition Control Register (ATC) to the desired value
        /// </summary>
        public byte ATC
        {
            set
            {
                _ATC.Set(value);
            }
            get
            {
                return (byte)_ATC.Get();
            }
        }
        /// <summary>
        /// Sets the SOFTWARE Trigger Register (SWTRIG) bit to the desired value
        /// This bit allows you to cause a software trigger event. When this bit transitions
        /// from a 0 to a 1 state it generates a single trigger signal for the FPGA module. When a subsequent data
        /// acquisition is started using the IAL_StartAcq API call, the module will function as if
        /// a trigger has occurred.
        /// To implement a software trigger, either set the AcqAgent_SWTrigger SST parameter, or use the IAL_SetSWTrigger API call. Use this bit 
        /// only if you have selected SOFTWARE as the source of the trigger.
        /// To cause a subsequent dataset trigger event, use this bit via one of the following two methods:
        /// <LI>Set the AcqAgent_SWTrigger SST parameter to yes (or your language equivalent).
        /// <LI>Use IAL_SetSWTrigger API call with a param value of true.</LI>
        /// </summary>
        public byte SWTRIG
        {
            set
            {
                _SWTRIG.Set(value);
            }
            get
            {
                return (byte)_SWTRIG.Get();
            }
        }
        /// <summary>
        /// Sets the Trigger Polarity Register (TGPOL) bit to the desired value
        /// This bit allows you to invert the trigger's polarity thereby changing the characteristics of the activating edge.
        /// use this bit only if you are NOT using a software trigger (SOFTWARE) as the trigger source.</B>
        /// This value may be set using any of the following:
        /// <LI>Set the AcqAgent_TriggerPolarity SST parameter.
        /// <LI>Use IAL_SetTriggerPolarity API call. </LI>
        /// </summary>
        public byte TRIGPOL
        {
            set
            {
                _TRIGPOL.Set(value);
            }
            get
            {
                return (byte)_TRIGPOL.Get();
            }
        }
        /// <summary>
        /// Sets the Trigger Register (TGSRC) bit to the desired value
        /// This bit allows you to select the signal source that generates triggers. Selecting the input parameter SOFTWARE
        /// causes software to generate the trigger signal, as outlined in IAL_SetSWTrigger.
        /// 
        /// </summary>
        public byte TRIGSRC
        {
            set
            {
                _TRIGSRC.Set(value);
            }
            get
            {
                return (byte)_TRIGSRC.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCCON) to the desired value
        /// </summary>
        public byte BNCCON
        {
            set
            {
                _BNCCON.Set(value);
            }
            get
            {
                return (byte)_BNCCON.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCTERM) bit to the desired value. The bit controls the input terminations. </LI>
        /// 0 ::= 1M</LI> 
        /// 1 ::= 50</LI></UL>
        /// </summary>
        public byte BNCTERM
        {
            set
            {
                _BNCTERM.Set(value);
            }
            get
            {
                return (byte)_BNCTERM.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCOUTEN) bit to the desired value
        /// </summary>
        public byte BNCOUTEN
        {
            set
            {
                _BNCOUTEN.Set(value);
            }
            get
            {
                return (byte)_BNCOUTEN.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCOUT) to the desired value
        /// </summary>
        public byte BNCOUT
        {
            set
            {
                _BNCOUT.Set(value);
            }
            get
            {
                return (byte)_BNCOUT.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCPOL) to the desired value
        /// </summary>
        public byte BNCPOL
        {
            set
            {
                _BNCPOL.Set(value);
            }
            get
            {
                return (byte)_BNCPOL.Get();
            }
        }
        /// <summary>
        /// Sets the BNC Register (BNCSRC) to the desired value
        /// </summary>
        public byte BNCSRC
        {
            set
            {
                _BNCSRC.Set(value);
            }
            get
            {
                return (byte)_BNCSRC.Get();
            }
        }
        /// <summary>
        /// Sets the SMC Register (DACBUSY) to the desired value
        /// </summary>
        public byte DACBUSY
        {
            set
            {
                _DACBUSY.Set(value);
            }
            get
            {
                return (byte)_DACBUSY.Get();
            }
        }
        /// <summary>
        /// Sets the SMC Register (SMCCON) to the desired value
        /// </summary>
        public byte SMCCON
        {
            set
            {
                _SMCCON.Set(value);
            }
            get
            {
                return (byte)_SMCCON.Get();
            }
        }
        /// <summary>
        /// Sets the SMC Register (SMCOUT) to the desired value
        /// </summary>
        public byte SMCOUT
        {
            set
            {
                _SMCOUT.Set(value);
            }
            get
            {
                return (byte)_SMCOUT.Get();
            }
        }
        /// <summary>
        /// Sets the SMC Register (SMCPOL) to the desired value
        /// </summary>
        public byte SMCPOL
        {
            set
            {
                _SMCPOL.Set(value);
            }
            get
            {
                return (byte)_SMCPOL.Get();
            }
        }
        /// <summary>
        /// Sets the SMC Register (SMCSRC) to the desired value
        /// </summary>
        public byte SMCSRC
        {
            set
            {
                _SMCSRC.Set(value);
            }
            get
            {
                return (byte)_SMCSRC.Get();
            }
        }
        /// <summary>
        /// Sets the Sample Rate Register (SAMPLERATE) to the desired value
        /// </summary>
        public byte SAMPLERATE
        {
            set
            {
                _SAMPLERATE.Set(value);
            }
            get
            {
                return (byte)_SAMPLERATE.Get();
            }
        }
        /// <summary>
        /// Write 12-bit data to DAC Data Register.
        /// </summary>
        public ushort DACDATA
        {
            set
            {
                _DACDATA.Set(value);
            }
            get
            {
                return (ushort)_DACDATA.Get();
            }
        }
        /// <summary>
        /// DAC Busy status in least significant bit position. Busy status is high when DAC is receiving data and during the DAC write strobe pulse.
        /// </summary>
        public byte ADCBUSY
        {
            get
            {
                return (byte)_ADCBUSY.Get();
            }
        }
        public byte ADCREADY
        {
            get
            {
                return (byte)_ADCREADY.Get();
            }
        }


        /// <summary>
        /// Read 12-bit data from ADC. If ADC was busy during the read, the Data
        /// Register will hold the last valid value.
        /// </summary>
        public int ADCDATA
        {
            get
            {
                int i;
                i = (int)_ADCDATA.Get();
                return -1 * (i - 2048);
            }
        }
        /// <summary>
        /// Select one of 16 ADC  inputs to the ADC input mux
        /// </summary>
        public byte ADCSEL
        {
            set
            {
                _ADCSEL.Set(value);
            }
            get
            {
                return (byte)_ADCSEL.Get();
            }
        }
        /// <summary>
        /// Write protect (for EEPROM) status. 0 means that the FPGA will not perform EEPROM write operations. 1 means that the FPGA will perform EEPROM write operations. This bit can only be set via a PCI interface because the FPGA must power up with this bit in the 0 state to prevent accidental writes during power up.
        /// </summary>
        public byte UPWP
        {
            set
            {
                _UPWP.Set(value);
            }
            get
            {
                return (byte)_UPWP.Get();
            }
        }
        /// <summary>
        /// EEPROM data status.
        /// </summary>
        public byte UPDATAR
        {
            get
            {
                return (byte)_UPDATAR.Get();
            }
        }
        /// <summary>
        /// EEPROM clock status.
        /// </summary>
        public byte UPCLKR
        {
            get
            {
                return (byte)_UPCLKR.Get();
            }
        }

        /// <summary>
        /// EEPROM Data This value on this bit (Data line) reflects the state of the serial EEPROM device data line. When this register is read bit 0 represents the current value of the Serial EEPROM data line. Each time write to the data register the EEPROM data line is set to the value of bit 0. 
        /// </summary>
        public byte UPDATAW
        {
            set
            {
                _UPDATAW.Set(value);
            }
        }

        /// <summary>
        /// EEPROM Clock This value on this bit (Clock line) reflects the state of the serial EEPROM device clock line. When this register is read bit 0 represents the current value of the Serial EEPROM clock line. Each time write to the data register the EEPROM clock line is set to the value of bit 0 
        /// </summary>
        public byte UPCLKW
        {
            set
            {
                _UPCLKW.Set(value);
            }
        }

        /// <summary>
        /// Hold Off Time which the system should wait between MeasurementTrigger events. If a trigger arrives before this interval counter reaches zero it will be ignored.
        /// </summary>
        public uint MTHOLDOFF
        {
            set
            {
                _MTHOLDOFF.Set(value);
            }
            get
            {
                return _MTHOLDOFF.Get();
            }
        }
        /// <summary>
        /// 8-bit counter. Increments with each Measurement Trigger edge. Clocking occurs at 1 MHz. Rolls over to 0 after reaching FF.
        /// </summary>
        public byte MTCNT
        {
            set
            {
                _MTCNT.Set(value);
            }
            get
            {
                return (byte)_MTCNT.Get();
            }
        }
        /// <summary>
        /// 16-bit counter. Set to a value to preload the count. 
        /// <BR>Read the value to read the count.</BR>
        /// </summary>
        public ushort INTCNT
        {
            set
            {
                _INTCNT.Set(value);
            }
            get
            {
                return (ushort)_INTCNT.Get();
            }
        }
        /// <summary>
        /// 8-bit Interrupt Flag. A bit high indicates that the corresponding Interrupt event has occurred and not been cleared.
        /// <BR> Write ones to any bit to clear that interrupt from the pending interrupt list.</BR>
        /// </summary>
        public byte INTFLAG
        {
            set
            {
                _INTFLAG.Set(value);
            }
            get
            {
                return (byte)_INTFLAG.Get();
            }
        }
        /// <summary>
        /// Global Interrupt Pending Flag. One if any of the INTFLAG bits are high; zero otherwise.
        /// </summary>
        public byte INTPENDING
        {
            set
            {
                _INTPENDING.Set(value);
            }
            get
            {
                return (byte)_INTPENDING.Get();
            }
        }
        /// <summary>
        /// 8-bit control. Each bit's corresponding Interrupt signal does not go to the PCI core if its bit value is zero.
        /// </summary>
        public byte INTENABLE
        {
            set
            {
                _INTENABLE.Set(value);
            }
            get
            {
                return (byte)_INTENABLE.Get();
            }
        }
        /// <summary>
        /// Zero-Argument Output. Issues commends to PCI_IO_Datapath.vhd module to do miscellaneous actions.
        /// </summary>
        public byte DISGLITCH
        {
            set
            {
                _DISGLITCH.Set(value);
            }
            get
            {
                return (byte)_DISGLITCH.Get();
            }
        }

        /// <summary>
        /// Controls operation of TCR_LE1.
        /// </summary>
        public byte TCRLE1E
        {
            set
            {
                _TCRLE1E.Set(value);
            }
            get
            {
                return (byte)_TCRLE1E.Get();
            }
        }

        /// <summary>
        /// Controls operation of TCR_LE2.
        /// </summary>
        public byte TCRLE2E
        {
            set
            {
                _TCRLE2E.Set(value);
            }
            get
            {
                return (byte)_TCRLE2E.Get();
            }
        }

        /// <summary>
        /// Sets the Trigger Control Register (TCR) Polarity to the desired value
        /// This bit allows you to invert the input timestamp polarity thereby changing the characteristics of the activating edge.
        /// </summary>        
        public byte TCRPOL
        {
            set
            {
                _TCRPOL.Set(value);
            }
            get
            {
                return (byte)_TCRPOL.Get();
            }
        }
        /// <summary>
        /// Sets the Trigger Source to the desired value.
        /// </summary>
        public byte TCRSRC
        {
            set
            {
                _TCRSRC.Set(value);
            }
            get
            {
                return (byte)_TCRSRC.Get();
            }
        }
        /// <summary>
        /// Sets the ETS Rate to the desired value.
        /// </summary>
        public byte ETSRATE
        {
            set
            {
                _ETSRATE.Set(value);
            }
            get
            {
                return (byte)_ETSRATE.Get();
            }
        }
        /// <summary>
        /// Sets the ETS Rate Increment to the desired value.
        /// </summary>
        public byte ETSINC
        {
            set
            {
                _ETSINC.Set(value);
            }
            get
            {
                return (byte)_ETSINC.Get();
            }
        }
        /// <summary>
        /// Sets the ETS Delay to the desired value.
        /// </summary>
        public byte ETSDELAY
        {
            set
            {
                _ETSDELAY.Set(value);
            }
            get
            {
                return (byte)_ETSDELAY.Get();
            }
        }

        /// <summary>
        /// The backplane revision tells | PCB Revision Number.
        /// </summary>
        public byte PCBREV
        {
            set
            {
                _PCBREV.Set(value);
            }
            get
            {
                return (byte)_PCBREV.Get();
            }
        }
        /// <summary>
        /// Sets the channel selection for ETS rate
        /// </summary>
        public byte CHANNELSEL
        {
            set
            {
                _CHANNELSEL.Set(value);
            }
            get
            {
                return (byte)_CHANNELSEL.Get();
            }
        }

        public byte AUTOCHANGEINPUT
        {
            set
            {
                _AUTOCHANGEINPUT.Set(value);
            }
            get
            {
                return (byte)_AUTOCHANGEINPUT.Get();
            }
        }

        /// <summary>
        /// Sets the Channel Couple Register (CCR) to the desired value
        /// on AL4201C1NVRM PCB Rev C, and later, controls input direct-couple/capacitor value.
        /// <LI>Bit 3,  1=DC_coupled, 0=AC_coupled  
        /// <LI>bit 2= 1:= 50, 0= 1M</LI></UL>
        /// </summary>
        public byte ADCCOUPLE
        {
            set
            {
                _ADCCOUPLE.Set(value);
            }
            get
            {
                return (byte)_ADCCOUPLE.Get();
            }
        }
        /// <summary>
        /// Sets the Channel A 50 Ohm (A50TERM) Register to the desired value
        /// This bit allows termination (when set) of the input. An internal circuitry.
        /// </summary>
        public byte A50TERM
        {
            set
            {
                _A50TERM.Set(value);
            }
            get
            {
                return (byte)_A50TERM.Get();
            }
        }
        /// <summary>
        /// Sets the channel B couple register (BDCCOUPLE) bit to the desired value
        /// Bit 1= 1:=DC 0=AC This bit allows you to change the way the channel acts. The input can be set to DC coupled
        /// by setting this bit to 1. Otherwise it will be AC coupled.
        /// </summary>
        public byte BDCCOUPLE
        {
            set
            {
                _BDCCOUPLE.Set(value);
            }
            get
            {
                return (byte)_BDCCOUPLE.Get();
            }
        }
        /// <summary>
        /// Sets channel B 50 Ohm (B50TERM) register to the desired value
        /// This bit allows termination when set of the input. An internal circuitry.
        /// </summary>
        public byte B50TERM
        {
            set
            {
                _B50TERM.Set(value);
            }
            get
            {
                return (byte)_B50TERM.Get();
            }
        }
        /// <summary>
        /// Sets the video enable bit for the board. The video switch will be controlled using
        /// the VIDEOSEL register defined below.
        /// </summary>
        public byte VIDEOENA
        {
            set
            {
                _VIDEOENA.Set(value);
            }
            get
            {
                return (byte)_VIDEOENA.Get();
            }
        }
        /// <summary>
        /// Sets the video select bit. Legal values are </p><UL>0 = Turn the video output off (High Impedance)
        /// <LI>1 = FPGA AndD8 Video Bus out to the Backplane
        /// <LI>2 = Use the AL210C_VIDEOA bus and output on the Backplane
        /// <LI>3 = Use the AL210C_VIDEOD bus and output on the Backplane
        /// <LI>4 - Use the ALPHA trigger bits and output on the Backplane
        /// <LI>5 - Use the BETA trigger bits and output on the Backplane
        /// <LI>6 - Use the ALPHA or BETA trigger bit and output on the Backplane
        /// <LI>7 - Reserved
        /// </UL>
        /// </summary>
        public byte VIDEOSEL
        {
            set
            {
                _VIDEOSEL.Set(value);
            }
            get
            {
                return (byte)_VIDEOSEL.Get();
            }
        }
        /// <summary>
        /// Sets the Channel Control Register (CCR) to the desired value
        /// </summary>
        public byte CCR
        {
            set
            {
                _CCR.Set(value);
            }
            get
            {
                return (byte)_CCR.Get();
            }
        }

        /// <summary>
        /// Returns the current lock value of the PLL.
        /// </summary>
        public byte PLLSTATUS
        {
            get
            {
                return (byte)_PLLSTATUS.Get();
            }
        }
        /// <summary>
        /// Sets the Phase-Locked Loop Control (PLLCILE) bit to the desired value
        /// This bit allows you to force the locking mechanism to a lock state
        /// </summary>
        public byte PLLCILE
        {
            set
            {
                _PLLCILE.Set(value);
            }
            get
            {
                return (byte)_PLLCILE.Get();
            }
        }
        /// <summary>
        /// Sets the Phase-Locked Loop Sample Rate Doubler (PLLSD) bit to the desired value
        /// </summary>
        public byte PLLSD
        {
            set
            {
                _PLLSD.Set(value);
            }
            get
            {
                return (byte)_PLLSD.Get();
            }
        }
        /// <summary>
        /// Sets the Phase-Locked Loop Sample Rate Multiplier (PLLSC) bit to the desired value
        /// </summary>
        public byte PLLSC
        {
            set
            {
                _PLLSC.Set(value);
            }
            get
            {
                return (byte)_PLLSC.Get();
            }
        }
        /// <summary>
        /// Select a clock source for the sample rate divider. Bits 1=(2)1,0=(1)0, 0=FPGA clock, 1=External clock, 2=External VCO
        /// Default=0
        /// </summary>
        public byte CMS
        {
            set
            {
                _CMS.Set(value);
            }
            get
            {
                return (byte)_CMS.Get();
            }
        }
        /// <summary>
        /// Sets the 6dB Gain Attenuation bit to the desired value
        /// </summary>
        public byte TGC6dBGAIN
        {
            set
            {
                _TGCGAIN.Set(value);
            }
            get
            {
                return (byte)_TGCGAIN.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Reset bit to the desired value. The SST code sets this bit high/low after calulation has occured in order to reset the registers.
        /// </summary>
        public byte TGCRESET
        {
            set
            {
                _TGCRESET.Set(value);
            }
            get
            {
                return (byte)_TGCRESET.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Enable bit to the desired value
        /// </summary>
        public byte TGCENABLE
        {
            set
            {
                _TGCENABLE.Set(value);
            }
            get
            {
                return (byte)_TGCENABLE.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Follow waveform bit to the desired value</p><UL><B>
        /// 0 = No follow</LI>
        /// 1 = Gate Rising</LI>
        /// 2 = Gate Falling</LI>
        /// 3 = Invalid Value</LI></UL></p>
        /// </summary>
        public byte TGCFOLLOW
        {
            set
            {
                _TGCFOLLOW.Set(value);
            }
            get
            {
                return (byte)_TGCFOLLOW.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Threshold/Gated bit to the desired value</p><UL>
        /// 0 = Gated</LI>
        /// 1 = Threshold</LI>
        /// </summary>
        public byte TGCTHRES
        {
            set
            {
                _TGCTHRES.Set(value);
            }
            get
            {
                return (byte)_TGCTHRES.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Hold offset Time to the desired value
        /// </summary>
        public ushort TGCAPH
        {
            set
            {
                _TGCAPH.Set(value);
            }
            get
            {
                return (ushort)_TGCAPH.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Table gated window
        /// </summary>
        public uint TGCAPTW
        {
            set
            {
                _TGCAPTW.Set(value);
            }
            get
            {
                return _TGCAPTW.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Table write Address
        /// </summary>
        public uint TGCAPADDR
        {
            set
            {
                _TGCAPADDR.Set(value);
            }
            get
            {
                return _TGCAPADDR.Get();
            }
        }
        /// <summary>
        /// Sets the TGC table value to the desired value
        /// </summary>
        public uint TGCAPVALUE
        {
            set
            {
                _TGCAPVALUE.Set(value);
            }
            get
            {
                return _TGCAPVALUE.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Select which profile to look at to the desired value
        /// </summary>
        public byte TGCPROFILESELECT
        {
            set
            {
                _TGCPROFILESELECT.Set(value);
            }
            get
            {
                return (byte)_TGCPROFILESELECT.Get();
            }
        }
        /// <summary>
        /// Sets the TGC Enable dual profiles to the desired value
        /// </summary>
        public byte TGCDUALPROFILE
        {
            set
            {
                _TGCDUALPROFILE.Set(value);
            }
            get
            {
                return (byte)_TGCDUALPROFILE.Get();
            }
        }
        /// <summary>
        /// Show the overall value of the accumulator in a debug situation. This is the true value with no pedestal considered.Part of the over Dataword interface using UBUS
        /// </summary>
        public uint DATA
        {
            get
            {
                return _DATA.Get();
            }
        }
        /// <summary>
        /// Allows you to see the number of bytes that have been clocked into the accumulator. Part of the over Dataword interface using UBUS
        /// </summary>
        public byte FCC
        {
            set
            {
                _FCC.Set(value);
            }
            get
            {
                return (byte)_FCC.Get();
            }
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
            set
            {
                _FCCCONF.Set(value);
                System.Threading.Thread.Sleep(50);
            }
            get
            {
                System.Threading.Thread.Sleep(50);
                return (byte)_FCCCONF.Get();
            }
        }
        public byte FCCDATA
        {
            set
            {
                _FCCDATA.Set(value);
            }
            get
            {
                return (byte)_FCCDATA.Get();
            }
        }
        public byte DUALTRIGGERENABLE
        {
            set
            {
                _DUALTRIGGERENABLE.Set(value);
            }
            get
            {
                return (byte)_DUALTRIGGERENABLE.Get();
            }
        }

        public ushort DUALTRIGGERDELAY1
        {
            set
            {
                _DUALTRIGGERDELAY1.Set(value);
            }
            get
            {
                return (ushort)_DUALTRIGGERDELAY1.Get();
            }
        }

        public ushort DUALTRIGGERDELAY2
        {
            set
            {
                _DUALTRIGGERDELAY2.Set(value);
            }
            get
            {
                return (ushort)_DUALTRIGGERDELAY2.Get();
            }
        }

        public ushort DUALTRIGGERDELAY3
        {
            set
            {
                _DUALTRIGGERDELAY3.Set(value);
            }
            get
            {
                return (ushort)_DUALTRIGGERDELAY3.Get();
            }
        }

        public ushort DUALTRIGGERDELAY4
        {
            set
            {
                _DUALTRIGGERDELAY4.Set(value);
            }
            get
            {
                return (ushort)_DUALTRIGGERDELAY4.Get();
            }
        }

        /// <summary>
        /// Verifies that the board is an AL212 or AL2124.
        /// </summary>
        protected virtual void CheckDeviceID()
        {
            if (DeviceID != 0x902C && DeviceID != 0x102C)
                throw new exHardware("DeviceID does not match an AL212 or AL2124");
        }

        /// <summary>
        /// Loads a TGC gain/offset profile into the board.
        /// </summary>
        public void SetTGC(short Gain, short[] Gains, short Offset, short[] Offsets, eTGCMode Mode, ushort GateStart, ushort Holdoff, bool SecondaryProfile)
        {
            TGCENABLE = 0;
            if (!SecondaryProfile)
            {
                TGCAPADDR = 0;
                TGCFOLLOW = (byte)(Mode == eTGCMode.Absolute ? 0 : 1);
                TGCTHRES = (byte)(Mode == eTGCMode.Gated_Rising ? 1 : 0);
                TGCAPTW = GateStart;
                TGCAPH = Holdoff;
            }
            else
            {
                TGCAPADDR = 0x10000;
            }

            uint tableValue;
            if (PCBREV >= 2)
                tableValue = (uint)((16383 - Gain) << 2 | Offset << 18);
            else
                tableValue = (uint)(Gain << 2 | Offset << 18);
            TGCAPVALUE = tableValue;

            for (int i = 0; i < Gains.Length; i++)
            {
                if (PCBREV >= 2)
                    tableValue = (uint)(((16383 - Gains[i]) << 2) + (Offsets[i] << 18));
                else
                    tableValue = (uint)((Gains[i] << 2) + (Offsets[i] << 18));
                TGCAPVALUE = tableValue;
            }

            TGCAPVALUE = tableValue | 1;
            TGCAPVALUE = tableValue | 1;
            TGCENABLE = 1;
        }

        #region Utility Functions
        /// <summary>
        /// Pauses execution by performing a number of register reads back to back.
        /// </summary>
        /// <param name="calls">Number of register reads to perform.</param>
        public void FPGADelay(int calls)
        {
            for (int i = 0; i < calls; i++)
                base.ReadByte(0);
        }
        protected void ProgramFPGA()
        {
            byte ChangingMask = 0x0d;
            byte ChangingValue = 0x00;

            byte FirstProg = 0x05;
            byte LastValue = 0x0d;

            byte[] bits = GetRBFArray();
            FCCCONF = 0;    // set Altera reset line to Low
            if ((FCC & ChangingMask) != ChangingValue)
            {
                throw new exFPGALoadFailed("FPGA Load Failed to Start.");
            }

            FCCCONF = 1;    // set Altera reset line to High

            for (int i = 0; i < bits.Length; i++)
            {
                if ((FCC & ChangingMask) != FirstProg)
                {
                    throw new exFPGALoadFailed(string.Format("FPGA Load Failed during Loading after {0} bytes.",i));
                }

                FCCDATA = (byte)bits[i];
            }

            System.Threading.Thread.Sleep(100); // Arbitrary but needed for FPGA to process
            if ((FCC & ChangingMask) != LastValue)
            {
                throw new exFPGALoadFailed("FPGA Load Failed to Finish.");
            }
        }
        protected override string ConfigTagName(ushort DeviceID)
        {
            if(DeviceID == 0x102C)
                    return "AL212_RBFFileName" ;
            else
                    return "AL2124_RBFFileName";
        }

        protected override string RBFResourceName(ushort DeviceID)
        {
            if(DeviceID == 0x102C)
                return "nsNorriRix.RBF_Files.al212_b_0_1_1c.rbf";
            else
                return "nsNorriRix.RBF_Files.al212_b_400_0_1_21.rbf";            
        }
        public void WEP()
        {
            // Actually writes the content of the registers to the SPROM on the board so that they will be persistent.
            P.SerialEepromWrite(pciEEPROM);
        }
        #endregion

        #region NRA interfaces
        protected class RegDac_212 : IRegDAC
        {
            IRegister DataReg;
            IRegister BusyReg;
            public RegDac_212(IRegister Data, IRegister Busy)
            {
                this.DataReg = Data;
                this.BusyReg = Busy;
            }
            #region IRegDAC Members

            public ushort Data
            {
                set { this.DataReg.Set(value); }
            }

            public bool Busy
            {
                get
                {
                    // return true if the busy bit is set
                    return BusyReg.Get() == 1;
                }
                set
                {
                    // a set of the busy register triggers the load bit.
                    BusyReg.Set(1);
                }
            }

            #endregion
        }
        protected class I2C_212 : II2C
        {
            #region I2C Interface

            IRegister Data_R;
            IRegister Clk_W;
            IRegister Drive_W;
            IRegister WriteProtect;
            byte PhantomData;
            bool busIDLE;

            public I2C_212(IRegister Data_R, IRegister Clk_W, IRegister Drive_W, IRegister WriteProtect)
            {
                this.Data_R = Data_R;
                this.Clk_W = Clk_W;
                this.Drive_W = Drive_W;
                this.WriteProtect= WriteProtect;
                this.busIDLE = true;
                // get the bus running
                Clk_W.Set(0);
                delay();
                Drive_W.Set(0);
            }

            public byte Data
            {
                get{return PhantomData;}
                set{PhantomData = value;}
            }

            private void delay()
            {
                TimeSpan span = new TimeSpan(20);
                System.Threading.Thread.Sleep(span);
            }

            private void MakeStart()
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

            private void MakeStop()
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

            public bool send_cmd(byte command)
            {
                bool retval = false;

                // sanity check
                if( busIDLE && (((command & 0x01)!=0) || ((command & 0x08)==0)))
                {
                    throw new exI2C("Command without START or READ_CMD on IDLE bus.");
                }

                // if this is a start, make it so
                if((command & 0x08)!=0)
                {
                    MakeStart();
                }

                if((command & 0x01)!=0)
                {     // read data
                    PhantomData = 0;
                    Drive_W.Set(0);
                    delay();
                    for(int i= 7; i>= 0; i--)
                    {
                        Clk_W.Set(0);
                        delay();
                        if(Data_R.Get()!=0)
                            PhantomData |= (byte)(1 << i);

                        Clk_W.Set(1);
                        delay();
                    }
                }
                else
                {   // write data
                    for(int i = 7; i>= 0; i--)
                    {
                        Drive_W.Set(((PhantomData & (0x01 << i)) != 0) ? 0U : 1U);
                        delay();

                        Clk_W.Set(0);
                        delay();
                        Clk_W.Set(1);
                        delay();
                    }
                }

                // Write ACK/NAK
                if((command & 0x02)!=0)
                {    // send ack: drive the line low
                    Drive_W.Set(1);
                }
                else
                {   // send nak: release the line
                    Drive_W.Set(0);
                }
                
                delay();
                Clk_W.Set(0);
                delay();

                // read ack
                retval = (Data_R.Get()==0);

                Clk_W.Set(1);
                delay();

                if((command & 0x04)!=0)
                {
                    MakeStop();
                }
                return retval;
            }
            #endregion
        }
        #endregion
    }
}
