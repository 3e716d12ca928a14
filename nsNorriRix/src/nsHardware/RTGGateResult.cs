/*
 * Holds one gate's result. It has configuration fields (start, length, thresholds, name, enabled)
 * and measured values decoded from five consecutive 32-bit words. The array constructors decode,
 * the copy constructor copies every field, and ToString lays out the name, peak and edge results
 * as labelled lines.
 */
using System;

namespace nsNorriRix.nsHardware 
{
	public class RTGGateResult 
	{
		public int Start, Length, Threshold, ThresholdA, ThresholdB, ThresholdC;
		public string Name;
		public bool Enabled;
		public bool GateRan;
		public short APA;
		public bool APF;
		public int TOFAP;
		public bool EAF;
		public int TOFTA;
		public bool EBF;
		public int TOFTB;
		public bool ECF;
		public int TOFTC;

		public RTGGateResult()
		{
			Name = "NUL";
			Enabled = false;
			GateRan = false;
		}

		public RTGGateResult (uint [] Data) : this (Data, 0) {}
		/// <summary>
		/// Reads Data[Index] through Data[Index+4], so the array needs at least Index+5 entries;
		/// the configuration fields keep their defaults, which leaves Name null here.
		/// </summary>
		public RTGGateResult (uint [] Data, int Index)
		{
			// In each word bit 31 is a flag. In the first word the low 16 bits are the absolute
			// peak amplitude, and in the other four the low 31 bits are a time of flight. The
			// words come in the order peak, edge C, edge A, edge B.
			GateRan	= ((Data[Index] & 0x80000000U) == 0x80000000U) ? true : false;
			APA		=  (short)((Data[Index]) & 0x0000FFFF);
			APF	= ((Data[Index+1] & 0x80000000U) == 0x80000000U) ? true : false;
			TOFAP	=  ((int)(Data[Index+1]) & 0x7FFFFFFF);
			ECF	= ((Data[Index+2] & 0x80000000U) == 0x80000000U) ? true : false;
			TOFTC	=  (int)(Data[Index+2]) & 0x7FFFFFFF;
			EAF	= ((Data[Index+3] & 0x80000000U) == 0x80000000U) ? true : false;
			TOFTA	=  (int)(Data[Index+3]) & 0x7FFFFFFF;
			EBF	= ((Data[Index+4] & 0x80000000U) == 0x80000000U) ? true : false;
			TOFTB	=  (int)(Data[Index+4]) & 0x7FFFFFFF;
		}

		public RTGGateResult(RTGGateResult r) 
		{
			Start = r.Start;
			Length = r.Length;
			GateRan = r.GateRan;
			Threshold = r.Threshold;
			ThresholdC = r.ThresholdC;
			ThresholdA = r.ThresholdA;
			ThresholdB = r.ThresholdB;
			APA = r.APA;
			APF = r.APF;
			EAF = r.EAF;
			EBF = r.EBF;
			ECF = r.ECF;
			TOFAP = r.TOFAP;
			TOFTC = r.TOFTC;
			TOFTA = r.TOFTA;
			TOFTB = r.TOFTB;
			Name = r.Name;
			Enabled = r.Enabled;
		}

		//ToString override for easy showing of values in a text box etc.
		public override string ToString()
		{
			// GateRan, Enabled, Start, Length and the thresholds are not included in the text.
			string RetVal="";
			RetVal = RetVal + ("Gate Name            = " + Name + "\n");
			RetVal = RetVal + ("Abs Peak Found       = " + APF.ToString() + "\n");
			RetVal = RetVal + ("Abs Peak Amp         = " + APA.ToString() + "\n");
			RetVal = RetVal + ("TOF Abs Peak         = " + TOFAP.ToString() + "\n");
			RetVal = RetVal + ("Edge A Found  = " + EAF.ToString() + "\n");
			RetVal = RetVal + ("TOF Edge A    = " + TOFTA.ToString() + "\n");
			RetVal = RetVal + ("Edge B Found  = " + EBF.ToString() + "\n");
			RetVal = RetVal + ("TOF Edge B    = " + TOFTB.ToString() + "\n");
			RetVal = RetVal + ("Edge C Found  = " + ECF.ToString() + "\n");
			RetVal = RetVal + ("TOF Edge C    = " + TOFTC.ToString() + "\n");
			return RetVal;
		}
	}
}
