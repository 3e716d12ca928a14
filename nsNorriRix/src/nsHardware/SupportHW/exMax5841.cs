/*
 * Exception raised when a Max5841 bus step fails; the parameterless form gives a generic message.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
	public class exMax5841 : System.ApplicationException
	{
		public exMax5841(): base("Unknown Max5841 Exception") { }
		public exMax5841(string s) : base(s) { }
	}

}
