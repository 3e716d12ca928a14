/*
 * Trigger mode choices; only Software is pinned to 0, so each other value depends on its position
 * in the list.
 */
namespace nsNorriRix.nsHardware
{
	public enum eTriggerMode {	Software=0, SMC, SMC_Sync, BNC, BNC_Sync, Encoder, Threshold, StaticHigh,
								Synchronous, StaticLow, Undefined, BNC_QTRIGtoSMC, BNC_wSMC_Enable,
								Advanced, InternalRepRate, A_Threshold, B_Threshold, ManualSoftware,
								SoftwareSMCOutDisable};
}
