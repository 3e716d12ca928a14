/*
 * Board variant that overrides CreateFPGA, so the base constructor builds an FPGA_1G_D and stores
 * it both as AL1G_FPGA_D and in the base FPGA field.
 */
namespace nsNorriRix.nsHardware.nsAL1G
{
	/// <summary>
	/// Summary description for HW_1G_D.
	/// </summary>
	public class HW_1G_D : HW_1G {
		public FPGA_1G_D AL1G_FPGA_D;
		public HW_1G_D (long BoardNumber) : this (BoardNumber, false) {}
		public HW_1G_D (long BoardNumber, bool LoadRBF) : base (BoardNumber, LoadRBF) {}
		protected override void CreateFPGA (long BoardNumber, bool LoadRBF)
		{
			AL1G_FPGA_D = new FPGA_1G_D (BoardNumber, LoadRBF);
			FPGA = AL1G_FPGA_D;
		}
	}
}
