/*
 * Holds the per-channel input settings for the four-channel board: termination, coupling, source,
 * direct input range, offset and video balance. Every field starts at false or zero. The copy
 * constructor copies the base part and then each field, and Clone returns that copy.
 */
using System;
using System.Runtime.InteropServices;


namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// As a dual COM class interface, changing public members also changes the interface COM
	/// clients see.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ChanParams_AL4108 : ChanParams
	{
		public Boolean	Term50Ohm		= false;
		public Boolean	ACCoupled		= false;
		public int		Source			= 0;
		public int		InputRangeDirect = 0;
		public short	InputOffset      = 0;
		public short	VideoBalance     = 0;

		public ChanParams_AL4108() 
		{
		}

		public ChanParams_AL4108(ChanParams_AL4108 c) : base(c) 
		{
			Term50Ohm		= c.Term50Ohm;
			ACCoupled		= c.ACCoupled;
			Source			= c.Source;
			InputRangeDirect= c.InputRangeDirect;
			InputOffset     = c.InputOffset;
		    VideoBalance    = c.VideoBalance;
		}

		override public Object Clone() 
		{
			return new ChanParams_AL4108(this);
		}

	}
}
