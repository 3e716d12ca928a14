/*
 * Builds a table of the installed boards. The board count comes from the first PLX API generation
 * that reports any, then each index is probed through PCIBus for its device id, subsystem id and
 * serial number. The device id picks the board type directly, except for two ids whose speed
 * variant is chosen by the subsystem id. Unmatched ids give eBoardType.Unknown, so the array
 * always holds one entry per counted board.
 */
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.nsALDriver
{
   /// <summary>
   /// Record filled by ALDriver: the serial number read through PCIBus and the decoded board type.
   /// </summary>
   public class ALBoardDesc 
   {
      public int	SerialNumber;
      public eBoardType	BoardType; 
 
      public ALBoardDesc()
      {
      }
   }

   public class ALDriver
   {
      /// <summary>
      /// One entry per counted board, indexed by the board number given to PCIBus. It is empty when
      /// no API generation reports a board.
      /// </summary>
      public ALBoardDesc[]	boards;
	
      public ALDriver()
      {
         // Asks versions 63, 52, 44, then 35, and keeps the first non-zero count; later versions
         // are not asked once a count is found.
         long NumBoards = ALPLX_63.GetNumberofBoards();
         if (NumBoards == 0)
           NumBoards = ALPLX_52.GetNumberofBoards();
         if (NumBoards == 0)
            NumBoards = ALPLX_44.GetNumberofBoards();
         if (NumBoards == 0)
         {
            NumBoards = ALPLX_35.GetNumberofBoards();
         }
         boards = new ALBoardDesc[NumBoards];
			
         for (long i = 0; i < NumBoards; i++)
         {
            boards[i] = new ALBoardDesc();
            // Reads the ids and serial number of board i.
            PCIBus p = new PCIBus(i,false);
				
            // Several device ids share a type. For example, 0x1028 and 0x9028 both give AL8200,
            // and 0x10A8 and 0x90A8 both give AL1G.
            switch (p.DeviceID)
            {
               case 0x4018 :
                  boards[i].BoardType = eBoardType.AL4108;
                  break;
               case 0x1028 :
                  boards[i].BoardType = eBoardType.AL8200;
                  break;
               case 0x102C :
                  boards[i].BoardType = eBoardType.AL212;
                  break;
               case 0x1058 :
                  boards[i].BoardType = eBoardType.AL500;
                  break;
               case 0x10A8 :
                  boards[i].BoardType = eBoardType.AL1G;
                  break;
               case 0x9028 :
                  boards[i].BoardType = eBoardType.AL8200;
                  break;
               case 0x902C :
                  boards[i].BoardType = eBoardType.AL212;
                  break;
               case 0x90A8 :
                  boards[i].BoardType = eBoardType.AL1G;
                  break;
               case 0x20A7 :
                  boards[i].BoardType = eBoardType.AL82G;
                  break;
               case 0x8311 :
						// 8xGT early versions.  Need to use the subsystemID to determine the speed
                  switch (p.subSystemID)
                  {
                     // For example, subsystem 0x0015 gives AL8xGT15 and 0x0115 gives AL8xGTS15.
                     // Any subsystem not listed gives Unknown.
                     case 0x0030 :
                        boards[i].BoardType = eBoardType.AL8xGT3;
                        break;
                     case 0x0015 :
                        boards[i].BoardType = eBoardType.AL8xGT15;
                        break;
                     case 0x1010 :
                        boards[i].BoardType = eBoardType.AL8xGT1;
                        break;
                     case 0x1005 :
                        boards[i].BoardType = eBoardType.AL8xGT05;
                        break;
                     case 0x0130 :
                        boards[i].BoardType = eBoardType.AL8xGTS3;
                        break;
                     case 0x0115 :
                        boards[i].BoardType = eBoardType.AL8xGTS15;
                        break;
                     case 0x1110 :
                        boards[i].BoardType = eBoardType.AL8xGTS1;
                        break;
                     case 0x1105 :
                        boards[i].BoardType = eBoardType.AL8xGTS05;
                        break;
                     default :
                        boards[i].BoardType = eBoardType.Unknown;
                        break;
                  }
                  break;
               case 0x20F7:     // 8xGT2 and up. Needs to use the subsystemID to determine the speed
                  switch (p.subSystemID)
                  {
                     // Values 1 to 5 and 0x0101 to 0x0105 map to the same speed grades, so 2 and
                     // 0x0102 both give AL8xGT2. 0x1001 gives AL8xGT10A and 0x1101 gives
                     // AL8xGTS10A, while 0 alone gives AL83G.
                     case 0:
                        boards[i].BoardType = eBoardType.AL83G;
                        break;
                     case 1:
                        boards[i].BoardType = eBoardType.AL8xGT1;
                        break;
                     case 2:
                        boards[i].BoardType = eBoardType.AL8xGT2;
                        break;
                     case 3:
                        boards[i].BoardType = eBoardType.AL8xGT3;
                        break;
                     case 4:
                        boards[i].BoardType = eBoardType.AL8xGT15;
                        break;
                     case 5:
                        boards[i].BoardType = eBoardType.AL8xGT05;
                        break;
                     case 0x0101:
                        boards[i].BoardType = eBoardType.AL8xGT1;
                        break;
                     case 0x0102:
                        boards[i].BoardType = eBoardType.AL8xGT2;
                        break;
                     case 0x0103:
                        boards[i].BoardType = eBoardType.AL8xGT3;
                        break;
                     case 0x0104:
                        boards[i].BoardType = eBoardType.AL8xGT15;
                        break;
                     case 0x0105:
                        boards[i].BoardType = eBoardType.AL8xGT05;
                        break;
                     case 0x1001:
                        boards[i].BoardType = eBoardType.AL8xGT10A;
                        break;
                     case 0x1002:
                        boards[i].BoardType = eBoardType.AL8xGT05A;
                        break;
                     case 0x1003:
                        boards[i].BoardType = eBoardType.AL8xGT052A;
                        break;
                     case 0x1101:
                        boards[i].BoardType = eBoardType.AL8xGTS10A;
                        break;
                     case 0x1102:
                        boards[i].BoardType = eBoardType.AL8xGTS05A;
                        break;
                     case 0x1103:
                        boards[i].BoardType = eBoardType.AL8xGTS052A;
                        break;
                     default :
                        boards[i].BoardType = eBoardType.Unknown;
                        break; 
                  }
                  break;

               default :
                  boards[i].BoardType = eBoardType.Unknown;
                  break;
            }
            // The serial number is copied for every board, including those typed Unknown.
            boards[i].SerialNumber = p.SerialNumber;
         }		
      }
   }
}
