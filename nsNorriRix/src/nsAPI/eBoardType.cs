using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// enumeration of the diferent norririx boards available in ALNet
	/// </summary>
	public enum eBoardType { AL4108, AL212, AL1G, AL8200, AL500,
							 AL82G, AL83G, AL8xGT1, AL8xGT2, AL8xGT3, // Revs
							 AL8xGT15, AL8xGT05, AL8xGTS1, AL8xGTS2, // Revs
							 AL8xGTS3, AL8xGTS15, AL8xGTS05, // rev
							 AL8xGT05A, AL8xGT052A, AL8xGT10A, // 05MHz rev
							 AL8xGTS05A, AL8xGTS052A, AL8xGTS10A, // 05Mhz Rev
							 Unknown,
							 AL8810, AL8300, AL8500, AL8360, AL8860, AL8510, AL8370, AL8870, AL8125, // models
							 AL8100, AL8145, AL8215, AL810P // high speed models
	}
}
