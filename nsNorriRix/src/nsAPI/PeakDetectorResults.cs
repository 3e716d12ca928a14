/*
 * Holds one gate's peak-detection result: gate position and threshold, positive and negative peak
 * amplitudes and times, edge times with found flags, and raw integer counterparts. It also carries
 * follower state. The follower properties reduce this to a single crossing. A follower gate
 * reports its positive edge if one was found, otherwise its negative edge. A gate that is not a
 * follower always reports no crossing and a time of zero.
 */
namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Summary description for PeakDetectorResults.
	/// </summary>
	public class PeakDetectorResults
	{
		public string GateID;

		public Time AbsStart;
		public Time GateStart;
		public Time GateLen;
		public double GateThresh;		// dB, used only for informational purposes

		public short PosPeak;
		public Time PosPeakTime;					//Time from GateStart
		public Time PosEdgeTime;
		public bool NegPeakFound = false;

		public short NegPeak;
		public Time NegPeakTime;					//Time from GateStart
		public Time NegEdgeTime;
		public bool NegEdgeFound = false;
		public bool PosPeakFound = false;
		public bool PosEdgeFound = false;
		public int TFE;
		public int TRE;
		public int TNP;
		public int TPP;
	
		public short PPA;
		public short NPA;

		public int Thresh;
		public int Length;
		public int Start;

		public bool IsAFollower = false;
		public Time FollowerTime;

		public PeakDetectorResults()
		{
		}
		/// <summary>
		/// True only for a follower with at least one edge found. The peak flags play no part.
		/// </summary>
		public bool FollowerCrossingFound
		{
			get
			{
				if(IsAFollower)
				{
					return PosEdgeFound || NegEdgeFound;
				}
				else
				{
					return false;
				}

			}
		}
		/// <summary>
		/// Produces three lines joined by newlines: the gate, then the positive peak, then the
		/// negative peak. All times are shown in microseconds.
		/// </summary>
		public override string ToString()
		{
			return  "ID=" + GateID+ 
				" Start=" + AbsStart.us.ToString() +
				" Len=" + GateLen.us.ToString() +
				" Thresh=" + GateThresh.ToString() +
				"\nPPF=" + PosPeakFound.ToString() +
				" PP=" + PosPeak.ToString() +
				" TPP=" + PosPeakTime.us.ToString() +
				"\nNPF="+NegPeakFound.ToString() +
				" NP="+NegPeak.ToString() +
				" TNP="+NegPeakTime.us.ToString();
		}
		/// <summary>
		/// Returns the stored edge time unchanged, with the positive edge taking precedence when
		/// both were found.
		/// </summary>
		public nsAPI.Time FollowerCrossingTime
		{
			get
			{
				if(!IsAFollower)
				{
					return new Time(0);
				}
				else if(this.PosEdgeFound)
				{
					return this.PosEdgeTime;
				}
				else if(NegEdgeFound)
				{
					return this.NegEdgeTime;
				}
				else
				{
					return new Time(0);
				}
			}
		}
		/// <summary>
		/// Same choice of edge as FollowerCrossingTime, but GateStart is added. For example,
		/// PosEdgeTime 12 us with GateStart 30 us gives 42 us.
		/// </summary>
		public nsAPI.Time FollowerCrossingTime1
		{
			get
			{
				if(!IsAFollower)
				{
					return new Time(0);
				}
				else if(this.PosEdgeFound)
				{
					return new Time(PosEdgeTime.us+GateStart.us);
				}
				else if(NegEdgeFound)
				{
					return new Time(NegEdgeTime.us+GateStart.us);
				}
				else
				{
					return new Time(0);
				}
			}
		}
	}
}
