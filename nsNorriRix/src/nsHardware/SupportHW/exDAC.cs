/*
 * Defines the analog-output errors as subclasses of exDACException, so one catch covers them all.
 * Each sets a fixed message, and exInvalidChannel adds the rejected channel number.
 */
using System;
namespace nsNorriRix.nsHardware.SupportHW
{
	public class exDACException : ApplicationException
	{
		public exDACException():base("Unknown DAC Exception"){}
		public exDACException(string s):base(s){}
	}

	public class exInvalidChannel : exDACException
	{
		public exInvalidChannel(byte c): base("Invalid DAC Channel Number " + c.ToString() ){}
	}
	public class exDACPoweredDown : exDACException
	{
		public exDACPoweredDown() : base("Attempt to Access Powered Down DAC") {}
	}
	public class exDACUninitlized : exDACException
	{
		public exDACUninitlized() : base("Read Attempt from Uninitlized DAC") {}
	}
}
