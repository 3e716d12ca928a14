/*
 * Selects the C-configuration FPGA for a 4108 board: the CreateFPGA override builds an FPGA_4108_C
 * and stores that one object in both the typed AL4108_FPGA_C field and the inherited FPGA
 * reference.
 */
using nsNorriRix.nsAPI;
using nsNorriRix.nsHardware;
namespace nsNorriRix
{
namespace nsHardware
{
	namespace nsAL4108
	{
		/// <summary>
		/// Hardware specific to the 4108 board in its C configuration
		/// </summary>
		public class HW_4108_C:HW_4108
		{
			public FPGA_4108_C AL4108_FPGA_C;

			public HW_4108_C(long BoardNumber) : this(BoardNumber,true) {}
			public HW_4108_C(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF) {}

			protected override void CreateFPGA(long BoardNumber, bool LoadRBF)
			{
				AL4108_FPGA_C = new FPGA_4108_C(BoardNumber, LoadRBF);
				this.FPGA = AL4108_FPGA_C;
			}
		}
	}
}
}
