/*
 * Holds encoder and trigger settings as public fields that default to zero, false and Quadrature
 * mode. Clone returns a new instance built by the copy constructor, which copies each field one by
 * one. Every field is a value type, so a copy shares no state with its source.
 */
using System;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for EncoderSetup.
	/// </summary>
	public class EncTrigger : System.ICloneable {

		#region Public Constants
		public enum eEncoderMode { Quadrature, StepDirection, CWCCW };
		#endregion

		#region Public Members
		public bool ClearCounters = false;
		public short Increment = 0;
		public int LowerLimitPosition = 0;
		public int UpperLimitPosition = 0;
		public byte DirectionControl = 0;
		public byte DirectionPol = 0;
		public eEncoderMode Mode = eEncoderMode.Quadrature;
		public byte Select = 0;
		public bool DigitalIO_Dir0 = false ;
		public bool DigitalIO_Dir1 = false;
		public short DigitalIO = 0;
		public bool EnableDualTrigger = false;
		public int DualTriggerDelay1, DualTriggerDelay2, DualTriggerDelay3, DualTriggerDelay4;
		#endregion
		
		#region Constructors
		public EncTrigger () {}
		/// <summary>
		/// A field added to the class must also be copied here, or Clone will hand back that field
		/// at its default value instead of the source's.
		/// </summary>
		public EncTrigger (EncTrigger e) {
			ClearCounters = e.ClearCounters;
			DirectionControl = e.DirectionControl;
			DirectionPol = e.DirectionPol;
			Increment = e.Increment;
			LowerLimitPosition = e.LowerLimitPosition;
			UpperLimitPosition = e.UpperLimitPosition;
			Mode = e.Mode;
			Select = e.Select;
			DigitalIO_Dir0 = e.DigitalIO_Dir0;
			DigitalIO_Dir1 = e.DigitalIO_Dir1;
			DigitalIO = e.DigitalIO;
			EnableDualTrigger = e.EnableDualTrigger;
			DualTriggerDelay1			= e.DualTriggerDelay1;
			DualTriggerDelay2			= e.DualTriggerDelay2;
			DualTriggerDelay3			= e.DualTriggerDelay3;
			DualTriggerDelay4			= e.DualTriggerDelay4;
		}
		#endregion

		#region Public Clone Method
		public Object Clone() { return new EncTrigger (this); }
		#endregion
	}
}
