/*
 * Subclasses FPGA_1G for one board variant. It adds two long registers at offsets 0x04 and 0x08 of
 * P after the base register setup, and it uses the PCI device ID to pick the configuration tag and
 * the embedded firmware image to load.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;



namespace nsNorriRix.nsHardware.nsAL1G
{
	public class FPGA_1G_D : FPGA_1G
	{		
		public FPGA_1G_D(long BoardNumber) : this(BoardNumber,true)
		{
		}

		public FPGA_1G_D(long BoardNumber, bool LoadRBF) : base(BoardNumber,LoadRBF)
		{
		}

		protected override void SetupRegisters()
		{
			base.SetupRegisters ();
			_PDOFF = new SupportHW.TRegLong(this.P,0x04);
			_PDGLEN = new SupportHW.TRegLong(this.P, 0x08);
		}

		protected override String ConfigTagName(ushort DeviceID)
		{
			// Device IDs 0x10A8 and 0x1058 select the AL1G names; every other ID falls through to
			// the AL1G4 names.
			if ( DeviceID == 0x10A8 || DeviceID == 0x1058 ) return "AL1G_d_RBFFileName";
			return "AL1G4_d_RBFFileName";
		}

		protected override string RBFResourceName(ushort DeviceID)
		{
			if ( DeviceID == 0x10A8 || DeviceID == 0x1058 ) return "nsNorriRix.RBF_Files.al81g_d_0_5_a.rbf";
			return "nsNorriRix.RBF_Files.al81g_d_400_0_5_a.rbf";
		}
	}
}
