/*
 * Declares the contract for acquisition controls and the callbacks they raise: status text, boards
 * armed, collection finished with an error flag and message, error display, and per-board data
 * arrival as API or hardware results.
 */
namespace zaltaRel
{
	/// <summary>
	/// Interface to the acquisition controls.
	/// Methods declared there may change over time -- this is a work-in-progress.
	/// </summary>
	public delegate void delegateAsyncCollectDone(bool Error, string ErrorString);
	public delegate void delegateBoardsArmed();
	public delegate void delegateStatusUpdate(string s);
	public delegate void delegateDisplayError(string error);
	/// <summary>
	/// Each data callback returns a bool and gets the board number, a result array, a trigger count
	/// and a maximum acquisition count.
	/// </summary>
	public delegate bool delegateDataReady(int BoardNum, nsNorriRix.nsAPI.AcqResult[] b, uint Triggers, uint MaxAcq);
	public delegate bool delegateDataReadyHW(int BoardNum, nsNorriRix.nsHardware.Result[] b, uint Triggers, uint MaxAcq);
	public delegate bool delegateProcessDataAll(int BoardNum, nsNorriRix.nsAPI.AcqResult[] b, uint Triggers, uint MaxAcq);
	
	/// <summary>
	/// COM clients see this interface as IUnknown-derived, so they bind through its vtable rather
	/// than IDispatch.
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAcquisition
	{
		event delegateStatusUpdate statusEvent;
		event delegateBoardsArmed armedEvent;
		event delegateAsyncCollectDone collectDoneEvent;
		event delegateDisplayError displayErrorEvent;
		event delegateDataReady dataEvent;
		event delegateDataReadyHW dataEventHW;
		void ClearDataEvent();
		void AsyncCollectData(int NumPoints, int PaT, bool DisplayAScans);
		void STOPCollecting();
		void StartWaveformUpdating();
		void StopWaveformUpdating();
	}
}
