namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// TGC operational mode, Absolute or segments gated by the start or stop gate
	/// </summary>
	public enum eTGCMode { Absolute=0, Gated, Gated_Rising, Gated_Falling };

}
