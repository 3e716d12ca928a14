/*
 * Reuses the inherited behaviour but builds this board's own hardware object with the shared
 * parameter objects, and swaps the inherited sample-rate list for 255 rates.
 */
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
    public class AL500 : AL1G
    {
        public AL500()
            : this(0)
        {
        }
        public AL500(int boardnumber)
    		: base(boardnumber)
        {
        }

        protected override void CreateObjects(int boardnumber)
        {
            // Fully qualified, since the bare name would resolve to this class.
            board = new nsNorriRix.nsHardware.nsAL500.AL500(boardnumber);
            m_APHW = new nsHardware.AcqParams_AL1G(board);
            m_AP = new AcqParams_AL1G();
        }
        protected override Capabilities MakeCaps()
        {
            Capabilities retVal = base.MakeCaps();
            retVal.SampleRates = new Frequency[255];
            for (int i = 1; i < 256; i++)
            {
                // Rates descend: i=1 gives 1000/2=500, i=255 gives 1000/256≈3.91.
                retVal.SampleRates[i-1] = new Frequency(1000.0 / ((double)i + 1.0));
            }
            return retVal;
        }

    }
}
