/*
 * Contract for a board's identity: fixed serial, type and FPGA version, settable IDs, and text
 * dumps of registers.
 */
namespace nsNorriRix.nsHardware
{
	public interface IALBoard
	{
		int SerialNumber {get;}
		string BoardType {get;}
		int FPGAVersion {get;}

		int OEMNumber {get; set;}

		int subSystemID {get; set;}

		int subVendorID {get; set;}

		int CustomerNumber {get;set;}

		string DumpFPGARegs();
		string DumpPLXRegs();
	}
}
