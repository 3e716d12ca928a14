/*
 * Copies the full contents of a 24xx02 EEPROM over I2C into a 256-byte array as soon as the object
 * is constructed. Callers then read bytes or 16-bit values from that array. The read first writes
 * word address 0 to the device's write address. It then restarts with the read address and streams
 * every byte, acknowledging all but the last. A failed start or address phase sends STOP and
 * throws exEEPROM24xx02.
 */
using System;
using nsNorriRix.nsAPI;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Thrown by EEPROM_24xx02.
	/// </summary>
	public class exEEPROM24xx02 : System.ApplicationException
	{
		public exEEPROM24xx02():base("Unknown EEPROM SPD Exception") {}
		public exEEPROM24xx02(string s):base(s) {}
	}

	/// <summary>
	/// This class manages read and write of EEPROM devices that contain the SPD
	/// </summary>
	[Serializable]
	public class EEPROM_24xx02
	{
		public const int EEPROM_SIZE = 256;
		private const int PAGE_SIZE = 32;

		private II2C i2c;
		private byte WADDR;
		/// <summary>
		/// RADDR is Address plus one. With an even Address such as 0xA0 this gives 0xA1, the same
		/// device address with the I2C read bit set.
		/// </summary>
		private byte RADDR;
		public byte[] Data;

		public byte this[byte index]
		{
			get {return this.Data[index];}
			set	{this.Data[index] = value;}
		}


		public EEPROM_24xx02(II2C i2c, byte Address)
		{
			this.i2c = i2c;
			this.WADDR = Address;
			this.RADDR = (byte)(Address+1);
			this.Data = new byte[EEPROM_SIZE];
			this.Read();
		}

		/// <summary>
		/// Little-endian: the byte at ByteAddress is the low half. For example, Data[4]=0x34 and
		/// Data[5]=0x12 give 0x1234. ByteAddress must be at most 254, or Data is indexed past its
		/// end.
		/// </summary>
		public ushort GetShort(int ByteAddress)
		{
			ushort ret = (ushort)((this.Data[ByteAddress+1]<<8)+this.Data[ByteAddress]);
			return ret;
		}
		private void Read()
		{
			i2c.Data		= WADDR;
			if(!i2c.send_cmd(I2C_CMD.START))
			{
				i2c.send_cmd(I2C_CMD.STOP);
				throw new exEEPROM24xx02("EEPROM Read Failed");
			}
			i2c.Data = 0;
			if(!i2c.send_cmd(I2C_CMD.WRITE))
			{
				i2c.send_cmd(I2C_CMD.STOP);
				throw new exEEPROM24xx02("EEPROM Read Failed");
			}

			i2c.Data		= RADDR;
			if(!i2c.send_cmd(I2C_CMD.START))
			{
				i2c.send_cmd(I2C_CMD.STOP);
				throw new exEEPROM24xx02("EEPROM Read Failed");
			}
			// Bytes 0 to 254 are read with ACK so the device keeps sending. The final byte is read
			// with NACK to end the transfer.
			for(int i=0;i<EEPROM_SIZE-1;i++)
			{
				i2c.send_cmd(I2C_CMD.READ | I2C_CMD.SEND_ACK);
				this.Data[i] = i2c.Data;
			}
			i2c.send_cmd(I2C_CMD.READ_NA);
			this.Data[EEPROM_SIZE-1] = i2c.Data;
		}
	}
}
