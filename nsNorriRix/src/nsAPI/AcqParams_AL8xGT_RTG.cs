/*
 * Relative-threshold variant of the AL8xGT parameters: it adds no state, only an AddGate that
 * builds GateNode_RTG nodes with three extra thresholds, and a Clone that keeps the derived type.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for AcqParams_AL8xGT_RTG.
	/// </summary>
	public class AcqParams_AL8xGT_RTG : AcqParams_AL8xGT
	{
		public AcqParams_AL8xGT_RTG() : base()
		{
			
		}//	AcqParams_AL8xGT_RTG

		public AcqParams_AL8xGT_RTG(AcqParams_AL8xGT_RTG ap) : base((AcqParams_AL8xGT)ap)
		{
			
		}//	AcqParams_AL8xGT_RTG

		public void AddGate(string ID, Time Start, Time Length, double Threshold, string Follows, int Channel, double ThresA, double ThresB, double ThresC)
		{
			// A null tree or the ID "ABS" throws exAPI, so this gate can only be placed after
			// another.
			if (GateTree == null || ID=="ABS")  throw new exAPI("Can't have the Relative Threshold Gate at the Head of the GateTree.");

			GateNode_RTG gn = new GateNode_RTG(ID, ID, Start, Length, Threshold, Channel, ThresA, ThresB, ThresC);
			GateTree.Add(Follows, gn);
		}//	AddGate

		public override object Clone()
		{
			return new AcqParams_AL8xGT_RTG(this);
		}//	Clone
	}//	AcqParams_AL8xGT_RTG
}//	namespace nsNorriRix.nsAPI
