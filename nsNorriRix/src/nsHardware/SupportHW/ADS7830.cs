using System;

namespace nsNorriRix.nsHardware.SupportHW
{
    public class exADS7830 : System.ApplicationException
    {
        public exADS7830() : base("Unknown ADS7830 Exception") { }
        public exADS7830(string s) : base(s) { }
    }

    [Serializable]
    public class ADS7830
    {
        private II2C i2c;
        private byte addr;

        public ADS7830(ref II2C bus, byte address) // Set I2C bus address         
        {
            addr = address;
            i2c = bus;
        }

        //---------------- Single Ended ADC Read, 8 Bit Resolution  Return value is unsigned
        public byte ReadADC(byte chan)
        {
            // write address byte and write bit
            i2c.Data = addr;
            if (!i2c.send_cmd(I2C_CMD.START))
                throw new exAD5315("I2C Addressing of ADS7830 address "
                    + addr.ToString("X2")
                    + " Failed");

            // start conversion
            byte cmd = (byte)(0x80 + 0x0C + ((chan << 3) & 0x30));
            cmd += (byte)((chan << 6) & 0x40);
            i2c.Data = cmd;
            if (!i2c.send_cmd(I2C_CMD.WRITE))
                throw new exAD5315("I2C Write to ADS7830 address "
                    + addr.ToString("X2")
                    + " Failed");

            // write address byte and read bit
            i2c.Data = (byte)(addr | 0x01);
            if (!i2c.send_cmd(I2C_CMD.START))
                throw new exAD5315("I2C Write to ADS7830 address for Read "
                    + addr.ToString("X2")
                    + " Failed");

            // get data back
            i2c.send_cmd(I2C_CMD.READ_NA);
            return i2c.Data;
        }

        //---------------- Return a value by array access. (eg.  ADC[12])
        public ushort this[byte index]
        {
            get
            { return ReadADC(index); }
        }
    }

}
