/*
 * Builds the board object with an FPGA_4108_LG, held both as a typed field and as the base FPGA,
 * so LG registers stay reachable.
 */
using System.Runtime.Serialization.Formatters.Soap;
using nsNorriRix.nsHardware.nsAL4108;

namespace nsNorriRix.nsHardware.nsAL4108_LG
{
	public class HW_4108_LG : HW_4108
	{
		public FPGA_4108_LG AL4108_LG_FPGA;
		public HW_4108_LG(long BoardNumber) : this(BoardNumber, true){}
		public HW_4108_LG(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
		{
			// Construction fails unless the feature map lists linear gates and the subsystem ID is
			// 1.
			if (!featureMap.LinearGates || FPGA.subSystemID != 1) 
			{
				throw new exHardware("A/D Board does Not Support LinearGates.");
			}
		}
		protected override void CreateFPGA(long BoardNumber, bool LoadRBF)
		{
			AL4108_LG_FPGA = new FPGA_4108_LG(BoardNumber, LoadRBF);
			FPGA = AL4108_LG_FPGA;
		}

	
	}
}
