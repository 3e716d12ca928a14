/*
 * Holds the settings for a four-channel board: the per-channel parameters, a clock source and
 * threshold trigger settings. The trigger settings pick a source and edge polarity and carry two
 * logic expressions, each with a mask and a polarity flag for channels A to D. Every nested type
 * has a copy constructor, and Clone calls it, so cloning an AcqParams_AL4108 shares no channel,
 * trigger or expression object with the source.
 */
using System;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// AutoDual exposes a class interface to COM clients, so adding or reordering public members
	/// changes what those clients see.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AcqParams_AL4108 : AcqParams
	{

		public enum eClockSource : int
		{
			// Internal Sample Clock 
			Internal_OutputOff = 0,
			Internal_OutputOn = 1,
			// External Sample Clock 
			ExternalClock = 2,
			// External Reference
			ExternalReference = 3,
		};

		/// <summary>
		/// Values 0 to 3 select a single channel, and 4 and 5 select one of the two logic
		/// expressions.
		/// </summary>
		public enum eThresholdTriggerSource : int
		{
			ChanA		= 0,
			ChanB		= 1,
			ChanC		= 2,
			ChanD		= 3,
			LogicExp1	= 4,
			LogicExp2	= 5,
		};

		public const int NumberChannels = 4;
		public eClockSource				ClockSource;
		public ThresholdTriggerSettings ThresholdTrigger;

		public AcqParams_AL4108() 
		{		
			ChanParams = new ChanParams_AL4108[NumberChannels];
			for (int ii = 0; ii < NumberChannels; ii++) 
			{
				ChanParams[ii] = new ChanParams_AL4108();
			}
		 
			// Created here so that it is never null after default construction. The copy
			// constructor reads ap.ThresholdTrigger without a null check.
			ThresholdTrigger = new ThresholdTriggerSettings();
		}

		public AcqParams_AL4108(AcqParams_AL4108 ap) : base(ap)
		{		
			// Unlike the AL212 copy, this copy takes no lock on the source.
			ChanParams = new ChanParams_AL4108[NumberChannels];
			for (int ii = 0; ii < NumberChannels; ii++) 
			{
				ChanParams[ii] = (ChanParams_AL4108)ap.ChanParams[ii].Clone();
			}
			ThresholdTrigger = (ThresholdTriggerSettings)ap.ThresholdTrigger.Clone();
			ClockSource = ap.ClockSource;
		}

		override public object Clone() 
		{
			return new AcqParams_AL4108(this);
		}

		public class ThresholdTriggerLogicExp : System.ICloneable
		{
			public Boolean Mask_A;
			public Boolean Pol_A;
			public Boolean Mask_B;
			public Boolean Pol_B;
			public Boolean Mask_C;
			public Boolean Pol_C;
			public Boolean Mask_D;
			public Boolean Pol_D;

			/// <summary>
			/// By default no channel is masked and every polarity is true.
			/// </summary>
			public ThresholdTriggerLogicExp() 
			{
				Mask_A	=	false;
				Pol_A	=	true;
				Mask_B	=	false;
				Pol_B	=	true;
				Mask_C	=	false;
				Pol_C	=	true;
				Mask_D	=	false;
				Pol_D	=	true;
			}
			
			public ThresholdTriggerLogicExp(ThresholdTriggerLogicExp le) 
			{
				Mask_A	=	le.Mask_A;
				Pol_A	=	le.Pol_A;
				Mask_B	=	le.Mask_B;
				Pol_B	=	le.Pol_B;
				Mask_C	=	le.Mask_C;
				Pol_C	=	le.Pol_C;
				Mask_D	=	le.Mask_D;
				Pol_D	=	le.Pol_D;
			}
			
			public Object Clone() 
			{
				return new ThresholdTriggerLogicExp(this); 
			}
		}

		public class ThresholdTriggerSettings : System.ICloneable
		{
			public eThresholdTriggerSource Source;
			public Boolean EdgePol;
			public Boolean LogicExp1Enable;
			public Boolean LogicExp2Enable;
			public ThresholdTriggerLogicExp LogicExp1;
			public ThresholdTriggerLogicExp LogicExp2;
			
			/// <summary>
			/// Both expressions are allocated even though they start disabled, so they can be
			/// copied without null checks.
			/// </summary>
			public ThresholdTriggerSettings() 
			{
				Source = eThresholdTriggerSource.ChanA;
				EdgePol = true;
				LogicExp1Enable =	false;
				LogicExp2Enable =	false;
				LogicExp1 = new ThresholdTriggerLogicExp();
				LogicExp2 = new ThresholdTriggerLogicExp();
			}

			public ThresholdTriggerSettings(ThresholdTriggerSettings s) 
			{
				Source = s.Source;
				EdgePol = s.EdgePol;
				LogicExp1Enable =	s.LogicExp1Enable;
				LogicExp2Enable =	s.LogicExp2Enable;
				// Fresh expression objects keep a clone's edits from reaching the source's
				// expressions.
				LogicExp1 = new ThresholdTriggerLogicExp(s.LogicExp1); 
				LogicExp2 = new ThresholdTriggerLogicExp(s.LogicExp2); 
			}

			public Object Clone() 
			{
				return new ThresholdTriggerSettings(this); 
			}
		}
	}
}
