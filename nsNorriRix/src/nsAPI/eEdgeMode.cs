namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Edge mode selections
	/// </summary>
	public enum eEdgeMode { Rising=0, Falling=1 };
}
