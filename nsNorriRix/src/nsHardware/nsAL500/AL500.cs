/*
 * Reuses the AL1G driver for boards with matching device IDs, adding a sample-rate check to
 * validation.
 */
using nsNorriRix.nsHardware.nsAL1G;


namespace nsNorriRix.nsHardware.nsAL500
{
	public class AL500 : AL1G
	{
		public AL500(long BoardNumber) : this(BoardNumber, true){}
		public AL500(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
		{		}

		protected override void CreateHardware(long BoardNumber, bool LoadRBF)
		{
			hardware = new HW_1G(BoardNumber, LoadRBF);
			// Only device IDs 0x9058 and 0x1058 pass; any other throws after the hardware is
			// created.
			if((hardware.FPGA.DeviceID != 0x9058) && (hardware.FPGA.DeviceID != 0x1058))
			 {throw new exHardware("DeviceID does not match an AL500 or AL5004");}
		}

		#region Overrides
		public override string BoardType { get { return "AL500";}}

		protected override AcqParams_AL1G validate(AcqParams_AL1G ap) 
		{
			// Base validation gets a clone of ap, not ap itself.
			AcqParams_AL1G p = base.validate((AcqParams_AL1G)ap.Clone()); 
			if(p.SampleRateDivisor < 1){throw new exInvalidAcqParam("SampleRate is Invalid");}
			return p;
		}
		#endregion
	}
}
