/*
 * Declares register, main control register and serial EEPROM access. Registers are addressed by
 * short and carry int values. Dispose is declared directly, since the interface does not extend
 * IDisposable.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    public interface ISIP
    {
        byte SIPEepromStatus();
        void WriteRegister(short reg, int value);
        int ReadRegister(short reg);
        void WriteMainControlRegister(short reg, int value);
        int ReadMainControlRegister(short reg);
        void SerialSIPEepromWrite(byte[] buffer);
        void SerialSIPEepromRead(byte[] buffer);
        void Dispose();
    }
}
