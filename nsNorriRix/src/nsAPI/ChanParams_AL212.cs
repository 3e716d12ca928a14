/*
 * Adds AL212 channel settings to the shared ChanParams: termination, coupling, source, input
 * range, offset, video balance and a set of RevB options. The copy constructor copies every field
 * and clones the secondary TGC profile, so a copy's profile can change without affecting the
 * original.
 */
using System;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// AutoDual makes COM clients bind to an interface generated from the public members, so adding
	/// or reordering members changes that interface.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class ChanParams_AL212 : ChanParams
	{
		public bool Term50Ohm	= false;
		public bool ACCoupled	= false;
		public int Source	= 0;
		public int InputRangeDirect = 0;	
							// Direct Mode: The LO-LEVEL Input Range This is double 
							// the RF-Listed Input Range (=1/2 "rev" AL112)
							// Follower Mode: In Follower mode this represents the Secondary Channel's
							// Input Range.
		public short InputOffset = 0;
		public short VideoBalance = 0;
		public eInputChannel InputChannel = eInputChannel.A; // Direct Mode Only
		public TGC RevB_SecondaryTGCProfile; // Direct Mode Only.
		public bool RevB_DualProfile; // Direct Mode Only.
		public bool RevB_DirectMode = false;	// Direct Mode Only
		public bool RevB_Attenuate = false; // Direct Mode Only.
		public bool RevB_AlternateChannels = false; // Direct Mode Only.
		public bool VideoENA;
		
		public ChanParams_AL212():base() 
		{
			// A fresh TGC is created here because the copy constructor calls Clone on this profile
			// and needs it to be non-null.
			RevB_SecondaryTGCProfile = new TGC();
		}

		/// <summary>
		/// The base copy runs first. Only the AL212 fields are copied here, and the TGC profile is
		/// the only member that is cloned rather than shared.
		/// </summary>
		public ChanParams_AL212(ChanParams_AL212 c):base((ChanParams)c) 
		{
			this.Term50Ohm = c.Term50Ohm;
			this.ACCoupled = c.ACCoupled;
			this.Source = c.Source;
			this.InputRangeDirect = c.InputRangeDirect;
			this.InputOffset = c.InputOffset;
			this.VideoBalance = c.VideoBalance;
			this.InputChannel = c.InputChannel;
			this.RevB_AlternateChannels = c.RevB_AlternateChannels;
			this.RevB_Attenuate = c.RevB_Attenuate;
			this.RevB_DirectMode = c.RevB_DirectMode;
			this.RevB_SecondaryTGCProfile = (TGC)c.RevB_SecondaryTGCProfile.Clone();
			this.RevB_DualProfile = c.RevB_DualProfile;
			this.VideoENA = c.VideoENA;
		}
		public override object Clone() 
		{
			return new ChanParams_AL212(this);
		}
	}
}
