/*
 * AL4108 variant with its own hardware object and a streaming path. StartCollection resets the
 * FPGA, programs the validated parameters and returns them. CollectStreamData then runs DMA
 * transfers; on the first call, a background thread waits for a PLX status bit before enabling
 * acquisition and issuing a software trigger.
 */
namespace nsNorriRix.nsHardware.nsAL4108
{
	/// <summary>
	/// Summary description for AL4108_C.
	/// </summary>
	public class AL4108_C : AL4108
	{
		public HW_4108_C AL4108_C_hardware;

		public AL4108_C() : this(0) { }
		public AL4108_C(long BoardNumber) : this(BoardNumber, true) { }
		public AL4108_C(long BoardNumber, bool LoadRBF) : base(BoardNumber, LoadRBF) { }

		protected override void CreateHardware(long BoardNumber, bool LoadRBF)
		{
			// The typed field and the base hardware field refer to the same object, so both see
			// the same registers.
			AL4108_C_hardware = new HW_4108_C(BoardNumber, LoadRBF);
			hardware = AL4108_C_hardware;
		}

		public override string BoardType => "AL4108_C";

		protected override void ProgramAcqParams(AcqParams_AL4108 ap)
		{
			base.ProgramAcqParams(ap);
			AL4108_C_hardware.AL4108_FPGA_C.AMODE = 16;
		}

		public override AcqParams_AL4108 StartCollection(AcqParams_AL4108 ap)
		{
		    var acqParamsAl4108 = validate(ap);
			// Both enables are cleared, and the clear bits are pulsed high then low, before the
			// parameters are programmed.
			hardware.FPGA.TRANSFERCNT = 0;
			hardware.FPGA.AENABLE = 0;
			hardware.FPGA.GENABLE = 0;
			hardware.FPGA.GENCLR = 1;
			hardware.FPGA.GENCLR = 0;
			hardware.FPGA.FIFOCLR = 1;
			hardware.FPGA.FIFOCLR = 0;
			hardware.FPGA.FOVERRUN = 1;
			hardware.FPGA.AOFOVERFLOW = 1;
			hardware.FPGA.DMAABORT = 0;

			ProgramAcqParams(acqParamsAl4108);
			acqParamsAl4108.ProcessedTriggers = 0;
			hardware.FPGA.LED1 = 1;
			System.TimeSpan t = new System.TimeSpan(50);
			System.Threading.Thread.Sleep(t);
			return acqParamsAl4108;
		}

		public void CollectStreamData(byte[] data, int Amount, bool FirstCall)
		{
			// Amount is divided by four with integer division; e.g. 4096 gives 1024.
			hardware.FPGA.MAXDMATFERCNT = Amount/4;
			System.Threading.Thread ArmThread = null;
			if (FirstCall)
			{
				ArmThread = new System.Threading.Thread(Arm);
				ArmThread.IsBackground = true;
				ArmThread.Start();
			}
			try
			{
				hardware.FPGA.DoDMATransferWithSize(data, Amount);
			}
			catch
			{
				// Any transfer failure is rethrown as exDMATimeout carrying a register dump; the
				// original exception is not kept.
				throw new exDMATimeout("\n"+hardware.FPGA.DumpRegs(true));
			}

			if (ArmThread != null) 
			{
				ArmThread.Join();
			}	
		}

		public bool Overflow => AL4108_C_hardware.AL4108_FPGA_C.AOFOVERFLOW != 0;

	    private void Arm()
		{
			byte ar = hardware.FPGA.P.PLXReadByte(0xA8);
			// Polls bit 0 of the PLX byte at 0xA8 about every millisecond; enabling and triggering
			// happen only once that bit is set.
			while ((ar & 1) == 0)
			{
				System.Threading.Thread.Sleep(1); 
				ar = hardware.FPGA.P.PLXReadByte(0xA8); 
			}
			hardware.FPGA.GENABLE = 1;
			hardware.FPGA.AENABLE = 1;
			IssueSoftwareTrigger();
		}


	}
}
