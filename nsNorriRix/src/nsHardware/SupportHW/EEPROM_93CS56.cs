using System;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap; 

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// This class provides full support for the AT93CS56 EEPROM in the
	/// PFC XMF unit.
	/// </summary>
	[Serializable]
	public class EEPROM_93CS56
	{
		public const int EEPROM_SIZE = 256;
		public byte[]		Data;

		/// <summary>
		/// Store the register interface and read the data from the EEPROM
		/// </summary>
		protected ISerialEEProm regs;

		public EEPROM_93CS56(ISerialEEProm regs)
		{
			this.regs = regs;
			
			Data = new byte[EEPROM_SIZE];

			Read();
		}

		private	void delay(int x)
		{ for (int i=0; i<x; i++)
			  {
			  byte b=regs.UPCLK;
			  }
		}

		public void SetData(byte[] Data)
		{
			if(Data.Length!=EEPROM_SIZE)
			{
				throw new exEEPROM93CS56("Data Array is different size than the EEPROM size.");
			}
			for(int x=0;x<EEPROM_SIZE;x++) this.Data[x]=Data[x];
		}

		// data is shifted from EEPROM
		private	byte shift_from_EEPROM()
		{	byte a=0;
			for (byte i=8; i>0; i--)
			{
				regs.UPCLK=0;
				delay(100);
				regs.UPCLK=1;
				delay(100);
				regs.UPCLK=0;
				delay(100);
				a<<=1;   
				if (regs.UPDATA!=0) a |=	1;

			}

			return a;
		}


		// data is shifted to EEPROM
		private	void shift_to_EEPROM(ushort data, int count)
		{
			for (int i=count; i>0; i--)
			{

				regs.UPDRIVE=(byte)((data&(1<<(i-1)))==0?0:1);
				regs.UPCLK=0;
				delay(100);
				regs.UPCLK=1;
				delay(100);
				regs.UPCLK=0;
				delay(100);
			}

		}

		// Read Stuff
		// ----------

		private	void Read()
		{
			// START SEQUENCE
			regs.UPCS=0;
			delay(100);
			regs.UPCS=1;
			delay(100);

			// READ COMMAND
			shift_to_EEPROM(0x0600,11);

			// READ ADDRESS FROM 0, 2bytes each (4 hex digits)
			for (int i=0; i<Data.Length; i++)	
			{
				Data[i]=shift_from_EEPROM();
			}

			// END SEQUENCE
			regs.UPCS=0;
			delay(100);

		}

		// Write stuff
		// -----------
		public void Write()
		{	
			// Enable EEPROM programming
			regs.UPEN=1;

			// START SEQUENCE
			regs.UPCS=1;
			delay(100);

			shift_to_EEPROM(0x04c0,11);

			// END SEQUENCE
			regs.UPCS=0;
			delay(100);

			for (int i=0; i<(Data.Length/2); i++)	
			{
				regs.UPCS=1;
				delay(100);
				shift_to_EEPROM((ushort)(0x500 | i),11);
				ushort d=(ushort)((Data[i*2]<<8) | Data[i*2+1]);
				shift_to_EEPROM(d,16);
				regs.UPCS=0;
				delay(100);
				regs.UPDRIVE=1;
				delay(100);
				regs.UPCS=1;
				while(regs.UPDATA==0) delay(100);
				regs.UPCS=0;
				delay(100);
			}

			// return the data pin as an input
			regs.UPCS=1;
			delay(100);
			shift_to_EEPROM(0x0400,11);
			regs.UPDRIVE=1;
			regs.UPCS=0;
			delay(100);

			// Disable EEPROM programming
			regs.UPEN=0;

		}

	}
}
