// Controls example for zaltaRel: the host's part around AcqMultiControl. It reads
// ALN_Controls_Config.xml from the working directory (UseShell gives the simulated board a tab).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using zaltaRel;

public class MainForm : Form
{
	public AcqMultiControl Multi = new AcqMultiControl();
	public Label Status = new Label();
	NumericUpDown nPoints = new NumericUpDown();

	public MainForm()
	{
		Text = "zaltaRel controls";
		Size = new Size(1000, 860);
		FlowLayoutPanel bar = new FlowLayoutPanel();
		bar.Dock = DockStyle.Top;
		bar.Height = 32;
		nPoints.Maximum = 100000;
		nPoints.Value = 10;
		bar.Controls.Add(nPoints);
		// Waveform updating is started before the asynchronous request for nPoints results, and
		// StopWaveformUpdating is only called when the form closes. The value is cast from decimal
		// to int; the other two arguments are passed through as written.
		AddButton(bar, "Collect N", delegate { Multi.StartWaveformUpdating(); Multi.AsyncCollectData((int)nPoints.Value, 1, true); });
		AddButton(bar, "Free Run", delegate { Multi.StartFreeRunning(); });
		AddButton(bar, "Stop Free Run", delegate { Multi.StopFreeRunning(); });
		AddButton(bar, "Single Shot", delegate { Multi.CollectSingleShot(); });
		AddButton(bar, "Stop", delegate { Multi.STOPCollecting(); });
		AddButton(bar, "Save...", delegate { AskFile(new SaveFileDialog(), SaveState); });
		AddButton(bar, "Load...", delegate { AskFile(new OpenFileDialog(), LoadState); });
		Status.Dock = DockStyle.Bottom;
		// Docking runs in reverse order of addition, so Multi, added first, is docked last. It
		// gets only the space left after the toolbar takes the top and Status takes the bottom;
		// added later, it would lie under them.
		Multi.Dock = DockStyle.Fill;
		Controls.Add(Multi);
		Controls.Add(bar);
		Controls.Add(Status);

		Multi.statusEvent += ShowStatus;
		Multi.displayErrorEvent += ShowError;
		// The error flag picks between showing the message in red and a fixed black "Collection
		// done" text.
		Multi.collectDoneEvent += delegate(bool error, string s) { if (error) ShowError(s); else ShowStatus("Collection done"); };
		// Reports only the board number, how many results arrived and the trigger count, then
		// returns true to the control.
		Multi.dataEvent += delegate(int board, nsNorriRix.nsAPI.AcqResult[] r, uint triggers, uint max)
			{ ShowStatus("Board " + board + ": " + r.Length + " results, " + triggers + " triggers"); return true; };
		Multi.eventOpenFFT += delegate(IFormInterface b) { OpenFFT(b); };
		Multi.eventOpenResults += delegate(IFormInterface b) { OpenResults(b); };
		Multi.Init(false, true);
		Multi.HideGateControls = false;
		// Stops the waveform updating that "Collect N" starts, so the control is not left updating
		// a closed window.
		FormClosing += delegate { Multi.StopWaveformUpdating(); };
	}

	void AddButton(Control bar, string text, EventHandler click)
	{
		Button b = new Button();
		b.Text = text;
		b.AutoSize = true;
		b.Click += click;
		bar.Controls.Add(b);
	}

	void ShowStatus(string s) { ShowMessage(s, Color.Black); }
	void ShowError(string s) { ShowMessage(s, Color.Red); }

	// BeginInvoke: the collection threads report here while the UI thread may be joining them (Stop).
	// Mono may run the posted calls out of order, so a message older than the one shown is dropped.
	int posted, shown;
	void ShowMessage(string s, Color c)
	{
		// Each message takes the next ticket number before it is posted. The posted delegate drops
		// it if a higher ticket has already been shown: if message 5 runs after message 6, then 5
		// < 6 and it is dropped.
		int n = System.Threading.Interlocked.Increment(ref posted);
		BeginInvoke((MethodInvoker)delegate { if (n < shown) return; shown = n; Status.ForeColor = c; Status.Text = s; });
	}

	void AskFile(FileDialog dialog, Action<string> action)
	{
		dialog.Filter = "XML|*.xml";
		// The action runs only when the user confirms with OK; a cancelled dialog does nothing.
		if (dialog.ShowDialog(this) == DialogResult.OK) action(dialog.FileName);
	}

	/// <summary>
	/// The whole state goes through one XML string: WriteAllText replaces any existing file, and
	/// LoadState hands the full file text to FromXML.
	/// </summary>
	public void SaveState(string path) { File.WriteAllText(path, Multi.ToXML()); }
	public void LoadState(string path) { Multi.FromXML(File.ReadAllText(path)); }

	/// <summary>A form with an FFT scope fed with the board's waveform.</summary>
	public Form OpenFFT(IFormInterface board)
	{
		ALFFTScopeControl2 fft = new ALFFTScopeControl2();
		Form f = NewForm("FFT " + board.MyName, new Size(700, 500), fft);
		// The scope's window is taken from the tree's absolute gate, so the spectrum covers the
		// start and length of the acquired window.
		ALGate window = board.GateControl.GateTree.GetGate(ALGateTree.AbsoluteGateName);
		fft.FFTStartInSeconds = window.AbsoluteStartInSeconds;	// the spectrum of the acquired window
		fft.FFTLengthInSeconds = window.LengthInSeconds;
		fft.XLabelsEnabled = fft.YLabelsEnabled = true;	// frequency and dB scales
		// Registering the scope on the gate control links it to the board. Closing the form sets
		// it back to null so the gate control no longer holds the closed scope.
		board.GateControl.FFTScope = fft;
		ALWaveform wf = board.GateControl.GetWaveform(0);
		// Waveform 0 can be null before any acquisition; the scope then opens empty.
		if (wf != null) fft.SetWaveformForFFT(wf);
		f.FormClosed += delegate { board.GateControl.FFTScope = null; };
		return f;
	}

	/// <summary>A form listing the results of each gate of the board's gate tree.</summary>
	public Form OpenResults(IFormInterface board)
	{
		ListBox list = new ListBox();
		Form f = NewForm("Results " + board.MyName, new Size(700, 300), list);
		// This is a Windows Forms timer, so ShowResults runs on the UI thread every 500 ms.
		// Disposing it on close stops the refreshes into the closed list.
		Timer t = new Timer();
		t.Interval = 500;
		t.Tick += delegate { ShowResults(board.GateControl.GateTree, list); };
		f.FormClosed += delegate { t.Dispose(); };
		// The list is filled once now so it does not stay empty for the first half second.
		ShowResults(board.GateControl.GateTree, list);
		t.Start();
		return f;
	}

	Form NewForm(string text, Size size, Control content)
	{
		Form f = new Form();
		f.Text = text;
		f.Size = size;
		content.Dock = DockStyle.Fill;
		f.Controls.Add(content);
		// Show(this) opens the form modelessly and makes MainForm its owner.
		f.Show(this);
		return f;
	}

	static void ShowResults(ALGateTree tree, ListBox list)
	{
		// The list is rebuilt from scratch on each refresh. Times in seconds are multiplied by
		// 1,000,000 to print microseconds, so 2.5e-6 s shows as 2.5 us.
		list.Items.Clear();
		foreach (string name in tree.GetAllGateNames())
		{
			ALGateResults r = tree.GetGate(name).Results;
			list.Items.Add(string.Format("{0}: +peak {1:0.###} V at {2:0.###} us, -peak {3:0.###} V at {4:0.###} us, rising edge {5} at {6:0.###} us",
				name, r.PositivePeakVoltage, r.PositivePeakTOFSeconds * 1000000, r.NegativePeakVoltage,
				r.NegativePeakTOFSeconds * 1000000, r.RisingEdgeFound, r.RisingEdgeTOFSeconds * 1000000));
		}
	}

	[STAThread]
	static void Main()
	{
		Application.Run(new MainForm());
	}
}
