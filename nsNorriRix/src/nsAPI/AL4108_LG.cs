/*
 * Adapts the AL4108 API class to boards with linear-gate peak detectors. It builds the _LG
 * hardware, parameter and acquisition objects, and treats GateNode_LG gates as special. Each such
 * gate is placed in the first free linear-gate peak detector, and the hardware acquisition is
 * lengthened by the extra length held in the _LG parameters.
 */
using System;


namespace nsNorriRix.nsAPI
{
	public class AL4108_LG : AL4108
	{
		public AL4108_LG ( ) : this(0)
			{
			}
		public AL4108_LG(int boardnumber) : base(boardnumber)
			{
			}

		override protected void CreateObjects(int boardnumber)
		{
			board = new nsHardware.nsAL4108_LG.AL4108_LG(boardnumber);
			m_APHW = new nsHardware.AcqParams_AL4108_LG(board);
			m_AP = new AcqParams_AL4108_LG();
		}
		override protected bool IsSpecialGate(GateNode gate)
		{
			if( gate is GateNode_LG) return true;
			else return false;
		}

		override protected nsHardware.AcqParams_AL4108 BuildHWParam()
		{
			return new nsHardware.AcqParams_AL4108_LG(board);
		}

		override protected void SetupSpecialGate(nsHardware.AcqParams_AL4108 ap, GateNode gate, int offset)
		{
			// Both casts assume the caller passes the object from BuildHWParam and a gate that
			// IsSpecialGate accepted; any other type throws InvalidCastException.
			nsHardware.AcqParams_AL4108_LG ap_lg = (nsHardware.AcqParams_AL4108_LG)ap;
			GateNode_LG g = (GateNode_LG)gate;

			bool found = false;
			// The first detector whose linear gate is not enabled is claimed and enabled, so
			// repeated calls fill detectors in call order.
			for(int i=0;i<ap_lg.LG_Processing.LG_PeakDetector.Length;i++)
			{
				nsHardware.LG_GateSetup lgs = ap_lg.LG_Processing.LG_PeakDetector[i].LinearGate;
				if( !lgs.Enable)
				{
					lgs.Enable = true;
					lgs.GateName			= g.ID;
					lgs.Offset				= offset;
					// Converts the gate length to samples: 2 µs at 100 MHz gives 200.
					lgs.Length				= (int) ( g.Length.us * m_AP.SampleRate.MHz );
					// Scales the fractional threshold to a 16-bit value, so 0.5 becomes 16384.
					lgs.Threshold			= (short) ( g.Threshold * 32768 );
					lgs.increment			= g.increment;
					lgs.encoderLogic		= g.encoderLogic;
					lgs.Channel				= (byte) g.Channel;
					// Gates whose parent in master is "ABS" use the absolute reference; every
					// other gate uses FSF1.
					if( master.Parent(g.ID) == "ABS" )
						ap_lg.LG_Processing.LG_PeakDetector[i].Reference	= nsHardware.eReference.Absolute;
					else
						ap_lg.LG_Processing.LG_PeakDetector[i].Reference	= nsHardware.eReference.FSF1;
					found = true;
					break;
				}
			}
			if( !found )
			{
				// Reached only when every detector's linear gate is already enabled.
				throw new System.ApplicationException("Could not find an empty Linear Gate Peak Detector");
			}
		}

		override protected nsHardware.AcqParams_AL4108 AP_To_HW(AcqParams_AL4108 ap)
		{
			nsHardware.AcqParams_AL4108 ap_hw = base.AP_To_HW(ap);
			// The extra length is added after the base conversion, so a base length of 1024 plus
			// 256 extra gives 1280.
			ap_hw.AcqLength				= ap_hw.AcqLength + ((AcqParams_AL4108_LG)ap).ExtraAcquisitionLength;
			return ap_hw;
		}
	}
}
