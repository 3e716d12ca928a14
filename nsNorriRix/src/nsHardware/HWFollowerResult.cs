using System;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Object that holds the result from a given follower threshold crossing gate.
	/// </summary>
	public class HWFollowerResult : ICloneable
	{
		/// <summary>Flag to denote that a threshold crossing was found in the gate.</summary>
		public bool Found;
		/// <summary>TOF of the follower crossing measured from the start of the gate.</summary>
		public int TOF;
		/// <summary>Name of the gate result.</summary>
		public string Name;
		/// <summary>Name of the parent gate of this result.</summary>
		public string ParentName;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public HWFollowerResult()
		{
			Found = false;
			TOF = 0;
		}

		/// <summary>
		/// Constructor that takes a raw uint parsed from the FPGA to
		/// set the contents of this object.
		/// </summary>
		/// <param name="Data">raw uint parsed from the FPGA</param>
		public HWFollowerResult(uint Data)
		{
			SetData(Data);
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="r"></param>
		public HWFollowerResult(HWFollowerResult r)
		{
			Found = r.Found;
			TOF = r.TOF;
			Name = r.Name;
			ParentName = r.ParentName;
		}

		/// <summary>
		/// Sets the contents of this object given a parsed uint from the FPGA.
		/// </summary>
		/// <param name="Data"></param>
		public void SetData(uint Data)
		{
			Found = (Data & 0x80000000) == 0x80000000;
			TOF = (int)(Data & 0x7FFFFFFF);
		}

		/// <summary>
		/// ToString method for this object.
		/// </summary>
		public override string ToString()
		{
			string op = "";
			op += "Gate Name          = " + Name + "\n";
			op += "Parent Gate Name   = " + ParentName + "\n";
			op += "Crossing Found = " + Found.ToString() + "\n";
			op += "TOF Crossing   = " + TOF.ToString() + "\n";

			return op;
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			return new HWFollowerResult(this);
		}

		#endregion
	}
}
