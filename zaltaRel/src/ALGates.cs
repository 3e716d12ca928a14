using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using zaltaRel;

namespace zaltaRel
{
    // ==================================================================================================
    public class ALGateTree: IXML
    {
        // ------------ Absolute waveform time gate name constant - 
        public const string AbsoluteGateName = "Absolute";   // name of the gate,
        // defines the time of the entire waveform
        public const string FollowingWaveformGateName = "Waveform"; // the name of the second gate that follows
        // the Absolute gate.

        // ------------ Protected Data
        protected ALGateTreeNode MyHeadNode; // the 0 time gate, the main gate against which all gates are positioned.
        // This gate is a full waveform in length and is labeled Absolute.
        // ------------ Events declarations
        // GateTreeModified is defined to trigger if we add or remove a gate from the tree
        private delegateGateTreeModified GateTreeModifiedDelegate = null; // a delegate to remember who is subscribed to the event
        public event delegateGateTreeModified GateTreeModified
        {
            add  { GateTreeModifiedDelegate = (delegateGateTreeModified)
                       System.Delegate.Combine(GateTreeModifiedDelegate, value); }
            remove { GateTreeModifiedDelegate = (delegateGateTreeModified) 
                       System.Delegate.Remove(GateTreeModifiedDelegate, value); }
        }
        protected void FireGateTreeModified() 
        {
            if (GateTreeModifiedDelegate != null) GateTreeModifiedDelegate();
        }

        // GateTreeGateModified is defined to trigger if we change a gate that's within the tree
        private delegateGateTreeGateModified GateTreeGateModifiedDelegate = null; // a delegate to remember who is subscribed to the event
        public event delegateGateTreeGateModified GateTreeGateModified
        {
            add  { GateTreeGateModifiedDelegate = (delegateGateTreeGateModified)
                       System.Delegate.Combine(GateTreeGateModifiedDelegate, value); }
            remove { GateTreeGateModifiedDelegate = (delegateGateTreeGateModified) 
                       System.Delegate.Remove(GateTreeGateModifiedDelegate, value); }
        }
        protected void FireGateTreeGateModified() 
        {
            if (GateTreeGateModifiedDelegate != null) GateTreeGateModifiedDelegate();
        }

        // SelectedGateChanged is defined to trigger if we make a different gate the selected one.
        private delegateSelectedGateChanged SelectedGateChangedDelegate = null; // a delegate to remember who is subscribed to the event
        public event delegateSelectedGateChanged SelectedGateChanged
        {
            add  { SelectedGateChangedDelegate = (delegateSelectedGateChanged)
                       System.Delegate.Combine(SelectedGateChangedDelegate, value); }
            remove { SelectedGateChangedDelegate = (delegateSelectedGateChanged) 
                       System.Delegate.Remove(SelectedGateChangedDelegate, value); }
        }
        protected void FireSelectedGateChanged() 
        {
            if (SelectedGateChangedDelegate != null) SelectedGateChangedDelegate();
        }

        // ------------ Protected Methods
        protected void Child_GateModified()
        {
            FireGateTreeGateModified();
        }
        // ------------ Public Methods

        public ALGateTree()
        {
            MyHeadNode = ALGateTreeNode.CreateZeroGateNode();
        }

        public ALGate AddGate(ALGateSettings Settings, string NewName, string FollowsName, Color NewColor)
        { // Core routine for adding gates to the tree - allows control over which gate a new gates
            // follows, then it triggers the Tree Modified event
            ALGate NewGate = null;
            ALGateTreeNode FollowsNode;

            if (FollowsName == AbsoluteGateName)
                FollowsNode = MyHeadNode;
            else
                FollowsNode = MyHeadNode.FindChild(FollowsName);

            if (FollowsNode != null)
            {
                if (MyHeadNode.FindChild(NewName) == null) // if the object to follows exists, but new object doesn't
                {
                    NewGate = FollowsNode.AddChildGate(Settings, NewName, NewColor);
                }
                else
                    throw new System.ApplicationException("Tried to add a gate called '" + NewName + "' but gate already exists.");
            }
            else
            { // this is normal, we tried to add the gate relative to another gate that did not exist
                // yet. Try and add the gate later after the other gate in question was added.
            }

            if (NewGate != null) // Automatically select the new gate we just added.
            {
                SelectGate(NewName);
            }

            FireGateTreeModified();

            if (NewGate != null) 
            {   // Hook up this new gate to our GateChanged event delegate
                NewGate.GateModified += new delegateGateModified(Child_GateModified);
            }

            return NewGate;
        }

        public void RemoveGate(string GateName)
        { 
            if (GateName == AbsoluteGateName)
                throw new System.ApplicationException("Error, can't remove the absolute gate.");
            ALGateTreeNode NodeToRemove = MyHeadNode.FindChild(GateName);
            if (NodeToRemove == null) throw new System.ApplicationException("Tried to remove a non-existent gate.");
            ALGateTreeNode ParentNode = MyHeadNode.FindChild(NodeToRemove.FollowedGateName);
            if (ParentNode == null) throw new System.ApplicationException("Unexpected error, unable to find parent node of a child.");
            ParentNode.RemoveChild(GateName);
            if (MySelectedNode != null && MyHeadNode.FindChild(MySelectedNode.Name) == null) SelectGate("NONE");
            FireGateTreeModified();
        }

        public decimal GetGatesStartTime(bool IncludeWaveformGate)
        {
            string[] Names = GetAllGateNames();
            decimal GatesStartTime = decimal.MaxValue;
            foreach(string GateName in Names)
            {
                if (IncludeWaveformGate || GateName != AbsoluteGateName)
                {
                    ALGate Gate = GetGate(GateName);
                    if (Gate.AbsoluteStartInSeconds < GatesStartTime) GatesStartTime = Gate.AbsoluteStartInSeconds;
                }
            }
            if (GatesStartTime == decimal.MaxValue) GatesStartTime = (decimal)0.0;
            return GatesStartTime;
        }

        public decimal GetGatesEndTime(bool IncludeWaveformGate)
        {
            string[] Names = GetAllGateNames();
            decimal GatesEndTime = -1;
            foreach(string GateName in Names)
            {
                if (IncludeWaveformGate || GateName != AbsoluteGateName)
                {
                    ALGate Gate = GetGate(GateName);
                    if (Gate.LengthInSeconds + Gate.AbsoluteStartInSeconds > GatesEndTime) GatesEndTime = Gate.AbsoluteStartInSeconds + Gate.LengthInSeconds;
                }
            }
            if (GatesEndTime == -1) GatesEndTime = (decimal)0.000010;
            return GatesEndTime;
        }

        public bool SelectGate(string Name)
        { // attempts to select the gate with the following name, returns
            // true if it was successful, false if it couldn't find the name.
            bool bRetVal;
            ALGateTreeNode FoundNode = MyHeadNode.FindChild(Name);
            if (Name == "NONE")
            { // deselects the gate tree
                bRetVal = true;
                MySelectedNode = null;
                FireSelectedGateChanged();
            }
            else if (FoundNode == null) bRetVal=false;
            else 
            {                
                MySelectedNode = FoundNode;
                FireSelectedGateChanged();
                bRetVal = true;
            }
            return bRetVal;
        }

        public ALGateTreeNode GetGateTreeNode(string Name)
        { // returns a pointer to the gate of the gate with the following name, or null if not found.
            return MyHeadNode.FindChild(Name);
        }

        public ALGate GetGate(string Name)
        { // returns a pointer to the gate of the gate with the following name, or null if not found.
            ALGateTreeNode FoundNode = MyHeadNode.FindChild(Name);
            return FoundNode;
        }

        public ALGate SelectedGate
        { // pointer to currently selected gate.
            get 
            {
                if (MySelectedNode != null) return MySelectedNode; else return null;
            }
        }

        public string SelectedGateName
        { // pointer to currently selected gate.
            get 
            {
                if (MySelectedNode != null) return MySelectedNode.Name; else return null;
            }
        }

        public string[] GetAllGateNames()
        {
            ArrayList AccumList = new ArrayList();
            if (MyHeadNode != null)
            {
                MyHeadNode.GetAllNodeNames(AccumList);
                return (string[])AccumList.ToArray(typeof(string));
            }
            else
            {
                return null;
            }
        }

        public void SetupTreeView(TreeView TV, bool IncludeRoot)
        {
            TV.Nodes.Clear();
            if (!IncludeRoot)
                TV.Nodes.AddRange(MyHeadNode.GetChildrenTreeViewNodes());
            else
                TV.Nodes.Add(MyHeadNode.GetTreeViewNode());
        }

        public bool SetResultFSF(string GateName, bool NewRisingEdgeFound, decimal NewRisingEdgeTOFSeconds, bool NewFallingEdgeFound, decimal NewFallingEdgeTOFSeconds)
        {
            return SetResult(
                GateName,
                0,// NewPositivePeakVoltage
                0,// NewNegativePeakVoltage
                false,// NewPositivePeakFound
                0,// NewPositivePeakTOFSeconds
                false,// NewNegativePeakFound
                0,// NewNegativePeakTOFSeconds
                NewRisingEdgeFound,
                NewRisingEdgeTOFSeconds,
                NewFallingEdgeFound,
                NewFallingEdgeTOFSeconds                
                );
        }

        public bool SetResult(
            string GateName, 
            decimal NewPositivePeakVoltage,
            decimal NewNegativePeakVoltage,
            bool NewPositivePeakFound, 
            decimal NewPositivePeakTOFSeconds,
            bool NewNegativePeakFound,
            decimal NewNegativePeakTOFSeconds,
            bool NewRisingEdgeFound,
            decimal NewRisingEdgeTOFSeconds,
            bool NewFallingEdgeFound,
            decimal NewFallingEdgeTOFSeconds  )
        { // attempts to set the results of the gate with the following name, returns
            // true if it was successful, false if it couldn't find the name.
            bool bRetVal = true;
            ALGate TheGate = GetGate(GateName);
            if (TheGate != null)
            {
                TheGate.Results.PositivePeakVoltage = NewPositivePeakVoltage;
                TheGate.Results.NegativePeakVoltage = NewNegativePeakVoltage;
                TheGate.Results.PositivePeakFound = NewPositivePeakFound;
                TheGate.Results.NegativePeakFound = NewNegativePeakFound;
                TheGate.Results.PositivePeakTOFSeconds = NewPositivePeakTOFSeconds;
                TheGate.Results.NegativePeakTOFSeconds = NewNegativePeakTOFSeconds;
                TheGate.Results.RisingEdgeFound = NewRisingEdgeFound;
                TheGate.Results.RisingEdgeTOFSeconds = NewRisingEdgeTOFSeconds;
                TheGate.Results.FallingEdgeFound = NewFallingEdgeFound;
                TheGate.Results.FallingEdgeTOFSeconds = NewFallingEdgeTOFSeconds;
            }
            else
                bRetVal = false;
            
            return bRetVal;
        }

        // --------- Properties
        // locks the gates from being able to be set when false or unlocks them when true
        public bool GatesLocked
        {
            get { return MyGatesLocked; }
            set { MyGatesLocked = value; }
        }
        protected bool MyGatesLocked = false;

        // ------------ Protected Data
        // some values that exist to remember certain features of the gate tree system.

        protected ALGateTreeNode MySelectedNode = null;  // pointer to the gate that is currently selcted.
        protected string MyConfigNodeName = "ALGateTree";

        public string ConfigNodeName  // Name of the xml node we are currently loading or saving
        { 
            get { return MyConfigNodeName; }
            set { MyConfigNodeName = value; }
        }

        // ---------------- IXML required functions
        public string ToXML()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter myXmlTextWriter = new XmlTextWriter(stringWriter);
            myXmlTextWriter.Formatting=Formatting.Indented;
            myXmlTextWriter.WriteStartElement(MyConfigNodeName);
            string [] GateNames = GetAllGateNames();
            foreach(string Name in GateNames)
                myXmlTextWriter.WriteRaw(GetGate(Name).ToXML());
            myXmlTextWriter.WriteEndElement();
            return stringWriter.ToString();
        }

        // Loads in the ALGateTree object from Config
        public void FromXML(string XMLText)
        {            
            SelectGate("NONE");
            MyHeadNode = null;
            try
            {
            StringReader stringReader = new StringReader(XMLText); // construct a StringReader object with our text
            XmlTextReader myXmlTextReader = new XmlTextReader(stringReader); // construct our XmlTextReader with our stringreader
            myXmlTextReader.XmlResolver = null;
            myXmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
            // This should put us at the root node
            if (!myXmlTextReader.Read()) return;
            this.ConfigNodeName = myXmlTextReader.Name;
            bool IsMoreGates = myXmlTextReader.Read();
            while(IsMoreGates)
            {
                if (myXmlTextReader.Name == "ALGate")
                { // Then we are now at the Gate Node
                    // Save the gate name
                    myXmlTextReader.MoveToFirstAttribute();
                    string NewGateName = myXmlTextReader.Value;

                    if (MyHeadNode == null)
                    {
                        if (NewGateName != "Absolute")
                            throw new System.Exception("Error loading gate tree, Absolute gate not found");
                    }
                    myXmlTextReader.Read(); // move us to the ALGateSettings node
                    ALGateSettings NewGateSettings = new ALGateSettings();
                    ALGateResults NewGateResults = new ALGateResults();
                    ALGateCollectionSettings NewGateCollectionSettings = new ALGateCollectionSettings();
                    Color NewGateColor = Color.Black;
                    string FollowedGateName = "";
                    if (myXmlTextReader.Name == "ALGateSettings")
                    { // Then we are now at the Settings node
                        // Read in the settings
                        NewGateSettings.FromXML(myXmlTextReader.ReadOuterXml());
                    }
                    else
                        throw new System.Exception("Error loading gate, not in proper format.");
                    // This should put us at the GateResults
                    if (myXmlTextReader.Name == "ALGateResults")
                    { // Then we are now at the Gate Node
                        // Load the results
                        NewGateResults.FromXML(myXmlTextReader.ReadOuterXml());
                    }
                    else
                        throw new System.Exception("Error loading gate, not in proper format.");

                    if (myXmlTextReader.Name == "ALGateCollectionSettings")
                    {
                        NewGateCollectionSettings.FromXML(myXmlTextReader.ReadOuterXml());
                    }

                    if (myXmlTextReader.Name == "Other")
                    {
                        Config NewConfigWorker = new Config(myXmlTextReader.ReadOuterXml());
                        NewGateColor = Color.FromArgb(int.Parse(NewConfigWorker["GateColor"]));
                        FollowedGateName = NewConfigWorker["FollowedGateName"];
                    }
                    else
                        throw new System.Exception("Error loading gate, not in proper format.");
                    if (NewGateName == "Absolute")
                    { // we are loading the absolute gate 
                        MyHeadNode = new ALGateTreeNode(NewGateSettings, NewGateName, NewGateColor, null);
                        MyHeadNode.Results = NewGateResults;
                        this.GetGate(NewGateName).CollectionSettings.CollectWF = NewGateCollectionSettings.CollectWF;
                    }
                    else
                    {
                        this.AddGate(NewGateSettings, NewGateName, FollowedGateName, NewGateColor);                        
                        this.GetGate(NewGateName).Results = NewGateResults;
                        this.GetGate(NewGateName).CollectionSettings = NewGateCollectionSettings;
                    }
                }

                IsMoreGates = myXmlTextReader.Read();
            }
            }
            finally
            {
                if (MyHeadNode == null) MyHeadNode = ALGateTreeNode.CreateZeroGateNode();
            }
			
        }
        
    }
    // ==================================================================================================
    /// <summary>
    /// ALGate is the main gate object consisting of Settings, Collection Settings, Results, it encapsulates all logic
    /// that needs to happen on a single gate.
    /// </summary>
    public abstract class ALGate: IXML
    {
        public abstract decimal AbsoluteStartInSeconds { get; set; }
        public abstract decimal FollowOffsetInSeconds { get; }
        public abstract bool IsFollowing { get; }
        public abstract System.Drawing.Color FollowedColor { get; }
        public abstract System.Drawing.Color GateColor { get; set; }
        public abstract string FollowedGateName { get; }
        public abstract string GateName { get; }
        // ------------ Events declarations
        // GateChanged is defined to trigger if we modify the gate in some way
        private delegateGateModified GateModifiedDelegate = null; // a delegate to remember who is subscribed to the event
        public event delegateGateModified GateModified
        {
            add  { GateModifiedDelegate = (delegateGateModified)
                       System.Delegate.Combine(GateModifiedDelegate, value); }
            remove { GateModifiedDelegate = (delegateGateModified) 
                       System.Delegate.Remove(GateModifiedDelegate, value); }
        }
        protected void FireGateModified() 
        {
            if (GateModifiedDelegate != null) GateModifiedDelegate();
        }

        // ------------ Main Settings
        /// <summary>
        /// Settings is a regularized structure of all gate settings that the user can select and the client class can retrieve
        /// Use of a structure allows our chartview to refresh the Gate Window on the screen and our litegate object to
        /// transfer its settings to the DFA object.
        /// </summary>
        protected ALGateSettings MySettings = new ALGateSettings();
        // ------------ the GateCollectionSettings
        public ALGateCollectionSettings CollectionSettings = new ALGateCollectionSettings();
        // ------------ Results of the gate ------------
        protected ALGateResults MyResults = new ALGateResults();
        // -------- self explanatory 
        public ALGate(ALGateSettings NewSettings)
        {
            MySettings = NewSettings;
        }

        // ----------------- Properties for gates

        public decimal StartInSeconds
        {
            get { return MySettings.StartInSeconds; }
            set  
            {
                ClearResults();
                decimal NewStart = value;
                MySettings.StartInSeconds = NewStart; 
                FireGateModified(); 
            }
        }

        public decimal LengthInSeconds
        {
            get { return MySettings.LengthInSeconds; }
            set  
            {
                ClearResults();
                MySettings.LengthInSeconds = value; 
                FireGateModified(); 
            }
        }

        public decimal ThresholdVoltage
        {
            get { return MySettings.ThresholdVoltage; }
            set  
            {
                ClearResults();
                MySettings.ThresholdVoltage = value; 
                FireGateModified(); 
            }
        }

        public bool AbsoluteThreshold
        {
            get { return MySettings.AbsoluteThreshold; }
            set  
            {
                ClearResults();
                MySettings.AbsoluteThreshold = value; 
                FireGateModified(); 
            }
        }

        public ALPeakMode PeakMode
        {
            get { return MySettings.PeakMode; }
            set  
            {
                ClearResults();
                MySettings.PeakMode = value; 
                FireGateModified(); 
            }
        }

        public int Channel
        {
            get { return MySettings.Channel; }
            set  
            {
                ClearResults();
                MySettings.Channel = value; 
                FireGateModified(); 
            }
        }

        // ------------------ Other functions that can affect the gate results
        public void ClearResults()
        {
            MyResults.Clear();
        }
        // ------------ return the results string that came out of the last scan
        public ALGateResults Results
        {
            get
            {
                return MyResults;
            }
            set
            {
                MyResults = value;
                FireGateModified(); 
            }
        }

        // ------------ Data Collection ------------
        // Saves the gate object out to Config
        protected string MyConfigNodeName = "ALGate";

        public string ConfigNodeName  // Name of the xml node we are currently loading or saving
        { 
                get { return MyConfigNodeName; }
                set { MyConfigNodeName = value; }
        }

        // ---------------- IXML required functions
        public virtual string ToXML()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter myXmlTextWriter = new XmlTextWriter(stringWriter);
            myXmlTextWriter.Formatting=Formatting.Indented;
            myXmlTextWriter.WriteStartElement(MyConfigNodeName);
            myXmlTextWriter.WriteAttributeString("Name", GateName);   // save the name of the gate.
            myXmlTextWriter.WriteRaw(MySettings.ToXML()); // save out the GateSettings
            myXmlTextWriter.WriteRaw(MyResults.ToXML()); // save out the gate results
            myXmlTextWriter.WriteRaw(CollectionSettings.ToXML()); // add in the gatecollection settings.
            Config NewConfigWorker = new Config("<Other/>");
            NewConfigWorker["GateColor"] = GateColor.ToArgb().ToString();
            NewConfigWorker["FollowedGateName"] = FollowedGateName;
            myXmlTextWriter.WriteRaw(NewConfigWorker.ToXML());
            myXmlTextWriter.WriteEndElement();
            return stringWriter.ToString();
        }

        // Loads in the ALGate object from Config
        public void FromXML(string XMLText)
        {
            Config MyConfigWorker = new Config(XMLText);
            
        }


    }

    // ==================================================================================================
    /// <summary>
    /// GateTreeNode inherits from ALGate but gives it the ability to maintain a parent of another GateTreeNode, it also
    /// gives it the ability to select from a list of its children gates and can generate TreeView nodes for a TreeView
    /// if we want to display a gate organizer in a tree view.
    /// </summary>
    public class ALGateTreeNode: ALGate
    { // some internal values that every gate has
        // a color for the gate to be drawn on a chart
        protected string MyName;
        protected Color MyColor;
        // keep track of the current parent so that we can follow its end time
        protected ALGateTreeNode MyParent;
        // allow this gate in a locked step state (?)
        protected bool MyLocked;
        // --------- Properties

        // return the number of children gates of the selected gate for update of TV objects
        public int NumberOfChildren
        {
            get { return Children.Count; }
        }
        public bool Locked
        {
            get { return MyLocked; }
            set { MyLocked = value; }
        }
        // returns the TV object of all of the current child nodes
        public TreeNode [] GetChildrenTreeViewNodes()
        {
            ArrayList SubNodes = new ArrayList();
            foreach(ALGateTreeNode Child in Children)
            {
                SubNodes.Add(Child.GetTreeViewNode());
            }

            return (TreeNode[])SubNodes.ToArray(typeof(TreeNode));
        }
        // return the TV object consisting of our node with all children nodes as TV nodes
        public TreeNode GetTreeViewNode()
        {
            return new TreeNode(MyName, -1, -1, GetChildrenTreeViewNodes());
        }

        // --------------- Operational functions

        // this works just like the normal start in seconds property but it calcs either the normal starting position
        // or the follow gate starting position.
        // this is called by any other class needing to know the next gate within itself.
        public decimal GetFollowOffsetInSeconds()
        {
            decimal NewStart = MySettings.StartInSeconds;
            if (MySettings.PeakMode == zaltaRel.ALPeakMode.RisingEdgeCrossing)
            {
                if (MyResults.RisingEdgeFound)
                    NewStart = NewStart + MyResults.RisingEdgeTOFSeconds;
            }
            else if (MySettings.PeakMode == zaltaRel.ALPeakMode.FallingEdgeCrossing)
            {
                if (MyResults.FallingEdgeFound)
                    NewStart = NewStart + MyResults.FallingEdgeTOFSeconds;
            }

            return NewStart;
        }

        // set and modify the absolute time from 0 of the waveform in which we should start our gate
        public override decimal AbsoluteStartInSeconds // calculates and takes into account theh timing of the previous gate
        {
            get
            {
                if (MyParent == null) // then we are the absolute gate
                    return MySettings.StartInSeconds;
                else // we are some other gate object with a parent
                    return MySettings.StartInSeconds + MyParent.FollowOffsetInSeconds;
            }
            set
            {
                ClearResults();
                if (MyParent == null)
                    MySettings.StartInSeconds = value;
                else
                    MySettings.StartInSeconds = value - MyParent.FollowOffsetInSeconds;
                FireGateModified();
            }
        }

        // gets the time in seconds relative to the absolute gate of the following gates start or the end of its
        // peak or edge crossing based upon its peak mode and whether it saw a threshold or not.
        public override decimal FollowOffsetInSeconds
        {
            get 
            {
                if (MyParent == null) // then we are the absolute gate
                    return GetFollowOffsetInSeconds();
                else // we are some other gate object with a parent
                    return GetFollowOffsetInSeconds() + MyParent.FollowOffsetInSeconds;
            }
        }
        // is the gate following some other gate
        public override bool IsFollowing
        {
            get
            {
                if (MyParent == null) return false;
                else if (MyParent.Name == "Absolute") return false; else return true;
            }
        }
        // returns the color of the followed gate
        public override Color FollowedColor // Return the color of the gate this gate is following
        {
            get
            {
                if (MyParent == null) 
                    return Color.Fuchsia;
                else
                    return (MyParent.GateColor);
            }
        }

        public override Color GateColor
        {
            get {return MyColor;}
            set {MyColor = value; FireGateModified();}
        }

        public override string FollowedGateName  // returns the name of the followed gate
        {
            get
            {
                if (MyParent == null) 
                    return "";
                else
                    return (MyParent.Name);
            }
        }

        public override string GateName
        {
            get
            {
                return Name;
            }
        }
        // ----------------- Protected Vars

        protected ArrayList Children = new ArrayList();

        public ALGateTreeNode(ALGateSettings GateSettings, string NewName, Color NewColor, ALGateTreeNode Parent)
            : base(GateSettings)
        {
            MyName = NewName;
            MyColor = NewColor;
            MyParent = Parent;
        }

        // traverses the entire tree attempting to find the gate with the following name, returns the node if found.
        public ALGateTreeNode FindChild(string WithName)
        {
            ALGateTreeNode RetVal = null;
            if (WithName == MyName)
                return this;
            else
            {
                foreach(ALGateTreeNode Child in Children)
                {
                    RetVal = Child.FindChild(WithName);
                    if (RetVal != null)
                        break;
                }
            }
            return RetVal;
        }

        // attempts to remove the selected child from the gatetree
        public void RemoveChild(string WithName)
        {
            Children.Remove(FindChild(WithName));
        }

        public ALGate AddChildGate(ALGateSettings Settings, string NewName, Color NewColor)
        {
            ALGate NewGate = new ALGateTreeNode(Settings, NewName, NewColor, this);
            Children.Add(NewGate);
            FireGateModified();
            return NewGate;
        }

        // Class method that creates the head gate of the tree (the absolute gate) and returns it
        public static ALGateTreeNode CreateZeroGateNode()
        {
            ALGateSettings
                NewGateSettings = new ALGateSettings(
                    0, // Start
                    (decimal)0.00049, // Length
                    (decimal)0.0, // Threshold
                    false, // absolute threshold
                    zaltaRel.ALPeakMode.Absolute, // Peak Mode
                    0 // Channel
                    );
            return new ALGateTreeNode(
                NewGateSettings,                                                  // Gate Settings
                "Absolute",                                                        // Name
                Color.Black,                                                       // Color
                null
                );
        }

        public string Name
        {
            get { return MyName; }
        }
        public Color Color
        {
            get { return MyColor; }
        }
      

        // Traverses the tree depth first and returns a list of string names of gates in the tree
        public void GetAllNodeNames(ArrayList NodeNames)
        {
            NodeNames.Add(MyName);
            foreach(ALGateTreeNode Child in Children)
            {
                Child.GetAllNodeNames(NodeNames);
            }
        }
    }
}

namespace zaltaRel
{
    // ==================================================================================================
    /// <summary>
    /// Saves and loads the public fields of a gate part as the key/value pairs of a Config node named after its class.
    /// </summary>
    public abstract class ALGateFields: IXML
    {
        public string ToXML()
        {
            Config MyConfigWorker = new Config("<" + GetType().Name + "/>");
            foreach (System.Reflection.FieldInfo f in GetType().GetFields())
                MyConfigWorker[f.Name] = Convert.ToString(f.GetValue(this), System.Globalization.CultureInfo.InvariantCulture);
            return MyConfigWorker.ToXML();
        }

        public void FromXML(string Xml)
        {
            Config MyConfigWorker = new Config(Xml);
            foreach (System.Reflection.FieldInfo f in GetType().GetFields())
            {
                string s = MyConfigWorker[f.Name];
                if (s == "") continue;
                f.SetValue(this, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, s)
                    : Convert.ChangeType(s, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// The settings of one gate that the user can select.
    /// </summary>
    public class ALGateSettings: ALGateFields
    {
        public decimal StartInSeconds;
        public decimal LengthInSeconds;
        public decimal ThresholdVoltage;
        public bool AbsoluteThreshold;
        public ALPeakMode PeakMode;
        public int Channel;

        public ALGateSettings() {}

        public ALGateSettings(decimal StartInSeconds, decimal LengthInSeconds, decimal ThresholdVoltage,
            bool AbsoluteThreshold, ALPeakMode PeakMode, int Channel)
        {
            this.StartInSeconds = StartInSeconds;
            this.LengthInSeconds = LengthInSeconds;
            this.ThresholdVoltage = ThresholdVoltage;
            this.AbsoluteThreshold = AbsoluteThreshold;
            this.PeakMode = PeakMode;
            this.Channel = Channel;
        }
    }

    /// <summary>
    /// The results of one gate from the last scan.
    /// </summary>
    public class ALGateResults: ALGateFields
    {
        public decimal PositivePeakVoltage;
        public decimal NegativePeakVoltage;
        public bool PositivePeakFound;
        public bool NegativePeakFound;
        public decimal PositivePeakTOFSeconds;
        public decimal NegativePeakTOFSeconds;
        public bool RisingEdgeFound;
        public decimal RisingEdgeTOFSeconds;
        public bool FallingEdgeFound;
        public decimal FallingEdgeTOFSeconds;

        public void Clear()
        {
            PositivePeakVoltage = NegativePeakVoltage = 0;
            PositivePeakTOFSeconds = NegativePeakTOFSeconds = RisingEdgeTOFSeconds = FallingEdgeTOFSeconds = 0;
            PositivePeakFound = NegativePeakFound = RisingEdgeFound = FallingEdgeFound = false;
        }
    }

    /// <summary>
    /// Which values of a gate a scan collects.
    /// </summary>
    public class ALGateCollectionSettings: ALGateFields
    {
        public bool CollectWF;
        public bool CollectAbsolutePeak;
        public bool CollectPositivePeak;
        public bool CollectNegativePeak;
        public bool CollectAbsoluteTOF;
        public bool CollectPositiveTOF;
        public bool CollectNegativeTOF;
        public bool CollectTOFRisingEdge;
        public bool CollectTOFFallingEdge;
        public bool CollectThicknessAbsoluteTOF;
        public bool CollectThicknessPositiveTOF;
        public bool CollectThicknessNegativeTOF;
        public bool CollectThicknessTOFRisingEdge;
        public bool CollectThicknessTOFFallingEdge;
    }
}
