/*
 * Shows a gate tree as an always-expanded TreeView and keeps it in step with an ALGateTree model
 * in both directions. Assigning GateTree moves the model's SelectedGateChanged and
 * GateTreeModified subscriptions to the new tree, rebuilds the nodes and raises
 * NewGateTreeSelected. A user's click calls SelectGate on the model, while a selection change
 * coming from the model moves the highlighted node. SuppressAfterSelect is set only during that
 * model-driven move, so the change is not fed back into the model. A context menu adds or removes
 * gates, and a button raises OnProgrammaticGatesRequest.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace zaltaRel
{
	public class ALGateTreeViewControl : System.Windows.Forms.UserControl
	{
		protected System.Windows.Forms.Panel pnlBorder;
		protected System.Windows.Forms.TreeView tvGateTree;
		protected ALGateViewControl alGateViewControl1;
		protected System.Windows.Forms.ContextMenu mnuRightClick;
		protected System.Windows.Forms.MenuItem menuItem1;
		protected System.Windows.Forms.MenuItem mnuRemoveGate;
		private System.Windows.Forms.Button bProgrammaticGates;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the combined subscribers of NewGateTreeSelected. It is null while nobody is
		/// subscribed.
		/// </summary>
		private delegateNewGateTreeSelected bf; // initially null
		protected ALGateTree MyGateTree = null;
		protected bool SuppressAfterSelect = false;

		public ALGateTreeViewControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The gate editor stays disabled until both a tree and a selected node exist.
			// EnableOrDisableControl applies the same rule later.
			this.alGateViewControl1.Enabled = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		protected void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ALGateTreeViewControl));
			this.pnlBorder = new System.Windows.Forms.Panel();
			this.tvGateTree = new System.Windows.Forms.TreeView();
			this.mnuRightClick = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuRemoveGate = new System.Windows.Forms.MenuItem();
			this.alGateViewControl1 = new zaltaRel.ALGateViewControl();
			this.bProgrammaticGates = new System.Windows.Forms.Button();
			this.pnlBorder.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlBorder
			// 
			this.pnlBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBorder.Controls.Add(this.bProgrammaticGates);
			this.pnlBorder.Controls.Add(this.tvGateTree);
			this.pnlBorder.Controls.Add(this.alGateViewControl1);
			resources.ApplyResources(this.pnlBorder, "pnlBorder");
			this.pnlBorder.Name = "pnlBorder";
			// 
			// tvGateTree
			// 
			this.tvGateTree.ContextMenu = this.mnuRightClick;
			this.tvGateTree.HideSelection = false;
			resources.ApplyResources(this.tvGateTree, "tvGateTree");
			this.tvGateTree.Name = "tvGateTree";
			this.tvGateTree.ShowRootLines = false;
			this.tvGateTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvGateTree_AfterSelect);
			this.tvGateTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvGateTree_BeforeCollapse);
			this.tvGateTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvGateTree_MouseDown);
			// 
			// mnuRightClick
			// 
			this.mnuRightClick.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.mnuRemoveGate});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			resources.ApplyResources(this.menuItem1, "menuItem1");
			this.menuItem1.Click += new System.EventHandler(this.mnuAddGate);
			// 
			// mnuRemoveGate
			// 
			this.mnuRemoveGate.Index = 1;
			resources.ApplyResources(this.mnuRemoveGate, "mnuRemoveGate");
			this.mnuRemoveGate.Click += new System.EventHandler(this.mnuRemoveGate_Click);
			// 
			// alGateViewControl1
			// 
			this.alGateViewControl1.Gate = null;
			resources.ApplyResources(this.alGateViewControl1, "alGateViewControl1");
			this.alGateViewControl1.Name = "alGateViewControl1";
			// 
			// bProgrammaticGates
			// 
			resources.ApplyResources(this.bProgrammaticGates, "bProgrammaticGates");
			this.bProgrammaticGates.Name = "bProgrammaticGates";
			this.bProgrammaticGates.UseVisualStyleBackColor = true;
			this.bProgrammaticGates.Click += new System.EventHandler(this.bProgrammaticGates_Click);
			// 
			// ALGateTreeViewControl
			// 
			this.Controls.Add(this.pnlBorder);
			this.Name = "ALGateTreeViewControl";
			resources.ApplyResources(this, "$this");
			this.pnlBorder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public event delegateNewGateTreeSelected NewGateTreeSelected
		{
			// Synchronized locks the control instance, so concurrent add and remove calls cannot
			// lose a subscriber when they replace bf.
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.
			CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				bf =
                    (delegateNewGateTreeSelected)Delegate.Combine(bf, value);
			}
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.
			CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				bf =
                    (delegateNewGateTreeSelected)Delegate.Remove(bf,
					value);
			}
		}
		
		/// <summary>
		/// Always passes the current MyGateTree to subscribers, whatever argument it is given.
		/// </summary>
		protected void FireNewGateTreeSelected(ALGateTree NewGateTree)
		{
			if(bf != null) bf(this.MyGateTree);
		}

		protected void FillControl()
		{
			// Rebuilds the nodes from scratch and then expands them all. A null tree leaves the
			// view empty.
			this.tvGateTree.Nodes.Clear();
			if(MyGateTree != null) MyGateTree.SetupTreeView(this.tvGateTree, true);
			this.tvGateTree.ExpandAll();
		}

		#region Properties

		public bool ShowThicknessControls
		{
			get
			{
				return this.alGateViewControl1.ShowThickness;
			}
			set
			{
				this.alGateViewControl1.ShowThickness = value;
			}
		}

		public ALGateTree GateTree
		{
			get
			{
				return MyGateTree;
			}
			set
			{
				// Re-assigning the same tree does nothing, so handlers are never subscribed twice.
				if(MyGateTree != value)
				{
					if(MyGateTree != null)
					{
						MyGateTree.SelectedGateChanged -= new delegateSelectedGateChanged(MyGateTree_SelectedGateChanged);
						MyGateTree.GateTreeModified -= new delegateGateTreeModified(MyGateTree_GateTreeChanged);
					}
					MyGateTree = value;
					if(MyGateTree != null)
					{
						MyGateTree.SelectedGateChanged += new delegateSelectedGateChanged(MyGateTree_SelectedGateChanged);
						MyGateTree.GateTreeModified += new delegateGateTreeModified(MyGateTree_GateTreeChanged);
					}
					EnableOrDisableControl();
					this.FireNewGateTreeSelected(MyGateTree);
					this.FillControl();
				}
			}
		}
		#endregion Properties

		protected void EnableOrDisableControl()
		{
			this.alGateViewControl1.Enabled = (MyGateTree != null && tvGateTree.SelectedNode != null);
		}

		#region Event handlers

		protected void tvGateTree_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Refusing every collapse keeps the whole tree visible, matching the ExpandAll in
			// FillControl.
			e.Cancel = true;
		}

		protected void tvGateTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Skipped while MyGateTree_SelectedGateChanged is moving the selection, because the
			// model already holds that selection.
			if(!this.SuppressAfterSelect)
			{
				this.MyGateTree.SelectGate(tvGateTree.SelectedNode.Text);
				this.alGateViewControl1.Gate = this.MyGateTree.SelectedGate;
				EnableOrDisableControl();
			}
		}

		/// <summary>
		/// Depth-first pre-order search by node text that returns the first match, or null if none
		/// matches. For example, with Absolute &gt; A &gt; B, searching "B" checks Absolute, then
		/// A, then B.
		/// </summary>
		protected TreeNode FindTreeNodeRecursive(string Name, TreeNode Node)
		{
			if(Node.Text == Name)
			{
				return Node;
			}
			else
			{
				return this.FindTreeNode(Name, Node.Nodes);
			}
		}

		protected TreeNode FindTreeNode(string Name, TreeNodeCollection Nodes)
		{
			TreeNode t = null;
			foreach(System.Windows.Forms.TreeNode Node in Nodes)
			{
				t = this.FindTreeNodeRecursive(Name, Node);
				if(t != null) break;
			}
			return t;
		}

		protected void MyGateTree_SelectedGateChanged()
		{
				// Setting SelectedNode raises AfterSelect synchronously, so the flag must be set
				// before it and cleared after.
				this.SuppressAfterSelect = true;
				TreeNode t = this.FindTreeNode(MyGateTree.SelectedGateName, this.tvGateTree.Nodes);

				// If no node carries the selected name, the highlighted node stays as it was, but
				// the gate editor still gets the model's SelectedGate.
				if(t != null) this.tvGateTree.SelectedNode = t;
				this.alGateViewControl1.Gate = this.MyGateTree.SelectedGate;
				this.SuppressAfterSelect = false;
		}

		protected void MyGateTree_GateTreeChanged()
		{
			this.FillControl();
		}

		#endregion Event handlers


		/// <summary>
		/// Limits nesting by following FollowedGateName upward. With Absolute &gt; G1 &gt; G2 and
		/// G2 selected, the grandparent is Absolute, so the new gate may be added under G2. With G3
		/// under G2 selected, the grandparent is G1 and the add is refused.
		/// </summary>
		protected void mnuAddGate(object sender, System.EventArgs e)
		{
			if(this.tvGateTree.SelectedNode != null)
			{
				ALGateTreeNode TheGate = (ALGateTreeNode) MyGateTree.GetGate(this.tvGateTree.SelectedNode.Text);
				if(TheGate.GateName != "Absolute")
				{
					ALGateTreeNode ParentGate = (ALGateTreeNode) MyGateTree.GetGate(TheGate.FollowedGateName);
					if(ParentGate.GateName != "Absolute")
					{
						ALGateTreeNode GrandParentGate = (ALGateTreeNode) MyGateTree.GetGate(ParentGate.FollowedGateName);
						if(GrandParentGate.GateName != "Absolute")
						{
							MessageBox.Show("Sorry, gates may only follow two levels deep.");
							return;
						}
					}
				}

				frmAddGate AddGateForm = new frmAddGate(MyGateTree, TheGate);

				System.Windows.Forms.DialogResult result = AddGateForm.ShowDialog();

				if(result == DialogResult.OK)
				{
					// The new gate follows the selected node's gate. The dialog's values are
					// copied into a fresh ALGateSettings, and the new gate is then selected by
					// name.
					MyGateTree.AddGate(new ALGateSettings(AddGateForm.NewGate.StartInSeconds, AddGateForm.NewGate.LengthInSeconds, AddGateForm.NewGate.ThresholdVoltage, AddGateForm.NewGate.AbsoluteThreshold, AddGateForm.NewGate.PeakMode, AddGateForm.NewGate.Channel), AddGateForm.NewGateName, TheGate.Name, AddGateForm.NewGate.Color);
					MyGateTree.SelectGate(AddGateForm.NewGateName);
				}
			}
		}

		protected void tvGateTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selects the node under the cursor for any button, so the context menu acts on the
			// node that was clicked. GetNodeAt gives null over empty space, which clears the
			// selection and makes both menu items do nothing.
			this.tvGateTree.SelectedNode = this.tvGateTree.GetNodeAt(e.X,e.Y);
		}

		protected void mnuRemoveGate_Click(object sender, System.EventArgs e)
		{
			if(this.tvGateTree.SelectedNode!=null)
			{
				string SelectedNodeText = this.tvGateTree.SelectedNode.Text;
				// The root gate is identified only by the text "Absolute".
				if(SelectedNodeText != "Absolute")
				{
					MyGateTree.RemoveGate(SelectedNodeText);
				}
				else
				{
					MessageBox.Show("The absolute gate may not be deleted.");
				}
			}
		}

        private System.EventHandler bg;
        public event System.EventHandler OnProgrammaticGatesRequest
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.
            CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                bg =
                    (System.EventHandler)Delegate.Combine(bg, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.
            CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                bg =
                    (System.EventHandler)Delegate.Remove(bg,
                    value);
            }
        }

        private void bProgrammaticGates_Click(object sender, EventArgs e)
        {
            FireProgrammaticGatesRequest();
        }

        private void FireProgrammaticGatesRequest()
        {
            if (bg != null)
            {
                // Raises the event with this control as sender and null instead of an EventArgs
                // instance.
                bg(this, null);
            }
        }


    }
}
