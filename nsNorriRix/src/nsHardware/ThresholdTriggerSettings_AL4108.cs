/*
 * Trigger configuration objects: a logic expression with a mask and polarity flag for each of four
 * inputs A to D, and settings that pick a source, an edge polarity and two such expressions, each
 * with its own enable. Both classes are serializable and copy through copy constructors that Clone
 * wraps. The settings copy builds new expression objects rather than sharing them, so editing a
 * clone leaves the source untouched.
 */
using System;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Summary description for ThresholdTriggerSettings_AL4108.
	/// </summary>
	[Serializable()]
	public class ThresholdTriggerLogicExp_AL4108 : ICloneable
	{
		public bool Mask_A;
		public bool Pol_A;
		public bool Mask_B;
		public bool Pol_B;
		public bool Mask_C;
		public bool Pol_C;
		public bool Mask_D;
		public bool Pol_D;

		//Constructors
		public ThresholdTriggerLogicExp_AL4108()
		{
			// Defaults: every input unmasked with polarity true.
			Mask_A = false;
			Pol_A = true;
			Mask_B = false;
			Pol_B = true;
			Mask_C = false;
			Pol_C = true;
			Mask_D = false;
			Pol_D = true;
			}//	ThresholdTriggerLogicExp_AL4108

		public ThresholdTriggerLogicExp_AL4108(ThresholdTriggerLogicExp_AL4108 le)
		{
			this.Mask_A = le.Mask_A;
			this.Pol_A = le.Pol_A;
			this.Mask_B = le.Mask_B;
			this.Pol_B = le.Pol_B;
			this.Mask_C = le.Mask_C;
			this.Pol_C = le.Pol_C;
			this.Mask_D = le.Mask_D;
			this.Pol_D = le.Pol_D;
		}//	ThresholdTriggerLogicExp_AL4108

		public object Clone()
		{
			return new ThresholdTriggerLogicExp_AL4108(this);
		}
	}//	ThresholdTriggerLogicExp_AL4108

	[Serializable()]
	public class ThresholdTriggerSettings_AL4108 : ICloneable
	{
		public eThresholdTriggerSource_AL4108 Source;
		public bool EdgePol;
		public bool LogicExp1Enable;
		public bool LogicExp2Enable;
		public ThresholdTriggerLogicExp_AL4108 LogicExp1;
		public ThresholdTriggerLogicExp_AL4108 LogicExp2;

		//Constructors
		public ThresholdTriggerSettings_AL4108()
		{
			// Defaults to ChanA, EdgePol true, and both expressions present but disabled.
			Source = eThresholdTriggerSource_AL4108.ChanA;
			EdgePol = true;
			LogicExp1Enable = false;
			LogicExp2Enable = false;
			LogicExp1 = new ThresholdTriggerLogicExp_AL4108();
			LogicExp2 = new ThresholdTriggerLogicExp_AL4108();
		}//	ThresholdTriggerSettings_AL4108
		
		public ThresholdTriggerSettings_AL4108(ThresholdTriggerSettings_AL4108 s)
		{
			this.Source = s.Source;
			this.EdgePol = s.EdgePol;
			this.LogicExp1Enable = s.LogicExp1Enable;
			this.LogicExp2Enable = s.LogicExp2Enable;
			// A null LogicExp1 or LogicExp2 in the source makes the copy constructor throw
			// NullReferenceException.
			this.LogicExp1 = new ThresholdTriggerLogicExp_AL4108(s.LogicExp1);
			this.LogicExp2 = new ThresholdTriggerLogicExp_AL4108(s.LogicExp2);
		}//	ThresholdTriggerSettings_AL4108

		public object Clone()
		{
			return new ThresholdTriggerSettings_AL4108(this);
		}
	}//	ThresholdTriggerSettings_AL4108
}//	nsNorriRix.nsHardware
