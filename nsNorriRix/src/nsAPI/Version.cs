/*
 * Reports assembly identity through reflection: GetAssembly and FullName use the assembly this
 * code is compiled into, while AppName returns the code base of the process's entry assembly.
 */
using System;
using System.Reflection;

namespace nsNorriRix.nsAPI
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
		public string AppName(){
			// Get the current application.
			Assembly currentAssembly = Assembly.GetEntryAssembly();
			return currentAssembly.CodeBase;

		}
	

	}
}
