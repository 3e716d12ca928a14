/*
 * Picks a concrete driver for the first board that ALDriver reports and keeps it in the public
 * board field. All later property reads, writes and register dumps are forwarded to that driver,
 * so the constructor must finish before any member is used. exALBoard is thrown when the reported
 * board type has no matching driver.
 */
using System;

namespace nsNorriRix.nsHardware
{

	/// <summary>
	/// Summary description for exALBoard.
	/// </summary>
	public class exALBoard : System.ApplicationException
	{
		public exALBoard() : base("Unknown ALBoard Exception.") {}
		public exALBoard(string s) : base(s) {}
	}

	public class ALBoard : IALBoard
	{
		public IALBoard board;
		public ALBoard()
		{
			nsNorriRix.nsAPI.ALDriver driver = new nsNorriRix.nsAPI.ALDriver();
			// Only boards[0] is examined, and each driver is opened with index 0.
			switch(driver.boards[0].BoardType)
			{
				case nsNorriRix.nsAPI.eBoardType.AL4108:
					board = new nsNorriRix.nsHardware.nsAL4108.AL4108(0);
					break;
				case nsNorriRix.nsAPI.eBoardType.AL212:
					board = new nsNorriRix.nsHardware.nsAL212.AL212(0);
				break;
				case nsNorriRix.nsAPI.eBoardType.AL8200:
					board = new nsNorriRix.nsHardware.nsAL8200.AL8200(0);
					break;
				case nsNorriRix.nsAPI.eBoardType.AL1G:
					board = new nsNorriRix.nsHardware.nsAL1G.AL1G(0);
					break;
				default:
					throw new exALBoard("No Supported A/D boards Found.");
			}
		}

		public int SerialNumber
		{
			get 
			{
				return board.SerialNumber;
			}
		}

		public string BoardType
		{
			get 
			{
				return board.BoardType;
			}
		}

		public int FPGAVersion
		{
			get 
			{
				return board.FPGAVersion;
			}
		}

		public int OEMNumber
		{
			get 
			{
				return board.OEMNumber;
			}
			set 
			{
				board.OEMNumber = value;
			}
		}

		public int subSystemID
		{
			get 
			{
				return board.subSystemID;
			}
			set 
			{
				// In an unchecked context the cast keeps only the low 16 bits, so 65537 becomes 1.
				board.subSystemID = (ushort) value;
			}
		}

		public int subVendorID
		{
			get 
			{
				return board.subVendorID;
			}
			set 
			{
				// The cast to short can change sign, so 40000 becomes -25536 in an unchecked
				// context.
				board.subVendorID = (short) value;
			}
		}

		public int CustomerNumber
		{
			get 
			{
				return board.CustomerNumber;
			}
			set 
			{
				board.CustomerNumber = (short) value;
			}
		}

		public string DumpFPGARegs()
		{
			return board.DumpFPGARegs();
		}

		public string DumpPLXRegs()
		{
			return board.DumpPLXRegs();
		}
	}

}
