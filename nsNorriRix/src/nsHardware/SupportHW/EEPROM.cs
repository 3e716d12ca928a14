/*
 * Keeps an in-memory copy of an 8192-byte serial EEPROM reached through an ISIP object and edits
 * its layout in place. The constructor loads the image, Read reloads it, and Write sends the whole
 * buffer back, so edits stay in memory until Write is called. Byte 0 holds the 0x5a marker, byte 1
 * two load flags, bytes 2-3 the byte length of a table of 6-byte address/value entries, then a
 * 2-byte count and that many shared memory bytes.
 */
using System;

namespace nsNorriRix.nsHardware.SupportHW
{
 
	/// <summary>
	/// Summary description for exAT25640.
	/// </summary>
	public class exAT25640 : System.ApplicationException
	{
		public exAT25640() : base("Unknown AD25640 Exception") {}
		public exAT25640(string s) : base(s) {}
	}


	/// <summary>
	/// Summary description for EEPROM_AT25640.
	/// </summary>
    [Serializable] 
	public class EEPROM_AT25640
	{
		public const int EEPROM_SIZE = 8192;
		private byte[] EEPROM;
		private ISIP plx;

		/// <summary>
		/// Throws exAT25640 when SIPEepromStatus returns anything but 0; otherwise fills the buffer
		/// with the device contents.
		/// </summary>
		public EEPROM_AT25640(ISIP plx)
		{
			this.EEPROM = new byte[EEPROM_SIZE];
            this.plx = plx;

            // First, make sure the EEPROM is there	
            byte status = plx.SIPEepromStatus();
            if (status == 0)
            {
                // Read the whole thing
                plx.SerialSIPEepromRead(EEPROM);
            }
            else
                throw new exAT25640("SIP EEPROM not found!");
		}

		~EEPROM_AT25640()
		{
			this.plx = null;
		}

		public void Read()
		{
			// Now read data
			plx.SerialSIPEepromRead(EEPROM);
		}

		/// <summary>
		/// Two entries (CrCount 12) and 8 data bytes give 4+12+2+8 = 26; an image without the
		/// marker gives 0.
		/// </summary>
		public int DataLength
		{
			get
			{
				if (IsValid)
					return 4 + CrCount + 2 + SmCount;
				else
					return 0;
			}
		}

		/// <summary>
		/// Flags value 3 turns on both load flags, and zeroing bytes 2-5 empties the table and the
		/// shared memory; only the buffer changes until Write.
		/// </summary>
		public void Clear()
		{
			EEPROM[0] = 0x5a; // Put Header in EEPROM
			EEPROM[1] = 3;
			EEPROM[2] = 0;
			EEPROM[3] = 0;
			EEPROM[4] = 0;
			EEPROM[5] = 0;
		}

		public void Write()
		{
			plx.SerialSIPEepromWrite(EEPROM);
		}

		/// <summary>
		/// Returns the buffer itself, so changes made through it go out with the next Write.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return EEPROM;
			}
		}

		public bool IsValid
		{
			get
			{
				if (EEPROM[0] == 0x5a)
					return true;
                else
					return false;
			}
		}

		/// <summary>
		/// Bit 1 of byte 1; reads false without the marker, and the setter keeps the other bits.
		/// </summary>
		public bool LoadSharedMemory
		{
			get
			{
				if (IsValid)
				{
					if ((EEPROM[1] & 0x2) != 0)
						return true;
				}

				return false;
			}
			set
			{
				if (value)
				{
					EEPROM[1] |= 0x2;
				}
				else
				{
					EEPROM[1] &= 0xfd;
				}
			}
		}
		/// <summary>
		/// Bit 0 of byte 1, handled like LoadSharedMemory.
		/// </summary>
		public bool LoadConfigRegs
		{
			get
			{
				if (IsValid)
				{
					if ((EEPROM[1] & 0x1) != 0)
						return true;
				}

				return false;
			}
			set
			{
				if (value)
				{
					EEPROM[1] |= 0x1;
				}
				else
				{
					EEPROM[1] &= 0xfe;
				}
			}
		}

		/// <summary>
		/// Table length in bytes, not entries, little-endian: bytes 0x0C, 0x00 give 12, which is
		/// two entries.
		/// </summary>
		private short CrCount
		{
			get
			{
				if (IsValid)
				{
					int offset = 2;
					return (short) (EEPROM[offset] + (EEPROM[offset+1] << 8));
				}
				else
					return 0;
			}
			set
			{
				int offset = 2;
				EEPROM[offset] = (byte) ((0x00FF & (value)));
				EEPROM[offset+1] = (byte) ((0xFF00 & (value)) >> 8);
			}
		}

		/// <summary>
		/// Stored right after the table, so its position moves whenever CrCount changes.
		/// </summary>
		private short SmCount
		{
			get
			{
				if (IsValid)
				{
					int offset = 4 + this.CrCount;
					return (short) (EEPROM[offset] + (EEPROM[offset+1] << 8));
				}
				else
					return 0;

			}
			set
			{
				int offset = 4 + this.CrCount;
				EEPROM[offset] = (byte) ((0x00FF & (value)));
				EEPROM[offset+1] = (byte) ((0xFF00 & (value)) >> 8);
			}
		}

		/// <summary>
		/// The entry overwrites where the count and data start, so the data is copied out first and
		/// written back after CrCount grows. Returns the entry count: the first add returns 1, but
		/// that entry's index is 0.
		/// </summary>
		public int AddAddress(short address, int value)
		{
			if (IsValid)
			{
				byte[] sm = this.SharedMemory;
				int offset = 4 + this.CrCount;
			
				EEPROM[offset] = (byte) (address & 0xff);
				EEPROM[offset+1] = (byte) ((address&0xff00)>>8);
				EEPROM[offset+2] = (byte) (value & 0xff);
				EEPROM[offset+3] = (byte) ((value&0xff00)>>8);
				EEPROM[offset+4] = (byte) ((value&0xff0000)>>16);
				EEPROM[offset+5] = (byte) ((value&0xff000000)>>24);
                this.CrCount += 6;
				this.SharedMemory = sm;
                return this.CrCount / 6;
			}
			return 0;
		}

		/// <summary>
		/// Zero-based index; anything outside 0 to CrCount/6 - 1, negatives included, is ignored.
		/// </summary>
		public void UpdateAddress(int index, short address, int value)
		{
			if (IsValid)
			{
                int offset = 4 + index * 6;

                if ((offset >= 4) && (offset < (4 + this.CrCount)))
				{
					EEPROM[offset] = (byte) (address & 0xff);
					EEPROM[offset+1] = (byte) ((address&0xff00)>>8);
					EEPROM[offset+2] = (byte) (value & 0xff);
					EEPROM[offset+3] = (byte) ((value&0xff00)>>8);
					EEPROM[offset+4] = (byte) ((value&0xff0000)>>16);
					EEPROM[offset+5] = (byte) ((value&0xff000000)>>24);
				}
			}
		}

		public void DeleteAddress(int index)
		{
			if (IsValid)
			{
                int offset = 4 + index * 6;

                if ((offset >= 4) && (offset < (4 + this.CrCount)))
				{
					int end = 4+this.CrCount+2+SmCount;
					// Moves every byte from the entry through the end of the data down by 6 and
					// zeroes the vacated bytes, so the count and data still follow the shortened
					// table.
					for (int i=offset; i<end; i++)
					{
						EEPROM[i] = EEPROM[i+6];
						EEPROM[i+6] = 0;
					}
					this.CrCount -= 6;
				}
			}
		}

		/// <summary>
		/// Deletes entry 0 until the table is empty.
		/// </summary>
		public void ClearAddresses()
		{
			while (this.CrCount > 0)
			{
				DeleteAddress(0);
			}
		}

		public byte[] SharedMemory
		{
			get
			{
				// Null when the count is 0 or the marker is missing; otherwise a copy.
				byte[] sm = null;
				if (this.SmCount > 0)
				{
					sm = new byte[this.SmCount];
					for (int i=0; i<SmCount; i++)
					{
						sm[i] = EEPROM[4+this.CrCount + 2 + i];
					}
				}

				return sm;
			}
			set
			{
				int offset = 4 + this.CrCount + 2;
				if (value != null)
				{
					int length = value.Length;
					for (int i=offset; i<offset+length; i++)
						EEPROM[i] = value[i-offset];
					// An odd length gets a trailing zero byte, but the stored count stays the
					// unpadded length.
					if (length%2 == 1)
					{
						EEPROM[offset+length] = 0;
						length++;
					}
					// The old count is still in place here, so bytes left by a longer earlier
					// value are zeroed: 10 old bytes and 4 new clear positions 4 to 9.
					for (int i=offset+value.Length; i<Math.Min(offset+this.SmCount, EEPROM_SIZE); i++)
						EEPROM[i] = 0; // clear out rest of sm
					this.SmCount = (short) value.Length;
				}
				else
				{
					// Null zeroes the old data and sets the count to 0.
					for (int i=offset; i<offset+this.SmCount; i++)
						EEPROM[i] = 0; // clear out rest of sm
					this.SmCount = 0;
				}
			}
		}

	}
}
