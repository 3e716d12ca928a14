/*
 * Carries one acquisition's output: the parameters used, a status, per-gate results, per-channel
 * waveforms and counters. Helpers decode samples from a waveform's raw bytes.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for AcqResult.
	/// </summary>
	public class AcqResult
	{
		public enum eTimeReference
		{
			Absolute,
			FromWFStart,	
			FromGateReference,
			FromGateStart
		}
		public AcqParams ap;
		public int Status;

		public GateResultElement[] GateResults;

		public nsNorriRix.nsHardware.Waveform[] Waveforms;
		public object[] BackReference;

		public int EncoderValue; 
		public int HighTime;
		public int LowTime;
		public int NumberOfTriggerOverruns = -1;

		public AcqResult(AcqParams ap)
		{
			this.ap = ap;
		}
		/// <summary>
		/// Reads a 16-bit sample as little-endian bytes at 2*index and 2*index+1. For example,
		/// bytes 0x10 and 0xFF give 0xFF10, which is -240.
		/// </summary>
		public short GetWaveformShort(int channel, int index)
		{
			return (short)((this.Waveforms[channel].Data[(index*2)+1]<<8) + this.Waveforms[channel].Data[index*2]);
		}
		/// <summary>
		/// Each byte is one signed 8-bit sample, so 0xFF reads as -1.
		/// </summary>
		public sbyte GetWaveformSByte(int channel, int index)
		{
			return (sbyte)(this.Waveforms[channel].Data[index]);
		}
	}
}
