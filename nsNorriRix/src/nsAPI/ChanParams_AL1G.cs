/*
 * Adds no state; Clone goes through the copy constructor to the base, so copies stay
 * ChanParams_AL1G.
 */
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
	public class ChanParams_AL1G : ChanParams
	{
		#region Functions
	
		
		public ChanParams_AL1G() : base()
		{
		}
		

		public ChanParams_AL1G(ChanParams_AL1G c)
			: base(c)
		{
		}
		
		public override object Clone()
		{
			return new ChanParams_AL1G(this);
		}
		#endregion
		

	}
}
