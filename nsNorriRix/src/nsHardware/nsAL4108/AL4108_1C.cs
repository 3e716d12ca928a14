/*
 * Single-channel setup of the AL4108 board. The constructor loads clock-skew calibration for each
 * converter from the user EEPROM. ProgramChannelParams adds EEPROM calibration to the requested
 * settings before writing DACs and FPGA registers, and channel A's input range picks the
 * calibration entry used for all four converters. Captured bytes go one per sample into a single
 * waveform.
 */
namespace nsNorriRix.nsHardware.nsAL4108
{
	/// <summary>
	/// Summary description for AL4108_1C.
	/// </summary>
	public class AL4108_1C : AL4108
	{
		public AL4108_1C(long BoardNumber) : this(BoardNumber, true) { }
		public AL4108_1C(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF)
		{
			LogMessage(tsMainTrace.TraceVerbose, $"Board {BoardNumber}", "Creating 4108_1C");
			hardware.FPGA.ADIMODE = 3;
			ushort SkewAdj;
			// EEPROM words are little-endian byte pairs with the low byte at the even index; e.g.
			// 0x00 at 376 and 0x08 at 377 give 2048. A value of 0xFFFF uses the default instead:
			// 2048 for A and 0 for the others.
			SkewAdj = (ushort)((hardware.userEEPROM.Data[377]<<8) + hardware.userEEPROM.Data[376]);
			if (SkewAdj != 0xFFFF) hardware.dacs["A_ClockSkew"] = SkewAdj;
			else hardware.dacs["A_ClockSkew"] = 2048;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[395]<<8) + hardware.userEEPROM.Data[394]);
			if (SkewAdj != 0xFFFF) hardware.dacs["B_ClockSkew"] = SkewAdj;
			else hardware.dacs["B_ClockSkew"] = 0;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[413]<<8) + hardware.userEEPROM.Data[412]);
			if (SkewAdj != 0xFFFF) hardware.dacs["C_ClockSkew"] = SkewAdj;
			else hardware.dacs["C_ClockSkew"] = 0;
			SkewAdj = (ushort)((hardware.userEEPROM.Data[431]<<8) + hardware.userEEPROM.Data[430]);
			if (SkewAdj != 0xFFFF) hardware.dacs["D_ClockSkew"] = SkewAdj;
			else hardware.dacs["D_ClockSkew"] = 0;
		}

		~AL4108_1C()
		{
			LogMessage(tsMainTrace.TraceVerbose, "Destructor AL4108_1C", "Destroying 4108_1C");
		}

		public override string BoardType => "AL4108_1C";

		protected override void ProgramChannelParams(AcqParams_AL4108 ap)
		{
			ChanParams_AL4108 chanParams = ap.ChanParams[0];

			int EEPROMIndex = 16;
			// Stored offset calibration at bytes 16-17 is added to the requested offset, and the
			// cast keeps only the low 16 bits of the sum.
			hardware.dacs["A_InputOffset"] =	(ushort)(chanParams.InputOffset + (hardware.userEEPROM.Data[EEPROMIndex+1]<<8) + hardware.userEEPROM.Data[EEPROMIndex]);
			hardware.dacs["A_VideoBalance"] =	(ushort)chanParams.VideoBalance;
			hardware.dacs["A_ThresholdTrigRef"] = (ushort)chanParams.SignalThreshold;

			hardware.FPGA.ADCCOUPLE = (byte)(chanParams.ACCoupled ? 0 : 1);
			hardware.FPGA.A50TERM = 1;
			hardware.FPGA.AINRANGE = (byte)chanParams.InputRangeDirect;

			// Each input range has a two-byte entry in every calibration table, so ranges 0 to 3
			// select offset 0, 2, 4 or 6; any other value falls back to range 0's entry.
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
			// Fine-gain tables for A to D sit 18 bytes apart; e.g. range 2 reads A from bytes
			// 364-365 and D from 418-419.
			hardware.dacs["A_FineGain"] = (ushort)((hardware.userEEPROM.Data[361 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[360 + EEPROMIndex]);
			hardware.dacs["B_FineGain"] = (ushort)((hardware.userEEPROM.Data[379 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[378 + EEPROMIndex]);
			hardware.dacs["C_FineGain"] = (ushort)((hardware.userEEPROM.Data[397 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[396 + EEPROMIndex]);
			hardware.dacs["D_FineGain"] = (ushort)((hardware.userEEPROM.Data[415 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[414 + EEPROMIndex]);

			hardware.dacs["A_ADOffset"] =	(ushort)(chanParams.ADOffset + (hardware.userEEPROM.Data[369 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[368 + EEPROMIndex]);

			// Channels B to D contribute only their AD offset, still indexed by channel A's range.
			chanParams = ap.ChanParams[1];

			hardware.dacs["B_ADOffset"] =	(ushort)(chanParams.ADOffset  + (hardware.userEEPROM.Data[387 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[386 + EEPROMIndex]);
					
			chanParams = ap.ChanParams[2];

			hardware.dacs["C_ADOffset"] =	(ushort)(chanParams.ADOffset  + (hardware.userEEPROM.Data[405 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[404 + EEPROMIndex]);

			chanParams = ap.ChanParams[3];

			hardware.dacs["D_ADOffset"] =	(ushort)(chanParams.ADOffset  + (hardware.userEEPROM.Data[423 + EEPROMIndex]<<8) + hardware.userEEPROM.Data[422 + EEPROMIndex]);

			// A and C take source 2 while B and D take source 3; the two-channel board sets all
			// four to 2.
			hardware.FPGA.AADSRC = 2;
			hardware.FPGA.BADSRC = 3;
			hardware.FPGA.CADSRC = 2;
			hardware.FPGA.DADSRC = 3;

			// The BNC trigger reference DAC is written only for the four BNC-based trigger modes;
			// other modes leave it unchanged.
			if (ap.TriggerMode == eTriggerMode.BNC || ap.TriggerMode == eTriggerMode.BNC_Sync ||
				ap.TriggerMode == eTriggerMode.BNC_wSMC_Enable || ap.TriggerMode == eTriggerMode.BNC_QTRIGtoSMC)
			{
				hardware.dacs["BNCTriggerRef"] = (ushort)(ap.BNCThreshold);
			}
		}

		protected override int Granularity => 4;

		protected override int StartDivideFactor => 4;

		protected override decimal SamplingRate(AcqParams_AL4108 ap)
		{
			// E.g. interpolation factor 1 with divisor 0 gives 400, and with divisor 3 gives 100.
			return 400.0m * ((decimal)ap.InterpolationFactor / ((decimal)ap.SampleRateDivisor + 1));
		}

		protected override void ParseWaveformData(byte[] data, int Offset, int Len, int GranOff, Result r, AcqParams_AL4108 ap, bool FullDownload)
		{
			var wf = r.Waveforms[0].Data;
			r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;
			for (int i = 0; i < Len; i++)
			{
				// Samples are copied one byte each, starting at Offset plus GranOff, into waveform
				// 0 only.
				wf[i] = data[i + Offset + GranOff];
			}
			for (int x = 0; x < r.Waveforms.Length; x++)
			{
				// A full download reports AcqStart with WaveformStart extra leading samples;
				// otherwise the start already includes WaveformStart. E.g. AcqStart 100 and
				// WaveformStart 20 give 100 with 20 extra, or 120 with none.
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
			return new Result(ap, WaveformLength, 4, NumGates, 1);
		}

		public override int NumBytesPerSample => 1;
	}
}
