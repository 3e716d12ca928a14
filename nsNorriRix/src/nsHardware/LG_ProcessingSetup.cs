/*
 * Processing setup that adds an array of linear-gate peak detectors to the base setup and counts
 * their enabled gates into the base's gate totals. Copies are deep: each detector, and through it
 * each linear gate, is rebuilt.
 */
using System;

namespace nsNorriRix.nsHardware
{
   [Serializable]
   public class LG_ProcessingSetup : ProcessingSetup
   {
      public LG_PeakDetectorSetup[]   LG_PeakDetector;
      /// <summary>
      /// The default holds exactly one detector.
      /// </summary>
      public LG_ProcessingSetup() 
      {
         LG_PeakDetector = new LG_PeakDetectorSetup[1];
         LG_PeakDetector[0] = new LG_PeakDetectorSetup();
      }

      /// <summary>
      /// Creates NumLGPD freshly constructed detectors; zero gives an empty array.
      /// </summary>
      public LG_ProcessingSetup(int NumFollowers,int NumPeakDetectors,int NumGates, int NumLGPD) 
         : base(NumFollowers,NumPeakDetectors,NumGates)
      {
         LG_PeakDetector = new LG_PeakDetectorSetup[NumLGPD];
         for (int i=0; i<LG_PeakDetector.Length; i++)
         {
            LG_PeakDetector[i] = new LG_PeakDetectorSetup();
         }
      }
		
      public LG_ProcessingSetup(LG_ProcessingSetup s) : base (s)
      {
         LG_PeakDetector = new LG_PeakDetectorSetup[s.LG_PeakDetector.Length];
			
         for (int i = 0; i < LG_PeakDetector.Length; i++)
         {
            LG_PeakDetector[i] = new LG_PeakDetectorSetup(s.LG_PeakDetector[i]);
         }
      }
		
      /// <summary>
      /// Adds one for each detector whose linear gate is enabled. For example, a base count of 4
      /// with two of three linear gates enabled gives 6.
      /// </summary>
      public override int NumberOfTotalGates
      {
         get
         {
            int ret = base.NumberOfTotalGates;
            for (int i=0; i<LG_PeakDetector.Length; i++)
            {
               if (LG_PeakDetector[i].LinearGate.Enable)
                  ret++;
            }
            return ret;
         }
      }
		
      /// <summary>
      /// Same count, limited to enabled linear gates whose Channel equals the argument.
      /// </summary>
      public override int NumberOfGatesOnChannel(int Channel)
      {
         int ret = base.NumberOfGatesOnChannel(Channel);
            
         for (int i=0; i<LG_PeakDetector.Length; i++)
         {
            if (LG_PeakDetector[i].LinearGate.Enable && LG_PeakDetector[i].LinearGate.Channel == Channel)
            {
               ret++;
            }
         }

         return ret;
      }

      override public object Clone()
      {
         LG_ProcessingSetup newPS = new LG_ProcessingSetup(this);
         return newPS;
      }
   }
}
