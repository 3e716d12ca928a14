/*
 * Exposes a settable RTG processing setup and a settable DMA result size.
 */
namespace nsNorriRix.nsHardware
{
	public interface IRTGAcqParams
	{
		RTG_ProcessingSetup RTG_Processing {get; set;}

		int DMAResultSize {get;set;}
	}
}
