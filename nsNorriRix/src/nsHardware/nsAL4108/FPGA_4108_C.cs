/*
 * Extends FPGA_4108 by adding the AMODE byte register to the base register set. It also names a
 * fixed configuration tag and a fixed embedded FPGA image.
 */
namespace nsNorriRix.nsHardware.nsAL4108
{
	using System;
	using nsNorriRix.nsHardware.SupportHW;

	[Serializable]
	public class FPGA_4108_C : FPGA_4108
	{
		protected TRegister _AMODE;

		public byte AMODE{get{return (byte)_AMODE.Get();} set{_AMODE.Set(value);}}

		public FPGA_4108_C(long BoardNumber) : this(BoardNumber, true) {}
		public FPGA_4108_C(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF) {}

		protected override void SetupRegisters()
		{
			base.SetupRegisters();
			_AMODE      = new TRegister(P, 129,      eREG_SIZE.RBW_BYTE,   0x3F, 0);
		}

		/// <summary>
		/// Both overrides ignore DeviceID, so every device of this kind gets the same tag and
		/// image.
		/// </summary>
		protected override string ConfigTagName(ushort DeviceID)
		{
			return "AL4108_C_RBFFileName";
		}

		protected override string RBFResourceName(ushort DeviceID)
		{
			return "nsNorriRix.RBF_Files.al4108_c_0_2_f.rbf";
		}
	}
}
