/*
 * Two-channel setup of the AL4108 board that pairs converter A with C and converter B with D. The
 * constructor reads clock-skew calibration for each converter from the user EEPROM.
 * ProgramChannelParams drives the A/C pair from channel 0's settings and range, and the B/D pair
 * from channel 1's. Captured data interleaves the two channels byte by byte, and the sampling rate
 * is 200 scaled by the interpolation factor over the divisor plus one.
 */
namespace nsNorriRix.nsHardware.nsAL4108
{
	/// <summary>
	/// Summary description for AL4108_2C.
	/// </summary>
	public class AL4108_2C : AL4108
	{
		public AL4108_2C(long BoardNumber) : this(BoardNumber, true) { }
		public AL4108_2C(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
		{
			LogMessage(tsMainTrace.TraceVerbose, $"Board {BoardNumber}", "Creating 4108_2C");
			hardware.FPGA.ADIMODE = 1;
			ushort SkewAdj;
			// Uses the same little-endian pair format and 0xFFFF default rule as the
			// single-channel board, but at bytes 304-359: A defaults to 2048 and the others to 0.
			SkewAdj = (ushort)((hardware.userEEPROM.Data[305]<<8) + hardware.userEEPROM.Data[304]);
			if (SkewAdj != 0xFFFF) hardware.dacs["A_ClockSkew"] = SkewAdj;
			else hardware.dacs["A_ClockSkew"] = 2048;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[323]<<8) + hardware.userEEPROM.Data[322]);
			if (SkewAdj != 0xFFFF) hardware.dacs["B_ClockSkew"] = SkewAdj;
			else hardware.dacs["B_ClockSkew"] = 0;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[341]<<8) + hardware.userEEPROM.Data[340]);
			if (SkewAdj != 0xFFFF) hardware.dacs["C_ClockSkew"] = SkewAdj;
			else hardware.dacs["C_ClockSkew"] = 0;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[359]<<8) + hardware.userEEPROM.Data[358]);
			if (SkewAdj != 0xFFFF) hardware.dacs["D_ClockSkew"] = SkewAdj;
			else hardware.dacs["D_ClockSkew"] = 0;
		}

		~AL4108_2C()
		{
			LogMessage(tsMainTrace.TraceVerbose, "Destructor AL4108_2C", "Destroying 4108_2C");
		}

		public override string BoardType => "AL4108_2C";

		protected override void ProgramChannelParams(AcqParams_AL4108 ap)
		{
			ChanParams_AL4108 chanParams = ap.ChanParams[0];

			int EEPROMIndex = 16;
			// Channel 0's input and AD offset calibration sit at bytes 16-19; the requested value
			// is added, and the cast keeps the low 16 bits.
			hardware.dacs["A_InputOffset"] =	(ushort)(chanParams.InputOffset + (hardware.userEEPROM.Data[EEPROMIndex+1]<<8) + hardware.userEEPROM.Data[EEPROMIndex]);
			hardware.dacs["A_VideoBalance"] =	(ushort)chanParams.VideoBalance;
			hardware.dacs["A_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[EEPROMIndex+3]<<8) + hardware.userEEPROM.Data[EEPROMIndex+2]);
			hardware.dacs["A_ThresholdTrigRef"] = (ushort)chanParams.SignalThreshold;

			hardware.FPGA.ADCCOUPLE = (byte)(chanParams.ACCoupled ? 0 : 1);
			hardware.FPGA.A50TERM = 1;
			hardware.FPGA.AINRANGE = (byte)chanParams.InputRangeDirect;

			// Ranges 0 to 3 select a two-byte entry at offset 0, 2, 4 or 6 in each table; other
			// values use range 0's entry.
			switch (chanParams.InputRangeDirect)
			{
				case 0:
					EEPROMIndex = 0;
					break;
				case 1:
					EEPROMIndex = 2;
					break;
				case 2:
					EEPROMIndex = 4;
					break;
				case 3:
					EEPROMIndex = 6;
					break;
				default:
					EEPROMIndex = 0;
					break;
			}
			hardware.dacs["A_FineGain"] = (ushort)((hardware.userEEPROM.Data[289 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[288 + EEPROMIndex]);
			// This range-based A_ADOffset is written after the one above, so it is the value the
			// DAC ends with.
			hardware.dacs["A_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[297 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[296 + EEPROMIndex]);
			// Converter C uses channel 0's AD offset and range, with its own calibration tables 36
			// bytes after A's.
			hardware.dacs["C_FineGain"] = (ushort)((hardware.userEEPROM.Data[325 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[324 + EEPROMIndex]);
			hardware.dacs["C_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[333 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[332 + EEPROMIndex]);

			chanParams = ap.ChanParams[1];

			// Channel 1's offset calibration sits at bytes 84-87, laid out like channel 0's at
			// 16-19.
			EEPROMIndex = 84;
			hardware.dacs["B_InputOffset"] =	(ushort)(chanParams.InputOffset + (hardware.userEEPROM.Data[EEPROMIndex+1]<<8) + hardware.userEEPROM.Data[EEPROMIndex]);
			hardware.dacs["B_VideoBalance"] =	(ushort)chanParams.VideoBalance;
			hardware.dacs["B_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[EEPROMIndex+3]<<8) + hardware.userEEPROM.Data[EEPROMIndex+2]);
			hardware.dacs["B_ThresholdTrigRef"] = (ushort)chanParams.SignalThreshold;

			hardware.FPGA.BDCCOUPLE = (byte)(chanParams.ACCoupled ? 0 : 1);
			hardware.FPGA.B50TERM = 1;
			hardware.FPGA.BINRANGE = (byte)chanParams.InputRangeDirect;

			switch (chanParams.InputRangeDirect)
			{
				case 0:
					EEPROMIndex = 0;
					break;
				case 1:
					EEPROMIndex = 2;
					break;
				case 2:
					EEPROMIndex = 4;
					break;
				case 3:
					EEPROMIndex = 6;
					break;
				default:
					EEPROMIndex = 0;
					break;
			}
			// The B and D tables use the same spacing and are indexed by channel 1's own range;
			// e.g. range 1 reads B's fine gain from bytes 308-309.
			hardware.dacs["B_FineGain"] = (ushort)((hardware.userEEPROM.Data[307 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[306 + EEPROMIndex]);
			hardware.dacs["B_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[315 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[314 + EEPROMIndex]);
			hardware.dacs["D_FineGain"] = (ushort)((hardware.userEEPROM.Data[343 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[342 + EEPROMIndex]);
			hardware.dacs["D_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[351 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[350 + EEPROMIndex]);

			// All four converters take source 2, unlike the single-channel board's alternating 2
			// and 3.
			hardware.FPGA.AADSRC = 2;
			hardware.FPGA.CADSRC = 2;
			hardware.FPGA.BADSRC = 2;
			hardware.FPGA.DADSRC = 2;

			// The BNC trigger reference is written only for BNC-based modes and stays untouched
			// otherwise.
			if (ap.TriggerMode == eTriggerMode.BNC || ap.TriggerMode == eTriggerMode.BNC_Sync ||
				ap.TriggerMode == eTriggerMode.BNC_wSMC_Enable || ap.TriggerMode == eTriggerMode.BNC_QTRIGtoSMC)
			{
				hardware.dacs["BNCTriggerRef"] = (ushort)(ap.BNCThreshold);
			}
		}

		protected override int Granularity => 2;

		protected override int StartDivideFactor => 2;

		protected override decimal SamplingRate(AcqParams_AL4108 ap)
		{
			// E.g. interpolation factor 1 with divisor 0 gives 200, and with divisor 1 gives 100.
			return 200.0m * ((decimal)ap.InterpolationFactor / ((decimal)ap.SampleRateDivisor + 1));
		}

		protected override void ParseWaveformData(byte[] data, int Offset, int Len, int GranOff, Result r, AcqParams_AL4108 ap, bool FullDownload)
		{
			var wfA = r.Waveforms[0].Data;
			r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
			var wfB = r.Waveforms[1].Data;
			r.Waveforms[1].DataType = Waveform.eDataType.Signed8Bit;
			for (int i = 0; i < Len; i++)
			{
				// Even bytes go to waveform 0 and odd bytes to waveform 1; GranOff is doubled
				// because each sample step spans two bytes. E.g. Offset 0 and GranOff 1 make i=0
				// read bytes 2 and 3.
				wfA[i] = data[i * 2 + Offset + GranOff * 2];
				wfB[i] = data[i * 2 + 1 + Offset + GranOff * 2];
			}
			for (int x = 0; x < r.Waveforms.Length; x++)
			{
				// The start position works as on the single-channel board: a full download keeps
				// WaveformStart as extra leading samples, otherwise it is added to AcqStart.
				if (FullDownload)
				{
					r.Waveforms[x].FullWaveform = true;
					r.Waveforms[x].WaveformDataStartFromTrigger = ap.AcqStart;
					r.Waveforms[x].FWDExtraSamplesAtStart = ap.WaveformStart;
				}
				else
				{
					r.Waveforms[x].FullWaveform = false;
					r.Waveforms[x].WaveformDataStartFromTrigger = ap.AcqStart + ap.WaveformStart;
					r.Waveforms[x].FWDExtraSamplesAtStart = 0;
				}
			}
		}

		protected override Result BuildNewResult(AcqParams_AL4108 ap, int WaveformLength, int NumGates)
		{
			return new Result(ap, WaveformLength, 4, NumGates, 2);
		}

		public override int NumBytesPerSample => 2;
	}
}
