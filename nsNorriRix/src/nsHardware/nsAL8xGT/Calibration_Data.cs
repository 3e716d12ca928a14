/*
 * Holds one board's identity and per-input-range calibration for channels A and B, in normal and
 * interleaved modes, and converts it to and from a byte image of the board's EEPROM.
 * FromEEPROMArray reads a little-endian layout: identity fields in the first 16 bytes, a range
 * count at 16, a record size at 18, one record per range from byte 20, and feature bits in the
 * last eight bytes. If the range table is absent or holds a 0xFFFF word, a fixed four-range table
 * replaces it and DefaultedCalibration is set. ToEEPROMArray writes the same layout into an
 * 8192-byte image, and the GetChan methods find a range's entry by its value.
 */
using System;

namespace nsNorriRix.nsHardware.nsAL8xGT
{

	public class Calibration_Data
	{
		/// <summary>
		/// Sized only by the NumRanges constructor; neither FromEEPROMArray nor ToEEPROMArray
		/// touches it, so it stays null after the byte-array constructor.
		/// </summary>
		public bool[] calibrate;
		/// <summary>
		/// 0 means identity fields are present; 0xFF is accepted on read, skips the identity fields
		/// and later makes ToEEPROMArray throw.
		/// </summary>
		public byte eepromFormat;
		public byte[] brdType = new byte[4];
		public int  serialNumber;
		public byte pcBoardRevision;
		public byte assemblyRevision;
		public byte epldRevision;
		public ushort customerNumber;
		public byte componentRevision;
		public int subBoardType;
	
		/// <summary>
		/// Parallel to the four Calibration arrays: index i of each holds the entry for the range
		/// value InputRanges[i].
		/// </summary>
		public int[] InputRanges;
		public Calibration[] ChanA;
		public Calibration[] ChanB;
		public Calibration[] InterleaveChanA;
		public Calibration[] InterleaveChanB;
		/// <summary>
		/// True when the stored range table could not be used and the built-in four-range table is
		/// in force.
		/// </summary>
		public bool DefaultedCalibration;
	
		public byte[] FeatureBits;

		/// <summary>
		/// Leaves InputRanges all zero and the Calibration entries at their defaults, so the caller
		/// must fill them before the GetChan lookups can match.
		/// </summary>
		public Calibration_Data(int NumRanges)
		{
			calibrate = new bool[NumRanges];
			ChanA = new Calibration[NumRanges];
			ChanB = new Calibration[NumRanges];
			InterleaveChanA = new Calibration[NumRanges];
			InterleaveChanB = new Calibration[NumRanges];
			InputRanges = new int[NumRanges];
			FeatureBits = new byte[8];
			for (int i = 0; i < FeatureBits.Length; i++) FeatureBits[i] = 0xFF; //Default to all features enabled
		}

		public Calibration_Data(Byte[] Data)
		{
			FromEEPROMArray(Data);
		}

		/// <summary>
		/// Little-endian: bytes 0x34 then 0x12 give 0x1234.
		/// </summary>
		public static UInt16 shortFromArray(int i, Byte[] data)
		{
			return (UInt16)(data[i] + (data[i+1]<< 8));
		}

		/// <summary>
		/// Little-endian; a top byte of 0x80 or more makes the result negative.
		/// </summary>
		public static Int32 intFromArray(int i, Byte[] data)
		{
			return (Int32)(data[i] + (data[i+1]<< 8)+ (data[i+2]<< 16)+ (data[i+3]<< 24));
		}

		public static void shortToArray(UInt16 v, int i, Byte[] data)
		{
			data[i] = (byte)(v & 0xFF);
			data[i+1]  = (byte)((v & 0xFF00) >> 8);
		}

		public static void intToArray(Int32 v, int i, Byte[] data)
		{

			data[i] = (byte)(v & 0xFF);
			data[i+1]  = (byte)((v & 0xFF00) >> 8);
			data[i+2]  = (byte)((v & 0xFF0000) >> 16);
			data[i+3]  = (byte)((v & 0xFF000000) >> 24);
		}

		/// <summary>
		/// Most significant byte first, so 0x01020304 is written as 01 02 03 04 starting at
		/// data[i].
		/// </summary>
		public static void intToArrayBigEndian(Int32 v, int i, Byte[] data)
		{

			data[i+3] = (byte)(v & 0xFF);
			data[i+2]  = (byte)((v & 0xFF00) >> 8);
			data[i+1]  = (byte)((v & 0xFF0000) >> 16);
			data[i]  = (byte)((v & 0xFF000000) >> 24);
		}

		public void FromEEPROMArray(Byte [] data)
		{
			eepromFormat = data[0];
			// Any other first byte stops parsing before any field is changed.
			if (!(eepromFormat == 0 || eepromFormat ==0xff))
				throw(new System.ApplicationException("Unknown eepromFormat"));

			if (eepromFormat == 0)
			{

				brdType[0] = data[1];
				brdType[1] = data[2];
				brdType[2] = data[3];
				brdType[3] = data[4];

				serialNumber = Calibration_Data.intFromArray(5, data);


				pcBoardRevision = data[9];
				assemblyRevision = data[10];
				epldRevision = data[11];
				customerNumber = Calibration_Data.shortFromArray(12, data);
				// Byte 14 is not read; an erased 255 here is stored as revision 0.
				componentRevision = data[15];

				if (componentRevision ==255)
					componentRevision = 0;
			}

			//always
			FeatureBits = new byte[8];
			// Taken from the last eight bytes of whatever length is passed, for both formats; in
			// an 8192-byte image that is bytes 8184 to 8191.
			for (int i = 0; i < FeatureBits.Length; i++)
				FeatureBits[i] = data[data.Length - FeatureBits.Length + i];

			ushort numranges=0;
			try
			{
				// A count of 0 or 255 is treated as no table; 0xFFFF makes GetRomUShort throw, and
				// this catch also covers a buffer too short to hold bytes 16 and 17.
				numranges = GetRomUShort(16,data);
				if ((numranges == 0) || (numranges == 0xff))
					DefaultedCalibration = true;
				else
					DefaultedCalibration = false;
			}
			catch
			{
				DefaultedCalibration = true;
			}

			if (!DefaultedCalibration)
			{
				// Only ApplicationException is caught here, meaning some word read as 0xFFFF;
				// half-filled arrays are then replaced by the default branch, while a buffer
				// shorter than the declared records raises IndexOutOfRangeException to the caller.
				try
				{
					ChanA = new Calibration[numranges];
					ChanB = new Calibration[numranges];
					InterleaveChanA = new Calibration[numranges];
					InterleaveChanB = new Calibration[numranges];

					// Record stride in bytes, taken from the stored word count so records of
					// another size still step correctly; with the 17 words ToEEPROMArray writes,
					// record 1's ChanB Gain sits at 30 + 34 = 64.
					int struct_words = 2 * GetRomUShort(18, data);

					InputRanges = new int[numranges];

					for (int i = 0; i < numranges; i++)
					{
						InputRanges[i]			 = GetRomUShort(20 + i*struct_words, data);

						ChanA[i].Gain 			= GetRomUShort(22 + i*struct_words, data);
						ChanA[i].StepGain		= GetRomUShort(24 + i*struct_words, data);
						ChanA[i].In_Offset 	= GetRomUShort(26 + i*struct_words, data);
						ChanA[i].AD_Offset 	= GetRomUShort(28 + i*struct_words, data);

						ChanB[i].Gain 			= GetRomUShort(30 + i*struct_words, data);
						ChanB[i].StepGain 	= GetRomUShort(32 + i*struct_words, data);
						ChanB[i].In_Offset 	= GetRomUShort(34 + i*struct_words, data);
						ChanB[i].AD_Offset 	= GetRomUShort(36 + i*struct_words, data);

						InterleaveChanA[i].Gain 		= GetRomUShort(38 + i*struct_words, data);
						InterleaveChanA[i].StepGain	= GetRomUShort(40 + i*struct_words, data);
						InterleaveChanA[i].In_Offset 	= GetRomUShort(42 + i*struct_words, data);
						InterleaveChanA[i].AD_Offset 	= GetRomUShort(44 + i*struct_words, data);

						InterleaveChanB[i].Gain 		= GetRomUShort(46 + i*struct_words, data);
						InterleaveChanB[i].StepGain = GetRomUShort(48 + i*struct_words, data);
						InterleaveChanB[i].In_Offset 	= GetRomUShort(50 + i*struct_words, data);
						InterleaveChanB[i].AD_Offset 	= GetRomUShort(52 + i*struct_words, data);
					}
				}
				catch (System.ApplicationException)
				{
					DefaultedCalibration = true;
				}
			}

			if (DefaultedCalibration)
			{
				// Four ranges, each paired by index with the four Calibration entries below.
				InputRanges = new int[4];
				InputRanges[0] = 2000;
				InputRanges[1] = 1000;
				InputRanges[2] = 500;
				InputRanges[3] = 250;

				ChanA = new Calibration[InputRanges.Length];
				ChanB = new Calibration[InputRanges.Length];
				InterleaveChanA = new Calibration[InputRanges.Length];
				InterleaveChanB = new Calibration[InputRanges.Length];

				//ChanA
				ChanA[0] = new Calibration(2000,    8, 1227, 2048);
				ChanA[1] = new Calibration(2000,   16, 1227, 2048);
				ChanA[2] = new Calibration( 381,   13,  485, 2047);
				ChanA[3] = new Calibration(2600,   28, 1227, 2048);

				//ChanB
				ChanB[0] = new Calibration(2000,    8, 1209, 2048);
				ChanB[1] = new Calibration(2000,   16, 1209, 2048);
				ChanB[2] = new Calibration(2200,   22, 1209, 2048);
				ChanB[3] = new Calibration(2600,   28, 1209, 2048);

				//InterleaveChanA
				InterleaveChanA[0] = new Calibration(2000,    8, 1227, 2048);
				InterleaveChanA[1] = new Calibration(2000,   16, 1227, 2048);
				InterleaveChanA[2] = new Calibration( 381,   13,  485, 2047);
				InterleaveChanA[3] = new Calibration(2600,   28, 1227, 2048);

				//InterleaveChanB
				InterleaveChanB[0] = new Calibration(2000,    8, 1209, 2048);
				InterleaveChanB[1] = new Calibration(2000,   16, 1209, 2048);
				InterleaveChanB[2] = new Calibration( 381,   13,  485, 2047);
				InterleaveChanB[3] = new Calibration(2600,   28, 1209, 2048);
			}

		}

		public Byte[] ToEEPROMArray()
		{
			// Prefilling with 0xFF leaves byte 14 and all space after the records in the erased
			// state.
			Byte[] data = new Byte[8192];
			for (int i=0; i<data.Length; i++)
				data[i] = 0xFF;

			// Only format 0 can be written, so an object read from a 0xFF image must have
			// eepromFormat set to 0 first.
			if (eepromFormat != 0)
				throw(new System.ApplicationException("Unknown eepromFormat"));

			data[0] = eepromFormat;

			data[1] = brdType[0];
			data[2] = brdType[1];
			data[3] = brdType[2];
			data[4] = brdType[3];

			Calibration_Data.intToArray(serialNumber, 5, data);

			data[9] = pcBoardRevision;
			data[10] = assemblyRevision;
			data[11] = epldRevision;
			Calibration_Data.shortToArray(customerNumber, 12, data);
			data[15] = componentRevision;
			Calibration_Data.shortToArray((ushort)InputRanges.Length, 16, data);

			// One range word plus four channels of four words each gives 17 words, stored at byte
			// 18 and then doubled to a 34-byte stride.
			ushort struct_words = 17;
			Calibration_Data.shortToArray(struct_words, 18, data);
			struct_words*=2;
			for (int i = 0; i < InputRanges.Length; i++)
			{
				Calibration_Data.shortToArray((ushort)InputRanges[i],20 + i*struct_words, data);

				Calibration_Data.shortToArray(ChanA[i].Gain, 			22 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanA[i].StepGain,		24 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanA[i].In_Offset, 		26 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanA[i].AD_Offset, 		28 + i*struct_words, data);

				Calibration_Data.shortToArray(ChanB[i].Gain, 			30 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanB[i].StepGain, 	32 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanB[i].In_Offset, 		34 + i*struct_words, data);
				Calibration_Data.shortToArray(ChanB[i].AD_Offset, 		36 + i*struct_words, data);

				Calibration_Data.shortToArray(InterleaveChanA[i].Gain, 		38 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanA[i].StepGain,	40 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanA[i].In_Offset, 	42 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanA[i].AD_Offset, 	44 + i*struct_words, data);

				Calibration_Data.shortToArray(InterleaveChanB[i].Gain, 		46 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanB[i].StepGain, 	48 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanB[i].In_Offset, 	50 + i*struct_words, data);
				Calibration_Data.shortToArray(InterleaveChanB[i].AD_Offset, 	52 + i*struct_words, data);
			}

			// Records must end before these eight bytes, so 20 + 34 × count may be at most 8184,
			// giving at most 240 ranges.
			for (int i = 0; i < FeatureBits.Length; i++)
				data[data.Length - FeatureBits.Length + i] = FeatureBits[i];

			return data;
		}

		/// <summary>
		/// Linear search for an exact range value; with duplicates the first match wins, and an
		/// unlisted value throws instead of returning a default.
		/// </summary>
		public Calibration GetChanA(int InputRange)
		{
			for (int i = 0; i < InputRanges.Length; i++)
			{
				if (InputRange == InputRanges[i])
					return ChanA[i];
			}
			throw(new System.ApplicationException("Invalid InputRange"));
		}
		public Calibration GetChanB(int InputRange)
		{
			for (int i = 0; i < InputRanges.Length; i++)
			{
				if (InputRange == InputRanges[i])
					return ChanB[i];
			}
			throw(new System.ApplicationException("Invalid InputRange"));
		}
		public Calibration GetInterleaveChanA(int InputRange)
		{
			for (int i = 0; i < InputRanges.Length; i++)
			{
				if (InputRange == InputRanges[i])
					return InterleaveChanA[i];
			}
			throw(new System.ApplicationException("Invalid InputRange"));
		}
		public Calibration GetInterleaveChanB(int InputRange)
		{
			for (int i = 0; i < InputRanges.Length; i++)
			{
				if (InputRange == InputRanges[i])
					return InterleaveChanB[i];
			}
			throw(new System.ApplicationException("Invalid InputRange"));
		}

		private UInt16 GetRomUShort(int address, byte[] data)
		{
			UInt16 val = (UInt16) (data[address] | (data[address + 1] << 8));
			// FromEEPROMArray relies on this throw to detect erased or missing calibration and
			// switch to the defaults.
			if (val == 0xFFFF) //the calibration scheme never uses this value - it's invalid
				throw(new System.ApplicationException("Invalid Calibration Value at address " + address.ToString()));
			return val;
		}
	}
}
