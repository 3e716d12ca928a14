using System;

namespace nsNorriRix.nsHardware
{ 
	/// <summary>/// Exception for DMA Timeouts/// </summary>
	public class exDMATimeout : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		public exDMATimeout() : base("DMA Timeout") {}
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exDMATimeout (string s) : base(s) {}
	}

	/// <summary>	/// Exception for invalid marker dwords.	/// </summary>
	public class exInvalidMarkerDWord : exHardware
	{
		/// <summary>		/// Constructor		/// </summary>
		public exInvalidMarkerDWord() : base("Invalid Marker DWord during data transfer from FPGA") {}
		/// <summary>		/// Constructor		/// </summary>
		public exInvalidMarkerDWord (string s) : base(s) {}
	}
	
	/// <summary>/// Exception in Acq Params/// </summary>
	public class exInvalidAcqParam : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		public exInvalidAcqParam() : base("Invalid AcqParam member that could not be automaticly fixed.") {}
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exInvalidAcqParam (string s) : base(s) {}
	}

	/// <summary>
	///for PLL Lock Failure
	/// </summary>
	public class exPLLLock : exHardware
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public exPLLLock() : base("PLL Failed to Lock after Programming") { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="s"></param>
		public exPLLLock(string s) : base(s) { }
	}

	/// <summary>/// Exception for FPGA register problems/// </summary>
	public class exFPGARegister : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		public exFPGARegister() : base("Bad FPGA Register Access") {}
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exFPGARegister (string s) : base(s) {}
	}

	/// <summary>/// Exception for FPGA RBF file open failures/// </summary>
	public class exFPGALoadFailed : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		public exFPGALoadFailed() : base("FPGA Load Failed") {}
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exFPGALoadFailed (string s) : base(s) {}
	}

	/// <summary>/// Exception for FPGA config/RBF file/// </summary>
	public class exRBFFile : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		public exRBFFile() : base("FPGA RBF File Exception"){}
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exRBFFile (string s) : base(s) {}
	}


	/// <summary>/// error reading from SPD EEProm for SDRAM/// </summary>
	public class exMemorySPD : exHardware
	{
		/// <summary>/// Constructor/// </summary>
		/// <param name="s"></param>
		public exMemorySPD(string s) : base(s) { }
	}
}
