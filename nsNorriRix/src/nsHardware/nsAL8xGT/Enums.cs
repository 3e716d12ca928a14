/*
 * Defines byte-backed LED colours and profile states, plus board styles, for the AL8xGT boards.
 */
namespace nsNorriRix.nsHardware.nsAL8xGT
{
    public enum LedColors : byte
    {
        Black = 0,
        Green = 1,
        Red = 2,
        /// <summary>
        /// Yellow's value 3 is Green (1) and Red (2) combined bitwise.
        /// </summary>
        Yellow = 3
    }

    public enum eBoardStyle
    {
        D1500 = 0,
        D1000 = 1,
        D500 = 2
    }

    public enum eProfileRegister : byte
    {
        IDLE = 0,
        ScanManWait = 1,
        DMAInProgress = 2,
        DMADoneALNProcessing = 3,
        ALNDone = 4,
        APIProcessing = 5,
        APIDone = 6,
        DataEvent = 7,
        EventDone = 8,
        /// <summary>
        /// Value 9 is skipped, so EventDone (8) is followed directly by LineDone (10).
        /// </summary>
        LineDone = 10,
        S1 = 11,
        S2 = 12,
        OverRuns = 13,
        DMATimeout = 14,
        MarkerError = 15
    }
}
