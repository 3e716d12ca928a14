/*
 * Sets up the AL8200 board variant with extra gate registers. CreateFPGA builds a single
 * FPGA_8200_AG and stores it in all three FPGA fields, so base and derived code drive the same
 * object. The constructor then writes starting values to the power, gate, rectification and
 * direct-data registers.
 */
namespace nsAG_Assembly_ALN
{
    public class HW_8200_AG : nsNorriRix.nsHardware.nsAL8200.HW_8200
    {
        public FPGA_8200_AG AL8200_FPGA_AG;

        public HW_8200_AG(long BoardNumber) : this(BoardNumber, true) { }

        public HW_8200_AG(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
        {
            // Initialize the registers
            AL8200_FPGA_AG.AG_POWER = 1;
            AL8200_FPGA_AG.AG0_ENABLE = 1;
            AL8200_FPGA_AG.AG0_PEAKVAL = 0;
            AL8200_FPGA_AG.AG0_TOFVAL = 0;
            AL8200_FPGA_AG.AG1_ENABLE = 1;
            AL8200_FPGA_AG.AG1_PEAKVAL = 0;
            AL8200_FPGA_AG.AG1_TOFVAL = 0;
            AL8200_FPGA_AG.AG_AGRECTIFICATION = 0;
            AL8200_FPGA_AG.AG_WFRECTIFICATION = 0;
            AL8200_FPGA_AG.AG_DIRECTDATA = 1;
        }

        /// <summary>
        /// The constructor body dereferences AL8200_FPGA_AG, which only this method assigns, so
        /// this must have run before that body executes.
        /// </summary>
        protected override void CreateFPGA(long BoardNumber, bool LoadRBF)
        {
            AL8200_FPGA_AG = new FPGA_8200_AG(BoardNumber, LoadRBF);
            AL8200_FPGA = AL8200_FPGA_AG;
            FPGA = AL8200_FPGA_AG;
        }
    }
}
