/*
 * Acquisition parameters that keep a GateNode_LG gate tree and an extra acquisition length;
 * AddGate hangs new linear gates after an existing one, and Clone goes through the copy
 * constructor.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for AcqParams_AL81G_LG.
	/// </summary>
	public class AcqParams_AL81G_LG : AcqParams_AL1G
	{
		public int ExtraAcquisitionLength;
		public AcqParams_AL81G_LG(): base()
		{
			GateTree = new GateNode_LG();
			ExtraAcquisitionLength = 0;
		}//	AcqParams_AL81G_LG

		public AcqParams_AL81G_LG(AcqParams_AL81G_LG ap) : base((AcqParams_AL1G)ap)
		{
			// Cloning the tree rather than copying the reference keeps gates added to the copy out
			// of the original.
			this.GateTree = (GateNode_LG)ap.GateTree.Clone();
			this.ExtraAcquisitionLength = ap.ExtraAcquisitionLength;
		}//	AcqParams_AL81G_LG

		public void AddGate(string ID, Time Start, Time Length, double Threshold, string Follows, int Channel, uint Increment, bool EncoderLogic)
		{
			if (GateTree == null || ID=="ABS")  throw new exAPI("Can't have the Linear Gate at the Head of the GateTree.");

			// ID serves as both of the node's first two arguments.
			GateNode_LG gn = new GateNode_LG(ID, ID, Start, Length, Threshold, Channel, Increment, EncoderLogic);
			GateTree.Add(Follows, gn);
		}//	AddGate

		public override object Clone()
		{
			return new AcqParams_AL81G_LG(this);
		}//	Clone
	}//	AcqParams_AL81G_LG
}//	namespace nsNorriRix.nsAPI
