/*
 * Cloneable gate setup that adds an increment, zero by default, and an encoder-logic flag to the
 * base gate settings; the copy constructor carries both.
 */
using System;

namespace nsNorriRix.nsHardware
{
   [Serializable]
   public class LG_GateSetup : GateSetup
   {
      public uint             increment;
      public bool             encoderLogic;

      public LG_GateSetup()
      {
         increment = 0;
      }
      public LG_GateSetup(LG_GateSetup g) : base (g)
      {
         increment = g.increment;
         encoderLogic = g.encoderLogic;
      }
      override public object Clone()
      {
         LG_GateSetup newGate = new LG_GateSetup(this);
         return newGate;
      }
   }
}
