namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Threshold Trigger source selects
	/// </summary>
	public enum eThresholdTriggerSource_AL4108 {	ChanA=0, ChanB=1, ChanC=2, ChanD=3,
												 	LogicExp1=4, LogicExp2=5};
}
