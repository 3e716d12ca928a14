/*
 * API exception types. exAPI is the general base, and exDMATimeout and exInvalidAcqParam derive
 * from it, so catching exAPI handles all three.
 */
using System;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for exAPI.
	/// </summary>
	public class exAPI : System.ApplicationException
	{
		public exAPI():base("General API Exception") {}
		public exAPI(string s):base(s) {}
	}
	public class exDMATimeout : exAPI
	{
		public exDMATimeout() : base("DMA Timeout"){}
		public exDMATimeout(string s) : base(s){}
	}
	public class exInvalidAcqParam : exAPI
	{
		public exInvalidAcqParam() : base("Invalid AcqParam member that could not be automatically fixed.") {}
	}
}
