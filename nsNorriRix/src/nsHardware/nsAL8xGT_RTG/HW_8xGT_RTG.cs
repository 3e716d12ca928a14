/*
 * Specializes the 8xGT board driver so that it runs on an FPGA_8xGT_RTG object, and keeps a typed
 * reference to that object beside the base FPGA field.
 */
namespace nsNorriRix.nsHardware.nsAL8xGT_RTG
{
	public class HW_8xGT_RTG : nsNorriRix.nsHardware.nsAL8xGT.HW_8xGT
	{
		public FPGA_8xGT_RTG AL8xGT_FPGA_RTG;

		public HW_8xGT_RTG(long BoardNumber) : this(BoardNumber, true, false)
			{
			}

		public HW_8xGT_RTG(long BoardNumber, bool LoadRBF, bool HighSpeed) : base(BoardNumber, LoadRBF, HighSpeed)
		{
		}

		/// <summary>
		/// The base constructor calls this before any other setup, so setting base.FPGA here makes
		/// every later step of that constructor use this object.
		/// </summary>
		protected override void CreateFPGA(long BoardNumber, bool LoadRBF, bool HighSpeed)
		{
			AL8xGT_FPGA_RTG		= new FPGA_8xGT_RTG(BoardNumber, LoadRBF, HighSpeed);
			base.FPGA = AL8xGT_FPGA_RTG;
		}

	}
}
