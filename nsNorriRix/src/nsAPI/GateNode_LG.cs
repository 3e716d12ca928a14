using System;

namespace nsNorriRix.nsAPI
{
    /// <summary>
    /// Gates used in the LG acquisition -- as a node in tree, shouldn't make any difference if they are encoder based or not, just need
    /// to iterated through them later to add properties.
    /// </summary>
    public class GateNode_LG : GateNode
    {
        public uint increment;

        public bool encoderLogic;

        #region Constructors
        /// <summary>
        /// Trivial constructor
        /// </summary>
        public GateNode_LG() : base()
        {
            increment = 0;
            encoderLogic = false;
        }

        /// <summary>
        /// Construct a GateNode with specified location and duration
        /// </summary>
        /// <param name="start">Start time in seconds</param>
        /// <param name="length">Duration in seconds</param>
        public GateNode_LG(Time start, Time length)
            : base(start, length)
        {
            increment = 0;
            encoderLogic = false;
        }

        /// <summary>
        /// Construct a GateNode with specified name, location, duration, channel, and trigger mode
        /// </summary>
        /// <param name="start">start position of the gate in seconds</param>
        /// <param name="length">length of the gate in seconds</param>
        /// <param name="id">Name of the gate for reporting and serialiazing</param>
        /// <param name="alias">Name of the gate for GUI</param>
        /// <param name="thresh">threshold at which gate becomes active</param>
        /// <param name="mode">rising, falling, absolute or single edge mode</param>
        /// <param name="chan">Which input channel drives the gate</param>
        /// <param name="increment">step in encoder values</param>
        public GateNode_LG(string id, string alias, Time start, Time length, double thresh, eEdgeMode mode,
            int chan, uint Increment, bool EncoderLogic)
            : base(id, alias, start, length, thresh, mode, chan)
        {
            increment = Increment;
            encoderLogic = EncoderLogic;
        }

        /// <summary>
        /// Construct a GateNode with specified name, location, duration, channel, and trigger mode
        /// </summary>
        /// <param name="start">Start position of the gate in seconds</param>
        /// <param name="length">Length of the gate in seconds</param>
        /// <param name="id">Name of the gate for reporting and serialiazing</param>
        /// <param name="alias">Name of the gate for the GUI</param>
        /// <param name="thresh">Threshold at which gate becomes active</param>
        /// <param name="chan">Which input channel drives the gate</param>
        /// <param name="increment">step in encoder values</param>
        public GateNode_LG(string id, string alias, Time start, Time length, double thresh,
            int chan, uint Increment, bool EncoderLogic)
            : base(id, alias, start, length, thresh, chan)
        {
            increment = Increment;
            encoderLogic = EncoderLogic;
        }

        /// <summary>
        /// Construct gate with cloned info
        /// </summary>
        /// <param name="gn">Source gate to construct from</param></param>
        public GateNode_LG(GateNode_LG gn) : base ( (GateNode)gn)
        {
            increment = gn.increment;
            encoderLogic = gn.encoderLogic;
        }

        #endregion
        #region internal
        /// <summary>
        /// searches for a node with "alias"
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        protected bool GetNode(string alias, ref GateNode_LG target)
        {
            foreach (GateNode_LG g in _children)
            {
                g.GetNode(alias, ref target);
                if (g.Alias == alias)
                {
                    target = g;
                    return true;
                }
            }
            if (target.Alias == alias)
                return true;
            else
                return false;
        }
        #endregion

        #region public functions
        /// <summary>
        /// Make a new gate and child to parent
        /// </summary>
        /// <param name="id"></param>
        /// <param name="alias"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="thresh"></param>
        /// <param name="parent"></param>
        /// <param name="channel"></param>
        /// <param name="Increment"></param>
        /// <param name="EncoderLogic"></param>
        /// <returns></returns>
        public bool Add(string id, string alias, Time start, Time length, double thresh, string parent, 
            int channel, uint Increment, bool EncoderLogic)
        {
            GateNode_LG g = new GateNode_LG(id, alias, start, length, thresh, channel, Increment, EncoderLogic);

            if (this.ID == parent || this.Alias == parent)
            {
                AddChild(g);
                return true;
            }

            GateNode_LG d = new GateNode_LG();
            if (GetNode(parent, ref d)) // find a child with parent as alias
            {
                d.AddChild(g);	// make gate a child of found node
                return true;
            }
            else
                return false;

        }
        #endregion public functions

        /// <summary>
        /// Dump gate info in text format
        /// </summary>
        /// <returns>Description of the gate, children not included</returns>
        public override string ToString()
        {
            string s = ID + " Start=" + Start.us.ToString() + " Len=" + Length.us.ToString()
                + " Thresh=" + Threshold.ToString() + " Increment=" + increment.ToString()
                + " Chan=" + Channel.ToString() + " Children=" + _children.Count.ToString();
            return s;
        }

        protected void cloneTree(GateNode_LG source, ref GateNode_LG dest)
        {
            string id = source.Alias;
            GateNode_LG g;

            GateNode[] nodes = source.Children;
            for (int i = 0; i < nodes.Length; i++)
            {
                g = (GateNode_LG)nodes[i];
                dest.Add(g.ID, g.Alias, g.Start, g.Length, g.Threshold, id, g.Channel, g.increment, g.encoderLogic);
                cloneTree(g, ref dest);
            }
        }

        /// <summary>
        /// Clone the contents of a Gate
        /// </summary>
        /// <returns>Cloned Gate</returns>
        public override Object Clone()
        {
            GateNode_LG clone = new GateNode_LG(this);
            return clone;
        }
    }
}
