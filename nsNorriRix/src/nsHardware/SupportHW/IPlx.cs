/*
 * Declares the hardware access contract that IPlx gives its callers. IPlx inherits ISizedRegister,
 * so any implementer must also provide byte, ushort and uint register reads and writes by address.
 * It inherits IDisposable as well, so callers must release it. DMA channels are managed through
 * calls that each return a RETURN_CODE.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    using System;

    public enum eEEPROM_TYPE
    {
        Eeprom93CS46 = 0,
        Eeprom93CS56 = 1,
        Eeprom93CS66 = 2,
        EepromX24012 = 3,
        EepromX24022 = 4,
        EepromX24042 = 5,
        EepromX24162 = 6,
        /// <summary>
        /// Values 0 to 6 name seven EEPROM parts, and 7 marks any part outside that set.
        /// </summary>
        EEPROM_UNSUPPORTED = 7
    }

    public interface IPlx : ISizedRegister,IDisposable
    {
        void BurstOff();
        void BurstOn();
        /// <summary>
        /// This pointer overload runs alongside the byte array overload, and Size is passed
        /// separately from the buffer.
        /// </summary>
        unsafe void DoDMATransferWithSize(void* buffer, int Size);
        void DoDMATransferWithSize(byte[] buffer, int Size);
        RETURN_CODE DmaClose(int Channel);
        RETURN_CODE DmaControl(int Channel, eDMA_COMMAND Cmd);
        RETURN_CODE DmaOpen(int Channel);
        RETURN_CODE DmaStatus(int Channel);
        uint FPGAAddress();
        uint Get_PLX_uint(int Address);
        string PLXDumpRegs();
        byte PLXReadByte(int address);
        void Reset();
        void SerialEepromRead(byte[] buffer);
        void SerialEepromWrite(byte[] buffer);
        void Set_PLX_uint(int Address, uint V);
        void SetDMADesc(int val);
        void SoftReset();

        int[] PciConfigRegs { get; }
    }
    /// <summary>
    /// Values are not in declaration order, and each RBW member is its plain size plus 3: WORD 1 +
    /// 3 = RBW_WORD 4.
    /// </summary>
    public enum eREG_SIZE
    {
        BYTE = 0,
        RBW_BYTE = 3,
        RBW_LONG = 5,
        RBW_WORD = 4,
        LONG = 2,
        WORD = 1
    }


    public interface ISizedRegister
    {
        byte Get_byte(int Address);
        uint Get_uint(int Address);
        ushort Get_ushort(int Address);
        void Set_byte(int Address, byte V);
        void Set_uint(int Address, uint V);
        void Set_ushort(int Address, ushort V);
    }
}
