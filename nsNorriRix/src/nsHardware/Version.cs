/*
 * Exposes the assembly this code is compiled into, and its full display name, through reflection.
 */
using System;
using System.Reflection;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for Version.
	/// </summary>
	public class Version
	{
		public Version()
		{
			
		}
		public Assembly GetAssembly(){

			return Assembly.GetExecutingAssembly();
		}
		public string FullName(){
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			return currentAssembly.FullName;
 		}
	}
}
