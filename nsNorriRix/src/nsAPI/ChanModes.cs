namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for ChanModes.
	/// </summary>
	public struct ChanModes
	{
		public string Name;
		public bool TGC;
		public bool ACCoupled;
		public bool Term50Ohm;
	}
}
