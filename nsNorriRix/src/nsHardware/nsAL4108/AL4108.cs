/*
 * Runs a four-channel acquisition board. An acquisition-parameter object becomes FPGA register and
 * DAC writes, the board is armed, results come back over DMA, and the byte buffer is split into
 * one Result per trigger. CollectData calls StartCollection, which validates a clone of the
 * parameters, clears the board, programs it through ProgramAcqParams and enables acquisition. It
 * then calls CollectFreeRunData, which sizes and runs the DMA and parses each record with
 * ParseReturnData, and finally StopCollection. CalcDMASize and ParseReturnData must agree on the
 * record layout, and both use the validated clone's ProcessedTriggers to decide which triggers
 * carry a full waveform. Calibration words are read little-endian from fixed offsets in the user
 * EEPROM image, and virtual members let derived boards change granularity, sample width and
 * parsing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;

namespace nsNorriRix.nsHardware.nsAL4108
{	
	/// <summary>
	/// Implements the board interface and the processing-capabilities interface. PC hands back this
	/// same object as the capabilities view.
	/// </summary>
	[Serializable]
	public class AL4108 : IALBoard, SupportHW.IProcessingCaps
    {
        /// <summary>
        /// Set once by CreateHardware during construction. Every member reaches FPGA registers
        /// through hardware.FPGA, DAC channels through hardware.dacs by name, and calibration bytes
        /// through hardware.userEEPROM.Data, so nothing else works before it is assigned.
        /// </summary>
        public HW_4108 hardware;

        /// <summary>
        /// tsMainTrace gates control-flow messages, register dumps and parameter dumps. tsDataTrace
        /// gates hex dumps of DMA buffers. Each switch takes its level from the application's
        /// diagnostics configuration under the given switch name.
        /// </summary>
        public TraceSwitch tsMainTrace = new TraceSwitch("ALNHardware", "ALN Hardware");
        public TraceSwitch tsDataTrace = new TraceSwitch("ALNHardwareData", "ALN Hardware Data");

        #region Board Trace/Logging Functions

        /// <summary>
        /// Writes only when Log is true. Callers pass a switch level such as
        /// tsMainTrace.TraceVerbose, so the filtering happens at the call site. The category
        /// combines the current local time and the title.
        /// </summary>
        protected void LogMessage(Boolean Log, string Message, string Title)
        {
            if (Log)
                Trace.WriteLine(Message, string.Format("{0}:{1}", System.DateTime.Now.ToString(), Title));
        }

        /// <summary>
        /// Serializes the parameter object with the SOAP formatter into memory and writes the whole
        /// document as one trace entry. The parameter type must be serializable, or Serialize
        /// throws before anything is logged.
        /// </summary>
        protected void LogAcqParams(AcqParams_AL4108 ap)
        {
            MemoryStream t = new MemoryStream();
            SoapFormatter aFormatter = new SoapFormatter();
            aFormatter.Serialize(t, ap);
            byte[] b = t.ToArray();
            t.Close();
            // Each byte is widened to the char with the same code without text decoding, so ASCII
            // output reads normally and any multi-byte sequence shows up as separate characters.
            char[] x = new char[b.Length];
            for (int i = 0; i < x.Length; i++)
                x[i] = (char)b[i];
            String dx = new String(x);
            Trace.Write(dx, string.Format("{0}:{1}\n", System.DateTime.Now.ToString(), "AcqParams"));
        }

        /// <summary>
        /// Hex-dumps length bytes starting at data[start], 16 per line, with a "- " separator after
        /// the eighth byte of each line. Each line is prefixed with a six-digit hex offset counted
        /// from start, not from the buffer origin. The caller must keep start + length within data.
        /// </summary>
        protected void LogDataBlock(byte[] data, int start, int length)
        {
            Trace.WriteLine(string.Format("Start={0}, Length={1}", start, length), "DataBlock");
            string s = "000000: ";
            for (int i = 0; i < length; i++)
            {
                s = s + data[i + start].ToString("X2") + " ";
                // The separator goes after bytes 8, 24, 40 and so on. The second test keeps it off
                // the end of a line, where a new line starts instead.
                if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
                    s += "- ";
                if (((i + 1) % 16) == 0)
                {
                    Trace.WriteLine(s, "Data Dump");
                    // The prefix is the number of bytes already dumped. For example, after 16
                    // bytes the next line starts "000010: ".
                    s = (i + 1).ToString("X6") + ": ";
                }
            }
            // Flushes a partial final line. For length 20, one full line is written inside the
            // loop and the remaining 4 bytes here. For a multiple of 16, including 0, nothing
            // extra is written.
            if ((length % 16) != 0)
                Trace.WriteLine(s, "Data Dump");
        }

        /// <summary>
        /// Logs the most detailed level enabled on each switch. The chains test Verbose first
        /// because a higher level also sets the lower flags. A switch that is Off logs nothing.
        /// </summary>
        public void DisplayLogLevels()
        {
            if (tsMainTrace.TraceVerbose)
                LogMessage(true, "Verbose", "tsMainTrace");
            else if (tsMainTrace.TraceInfo)
                LogMessage(true, "Info", "tsMainTrace");
            else if (tsMainTrace.TraceWarning)
                LogMessage(true, "Warning", "tsMainTrace");
            else if (tsMainTrace.TraceError)
                LogMessage(true, "Error", "tsMainTrace");

            if (tsDataTrace.TraceVerbose)
                LogMessage(true, "Verbose", "tsDataTrace");
            else if (tsDataTrace.TraceInfo)
                LogMessage(true, "Info", "tsDataTrace");
            else if (tsDataTrace.TraceWarning)
                LogMessage(true, "Warning", "tsDataTrace");
            else if (tsDataTrace.TraceError)
                LogMessage(true, "Error", "tsDataTrace");
        }

        #endregion Board Trace/Logging Functions

        #region Board Constructor/Destructor

        /// <summary>
        /// Convenience constructor that always asks for the RBF to be loaded.
        /// </summary>
        public AL4108(Int64 BoardNumber) :
            this(BoardNumber, true) { }
                
        /// <summary>
        /// Order matters here: logging first, then CreateHardware, then registers and diagnostics,
        /// which all need hardware.
        /// </summary>
        public AL4108(Int64 BoardNumber, Boolean LoadRBF)
        {
            LogMessage(tsMainTrace.TraceInfo, string.Format("Board {0}", BoardNumber), "Creating 4108");
            DisplayLogLevels();
            // CreateHardware is virtual and runs from the base constructor, so an override
            // executes before any derived constructor body and cannot rely on fields that body
            // sets.
            CreateHardware(BoardNumber, LoadRBF);

            hardware.FPGA.ADIMODE = 0;
            // The Diagnostics argument is evaluated before LogMessage checks the flag. Every
            // construction therefore reads the test A/D channels and dumps the FPGA registers,
            // even with tracing off.
            LogMessage(tsMainTrace.TraceInfo, Diagnostics, "Diagnostics");
        }

        ~AL4108()
        {
        }

        /// <summary>
        /// Factory for the hardware object, passing the RBF flag straight through. Derived boards
        /// can override it to create a different hardware instance.
        /// </summary>
        protected virtual void CreateHardware(Int64 BoardNumber, Boolean LoadRBF)
        {
            hardware = new HW_4108(BoardNumber, LoadRBF);
        }

        #endregion

        #region Board Properties

        /// <summary>
        /// Returns this instance, so capability queries and board control act on the same object.
        /// </summary>
        public SupportHW.IProcessingCaps PC { get { return this; } }

        /// <summary>
        /// Reads EEPROM bytes 5 to 8 as a little-endian 32-bit value with byte 8 most significant.
        /// Bytes 0x39, 0x30, 0x00, 0x00 give 0x3039, which is 12345. If byte 8 is 0x80 or above,
        /// the int is negative.
        /// </summary>
        public int SerialNumber
        {
            get
            {
                int Ser = (hardware.userEEPROM.Data[8] << 24) |
                          (hardware.userEEPROM.Data[7] << 16) |
                          (hardware.userEEPROM.Data[6] << 8) |
                           hardware.userEEPROM.Data[5];
                return Ser;
            }
        }

        /// <summary>
        /// Virtual, so derived boards can report their own name. subSystemID 1 selects the T
        /// variant string and any other ID gives the base name. Diagnostics and DiagnosticsBurnIn
        /// both use it as their header.
        /// </summary>
        public virtual string BoardType
        {
            get
            {
                if (hardware.FPGA.subSystemID == 1)
                    return "AL4108T";
                else
                    return "AL4108";
            }
        }

        public int FPGAVersion { get { return (int)hardware.FPGA.FPGAVERSION; } }

        public int OEMNumber
        {
            get { return (int)hardware.FPGA.OEMNumber; }
            set { hardware.FPGA.OEMNumber = (int)value; }
        }

        /// <summary>
        /// The setter truncates to ushort before writing the FPGA, which also changes what
        /// BoardType reports.
        /// </summary>
        public int subSystemID
        {
            get { return hardware.FPGA.subSystemID; }
            set { hardware.FPGA.subSystemID = (ushort)value; }
        }

        /// <summary>
        /// The setter casts to short, so 40000 is stored as -25536 and read back that way.
        /// </summary>
        public int subVendorID
        {
            get { return hardware.FPGA.subVendorID; }
            set { hardware.FPGA.subVendorID = (short)value; }
        }

        /// <summary>
        /// Little-endian 16-bit number in EEPROM bytes 12 and 13. The setter changes only the
        /// in-memory EEPROM image and the FPGA oldCustomerNumber register.
        /// </summary>
        public int CustomerNumber
        {
            get { return hardware.userEEPROM.Data[12] + (hardware.userEEPROM.Data[13] << 8); }
            set
            {
                // Only the low 16 bits survive. Setting 70000 (0x11170) stores bytes 0x70 and
                // 0x11, so the getter returns 0x1170, which is 4464.
                hardware.userEEPROM.Data[12] = (byte)((value) & 0xFF);
                hardware.userEEPROM.Data[13] = (byte)((value)>>8);
                hardware.FPGA.oldCustomerNumber = (ushort)value;
            }
        }

        /// <summary>
        /// The three dump methods delegate to the FPGA object and return its text.
        /// </summary>
        public string DumpFPGARegs()
        {
            return hardware.FPGA.DumpRegsFullDesg(true);
        }

        public string DumpPLXRegs()
        {
            return hardware.FPGA.PLXDumpRegs();
        }

        public string DumpPciConfig()
        {
            return hardware.FPGA.DumpPciConfig();
        }

        /// <summary>
        /// Builds a text report on every get: header, library version field, PLX type, serial and
        /// customer numbers, FPGA version in hex, a PLL warning, supply voltages from test A/D
        /// channels 0 to 13 plus a read of channel 15, and a full FPGA register dump. Each read
        /// samples the hardware, so two gets can differ.
        /// </summary>
        public string Diagnostics
        {
            get
            {
                string r = BoardType + " Diagnostics\n";
                r += "------------------\n";
                r += "   DEBUG Build\n";                
                r += "------------------\n";
                Version ver = new Version();
                // Splits the version text into at most four comma-separated parts and prints the
                // second. The text must contain at least one comma, or indexing sa[1] throws.
                string[] sa = ver.FullName().Split(new char[] { ',' }, 4);
                r += string.Format("ALN_Hardware{0}\n\n", sa[1]);
                r += string.Format(" ALPLX Type:\n  {0}\n\n", hardware.FPGA.P);

                r += "Serial Number : " + SerialNumber.ToString() + '\n';
                r += "Customer #    : " + CustomerNumber.ToString() + '\n';
                r += "FPGA Version  : " + FPGAVersion.ToString("X6") + '\n';
                // The PLL line appears only when the status register reads 0. A locked PLL adds
                // nothing to the report.
                if (hardware.FPGA.PLLSTATUS == 0)
                {
                    r += "PLL Status  : UNLOCKED\n";
                }

                r += "\n        Voltages\n";
                r += "----------------------------\n";
                r += String.Format("+12V Bus supply         {0, 5:F1}V\n", hardware.ReadTestAD(0));
                r += String.Format("-12V Bus supply         {0, 5:F1}V\n", hardware.ReadTestAD(1));

                r += String.Format("+5.0V Bus supply        {0, 5:F1}V\n", hardware.ReadTestAD(2));
                r += String.Format("+3.3V Bus supply        {0, 5:F1}V\n", hardware.ReadTestAD(3));

                r += String.Format("+3.3V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(4));
                r += String.Format("+1.5V FPGA supply       {0, 5:F1}V\n", hardware.ReadTestAD(5));

                r += String.Format("+4.5V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(6));
                r += String.Format("-5.5V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(7));

                r += String.Format("+2.5V PCI and DDC       {0, 5:F1}V\n", hardware.ReadTestAD(8));
                r += String.Format("+2.5V DAC reference     {0, 5:F1}V\n", hardware.ReadTestAD(9));

                r += String.Format("+3.3V PLL supply        {0, 5:F1}V\n", hardware.ReadTestAD(10));
                r += String.Format("PLL tune voltage        {0, 5:F1}V\n", hardware.ReadTestAD(11));

                r += String.Format("A/D Common mode         {0, 5:F1}V\n", hardware.ReadTestAD(12));
                // Test channel 13 is labelled by board revision: revision 0 reports it as the
                // video rectifier bias and later revisions as the oscillator supply.
                if (hardware.FPGA.BoardRevision == 0)
                    r += String.Format("Video rectifier bias    {0, 5:F1}V\n", hardware.ReadTestAD(13));
                else
                    r += String.Format("+3.3V oscillator supply {0, 5:F1}V\n", hardware.ReadTestAD(13));
                double Temp = hardware.ReadTestAD(15);

                r += "\n       FPGA Registers\n";
                r += "----------------------------\n";
                r += DumpFPGARegs();
                return r;
            }
        }

        /// <summary>
        /// Same voltage section as Diagnostics, including the revision-dependent label for channel
        /// 13. It leaves out the version, identity and PLL lines and the register dump, so it costs
        /// only the A/D reads.
        /// </summary>
        public string DiagnosticsBurnIn
        {
            get
            {
                string r = BoardType + " Burnin\n";
                r += "------------------\n";

                r += "\n        Voltages\n";
                r += "----------------------------\n";
                r += String.Format("+12V Bus supply         {0, 5:F1}V\n", hardware.ReadTestAD(0));
                r += String.Format("-12V Bus supply         {0, 5:F1}V\n", hardware.ReadTestAD(1));

                r += String.Format("+5.0V Bus supply        {0, 5:F1}V\n", hardware.ReadTestAD(2));
                r += String.Format("+3.3V Bus supply        {0, 5:F1}V\n", hardware.ReadTestAD(3));

                r += String.Format("+3.3V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(4));
                r += String.Format("+1.5V FPGA supply       {0, 5:F1}V\n", hardware.ReadTestAD(5));

                r += String.Format("+4.5V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(6));
                r += String.Format("-5.5V analog supply     {0, 5:F1}V\n", hardware.ReadTestAD(7));

                r += String.Format("+2.5V PCI and DDC       {0, 5:F1}V\n", hardware.ReadTestAD(8));
                r += String.Format("+2.5V DAC reference     {0, 5:F1}V\n", hardware.ReadTestAD(9));

                r += String.Format("+3.3V PLL supply        {0, 5:F1}V\n", hardware.ReadTestAD(10));
                r += String.Format("PLL tune voltage        {0, 5:F1}V\n", hardware.ReadTestAD(11));

                r += String.Format("A/D Common mode         {0, 5:F1}V\n", hardware.ReadTestAD(12));
                if (hardware.FPGA.BoardRevision == 0)
                    r += String.Format("Video rectifier bias    {0, 5:F1}V\n", hardware.ReadTestAD(13));
                else
                    r += String.Format("+3.3V oscillator supply {0, 5:F1}V\n", hardware.ReadTestAD(13));
                double Temp = hardware.ReadTestAD(15);
                return r;
            }
        }

        /// <summary>
        /// Fixed at 4. This matches the four follower register sets written in
        /// ProgramProcessingSection and the four follower dwords parsed in ParseReturnData.
        /// </summary>
        public int NumFollowers { get { return 4; } }

        /// <summary>
        /// Peak detector and gate counts come from FPGA registers, so they reflect the loaded FPGA
        /// image, not constants.
        /// </summary>
        public int NumPeakDetectors { get { return hardware.FPGA.NGPR; } }

        public int NumSPPeakDetectors { get { return hardware.FPGA.NSPR; } }

        public int NumGatesPerPeakDetector { get { return (int)hardware.FPGA.PDGATENUM; } }

        #endregion

        #region AcqParameter Helper Functions

        /// <summary>
        /// Converts millivolts to offset DAC counts at 0.172 mV per count, truncating toward zero.
        /// 100 mV gives 581.39, which becomes 581, and -100 mV gives -581.
        /// CalcThresholdTriggerRange uses the same scale to turn counts back into millivolts.
        /// </summary>
        public int CalcInputOffset(int mV)
        {
            return (int)(mV / 0.172);
        }

        /// <summary>
        /// Maps a BNC trigger level in millivolts to a 12-bit DAC code centred on 2048, then clamps
        /// it to 0..4095.
        /// </summary>
        public int CalcBNCTriggerRange(int mV)
        {
            int val = 0;
            // Revision 0 uses an inverted scale of 4096 codes per 8070 mV: 1000 mV gives 2048 -
            // 507 = 1541. Later revisions use a rising slope of 3 mV per code: 1000 mV gives 2048
            // + 333 = 2381.
            if (hardware.FPGA.BoardRevision == 0)
                val = 2048 - (int)(4096 * ((double)mV / 8070.0));
            else
                val = 2048 + (int)(mV / 3.0);

            // Clamping keeps out-of-range requests at the DAC limits instead of wrapping.
            if (val < 0) val = 0;
            if (val > 4095) val = 4095;
            return val;
        }

        /// <summary>
        /// Turns a threshold in millivolts into a 12-bit DAC code relative to the channel's input
        /// offset and range. A full input range spans 3476 codes, inverted about 2048, and the
        /// result is clamped to 0..4095.
        /// </summary>
        public int CalcThresholdTriggerRange(int Thres_mV, int inOffset_cnt, double inRange_mV)
        {
            double offset_mV = inOffset_cnt * .172;
            // Threshold 100 mV, offset 0 and range 200 mV give 0.5 × 3476 = 1738, so the code is
            // 2048 - 1738 = 310. Lowering the threshold to -100 mV gives 3786.
            int val = 2048 - (int)(((Thres_mV - offset_mV) / inRange_mV) * 3476);
            if (val > 4095)
                val = 4095;
            else if (val < 0)
                val = 0;
            return val;
        }

        /// <summary>
        /// Returns a calibrated gain code for a requested input range between 20 and 2000 mV. Seven
        /// EEPROM gain words are stored per channel, one per nominal range. An exact match returns
        /// the stored word, and anything in between is interpolated on a logarithmic millivolt
        /// scale.
        /// </summary>
        public Int16 CalcInputRange(int chan, int mV, Boolean VideoRec)
        {
            Int16[] Gains = new Int16[7];
            Int16[] InputRanges = new Int16[] { 2000, 1000, 500, 200, 100, 50, 20 };
            // Each channel owns a 68-byte EEPROM block starting at 16 (16, 84, 152, 220), the same
            // bases ProgramChannelParams uses. VideoRec selects a table 18 bytes further in.
            int Index = 16 + 68 * chan + ((VideoRec) ? 18 : 0);

            for (int i = 0; i < 7; i++)
            {
                // Gain word i sits little-endian at Index + 6 + 2i. A word of 0x8000 or above
                // becomes a negative Int16.
                Gains[i] = (Int16)((hardware.userEEPROM.Data[Index + 7 + (i * 2)] << 8) + hardware.userEEPROM.Data[Index + 6 + (i * 2)]);
            }

            // Ranges above 2000 mV or below 20 mV throw before any interpolation.
            if (mV > InputRanges[0] || mV < InputRanges[6])
            {
                throw new exHardware("Invalid InputRange");
            }
            
            // The search starts at the smallest range and walks to larger ones, stopping at the
            // first nominal range at or above mV. For 300 mV it stops at index 2 (500 mV), so
            // index 3 (200 mV) is the lower neighbour. x + 1 stays in bounds because 20 mV exits
            // through the equality branch.
            int x = 6;
            while (mV > InputRanges[x])
            {
                x--;
                if (x < 0)
                { throw new exHardware("index reduced to below zero in CalcInputRange"); }
            }

            // An exact nominal value, such as 500, returns that stored word unchanged.
            if (mV == InputRanges[x])
                return Gains[x];
            else
            {
                // xLow holds the larger bracketing range and xHigh the smaller. The formula yields
                // yHigh at xHigh and yLow at xLow. With gains 1000 at 500 mV and 1400 at 200 mV, m
                // = -400 / ln(0.4) ≈ 436.5, so 300 mV gives 1400 - 436.5 × ln(1.5) ≈ 1223.
                double xHigh = InputRanges[x + 1];
                double xLow = InputRanges[x];
                double yHigh = Gains[x + 1];
                double yLow = Gains[x];
                double m = ((yLow - yHigh) / Math.Log(xHigh / xLow));
                Int16 ret = (Int16)(yHigh - (m * Math.Log(mV / xHigh)));
                return ret;
            }
        }

        /// <summary>
        /// Same bracket search and range checks as CalcInputRange. It reads the seven words 18
        /// bytes further into the channel's table, at Index + 24 + 2i, and interpolates linearly in
        /// millivolts rather than logarithmically.
        /// </summary>
        public Int16 CalcVideoBalance(int chan, int mV, Boolean VideoRec)
        {
            Int16[] Gains = new Int16[7];
            Int16[] InputRanges = new Int16[] { 2000, 1000, 500, 200, 100, 50, 20 };
            // With VideoRec set, the words are read 36 bytes past the channel block's
            // start-of-table position.
            int Index = 16 + 68 * chan + ((VideoRec) ? 18 : 0);

            for (int i = 0; i < 7; i++)
            {
                Gains[i] = (Int16)((hardware.userEEPROM.Data[Index + 7 + 18 + (i * 2)] << 8) + hardware.userEEPROM.Data[Index + 6 + 18 + (i * 2)]);
            }

            if (mV > InputRanges[0] || mV < InputRanges[6])
            {
                throw new exHardware("Invalid InputRange");
            }

            int x = 6;
            while (mV > InputRanges[x])
            {
                x--;
                if (x < 0)
                { throw new exHardware("index reduced to below zero in CalcVideoBalance"); }
            }

            if (mV == InputRanges[x])
                return Gains[x];
            else
            {
                double xHigh = InputRanges[x + 1];
                double xLow = InputRanges[x];
                double yHigh = Gains[x + 1];
                double yLow = Gains[x];
                // Straight line through the two bracketing points. With 500 at 500 mV and 200 at
                // 200 mV, m = 1 and b = 0, so 300 mV returns 300. The result is truncated when
                // cast to Int16.
                double m = ((yLow - yHigh) / (xLow - xHigh));
                double b = yHigh - xHigh * ((yLow - yHigh) / (xLow - xHigh));

                Int16 ret = (Int16)((m * mV) + b);
                return ret;
            }
        }

        #endregion AcqParameter Helper Functions

        #region Acquisition Related Functions 
        
        /// <summary>
        /// The getter decodes TRIGSRC 0 to 4 and returns Undefined for any other register value.
        /// The setter writes TRIGSRC together with BNC and SMC connector routing for each mode.
        /// Several modes share a TRIGSRC value, so reading back after setting ManualSoftware or
        /// SoftwareSMCOutDisable yields Software, and every BNC variant reads back as BNC.
        /// </summary>
        private eTriggerMode TriggerSource
        {
            get 
            {
                switch (hardware.FPGA.TRIGSRC)
                {
                    case (0):
                        return eTriggerMode.Software;
                    case (1):
                        return eTriggerMode.SMC;
                    case (2):
                        return eTriggerMode.BNC;
                    case (3):
                        return eTriggerMode.Encoder;
                    case (4):
                        return eTriggerMode.Threshold;
                    default:
                        return eTriggerMode.Undefined;
                }
            }
            // Modes without a case leave every routing register as it was.
            set
            {
                switch (value)
                {
                    // Software and ManualSoftware program identical routing. The board
                    // distinguishes them only through later calls, such as CollectFreeRunData
                    // issuing software triggers only for Software and SoftwareSMCOutDisable.
                    case ((eTriggerMode.Software)):
                    case ((eTriggerMode.ManualSoftware)):
                        hardware.FPGA.TRIGSRC = 0;
                        hardware.FPGA.BNCSRC = 7;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 7;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // Identical to Software except SMCOUT is 0 instead of 3.
                    case ((eTriggerMode.SoftwareSMCOutDisable)):
                        hardware.FPGA.TRIGSRC = 0;
                        hardware.FPGA.BNCSRC = 7;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 7;
                        hardware.FPGA.SMCOUT = 0;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // SMC and SMC_Sync differ only in BNCSRC: 1 here and 7 for SMC_Sync.
                    case ((eTriggerMode.SMC)):
                        hardware.FPGA.TRIGSRC = 1;
                        hardware.FPGA.BNCSRC = 1;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 0;
                        hardware.FPGA.SMCOUT = 0;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    case ((eTriggerMode.SMC_Sync)):
                        hardware.FPGA.TRIGSRC = 1;
                        hardware.FPGA.BNCSRC = 7;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 0;
                        hardware.FPGA.SMCOUT = 0;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // BNC-input modes turn the BNC output off (BNCOUTEN 0), set BNCTERM 1 and
                    // leave BNCPOL as it was. BNC and BNC_Sync differ only in SMCSRC: 2 versus 7.
                    case ((eTriggerMode.BNC)):
                        hardware.FPGA.TRIGSRC = 2;
                        hardware.FPGA.BNCSRC = 0;
                        hardware.FPGA.BNCOUTEN = 0;
                        hardware.FPGA.BNCOUT = 0;
                        hardware.FPGA.BNCTERM = 1;
                        hardware.FPGA.SMCSRC = 2;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    case ((eTriggerMode.BNC_Sync)):
                        hardware.FPGA.TRIGSRC = 2;
                        hardware.FPGA.BNCSRC = 0;
                        hardware.FPGA.BNCOUTEN = 0;
                        hardware.FPGA.BNCOUT = 0;
                        hardware.FPGA.BNCTERM = 1;
                        hardware.FPGA.SMCSRC = 7;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    case (eTriggerMode.Encoder):
                        hardware.FPGA.TRIGSRC = 3;
                        hardware.FPGA.BNCSRC = 7;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 7;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    case (eTriggerMode.Threshold):
                        hardware.FPGA.TRIGSRC = 4;
                        hardware.FPGA.BNCSRC = 4;
                        hardware.FPGA.BNCOUTEN = 1;
                        hardware.FPGA.BNCOUT = 3;
                        hardware.FPGA.BNCPOL = 1;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 4;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // Same BNC input setup as BNC, with SMCSRC 3.
                    case (eTriggerMode.BNC_QTRIGtoSMC):
                        hardware.FPGA.TRIGSRC = 2;
                        hardware.FPGA.BNCSRC = 0;
                        hardware.FPGA.BNCOUTEN = 0;
                        hardware.FPGA.BNCOUT = 0;
                        hardware.FPGA.BNCTERM = 1;
                        hardware.FPGA.SMCSRC = 3;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // Leaves BNCTERM at 0 and sets SMCSRC 5. StartCollection switches SMCSRC to 6
                    // once acquisition is enabled, and StopCollection puts 5 back.
                    case (eTriggerMode.BNC_wSMC_Enable):
                        hardware.FPGA.TRIGSRC = 2;
                        hardware.FPGA.BNCSRC = 0;
                        hardware.FPGA.BNCOUTEN = 0;
                        hardware.FPGA.BNCOUT = 0;
                        hardware.FPGA.BNCTERM = 0;
                        hardware.FPGA.SMCSRC = 5;
                        hardware.FPGA.SMCOUT = 3;
                        hardware.FPGA.SMCPOL = 1;
                        break;
                    // Writes no routing here. ProgramAcqParams programs ATC, BNCCON and SMCCON
                    // directly from AdvancedTriggerValue for this mode.
                    case (eTriggerMode.Advanced):
                        break;
                }
            }
        }

        /// <summary>
        /// Number of samples validate subtracts from the scaled start to choose between
        /// post-trigger delay and pre-trigger capture. It is virtual so derived boards can change
        /// it.
        /// </summary>
        protected virtual int cPostTriggerDelayCorrection { get { return (68); } }

        /// <summary>
        /// Converts the validated start and length into FPGA counters. The delay is split into
        /// coarse units of 64 ticks and a fine remainder of 0 to 63, and the acquisition length is
        /// expressed in the same coarse units. Derived fields come from validate, so this must only
        /// receive its output.
        /// </summary>
        protected virtual void ProgramAcqLength(AcqParams_AL4108 ap)
        {
            // Multiplying the sample count by Divider converts samples into base clock ticks.
            int Divider = ap.SampleRateDivisor + 1;
            int Timer = ap.CorrectedAcqLength;
            bool PreTrig = ap.PreTrigger;

            int CacqLen = 0;
            int Cpostd = 0;
            byte Fpostd = 0;

            // Add in functionality for pre and multiple triggers
            int MTC = ap.MultiTriggerCount;
            int MTH = ap.MultiTriggerHoldoff;

            if (PreTrig)
            {
                // In pre-trigger mode the fine delay is mirrored. CorrectedStart 200 gives Fpostd
                // = 63 - 8 = 55 and Cpostd = 3, and with Timer 1000 and Divider 1, CacqLen = 1198
                // / 64 = 18.
                Fpostd = (byte)(63 - (ap.CorrectedStart % 64));
                Cpostd = ap.CorrectedStart / 64;

                // The coarse length must exceed Cpostd + 1, so it is raised to Cpostd + 2 when the
                // formula gives a smaller value.
                CacqLen = ((Timer * Divider) + Fpostd + 127 + (16 * Divider)) / 64;
                if (CacqLen <= (Cpostd + 1))
                    CacqLen = Cpostd + 2;
            }
            else
            {
                // Post-trigger example: CorrectedStart 200 gives Fpostd 8 and Cpostd 3. Timer 1000
                // and Divider 1 give CacqLen = (1000 + 8 + 127 + 16) / 64 = 17.
                Fpostd = (byte)(ap.CorrectedStart % 64);
                Cpostd = ap.CorrectedStart / 64;

                CacqLen = ((Timer * Divider) + Fpostd + 127 + (16 * Divider)) / 64;
            }

            if (PreTrig)
                hardware.FPGA.PRETRIGGER = 1;
            else
                hardware.FPGA.PRETRIGGER = 0;

            hardware.FPGA.FPOSTDELAY = Fpostd;
            hardware.FPGA.CPOSTDELAY = (uint)Cpostd;
            hardware.FPGA.CACQLEN = (uint)CacqLen;
            // ACQLEN holds the length in ticks minus 2, so 1000 samples at Divider 1 are written
            // as 998.
            hardware.FPGA.ACQLEN = (uint)((Timer * Divider) - 2);
            hardware.FPGA.WDGOFF = (uint)ap.WaveformStart;
            hardware.FPGA.WDGLEN = (uint)ap.WaveformLength;
            hardware.FPGA.WDGNA = (uint)(ap.FullWaveFormDownloads);
            // Number of records of CacqLen + 1 coarse units that fit in 524288. CacqLen 17 gives
            // 29127.
            hardware.FPGA.NUMWF = (uint)(524288 / (CacqLen + 1));
            
            // A positive holdoff turns on multi-triggering. A count of 0 becomes 1, and the
            // holdoff is raised to at least 32 × (Cpostd + CacqLen + 3) + 10, which is 746 for
            // Cpostd 3 and CacqLen 17. Without a holdoff the count is forced to 1 and MTH stays 0.
            if (ap.MultiTriggerHoldoff > 0)
            {
                if (ap.MultiTriggerCount == 0)
                    MTC = 1;
                if (ap.MultiTriggerHoldoff < (32 * (Cpostd + CacqLen + 3) + 10))
                    MTH = (32 * (Cpostd + CacqLen + 3) + 10);
            }
            else
                MTC = 1;

            // The registers hold count minus 1 and holdoff minus 2. With MTH 0 the subtraction
            // gives -2, which the uint cast writes as 0xFFFFFFFE.
            hardware.FPGA.MTCNT = (Byte)(MTC - 1);
            hardware.FPGA.MTHOLDOFF = (uint)(MTH - 2);
        }

        // Override in children classes, have access to all 4 channels locally
        protected virtual void ProgramChannelParams(AcqParams_AL4108 ap)
        {
            // Writes every channel's analogue settings. Each DAC code is the requested value plus
            // a calibration base from that channel's 68-byte EEPROM block. Channels A and B have a
            // selectable input range with per-range calibration words for source 2. Channels C and
            // D only switch between the source-1 words and the default words.
            ChanParams_AL4108 cp;
            int ADJIndex;

            cp = ap.ChanParams[0];
            ADJIndex = 16;
            // The input offset DAC gets cp.InputOffset plus the little-endian word at the block
            // start. The sum is cast to UInt16, so it wraps to 16 bits.
            hardware.dacs["A_InputOffset"] = (UInt16)(cp.InputOffset + (hardware.userEEPROM.Data[ADJIndex + 1] << 8) + hardware.userEEPROM.Data[ADJIndex]);
            hardware.dacs["A_VideoBalance"] = (UInt16)cp.VideoBalance;
            hardware.dacs["A_ThresholdTrigRef"] = (UInt16)cp.SignalThreshold;

            // AC coupling writes 0 to the DC-coupling bit and DC coupling writes 1. The 50-ohm and
            // source fields copy the parameters directly.
            hardware.FPGA.ADCCOUPLE = (byte)(cp.ACCoupled ? 0 : 1);
            hardware.FPGA.A50TERM = (byte)(cp.Term50Ohm ? 1 : 0);
            hardware.FPGA.AADSRC = (byte)cp.Source;

            // The range register is rewritten only when it differs from the current value,
            // followed by a 1 ms pause before the calibration DACs are written. An unchanged range
            // skips both the write and the pause.
            byte hold = hardware.FPGA.AINRANGE;
            if (((byte)cp.InputRangeDirect) != hold)
            {
                hardware.FPGA.AINRANGE = (byte)cp.InputRangeDirect;
                System.Threading.Thread.Sleep(1);
            }

            // For source 2, ranges 0 to 3 select word pairs 0, 2, 4 and 6 bytes into the per-range
            // tables at block + 52 (fine gain) and block + 60 (A/D offset). Any other range value
            // falls back to the range-0 words.
            if (cp.Source == 2)
            {
                switch (cp.InputRangeDirect)
                {
                    case 0: ADJIndex = 0; break;
                    case 1: ADJIndex = 2; break;
                    case 2: ADJIndex = 4; break;
                    case 3: ADJIndex = 6; break;
                    default: ADJIndex = 0; break;
                }
                hardware.dacs["A_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[69 + ADJIndex]) << 8) + (hardware.userEEPROM.Data[68 + ADJIndex]));
                hardware.dacs["A_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[77 + ADJIndex] << 8) + (hardware.userEEPROM.Data[76 + ADJIndex]));
            }
            else if (cp.Source == 1)
            {
                // Source 1 uses the fine gain word at block + 22 and the A/D offset word at block
                // + 20. Other sources use block + 4 and block + 2.
                hardware.dacs["A_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[39]) << 8) + (hardware.userEEPROM.Data[38]));
                hardware.dacs["A_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[37] << 8) + (hardware.userEEPROM.Data[36]));
            }
            else
            {
                hardware.dacs["A_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[21]) << 8) + (hardware.userEEPROM.Data[20]));
                hardware.dacs["A_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[19] << 8) + (hardware.userEEPROM.Data[18]));
            }

            //Chan B
            cp = ap.ChanParams[1];
            // Channel B repeats channel A's steps against the block at 84, so its tables sit at
            // 136, 144, 104 to 107 and 86 to 89.
            ADJIndex = 84;
            hardware.dacs["B_InputOffset"] = (UInt16)(cp.InputOffset + (hardware.userEEPROM.Data[ADJIndex + 1] << 8) + hardware.userEEPROM.Data[ADJIndex]);
            hardware.dacs["B_VideoBalance"] = (UInt16)cp.VideoBalance;
            hardware.dacs["B_ThresholdTrigRef"] = (UInt16)cp.SignalThreshold;

            hardware.FPGA.BDCCOUPLE = (byte)(cp.ACCoupled ? 0 : 1);
            hardware.FPGA.B50TERM = (byte)(cp.Term50Ohm ? 1 : 0);
            hardware.FPGA.BADSRC = (byte)(cp.Source);

            hold = hardware.FPGA.BINRANGE;
            if (((byte)cp.InputRangeDirect) != hold)
            {
                hardware.FPGA.BINRANGE = (byte)cp.InputRangeDirect;
                System.Threading.Thread.Sleep(1);
            }

            hardware.FPGA.BINRANGE = (byte)cp.InputRangeDirect;
            if (cp.Source == 2)
            {
                switch (cp.InputRangeDirect)
                {
                    case 0: ADJIndex = 0; break;
                    case 1: ADJIndex = 2; break;
                    case 2: ADJIndex = 4; break;
                    case 3: ADJIndex = 6; break;
                    default: ADJIndex = 0; break;
                }
                hardware.dacs["B_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[137 + ADJIndex]) << 8) + (hardware.userEEPROM.Data[136 + ADJIndex]));
                hardware.dacs["B_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[145 + ADJIndex] << 8) + (hardware.userEEPROM.Data[144 + ADJIndex]));
            }
            else if (cp.Source == 1)
            {
                hardware.dacs["B_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[107]) << 8) + (hardware.userEEPROM.Data[106]));
                hardware.dacs["B_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[105] << 8) + (hardware.userEEPROM.Data[104]));
            }
            else
            {
                hardware.dacs["B_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[89]) << 8) + (hardware.userEEPROM.Data[88]));
                hardware.dacs["B_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[87] << 8) + (hardware.userEEPROM.Data[86]));
            }

            // Chan C
            cp = ap.ChanParams[2];
            ADJIndex = 152;
            hardware.dacs["C_InputOffset"] = (UInt16)(cp.InputOffset + (hardware.userEEPROM.Data[ADJIndex + 1] << 8) + hardware.userEEPROM.Data[ADJIndex]);
            hardware.dacs["C_VideoBalance"] = (UInt16)cp.VideoBalance;
            hardware.dacs["C_ThresholdTrigRef"] = (UInt16)cp.SignalThreshold;

            // C and D have no range register. Source 1 reads block + 20 and block + 22, and every
            // other source reads block + 2 and block + 4.
            if (cp.Source == 1)
            {
                hardware.dacs["C_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[175]) << 8) + (hardware.userEEPROM.Data[174]));
                hardware.dacs["C_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[173] << 8) + (hardware.userEEPROM.Data[172]));
            }
            else
            {
                hardware.dacs["C_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[ADJIndex + 5]) << 8) + (hardware.userEEPROM.Data[ADJIndex + 4]));
                hardware.dacs["C_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[ADJIndex + 3] << 8) + (hardware.userEEPROM.Data[ADJIndex + 2]));
            }

            hardware.FPGA.CDCCOUPLE = (byte)(cp.ACCoupled ? 0 : 1);
            hardware.FPGA.C50TERM = (byte)(cp.Term50Ohm ? 1 : 0);
            hardware.FPGA.CADSRC = (byte)(cp.Source);

            //Chan D
            cp = ap.ChanParams[3];
            ADJIndex = 220;
            hardware.dacs["D_InputOffset"] = (UInt16)(cp.InputOffset + (hardware.userEEPROM.Data[ADJIndex + 1] << 8) + hardware.userEEPROM.Data[ADJIndex]);
            hardware.dacs["D_VideoBalance"] = (UInt16)cp.VideoBalance;
            hardware.dacs["D_ThresholdTrigRef"] = (UInt16)cp.SignalThreshold;
            
            if (cp.Source == 1)
            {
                hardware.dacs["D_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[243]) << 8) + (hardware.userEEPROM.Data[242]));
                hardware.dacs["D_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[241] << 8) + (hardware.userEEPROM.Data[240]));
            }
            else
            {
                hardware.dacs["D_FineGain"] = (UInt16)(((hardware.userEEPROM.Data[ADJIndex + 5]) << 8) + (hardware.userEEPROM.Data[ADJIndex + 4]));
                hardware.dacs["D_ADOffset"] = (UInt16)(cp.ADOffset + (hardware.userEEPROM.Data[ADJIndex + 3] << 8) + (hardware.userEEPROM.Data[ADJIndex + 2]));
            }


            // The BNC trigger reference DAC is written only for the four BNC-input modes. Other
            // modes leave the DAC at its previous value.
            if (ap.TriggerMode == eTriggerMode.BNC || ap.TriggerMode == eTriggerMode.BNC_Sync ||
                ap.TriggerMode == eTriggerMode.BNC_wSMC_Enable || ap.TriggerMode == eTriggerMode.BNC_QTRIGtoSMC)
            {
                hardware.dacs["BNCTriggerRef"] = (UInt16)ap.BNCThreshold;
            }

            // cp still refers to channel D here, so these are D's coupling, termination and source
            // bits.
            hardware.FPGA.DDCCOUPLE = (byte)(cp.ACCoupled ? 0 : 1);
            hardware.FPGA.D50TERM = (byte)(cp.Term50Ohm ? 1 : 0);
            hardware.FPGA.DADSRC = (byte)(cp.Source);
        }

        //Override in children classes, have access to all 4 channels locally
        protected virtual void ProgramThresholdParams(AcqParams_AL4108 ap)
        {
            // Copies the threshold trigger settings into the FPGA, mapping every boolean to 1 or
            // 0. These are the enables for both logic expressions, edge polarity, the source, and
            // a mask and polarity bit for each channel A to D in expressions 1 and 2.
            // ProgramAcqParams calls it only for threshold triggering or gated TGC on channel A.
            hardware.FPGA.TCRLE1E = (byte)(ap.ThresholdTriggerSettings.LogicExp1Enable ? 1 : 0); ;
            hardware.FPGA.TCRLE2E = (byte)(ap.ThresholdTriggerSettings.LogicExp2Enable ? 1 : 0); ;
            hardware.FPGA.TCRPOL = (byte)(ap.ThresholdTriggerSettings.EdgePol ? 1 : 0);
            hardware.FPGA.TCRSRC = (byte)ap.ThresholdTriggerSettings.Source;

            hardware.FPGA.TLE1AMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Mask_A) ? 1 : 0);
            hardware.FPGA.TLE1APOL = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Pol_A) ? 1 : 0);

            hardware.FPGA.TLE1BMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Mask_B) ? 1 : 0);
            hardware.FPGA.TLE1BPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Pol_B) ? 1 : 0);

            hardware.FPGA.TLE1CMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Mask_C) ? 1 : 0);
            hardware.FPGA.TLE1CPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Pol_C) ? 1 : 0);

            hardware.FPGA.TLE1DMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Mask_D) ? 1 : 0);
            hardware.FPGA.TLE1DPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp1.Pol_D) ? 1 : 0);

            hardware.FPGA.TLE2AMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Mask_A) ? 1 : 0);
            hardware.FPGA.TLE2APOL = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Pol_A) ? 1 : 0);

            hardware.FPGA.TLE2BMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Mask_B) ? 1 : 0);
            hardware.FPGA.TLE2BPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Pol_B) ? 1 : 0);

            hardware.FPGA.TLE2CMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Mask_C) ? 1 : 0);
            hardware.FPGA.TLE2CPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Pol_C) ? 1 : 0);

            hardware.FPGA.TLE2DMASK = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Mask_D) ? 1 : 0);
            hardware.FPGA.TLE2DPOL = (byte)((ap.ThresholdTriggerSettings.LogicExp2.Pol_D) ? 1 : 0);
        }

        /// <summary>
        /// Collects each channel's gain profile. Where ApplyFilter is set, it substitutes
        /// hardware.CorrectedGains for that channel's input range. All four channels are then
        /// programmed in a single SetTGC call.
        /// </summary>
        private void ProgramTGC(AcqParams_AL4108 ap)
        {
            Int16 aRange = (Int16)ap.ChanParams[0].InputRange;
            Int16 bRange = (Int16)ap.ChanParams[1].InputRange;
            Int16 cRange = (Int16)ap.ChanParams[2].InputRange;
            Int16 dRange = (Int16)ap.ChanParams[3].InputRange;

            Int16[] ARawGain = ap.ChanParams[0].TGC.GainProfile;
            Int16[] BRawGain = ap.ChanParams[1].TGC.GainProfile;
            Int16[] CRawGain = ap.ChanParams[2].TGC.GainProfile;
            Int16[] DRawGain = ap.ChanParams[3].TGC.GainProfile;

            // The raw arrays are passed as they are when filtering is off, so SetTGC receives the
            // caller's own arrays.
            Int16[] Again = ap.ChanParams[0].TGC.ApplyFilter ? hardware.CorrectedGains(aRange, ARawGain) : ARawGain;
            Int16[] Bgain = ap.ChanParams[1].TGC.ApplyFilter ? hardware.CorrectedGains(bRange, BRawGain) : BRawGain;
            Int16[] Cgain = ap.ChanParams[2].TGC.ApplyFilter ? hardware.CorrectedGains(cRange, CRawGain) : CRawGain;
            Int16[] Dgain = ap.ChanParams[3].TGC.ApplyFilter ? hardware.CorrectedGains(dRange, DRawGain) : DRawGain;

            // Ranges are cast to byte, keeping only the low 8 bits. Mode, gate start and holdoff
            // come from channel A alone and apply to all four channels.
            hardware.FPGA.SetTGC((byte)aRange, (byte)bRange, (byte)cRange, (byte)dRange, Again, Bgain, Cgain, Dgain, ap.ChanParams[0].TGC.Mode, (UInt16)ap.ChanParams[0].TGC.GateStart, (UInt16)ap.ChanParams[0].TGC.Holdoff);
        }
        
        /// <summary>
        /// Programs encoder triggering: step increment, lower and upper limit positions, counting
        /// mode, input select, optional digital I/O, then the trigger enable and a final action.
        /// </summary>
        protected virtual void ProgramEncoderParams(AcqParams_AL4108 ap)
        {
            hardware.FPGA.ENCINC = (ushort)ap.EncTrigger.Increment;
            hardware.FPGA.ENCLLP = (UInt32)ap.EncTrigger.LowerLimitPosition;
            hardware.FPGA.ENCULP = (UInt32)ap.EncTrigger.UpperLimitPosition;
            // Quadrature clears ENCSDMODE and leaves ENCCWMODE untouched. Step/direction and
            // CW/CCW both set ENCSDMODE and differ in ENCCWMODE. Other modes write neither bit.
            switch (ap.EncTrigger.Mode)
            {
                case (eEncoderMode.Quadrature):
                    hardware.FPGA.ENCSDMODE = 0;
                    break;
                case (eEncoderMode.StepDirection):
                    hardware.FPGA.ENCSDMODE = 1;
                    hardware.FPGA.ENCCWMODE = 0;
                    break;
                case (eEncoderMode.CWCCW):
                    hardware.FPGA.ENCSDMODE = 1;
                    hardware.FPGA.ENCCWMODE = 1;
                    break;
            }

            // Direction bits and the output word are written only when UpdateDigitalIO is set.
            // Otherwise the I/O keeps its earlier state.
            hardware.FPGA.ENCSELECT = ap.EncTrigger.Select;

            if (ap.EncTrigger.UpdateDigitalIO)
            {
                hardware.FPGA.ENCLOWDIR = (byte)((ap.EncTrigger.DigitalIO_Dir0) ? 1 : 0);
                hardware.FPGA.ENCHIDIR = (byte)((ap.EncTrigger.DigitalIO_Dir1) ? 1 : 0);
                hardware.FPGA.ENCDATA = (ushort)(ap.EncTrigger.DigitalIO);
            }

            // After enabling, exactly one of two actions is taken: clear the counters, or start a
            // scan line. EncTriggerScanLineStart and ClearEncCount write the same two registers.
            hardware.FPGA.ENCTRIGEN = 1;
            if (ap.EncTrigger.ClearCounters)
                hardware.FPGA.ENCCLRCNT = 1;
            else
                hardware.FPGA.ENCSLSTART = 1;
        }

        /// <summary>
        /// Programs the follower and peak-detector hardware. Detection is switched off first and
        /// switched back on only after every follower and gate is written, so the FPGA never runs
        /// on a half-written table. When processing is disabled, PDENABLE is left at 0.
        /// </summary>
        protected virtual void ProgramProcessingSection(AcqParams_AL4108 ap)
        {
            ProcessingSetup ps = ap.Processing;
            hardware.FPGA.PDENABLE = 0;

            if (ap.Processing.Enable)
            {
                // PDADDCLR is written before the gate table is loaded through the PDOFF to PDTRANS
                // registers below.
                hardware.FPGA.PDADDCLR = 1;

                /// First set negative offset.
                hardware.FPGA.FOLNEGOFF = (ushort)ap.Processing.NegativeOffsetDelay;

                /// Then the followers
                hardware.FPGA.FOL1OFF = (UInt32)(ps.Followers[0].Offset + ap.GranularityOffset);
                hardware.FPGA.FOL1LEN = (UInt32)ps.Followers[0].Length;
                hardware.FPGA.FOL1THRES = (ushort)ps.Followers[0].Threshold;
                hardware.FPGA.FOL1MODEA = (byte)((ps.Followers[0].AbsValue) ? 1 : 0);
                hardware.FPGA.FOL1MODEPT = (byte)((ps.Followers[0].PosThresCross) ? 1 : 0);
                hardware.FPGA.FOL1CHAN = ps.Followers[0].Channel;

                // Followers 2 and 4 get the granularity offset only when their Reference is 0.
                // With any other reference, the offset is written unadjusted. Followers 1 and 3
                // always get it.
                if (ps.Followers[1].Reference == 0)
                    hardware.FPGA.FOL2OFF = (UInt32)(ps.Followers[1].Offset + ap.GranularityOffset);
                else
                    hardware.FPGA.FOL2OFF = (UInt32)ps.Followers[1].Offset;
                hardware.FPGA.FOL2LEN = (UInt32)ps.Followers[1].Length;
                hardware.FPGA.FOL2THRES = (ushort)ps.Followers[1].Threshold;
                hardware.FPGA.FOL2MODEA = (byte)((ps.Followers[1].AbsValue) ? 1 : 0);
                hardware.FPGA.FOL2MODEPT = (byte)((ps.Followers[1].PosThresCross) ? 1 : 0);
                hardware.FPGA.FOL2CHAN = ps.Followers[1].Channel;
                hardware.FPGA.FOL2REF = ps.Followers[1].Reference;

                hardware.FPGA.FOL3OFF = (UInt32)(ps.Followers[2].Offset + ap.GranularityOffset);
                hardware.FPGA.FOL3LEN = (UInt32)ps.Followers[2].Length;
                hardware.FPGA.FOL3THRES = (ushort)ps.Followers[2].Threshold;
                hardware.FPGA.FOL3MODEA = (byte)((ps.Followers[2].AbsValue) ? 1 : 0);
                hardware.FPGA.FOL3MODEPT = (byte)((ps.Followers[2].PosThresCross) ? 1 : 0);
                hardware.FPGA.FOL3CHAN = ps.Followers[2].Channel;

                if (ps.Followers[3].Reference == 0)
                    hardware.FPGA.FOL4OFF = (UInt32)(ps.Followers[3].Offset + ap.GranularityOffset);
                else
                    hardware.FPGA.FOL4OFF = (UInt32)ps.Followers[3].Offset;
                hardware.FPGA.FOL4LEN = (UInt32)ps.Followers[3].Length;
                hardware.FPGA.FOL4THRES = (ushort)ps.Followers[3].Threshold;
                hardware.FPGA.FOL4MODEA = (byte)((ps.Followers[3].AbsValue) ? 1 : 0);
                hardware.FPGA.FOL4MODEPT = (byte)((ps.Followers[3].PosThresCross) ? 1 : 0);
                hardware.FPGA.FOL4CHAN = ps.Followers[3].Channel;
                hardware.FPGA.FOL4REF = ps.Followers[3].Reference;

                // Writes each detector's reference, indexed by position, before any gate entries.
                for (int i = 0; i < ps.PeakDetectors.Length; i++)
                {
                    hardware.FPGA.SetReference(i, (byte)ps.PeakDetectors[i].Reference);
                }


                // Gates are streamed one at a time: the offset, length, threshold, mode, enable
                // and channel fields are written first, and PDTRANS last with the detector index
                // j.
                for (int j = 0; j < ps.PeakDetectors.Length; j++)
                {
                    for (int i = 0; i < ps.PeakDetectors[j].Gates.Length; i++)
                    {
                        if (ps.PeakDetectors[j].Gates[i] != null)
                        {
                            // Only the first gate of an Absolute-referenced detector includes
                            // GranularityOffset. Every gate offset is written minus 1, so an
                            // offset of 10 is written as 9 plus the granularity offset.
                            if ((i == 0) && (ps.PeakDetectors[j].Reference == eReference.Absolute))
                            {
                                hardware.FPGA.PDOFF = (UInt32)(ps.PeakDetectors[j].Gates[i].Offset + ap.GranularityOffset - 1);
                            }
                            else
                            {
                                hardware.FPGA.PDOFF = (UInt32)(ps.PeakDetectors[j].Gates[i].Offset - 1);
                            }

                            hardware.FPGA.PDGLEN = (UInt32)ps.PeakDetectors[j].Gates[i].Length;
                            hardware.FPGA.PDTHRES = (ushort)ps.PeakDetectors[j].Gates[i].Threshold;
                            hardware.FPGA.PDMODEABS = (byte)((ps.PeakDetectors[j].Gates[i].Absmode) ? 1 : 0);
                            hardware.FPGA.PDMODEEN = (byte)((ps.PeakDetectors[j].Gates[i].Enable) ? 1 : 0);
                            hardware.FPGA.PDCHAN = (byte)ps.PeakDetectors[j].Gates[i].Channel;
                            hardware.FPGA.PDTRANS = (byte)(j);
                        }
                        else
                        {
                            // The first null entry ends that detector's gate list. Later entries
                            // are not examined.
                            break;
                        }
                    }
                    // After each detector's gates, an entry with offset 0 and enable 0 is written
                    // to the same detector index.
                    hardware.FPGA.PDOFF = 0;
                    hardware.FPGA.PDMODEEN = 0;
                    hardware.FPGA.PDTRANS = (byte)(j);
                }
                hardware.FPGA.PDENABLE = 1;
            }
        }

        /// <summary>
        /// Programs a validated parameter set. The order is sample rate, interpolation, trigger
        /// routing and polarity, advanced trigger fields, clock source, channel analogue settings,
        /// processing, threshold logic, TGC, acquisition length, and finally encoder setup with a
        /// DAC settle wait. When SetAllAcqParameters is false, the channel, TGC and encoder steps
        /// are skipped and the board keeps its previous values for those.
        /// </summary>
        protected virtual void ProgramAcqParams(AcqParams_AL4108 ap)
        {
            hardware.FPGA.SAMPLERATE = (byte)ap.SampleRateDivisor;
            // Only factors 1, 2 and 4 are accepted, mapped to modes 0, 1 and 2. Any other value,
            // including 0, throws after SAMPLERATE has already been written.
            switch (ap.InterpolationFactor)
            {
                case (1):
                    hardware.FPGA.INTPMODE = 0;
                    break;
                case (2):
                    hardware.FPGA.INTPMODE = 1;
                    break;
                case (4):
                    hardware.FPGA.INTPMODE = 2;
                    break;
                default:
                    throw new exInvalidAcqParam("Interpolation Factor Invalid");

            }

            // The TriggerSource setter writes the routing registers, then the polarity is applied
            // on top.
            TriggerSource = ap.TriggerMode;
            hardware.FPGA.TRIGPOL = ap.TriggerPol;

            if (ap.TriggerMode == eTriggerMode.Advanced)
            {
                // Advanced mode unpacks one integer. Bits 0 to 3 go to ATC, bits 8 to 15 to BNCCON
                // and bits 16 to 21 to SMCCON, and the other bits are ignored. For example,
                // 0x00230507 gives ATC 7, BNCCON 5 and SMCCON 0x23.
                byte trigcon = (byte)(ap.AdvancedTriggerValue & 0x0000000F);
                byte bnccon = (byte)((ap.AdvancedTriggerValue >> 8) & 0x000000FF);
                byte smccon = (byte)((ap.AdvancedTriggerValue >> 16) & 0x0000003F);
                hardware.FPGA.ATC = (byte)(trigcon);
                hardware.FPGA.BNCCON = (byte)(bnccon);
                hardware.FPGA.SMCCON = (byte)(smccon);
            }

            hardware.FPGA.CMS = (byte)ap.ClockSource;



            // DAC-based channel settings are written only with the full parameter set, which is
            // also the only case that waits for the DACs to settle.
            if (ap.SetAllAcqParameters)
            {
                ProgramChannelParams(ap);
            }

            ProgramProcessingSection(ap);

            // Threshold logic is needed by both threshold triggering and gated TGC modes, so it is
            // written when either applies. Only channel A's TGC mode is checked.
            if (ap.TriggerMode == eTriggerMode.Threshold ||
                ap.ChanParams[0].TGC.Mode == eTGCMode.Gated_Rising ||
                ap.ChanParams[0].TGC.Mode == eTGCMode.Gated_Falling)
            {
                ProgramThresholdParams(ap);
            }

            if (ap.SetAllAcqParameters)
            {
                ProgramTGC(ap);
            }

            // Length and delay counters are always reprogrammed, because validate recomputes them
            // on every start.
            ProgramAcqLength(ap);

            if (ap.SetAllAcqParameters)
            {
                ProgramEncoderParams(ap);

                // Called only after the full parameter set, the only path in this method that
                // writes channel DACs.
                hardware.WaitForDACSettle();
            }
        }


        /// <summary>
        /// Allowe the children classes to call the base validate and then check for anything special in the children class.
        /// </summary>
        /// <returns>Corrected AcqParameter</returns>
        protected virtual AcqParams_AL4108 validate(AcqParams_AL4108 ap)
        {
            // Returns a corrected clone and leaves the caller's object untouched. The clone gets a
            // waveform length rounded up to Granularity, a non-negative granularity offset, an
            // interpolation-adjusted start and length, the full-waveform transfer length, and the
            // pre-trigger decision. It is virtual so derived boards can call it and add their own
            // checks.
            AcqParams_AL4108 ret = (AcqParams_AL4108)ap.Clone();

            // The full-download interval must fit below 255. A value of 0 disables full downloads
            // altogether.
            if (ret.FullWaveFormDownloads > 254)
            {
                throw new exInvalidAcqParam("<AL4108.validate> FullWaveFormDownloads must be less than 255");
            }
            // Rounds the waveform length up to a multiple of Granularity. With Granularity 4, 1001
            // becomes 1004. With this class's Granularity of 1, the remainder is always 0.
            int mod = ap.WaveformLength % Granularity;
            if (mod > 0)
                ret.CorrectedWaveformLength = ap.WaveformLength + Granularity - mod;
            else
                ret.CorrectedWaveformLength = ap.WaveformLength;

            // Start position in base clock ticks, reduced modulo Granularity. C#'s % keeps the
            // sign of the dividend, so AcqStart -5 with Divider 1 and Granularity 4 gives -1,
            // which the next step turns into 3.
            int t_off = ret.AcqStart * (ret.SampleRateDivisor + 1);
            ret.GranularityOffset = t_off % Granularity;
            if (ret.GranularityOffset < 0)
                ret.GranularityOffset += Granularity;

            // StartDivideFactor scales the start before interpolation. It is 1 here and may be
            // overridden by derived boards.
            int t_start = ret.AcqStart * (ret.SampleRateDivisor + 1) / StartDivideFactor;
            int t_acqLength = ret.AcqLength;
            // Factors 0 and 1 keep the start and length unchanged. Any factor not listed also
            // leaves TransferedFullWaveformLength as it was copied into the clone.
            switch (ap.InterpolationFactor)
            {
                case (0):                // DOWNSAMPLE CASE
                case (1):
                    ret.TransferedFullWaveformLength = t_acqLength;
                    break;
                // For ×2, AcqStart 1000 and AcqLength 2000 give t_start = 1000 / 2 - 4 = 496,
                // t_acqLength = 1000 + 16 = 1016, and a transferred length of 2032 - 27 = 2005.
                case (2):                // INTERPOLATION X2
                    t_start = t_start / 2;
                    t_start -= 4;
                    t_acqLength = t_acqLength / 2;
                    t_acqLength += 16;
                    ret.TransferedFullWaveformLength = (t_acqLength * 2) - 27;
                    break;
                // For ×4, the same inputs give t_start = 250 - 4 = 246, t_acqLength = 500 + 22 =
                // 522, and a transferred length of 2088 - 63 = 2025.
                case (4):                // INTERPOLATION X4
                    t_start = t_start / 4;
                    t_start -= 4;
                    t_acqLength = t_acqLength / 4;
                    t_acqLength += 22;
                    ret.TransferedFullWaveformLength = (t_acqLength * 4) - 63;
                    break;
            }
            // The corrected length is in pre-interpolation samples. ProgramAcqLength multiplies it
            // by the divider.
            ret.CorrectedAcqLength = t_acqLength;
            mod = (ret.TransferedFullWaveformLength % Granularity);

            if (mod > 0)
            {
                ret.TransferedFullWaveformLength += Granularity - mod;
            }


            // Deal with negative starts and make sure that they are legal.
            if (t_start >= cPostTriggerDelayCorrection)
            {
                // A scaled start of at least 68 becomes a post-trigger delay: 496 gives
                // CorrectedStart 428 without pre-trigger.
                ret.CorrectedStart = t_start - cPostTriggerDelayCorrection;
                ret.PreTrigger = false;
            }
            else
            {
                // Smaller or negative starts switch to pre-trigger capture. A start of 10 gives 68
                // - 1 - 10 = 57, and -100 gives 167.
                ret.CorrectedStart = cPostTriggerDelayCorrection - 1 - t_start;
                ret.PreTrigger = true;
            }


            ret.TransferedNormalWaveformLength = ret.CorrectedWaveformLength;


            return ret;
        }

        /// <summary>
        /// With both values at 1, the granularity rounding and start scaling in validate have no
        /// effect. Derived boards override them.
        /// </summary>
        protected virtual int Granularity { get { return 1; } }
        protected virtual int StartDivideFactor { get { return 1; } }

        /// <summary>
        /// Splits interleaved samples into the four waveforms. Each sample point holds 4 bytes in
        /// channel order A, B, C, D, and each byte is tagged as signed 8-bit. Each Waveform's Data
        /// array must hold at least Len bytes.
        /// </summary>
        protected virtual void ParseWaveformData(byte[] data, int Offset, int Len, int GranOff, Result r, AcqParams_AL4108 ap, Boolean FullDownload)
        {
            byte[] Wfm0Data = r.Waveforms[0].Data;
            r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;

            byte[] Wfm1Data = r.Waveforms[1].Data;
            r.Waveforms[1].DataType = Waveform.eDataType.Signed8Bit;
            byte[] Wfm2Data = r.Waveforms[2].Data;
            r.Waveforms[2].DataType = Waveform.eDataType.Signed8Bit;
            byte[] Wfm3Data = r.Waveforms[3].Data;
            r.Waveforms[3].DataType = Waveform.eDataType.Signed8Bit;

            // Sample j of channel k is read at byte Offset + GranOff + 4j + k, so GranOff is
            // applied as a byte offset.
            for (int j = 0; j < Len; j++)
            {
                Wfm0Data[j] = data[(j * 4) + Offset + GranOff];
                Wfm1Data[j] = data[(j * 4) + 1 + Offset + GranOff];
                Wfm2Data[j] = data[(j * 4) + 2 + Offset + GranOff];
                Wfm3Data[j] = data[(j * 4) + 3 + Offset + GranOff];
            }

            // A full download records AcqStart as its start from trigger and WaveformStart as
            // extra leading samples. A normal record starts at AcqStart + WaveformStart with no
            // extra samples.
            foreach (Waveform wf in r.Waveforms)
            {
                if (FullDownload)
                {
                    wf.FullWaveform = true;
                    wf.WaveformDataStartFromTrigger = ap.AcqStart;
                    wf.FWDExtraSamplesAtStart = ap.WaveformStart;
                }
                else
                {
                    wf.FullWaveform = false;
                    wf.WaveformDataStartFromTrigger = ap.AcqStart + ap.WaveformStart;
                    wf.FWDExtraSamplesAtStart = 0;
                }
            }
        }

        /// <summary>
        /// Creates the Result with the waveform length, the total gate count and two fixed counts
        /// of 4. The parsers fill four waveforms and four followers.
        /// </summary>
        protected virtual Result BuildNewResult(AcqParams_AL4108 ap, int WaveformLength, int NumGates)
        {
            return new Result(ap, WaveformLength, 4, NumGates, 4);
        }

        /// <summary>
        /// Parses one trigger's record starting at data[Offset]. The layout is: sample bytes, a
        /// 4-byte marker dword, and, when processing is enabled, four 4-byte follower words then
        /// five 4-byte words per enabled gate. SizeOfResult returns the bytes consumed, so the
        /// caller can step to the next record.
        /// </summary>
        protected virtual Result ParseReturnData(byte[] data, int Offset, AcqParams_AL4108 ap, out int SizeOfResult)
        {
            Result r;
            int Len = 0;
            int StepSize = 0;
            int GranOffset = 0;
            Boolean FullDownload;

            // A trigger is a full download when ProcessedTriggers is a multiple of
            // FullWaveFormDownloads. With 3, the 3rd, 6th and 9th triggers qualify, because
            // CollectFreeRunData increments the count before parsing. A zero interval skips the
            // modulo and always takes the normal branch.
            if (ap.FullWaveFormDownloads > 0 && (ap.ProcessedTriggers % ap.FullWaveFormDownloads) == 0)
            {
                Len = ap.AcqLength;
                StepSize = ap.TransferedFullWaveformLength;
                GranOffset = ap.GranularityOffset;
                FullDownload = true;
            }
            else
            {
                Len = ap.WaveformLength;
                StepSize = ap.TransferedNormalWaveformLength;
                GranOffset = 0;
                FullDownload = false;
            }

            // The marker follows the sample bytes and is assembled little-endian.
            int MDOffset = (StepSize * NumBytesPerSample) + Offset;
            int Mark = data[(MDOffset) + 03] << 24;
            Mark += data[(MDOffset) + 02] << 16;
            Mark += data[(MDOffset) + 01] <<  8;
            Mark += data[(MDOffset)];

            // Bits 8 to 23 must equal a fixed pattern, while the low and high bytes may vary. The
            // whole dword is kept as the result status.
            if ((Mark & 0x00FFFF00) != 0x00444D00)
            {
                // The error text shows the marker with the four bytes before it and the four after
                // it, so MDOffset must have at least 4 bytes on each side and 8 after the marker
                // within the buffer.
                String t = Mark.ToString("X8") + " <-> " +
                        data[MDOffset - 04].ToString("X2") +
                        data[MDOffset - 03].ToString("X2") +
                        data[MDOffset - 02].ToString("X2") +
                        data[MDOffset - 01].ToString("X2") + " - " +
                        data[MDOffset + 04].ToString("X2") +
                        data[MDOffset + 05].ToString("X2") +
                        data[MDOffset + 06].ToString("X2") +
                        data[MDOffset + 07].ToString("X2");

                // At error level, this logs the marker context, a register dump and the
                // parameters. Verbose data tracing dumps the whole buffer, while info level dumps
                // only this record up to and including the marker.
                if (tsMainTrace.TraceError)
                {
                    LogMessage(true, t, "Invalid Marker DWord");
                    LogMessage(true, "\n" + hardware.FPGA.DumpRegs(true), "Invalid Marker DWord");
                    LogAcqParams(ap);
                }
                if (tsDataTrace.TraceVerbose)
                {
                    LogMessage(true, Offset.ToString(), "Offset=");
                    LogMessage(true, MDOffset.ToString(), "MDOffset=");
                    LogDataBlock(data, 0, data.Length);
                }
                else if (tsDataTrace.TraceInfo)
                {
                    LogMessage(true, Offset.ToString(), "Offset=");
                    LogMessage(true, MDOffset.ToString(), "MDOffset=");
                    LogDataBlock(data,Offset, MDOffset - Offset + 4);
                }

                throw new exInvalidMarkerDWord(t);
            }

            // The gate slots in the Result are sized by the gates configured across all four
            // channels.
            int NoOfGates = ap.Processing.NumberOfGatesOnChannel(0) + ap.Processing.NumberOfGatesOnChannel(1) + ap.Processing.NumberOfGatesOnChannel(2) + ap.Processing.NumberOfGatesOnChannel(3);
            r = BuildNewResult(ap, Len, NoOfGates);

            ParseWaveformData(data, Offset, Len, GranOffset, r, ap, FullDownload);
            r.SampleRate = SamplingRate(ap);
            r.Status = Mark;

            // The follower and gate data follow the waveform data and the marker DWORD.
            int i = (StepSize * NumBytesPerSample) + 4;
            if (ap.Processing.Enable)
            {
                r.Followers[0].SetData((UInt32)data[i + 3 + Offset] << 24 |
                                       (UInt32)data[i + 2 + Offset] << 16 |
                                       (UInt32)data[i + 1 + Offset] << 8 |
                                       (UInt32)data[i + 0 + Offset]);
                r.Followers[1].SetData((UInt32)data[i + 7 + Offset] << 24 |
                                       (UInt32)data[i + 6 + Offset] << 16 |
                                       (UInt32)data[i + 5 + Offset] << 8 |
                                       (UInt32)data[i + 4 + Offset]);
                r.Followers[2].SetData((UInt32)data[i + 11 + Offset] << 24 |
                                       (UInt32)data[i + 10 + Offset] << 16 |
                                       (UInt32)data[i +  9 + Offset] << 8 |
                                       (UInt32)data[i +  8 + Offset]);
                r.Followers[3].SetData((UInt32)data[i + 15 + Offset] << 24 |
                                       (UInt32)data[i + 14 + Offset] << 16 |
                                       (UInt32)data[i + 13 + Offset] << 8 |
                                       (UInt32)data[i + 12 + Offset]);

                // Times of flight are shifted back by GranularityOffset only when positive, so a 0
                // stays 0.
                if (r.Followers[0].TOF > 0)
                    r.Followers[0].TOF -= ap.GranularityOffset;
                if (r.Followers[1].TOF > 0)
                    r.Followers[1].TOF -= ap.GranularityOffset;
                if (r.Followers[2].TOF > 0)
                    r.Followers[2].TOF -= ap.GranularityOffset;
                if (r.Followers[3].TOF > 0)
                    r.Followers[3].TOF -= ap.GranularityOffset;

                // Skips the 16 follower bytes. Each gate then takes five little-endian dwords,
                // handed to HWGateResult to decode.
                i += 16;
                int GatePos = 0;
                UInt32[] Buffer = new UInt32[5];
                HWGateResult PrevGate = new HWGateResult();
                ProcessingSetup ps = ap.Processing;
                for (int j = 0; j < ps.PeakDetectors.Length; j++)
                {
                    // Gates are read by position 0 to NumberOfEnabledGates - 1 for each detector.
                    // CalcDMASize reserves 20 bytes per gate from NumberOfTotalGates, so both
                    // counts must match for later records to line up.
                    for (int x = 0; x < ps.PeakDetectors[j].NumberOfEnabledGates; x++)
                    {
                        for (int y = 0; y < 5; y++)
                        {
                            Buffer[y] = ((UInt32)data[i + (y * 4) + 3 + Offset] << 24) |
                                        ((UInt32)data[i + (y * 4) + 2 + Offset] << 16) |
                                        ((UInt32)data[i + (y * 4) + 1 + Offset] <<  8) |
                                        ((UInt32)data[i + (y * 4) + 0 + Offset]);

                        }

                        HWGateResult CurrGate = new HWGateResult(Buffer);

                        CurrGate.Enabled = true;
                        CurrGate.Name = ps.PeakDetectors[j].Gates[x].GateName;
                        CurrGate.Channel = ps.PeakDetectors[j].Gates[x].Channel;
                        int TOF = 0;
                        if (x == 0)
                        {
                            // The first gate of a detector starts from its reference. For FSF1 and
                            // FSF3, that is the follower's measured time if found, otherwise the
                            // configured offset. References with no case, such as Absolute, use 0.
                            switch (ps.PeakDetectors[j].Reference)
                            {
                                // Process Follower Channel 1's Data
                                case (eReference.FSF1):
                                    if (r.Followers[0].Found)
                                        TOF = r.Followers[0].TOF;
                                    else
                                        TOF = ps.Followers[0].Offset;
                                    break;
                                // Process Follower Channel 2's Data
                                case (eReference.FSF2):
                                    // If follower 2 was not found and its Reference is 0, the
                                    // fallback is follower 1's time (measured or configured) plus
                                    // follower 2's offset. Follower 1 found at 300 and an offset
                                    // of 50 give 350. Any other Reference uses follower 2's offset
                                    // alone.
                                    if (r.Followers[1].Found)
                                        TOF = r.Followers[1].TOF;
                                    else
                                    {
                                        if (ps.Followers[1].Reference == 0)
                                            if (r.Followers[0].Found)
                                                TOF = r.Followers[0].TOF + ps.Followers[1].Offset;
                                            else
                                                TOF = ps.Followers[0].Offset + ps.Followers[1].Offset;
                                        else
                                        {
                                            TOF = ps.Followers[1].Offset;
                                        }
                                    }
                                    break;
                                // Process Follower Channel 3's Data
                                case (eReference.FSF3):
                                    if (r.Followers[2].Found)
                                        TOF = r.Followers[2].TOF;
                                    else
                                        TOF = ps.Followers[2].Offset;
                                    break;
                                // Process Follower Channel 4's Data
                                case (eReference.FSF4):
                                    // Follower 4 uses the same fallback, built on follower 3.
                                    if (r.Followers[3].Found)
                                        TOF = r.Followers[3].TOF;
                                    else if (ps.Followers[3].Reference == 0)
                                    {
                                        if (r.Followers[2].Found)
                                            TOF = r.Followers[2].TOF + ps.Followers[3].Offset;
                                        else
                                            TOF = ps.Followers[2].Offset + ps.Followers[3].Offset;
                                    }
                                    else
                                    {
                                        TOF = ps.Followers[3].Offset;
                                    }
                                    break;
                                default:
                                    TOF = 0;
                                    break;
                            }
                            // The start is gate offset plus reference time minus the negative
                            // offset delay. Offset 20, TOF 350 and delay 10 give 360.
                            CurrGate.Start = ps.PeakDetectors[j].Gates[x].Offset + TOF - ps.NegativeOffsetDelay;
                        }
                        else
                        {
                            // Later gates chain from the end of the previous gate: Start + Length
                            // + this gate's offset. A gate at 360 with length 40 and a next offset
                            // of 5 puts the next gate at 405.
                            TOF = PrevGate.Start + PrevGate.Length;
                            CurrGate.Start = ps.PeakDetectors[j].Gates[x].Offset + TOF;
                        }

                        CurrGate.Length = ps.PeakDetectors[j].Gates[x].Length;
                        CurrGate.Threshold = ps.PeakDetectors[j].Gates[x].Threshold;

                        // Peak and edge times get the same positive-only GranularityOffset shift
                        // as the followers.
                        if (CurrGate.TOFPP > 0) CurrGate.TOFPP -= ap.GranularityOffset;
                        if (CurrGate.TOFNP > 0) CurrGate.TOFNP -= ap.GranularityOffset;
                        if (CurrGate.TOFFE > 0) CurrGate.TOFFE -= ap.GranularityOffset;
                        if (CurrGate.TOFRE > 0) CurrGate.TOFRE -= ap.GranularityOffset;

                        r.Gates[GatePos] = CurrGate;
                        PrevGate = CurrGate;
                        i += 20;
                        GatePos++;
                    }
                }
            }

            // Without processing, this is just the samples plus the 4 marker bytes.
            SizeOfResult = i;
            return r;
        }

        /// <summary>
        /// Returns 1000 × InterpolationFactor / (divisor + 1) as a decimal. Factor 2 with divisor 3
        /// gives 500.
        /// </summary>
        protected virtual decimal SamplingRate(AcqParams_AL4108 ap)
        {
            return (decimal)(1000) * ((decimal)(ap.InterpolationFactor) / (decimal)(ap.SampleRateDivisor + 1));
        }

        /// <summary>
        /// Validates first, so invalid parameters throw before any register changes. It then stops
        /// and clears the board, programs the validated clone, zeros the trigger counters and
        /// enables acquisition. The returned clone must be the one passed to CollectFreeRunData,
        /// which updates its ProcessedTriggers.
        /// </summary>
        public virtual AcqParams_AL4108 StartCollection(AcqParams_AL4108 ap)
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "Start Collection");
            AcqParams_AL4108 ValidAP = validate(ap);

            // Zero out the transfer count and disable acquisition at the start.
            hardware.FPGA.TRANSFERCNT = (UInt32)0;
            // Acquisition and gating are disabled and the clear bits are pulsed 1 then 0 before
            // anything is programmed. The FIFO and flags therefore start empty for the new run.
            hardware.FPGA.AENABLE = 0;
            hardware.FPGA.GENABLE = 0;
            hardware.FPGA.GENCLR = 1;
            hardware.FPGA.GENCLR = 0;
            hardware.FPGA.FIFOCLR = 1;
            hardware.FPGA.FIFOCLR = 0;
            hardware.FPGA.FOVERRUN = 1;
            hardware.FPGA.AOFOVERFLOW = 1;
            hardware.FPGA.DMAABORT = 0;

            ProgramAcqParams(ValidAP);

            if (tsMainTrace.TraceVerbose)
            {
                LogAcqParams(ValidAP);
            }

            // The trigger counts restart at zero, which CalcDMASize and ParseReturnData rely on
            // when placing full downloads.
            ValidAP.ProcessedTriggers = 0;
            hardware.FPGA.TRIGCNT = (UInt32)0;
            hardware.FPGA.LED1 = 1;
            numProcessedTriggers = 0;
            // GENABLE is set before AENABLE, the reverse of the order used to switch them off.
            hardware.FPGA.GENABLE = 1;
            hardware.FPGA.AENABLE = 1;
            // TimeSpan(50) is 50 ticks of 100 ns, which is 5 µs. The spin is used because
            // Thread.Sleep works in whole milliseconds.
            System.TimeSpan TS = new System.TimeSpan(50);
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed < TS) ;

            // Only after arming does this mode's SMC source move from 5 to 6. StopCollection
            // reverses this.
            if (ValidAP.TriggerMode == eTriggerMode.BNC_wSMC_Enable)
                hardware.FPGA.SMCSRC = 6;

            return ValidAP;
        }
        
        /// <summary>
        /// Four bytes per sample point, one per channel, matching ParseWaveformData. It is virtual
        /// for boards with other sample widths.
        /// </summary>
        public virtual int NumBytesPerSample { get { return 4; } }

        /// <summary>
        /// Running count of parsed records, reset in StartCollection. It is only used to log how
        /// many triggers remain on the board.
        /// </summary>
        private int numProcessedTriggers = 0;

        /// <summary>
        /// Predicts the DMA byte count for numTriggers records. Each record takes the normal sample
        /// bytes, plus 4 for the marker, plus 16 + 20 per gate when processing is on. Full-download
        /// records add the extra samples. The caller's ProcessedTriggers is copied, not changed.
        /// </summary>
        protected virtual int CalcDMASize(AcqParams_AL4108 ap, int numTriggers)
        {
            // The 4 below is the marker dword length, not the number of peak detectors.
            int ProcessingLength = 0;
            if (ap.Processing.Enable)
                ProcessingLength = 16 + (ap.Processing.NumberOfTotalGates * 20);


            // A normal length of 100 with two gates gives 400 + 4 + 16 + 40 = 460 bytes per
            // record, so 2300 for five triggers.
            int NormalLength = (ap.TransferedNormalWaveformLength * NumBytesPerSample) + 4 + ProcessingLength;
            int Total = NormalLength * numTriggers;

            // Replays the increments ParseReturnData will see. With an interval of 2 starting from
            // 0, triggers 2 and 4 are full. A full length of 300 then adds 2 × 200 × 4 = 1600
            // bytes.
            if (ap.FullWaveFormDownloads > 0)
            {
                int temp = ap.ProcessedTriggers;
                int FullDownloadCount = 0;
                for (int i = 0; i < numTriggers; i++)
                {
                    temp++;
                    if ((temp % ap.FullWaveFormDownloads) == 0)
                        FullDownloadCount++;
                }
                Total = Total + (FullDownloadCount * (ap.TransferedFullWaveformLength - ap.TransferedNormalWaveformLength) * NumBytesPerSample);
            }

            return Total;
        }
        
        /// <summary>
        /// Reads numTriggers records from an armed board. It sizes the DMA, fires software triggers
        /// when that mode is active, transfers and completes the last dword, then parses the
        /// records in order. Each parsed record increments the validated parameters'
        /// ProcessedTriggers.
        /// </summary>
        public Result[] CollectFreeRunData(AcqParams_AL4108 ValidAP, int numTriggers)
        {
            int trigcnt;
            int deltatrigcnt;
            if (tsMainTrace.TraceVerbose)
            {
                trigcnt = (int)hardware.FPGA.TRIGCNT;
                deltatrigcnt = trigcnt - numProcessedTriggers;
                LogMessage(tsMainTrace.TraceVerbose, string.Format("numTriggers={0}", numTriggers), "Collect Free Run Data");
                LogMessage(true, string.Format("TrigCnt={0}, numProcessedTriggers={1}, OnBoard={2}",
                    trigcnt, numProcessedTriggers, deltatrigcnt), "Trigger Counts");
            }

            int SizeOfDMA = CalcDMASize(ValidAP, numTriggers);
            LogMessage(tsMainTrace.TraceVerbose, string.Format("SizeofDMA={0}", SizeOfDMA), "DMA Size");
            // The transfer limit is written in dwords. Every part of a record is a multiple of 4
            // bytes here, so nothing is lost in the division.
            hardware.FPGA.MAXDMATFERCNT = SizeOfDMA / 4;

            // Filling with 0xAD makes bytes the DMA never wrote stand out in hex dumps.
            byte[] data = new byte[SizeOfDMA];
            for (int i = 0; i < SizeOfDMA; i++)
            {
                data[i] = 0xAD;
            }

            if (tsMainTrace.TraceVerbose)
            {
                LogMessage(true, string.Format("\n{0}", hardware.FPGA.DumpRegs(true)), "Register Dump Before DMA");            
            }
            // Software triggering writes TIMER 500000 first. In pre-trigger mode it spins until
            // ACS reads 0xB, or throws once TIMER reads negative.
            if (ValidAP.TriggerMode == eTriggerMode.Software || ValidAP.TriggerMode == eTriggerMode.SoftwareSMCOutDisable)
            {
                hardware.FPGA.TIMER = 500000;
                if (hardware.FPGA.PRETRIGGER == 1)
                {
                    while (hardware.FPGA.ACS != 0xB)
                    {
                        if (hardware.FPGA.TIMER < 0)
                        {
                            throw new exHardware("Timeout Waiting for PreTrigger Fill");
                        }
                    }
                }
                LogMessage(tsMainTrace.TraceVerbose, "", "SoftwareTrigger");
                hardware.FPGA.SWTRIG = 1;
                // For multi-trigger counts below 2, one trigger is issued per requested record, 5
                // ms apart. Higher counts get a single trigger.
                if (ValidAP.MultiTriggerCount < 2)
                {
                    for (int i = 0; i < (numTriggers - 1); i++)
                    {
                        // 50000 ticks of 100 ns make 5 ms.
                        Thread.Sleep(new TimeSpan((long)(50000))); // delay 5 milliseconds
                        hardware.FPGA.SWTRIG = 1;
                    }
                }
            }
            hardware.FPGA.TRANSFERCNT = 0;
            try
            {
                // Any exception from the transfer is replaced by exDMATimeout carrying a register
                // dump, after optional logging of the registers and buffer.
                hardware.FPGA.DoDMATransfer(data);             
            }
            catch
            {
                if (tsMainTrace.TraceError)
                {
                    LogMessage(true, string.Format("\n{0}\n", hardware.FPGA.DumpRegs(true)), "DMA Timeout");
                }
                if (tsDataTrace.TraceVerbose)
                {
                    LogDataBlock(data, 0, data.Length);
                }
                throw new exDMATimeout("\n" + hardware.FPGA.DumpRegs(true));
            }
            if (tsMainTrace.TraceVerbose)
            {
                LogMessage(true, string.Format("\n{0}", hardware.FPGA.DumpRegs(true)), "Register Dump After DMA");
            }
            if (tsDataTrace.TraceVerbose)
            {
                LogDataBlock(data, 0, data.Length);
            }

            // A remaining count of exactly 1 means one dword is still held in the FPGA. It is read
            // from DATA and stored little-endian in the last four bytes. A larger count throws.
            if (hardware.FPGA.MAXDMATFERCNT == 1)
            {
                UInt32 LastDword = hardware.FPGA.DATA;
                data[SizeOfDMA - 4] = (byte)((LastDword & 0x000000FF) >> 0);
                data[SizeOfDMA - 3] = (byte)((LastDword & 0x0000FF00) >>8);
                data[SizeOfDMA - 2] = (byte)((LastDword & 0x00FF0000) >>16);
                data[SizeOfDMA - 1] = (byte)((LastDword & 0xFF000000) >>24);
            }
            else if (hardware.FPGA.MAXDMATFERCNT > 1)
            {
                throw new exALBoard("FPGA Did not transfer Enough data to Plx.");
            }

            int CurrentOffset = 0;
            int SizeOfResult = 0;

            // Records are consumed back to back, and each parse returns the byte size used to
            // advance the offset.
            Result[] results = new Result[numTriggers];
            for (int i = 0; i < numTriggers; i++)
            {
                // Incremented before parsing, so the first record sees 1, matching the replay in
                // CalcDMASize.
                ValidAP.ProcessedTriggers++;
                results[i] = ParseReturnData(data, CurrentOffset, ValidAP, out SizeOfResult);
                CurrentOffset = CurrentOffset + SizeOfResult;
                numProcessedTriggers++;
            }

            return results;
        }

        /// <summary>
        /// Switches acquisition and gating off and turns LED1 off.
        /// </summary>
        public void StopCollection()
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "Stop Collection");
            hardware.FPGA.AENABLE = (byte)(0);
            hardware.FPGA.GENABLE = (byte)(0);
            hardware.FPGA.LED1 = (byte)(0);
            // Restores SMC source 5 if StartCollection had switched it to 6 for BNC_wSMC_Enable.
            if (hardware.FPGA.SMCSRC == 6)
                hardware.FPGA.SMCSRC = 5;
        }

        /// <summary>
        /// Runs start, collect and stop in one call and returns one Result per trigger. LED0 is on
        /// while this runs.
        /// </summary>
        public Result[] CollectData(AcqParams_AL4108 ap, int numTriggers)
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "CollectData");
            Result[] results;
            try
            {
                hardware.FPGA.LED0 = (byte)(1);
                AcqParams_AL4108 validAP = StartCollection(ap);
                results = CollectFreeRunData(validAP, numTriggers);
                StopCollection();
                hardware.FPGA.LED0 = (byte)(0);
            }
            catch (Exception ex)
            {
                // Any failure still disables acquisition before the exception is rethrown to the
                // caller.
                StopCollection();
                throw ex;
            }
            return results;
        }

        /// <summary>
        /// Raw DMA of Amount bytes with no arming, marker check or parsing.
        /// </summary>
        public byte[] CollectRawData(int Amount)
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "CollectRawData");
            // The limit is Amount / 4. Amount 10 writes a limit of 2 dwords for a 10-byte buffer.
            hardware.FPGA.MAXDMATFERCNT = Amount / 4;
            byte[] data = new byte[Amount];
            try
            {
                hardware.FPGA.DoDMATransfer(data);
            }
            catch
            {
                throw new exDMATimeout("\n" + hardware.FPGA.DumpRegs(true));
            }

            return data;
        }

        /// <summary>
        /// Same as the other overload, but fills a caller-supplied buffer through
        /// DoDMATransferWithSize.
        /// </summary>
        public void CollectRawData(byte[] data, int Amount)
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "CollectRawData");
            hardware.FPGA.MAXDMATFERCNT = Amount / 4;
            try
            {
                hardware.FPGA.DoDMATransferWithSize(data, Amount);
            }
            catch
            {
                throw new exDMATimeout("\n" + hardware.FPGA.DumpRegs(true));
            }
        }

        /// <summary>
        /// Writes ENCSLSTART, the same bit ProgramEncoderParams sets when ClearCounters is false.
        /// </summary>
        public void EncTriggerScanLineStart()
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "EncTriggerScanLineStart");
            hardware.FPGA.ENCSLSTART = 1;
        }


        /// <summary>
        /// Fires one software trigger. CollectFreeRunData already issues its own triggers for the
        /// two software modes.
        /// </summary>
        public void IssueSoftwareTrigger()
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "IssueSoftwareTrigger");
            hardware.FPGA.SWTRIG = 1;
        }

        /// <summary>
        /// Each read logs the position at verbose level before returning it.
        /// </summary>
        public Int32 EncCount
        {
            get
            {
                Int32 dbg = (Int32)hardware.FPGA.ENCCP;
                LogMessage(tsMainTrace.TraceVerbose, string.Format("{0}", dbg), "Read EncCount");
                return dbg;
            }
        }

        /// <summary>
        /// Writes ENCCLRCNT, the same bit ProgramEncoderParams uses when ClearCounters is set.
        /// </summary>
        public void ClearEncCount()
        {
            LogMessage(tsMainTrace.TraceVerbose, "", "ClearEncCount");
            hardware.FPGA.ENCCLRCNT = 1;
        }

        #endregion Acquistion Related Functions
    }
}
