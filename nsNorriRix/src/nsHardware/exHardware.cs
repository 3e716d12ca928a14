/*
 * Base exception for hardware errors, with a general default message or a caller-supplied one.
 */
using System;

namespace nsNorriRix.nsHardware
{
	public class exHardware : System.ApplicationException
	{
		public exHardware() : base("General Hardware Exception"){}
		public exHardware(string s) : base(s) {}
	}
}
