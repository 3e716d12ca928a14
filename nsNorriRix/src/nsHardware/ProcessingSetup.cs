/*
 * Holds a serializable processing configuration made of follower and peak-detector setups, a
 * negative offset delay in clocks and an enable flag, and counts its enabled gates. The sized
 * constructor fills every array slot with a fresh object. The copy constructor and Clone build
 * deep copies through each element's own copy constructor. The gate counters walk
 * PeakDetectors[i].Gates, and NegativeOffsetDelay is read back when RTG results are placed
 * relative to the first follower.
 */
using System;


namespace nsNorriRix.nsHardware
{
    [Serializable]
    public class ProcessingSetup : ICloneable
    {
        //hardware
        public FollowerSetup[] Followers; 
        public PeakDetectorSetup[] PeakDetectors; 
        public short NegativeOffsetDelay; // clocks
        public bool Enable;

        public ProcessingSetup()
        {
            Followers = new FollowerSetup[0];
            PeakDetectors = new PeakDetectorSetup[0];
            NegativeOffsetDelay = 0;
            Enable = false;
        }

        /// <summary>
        /// Every slot gets its own new object, so later code can index Followers and PeakDetectors
        /// without null checks, and each detector is given NumGates gate slots.
        /// </summary>
        public ProcessingSetup(int NumFollowers, int NumPeakDetectors, int NumGates)
        {
            this.Followers = new FollowerSetup[NumFollowers];
            for (int i = 0; i < NumFollowers; i++) Followers[i] = new FollowerSetup();
            
            PeakDetectors = new PeakDetectorSetup[NumPeakDetectors];
            for (int i = 0; i < NumPeakDetectors; i++) PeakDetectors[i] = new PeakDetectorSetup(NumGates);
            
            NegativeOffsetDelay = 0;
            Enable = false;
        }

        public ProcessingSetup(ProcessingSetup s)
        {
            this.Followers = new FollowerSetup[s.Followers.Length];
            for (int i = 0; i < s.Followers.Length; i++)
                this.Followers[i] = new FollowerSetup(s.Followers[i]);

            this.PeakDetectors = new PeakDetectorSetup[s.PeakDetectors.Length];
            for (int i = 0; i < s.PeakDetectors.Length; i++)
                this.PeakDetectors[i] = new PeakDetectorSetup(s.PeakDetectors[i]);

            this.NegativeOffsetDelay = s.NegativeOffsetDelay;
            Enable = s.Enable;
        }

        /// <summary>
        /// Counts enabled gates per detector, skipping null slots and stopping at the first
        /// disabled one; for gates on, null, on, off, on the count is 2.
        /// </summary>
        public virtual int NumberOfTotalGates
        {
            get
            {
                int TotalGates = 0;
                for (int i = 0; i < this.PeakDetectors.Length; i++)
                    for (int pdindex = 0; pdindex < PeakDetectors[i].Gates.Length;pdindex++ )
                    {
                        if (PeakDetectors[i].Gates[pdindex] != null)
                            if (PeakDetectors[i].Gates[pdindex].Enable)
                                TotalGates++;
                            else
                                break;
                    }
                return TotalGates;
            }
        }

        /// <summary>
        /// Unlike NumberOfTotalGates, this does not stop at a disabled gate; it counts every
        /// enabled gate whose Channel matches.
        /// </summary>
        public virtual int NumberOfGatesOnChannel(int Channel)
        {
            int Areas = 0;
            for (int i = 0; i < PeakDetectors.Length; i++)
            {
                //hardware
                for (int j = 0; j < PeakDetectors[i].Gates.Length; j++)
                {
                    if( PeakDetectors[i].Gates[j] != null )
                        if ( PeakDetectors[i].Gates[j].Enable && 
                            PeakDetectors[i].Gates[j].Channel == Channel)
                            Areas++;
                }
            }
            return Areas;
        }
        
        /// <summary>
        /// Sums each detector's cachedNumberOfEnabledGates across all channels, with no channel
        /// filter.
        /// </summary>
        public virtual int cachedNumberOfGatesOnChannel()
        {
            int Areas = 0;
            for (int i = 0; i < PeakDetectors.Length; i++)
            {
                Areas += PeakDetectors[i].cachedNumberOfEnabledGates;
            }
            return Areas;
        }

        public virtual object Clone()
        {
            return new ProcessingSetup(this);
        }
    }
}
