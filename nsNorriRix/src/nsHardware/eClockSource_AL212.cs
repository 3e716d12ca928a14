using nsNorriRix.nsAPI;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Input clock source selects
	/// </summary>
	public enum eClockSource_AL212 { Internal_OutputOff=0, Internal_OutputOn=1, ExternalClock=2, ExternalReference=3 };
}
