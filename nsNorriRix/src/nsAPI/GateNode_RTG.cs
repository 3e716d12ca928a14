/*
 * Adds three extra thresholds, A, B and C, to the gate tree node, with the rest passed to the
 * GateNode base. Add attaches a new node under this node or under a descendant found by alias.
 * cloneTree rebuilds a source subtree inside dest one level at a time, so each parent exists
 * before its children are added.
 */
namespace nsNorriRix.nsAPI
{
    public class GateNode_RTG : GateNode
    {
        public double ThresholdA;
        public double ThresholdB;
        public double ThresholdC;

        public GateNode_RTG()
            : base()
        {
            ThresholdA = 0;
            ThresholdB = 0;
            ThresholdC = 0;
        }

        public GateNode_RTG(Time start, Time length)
            : base(start, length)
        {
            ThresholdA = 0;
            ThresholdB = 0;
            ThresholdC = 0;
        }

        public GateNode_RTG(string id, string alias, Time start, Time length, double thresh, eEdgeMode mode, int chan, double ThresA, double ThresB, double ThresC)
            : base(id, alias, start, length, thresh, mode, chan)
        {
            ThresholdA = ThresA;
            ThresholdB = ThresB;
            ThresholdC = ThresC;
        }

        public GateNode_RTG(string id, string alias, Time start, Time length, double thresh, int chan, double ThresA, double ThresB, double ThresC)
            : base(id, alias, start, length, thresh, chan)
        {
            ThresholdA = ThresA;
            ThresholdB = ThresB;
            ThresholdC = ThresC;
        }

        public GateNode_RTG(GateNode_RTG gn)
            : base((GateNode)gn)
        {
            ThresholdA = gn.ThresholdA;
            ThresholdB = gn.ThresholdB;
            ThresholdC = gn.ThresholdC;
        }



        /// <summary>
        /// Searches depth-first by alias only. Each child's subtree is searched before the child
        /// itself is compared, and the recursive return value is ignored, so a deeper hit is
        /// reported only through target and the final check on target.Alias. A direct child whose
        /// alias matches returns at once and replaces any deeper hit already stored in target.
        /// </summary>
        protected bool GetNode(string alias, ref GateNode_RTG target)
        {
            foreach (GateNode_RTG tmpn in _children)
            {
                tmpn.GetNode(alias, ref target);
                if (tmpn.Alias == alias)
                {
                    target = tmpn;
                    return true;
                }
            }

            if (target.Alias == alias) return true;
            return false;
        }

        public bool Add(string id, string alias, Time start, Time length, double thresh, string parent, int channel, double ThresA, double ThresB, double ThresC)
        {

            GateNode_RTG newNode = new GateNode_RTG(id, alias, start, length, thresh, channel, ThresA, ThresB, ThresC);
            // The parent key is matched against this node's ID or alias, but nodes below are
            // matched by alias only. If no parent is found, the new node is dropped and false is
            // returned.
            if (ID == parent || Alias == parent)
            {
                AddChild(newNode);
                return true;
            }

            // A fresh node is the starting target so that GetNode's final alias check always has
            // an object to read.
            GateNode_RTG pNode = new GateNode_RTG();
            if (GetNode(parent, ref pNode))
            {
                pNode.AddChild(newNode);
                return true;
            }

            // didn't find parent
            return false;

        }

        public override string ToString()
        {
            string s = (ID + " Start=" + Start.us.ToString() + " Len=" + Length.us.ToString() + " Thresh=" + Threshold.ToString() + " ThreshA=" + ThresholdA.ToString() + " ThreshB=" + ThresholdB.ToString() + " ThreshC=" + ThresholdC.ToString() + " Chan=" + Channel.ToString() + " Children=" + _children.Count.ToString());
            return s;
        }

        protected void cloneTree(GateNode_RTG source, ref GateNode_RTG dest)
        {
            // target gets parent alias info

            string tmpAlias = source.Alias;

            GateNode_RTG tmpn;
            foreach (GateNode_RTG tmpgn in source.Children)
            {
                tmpn = (GateNode_RTG)tmpgn;
                // Each child goes under the alias of the node being walked. For the top level,
                // dest itself must match source's alias by ID or alias. Deeper levels work because
                // that parent was added just before the recursion.
                dest.Add(tmpn.ID, tmpn.Alias, tmpn.Start, tmpn.Length, tmpn.Threshold, tmpAlias, tmpn.Channel, tmpn.ThresholdA, tmpn.ThresholdB, tmpn.ThresholdC);
                cloneTree(tmpn, ref dest);
            }

        }

        public override object Clone()
        {
            GateNode_RTG tmpn = new GateNode_RTG(this);
            return tmpn;
        }

    }
}
