namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for TGCcaps.
	/// </summary>
	public struct TGCcaps
	{
		public bool Available;
		public Time TimeIncrement;
		public int MaxPoints;
	}
}
