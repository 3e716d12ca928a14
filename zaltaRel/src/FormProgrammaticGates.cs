/*
 * Changes made in the grid reach the gate tree only when OK is pressed. Rows loaded from the tree
 * carry the gate name in Tag; rows added here carry no Tag. Remove deletes a row together with
 * every row that follows it, and records each existing gate in the removed list. OK first checks
 * every row from top to bottom, building a name-to-parent map as it goes, so a new gate may follow
 * only a gate listed above it. If all rows pass, OK removes the recorded gates, adds the new ones
 * in grid order and copies the numbers into the existing ones. Cancel leaves the tree untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace zaltaRel
{
	/// <summary>
	/// Dialog that lists the gates of a scope's gate tree as numbers (start, length, threshold,
	/// peak mode, channel). Gates can be edited, added and removed; OK applies the list to the tree.
	/// </summary>
	public class FormProgrammaticGates : Form
	{
		/// <summary>
		/// Seconds are multiplied by this for display and divided by it on OK, e.g. 0.0000025 s
		/// shows as 2.5.
		/// </summary>
		const decimal us = 1000000m;	// seconds to microseconds
		ALGateScopeControl gateControl;
		DataGridView grid = new DataGridView();
		/// <summary>
		/// Names come from row Tags; these gates are removed from the tree only on OK.
		/// </summary>
		List<string> removed = new List<string>();		// existing gates removed from the list

		public FormProgrammaticGates(ALGateScopeControl gateControl)
		{
			this.gateControl = gateControl;
			ClientSize = new Size(600, 300);
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			grid.SetBounds(8, 8, 584, 252);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.RowHeadersVisible = false;
			grid.Columns.Add("Name", "Name");
			grid.Columns.Add("Follows", "Follows");
			grid.Columns.Add("Start", "Start (uS)");
			grid.Columns.Add("Length", "Length (uS)");
			grid.Columns.Add("Threshold", "Threshold (V)");
			DataGridViewComboBoxColumn mode = new DataGridViewComboBoxColumn();
			mode.HeaderText = "Peak Mode";
			mode.Items.AddRange(Enum.GetNames(typeof(ALPeakMode)));
			grid.Columns.Add(mode);
			grid.Columns.Add("Channel", "Channel");
			int[] widths = { 86, 86, 74, 74, 80, 120, 56 };
			for (int i = 0; i < widths.Length; i++)
				grid.Columns[i].Width = widths[i];
			Controls.Add(grid);

			AddButton("Add", 8, new EventHandler(bAdd_Click));
			AddButton("Remove", 90, new EventHandler(bRemove_Click));
			AcceptButton = AddButton("OK", 436, new EventHandler(bOK_Click));
			Button bCancel = AddButton("Cancel", 518, null);
			bCancel.DialogResult = DialogResult.Cancel;
			CancelButton = bCancel;

			ALGateTree tree = gateControl.GateTree;
			foreach (string name in tree.GetAllGateNames())
			{
				ALGateTreeNode g = tree.GetGateTreeNode(name);
				// Rows.Add returns the new row's index, which is used to fetch the row itself.
				DataGridViewRow row = grid.Rows[grid.Rows.Add(name, g.FollowedGateName, Fmt(g.StartInSeconds * us),
					Fmt(g.LengthInSeconds * us), Fmt(g.ThresholdVoltage), g.PeakMode.ToString(), g.Channel.ToString())];
				row.Tag = name;		// an existing gate: its name and what it follows stay as they are
				row.Cells[0].ReadOnly = true;
				row.Cells[1].ReadOnly = true;
			}
		}

		/// <summary>
		/// Buttons left of x 300 stay anchored to the left and the rest to the right, so OK and
		/// Cancel follow the right edge when the form is resized.
		/// </summary>
		Button AddButton(string text, int x, EventHandler h)
		{
			Button b = new Button();
			b.Text = text;
			b.SetBounds(x, 268, 74, 24);
			b.Anchor = AnchorStyles.Bottom | (x < 300 ? AnchorStyles.Left : AnchorStyles.Right);
			if (h != null) b.Click += h;
			Controls.Add(b);
			return b;
		}

		static string Fmt(decimal v)
		{
			// Shows up to nine decimal places and drops trailing zeros, e.g. 2.500 shows as 2.5.
			return v.ToString("0.#########");
		}

		static string Cell(DataGridViewRow row, int col)
		{
			object v = row.Cells[col].Value;
			// An empty cell reads as "", which validation rejects both as a name and as a number.
			return v == null ? "" : v.ToString().Trim();
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			// the new gate follows the selected one
			string follows = grid.CurrentRow != null ? Cell(grid.CurrentRow, 0) : ALGateTree.AbsoluteGateName;
			int r = grid.Rows.Add("", follows, "0", "1", "0.1", ALPeakMode.Data.ToString(), "0");
			grid.CurrentCell = grid.Rows[r].Cells[0];
		}

		private void bRemove_Click(object sender, EventArgs e)
		{
			if (grid.CurrentRow == null) return;
			if (Cell(grid.CurrentRow, 0) == ALGateTree.AbsoluteGateName)
				MessageBox.Show(this, "The absolute gate may not be deleted.", Text);
			else
				RemoveRow(grid.CurrentRow);
		}

		/// <summary>
		/// Removes a gate's row and the rows of the gates that follow it, as the tree removes them.
		/// </summary>
		void RemoveRow(DataGridViewRow row)
		{
			string name = Cell(row, 0);
			// Only existing gates are recorded; a new row simply disappears.
			if (row.Tag != null) removed.Add((string)row.Tag);
			grid.Rows.Remove(row);
			// Followers are gathered before any are removed because removing rows while
			// enumerating grid.Rows would change the collection; recursion then removes whole
			// chains.
			List<DataGridViewRow> followers = new List<DataGridViewRow>();
			foreach (DataGridViewRow r in grid.Rows)
				if (Cell(r, 1) == name) followers.Add(r);
			foreach (DataGridViewRow r in followers)
				RemoveRow(r);
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			// Commits the cell being edited so its value is read below.
			grid.EndEdit();
			int n = grid.Rows.Count;
			ALGateSettings[] settings = new ALGateSettings[n];
			Dictionary<string, string> follows = new Dictionary<string, string>();
			for (int i = 0; i < n; i++)
			{
				DataGridViewRow row = grid.Rows[i];
				string name = Cell(row, 0), parent = Cell(row, 1);
				decimal start, length, threshold;
				int channel;
				string error = null;
				// follows holds the names of the rows accepted above, so this also catches
				// duplicate names.
				if (name == "" || follows.ContainsKey(name))
					error = "Each gate needs a name of its own.";
				else if (row.Tag == null && !follows.ContainsKey(parent))
					error = "'" + parent + "' is not a gate listed above '" + name + "'.";
				else if (!decimal.TryParse(Cell(row, 2), out start) || !decimal.TryParse(Cell(row, 3), out length)
					|| !decimal.TryParse(Cell(row, 4), out threshold) || !int.TryParse(Cell(row, 6), out channel) || Cell(row, 5) == "")
					error = "Gate '" + name + "': start, length, threshold, peak mode and channel must be numbers.";
				else
				{
					follows[name] = parent;
					// Counts hops until the absolute gate or an unknown name is reached, e.g.
					// C→B→A→absolute gives 3, which is allowed, while a fourth level gives 4 and
					// is rejected.
					int depth = 0;
					for (string g = name; g != ALGateTree.AbsoluteGateName && follows.ContainsKey(g); g = follows[g])
						depth++;
					if (row.Tag == null && depth > 3)
						error = "Sorry, gates may only follow two levels deep.";
					settings[i] = new ALGateSettings(start / us, length / us, threshold, false,
						(ALPeakMode)Enum.Parse(typeof(ALPeakMode), Cell(row, 5)), channel);
				}
				// The first bad row is selected and reported, and nothing is applied to the tree.
				if (error != null)
				{
					grid.CurrentCell = row.Cells[0];
					MessageBox.Show(this, error, Text);
					return;
				}
			}

			ALGateTree tree = gateControl.GateTree;
			// A name is skipped if GetGate no longer finds it in the tree.
			foreach (string name in removed)
				if (tree.GetGate(name) != null) tree.RemoveGate(name);
			for (int i = 0; i < n; i++)
			{
				DataGridViewRow row = grid.Rows[i];
				if (row.Tag == null)
				{
					// New gates are added in grid order, so each parent already exists when its
					// follower is added.
					tree.AddGate(settings[i], Cell(row, 0), Cell(row, 1), Color.Red);
					continue;
				}
				// Existing gates get only their numbers updated; their name and parent stay as
				// they are.
				ALGate g = tree.GetGate((string)row.Tag);
				g.StartInSeconds = settings[i].StartInSeconds;
				g.LengthInSeconds = settings[i].LengthInSeconds;
				g.ThresholdVoltage = settings[i].ThresholdVoltage;
				g.PeakMode = settings[i].PeakMode;
				g.Channel = settings[i].Channel;
			}
			gateControl.Invalidate(true);
			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}
	}
}
