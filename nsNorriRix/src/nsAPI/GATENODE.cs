/*
 * Models a tree of timed edge-detection gates, each carrying a start, length, threshold, edge mode
 * and channel, with child nodes kept sorted by start time. Nodes are found by Alias through
 * recursive depth-first walks. Add attaches a new or cloned node under the parent it finds, and
 * skips a child whose alias and channel repeat a sibling's. TreeStart and TreeEnd fold the nested
 * offsets into absolute bounds, with nodes whose ID is "ABS" acting as reference points that add
 * no bound of their own. Copying and merging rebuild subtrees through Clone and Add.
 */
using System;
using System.Collections;


namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Primitive Tree Gating element
	/// A List of these objects, corresponds to a decent structure of
	/// a tree.
	/// If Child.Start is greater than the end of the Parent.Start + Length,
	/// then this node is gated by the acquired hs channels directly from
	/// the sync bus
	/// </summary>
	public class GateNode : ICloneable, IComparable
	{
		#region Variables
		/// <summary>
		/// Times are read through their us value: CompareTo orders siblings by Start.us, and the
		/// bound walks add Start.us and Length.us along each path.
		/// </summary>
		public Time		Start;
		public Time		Length;
		public double		Threshold;
		public	eEdgeMode		Mode;
		public int		Channel;

		/// <summary>
		/// An ID of "ABS" is special to TreeStart and TreeEnd: such a node adds no bound itself,
		/// and TreeEnd offsets its children from its start rather than its end. The first two
		/// constructors use it as the default ID.
		/// </summary>
		public	string	ID="";
		public string	Alias="";
		public	bool	RectifyPeakData=false;
		/// <summary>
		/// Re-sorted by Start after every AddChild; outside code only sees copies through Children.
		/// </summary>
		protected ArrayList	_children=new ArrayList();
		#endregion

		#region	Constructors
		/// <summary>
		/// This class represents the edge detection gate node definition
		/// </summary>
		public GateNode()
		{
			Start=new Time(0);
			Length=new Time(0);
			Threshold=0;
			ID="ABS";
			Alias=ID;
			Mode=eEdgeMode.Falling;
			RectifyPeakData=false;
		}
		public GateNode(Time start, Time length)
		{
			Start=start;
			Length=length;
			Threshold=0;
			ID="ABS";
			Alias=ID;
			Mode=eEdgeMode.Falling;
			RectifyPeakData=false;
		}
		public GateNode(string id, string alias, Time start, Time length, double thresh, eEdgeMode mode, int chan)
		{
			Start=start;
			Length=length;
			Threshold=thresh;
			Channel=chan;
			ID=id;
			Mode=mode;
			// An empty alias falls back to the ID, so the node can still be found by Alias.
			if(alias=="")
				Alias=ID;
			else
				Alias=alias;
		}
		public GateNode(string id, string alias, Time start, Time length, double thresh, eEdgeMode mode, int chan,bool Rectify)
		{
			Start=start;
			Length=length;
			Threshold=thresh;
			Channel=chan;
			ID=id;
			Mode=mode;
			RectifyPeakData=Rectify;
			if(alias=="")
				Alias=ID;
			else
				Alias=alias;
		}
		public GateNode(string id, string alias, Time start, Time length, double thresh, int chan)
		{
			Channel=chan;
			Start=start;
			Length=length;
			Threshold=thresh;
			ID=id;
			Mode=eEdgeMode.Falling;
			if(alias=="")
				Alias=ID;
			else
				Alias=alias;
		}
		public GateNode(string id, string alias, Time start, Time length, double thresh, int chan,bool Rectify)
		{
			Channel=chan;
			Start=start;
			Length=length;
			Threshold=thresh;
			ID=id;
			Mode=eEdgeMode.Falling;
			RectifyPeakData=Rectify;
			if(alias=="")
				Alias=ID;
			else
				Alias=alias;
		}
		/// <summary>
		/// Deep copy: each child is cloned, which recurses through this constructor, and is
		/// re-added under this node's ID. The copy's children are therefore re-sorted, and any
		/// repeated alias/channel pair is dropped.
		/// </summary>
		public GateNode(GateNode gn)
		{
			Channel=gn.Channel;
			Start=gn.Start;
			Length=gn.Length;
			Threshold=gn.Threshold;
			ID=gn.ID;
			Mode=gn.Mode;
			Alias=gn.Alias;
			RectifyPeakData=gn.RectifyPeakData;
			string p=ID;
			foreach(GateNode nd in gn.Children)
			{
				GateNode gnd=(GateNode)nd.Clone();
				Add(p,gnd);
			}
		}
		#endregion

		/// <summary>
		/// Builds a new array on every call, so changing the array does not change the tree.
		/// </summary>
		public GateNode[] Children
		{
			get
			{	GateNode[] g = new GateNode[_children.Count];
				for(int i = 0; i < _children.Count; i++)
				{
					g[i] = (GateNode)_children[i];
				}
				return g;
			}
		}
		/// <summary>
		/// Orders only by Start.us, so siblings with equal starts compare equal and their order
		/// after Sort is not fixed. Passing anything but a GateNode throws.
		/// </summary>
		public int CompareTo(object o)
		{	if (o is GateNode)
			{	GateNode gn = (GateNode)o;
				if (Start.us > gn.Start.us) return 1;
				if (Start.us < gn.Start.us) return -1;
				else return 0;
			}
			else throw new Exception("CompareTo object is not a GateNode");
		}


		/// <summary>
		/// A child whose Alias and Channel both match an existing child is ignored without error.
		/// </summary>
		protected void AddChild(GateNode child)
		{
			foreach (GateNode gn in Children)
			{
				if (gn.Alias==child.Alias && gn.Channel==child.Channel)
				{
					// duplicate children not allowed... skip
					return;
				}
			}
			_children.Add(child);
			_children.Sort();
		}

		/// <summary>
		/// Adds a child to its parent
		/// </summary>
		/// <param name="parent">Alias of parent</param>
		/// <param name="child">GateNode</param>
		public bool Add(string parent, GateNode child)
		{
			// The parent name is matched against this node's ID, but below the root GetNode
			// matches by Alias. When no node is found the method returns false and the child is
			// not added.
			if(ID==parent)
			{
				AddChild(child);
				return true;
			}

			// GetNode reads target.Alias after its walk, so target must start as a real node.
			GateNode target=new GateNode();
			if(GetNode(parent,ref target))
			{	target.AddChild(child);
				return true;
			}
			else return false;
		}


		/// <summary>
		/// Builds a child and adds it to its parent
		/// </summary>
		/// <param name="parent">Alias of parent</param>
		public bool Add(string id, string alias,Time start, Time length, double thresh, eEdgeMode mode, 
			string parent, int channel,bool Rectify)
		{
			GateNode child=new GateNode(id, alias, start, length, thresh, mode, channel,Rectify);
			if(ID==parent)
			{
				AddChild(child);
				return true;
			}

			GateNode target=new GateNode();
			if(GetNode(parent,ref target))
			{	target.AddChild(child);
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Seeded with positive infinity so the first non-ABS node sets the minimum; if every node
		/// is ABS, the Time is built from infinity.
		/// </summary>
		public Time TreeStart
		{	get
			{
				double start=double.PositiveInfinity;
				GetStart(this,ref start,0);
				return new Time(start);
			}
		}

		/// <summary>
		/// Seeded with 0, so a tree holding only ABS nodes yields a zero end.
		/// </summary>
		public Time TreeEnd
		{	get
			{
				double end=0;
				GetEnd(this,ref end,0);
				return new Time(end);
			}
		}

		public	GateNode	Gate(string alias)
		{	GateNode	g=new GateNode();
			if (GetNode(alias,ref g)) return g;
				else throw new Exception("Requested Gate Node Not Found");
		}

		public	string	Parent(string gateID)
		{	GateNode T=new GateNode();
			string	p="";
			GetParent(gateID,ref T, ref p);
			return p;
		}

		public override string ToString()
		{
			string s= ID +" Start=" + Start.us.ToString() + " Len=" + Length.us.ToString() + " Thresh=" + Threshold.ToString() + " Chan=" + Channel.ToString() + " Children=" + _children.Count.ToString();
			return s;
		}

		/// <summary>
		/// Each child's subtree is searched before the child itself, and once parent is non-empty
		/// every further call returns at once. parent receives the ID of the node holding the
		/// match, not its Alias.
		/// </summary>
		protected bool GetParent(string alias, ref GateNode target, ref string parent)
		{	if (parent!="") return true;
			foreach (GateNode g in _children)
			{
				GateNode p=g;
				g.GetParent(alias,ref p, ref parent);
				if(g.Alias==alias)
				{	parent=ID;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The recursive call's bool is ignored: a deeper match is passed back in target and
		/// confirmed by the Alias check after the loop. Only a matching direct child returns at
		/// once, so a later deeper match can overwrite an earlier one.
		/// </summary>
		protected bool GetNode(string alias, ref GateNode target)
		{
			foreach (GateNode g in _children)
			{
				g.GetNode(alias,ref target);
				if(g.Alias==alias)
				{
					target=g;
					return true;
				}
			}
			if(target.Alias==alias)
				return true;
			else
				return false;
		}

		/// <summary>
		/// A non-ABS node offsets its children from its own end (Start+Length). Example: root ABS
		/// at 0 with child A (Start 10, Length 5) holding B (Start 2, Length 3). A's reference is
		/// 15 and B's is 15+5=20, so TreeEnd is 20.
		/// </summary>
		protected void GetEnd(GateNode parent, ref double end, double refTime)
		{	GateNode[] g = parent.Children;
			if (parent.ID=="ABS") refTime+=parent.Start.us;
				else refTime+=parent.Length.us+parent.Start.us;
			double childStart=0;

			foreach (GateNode c in g)
			{
				GetEnd(c, ref end, refTime);
				if (c.Length.us+c.Start.us > childStart) childStart=c.Length.us+c.Start.us;
			}

			if (parent.ID!="ABS")
				if (refTime+childStart > end) end=refTime+childStart;
		}

		/// <summary>
		/// Children are offset from the parent's start only, and childStart begins at 0, so only a
		/// negative child Start lowers the candidate. Example: A at Start 10 holding B at Start 2
		/// gives candidates 10 and 12, so TreeStart is 10.
		/// </summary>
		protected void GetStart(GateNode parent, ref double start, double refTime)
		{	GateNode[] g = parent.Children;
			refTime+=parent.Start.us;
			double childStart=0;

			foreach (GateNode c in g)
			{
				GetStart(c, ref start, refTime);
				if (c.Start.us < childStart) childStart=c.Start.us;
			}

			if (parent.ID!="ABS")
				if (refTime+childStart < start) start=refTime+childStart;
		}
		/// <summary>
		/// Pre-order: each node is listed before its descendants, and the node passed in is not
		/// itself added.
		/// </summary>
		protected void GetChildren(GateNode parent, ArrayList list)
		{
			foreach(GateNode g in parent.Children)
			{	list.Add(g);
				GetChildren(g,list);
			}
		}

		/// <summary>
		/// One line per descendant, root excluded; Parent runs a full tree search for each line.
		/// </summary>
		public	string	ListAll
		{	get
			{
				ArrayList	all=new ArrayList();
				GetChildren(this,all);
				GateNode[] gn=(GateNode[])all.ToArray(typeof(GateNode));
				string	s="";
				for (int i=0; i<gn.Length; i++)
				{	s+=gn[i].ToString();
					string	p=Parent(gn[i].Alias);
					if (p!="") s+="  Follows "+p;
					s+="\r\n";
				}
				return s;
			}
		}

		public	GateNode[]	AllChildren
		{	get
			{
				ArrayList	all=new ArrayList();
				GetChildren(this,all);
				GateNode[] gn=new GateNode[all.Count];
				for (int i=0; i<all.Count; i++)
				{	gn[i]=(GateNode)all[i];
				}
				return gn;
			}
		}

		/// <summary>
		/// Only descendants that have at least one child; leaves and the root are left out.
		/// </summary>
		public	GateNode[]	Followers
		{	get
			{
				ArrayList	all=new ArrayList();
				GetChildren(this,all);
				ArrayList certain=new ArrayList();
				for (int i=0; i<all.Count; i++)
				{	GateNode g=(GateNode)all[i];
					if (g.Children.Length>0)
					{	certain.Add(g);
					}
				}
				return (GateNode[])certain.ToArray(typeof(GateNode));
			}
		}
		
		/// <summary>
		/// Copies source's direct children, each cloned with its subtree, under the node in dest
		/// named by source's Alias; throws if dest has no such node. Merge passes this as source,
		/// so g gains the copies and this tree is unchanged.
		/// </summary>
		protected	void	Combine(GateNode source, GateNode dest)
		{	
			string	p=source.Alias;
			foreach (GateNode nd in source.Children)
			{
				GateNode d=(GateNode)nd.Clone();
				if (!dest.Add(p,d)) throw new Exception("Could not build gate tree");
			}
		}

		/// <summary>
		/// Finds all common nodes and merges children
		/// </summary>
		/// <param name="g"></param>
		public void Merge(GateNode g)
		{	Combine(this,g);
		}

		/// <summary>
		/// Removes the first node matching alias, together with its subtree. The break right after
		/// Remove is required, because continuing a foreach over a modified ArrayList throws. Once
		/// bDone is set no deeper searches start, though remaining siblings at that level are still
		/// compared.
		/// </summary>
		protected void remove(string alias, GateNode g, ref bool bDone)
		{	foreach (GateNode nd in g._children)
			{
				if (nd.Alias==alias)
				{	g._children.Remove(nd);
					bDone=true;
					break;
				}
				else
				{	if (nd._children.Count>0)
					if (!bDone) remove(alias,nd,ref bDone);
				}
			}
		}

		/// <summary>
		/// Remove A gate and all of its children
		/// </summary>
		/// <param name="gateID"></param>
		public void RemoveGate(string gateID)
		{	bool bDone=false;
			remove(gateID,this,ref bDone);
		}

		public virtual object Clone()
		{	GateNode gn=new GateNode(this);
			return gn;
		}
	}
}
