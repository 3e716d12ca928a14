/*
 * Board wrapper over HW_1G that supplies an FPGA_81G_LG as its FPGA object and rejects boards
 * without linear gates.
 */
namespace nsNorriRix.nsHardware.nsAL81G_LG
{
    public class HW_81G_LG : nsHardware.nsAL1G.HW_1G
    {
        public FPGA_81G_LG AL81G_LG_FPGA;
        public HW_81G_LG(long BoardNumber) : this(BoardNumber, true) { }
		public HW_81G_LG(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
		{
            // Reads the inherited featureMap after the base constructor runs. An invalid map also
            // reports false here, so it throws.
            if (!featureMap.LinearGates) { throw new exHardware("A/D Board does Not Support LinearGates."); }
        }

        protected override void CreateFPGA(long BoardNumber, bool LoadRBF)
        {
            AL81G_LG_FPGA = new FPGA_81G_LG(BoardNumber, LoadRBF);
            FPGA = AL81G_LG_FPGA;
        }
    }

}
