/*
 * A flat record of one gate's settings and results as plain integers and flags: position,
 * threshold and channel; PPA/NPA amplitudes; PPF/NPF with TPP/TNP; REF/FEF with TRE/TFE; plus
 * name, parent, enabled and follower state.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for GateResultElement.
	/// </summary>
	public class GateResultElement
	{
		public string Name;
		public string Parent;
		public bool Follower;
		public bool Enabled;

		public int Start;
		public int Length;
		public int Threshold;
		public int Channel;

		public short PPA;
		public short NPA;

		public bool PPF;
		public int TPP;
		public bool NPF;
		public int TNP;

		public bool REF;
		public int TRE;
		public bool FEF;
		public int TFE;

		public GateResultElement()
		{
		}
		public GateResultElement(string name)
		{
			this.Name = name;
		}
		/// <summary>
		/// Every argument is copied to its field. The parameter order differs from the field order,
		/// with name, parent, enabled, follower and Channel last, so positional callers must follow
		/// this list.
		/// </summary>
		public GateResultElement(int start, 
			int length, 
			int thresh, 
			short ppa, 
			short npa, 
			bool ppf,
			int tpp,
			bool npf,
			int tnp,
			bool refTime,
			int tre,
			bool fef,
			int tfe,
			string name,
			string parent,
			bool enabled,
			bool follower,
			int Channel)
		{
			this.Start = start;
			this.Length = length;
			this.Threshold = thresh;
			this.PPA = ppa;
			this.NPA = npa;
			this.PPF = ppf;
			this.TPP = tpp;
			this.NPF = npf;
			this.TNP = tnp;
			this.REF = refTime;
			this.TRE = tre;
			this.FEF = fef;
			this.TFE = tfe;
			this.Name = name;
			this.Parent = parent;
			this.Enabled = enabled;
			this.Follower = follower;
			this.Channel = Channel;
		}
		/// <summary>
		/// Only REF or FEF count as a crossing. PPF and NPF are ignored.
		/// </summary>
		public bool XingFound()
		{
			if(this.REF || this.FEF)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
