namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// choices for inputs
	/// </summary>
	public enum eInputChannel { A=0, B, C, D};
}
