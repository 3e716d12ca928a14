using System;
using System.Xml.Serialization;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Class that holds the parsed result from a given gate including whether
	/// or not an edge or peak was found, the value of the peak amp, negative
	/// peak amp and the respective TOF values. This result is valid for only
	/// one sweep.
	/// </summary>
	public class HWGateResult
	{
		/// <summary>Wavefrom index when this gate starts.</summary>
		public int Start;
		/// <summary>Wavefrom index when this gate ends.</summary>
		public int Length;
		/// <summary>Threshold to meet for this gate.</summary>
		public int Threshold;
		/// <summary>Channel that this gate was applied to</summary>
		public int Channel;
		/// <summary>Name of the gate reaults.</summary>
		public string Name;
		/// <summary>Name of the parent of this gate.</summary>
		public string ParentName;
		/// <summary>Flag denoting a valid gate result.</summary>
		public bool Enabled;
		/// <summary>Positive peak amplitude result</summary>
		public short PPA;
		/// <summary>Negative peak amplitude result</summary>
		public short NPA;
		/// <summary>Positive peak found flag</summary>
		public bool PPF;
		/// <summary>TOF index from start of the gate that the positive peak was detected.</summary>
		public int TOFPP;
		/// <summary>Negative Peak found flag</summary>
		public bool NPF;
		/// <summary>TOF index from start of the gate that the negative peak was detected.</summary>
		public int TOFNP;
		/// <summary>Rising Edge found flag</summary>
		public bool REF;
		/// <summary>TOF index from start of the gate that the rising edge was detected.</summary>
		public int TOFRE;
		/// <summary>Falling Edge found flag.</summary>
		public bool FEF;
		/// <summary>TOF index from start of the gate that the falling edge was detected.</summary>
		public int TOFFE;

		/// <summary>
		/// Default Constructor that sets all the flags to false and the
		/// results values to zero.
		/// </summary>
		public HWGateResult()
		{
			Start=0;
			Length=0;
			Threshold=0;
			PPA=0;
			NPA=0;
			PPF=false;
			TOFPP=0;
			NPF=false;
			TOFNP=0;
			REF=false;
			TOFRE=0;
			FEF=false;
			TOFFE=0;
			Name="NUL";
			ParentName="NUL";
			Enabled=false;
		}

		/// <summary>
		/// Sets the data given a raw array of uints that were parsed from
		/// the FPGA.
		/// </summary>
		/// <param name="Data">Array of 5 uints that represent the gate result.</param>
		public void SetData(uint[] Data)
		{
			PPA = (short)((Data[0] & 0xFFFF0000)>>16);
			NPA = (short)(Data[0] & 0xFFFF);
			PPF = (Data[1] & 0x80000000) == 0x80000000;
			TOFPP = (int)(Data[1] & 0x7FFFFFFF);
			NPF = (Data[2] & 0x80000000) == 0x80000000;
			TOFNP = (int)(Data[2] & 0x7FFFFFFF);
			REF = (Data[3] & 0x80000000) == 0x80000000;
			TOFRE = (int)(Data[3] & 0x7FFFFFFF);
			FEF = (Data[4] & 0x80000000) == 0x80000000;
			TOFFE = (int)(Data[4] & 0x7FFFFFFF);
		}

		/// <summary>
		/// Constructor that takes a raw array of uints that were parsed from
		/// the FPGA to construct the object.
		/// </summary>
		/// <param name="Data">Array of 5 uints that represent the gate result.</param>
		public HWGateResult(uint[] Data)
		{
			SetData( Data );
		}

		/// <summary>
		/// Constructor that takes a raw array of uints that were parsed from
		/// the FPGA to construct the object.
		/// </summary>
		/// <param name="Data">Array of uints holding gate results in groups of 5.</param>
		/// <param name="Index">Index into the array where these 5 uints start.</param>
		public HWGateResult(uint[] Data, int Index)
		{
			PPA = (short)((Data[Index] & 0xFFFF0000)>>16);
			NPA = (short)(Data[Index] & 0xFFFF);
			PPF = (Data[Index+1] & 0x80000000) == 0x80000000;
			TOFPP = (int)(Data[Index+1] & 0x7FFFFFFF);
			NPF = (Data[Index+2] & 0x80000000) == 0x80000000;
			TOFNP = (int)(Data[Index+2] & 0x7FFFFFFF);
			REF = (Data[Index+3] & 0x80000000) == 0x80000000;
			TOFRE = (int)(Data[Index+3] & 0x7FFFFFFF);
			FEF = (Data[Index+4] & 0x80000000) == 0x80000000;
			TOFFE = (int)(Data[Index+4] & 0x7FFFFFFF);
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="r"></param>
		public HWGateResult(HWGateResult r)
		{
			Start=r.Start;
			Length=r.Length;
			Threshold=r.Threshold;
			PPA=r.PPA;
			NPA=r.NPA;
			PPF=r.PPF;
			TOFPP=r.TOFPP;
			NPF=r.NPF;
			TOFNP=r.TOFNP;
			REF=r.REF;
			TOFRE=r.TOFRE;
			FEF=r.FEF;
			TOFFE=r.TOFFE;
			Channel=r.Channel;
			Name=r.Name;
			ParentName=r.ParentName;
			Enabled=r.Enabled;
		}

		/// <summary>
		/// ToString method for this object.
		/// </summary>
		public override string ToString()
		{
			string op = "";
			op += "Gate Name          = " + Name + "\n";
			op += "Parent Gate Name   = " + ParentName + "\n";
			op += "Pos Peak Amp       = " + PPA.ToString() + "\n";
			op += "Neg Peak Amp       = " + NPA.ToString() + "\n";
			op += "Pos Peak Found     = " + PPF.ToString() + "\n";
			op += "TOF Pos Peak       = " + TOFPP.ToString() + "\n";
			op += "Neg Peak Found     = " + NPF.ToString() + "\n";
			op += "TOF Neg Peak       = " + TOFNP.ToString() + "\n";
			op += "Rising Edge Found  = " + REF.ToString() + "\n";
			op += "TOF Rising Edge    = " + TOFRE.ToString() + "\n";
			op += "Falling Edge Found = " + FEF.ToString() + "\n";
			op += "TOF Falling Edge   = " + TOFFE.ToString() + "\n";

			return op;
		}
	}
}
