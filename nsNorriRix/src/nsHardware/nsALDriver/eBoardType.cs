/*
 * Lists board models with explicit values 0 to 22, with Unknown as the last value, 23.
 */
namespace nsNorriRix.nsHardware.nsALDriver
{
    public enum eBoardType
    {
        AL4108 = 0,
        AL212 = 1,
        AL1G = 2,
        AL8200 = 3,
        AL500 = 4,
        AL82G = 5,
        AL83G = 6,
        /// <summary>
        /// AL8xGT variants fill 7 to 22: plain GT models take 7 to 11, GTS models 12 to 16 and
        /// A-suffixed models 17 to 22.
        /// </summary>
        AL8xGT1 = 7,
        AL8xGT2 = 8,
        AL8xGT3 = 9,
        AL8xGT15 = 10,
        AL8xGT05 = 11,
        AL8xGTS1 = 12,
        AL8xGTS2 = 13,
        AL8xGTS3 = 14,
        AL8xGTS15 = 15,
        AL8xGTS05 = 16,
        AL8xGT05A = 17,
        AL8xGT052A = 18,
        AL8xGT10A = 19,
        AL8xGTS05A = 20,
        AL8xGTS052A = 21,
        AL8xGTS10A = 22,
        Unknown = 23
    }
}
