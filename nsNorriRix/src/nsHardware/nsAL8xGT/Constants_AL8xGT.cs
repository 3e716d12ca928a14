/*
 * Supplies default correction values for the AL8xGT boards. These are the memory size given to the
 * constructor, fixed channel and sample settings, and lookup tables of offsets by trigger mode,
 * channel count, decimation and interpolation factor. Every member is virtual, so a subclass can
 * replace any single value.
 */
namespace nsNorriRix.nsHardware.nsAL8xGT
{
	public class Constants_AL8xGT
	{
		/// <summary>
		/// Set once by the constructor; no member changes it afterwards.
		/// </summary>
		private long _AmountOfMemory=0;

		public Constants_AL8xGT(long MemoryAmount)
		{
			_AmountOfMemory = MemoryAmount;
		}

		public virtual long AmountOfMemory
		{
			get
			{
				return _AmountOfMemory;
			}
		}
		public virtual int NumChannels
		{
			get {return 1;}
		}
		/// <summary>
		/// Bytes of one gate result: 5 32-bit words.
		/// </summary>
		public virtual int TotalResultsSize
		{
			get {return 20;}
		}
		public virtual int PrePostBoundary_AR
		{
			get {return 0;}
		}

		public virtual int ALengthCorrection_AR
		{
			get {return 0;}
		}
		
		public virtual int WFLengthCorrection_SR
		{
			get {return 0;}
		}
		public virtual int NumBytesPerSample
		{
			get{return 1;}
		}
		public virtual int BlockSize
		{
			get{return 1024;}
		}
		public virtual double SamplingRate
		{
			get{return 1000.0;}
		}
		/// <summary>
		/// Offset table used when HighSpeed is false. numChan selects one of three sub-tables (2, 1
		/// or 0), and the mode picks the entry. Modes share values in groups: the four software and
		/// internal modes, the two SMC modes, the two BNC modes, Encoder, and the three threshold
		/// modes.
		/// </summary>
		public virtual int AcqOffsetCorrection_AR_10(eTriggerMode mode, int numChan)
		{
			// Example: BNC gives -22 with numChan 2, -28 with numChan 1 and -43 with numChan 0.
			if(numChan == 2)
				switch(mode)
				{
					case eTriggerMode.Software:
						return 1;
					case eTriggerMode.ManualSoftware:
						return 1;
					case eTriggerMode.SoftwareSMCOutDisable:
						return 1;
					case eTriggerMode.InternalRepRate:
						return 1;
					case eTriggerMode.SMC:
						return 3;
					case eTriggerMode.SMC_Sync:
						return 3;
					case eTriggerMode.BNC:
						return -22;
					case eTriggerMode.BNC_Sync:
						return -22;
					// Encoder gives -2 for every channel count and in both speed tables.
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -38;
					case eTriggerMode.A_Threshold:
						return -38;
					case eTriggerMode.B_Threshold:
						return -38;
					default:
						return 0;
				}
			else if(numChan == 1)
				switch(mode)
				{
					case eTriggerMode.Software:
						return -5;
					case eTriggerMode.ManualSoftware:
						return -5;
					case eTriggerMode.SoftwareSMCOutDisable:
						return -5;
					case eTriggerMode.InternalRepRate:
						return -5;
					case eTriggerMode.SMC:
						return -2;
					case eTriggerMode.SMC_Sync:
						return -2;
					case eTriggerMode.BNC:
						return -28;
					case eTriggerMode.BNC_Sync:
						return -28;
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -44;
					case eTriggerMode.A_Threshold:
						return -44;
					case eTriggerMode.B_Threshold:
						return -44;
					default:
						return 0;
				}
			else if(numChan == 0)
				switch(mode)
				{
					case eTriggerMode.Software:
						return 2;
					case eTriggerMode.ManualSoftware:
						return 2;
					case eTriggerMode.SoftwareSMCOutDisable:
						return 2;
					case eTriggerMode.InternalRepRate:
						return 2;
					case eTriggerMode.SMC:
						return 8;
					case eTriggerMode.SMC_Sync:
						return 8;
					case eTriggerMode.BNC:
						return -43;
					case eTriggerMode.BNC_Sync:
						return -43;
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -76;
					case eTriggerMode.A_Threshold:
						return -76;
					case eTriggerMode.B_Threshold:
						return -76;
					default:
						return 0;
				}
			// Any numChan other than 0, 1 or 2 falls through to 0, as does any mode that is not
			// listed.
			return 0;
		}
		/// <summary>
		/// Same layout as the low-speed table with its own values: BNC with numChan 1 gives -36
		/// here, against -28 there.
		/// </summary>
		public virtual int AcqOffsetCorrection_AR_15(eTriggerMode mode, int numChan)
		{
			if(numChan == 2)
				switch(mode)
				{
					case eTriggerMode.Software:
						return 3;
					case eTriggerMode.ManualSoftware:
						return 3;
					case eTriggerMode.SoftwareSMCOutDisable:
						return 3;
					case eTriggerMode.InternalRepRate:
						return 3;
					case eTriggerMode.SMC:
						return 7;
					case eTriggerMode.SMC_Sync:
						return 7;
					case eTriggerMode.BNC:
						return -30;
					case eTriggerMode.BNC_Sync:
						return -30;
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -38;
					case eTriggerMode.A_Threshold:
						return -38;
					case eTriggerMode.B_Threshold:
						return -38;
					default:
						return 0;
				}
			else if(numChan == 1)
				switch(mode)
				{
					case eTriggerMode.Software:
						return -3;
					case eTriggerMode.ManualSoftware:
						return -3;
					case eTriggerMode.SoftwareSMCOutDisable:
						return -3;
					case eTriggerMode.InternalRepRate:
						return -3;
					case eTriggerMode.SMC:
						return 0;
					case eTriggerMode.SMC_Sync:
						return 0;
					case eTriggerMode.BNC:
						return -36;
					case eTriggerMode.BNC_Sync:
						return -36;
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -44;
					case eTriggerMode.A_Threshold:
						return -44;
					case eTriggerMode.B_Threshold:
						return -44;
					default:
						return 0;
				}
			else if(numChan == 0)
				switch(mode)
				{
					case eTriggerMode.Software:
						return 8;
					case eTriggerMode.ManualSoftware:
						return 8;
					case eTriggerMode.SoftwareSMCOutDisable:
						return 8;
					case eTriggerMode.InternalRepRate:
						return 8;
					case eTriggerMode.SMC:
						return 15;
					case eTriggerMode.SMC_Sync:
						return 15;
					case eTriggerMode.BNC:
						return -59;
					case eTriggerMode.BNC_Sync:
						return -59;
					case eTriggerMode.Encoder:
						return -2;
					case eTriggerMode.Threshold:
						return -76;
					case eTriggerMode.A_Threshold:
						return -76;
					case eTriggerMode.B_Threshold:
						return -76;
					default:
						return 0;
				}
			return 0;
		}
		/// <summary>
		/// Chooses the table by speed alone and passes mode and channel count on unchanged.
		/// Example: Threshold with numChan 0 gives -76 in either table.
		/// </summary>
		public virtual int AcqOffsetCorrection_AR(eTriggerMode mode, int numChan, bool HighSpeed)
		{
			
			if(HighSpeed)
				return AcqOffsetCorrection_AR_15(mode,numChan);
			else
				return AcqOffsetCorrection_AR_10(mode, numChan);
		}
		/// <summary>
		/// Only decimation values 1 and 2 change the result, giving -4 and -5; 0, 3, 4 and anything
		/// else give 0.
		/// </summary>
		public virtual int PrimaryDecimationCorrection_AR(int PrimaryDecimation)
		{
			switch (PrimaryDecimation)
			{
				case 0:
				{
					return 0;
				}
				case 1:
				{
					return -4;
				}
				case 2:
				{
					return -5; 
				}
				case 3:
				{
					return 0; 
				}
				case 4:
				{
					return 0; 
				}
				default:
					return 0;
			}
		}
		/// <summary>
		/// Only interpolation factors 1, 2 and 4 are accepted, and 2 and 4 share the same offset of
		/// 4.
		/// </summary>
		public virtual int IntOffset_AR(int InterpFactor)
		{
			switch(InterpFactor)
			{
				case 1:
				{
					return 0;
				}
				case 2:
				{
					return 4;
				}
				case 4:
				{
					return 4;
				}
				// Any other factor, including 0 and 3, throws instead of falling back to a
				// default.
				default:
					throw new exHardware("<IntOffset_AR> Invalid IntFactor");
		
			}
		}
		/// <summary>
		/// Accepts the same factors as IntOffset_AR, and the correction grows with the factor: 0,
		/// 27 and 63.
		/// </summary>
		public virtual int ILengthCorrection_SR(int InterpFactor)
		{
			switch(InterpFactor)
			{
				case 1:
				{
					return(0);
				}
				case 2:
				{
					return(27);
				}
				case 4:
				{
					return(63);
				}
				default:
					throw new exHardware("<ILengthCorrection_SR> Invalid IntFactor");
			}
		}
	}
}
