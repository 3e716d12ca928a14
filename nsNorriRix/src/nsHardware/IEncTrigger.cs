/*
 * Exposes one settable encoder-trigger configuration for a board that supports it.
 */
namespace nsNorriRix.nsHardware
{
	public interface IEncTrigger
	{
		EncTrigger EncTrigger {get; set;}
	}
}
