/*
 * Capabilities of one channel: its selectable modes and its gate capabilities, each held as an
 * array.
 */
namespace nsNorriRix.nsAPI
{
	public struct ChanCaps 
	{
		public ChanModes[] Mode;
		public GateCapabilities[] GateCaps;
	}

}
