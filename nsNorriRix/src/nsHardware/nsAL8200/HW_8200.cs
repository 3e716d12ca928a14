/*
 * Reuses the HW_212 bring-up but supplies an FPGA_8200; the override runs inside the base
 * constructor, so AL8200_FPGA and FPGA refer to one object before setup continues.
 */
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL212;

using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsAL8200
{
    public class HW_8200 : HW_212
    {
        public FPGA_8200 AL8200_FPGA;

        
        /// <summary>
        /// Unlike HW_212, the single-argument constructor loads the RBF by default.
        /// </summary>
        public HW_8200(long BoardNumber) : this(BoardNumber, true) {}
        public HW_8200(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF) {}
        public HW_8200(long BoardNumber, bool LoadRBF, eBaseRate_AL212 rate) : base(BoardNumber, LoadRBF, rate) { }

        protected override void CreateFPGA(long BoardNumber, bool LoadRBF)
        {
            AL8200_FPGA = new FPGA_8200(BoardNumber, LoadRBF);
            FPGA = AL8200_FPGA;
        }
    }
}
