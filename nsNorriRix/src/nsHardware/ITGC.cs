/*
 * Exposes a single settable TGC configuration object for boards with that feature.
 */
namespace nsNorriRix.nsHardware
{
	public interface ITGC
	{
		TGC TGC	{get; set;}
	}
}
