/*
 * Holds gain, offset, duration and on/off settings as public fields, with no logic.
 */
using System.Windows.Forms;

namespace zaltaRel
{
	public class TGC4108Params
	{
		public decimal StartGain;
		public bool   Enable;
		public bool   Filter;
		public decimal Offset;
		public decimal Duration;
		public decimal EndGain;
        public bool    useProfile;

		/// <summary>
		/// Every field keeps its default here: decimals start at zero and flags at false.
		/// </summary>
		public TGC4108Params()
		{
		}
	}
}
