/*
 * Peak-detector setup that owns one linear gate. The copy constructor and Clone build a new gate
 * from the source's, so a clone never shares its gate object.
 */
using System;

namespace nsNorriRix.nsHardware
{
   [Serializable]
   public class LG_PeakDetectorSetup : PeakDetectorSetup
   {
      public LG_GateSetup          LinearGate;

      public LG_PeakDetectorSetup() 
      {
         LinearGate = new LG_GateSetup();
      }
      public LG_PeakDetectorSetup(LG_PeakDetectorSetup p) : base (p)
      {
         LinearGate = new LG_GateSetup(p.LinearGate);
      }
      override public object Clone()
      {
         LG_PeakDetectorSetup newPD = new LG_PeakDetectorSetup(this);
         return newPD;
      }
   }
}
