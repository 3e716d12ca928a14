/*
 * Extends FPGA_4108 with one extra byte register, LG_ENCLOGIC, created after the base registers
 * are set up. It also loads a fixed FPGA image embedded in this assembly.
 */
namespace nsNorriRix.nsHardware.nsAL4108_LG
{
	using System.Reflection;
	using nsNorriRix.nsHardware.SupportHW;
	using nsNorriRix.nsHardware.nsAL4108;

    public class FPGA_4108_LG : FPGA_4108
    {
        protected TRegister _LG_ENCLOGIC;

        public FPGA_4108_LG(long BoardNumber) : this(BoardNumber, true) { }
        public FPGA_4108_LG(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
        {
        }

        public byte LG_ENCLOGIC { get { return (byte)_LG_ENCLOGIC.Get(); } set { _LG_ENCLOGIC.Set(value); } }

        protected override void SetupRegisters()
        {
            base.SetupRegisters();
            _LG_ENCLOGIC   = new TRegister(P, 14, eREG_SIZE.RBW_BYTE,   0x00000004, 2);
        }

        protected override string RBFResourceName(ushort DeviceID)
        {
            // DeviceID is ignored, so every device gets the same image.
            return "nsLG_Assembly.ALN_Hardware.RBF_Files.al4108_b_1_2D.rbf";
        }
        protected override Assembly GetRBFAssembly { get { return Assembly.GetExecutingAssembly(); } }
    }
}
