using System.Drawing;		// for Point and Size
using System.Windows.Forms;	// for MethodInvoker

namespace zaltaRel
{
	public delegate void delegateOpenFFT(IFormInterface cnt);
	public delegate void delegateOpenResult(IFormInterface cnt);
	/// <summary>
	/// interface to a control that operates on a single board.
	/// The board can represent:  board driver, board control, data storage...
	/// </summary>
	/// 
	public delegate void delegateFreeRunResult(nsNorriRix.nsAPI.AcqResult r);

	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBoardControl : IEncoder, IXML
	{
		event MethodInvoker eventBoardEnabledChanged;
		event delegateOpenFFT eventOpenFFT;
		event delegateOpenResult eventOpenResults;
		event delegateFreeRunResult eventFreeRunResult;
		void DisplayWaveform(nsNorriRix.nsAPI.AcqResult b);
		void DisplayWaveformHW(nsNorriRix.nsHardware.Result b);
		string[] ScanNames();			// need to disambiguate between scantype and scanname
		string MyName { get;set;}	// is the name of the display
		IBoard Board { get;set;}
		bool BoardEnabled { get; set;}
		ALGateScopeControl GateControl { get;}
		IAcqControl AcqControl { get;}
		bool SaveWaveforms { get;}
		void StartFreeRunningCollect();
		void StopFreeRunningCollect();
		bool IsFreeRunning { get;}
		bool FreeRunSoftwareTrigger { get; set;}
		void CollectAndDisplay();

		Point Location { get; set; }
		Size Size { get; set; }
		string Name { get; set; }
		int TabIndex { get; set; }
		bool HideControls{ get; set; }
		bool HideGateControls{ get; set; }
		void TurnOnOffOtherControls(bool On);
	}
}
