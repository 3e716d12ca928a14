namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// ADC08D1500Type adds some additional functions to the ADI device that have to do with
	/// the dual channel IQ demodulator functions
	/// </summary>
	public interface ADC08D1500Type
	{
		/// <summary>
		/// internal offset control for I
		/// </summary>
		/// <param name="mag">offset magnitude</param>
		/// <param name="sign">offset sign</param>
		void iOffset(int mag, int sign);

		/// <summary>
		/// Iputput sample full scale value adjust.  This is used for the output scaling of the I and Q 
		/// samples in IQ mode.
		/// </summary>
		int iFSVA {get; set;}
		
		/// <summary>
		/// internal offset control for Q
		/// </summary>
		/// <param name="mag">offset magnitude</param>
		/// <param name="sign">offset sign</param>
		void qOffset(int mag, int sign);

		/// <summary>
		/// Output sample full scalue value adjust for Q
		/// </summary>
		int qFSVA {get; set;}
		
		/// <summary>
		/// Sample interlacing control
		/// </summary>
		byte Interleave {get; set;}

		/// <summary>
		/// Input select
		/// </summary>
		byte InputSelect {get; set;}
	}
}
