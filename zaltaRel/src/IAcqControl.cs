namespace zaltaRel
{
	/// <summary>
	/// Interface to an acquisition user control that has
	/// properties for the acquisition (eg for displaying parameter settings).
	/// </summary>
	public interface IAcqControl : IXML
	{
		// gets acquisition parameters from the control
		nsNorriRix.nsAPI.AcqParams AcqParams { get;}
		void ShowHideAvgParams(bool Show);
		void ShowHideChanParams(bool Show);
	}
}
