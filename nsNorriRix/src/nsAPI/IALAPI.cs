namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// What every API board class offers, whatever its acquisition parameter type.
	/// Counterpart of nsHardware.IALBoard.
	/// </summary>
	public interface IALAPI
	{
		string BoardType {get;}
		int SerialNumber {get;}
		int FPGAVersion {get;}
		string Diagnostics {get;}
		int BitsPerSample {get;}
	}
}
