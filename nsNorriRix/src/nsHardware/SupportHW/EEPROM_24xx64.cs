/*
 * Mirrors an 8192-byte I2C memory chip in the public Data buffer. The constructor fills the buffer
 * with one sequential read from address 0. Callers then edit it directly or through SetData, and
 * Write sends the whole buffer back in 16-byte pages. Each page write first polls the chip until
 * it acknowledges again, so pages go out one after another with no fixed delays. A bus failure
 * issues a stop and throws exEEPROM24xx64.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
	#region Using Directives
	using System;
	#endregion
	[Serializable]
	public class EEPROM_24xx64
	{

        public const int EEPROM_SIZE  = 8192;
        public const int PAGE_SIZE    = 16;
        const byte WADDR    = 0xA0;
        const byte RADDR    = 0xA1;

        private II2C i2c;

        /// <summary>
        /// Shared image of the whole chip that Read fills, GetShort reads and Write sends; edits
        /// stay local until Write runs.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Construction itself performs bus traffic and throws if the chip does not answer.
        /// </summary>
        public EEPROM_24xx64(II2C i2c){ this.i2c = i2c; Data = new byte[EEPROM_SIZE]; Read(); }

        /// <summary>
        /// Little-endian: Data[10]=0x34 and Data[11]=0x12 give 0x1234; Address may be at most 8190.
        /// </summary>
        public ushort GetShort(int Address) { return (ushort)((Data[Address+1]<<8) + Data[Address]); }

        public void SetData(byte[] Data)
        {
            // A longer array is accepted, and only its first 8192 bytes are copied.
            if (Data.Length < EEPROM_SIZE) {throw new exEEPROM24xx64("Data Array is smaller than the EEPROM size.");}
            for (int loop=0; loop<EEPROM_SIZE; loop++) this.Data[loop] = Data[loop];
        }

        void wait_write_end()
        {
            i2c.Data = WADDR;
            // Repeats until the chip acknowledges its write address, which it does only once its
            // previous write cycle has ended; a chip that never answers keeps this loop running.
            do {} while (!i2c.send_cmd(8)); // Issue Start and WADDR
            i2c.send_cmd(12); // Issue Stop
        }

        /// <summary>
        /// Sends the 16 buffered bytes that start at address, and either returns true or throws.
        /// Example: 0x24 &amp; 0xF = 4, so 0x24 throws, while 0x20 passes.
        /// </summary>
        public bool write_page(int address)
        {
            // Address must start at a page boundary
            if ((address & (PAGE_SIZE-1)) != 0) throw new exEEPROM24xx64("Page Address must be aligned in write_page: " + address.ToString("X"));

            wait_write_end();

            // On every failed step a stop is issued before the throw.
            i2c.Data = WADDR; if (!i2c.send_cmd(8))  {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Write Failed");} // Issue Start and WADDR
            i2c.Data = (byte)((address & 0xff00)>>8); if (!i2c.send_cmd(0))  {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Write Failed");} // Issue Address Hi
            i2c.Data = (byte)(address & 0xff);        if (!i2c.send_cmd(0))  {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Write Failed");} // Issue Address Lo
            
            // Only 15 bytes go through this loop; the last byte is sent below together with the
            // stop.
            for (int loop=0; loop<PAGE_SIZE-1; loop++) 
            {
                i2c.Data = Data[address+loop]; 
                if (!i2c.send_cmd(0))  {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Write Failed to Write Data");} // Issue Byte
            }
            i2c.Data = Data[address+PAGE_SIZE-1]; i2c.send_cmd(4); // Issue Stop
            return true;
        }

        public void Write()
        {
            // Writes 512 pages, and each write_page waits for the previous page's write cycle to
            // finish.
            for (int loop=0; loop<EEPROM_SIZE; loop+=PAGE_SIZE) 
            { write_page(loop);} 
        }

        public void Read()
        {
            i2c.Data = WADDR; 
            if (!i2c.send_cmd(8)) {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Read Failed");}// Issue Start and WADDR
            // The two zero address bytes set the start position to 0 before the repeated start
            // switches the chip to reading.
            i2c.Data = 0x00;                  
            if (!i2c.send_cmd(0)) {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Read Failed");}// Issue Address
            i2c.Data = 0x00;                  
            if (!i2c.send_cmd(0)) {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Read Failed");}// Issue Address
            i2c.Data = RADDR;                
            if (!i2c.send_cmd(8))  {i2c.send_cmd(4); throw new exEEPROM24xx64("EEPROM Read Failed");}// Issue Start and RADDR

            // Reads run on sequentially, so this pass fills Data from 0 to 8190.
            for (int loop=0; loop<EEPROM_SIZE-1; loop++) 
            {
                i2c.send_cmd(3); Data[loop] = i2c.Data;  
            } 
            i2c.send_cmd(5); Data[EEPROM_SIZE-1] = i2c.Data; // Last Byte requires NAK and Stop
        }
	}
}
