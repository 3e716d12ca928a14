/*
 * Holds the serializable acquisition settings: encoder triggering, gain profile, peak-detector
 * gates and followers. Each class implements Clone through a copy constructor that copies every
 * field, and allocates new arrays wherever it holds one. A clone can therefore be changed without
 * touching the original. Any field added to one of these classes must also be added to its copy
 * constructor, or Clone will drop it.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Security.Permissions;


namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// All of the parameters to acquire data are located here
	/// </summary>

	#region Encoding and triggering

	[Serializable]
	public class EncTrigger:ICloneable
	{
		public bool ClearCounters=false;
		public short Increment=0;	
		public int LowerLimitPosition=0;
		public int UpperLimitPosition=0;
		public eEncoderMode Mode=eEncoderMode.Quadrature;
		public byte Select=0;
		public bool DigitalIO_Dir0=false;
		public bool DigitalIO_Dir1=false;
		public short DigitalIO=0;
        public bool UpdateDigitalIO = true;
        /// <summary>
        /// Per the adjacent comment, DirectionMode and DirectionPol configure trigger and IO
        /// control.
        /// </summary>
        public byte DirectionMode=0; //trigger and IO controls
        public byte DirectionPol=0;
        public bool EnableDualTrigger = false;
        public UInt16 DualTriggerDelay1 = 0;
        public UInt16 DualTriggerDelay2 = 0;
        public UInt16 DualTriggerDelay3 = 0;
        public UInt16 DualTriggerDelay4 = 0;
                        
		public EncTrigger()
		{
		}

		public EncTrigger( EncTrigger e)
		{
			ClearCounters=e.ClearCounters;
			Increment=e.Increment;
			LowerLimitPosition=e.LowerLimitPosition;
			UpperLimitPosition=e.UpperLimitPosition;
			Mode=e.Mode;
			Select=e.Select;
			DigitalIO_Dir0=e.DigitalIO_Dir0;
			DigitalIO_Dir1=e.DigitalIO_Dir1;
			DigitalIO=e.DigitalIO;
            UpdateDigitalIO = e.UpdateDigitalIO;
            DirectionMode = e.DirectionMode;
            DirectionPol = e.DirectionPol;
            EnableDualTrigger = e.EnableDualTrigger;
            DualTriggerDelay1 = e.DualTriggerDelay1;
            DualTriggerDelay2 = e.DualTriggerDelay2;
            DualTriggerDelay3 = e.DualTriggerDelay3;
            DualTriggerDelay4 = e.DualTriggerDelay4;
        }	 
		public object Clone()
		{
			return new EncTrigger( this);
		}
		

	}
	#endregion


	#region TGC Setup
	[Serializable]
	public class TGC:ICloneable
	{
		public Int16[] GainProfile;
		public eTGCMode Mode;
		public Int32 GateStart;		
		public Int32 Holdoff;
		public Boolean ApplyFilter;
        	public Boolean TGCRelUnsynchronized;
        
        public TGC()
		{
			GainProfile=new Int16[0];
			Mode=eTGCMode.Absolute;
			GateStart=0;
			Holdoff=0;
			ApplyFilter=false;
			TGCRelUnsynchronized=false;
		}

		/// <summary>
		/// Copies GainProfile element by element into a new array, so the clone never shares the
		/// profile. A null profile in t would throw here.
		/// </summary>
		public TGC(TGC t)
		{
			GainProfile=new Int16[t.GainProfile.Length];
			for (int i=0;i<t.GainProfile.Length;i++)
			{
				GainProfile[i]=t.GainProfile[i];
			}
			Mode=t.Mode;
			GateStart=t.GateStart;
			Holdoff=t.Holdoff;
			ApplyFilter	=t.ApplyFilter;
			TGCRelUnsynchronized=t.TGCRelUnsynchronized;
		}

		public object Clone()
		{
			return new TGC(this);
		}

	}

	#endregion

	#region Peak detector setup
	[Serializable]
	public class GateSetup:ICloneable
	{
		public int  Offset;
		public int  Length;
		public Int16  Threshold;
		public byte Channel;
		public bool Absmode;
		public bool Enable;
		public string GateName;
		public string ParentGateName;



		public GateSetup()
		{
			Offset=0;
			Length=0;
			Threshold=0;
			Channel=0;
			Absmode=false;
			Enable=false;
			GateName="NUL";
			ParentGateName="NUL";
		}

		public GateSetup(GateSetup g)
		{
			Offset=g.Offset;
			Length=g.Length;
			Threshold=g.Threshold;
			Channel=g.Channel;
			Absmode=g.Absmode;
			Enable=g.Enable;
			GateName=g.GateName;
			ParentGateName=g.ParentGateName;
		}

		/// <summary>
		/// This is virtual, so a derived gate setup can return its own type from Clone.
		/// </summary>
		public virtual object Clone()
		{
			return new GateSetup( this);
		}


	}



	[Serializable]
	public class PeakDetectorSetup: ICloneable
	{
		public eReference Reference;
		public GateSetup[] Gates;
        /// <summary>
        /// Not set anywhere in this class. NumberOfEnabledGates recomputes its count on each
        /// access.
        /// </summary>
        public int cachedNumberOfEnabledGates;

		public PeakDetectorSetup()
		{
			Reference=eReference.Absolute;
			Gates=new GateSetup[0];
		}

		/// <summary>
		/// The entries stay null until the caller fills them. The copy constructor and
		/// NumberOfEnabledGates both allow null entries.
		/// </summary>
		public PeakDetectorSetup(Int32 NumGates)
		{						
			Reference=eReference.Absolute;
			Gates=new GateSetup[NumGates];
		}

		public PeakDetectorSetup(PeakDetectorSetup p)
		{				
			Reference=p.Reference;
			Gates=new GateSetup[p.Gates.Length];
			for (int i=0;i<p.Gates.Length;i++)
			{
				if (p.Gates[i]!=null)
					Gates[i]=new GateSetup(p.Gates[i]);
				else
					Gates[i]=null;
			}
		}

		/// <summary>
		/// Counts enabled gates from the start of the array and stops at the first disabled one,
		/// skipping null entries. For example, with enabled, null, enabled, disabled, enabled, the
		/// count is 2.
		/// </summary>
		public int NumberOfEnabledGates
		{
			get
			{
				int EnabledGates = 0;
				for (int i = 0; i < Gates.Length; i++)
				{
					if (Gates[i] != null)
						if (Gates[i].Enable)
						{ 
							EnabledGates++;
						}
						else
						{							
							break;
						}
				}

				return EnabledGates;
			}
		}
		/// <summary>
		/// Returns the endig of the last peakgates offset+length,  in SR samples
		/// </summary>
		public int EndingOffset
		{
			// Adds Offset+Length over the first NumberOfEnabledGates non-null entries, because each gate is
			// placed relative to the one before. For example, gates (10,20) and (5,15) give 50.
			get
			{
				int NumEnabled=NumberOfEnabledGates;
				int EndingGateOffset=0; //all are relative
				for (int i=0, n=0;i<Gates.Length && n<NumEnabled;i++)
				{
					if (Gates[i]==null)
						continue;
					EndingGateOffset+=Gates[i].Offset+Gates[i].Length;
					n++;
				}					
				return EndingGateOffset;
			}
		}

		public virtual object Clone()
		{
			return new PeakDetectorSetup( this);
		}

	}

	[Serializable]
	public class FollowerSetup:ICloneable
	{
		public int Offset;
		public int Length;
		public Int16 Threshold;
		public bool AbsValue;
		public bool PosThresCross;
		public byte Channel;
		/// <summary>
		/// The LG result parser reads Reference 0 on followers 2 and 4 as chaining to the previous
		/// follower. It then places them at that follower's position plus this follower's Offset.
		/// The default of 1 makes Offset stand alone.
		/// </summary>
		public byte Reference;
		public bool Enable;
		public string GateName;
		public string ParentName;

		public FollowerSetup()
		{
			Offset=0;
			Length=4;
			Threshold=0;
			AbsValue=false;
			PosThresCross=true;
			Channel=0;
			Reference=1;
			Enable=false;
			GateName="NUL";
			ParentName="NUL";
		}

		public FollowerSetup(FollowerSetup f)
		{
			Offset=f.Offset;
			Length=f.Length;
			Threshold=f.Threshold;
			AbsValue=f.AbsValue;
			PosThresCross=f.PosThresCross;
			Channel=f.Channel;
			Reference=f.Reference;
			Enable=f.Enable;
			GateName=f.GateName;
			ParentName=f.ParentName;
		}

		public object Clone()
		{
			return new FollowerSetup( this );
		}
	}

	#endregion
}
