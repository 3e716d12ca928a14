/*
 * Adds ALShell channel settings, the input offset and gain values, to ChanParams. Clone goes
 * through the copy constructor, which copies the base part and then these four values.
 */
namespace nsNorriRix.nsAPI
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class ChanParams_ALShell : ChanParams
	{
		public short InputOffset = 0;
		public bool UsedBGain = false;
		public int StepGain = 0;
		public int FineGain = 0;
		public ChanParams_ALShell() : base() {}

		public ChanParams_ALShell(ChanParams_ALShell c) : base((ChanParams)c) 
		{
			this.InputOffset = c.InputOffset;
			this.UsedBGain = c.UsedBGain;
			this.StepGain = c.StepGain;
			this.FineGain = c.FineGain;
		}
		public override object Clone() 
		{
			return new ChanParams_ALShell(this);
		}

	}
}
