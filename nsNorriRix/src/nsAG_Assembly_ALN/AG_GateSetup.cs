/*
 * Holds one gate's settings (enable flag, start, length, threshold and a followFSF flag) and
 * copies them field by field in the copy constructor, which Clone uses; the default constructor
 * leaves the gate disabled.
 */
using System;
namespace nsAG_Assembly_ALN
{
	/// <summary>
	/// Summary description for AG_GateSetup.
	/// </summary>
	[Serializable]
	public class AG_GateSetup : ICloneable
	{
		public bool			enable;
		public int			gateStart;
		public int			gateLength;
		public short		threshold;
		public bool			followFSF;

		public AG_GateSetup () { enable = false; }
		public AG_GateSetup (AG_GateSetup g) {
			enable = g.enable;
			gateStart = g.gateStart;
			gateLength = g.gateLength;
			threshold = g.threshold;
			followFSF = g.followFSF;
		}
		public virtual object Clone() { return new AG_GateSetup (this); }
	}
}
