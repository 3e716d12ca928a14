/*
 * Parameter set for a board with one channel: each constructor replaces the inherited channel
 * array with NumberChannels entries. The default constructor fills it with new channel objects,
 * and the copy constructor builds each entry from the source's matching channel, which is how
 * Clone produces its result.
 */
using System.Runtime.InteropServices;

namespace nsNorriRix
{
    namespace nsAPI
    {
        /// <summary>
        /// Description of AcqParams_AL1G.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class AcqParams_AL1G : AcqParams
        {
            // defines the number of channels for this type of board
            public const int NumberChannels = 1;

            // the default constructor
            public AcqParams_AL1G()
                : base()
            {
                this.ChanParams = new ChanParams_AL1G[NumberChannels];
                for (int i = 0; i < NumberChannels; i++)
                {
                    this.ChanParams[i] = new ChanParams_AL1G();
                }
            }
            // the copy constructor
            public AcqParams_AL1G(AcqParams_AL1G ap)
                : base(ap)
            {
                this.ChanParams = new ChanParams_AL1G[NumberChannels];
                for (int i = 0; i < NumberChannels; i++)
                {
                    // The cast throws InvalidCastException if the source holds channels of another
                    // type, and a shorter source array throws IndexOutOfRangeException.
                    this.ChanParams[i] = new ChanParams_AL1G((ChanParams_AL1G)ap.ChanParams[i]);
                }
            }

            public override object Clone()
            {
                return new AcqParams_AL1G(this);
            }
        }
    }
}
