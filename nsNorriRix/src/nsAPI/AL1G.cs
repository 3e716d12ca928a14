/*
 * Wraps the hardware AL1G board. It converts API acquisition parameters (gate tree, sample rate,
 * trigger, encoder and channel settings) into hardware parameters, then maps the gate tree onto
 * hardware followers and peak detectors. It runs blocking collections, or a started collection
 * read in free-running batches. Hardware results are turned into AcqResult objects whose gate
 * times are measured from time zero. When averaging is requested, results are averaged and
 * peak-detected in software. The state set up by CollectAcquisition or StartCollection (m_AP,
 * m_APHW, master, SWGateTree) is what later result conversion and free-running reads depend on.
 */
using System;
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsAPI
{
	public class AL1G : IALAPI
	{
		#region local vars
		/// <summary>
		/// GetSampRate divides this by divisor+1: divisor 3 gives 250.
		/// </summary>
		protected const int BaseRate = 1000;	 // MHz
		public nsHardware.nsAL1G.AL1G board;
		protected nsHardware.AcqParams_AL1G m_APHW;
		protected AcqParams_AL1G m_AP;
        /// <summary>
        /// The tree is captured at collection start and used for software peak detection of
        /// averaged results.
        /// </summary>
        protected GateNode SWGateTree;

        private delegate nsHardware.Result CollectDataDelegate(nsHardware.AcqParams_AL1G ap);

		public AL1G() : this(0)
		{
		}

		#region GateTreeStuff
		/// <summary>
		/// Set to m_AP's tree in SetupPeakDetectors. AcqResultFromHW indexes its followers
		/// alongside the hardware followers, so it must describe the same parameters the results
		/// came from.
		/// </summary>
		protected GateNode master				= new GateNode();

		protected bool mFollowerEdgeRising		= false;
		/// <summary>
		/// Set to 0 or 2 by SetParamsFromGateTree, depending on whether the acquisition was started
		/// 2 samples before the gates.
		/// </summary>
		protected int SampleOffset				= 0;
        /// <summary>
        /// Set while a collection runs. CollectAcquisition refuses to start while it is set;
        /// StopCollection and the error paths clear it.
        /// </summary>
        protected bool Collecting               = false;
		#endregion local vars

		#endregion
		#region Startup/Diagnostics

		public AL1G(int boardnumber)
		{
			CreateObjects(boardnumber);
		}

		/// <summary>
		/// Called from the constructor, so an override runs before the derived constructor's body.
		/// </summary>
		protected virtual void CreateObjects(int boardnumber)
		{
			board = new nsNorriRix.nsHardware.nsAL1G.AL1G(boardnumber);
			m_APHW = new nsHardware.AcqParams_AL1G(board);
			m_AP = new AcqParams_AL1G();
		}

		public string BoardType
		{ 
			get { return board.BoardType; }
		}

		public int SerialNumber
		{
			get { return board.SerialNumber; }
		}

		public int FPGAVersion
		{
			get { return board.FPGAVersion;	}
		}

		public int OEMNumber
		{
			get { return board.OEMNumber; }
		}

		public int subVendorID
		{
			get { return board.subVendorID; }
		}

		public int subSystemID
		{
			get { return board.subSystemID; }
		}

		public string Diagnostics
		{
			get 
			{ 
				// The text after the first comma of V.FullName() is appended, so a name without a
				// comma would throw IndexOutOfRangeException.
				string retStr = BoardType + " API Diagnostics\n";
				retStr += "------------------\n";

				Version V = new Version();
				string VersionString = V.FullName();
				string[] parsedString = VersionString.Split(new char[]{','},4);
				retStr += "ALN_API" + parsedString[1] + "\n\n"; 
				retStr += board.Diagnostics;
				return retStr;
			}
		}

		public string DiagnosticsBurnin
		{
			get { return board.DiagnosticsBurnIn; }
		}

		public string DumpFPGARegs
		{
			get { return board.DumpFPGARegs(); }
		}

        public Capabilities GetCapabilities
        {
            // A new Capabilities object is built on every read.
            get { return MakeCaps();  }
        }

		public virtual int BitsPerSample
		{
			get { return 8; }
		}

		#endregion
		#region Params conversion code

		protected int GetSampRateDivisor(double sr)
		{
			// The result is truncated to an int: 250 gives 3 and 1000 gives 0. Rates above 1000
			// give values between -1 and 0, which truncate to 0, and GetInterpolationRate covers
			// them.
			return (int)(1000.0/((double)sr) - 1);
		}

		protected int GetInterpolationRate(double sr)
		{
			// Rates above 1000 give an integer factor: 4000 gives 4 and 2000 gives 2. All others
			// give 1.
			int rate = 1;
			if(sr>1000)
			{
				rate = (int)((double)sr/1000.0);
			}
			return rate;
		}

		protected double GetSampRate(int d)
		{
			return (double)BaseRate / (d+1);
		}

        
		protected virtual Capabilities MakeCaps()
		{
			Capabilities retVal = new Capabilities();

			// 258 entries: 4000 and 2000, then 1000/(i+1) for i from 0 to 255, which is 1000, 500,
			// 333.3 and so on down to about 3.906.
			retVal.SampleRates = new Frequency[258];
			retVal.SampleRates[0] = new Frequency(4000.0);
			retVal.SampleRates[1] = new Frequency(2000.0);
			for(int i=0; i<256; i++)
			{
				retVal.SampleRates[i + 2] = new Frequency(1000.0/((double)i+1.0));
			}

			string[] tempVal;
			GateCapabilities fa;
			GateCapabilities fb;
			GateCapabilities data;
			GateCapabilities[] gcs;
			// FA may reference ABS, FB may reference ABS or FA, and DAT may reference any of the
			// three. The second argument (2, 2, 200) is passed as written.
			tempVal = new string[]{"ABS"};
			fa = new GateCapabilities("FA", 2, tempVal);
			tempVal = new string[] {"ABS", "FA"};
			fb = new GateCapabilities("FB", 2, tempVal);
			tempVal =  new string[] {"ABS", "FA", "FB"};
			data = new GateCapabilities("DAT", 200, tempVal);
			gcs = new GateCapabilities[] {fa, fb, data};

			// One channel with a single mode named "Direct", without TGC and without AC coupling.
			retVal.Channels = new ChanCaps[1];
			retVal.Channels[0] = new ChanCaps();
			retVal.Channels[0].Mode = new ChanModes[1];
			retVal.Channels[0].Mode[0] = new ChanModes();
			retVal.Channels[0].Mode[0].Name = "Direct";
			retVal.Channels[0].Mode[0].TGC = false;
            retVal.Channels[0].Mode[0].ACCoupled = false;
			retVal.Channels[0].GateCaps = gcs;

			return retVal;
		}


        public int EncData
        {
            get
            {
                return board.hardware.FPGA.ENCDATA;
            }
        }



        #endregion
		#region AcqMethods

		/// <summary>
		/// Virtual so a subclass can supply a derived hardware parameter type.
		/// </summary>
		protected virtual nsHardware.AcqParams_AL1G BuildHWParam()
		{
			return new nsHardware.AcqParams_AL1G(board);
		}
		
		protected virtual nsHardware.AcqParams_AL1G AP_To_HW(AcqParams_AL1G ap)
		{
			nsHardware.AcqParams_AL1G ahw = BuildHWParam();
			// The acquisition window comes from the gate tree first; the other settings follow and
			// do not depend on it.
			SetParamsFromGateTree(ahw, ap);

			ahw.Processing.Enable = true;
			ahw.BNCThreshold = board.CalcBNCTriggerRange((int)ap.BNCThreshold.mV);
			ahw.SampleRateDivisor =  GetSampRateDivisor(ap.SampleRate.MHz);
			ahw.InterpolationFactor = GetInterpolationRate(ap.SampleRate.MHz);
			ahw.TriggerPol = ap.TriggerPol;

			ahw.TriggerMode = (eTriggerMode)ap.TriggerMode;
			ahw.EncTrigger.Mode = (eEncoderMode)ap.EncTrigger.Mode;
			ahw.AdvancedTriggerValue = ap.AdvancedTriggerValue;
			ahw.EncTrigger.DigitalIO = ap.EncTrigger.DigitalIO;
			ahw.EncTrigger.DigitalIO_Dir0 = ap.EncTrigger.DigitalIO_Dir0;
			ahw.EncTrigger.DigitalIO_Dir1 = ap.EncTrigger.DigitalIO_Dir1;
            ahw.EncTrigger.UpdateDigitalIO = _UpdateDigitalIO;
			ahw.EncTrigger.Increment = ap.EncTrigger.Increment;
			ahw.EncTrigger.LowerLimitPosition = ap.EncTrigger.LowerLimitPosition;
			ahw.EncTrigger.Select = ap.EncTrigger.Select;
			ahw.EncTrigger.UpperLimitPosition = ap.EncTrigger.UpperLimitPosition;
			ahw.EncTrigger.ClearCounters = ap.EncTrigger.ClearCounters;
			ahw.MultiTriggerCount = ap.MultiTriggerCount;
			// The holdoff in microseconds is multiplied by 62.5 and truncated: 10 us gives 625.
			ahw.MultiTriggerHoldoff = (int)(ap.MultiTriggerHoldoff.us*62.5);

			// setup all the channels
			for(int i=0; i < ap.ChanParams.Length; i++)
			{
				ChanParams_AL1G c = (ChanParams_AL1G)ap.ChanParams[i];
				switch((int)c.InputRange.mV)
				{
					case 1000:
						ahw.InputRange = eInputRange_AL1G.IR_1000;
						break;
					case 500:
						ahw.InputRange = eInputRange_AL1G.IR_500;
						break;
					case 250:
						ahw.InputRange = eInputRange_AL1G.IR_250;
						break;
					case 125:
						ahw.InputRange = eInputRange_AL1G.IR_125;
						break;
				}
				ahw.ADOffset = c.ADOffset;
				ahw.SignalThreshold = board.CalcThresholdTriggerRange((int)c.SignalThreshold.mV, c.InputRange.mV);
			}

			return ahw;
		}

        protected virtual void SetParamsFromGateTree(nsHardware.AcqParams_AL1G apHW, AcqParams_AL1G ap)
		{
			// Finds the span covered by the gates and the waveform in microseconds, converts both
			// to samples, then sets the hardware start, length and waveform offsets. The times are
			// also written back into m_AP.
			double GateStart = Double.MaxValue;
			double GateEnd = 0.0;
			double wfs = ap.GateTree.Start.us;
			double wfl = ap.GateTree.Length.us;

            double GtStart, GtEnd;
            GateNode g;
			try
			{
				GtStart = 0.0;
				GtEnd = 0.0;
				g = ap.GateTree;
				// A tree with children uses its whole extent; a lone root uses its own start and
				// length. If reading the tree throws, the exception is swallowed and the starting
				// values remain.
				if(g.Children.Length > 0)
				{
					GtStart = g.TreeStart.us;
					GtEnd = g.TreeEnd.us;
				}
				else
				{
					GtStart = g.Start.us;
					GtEnd = g.Start.us + g.Length.us;
				}
				if(GtEnd > GateEnd) GateEnd = GtEnd;
				if(GtStart < GateStart) GateStart = GtStart;
			}
			catch{}
			// The end must lie after the start; an empty span is widened to 1 us.
			if(GateEnd <= GateStart) GateEnd = GateStart+1;

			// Microseconds times MHz gives samples: 2 us at 250 MHz is 500.
			int nGateStart = (int)(GateStart * ap.SampleRate.MHz);
			int nGateEnd = (int)(GateEnd * ap.SampleRate.MHz);

			int nWfstart = (int)(wfs * ap.SampleRate.MHz);
			int nWfend = nWfstart + (int)(wfl * ap.SampleRate.MHz);
			// When averaging, the waveform window is widened to cover the gates as well, since the
			// gates are then evaluated in software on the waveform.
			if(ap.NumberOfResultsToAverage > 0)
			{
				// take the larger of the gatenode and waveform
				nWfstart = Math.Min(nGateStart, nWfstart);
				nWfend = Math.Max(nGateEnd, nWfend);
			}

		
			// If the waveform starts at least 2 samples before the gates, the acquisition starts
			// at the waveform with offset 0. Otherwise it starts 2 samples before the gates. With
			// gates at 100 and waveform at 100, AcqStart is 98, WaveformStart is 2 and
			// SampleOffset is 2. With the waveform at 50, AcqStart is 50 and WaveformStart is 0.
			if((nGateStart - nWfstart) >= 2)
			{
				apHW.AcqStart = nWfstart;
				apHW.WaveformStart = 0;
				m_AP.AcqStart = new Time((double)(apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart = m_AP.AcqStart;
				m_AP.WaveformStart_Samples = apHW.AcqStart;
				SampleOffset = 0;
			}
			else
			{
				apHW.AcqStart = nGateStart;
				apHW.WaveformStart = nWfstart - nGateStart;
				apHW.AcqStart -= 2;
				apHW.WaveformStart += 2;
				m_AP.AcqStart = new Time((double)(apHW.AcqStart/ap.SampleRate.MHz));
				m_AP.WaveformStart = new Time(((double)apHW.AcqStart + (double)apHW.WaveformStart)/ap.SampleRate.MHz);
				m_AP.WaveformStart_Samples = apHW.AcqStart + apHW.WaveformStart;
				SampleOffset = 2;
			}
			m_AP.AcqStart_Samples = apHW.AcqStart;


			// The length reaches whichever of the two ends comes later, plus 2 samples. With
			// AcqStart 98, gate end 600 and waveform end 400, the length is 502 + 2 = 504.
			if(nGateEnd > nWfend)
			{
				apHW.AcqLength =  nGateEnd - apHW.AcqStart; 
			}
			else
			{
				apHW.AcqLength = nWfend - apHW.AcqStart;
			}
			apHW.AcqLength += 2;

			if(apHW.WaveformStart < 0)
				apHW.WaveformStart = 0;
				
			// With averaging, the waveform spans the whole acquisition without the 2 added
			// samples; otherwise it has the requested length.
			if(ap.NumberOfResultsToAverage > 0)
				apHW.WaveformLength = apHW.AcqLength - 2;
			else
				apHW.WaveformLength = (int)(wfl * ap.SampleRate.MHz);
		}

		// loops thru and gets first peak detector with matching reference, and that hasn't been used
		private nsHardware.PeakDetectorSetup GetAvailablePeakDetector(ref int start, byte reference) 
		{

			// The reference byte maps 0 to Absolute, 1–4 to FSF1–FSF4, and any other value to
			// Absolute. An empty detector is taken at once with that reference. A used detector
			// with the same reference is taken only if the new start lies more than 2 samples past
			// its EndingOffset and it still has a free gate slot. Then start is rebased on that
			// end: EndingOffset 100 and start 150 give 50. Throws exAPI when no detector fits.
			nsHardware.PeakDetectorSetup pds;
			int i;
			int numGates = 0;

			for(i=0; i < m_APHW.Processing.PeakDetectors.Length; i++)
			{
				pds = m_APHW.Processing.PeakDetectors[i];
				numGates = pds.NumberOfEnabledGates;

				nsHardware.eReference r;
				switch(reference)
				{
					case 0:
						r = eReference.Absolute;
						break;
					case 1:
						r = eReference.FSF1;
						break;
					case 2:
						r = eReference.FSF2;						 
						break;
					case 3:
						r = eReference.FSF3;
						break;
					case 4:
						r = eReference.FSF4;
						break;
					default:
						r = eReference.Absolute;
						break;
				
				}
						
				if(numGates == 0)
				{
					pds.Reference = r;
					return pds;
				}
				if(pds.Reference == r) 
				{
					if((pds.EndingOffset+2) < start)
					{
						if(numGates < pds.Gates.Length)
						{
							start -= pds.EndingOffset;
							return pds;
						}
					}
				}
						
			}
			throw new exAPI("Can't set up peak detectors");
		}

		/// <summary>
		/// Subclasses return true for gates that bypass the peak detectors; those are passed to
		/// SetupSpecialGate with their sample offset.
		/// </summary>
		protected virtual bool IsSpecialGate(GateNode gate)
		{
			return false;	
			//  This gate needs no special handling.
		}

		protected virtual void SetupSpecialGate(nsHardware.AcqParams_AL1G ap, GateNode gate, int offset)
		{
			// no code for 1G sys
		}

		private void SetupPeakDetectors()
		{
			string nullString = "";
			int delta;

			// Reads m_AP and m_APHW, so AP_To_HW must have run for the same parameters first.
			master = m_AP.GateTree;

			// Shifts root-relative gate offsets to offsets from the acquisition start. A root at
			// 0.4 us at 250 MHz is sample 100; with AcqStart 98 the delta is 2.
			int GateDelta = (int)(master.Start.us * m_AP.SampleRate.MHz - m_APHW.AcqStart);
			
			GateNode[] followers = master.Followers;
			// Hardware followers are filled in the order of the tree's followers, and any left
			// over are disabled. A follower whose parent is ABS gets reference 1 plus GateDelta;
			// any other gets reference 0 and no shift. An exception while filling one is
			// swallowed, leaving that follower partly set.
			for(int i=0; i < m_APHW.Processing.Followers.Length; i++)
			{
				nsHardware.FollowerSetup follower = m_APHW.Processing.Followers[i];
				if(i < followers.Length) 
				{
					GateNode gate = followers[i];
					try 
					{
						string gateName = master.Parent(followers[i].ID);
						if(gateName == "ABS")
						{
							delta = GateDelta;
							follower.Reference = 1;
						}
						else	// this condition is an error, but we assign a value anyway
						{
							delta = 0;
							follower.Reference = 0;
						}
						follower.Offset = (int)(gate.Start.us * m_AP.SampleRate.MHz) + delta;
						follower.Length = (int)(gate.Length.us * m_AP.SampleRate.MHz);
						// A threshold fraction is scaled by 32768: 0.25 becomes 8192.
						follower.Threshold = (short)(gate.Threshold * 32768);
						follower.Channel = (byte)gate.Channel;
						follower.AbsValue = gate.RectifyPeakData;
						follower.Enable = true;
						follower.PosThresCross = gate.Mode == eEdgeMode.Rising ? true : false;
						follower.GateName = followers[i].ID;
						follower.ParentName = gateName;
					}
					catch{}
				}
				else
				{
					follower.Enable = false;
				}
			}
			m_APHW.Processing.PeakDetectors.Initialize();

			nsHardware.PeakDetectorSetup pdhw;
			int negoffset = 0;
			// Finds the most negative leaf start under any follower. Then 2 minus that becomes the
			// NegativeOffsetDelay added to every gate start, so a leaf at -10 samples gives 12 and
			// no negative leaf gives 2.
			for(int i = 0; i < followers.Length; i++) 
			{
				string gateName = followers[i].ID;
				GateNode[] leafnodes = master.Gate(gateName).Children;
				for(int j = 0; j < leafnodes.Length; j++) 
				{
					if(leafnodes[j].Children.Length == 0)	// Check if they are a leaf node (normal gate).
					{
						int newOffs = (int)(leafnodes[j].Start.us * m_AP.SampleRate.MHz);
						if(newOffs < negoffset)
							negoffset = newOffs;
					}
				}
			}
			negoffset = 2 - negoffset;

				m_APHW.Processing.NegativeOffsetDelay = (short)(negoffset);

			int start;
			try
			{
				// Leaf children of the root get absolute-referenced detector slots at their start
				// plus GateDelta plus negoffset. Non-leaf children are handled in the follower
				// loop below. Any failure becomes exAPI naming the last leaf reached.
				GateNode[] childGates = master.Children;
				
				for(int i = 0; i < childGates.Length; i++)
				{
					if (IsSpecialGate(childGates[i]) == false)
					{
						if(childGates[i].Children.Length == 0)
						{
							nullString = childGates[i].ID;
							start = (int)(childGates[i].Start.us * m_AP.SampleRate.MHz) + GateDelta + negoffset;
							pdhw = GetAvailablePeakDetector(ref start, 0);
						
							// The free slot is the detector's current count of enabled gates; a
							// slot object is created only if it is empty.
							int j = pdhw.NumberOfEnabledGates;

							if(pdhw.Gates[j] == null)
							{
								pdhw.Gates[j] = new nsHardware.GateSetup();
							}
							pdhw.Gates[j].Offset = start;
							pdhw.Gates[j].Length = (int)(childGates[i].Length.us * m_AP.SampleRate.MHz);
							pdhw.Gates[j].Threshold = (short)(childGates[i].Threshold * 32768);
							pdhw.Gates[j].GateName = childGates[i].ID;
							pdhw.Gates[j].ParentGateName = "ABS";
							pdhw.Gates[j].Channel = (byte)childGates[i].Channel;
							pdhw.Gates[j].Enable = true;
							pdhw.Gates[j].Absmode = childGates[i].RectifyPeakData;
						}
					}
					else // Could be CIVA, TOFD, etc
					{
						start = (int)(childGates[i].Start.us * m_AP.SampleRate.MHz) + GateDelta + negoffset;
						SetupSpecialGate(m_APHW,childGates[i],start);
					} 

				}
			}
			catch
			{
				throw new exAPI("Can't find a peak detector to run gate " + nullString);
			}
			// Follower i's leaf gates request reference i+1, which maps to FSF(i+1), so only the
			// first four followers get their own FSF reference. Their starts leave out GateDelta
			// because they are measured from the follower; special gates here still add it.
			for(int i = 0; i < followers.Length; i++) 
			{
				string gateName = followers[i].ID;
				GateNode[] topGate = master.Gate(gateName).Children;
				try 
				{
					if(topGate.Length > 0) 
					{
                        for (int j = 0; j < topGate.Length; j++)
                        {
                            if (IsSpecialGate(topGate[j]) == false)
                            {
                                if (topGate[j].Children.Length == 0) // Check if they are a leaf node (normal gate).
                                {
                                    nullString = topGate[j].ID;
                                    start = (int)(topGate[j].Start.us * m_AP.SampleRate.MHz) + negoffset;
                                    pdhw = GetAvailablePeakDetector(ref start, (byte)(i + 1));

                                    int l = pdhw.NumberOfEnabledGates;

                                    if (pdhw.Gates[l] == null)
                                    {
                                        pdhw.Gates[l] = new nsHardware.GateSetup();
                                    }
                                    pdhw.Gates[l].Offset = start;
                                    pdhw.Gates[l].Length = (int)(topGate[j].Length.us * m_AP.SampleRate.MHz);
                                    pdhw.Gates[l].Threshold = (short)(topGate[j].Threshold * 32768);
                                    pdhw.Gates[l].GateName = topGate[j].ID;
                                    pdhw.Gates[l].ParentGateName = gateName;
                                    pdhw.Gates[l].Channel = (byte)topGate[j].Channel;
                                    pdhw.Gates[l].Enable = true;
                                    pdhw.Gates[l].Absmode = topGate[j].RectifyPeakData;
                                }
                            }
                            else // Could be CIVA, TOFD, etc
                            {
                                start = (int)(topGate[j].Start.us * m_AP.SampleRate.MHz) + GateDelta + negoffset;
                                SetupSpecialGate(m_APHW,topGate[j],start);
                            } 
                        }
					}
				}
				catch
				{
					throw new exAPI("Can't find a peak detector to run gate " + nullString);
				}
			}
			// Run last so the acquisition length covers every gate just assigned.
			ValidatePeakDetectors(m_APHW);
		}

		private void ValidatePeakDetectors(nsHardware.AcqParams_AL1G ap)
		{
			// Each enabled gate's end is its offset plus length. An FSF-referenced gate also adds
			// its follower's offset and length. AcqLength is raised to the largest end: a gate
			// 50+100 on an FSF1 follower at 200+300 needs 650, so 504 becomes 650. It is never
			// lowered.
			nsHardware.PeakDetectorSetup[] pdar = ap.Processing.PeakDetectors;
			nsHardware.FollowerSetup[] fsar = ap.Processing.Followers;
			int test = 0;
			for(int i=0; i<pdar.Length; i++)
			{
				int fsfNum = -1;
				switch(pdar[i].Reference)
				{
					case nsHardware.eReference.FSF1:
						fsfNum = 0;
						break;
					case nsHardware.eReference.FSF2:
						fsfNum = 1;
						break;
					case nsHardware.eReference.FSF3:
						fsfNum = 2;
						break;
					case nsHardware.eReference.FSF4:
						fsfNum = 3;
						break;
				}
				
				// we need to check all enabled gates in each PD that is used
				for(int j=0; j<pdar[i].NumberOfEnabledGates; j++)
				{
					int tempcheck = pdar[i].Gates[j].Length + pdar[i].Gates[j].Offset;
					if(fsfNum >=0)
						tempcheck += fsar[fsfNum].Offset + fsar[fsfNum].Length;
					if(tempcheck > test)
						test = tempcheck;
				}
			}

			if(test > ap.AcqLength)
				ap.AcqLength = test;
		}


		// Start a multishot run
		public void EncTrigMultiShotStart()
		{
			board.EncTriggerScanLineStart();
		}

		/// <summary>
		/// The hardware acquisition length after ValidatePeakDetectors may have raised it.
		/// </summary>
		public int FullWFDownloadLength
		{
			get
			{
				return m_APHW.AcqLength;
			}
		}

		public  bool RisingEdgeMode
		{
			set { mFollowerEdgeRising = value; }
			get { return mFollowerEdgeRising; }
		}

		public uint TriggerCount
		{
			get { return board.GetTriggerCount(); }
		}

		/// <summary>
		/// Virtual so a subclass can return a derived result type.
		/// </summary>
		protected virtual AcqResult BuildAcqResult(nsHardware.Result rHW, AcqParams_AL1G ap)
		{
			return new AcqResult(ap);
		}

		protected virtual AcqResult AcqResultFromHW(nsHardware.Result rHW)
		{
			AcqResult retVal = BuildAcqResult(rHW, m_AP);
			nsHardware.AcqParams apHW =(nsHardware.AcqParams)rHW.ap;
			retVal.Status = rHW.Status;
			retVal.Waveforms = new nsHardware.Waveform[rHW.Waveforms.Length];

			// copy in waveforms
			for(int w=0; w < rHW.Waveforms.Length; w++)
			{
				retVal.Waveforms[w] = rHW.Waveforms[w];
				retVal.Waveforms[w].FullWaveform = rHW.Waveforms[w].FullWaveform;
			}

			// allocate space for gates and followers
			nsHardware.ProcessingSetup ps = apHW.Processing;
			int test = 0;
			int i = 0;
			for(i=0; i<ps.Followers.Length; i++)
			{
				if(ps.Followers[i].Enable)
				{
					test++;
				}
			}
			test += rHW.Gates.Length;
			retVal.GateResults = new GateResultElement[test];


			// fill gate result array
			int currentIndex = 0;
			// AcqStart in samples is added to every TOF, so times are measured from time zero
			// instead of from the acquisition start.
			int offset = (int)(m_AP.AcqStart.us*m_AP.SampleRate.MHz);
			GateNode[] GNar = master.Followers;
			for(i=0; i<ps.Followers.Length; i++)
			{
				nsHardware.FollowerSetup fsw = ps.Followers[i];
				if(fsw.Enable)
				{
					string t = GNar[i].ID;
					string p = master.Parent(t);
					int FsfOffset = 0;
					// A follower whose reference is not ABS (Reference != 1) is shifted by the
					// previous follower's measured TOF.
					if(fsw.Reference != 1)
					{
						FsfOffset = rHW.Followers[i-1].TOF;
					}
					GateResultElement ge = new GateResultElement(t);
					ge.Start = m_APHW.Processing.Followers[i].Offset + FsfOffset - 1;
					ge.Length = m_APHW.Processing.Followers[i].Length;
					ge.Threshold = m_APHW.Processing.Followers[i].Threshold;
					ge.Follower = true;
					// Rising-edge followers fill the rising-edge fields; all others fill the
					// falling-edge fields.
					if(fsw.PosThresCross)
					{
						ge.TRE = rHW.Followers[i].TOF + offset;
						ge.REF = rHW.Followers[i].Found;
					}
					else
					{
						ge.TFE = rHW.Followers[i].TOF + offset;
						ge.FEF = rHW.Followers[i].Found;
					}
					retVal.GateResults[currentIndex] = ge;
					currentIndex++;
				}
			}
			for(i=0; i<rHW.Gates.Length; i++)
			{
				nsHardware.HWGateResult gr = rHW.Gates[i];
				GateResultElement gre = new GateResultElement(gr.Start, gr.Length, gr.Threshold, gr.PPA, gr.NPA, gr.PPF, gr.TOFPP + offset, gr.NPF, gr.TOFNP + offset, gr.REF, gr.TOFRE + offset, gr.FEF, gr.TOFFE + offset, gr.Name,  gr.ParentName, gr.Enabled, false, gr.Channel);
				string p = m_AP.GateTree.Parent(gr.Name);
				// Gates whose parent is ABS have their start moved by 2 samples.
				if(p == "ABS")
					gre.Start += 2;
				retVal.GateResults[currentIndex] = gre;
				currentIndex++;
			}
			
			return retVal;
		}

        /// <summary>
        /// Collects APAVG × NumTriggers raw results, where APAVG is at least 1. With no averaging
        /// (0) or DisableAveraging, every raw result is converted through the hardware gates.
        /// Otherwise groups of APAVG are averaged and peak-detected in software. With averaging 4
        /// and 3 triggers that is 12 raw results, giving 3 results, or 12 with DisableAveraging.
        /// </summary>
        public AcqResult[] CollectAcquisition(AcqParams_AL1G ap, int NumTriggers)
        {
            if (Collecting)
            {
                throw new exAPI("Already Collecting, Can't start another collection.");
            }
            try
            {
                Collecting = true;
                m_AP = ap;
                SWGateTree = m_AP.GateTree;
                m_APHW = AP_To_HW(m_AP);
                SetupPeakDetectors();

                int APAVG = m_AP.NumberOfResultsToAverage;
                if (APAVG == 0)
                {
                    APAVG = 1;
                }
                Result[] temp;
                temp = board.CollectData(m_APHW, APAVG * NumTriggers);
                Result[] resultHW = null;
                if (m_AP.NumberOfResultsToAverage > 0)
                    resultHW = MiscFunctions.AverageResult(temp, m_AP.AlignedAveraging, APAVG);

                // Cleared once the hardware data is in; the catch blocks clear it if anything
                // fails earlier.
                Collecting = false;
                int ArSize;
                if (m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging) ArSize = NumTriggers * APAVG;
                else ArSize = NumTriggers;
                AcqResult[] retVal = new AcqResult[ArSize];

                for (int i = 0; i < retVal.Length; i++)
                {
                    if (m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)
                    {
                        retVal[i] = AcqResultFromHW(temp[i]);
                    }
                    else
                    {
                        AcqResult aR = new AcqResult(m_AP);
                        retVal[i] = MiscFunctions.SWPeakDetect(resultHW[i], m_AP, SWGateTree, ref aR);
                    }
                }

                return retVal;
            }
            catch (nsHardware.exDMATimeout e)
            {
                Collecting = false;
                throw new exDMATimeout(e.Message);
            }
            catch (Exception e)
            {
                Collecting = false;
                throw new exAPI(e.Message);
            }
        }


        /// <summary>
        /// With the FIR filter enabled, an averaging count of 0 is changed to 1 in the caller's
        /// parameter object. Collecting stays set until StopCollection. The parameters the board
        /// returns replace m_APHW, and later free-running reads use them.
        /// </summary>
        public void StartCollection(AcqParams_AL1G ap, int trigsBetweenWFs)
        {
            m_AP = ap;
            if (m_AP.ApplyWaveFormFIRFilter)
            {
                if (m_AP.NumberOfResultsToAverage == 0) m_AP.NumberOfResultsToAverage = 1;
            }

            SWGateTree = m_AP.GateTree;
            m_APHW = AP_To_HW(m_AP);
            SetupPeakDetectors();
            Collecting = true;
            m_APHW.FullWaveFormDownloads = trigsBetweenWFs;
            m_APHW = board.StartCollection(m_APHW);
        }


		/// <summary>
		/// Needs StartCollection to have set m_AP, m_APHW and SWGateTree. The averaged count uses
		/// integer division, so leftover raw results are dropped: 10 results averaging 4 give 2.
		/// </summary>
		public AcqResult[] CollectFreeRunning(int triggerCount)
		{
			int APAVG = m_AP.NumberOfResultsToAverage;
			if(APAVG < 1)
			{
				APAVG = 1;
			}
			try
			{
				Result[] temp = board.CollectFreeRunData(m_APHW, triggerCount*APAVG);
				// After each batch m_APHW no longer asks for the encoder counters to be cleared,
				// so only the first batch can carry a true value.
				m_APHW.EncTrigger.ClearCounters = false;

				AcqResult[] retVal;
				if(m_AP.NumberOfResultsToAverage == 0 || m_AP.DisableAveraging)
				{
					retVal = new AcqResult[temp.Length];
					for(int i=0; i<retVal.Length; i++)
					{
						retVal[i] = AcqResultFromHW(temp[i]);
					}
				}
				else
				{
					retVal = new AcqResult[temp.Length/APAVG];
					Result[] averagedResults = MiscFunctions.AverageResult(temp, m_AP.AlignedAveraging, APAVG);
					for(int i=0; i<retVal.Length; i++)
					{
						AcqResult aR = new AcqResult(m_AP);
						retVal[i] = MiscFunctions.SWPeakDetect(averagedResults[i], m_AP, SWGateTree, ref aR);
					}       
				}
				return retVal;
			}
			catch(nsHardware.exDMATimeout e)
			{
				Collecting = false;
				throw new exDMATimeout(e.Message);
			}
			catch(Exception e)
			{
				throw new exAPI(e.Message);
			}
		}

		public void StopCollection()
		{
			board.StopCollection();
            Collecting = false;			
		}


        /// <summary>
        /// Copied into the hardware parameters by AP_To_HW, so a change takes effect at the next
        /// collection set-up.
        /// </summary>
        bool _UpdateDigitalIO = true;
        public bool UpdateDigitalIO
        {
            set
            {
                _UpdateDigitalIO = value;
            }
            get
            {
                return _UpdateDigitalIO;
            }
        }
		public void SetDigitalIO(ushort Data, bool DirectionHigh, bool DirectionLow)
		{
			// The two direction bits are written before the data value.
			board.hardware.FPGA.ENCLOWDIR = DirectionLow ? (byte)1 : (byte)0;
			board.hardware.FPGA.ENCHIDIR = DirectionHigh ? (byte)1 : (byte)0;
			board.hardware.FPGA.ENCDATA = Data;	
		}

		public ushort GetDigitalIO(ushort Data)
		{
			return board.hardware.FPGA.ENCDATA;
		}

		public int EncCount
		{
			get
			{
				return (int)board.hardware.FPGA.ENCCP;
			}
		}

        public void ClearEncCount()
        {
            board.hardware.FPGA.ENCCLRCNT = 1;
        }

		public double Temperature
		{
			get
			{
				return board.Temperature;
			}
		}

		public uint NumWFInMemory
		{
			get
			{
				return board.hardware.FPGA.NUMWF;
			}
		}

		public void IssueSoftwareTrigger()
		{
			board.IssueSoftwareTrigger();
		}

       #endregion
    }
}
