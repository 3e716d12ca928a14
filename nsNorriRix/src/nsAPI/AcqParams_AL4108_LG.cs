/*
 * Adds linear gates to the four-channel settings. It uses a gate tree rooted at a GateNode_LG, an
 * extra acquisition length that starts at zero, and AddGate, which attaches new gate nodes under
 * an existing node. Copies clone the whole tree.
 */
using System;

namespace nsNorriRix.nsAPI
{
	public class AcqParams_AL4108_LG : AcqParams_AL4108
	{
		
		public int ExtraAcquisitionLength;

		public AcqParams_AL4108_LG() 
		{		
			GateTree = new GateNode_LG();
			ExtraAcquisitionLength=0;
		}

		public AcqParams_AL4108_LG(AcqParams_AL4108_LG ap) : base((AcqParams_AL4108)ap) 
		{		
			GateTree = (GateNode_LG)ap.GateTree.Clone();
			ExtraAcquisitionLength = ap.ExtraAcquisitionLength;
		}

		public void AddGate(string ID, Time Start, Time Length, double Threshold, string Follows, int Channel, uint Increment, bool EncoderLogic)
		{
			// Throws exAPI when there is no tree, or when the ID is "ABS", which the message ties
			// to the head of the tree.
			if ( (GateTree == null) || (ID == "ABS") ) throw new exAPI("Can't have the Linear Gate at the Head of the GateTree.");

			// The ID is passed as both the first and second argument. Follows names the node that
			// Add attaches this gate to.
			GateNode_LG gate = new GateNode_LG(ID, ID, Start, Length, Threshold, Channel, Increment, EncoderLogic);
			GateTree.Add(Follows, gate);
		}

		override public Object Clone() 
		{
			return new AcqParams_AL4108_LG(this);
		}


	}
}
