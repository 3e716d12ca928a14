/*
 * Talks to an ADM1032 temperature monitor over an II2C bus, one register per transaction. The
 * constructor derives the read address from the write address and runs Setup at once, so creating
 * the object already writes configuration registers and can throw exADM1032. Each property get
 * performs a full bus read with no caching. WriteByte and ReadByte send STOP before throwing on
 * any failed step, so the bus is not left mid-transaction.
 */
using System;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// This class provides support for the ADM1032 I2C temperature monitor
	/// </summary>
	[Serializable]
	public class ADM1032
	{
		#region Private Constants

		// Read Registers
		private const byte ADM1032_R_LOCAL_TEMP = 0x00;
		private const byte ADM1032_R_EXT_TEMP_H = 0x01;
		private const byte ADM1032_R_STATUS = 0x02;
		private const byte ADM1032_R_CONFIG = 0x03;
		private const byte ADM1032_R_RATE = 0x04;
		private const byte ADM1032_R_LOCAL_LIMIT_HIGH_H = 0x05;
		private const byte ADM1032_R_LOCAL_LIMIT_LOW_H = 0x06;
		private const byte ADM1032_R_EXT_LIMIT_HIGH_H = 0x07;
		private const byte ADM1032_R_EXT_LIMIT_LOW_H = 0x08;

		// Write Registers
		private	const byte ADM1032_W_CONFIG = 0x09;
		private const byte ADM1032_W_RATE = 0x0a;
		private const byte ADM1032_W_LOCAL_HIGH_LIMIT_H = 0x0b;
		private const byte ADM1032_W_LOCAL_LOW_LIMIT_H = 0x0c;
		private const byte ADM1032_W_EXT_HIGH_LIMIT_H = 0x0d;
		private const byte ADM1032_W_EXT_LOW_LIMIT_H = 0x0e;
		private const byte ADM1032_W_ONE_SHOT = 0x0f;

		// Additional Internal Registers
		private const byte ADM1032_R_EXT_TEMP_L = 0x10;
		private const byte ADM1032_EXT_OFFSET_H = 0x11;
		private const byte ADM1032_EXT_OFFSET_L = 0x12;
		private const byte ADM1032_EXT_HIGH_LIMIT_L = 0x13;
		private const byte ADM1032_EXT_LOW_LIMIT_L = 0x14;
		private const byte ADM1032_EXT_THERM_LIMIT = 0x19;
		private const byte ADM1032_LOCAL_THERM_LIMIT = 0x20;
		private const byte ADM1032_THERM_HYSTERESIS = 0x21;
		private const byte ADM1032_CONSECUTIVE_ALERT = 0x22;
		private const byte ADM1032_R_MANUFACTURER = 0xfe;

		#endregion

		#region Private Variables
		private	II2C	i2c;
		/// <summary>
		/// RADDR is always WADDR+1: for example 0x30 gives 0x31, and 0xFF wraps to 0x00 through the
		/// byte cast.
		/// </summary>
		private byte	WADDR;
		private	byte	RADDR;
		#endregion
		
		#region Constructor
		/// <summary>
		/// Build the ADM1032 object
		/// </summary>
		public	ADM1032(II2C i2c,byte Address)
		{
			this.i2c=i2c;
			WADDR=Address;
			RADDR=(byte)(Address+1);
			Setup();
		}
		#endregion
		#region Private Functions
		/// <summary>
		/// A single transaction: START with the write address, then the register number, then the
		/// value, then STOP.
		/// </summary>
		private	void WriteByte(byte Addr, byte Val)
		{
			i2c.Data = WADDR;
			if (!i2c.send_cmd(I2C_CMD.START_WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Write Start Failed");
			}
			i2c.Data=Addr;
			if (!i2c.send_cmd(I2C_CMD.WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Write Failed");
			}
			i2c.Data=Val;
			if (!i2c.send_cmd(I2C_CMD.WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Write Failed");
			}
			i2c.send_cmd(I2C_CMD.STOP);
		}

		/// <summary>
		/// Two transactions: the first only sets the register pointer and stops, and the second
		/// starts with the read address and reads one byte. Only the START and pointer-write steps
		/// can throw; the value is taken from Data after READ_NA, whatever that command returns.
		/// </summary>
		private	byte ReadByte(byte Addr)
		{	byte	rv;
			i2c.Data = WADDR;
			if (!i2c.send_cmd(I2C_CMD.START_WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Write Start Failed");
			}
			i2c.Data =Addr;
			if (!i2c.send_cmd(I2C_CMD.WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Write Failed");
			}
			i2c.send_cmd(I2C_CMD.STOP);

			i2c.Data=RADDR;			
			if (!i2c.send_cmd(I2C_CMD.START_WRITE))
			{	i2c.send_cmd(I2C_CMD.STOP);
				throw new exADM1032("Read Start Failed");
			}
			
			i2c.send_cmd(I2C_CMD.READ_NA);
			rv=i2c.Data;

			i2c.send_cmd(I2C_CMD.STOP);
			return rv;
		}

		/// <summary>
		/// Runs inside the constructor, so a failing write propagates out of construction and no
		/// object is returned.
		/// </summary>
		private void Setup()
		{
			WriteByte(ADM1032_W_CONFIG, (byte)0x80);		// Reset Chip to startup condition
			WriteByte(ADM1032_W_RATE, (byte)6);				// Set sample time to 4 sec/sample
			WriteByte(ADM1032_EXT_THERM_LIMIT, (byte)105);	// External overtemp limit
			WriteByte(ADM1032_LOCAL_THERM_LIMIT, (byte)90);	// Local Overtemp limit
			WriteByte(ADM1032_THERM_HYSTERESIS, (byte)5);
		}
		#endregion

		#region	Public Data Members
		/// <summary>
		/// Returns the raw register byte without decoding; each access is a fresh bus read that can
		/// throw exADM1032.
		/// </summary>
		public byte Status
		{	get
			{	
				return	ReadByte(ADM1032_R_STATUS);
			}
		}

		/// <summary>
		/// Only the high-byte external temperature register is read.
		/// </summary>
		public byte Ext_Temp
		{	get
			{	
				return	ReadByte(ADM1032_R_EXT_TEMP_H);

			}
		}

		public byte Int_Temp
		{	get
			{	
				return	ReadByte(ADM1032_R_LOCAL_TEMP);
			}
		}

		public byte Manufacturer
		{	get
			{	
				return	ReadByte(ADM1032_R_MANUFACTURER);
			}
		}

		#endregion
	}
}
