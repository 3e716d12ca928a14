/*
 * Adapts the AL212 board to HW_8200 hardware with 8-bit samples. CreateHardware and
 * CreateConstants keep typed references alongside the base fields. Each Program override runs the
 * AL212 step first and then writes registers on AL8200_FPGA. Waveform bytes are copied as signed
 * 8-bit samples.
 */
using System;

using nsNorriRix.nsHardware.nsAL212;

namespace nsNorriRix.nsHardware.nsAL8200
{
	public class AL8200 : AL212
    {
        public HW_8200 AL8200_hardware;

		internal Constants_AL8200 Constants_8200;

        #region Constructors

        public AL8200( Int64 BoardNumber)
			: this ( BoardNumber, true )
		{ }

        public AL8200( Int64 BoardNumber, bool LoadRBF )
            : base (BoardNumber, LoadRBF )
		{
		}

        public AL8200(Int64 BoardNumber, bool LoadRBF, eBaseRate_AL212 rate)
            : base(BoardNumber, LoadRBF, rate)
        {
            
        }

        public AL8200(Int64 BoardNumber, eBaseRate_AL212 rate)
            : base(BoardNumber, rate)
        {
            
        }

        #endregion Constructors

        #region Create Classes and Constants
        protected override void CreateHardware(Int64 BoardNumber, bool LoadRBF, eBaseRate_AL212 rate)
        {
			LogMessage(tsMainTrace.TraceInfo, String.Format("Board {0}", BoardNumber), "Creating 8200");

			DisplayLogLevels();
            AL8200_hardware = new HW_8200(BoardNumber, LoadRBF, rate);
            hardware = AL8200_hardware;
        }

		protected override void CreateConstants()
		{
			Constants_8200 = new AL8200.Constants_AL8200();

			Constants = Constants_8200;

			// userEEPROM byte 15 is used as a power of two. Only sizes above 2^27 = 134217728
			// replace the default; for example, 28 gives 268435456. The hardware object must
			// already exist at this point.
			UInt32 tAmountOfMemory = (UInt32)(System.Math.Pow(2, (double)hardware.userEEPROM.Data[15]));
			if (tAmountOfMemory > 134217728u)
			{
				Constants.SetAmountOfMemory(tAmountOfMemory);
			}
		}
        #endregion Create Classes and Constants

        public override string BoardType
        {
            get
            {
                if (hardware.IsRevB_Board)
                {
                    return "AL8250";
                }
                else
                {
                    return "AL8200";
                }
            }
        }

        protected override void ProgramAcqParams(AcqParams_AL212 ap)
        {
            base.ProgramAcqParams(ap);

            // The cast throws unless ap is an AcqParams_AL8200.
            AcqParams_AL8200 tap = (AcqParams_AL8200)ap;

            AL8200_hardware.AL8200_FPGA.INTERNALTRIGGERDELAY = tap.InternalTriggerDelay;
            // Zero is written before the configured skip count, so the register receives a zero
            // write each time it is programmed.
            AL8200_hardware.AL8200_FPGA.SMCTRIGGERSKIP = 0;
            AL8200_hardware.AL8200_FPGA.SMCTRIGGERSKIP = tap.SMCTriggerSkip;
            AL8200_hardware.AL8200_FPGA.WFDGFSF = (byte)(tap.WaveformRelFSF ? 1 : 0);
        }

        protected override void ProgramTGC(AcqParams_AL212 ap)
        {
            base.ProgramTGC(ap);   // do AL212 stuff first
            // Only channel 0's TGC setting decides TGCRELSYNC.
            AL8200_hardware.AL8200_FPGA.TGCRELSYNC = (byte)(ap.ChanParams[0].TGC.TGCRelUnsynchronized ? 1 : 0);
        }

        protected override void ProgramEncoderParams(AcqParams_AL212 ap)
        {
            base.ProgramEncoderParams(ap);

            // Encoder triggering is switched off while the pin swap and enable-on-zero bits
            // change. It is then switched back on, whatever its earlier state.
            hardware.FPGA.ENCTRIGEN = 0;
            AL8200_hardware.AL8200_FPGA.ENCSWAPPINS = 1;
            AcqParams_AL8200 tap = (AcqParams_AL8200)ap;
            AL8200_hardware.AL8200_FPGA.ENCENONZERO = (byte) (tap.EncEnOnZero ? 1 : 0);
            hardware.FPGA.ENCTRIGEN = 1;      
        }

		protected override void ParseWaveformData(byte[] data, int Offset, int Len, Result r, AcqParams_AL212 ap, bool FullDownload)
		{
			// Only Waveforms[0] receives samples, copied byte for byte, so its buffer must hold at
			// least Len bytes.
			byte[] tbytes = r.Waveforms[0].Data;
			r.Waveforms[0].DataType = Waveform.eDataType.Signed8Bit;

			for (int idx = 0; idx < Len; idx++)
			{
				tbytes[idx] = data[idx + Offset];
			}

			for (int idx = 0; idx < r.Waveforms.Length; idx++)
			{
				// With AcqStart 100 and WaveformStart 16, a full download reports 100 with 16
				// extra samples. A partial download reports 116 with none.
				if (FullDownload)
				{
					r.Waveforms[idx].FullWaveform = true;
					r.Waveforms[idx].WaveformDataStartFromTrigger = ap.AcqStart;
					r.Waveforms[idx].FWDExtraSamplesAtStart = ap.WaveformStart;
				}
				else
				{
					r.Waveforms[idx].FullWaveform = false;
					r.Waveforms[idx].WaveformDataStartFromTrigger = ap.AcqStart + ap.WaveformStart;
					r.Waveforms[idx].FWDExtraSamplesAtStart = 0;
				}
			}
		}

		protected override Result BuildNewResult(AcqParams_AL212 ap, int WaveformLength, int NumGates)
		{
			return new Result(ap, WaveformLength, 4, NumGates, 1);

		}

		/// <summary>
		/// One byte per sample gives four samples per 32-bit dword. Each table below accepts
		/// IntFactor 1, 2, 4 or 8 and throws exHardware for any other value.
		/// </summary>
		internal class Constants_AL8200 : AL212.Constants_AL212
		{
			public override int NumBytesPerSample {
				get { return 1; }
			}

			public override int SamplesPerDWord {
				get { return 4; }
			}

			public override int IntOffset_AR(int IntFactor)
			{
				switch (IntFactor)
				{
				case 1:
					return 0;
				case 2:
					return 3;
				case 4:
					return 3;
				case 8:
					return 3;
				default:
					throw new exHardware("<IntOffset_AR> Invalid IntFactor");
				} // switch
			}

			public override int ILengthCorrection_SR(int IntFactor)
			{
				switch (IntFactor)
				{
				case 1:
					return 0;
				case 2:
					return 27;
				case 4:
					return 61;
				case 8:
					return 123;
				default:
					throw new exHardware("<ILengthCorrection_SR> Invalid IntFactor");
				}
						  
			}

			/// <summary>
			/// For factors 2, 4 and 8, each value is one minus the ILengthCorrection_SR value; for
			/// example, 1 - 27 = -26.
			/// </summary>
			public override int ILengthCorrection2_SR(int IntFactor)
			{
				switch (IntFactor)
				{
				case 1:
					return 0;
				case 2:
					return -26;
				case 4:
					return -60;
				case 8:
					return -122;
				default:
					throw new exHardware("<ILengthCorrection2_SR> Invalid IntFactor");
				}
			}
		}
    }
}
