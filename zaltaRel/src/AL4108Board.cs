using zaltaRel;
using nsNorriRix.nsAPI;					//for NorriRix class

namespace zaltaRel
{
	/// <summary>
	/// IBoard wrapper around an AL4108 board.
	/// </summary>
	internal class AL4108Board : IBoard
	{
		#region Board Management
		private AL4108 board = null;
		public AL4108Board(AL4108 board)
		{
			this.board = board;
		}
		/// <summary>
		/// The board instance.  Not sure how best to handle this but for now
		/// let's return the board object used in the DLL put inside an interface.
		/// </summary>
		public object Board { get { return board; } set { board = (AL4108)value; } }
		public string BoardType { get { return board.BoardType; } }
		public DataCollectionBase CreateDataCollection(int BoardNumber, AcqParams a, int t, int n, bool SlowDMA, bool STF, bool HardwareReturnType)
		{
			return new DataCollection_4108(BoardNumber, this, a, t, n, SlowDMA, STF, HardwareReturnType);
		}
		public string Diagnostics { get { return board.Diagnostics; } }
		public string DiagnosticsBurnin { get { return board.DiagnosticsBurnin; } } 
		#endregion
		#region Properties
		public int	 SerialNumber { get { return board.SerialNumber; } }
		public int  BitsPerSample { get { return board.BitsPerSample; } }
		public uint NumWFInMemory { get { return board.NumWFInMemory; } }
		public uint TriggerCount { get { return board.TriggerCount; } }
		#endregion
		#region Acquisition

		public void EncTrigMultiShotStart()
		{
			board.EncTrigMultiShotStart();
		}

		public void StartCollection(AcqParams ap, int trigsBetweenWFs)
		{
			board.StartCollection((AcqParams_AL4108)ap, trigsBetweenWFs);
		}
		/// <summary>
		/// Collect triggerCount triggers of data free running.  Return
		/// result of collection as array of AcqResults of size triggerCount.
		/// </summary>
		/// <param name="triggerCount"></param>
		/// <returns></returns>
		public AcqResult[] CollectFreeRunning(int triggerCount)
		{
			AcqResult[] r = board.CollectFreeRunning(triggerCount);
			return r;
		}

		public void StopCollection()
		{
			board.StopCollection();
		}

		/// <summary>
		/// Diagnostic test hook; does nothing for this board.
		/// </summary>
		/// <param name="type"></param>
		public void DiagTestFunction(int type)
		{
		} 
		#endregion
	}
}
