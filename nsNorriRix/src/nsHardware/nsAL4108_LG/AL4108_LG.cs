/*
 * Extends the base AL4108 driver for the linear-gate board variant. It creates an HW_4108_LG
 * hardware object and keeps it in two places: a typed field and the base hardware field. When
 * settings are programmed, the base processing setup runs first. Then every slot on the NGPR-based
 * gate bank is disabled, and each linear-gate peak detector is written through a pair of transfer
 * slots. When results are parsed, the base result is decoded first. Then one 20-byte block is read
 * for each enabled linear gate, in detector order, turned into an HWGateResult and put into the
 * first free gate slot of the result.
 */
using System;
using nsNorriRix.nsHardware;
using nsNorriRix.nsHardware.nsAL4108;

namespace nsNorriRix.nsHardware.nsAL4108_LG
{
	/// <summary>
	/// Summary description for AL4108_LG.
	/// </summary>
	public class AL4108_LG : AL4108
	{
		/// <summary>
		/// Points to the same object as the base hardware field, so LG-only registers such as
		/// LG_ENCLOGIC can be reached without a cast.
		/// </summary>
		public HW_4108_LG AL4108_LG_hardware;
		public AL4108_LG(long BoardNumber) : this(BoardNumber,true)
		{
		}

		public AL4108_LG(long BoardNumber, bool LoadRBF) : base (BoardNumber, LoadRBF) 
		{
		}

		/// <summary>
		/// Both fields end up referring to one HW_4108_LG, so code in the base class and code in
		/// this class drive the same board object.
		/// </summary>
		protected override void CreateHardware(long BoardNumber, bool LoadRBF)
		{
			AL4108_LG_hardware= new HW_4108_LG(BoardNumber,LoadRBF);  
			hardware=AL4108_LG_hardware;  //to store base type
		}      
      
		public override string BoardType
		{
			get
			{
				return "AL4108_LG";
			}
		}

		/// <summary>
		/// Writes one linear-gate peak detector into two consecutive transfer slots. Slot
		/// NGPR+PDNum*2 gets offset, length, threshold, modes and channel. Slot NGPR+PDNum*2+1 gets
		/// the increment. PDNum selects which GPRS8..GPRS13 register receives the detector's
		/// reference. A PDNum outside 0 to 5 writes no reference but still programs its slots.
		/// </summary>
		private void ProgramLGPD(int PDNum, LG_GateSetup Lg, AcqParams_AL4108_LG Ap)
		{
			// The WDG registers are read here and written back at the end, so programming this
			// detector leaves them as they were on entry.
			uint WOFF=hardware.FPGA.WDGOFF;
			uint WLEN=hardware.FPGA.WDGLEN;
			uint WNA=hardware.FPGA.WDGNA;
			
			//Set the reference in the correct register
			switch (PDNum)
			{
				case 0:
					hardware.FPGA.GPRS8=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
				case 1:
					hardware.FPGA.GPRS9=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
				case 2:
					hardware.FPGA.GPRS10=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
				case 3:
					hardware.FPGA.GPRS11=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
				case 4:
					hardware.FPGA.GPRS12=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
				case 5:
					hardware.FPGA.GPRS13=(byte)Ap.LG_Processing.LG_PeakDetector[PDNum].Reference;
					break;
			}			

			// The register takes the offset minus one, so a gate offset of 10 is written as 9.
			hardware.FPGA.PDOFF=(UInt32)(Lg.Offset-1);		
			hardware.FPGA.PDGLEN=(UInt32)Lg.Length;
			hardware.FPGA.PDTHRES=(UInt16)Lg.Threshold;
			hardware.FPGA.PDMODEABS=(byte)(Lg.Absmode?1:0);
			hardware.FPGA.PDMODEEN=(byte)(Lg.Enable?1:0);
			hardware.FPGA.PDCHAN=Lg.Channel;
			AL4108_LG_hardware.AL4108_LG_FPGA.LG_ENCLOGIC=(byte)(Lg.encoderLogic?1:0);
			// Writing PDTRANS after the value registers places the staged values into that slot.
			// The value registers must therefore be set before this write.
			hardware.FPGA.PDTRANS=(byte)(hardware.FPGA.NGPR+PDNum*2);

			// The second slot reuses PDOFF and PDGLEN to carry the increment. PDOFF gets the full
			// value and PDGLEN gets only its bit 31.
			hardware.FPGA.PDOFF=Lg.increment;
			hardware.FPGA.PDGLEN=Lg.increment>>31;
			hardware.FPGA.PDTRANS=(byte)(hardware.FPGA.NGPR+PDNum*2+1);


			// Restores the WDG values saved on entry.
			hardware.FPGA.WDGOFF=WOFF;
			hardware.FPGA.WDGLEN=WLEN;
			hardware.FPGA.WDGNA=WNA;
		}


		protected override void ProgramProcessingSection(AcqParams_AL4108 ap)
		{
			// The base class is programmed first, so the LG writes below come after its gate
			// setup.
			base.ProgramProcessingSection (ap);  //do basic all programming
      

			//get LG data now

			AcqParams_AL4108_LG ap_lg=(AcqParams_AL4108_LG) ap;

			int i;
			int GateOffset=hardware.FPGA.NGPR;

			//disable all gates in case some were enabled before
			hardware.FPGA.PDMODEEN=0;
			// With PDMODEEN cleared, a transfer to each even slot from NGPR upward loads that slot
			// as disabled. Gates left enabled by an earlier setup are therefore switched off
			// before the LG detectors are written.
			for (i=0;i<hardware.FPGA.NSPR;i++)
			{//take care of SPR first
				hardware.FPGA.PDTRANS=(byte)(GateOffset+i*2);
			}

			//take care of the GPR
			for (i=0;i<ap_lg.LG_Processing.LG_PeakDetector.Length;i++)
			{
				// The detector index doubles as PDNum, so detector i takes slots NGPR+2i and
				// NGPR+2i+1.
				LG_GateSetup LG_g=ap_lg.LG_Processing.LG_PeakDetector[i].LinearGate;
				ProgramLGPD(i,LG_g,ap_lg);
			}
		}

		/// <summary>
		/// The LG blocks begin right after the bytes that the base parse reports as used.
		/// SizeOfResult returns the base size plus 20 bytes for each enabled linear gate. Disabled
		/// gates take up no bytes, so block positions depend on which gates are enabled.
		/// </summary>
		protected override Result ParseReturnData(byte [] data, int Offset, AcqParams_AL4108 ap, out int SizeOfResult)
		{		
			//do all the stuff basic 4108 stuff
			int ret_sp_val;
			Result r= base.ParseReturnData(data,Offset,ap,out ret_sp_val);
			int TotalResultSize=ret_sp_val;
			// Later, any TOF value larger than this count has the count taken off it. With 8 extra
			// samples, a TOFRE of 50 becomes 42, and a TOFRE of 8 stays 8.
			int extraSamples_SR=ap.isExtraStartSamples_SR;

			//parse specially for AL4108_LG
			
			AcqParams_AL4108_LG ap_lg=(AcqParams_AL4108_LG) ap;
			for (int j=0;j<ap_lg.LG_Processing.LG_PeakDetector.Length;j++)
			{
				if (ap_lg.LG_Processing.LG_PeakDetector[j].LinearGate.Enable)
				{
					//first parse data
					uint [] PeakData=new uint[5];
					int i;

					// Each of the five words is read little-endian from four bytes. For example,
					// bytes 01 02 03 04 give 0x04030201.
					for (i=0;i<5;i++)
						PeakData[i]=	(((uint)data[TotalResultSize+i*4+3+Offset])<<24) 
							+			(((uint)data[TotalResultSize+i*4+2+Offset])<<16)
							+			(((uint)data[TotalResultSize+i*4+1+Offset])<<8)
							+			(uint)data[TotalResultSize+i*4+Offset];



					HWGateResult gr=new HWGateResult(PeakData);
					gr.Enabled=true;

					LG_GateSetup GS=ap_lg.LG_Processing.LG_PeakDetector[j].LinearGate;
					ProcessingSetup PP=ap_lg.Processing;

					gr.Name=GS.GateName;
					int Channel=GS.Channel;

					//find the start of the peak as per reference
					int Start=0;

					// Start is the found follower's TOF, or an estimate from the follower setup
					// when it was not found. The gate start is then
					// GS.Offset+Start-NegativeOffsetDelay. For example, 10+150-4 gives 156.
					switch (ap_lg.LG_Processing.LG_PeakDetector[j].Reference)
					{
						case eReference.FSF1:
							if (r.Followers[0].Found)
								Start=r.Followers[0].TOF;
							else
								Start=PP.Followers[0].Offset;
							break;

						// For example, follower 2 was not found, its Reference is 0, follower 1
						// was found at TOF 120, and follower 2's Offset is 30. Start is then 150.
						// A nonzero Reference uses follower 2's Offset alone.
						case eReference.FSF2:
							if (r.Followers[1].Found)
								Start=r.Followers[1].TOF;
							else
							{
								if (PP.Followers[1].Reference==0)
								{
									if (r.Followers[0].Found)
										Start=r.Followers[0].TOF+PP.Followers[1].Offset;
									else
										Start=PP.Followers[0].Offset+PP.Followers[1].Offset;
								}
								else
								{
									Start=PP.Followers[1].Offset;
								}
							}
							break;

						case eReference.FSF3:
							if (r.Followers[2].Found)
								Start=r.Followers[2].TOF;
							else
								Start=PP.Followers[2].Offset;
							break;

						case eReference.FSF4:
							if (r.Followers[3].Found)
								Start=r.Followers[3].TOF;
							else 
							if (PP.Followers[3].Reference==0)
							{
								if (r.Followers[2].Found)
									Start=r.Followers[2].TOF+PP.Followers[3].Offset;
								else
									Start=PP.Followers[2].Offset+PP.Followers[3].Offset;
							}							
							else
							{
								Start=PP.Followers[3].Offset;
							}
							break;

						default:
							Start=0;
							break;
					}

					//adjust the start to our own gate's offset
					gr.Start=GS.Offset+Start-PP.NegativeOffsetDelay;
					gr.Length=GS.Length;
					gr.Threshold=GS.Threshold;

					//remove start extra samples
					if (gr.TOFRE>extraSamples_SR)
						gr.TOFRE-=extraSamples_SR;
					if (gr.TOFFE>extraSamples_SR)
						gr.TOFFE-=extraSamples_SR;
					if (gr.TOFPP>extraSamples_SR)
						gr.TOFPP-=extraSamples_SR;
					if (gr.TOFNP>extraSamples_SR)
						gr.TOFNP-=extraSamples_SR;


					// The gate goes into the first disabled slot. When every slot is enabled the
					// gate is dropped, but its 20 bytes are still counted.
					for (i=0;i<r.Gates.Length;i++)
					{
						if (r.Gates[i].Enabled==false)
						{
							r.Gates[i]=gr;
							break;
						}
					}

					// Moves past this gate's five 4-byte words so the next enabled gate reads the
					// following block.
					TotalResultSize+=20;
				}
			}
			SizeOfResult=TotalResultSize;
			return r;
		}
	}	
}
