using System;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for Result.
	/// </summary>
	public class Result
	{

		//Returns as waveform as Binary or As CHAR
		public Waveform[] Waveforms;
		public int EncoderValue = unchecked((int)0x80000000);
		public int HighTime = unchecked((int)0x80000000);
		public int LowTime = unchecked((int)0x80000000);
		public int NumberOfTriggerOverruns = -1;

		//Back reference to acqparams. (Derived class AcqParams_MCC).
		public object ap;

		public int Status;
		public decimal SampleRate; //in MHz
		public HWFollowerResult[] Followers;
		//Handy for holding detailed pd results.
		public HWGateResult[] Gates;
		//holds as many object references as the user has requested ( see ALN.BackRef property)
		public object [] BackReference;

		//Allocates room for the waveforms and result structs.
		public Result (object ap, int WaveformLength, int NumFollowers, int NumGates, int NumChannels)
		{
			//Store back reference
			this.ap = ap;
			Followers = new HWFollowerResult[NumFollowers];
			for (int i = 0; i < NumFollowers; i++)
				Followers[i] = new HWFollowerResult ();

			Gates = new HWGateResult[NumGates];
			for (int i = 0; i < NumGates; i++)
				Gates[i] = new HWGateResult ();

			Waveforms = new Waveform[NumChannels];
			for (int i = 0; i < NumChannels; i++) {
				Waveforms[i] = new Waveform ();
				Waveforms[i].Data = new Byte[WaveformLength];
			}
		}

		//return a single sample from waveform data
		public byte GetWaveformByte (int channel, int index)
		{
			return Waveforms[channel].Data[index];
		}

		public sbyte GetWaveformSByte (int channel, int index)
		{
			return unchecked((sbyte)Waveforms[channel].Data[index]);
		}

		public short GetWaveformShort (int channel, int index)
		{
			return unchecked((short) ((Waveforms[channel].Data[index*2+1] << 8) + Waveforms[channel].Data[index*2]));
		}
	} // end Result class

} // end namespace
