/*
 * Measures peaks and threshold crossings in one waveform, gate by gate, over a tree of gates.
 * Setting WaveFormToProcess clears the shared results list and then walks the tree depth first.
 * The three-argument constructor walks the tree without clearing. Each child gate gets a reference
 * time from its parent's result and is measured by ProcessWF, which adds a PeakDetectorResults to
 * the list in every case except an empty ID or a gate wholly outside the waveform. An "ABS" parent
 * anchors its children to the waveform's own start time.
 */
using System.Collections;

namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// Base class for software peak detection over a tree of gates.
	/// </summary>
	public abstract class PeakDetectorBase
	{
		#region Generic

		protected PDWaveForm wf;
		protected GateNode gateTree;
		protected int maxValue;
		protected ArrayList results = new ArrayList();
		
		public PeakDetectorResults[] Results
		{
			get
			{
				return (PeakDetectorResults[])results.ToArray(typeof(PeakDetectorResults));
			}
		}

		public PDWaveForm WaveFormToProcess
		{
			set
			{
				wf=value;
				// GateTree must be set before a waveform is assigned. Clearing here means the list
				// holds only this waveform's gates.
				results.Clear();
				ProcessGates(gateTree);
			}
		}

		public GateNode GateTree
		{
			set
			{
				gateTree=value;
			}
			get
			{
				return gateTree;
			}
		}

		protected void ProcessGates(GateNode gn)
		{
			GateNode[] glist=gn.Children;
			int i;

			foreach(GateNode g in glist)
			{
				double refTime=g.Start.us;
				bool valid=false;

				if (gn.ID!="ABS")
				{
					for(i=0;i<results.Count;i++)
					{
						PeakDetectorResults res=(PeakDetectorResults)results[i];
						if (res.GateID==gn.ID)
						{
							if (gn.Children.Length>0)
							{
								// A parent follower with no crossing still shifts refTime, but it
								// marks the child invalid, so ProcessWF records the child without
								// scanning it.
								if (res.FollowerCrossingFound)
								{
									refTime+=res.FollowerTime.us;
									valid=true;
								}
								else
								{
									refTime+=res.FollowerTime.us;
									valid=false;
								}
							}
							else
							{
								refTime=res.AbsStart.us;
								valid=true;
							}

							break;
						}
					}
				}
				else
				{
					refTime+=gn.Start.us-wf.wfParams.WFStart.us;
					valid=true;
				}

				ProcessWF(g,refTime,valid);
				// The recursion has to come after ProcessWF, because this child's result must
				// already be in results before its own children search for it by GateID.
				ProcessGates(g);
			}
		}

		protected abstract void ProcessWF(GateNode gn, double refTime, bool valid);


		#endregion
	
		protected PeakDetectorBase()
		{
		}
	}

	public class PeakDetector8 : PeakDetectorBase
	{
		#region Constructors
		public PeakDetector8()
			
		{
			maxValue=128;
		}

		public PeakDetector8(GateNode gtree)
		{
			maxValue=128;
			gateTree=gtree;
		}

		public PeakDetector8(PDWaveForm wvfrm, GateNode gtree)
		{
			maxValue=128;
			gateTree=gtree;
			wf=wvfrm;

			ProcessGates(gateTree);
		} 
		#endregion

		protected override void ProcessWF(GateNode gn, double refTime, bool valid)
		{
			if (gn.ID=="")
				return;

			PeakDetectorResults r = new PeakDetectorResults();
			// Threshold is a fraction of full scale. For example, 0.5 gives 64 counts out of 128,
			// and Thresh becomes 64<<8 = 16384.
			int thresh=(int)(gn.Threshold*maxValue);
			double MSPS=wf.wfParams.sampRate.MHz;
			int start=(int)(MSPS*refTime);

			// Generic
			r.Start=start;
			r.AbsStart.us=gn.Start.us+wf.wfParams.WFStart.us;

			r.GateStart=gn.Start;
			r.GateLen=gn.Length;
			r.Length=(int)(gn.Length.us*MSPS);
			r.GateThresh=thresh;
			r.Thresh=thresh<<8;
			r.GateID=gn.ID;



			// Peak Detector Specific
			r.PosPeakFound=false;
			r.NegPeakFound=false;

			if (!valid)
			{
				if (gn.Children.Length>0)
					r.FollowerTime=new Time(refTime);
 
				results.Add(r);
				return;
			}

			double refAdjustTime = 0;
			int refAdjustIndex = 0;

			// A gate that starts before sample 0 is clipped. At 100 MHz, refTime -0.2 us gives
			// start -20, so scanning begins at sample 0 and a 1 us gate shrinks to 80 samples.
			// Reported times and indices are shifted back so that they count from the true gate
			// start.
			if (start<0)
			{
				refAdjustTime = start/MSPS;
				refAdjustIndex = start;
				start=0;
			}
			
			double stop=gn.Length.us+refAdjustTime;

			int gatelen=(int)(MSPS*stop);

			if (start+gatelen>wf.Length)
				gatelen = wf.Length-start;

			bool bPastLeft=false;
			
			if (start>wf.Length)
				bPastLeft = true;
			if (start+gatelen<0)
				bPastLeft = true;
			
			// A gate lying wholly outside the waveform adds no result.
			if (bPastLeft)
				return;

			r.PosPeak = -32768 ;
			r.NegPeak = 32767;
			
			for(int idx=start;idx<start+gatelen;idx++)
			{
				short data = wf[idx];
				
				// Strict comparisons keep the earliest of several equal peaks. PosPeak keeps its
				// -32768 start value when no sample passes the threshold.
				if (data > r.PosPeak)
				{
					if (data > thresh)
					{
						r.PosPeak = data;
						r.PosPeakFound = true;
						// Shifts the 8-bit sample into the high byte and sets the low byte to
						// 0x80.
						r.PPA = (short)(data<<8);
						r.PPA += 0x80;
					
						r.PosPeakTime.us = ((idx-start)/MSPS)-refAdjustTime;
						r.TPP = idx-start-refAdjustIndex;
					
					}
				}
				
				if (data < r.NegPeak)
				{
					if (data < -thresh)
					{
						r.NegPeak = data;
						r.NPA = (short)(data<<8);
						r.NPA += 0x80;
					
						r.NegPeakFound = true;
						r.NegPeakTime.us = ((idx-start)/MSPS)-refAdjustTime;
						r.TNP = idx-start-refAdjustIndex;
					}
				}
				
				if(!r.PosEdgeFound)
				{
					if(data > thresh)
					{
						// An edge needs the previous sample to be inside the gate, so edges are
						// found from the second scanned sample onward.
						if(idx>start)
						{
							if(wf[idx-1]<=thresh)
							{
								r.PosEdgeFound=true;
								r.PosEdgeTime.us = ((idx-start)/MSPS)-refAdjustTime;
								r.TRE = idx-start-refAdjustIndex;
							}
						}
					}
				}
				
				if(!r.NegEdgeFound)
				{   
					if (data < thresh)
					{
						if(idx>start)
						{
							if (wf[idx-1]>=thresh)
							{
								r.NegEdgeFound=true;
								r.NegEdgeTime.us = ((idx-start)/MSPS)-refAdjustTime;
								r.TFE = idx-start-refAdjustIndex;
							}
						}
					}
				}
			}

			// A follower keeps only the edge its Mode selects. If no edge survives, FollowerTime
			// falls back to the gate start; for example, start 250 at 100 MHz gives 2.5 us.
			if (gn.Children.Length>0)
			{
				r.IsAFollower=true;
				if ( gn.Mode == eEdgeMode.Rising)
				{
					r.NegEdgeFound = false;
					r.FollowerTime = new Time(r.PosEdgeTime.us+refTime);

				}
				else
				{
					r.PosEdgeFound = false;
					r.FollowerTime = new Time(r.NegEdgeTime.us+refTime);
				}

				if (!r.NegEdgeFound && !r.PosEdgeFound)
				{
					r.FollowerTime.us = (start/MSPS)+refAdjustTime;
				}
			}
			else
			{                    
				r.IsAFollower=false;
			}

			results.Add(r);
		}

	}
}
