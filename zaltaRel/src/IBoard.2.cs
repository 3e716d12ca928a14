using nsNorriRix.nsAPI;

namespace zaltaRel
{             
	/// <summary>
	/// interface to a specific board type.  Currently this is abstracted to allow
	/// for different board types, but should probably be refactored towards a more
	/// specific factory pattern because not all boards need to implement the same behaviors.
	/// </summary>
	public interface IBoard
	{
		//
		//	Hardware and Board Management Functions
		//
		int  SerialNumber { get;}
		int  BitsPerSample { get;}
		uint NumWFInMemory { get;}
		uint TriggerCount { get;}
		string Diagnostics { get;}
		string DiagnosticsBurnin { get;}
		
		//
		//	Acquisition Related Functions
		//
		void EncTrigMultiShotStart();
		void StartCollection(AcqParams ap, int trigsBetweenWFs);
		AcqResult[] CollectFreeRunning(int triggerCount);
		void StopCollection();
		DataCollectionBase CreateDataCollection(int BoardNumber, AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType);

		//
		//	Testing functions that may or may not stay.
		//
		void DiagTestFunction(int type);
		string BoardType {get;}
		object Board {get;}
	}
}
