/*
 * Builds one descriptor per installed digitizer board, with its model and serial number. It first
 * gets a board count by asking the four ALPLX_ counters in a fixed order and keeping the first
 * count that is not zero. For each board index it then opens a PCIBus and maps the device ID to an
 * eBoardType, using the subsystem ID as well for two device IDs. It copies the serial number and
 * disposes the bus object before moving to the next index.
 */
using nsNorriRix.nsHardware.SupportHW;


namespace nsNorriRix.nsAPI
{
	public class ALDriver
	{
		/// <summary>
		/// Holds one entry per counted board, in the same index order passed to PCIBus. The array
		/// is empty when all four counters return zero.
		/// </summary>
		public ALBoardDesc[] boards;

		public ALDriver()
		{
			// Later counters are asked only while the count is still zero. For example, if
			// ALPLX_63 reports 0 and ALPLX_52 reports 2, ALPLX_44 and ALPLX_35 are never called
			// and two descriptors are built.
			long mumberOfBoards = ALPLX_63.GetNumberofBoards();
			if (mumberOfBoards == 0)
				mumberOfBoards = ALPLX_52.GetNumberofBoards();
			if (mumberOfBoards == 0)
				mumberOfBoards = ALPLX_44.GetNumberofBoards();
			if (mumberOfBoards == 0)
				mumberOfBoards = ALPLX_35.GetNumberofBoards();

			boards = new ALBoardDesc[mumberOfBoards];

			for (long n = 0; n < mumberOfBoards; n++) 
			{
				boards[n] = new ALBoardDesc();
				// A new bus object is created for each index and disposed at the end of the same
				// pass, so nothing opened here outlives the loop.
				PCIBus pcibus = new PCIBus(n, false);

				// Several device IDs map to the same model, for example 0x102C and 0x902C both
				// give AL212. Any ID not listed gives Unknown rather than throwing.
				switch (pcibus.DeviceID) 
				{
					case 0x4018: // 4108
						boards[n].BoardType = eBoardType.AL4108;
						break;
					case 0x102C:
						boards[n].BoardType = eBoardType.AL212;
						break;
					case 0x1028:
						boards[n].BoardType = eBoardType.AL8200;
						break;
					case 0x1058:
						boards[n].BoardType = eBoardType.AL500;
						break;
					case 0x10A8:
						boards[n].BoardType = eBoardType.AL1G;
						break;

					case 0x902C:
						boards[n].BoardType = eBoardType.AL212;
						break;
					case 0x9028:
						boards[n].BoardType = eBoardType.AL8200;
						break;
					case 0x9058:
						boards[n].BoardType = eBoardType.AL500;
						break;
					case 0x90A8:
						boards[n].BoardType = eBoardType.AL1G;
						break;

					case 0x20A7:
						boards[n].BoardType = eBoardType.AL82G;
						break;

					// This device ID covers several models, told apart only by the subsystem ID.
					// For example, subsystem 0x0115 gives AL8xGTS15, and an unlisted subsystem
					// gives Unknown.
					case 0x8311:
						switch (pcibus.subSystemID) 
						{
							case 0x0030:
								boards[n].BoardType = eBoardType.AL8xGT3; 
								break;
							case 0x0015:
								boards[n].BoardType = eBoardType.AL8xGT15; 
								break;
							case 0x1010:
								boards[n].BoardType = eBoardType.AL8xGT1; 
								break;
							case 0x1005:
								boards[n].BoardType = eBoardType.AL8xGT05; 
								break;
							case 0x0130:
								boards[n].BoardType = eBoardType.AL8xGTS3; 
								break;
							case 0x0115:
								boards[n].BoardType = eBoardType.AL8xGTS15; 
								break;
							case 0x1110:
								boards[n].BoardType = eBoardType.AL8xGTS1; 
								break;
							case 0x1105:
								boards[n].BoardType = eBoardType.AL8xGTS05; 
								break;
						
							default:
								boards[n].BoardType = eBoardType.Unknown;
								break;
						}
						break;

					case 0x20f7: //ALN82G

						// Here the subsystem ID selects the model, for example 0x0103 gives
						// AL8xGTS3 and 0x0000 gives AL83G.
						switch (pcibus.subSystemID) 
						{
							case 0x0000:
								boards[n].BoardType = eBoardType.AL83G;
								break;
							case 0x0001:
								boards[n].BoardType = eBoardType.AL8xGT1; 
								break;
							case 0x0002:
								boards[n].BoardType = eBoardType.AL8xGT2; 
								break;
							case 0x0003:
								boards[n].BoardType = eBoardType.AL8xGT3; 
								break;
							case 0x0004:
								boards[n].BoardType = eBoardType.AL8xGT15; 
								break;
							case 0x0005:
								boards[n].BoardType = eBoardType.AL8xGT05; 
								break;
							case 0x0101:
								boards[n].BoardType = eBoardType.AL8xGTS1; 
								break;
							case 0x0102:
								boards[n].BoardType = eBoardType.AL8xGTS2; 
								break;
							case 0x0103:
								boards[n].BoardType = eBoardType.AL8xGTS3; 
								break;
							case 0x0104:
								boards[n].BoardType = eBoardType.AL8xGTS15; 
								break;
							case 0x0105:
								boards[n].BoardType = eBoardType.AL8xGTS05; 
								break;
							
							case 0x1001:
								boards[n].BoardType = eBoardType.AL8xGT10A; 
								break;
							case 0x1002:
								boards[n].BoardType = eBoardType.AL8xGT05A; 
								break;
							case 0x1003:
								boards[n].BoardType = eBoardType.AL8xGT052A; 
								break;
							case 0x1101:
								boards[n].BoardType = eBoardType.AL8xGTS10A; 
								break;
							case 0x1102:
								boards[n].BoardType = eBoardType.AL8xGTS05A; 
								break;
							case 0x1103:
								boards[n].BoardType = eBoardType.AL8xGTS052A; 
								break;

							default:
								boards[n].BoardType = eBoardType.Unknown;
								break;
						}
						break;


					default:
						boards[n].BoardType = eBoardType.Unknown;
						break;
				}
				// The serial number is recorded for every board, including those typed Unknown.
				boards[n].SerialNumber = pcibus.SerialNumber;
				// Must stay after the serial number is read, because the pcibus object is not used
				// again once it is disposed.
				pcibus.Dispose();
			}
		}
	}
}
