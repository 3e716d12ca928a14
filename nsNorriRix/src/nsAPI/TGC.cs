/*
 * Holds a gain-profile setup made of a mode, a gate start, a holdoff, a filter flag and an array
 * of Voltage values. The default constructor gives an empty profile, Absolute mode and zero times,
 * and Clone goes through the copy constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsAPI
{

	/// <summary>
	/// Summary description for TGC.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]

	public class TGC : ICloneable {

		#region Public COnstants
		public enum eTGCMode { Absolute, Gated, Gated_Rising, Gated_Falling};
		#endregion

		#region Public Memebers
		public bool		ApplyFilter = false;
		public Voltage[] GainProfile;
		public eTGCMode Mode;
		public Time		GateStart;
		public Time		Holdoff;
		#endregion
		
		#region Constructors
		public TGC () {

			GainProfile = new Voltage [0];
			Mode = eTGCMode.Absolute;
			GateStart = new Time (0);
			Holdoff = new Time (0);
		}
		public TGC (TGC t) {
			
			// A new array is allocated, so replacing or resizing entries in the clone's profile
			// array leaves the source's array as it was.
			GainProfile = new Voltage [t.GainProfile.Length];
			for (int i=0; i < t.GainProfile.Length; i++)
				GainProfile[i] = t.GainProfile[i];
			Mode = t.Mode;
			GateStart = t.GateStart;
			Holdoff = t.Holdoff;
			ApplyFilter = t.ApplyFilter;
		}
		#endregion

		#region Public Clone method
		public object Clone () { return new TGC (this); }
		#endregion
	}
}
