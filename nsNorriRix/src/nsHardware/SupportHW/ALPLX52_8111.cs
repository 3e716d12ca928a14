/*
 * Drives a PCI bridge chip through the native PlxApi521 library. The constructor finds the board
 * by index and opens a handle kept in Device; every later native call passes that handle by
 * reference, and Dispose closes it. Native status codes are translated into the shared RETURN_CODE
 * enum. Registers are reached directly or through an index/data pair at 0x84 and 0x88. The serial
 * EEPROM is driven one byte at a time through 0x88, and each step waits for bit 19 to clear. The
 * EEPROM image is a marker byte, one more byte, then two length-prefixed blocks, and both the read
 * and write methods walk that layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
    public class ALPLX52_8111 : ISIP, IDisposable
    {
        #region "SIP Manager Wrapper Classes"
        [DllImport("PlxApi521.dll")]
        private static extern RETURN_CODE_52 PlxPci_DeviceFind(ref DEVICE_KEY_52 pDevice, SByte DeviceNumber);
        [DllImport("PlxApi521.dll")]
        private static extern RETURN_CODE_52 PlxPci_DeviceOpen(ref DEVICE_KEY_52 pDevice, out DEVICE_OBJECT_52 pHandle);
        [DllImport("PlxApi521.dll")]
        private static extern RETURN_CODE_52 PlxPci_DeviceClose(ref DEVICE_OBJECT_52 pDevice);
        [DllImport("PlxApi521.dll")]
        private static extern RETURN_CODE_52 PlxPci_PciRegisterWriteFast(ref DEVICE_OBJECT_52 pDevice, Int16 offset, Int32 value);
        /// <summary>
        /// Returns the register value and reports status through a pointer, which is why this
        /// method and its callers are unsafe.
        /// </summary>
        [DllImport("PlxApi521.dll")]
        private static extern unsafe Int32 PlxPci_PciRegisterReadFast(ref DEVICE_OBJECT_52 pDevice, Int16 offset, RETURN_CODE_52* pRet);

        /// <summary>
        /// Translates by name, not by number, because the native codes start at 512. Both
        /// scatter-gather page errors and any unlisted value become ApiFailed; since every path
        /// assigns rc, the initial cast is always replaced.
        /// </summary>
        private static RETURN_CODE ConvertReturnCode(RETURN_CODE_52 ret)
        {
            RETURN_CODE rc = (RETURN_CODE)ret;
            switch (ret)
            {
                case RETURN_CODE_52.ApiConfigAccessFailed: rc = RETURN_CODE.ApiConfigAccessFailed; break;
                case RETURN_CODE_52.ApiDmaChannelInvalid: rc = RETURN_CODE.ApiDmaChannelInvalid; break;
                case RETURN_CODE_52.ApiDmaChannelUnavailable: rc = RETURN_CODE.ApiDmaChannelUnavailable; break;
                case RETURN_CODE_52.ApiDmaCommandInvalid: rc = RETURN_CODE.ApiDmaCommandInvalid; break;
                case RETURN_CODE_52.ApiDmaDone: rc = RETURN_CODE.ApiDmaDone; break;
                case RETURN_CODE_52.ApiDmaInProgress: rc = RETURN_CODE.ApiDmaInProgress; break;
                case RETURN_CODE_52.ApiDmaInvalidChannelPriority: rc = RETURN_CODE.ApiDmaInvalidChannelPriority; break;
                case RETURN_CODE_52.ApiDmaPaused: rc = RETURN_CODE.ApiDmaPaused; break;
                case RETURN_CODE_52.ApiDmaSglPagesGetError: rc = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_52.ApiDmaSglPagesLockError: rc = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_52.ApiFailed: rc = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_52.ApiHSNotSupported: rc = RETURN_CODE.ApiHSNotSupported; break;
                case RETURN_CODE_52.ApiInsufficientResources: rc = RETURN_CODE.ApiInsufficientResources; break;
                case RETURN_CODE_52.ApiInvalidAccessType: rc = RETURN_CODE.ApiInvalidAccessType; break;
                case RETURN_CODE_52.ApiInvalidAddress: rc = RETURN_CODE.ApiInvalidAddress; break;
                case RETURN_CODE_52.ApiInvalidBusIndex: rc = RETURN_CODE.ApiInvalidBusIndex; break;
                case RETURN_CODE_52.ApiInvalidData: rc = RETURN_CODE.ApiInvalidData; break;
                case RETURN_CODE_52.ApiInvalidDeviceInfo: rc = RETURN_CODE.ApiInvalidDeviceInfo; break;
                case RETURN_CODE_52.ApiInvalidDriverVersion: rc = RETURN_CODE.ApiInvalidDriverVersion; break;
                case RETURN_CODE_52.ApiInvalidHandle: rc = RETURN_CODE.ApiInvalidHandle; break;
                case RETURN_CODE_52.ApiInvalidIndex: rc = RETURN_CODE.ApiInvalidIndex; break;
                case RETURN_CODE_52.ApiInvalidIopSpace: rc = RETURN_CODE.ApiInvalidIopSpace; break;
                case RETURN_CODE_52.ApiInvalidOffset: rc = RETURN_CODE.ApiInvalidOffset; break;
                case RETURN_CODE_52.ApiInvalidPciSpace: rc = RETURN_CODE.ApiInvalidPciSpace; break;
                case RETURN_CODE_52.ApiInvalidPowerState: rc = RETURN_CODE.ApiInvalidPowerState; break;
                case RETURN_CODE_52.ApiInvalidSize: rc = RETURN_CODE.ApiInvalidSize; break;
                case RETURN_CODE_52.ApiLastError: rc = RETURN_CODE.ApiLastError; break;
                case RETURN_CODE_52.ApiMuFifoEmpty: rc = RETURN_CODE.ApiMuFifoEmpty; break;
                case RETURN_CODE_52.ApiMuFifoFull: rc = RETURN_CODE.ApiMuFifoFull; break;
                case RETURN_CODE_52.ApiNoActiveDriver: rc = RETURN_CODE.ApiNoActiveDriver; break;
                case RETURN_CODE_52.ApiNullParam: rc = RETURN_CODE.ApiNullParam; break;
                case RETURN_CODE_52.ApiPowerDown: rc = RETURN_CODE.ApiPowerDown; break;
                case RETURN_CODE_52.ApiSuccess: rc = RETURN_CODE.ApiSuccess; break;
                case RETURN_CODE_52.ApiUnsupportedFunction: rc = RETURN_CODE.ApiUnsupportedFunction; break;
                case RETURN_CODE_52.ApiVPDNotSupported: rc = RETURN_CODE.ApiVPDNotSupported; break;
                case RETURN_CODE_52.ApiWaitCanceled: rc = RETURN_CODE.ApiWaitCanceled; break;
                case RETURN_CODE_52.ApiWaitTimeout: rc = RETURN_CODE.ApiWaitTimeout; break;
                default: rc = RETURN_CODE.ApiFailed; break;
            }
            return rc;
        }

        private static RETURN_CODE Find(ref DEVICE_KEY_52 pDevice, SByte DeviceNumber)
        {
            return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice, DeviceNumber));
        }

        private RETURN_CODE Open(ref DEVICE_KEY_52 pDevice, out DEVICE_OBJECT_52 pHandle)
        {
            RETURN_CODE rc = ConvertReturnCode(PlxPci_DeviceOpen(ref pDevice, out pHandle));
            return (rc);
        }

        private RETURN_CODE Close(ref DEVICE_OBJECT_52 pDevice)
        {
            return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
        }

        private long boardNumber;

        /// <summary>
        /// Throws exPLXNotFound when no device matches this index and exPLXOpenFailed when opening
        /// fails, so a constructed instance always holds an open handle. The index is narrowed to
        /// SByte, so 128 would wrap to -128.
        /// </summary>
        public ALPLX52_8111(long boardNumber)
        {
            this.boardNumber = boardNumber;
            // The arrays are sized to the SizeConst of their ByValArray attributes; the marshaller
            // needs that exact length to lay out the struct.
            Device = new DEVICE_OBJECT_52();
            Device.PciBar = new PLX_PCI_BAR_PROP_52[6];
            Device.PciBarVa = new ulong[6];
            Device.BarMapRef = new SByte[6];
            Device.Reserved = new UInt32[8];

            DEVICE_KEY_52 Key = new DEVICE_KEY_52();
            // Only VendorId and DeviceId carry specific values; every other key field is -1.
            // GetNumberofBoards builds the same key.
            Key.IsValidTag = 0xFFFFFFFF;
            Key.bus = -1;
            Key.slot = -1;
            Key.function = -1;
            Key.VendorId = 0x10B5;
            Key.DeviceId = 0x8111;
            Key.SubVendorId = -1;
            Key.SubDeviceId = -1;
            Key.Revision = -1;
            Key.ApiIndex = -1;
            Key.DeviceNumber = -1;
            RETURN_CODE rc;
            // Key is passed by ref, so whatever Find writes into it is what Open receives.
            rc = Find(ref Key, (SByte)boardNumber);
            if (rc != RETURN_CODE.ApiSuccess)
                throw new exPLXNotFound();
            rc = Open(ref Key, out Device);
            if (rc != RETURN_CODE.ApiSuccess)
                throw new exPLXOpenFailed();
        }

        /// <summary>
        /// Close errors are swallowed so that Dispose, which the finalizer also calls, never
        /// throws. SuppressFinalize stops the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Close(ref Device);
            }
            catch { }
            GC.SuppressFinalize(this);
        }

        ~ALPLX52_8111()
        {
            Dispose();
        }
        // --------------------------------------------------------

        private DEVICE_OBJECT_52 Device;
        [StructLayout(LayoutKind.Sequential)]
        private struct PHYSICAL_MEM_52
        {
            public UInt64 UserAddr;
            public UInt64 PhysicalAddr;
            public UInt64 CpuPhysical;
            public UInt32 Size;
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct PLX_PCI_BAR_PROP_52
        {
            public UInt32 BarValue;
            public UInt64 Physical;
            public UInt64 Size;
            public SByte BITS;

        }
        private enum ePlxApiMethod
        {
            PLX_API_METHOD_DRIVER = 0x0,
            PLX_API_METHOD_I2C_AARDVARK = 0x1
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_KEY_52
        {
            public UInt32 IsValidTag;
            public SByte bus;
            public SByte slot;
            public SByte function;
            public Int16 VendorId;
            public UInt16 DeviceId;
            public Int16 SubVendorId;
            public Int16 SubDeviceId;
            public SByte Revision;
            public SByte ApiIndex;
            public SByte DeviceNumber;
        }
        /// <summary>
        /// Sequential layout means field order and array sizes determine the bytes the native calls
        /// see; reordering or resizing any field changes that layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_OBJECT_52
        {
            public UInt32 IsValidTag;
            public ePlxApiMethod ApiMethod;
            public DEVICE_KEY_52 Key;
            public IntPtr hDevice;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public PLX_PCI_BAR_PROP_52[] PciBar;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ulong[] PciBarVa;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public SByte[] BarMapRef;
            public uint PlxChipType;
            public SByte PlxRevision;
            private PHYSICAL_MEM_52 CommonBuffer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] Reserved;
        }
        /// <summary>
        /// Values run consecutively from ApiSuccess = 512, so inserting or reordering a member
        /// shifts every later code.
        /// </summary>
        private enum RETURN_CODE_52 : int
        {
            ApiSuccess = 512,
            ApiFailed,
            ApiNullParam,
            ApiUnsupportedFunction,
            ApiNoActiveDriver,
            ApiConfigAccessFailed,
            ApiInvalidDeviceInfo,
            ApiInvalidDriverVersion,
            ApiInvalidOffset,
            ApiInvalidData,
            ApiInvalidSize,
            ApiInvalidAddress,
            ApiInvalidAccessType,
            ApiInvalidIndex,
            ApiInvalidPowerState,
            ApiInvalidIopSpace,
            ApiInvalidHandle,
            ApiInvalidPciSpace,
            ApiInvalidBusIndex,
            ApiInsufficientResources,
            ApiWaitTimeout,
            ApiWaitCanceled,
            ApiDmaChannelUnavailable,
            ApiDmaChannelInvalid,
            ApiDmaDone,
            ApiDmaPaused,
            ApiDmaInProgress,
            ApiDmaCommandInvalid,
            ApiDmaInvalidChannelPriority,
            ApiDmaSglPagesGetError,
            ApiDmaSglPagesLockError,
            ApiMuFifoEmpty,
            ApiMuFifoFull,
            ApiPowerDown,
            ApiHSNotSupported,
            ApiVPDNotSupported,
            ApiLastError
        }
        #endregion

        /// <summary>
        /// Counts devices by asking Find for index 0, 1, 2 and so on until one fails. With two
        /// boards, indexes 0 and 1 succeed and 2 fails, giving 2. A fresh key is built on each pass
        /// because Find takes it by ref. Any exception, such as the native library failing to load,
        /// makes the result 0.
        /// </summary>
        public static long GetNumberofBoards()
        {
            long num = 0;
            try
            {
                RETURN_CODE rc = RETURN_CODE.ApiSuccess;
                int cnt = 0;
                while (rc == RETURN_CODE.ApiSuccess)
                {
                    DEVICE_KEY_52 Key = new DEVICE_KEY_52();
                    Key.IsValidTag = 0xFFFFFFFF;
                    Key.bus = -1;
                    Key.slot = -1;
                    Key.function = -1;
                    Key.VendorId = 0x10B5;
                    Key.DeviceId = 0x8111;
                    Key.SubVendorId = -1;
                    Key.SubDeviceId = -1;
                    Key.Revision = -1;
                    Key.ApiIndex = -1;
                    Key.DeviceNumber = -1;
                    rc = Find(ref Key, (SByte)cnt);
                    if (rc == RETURN_CODE.ApiSuccess)
                    {
                        ++cnt;
                        ++num;
                    }
                }
            }
            catch
            {
                num = 0;
            }
            return num;
        }

        public void Reset()
        {
        }
        #region "SIP Manager Support Functions"
        public void WriteRegister(Int16 reg, int val)
        {
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, reg, val);
        }
        /// <summary>
        /// The register number goes to 0x84 first, then the value to 0x88. Swapping the two writes
        /// would send val to whatever register 0x84 last selected.
        /// </summary>
        public void WriteMainControlRegister(Int16 reg, Int32 val)
        {
            PlxPci_PciRegisterWriteFast(ref Device, 0x84, reg);
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x88, val);
        }
        /// <summary>
        /// The status lands in ret through the pointer; only the register value is returned.
        /// </summary>
        public unsafe int ReadRegister(Int16 reg)
        {
            int res = 0;
            RETURN_CODE_52 ret;
            res = PlxPci_PciRegisterReadFast(ref Device, reg, &ret);
            return res;
        }
        /// <summary>
        /// Reads through the same index/data pair as WriteMainControlRegister: select via 0x84,
        /// then read 0x88.
        /// </summary>
        public unsafe int ReadMainControlRegister(Int16 reg)
        {
            int res = 0;
            PlxPci_PciRegisterWriteFast(ref Device, 0x84, reg);
            RETURN_CODE_52 ret;
            res = PlxPci_PciRegisterReadFast(ref Device, 0x88, &ret);
            return res;
        }
        public void SIPEnable()
        {
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x84, 0x1004); // ENABLE SIP MANAGER
        }
        /// <summary>
        /// Enables SIP mode itself before asking for the status byte, so no earlier SIPEnable call
        /// is needed.
        /// </summary>
        public byte SIPEepromStatus()
        {
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x84, 0x1004); // ENABLE SIP MANAGER
            return EEStatus();
        }
        /// <summary>
        /// Works out the image length from the buffer itself: it skips bytes 0-1, then reads two
        /// blocks, each led by a low-byte-first 16-bit length. Lengths 10 and 4 give 2 + (2 + 10) +
        /// (2 + 4) = 20 bytes, written from index 0. The buffer must hold that many bytes, or
        /// indexing throws.
        /// </summary>
        public void SerialSIPEepromWrite(byte[] buffer)
        {
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x84, 0x1004); // ENABLE SIP MANAGER

            int ptr = 2;
            int len;
            // Low byte first: buffer[2] = 0x10 and buffer[3] = 0x01 give 16 + 256 = 272.
            len = buffer[ptr] + (buffer[ptr + 1] << 8);
            ptr += 2 + len;
            len = buffer[ptr] + (buffer[ptr + 1] << 8);
            ptr += 2 + len;
            for (int i = 0; i < ptr; i++)
            {
                // At each 32-byte boundary the sequence restarts with the new offset: bytes 0-31
                // follow offset 0, bytes 32-63 follow offset 32, and so on.
                if ((i % 32) == 0)
                {
                    // must write enable on each page
                    EEWriteEnable(i);
                    Thread.Sleep(100);
                    EEWriteEnable(i); // retry some cases seeing some failure
                    Thread.Sleep(100);
                    EEWriteEnable(i);
                    Thread.Sleep(100);

                }
                // Bytes between boundaries stream without further addressing, continuing the
                // sequence EEWriteEnable opened.
                EEWriteByte(buffer[i]);
            }
            // Deasserts the select after the last byte, closing the final sequence.
            EEOff();
        }
        /// <summary>
        /// Sends 6 as its own select-framed byte, then opens a new sequence with 2 and a 16-bit
        /// offset, high byte first; offset 64 sends 0x00 then 0x40. The select is left asserted so
        /// that the following EEWriteByte calls continue this sequence.
        /// </summary>
        private void EEWriteEnable(int offset)
        {
            EEOff();
            EEWriteByte(6);
            EEOff();
            EEWriteByte(2);
            EEWriteByte((byte)((offset & 0xff00) >> 8));
            EEWriteByte((byte)((offset & 0x00ff)));
        }

        /// <summary>
        /// Sends 3 and a zero 16-bit address, then reads sequentially from offset 0 into the layout
        /// the write method produces. The two length-prefixed blocks are read only when byte 0 is
        /// 0x5A; otherwise bytes 2-5 are zeroed so both length fields read as 0. The buffer needs
        /// at least 6 bytes, and with a valid marker, 6 plus both lengths.
        /// </summary>
        public void SerialSIPEepromRead(byte[] buffer)
        {
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x84, 0x1004); // ENABLE SIP MANAGER
            EEWriteByte(3);
            EEWriteByte(0);
            EEWriteByte(0);
            buffer[0] = EEReadByte();
            buffer[1] = EEReadByte();
            int ptr = 2;
            if (buffer[0] == 0x5A)
            {
                buffer[ptr] = EEReadByte();
                buffer[ptr + 1] = EEReadByte();
                int len = buffer[ptr] + (buffer[ptr + 1] << 8);
                ptr += 2;
                for (int i = 0; i < len; i++)
                {
                    buffer[ptr + i] = EEReadByte();
                }
                ptr += len;
                buffer[ptr] = EEReadByte();
                buffer[ptr + 1] = EEReadByte();
                len = buffer[ptr] + (buffer[ptr + 1] << 8);
                ptr += 2;
                for (int i = 0; i < len; i++)
                {
                    buffer[ptr + i] = EEReadByte();
                }
                ptr += len;
            }
            else
            {
                buffer[2] = 0;
                buffer[3] = 0;
                buffer[4] = 0;
                buffer[5] = 0;
            }

            EEOff();

        }
        /// <summary>
        /// Polls 0x88 up to 1000 times, with no delay, until bit 19 clears, and returns that last
        /// reading; EEReadByte takes its data from it. Throws a plain Exception if bit 19 never
        /// clears.
        /// </summary>
        private unsafe int EEWaitIdle()
        {
            RETURN_CODE_52 rc;
            int res;
            int i = 0;
            while (i < 1000)
            {
                res = PlxPci_PciRegisterReadFast(ref Device, 0x88, &rc);
                if (((res & (1 << 19)) == 0)) return res;
                i++;
            }
            throw new Exception("EEPROM Timeout!");
        }
        /// <summary>
        /// Sends 5, reads one reply byte and closes the select. SIP mode must already be enabled,
        /// as SIPEepromStatus ensures.
        /// </summary>
        private byte EEStatus()
        {
            EEWriteByte(5);
            byte res = EEReadByte();
            EEOff();
            return res;
        }

        /// <summary>
        /// Waits first so the last byte has finished before the select is dropped.
        /// </summary>
        private void EEOff()
        {
            EEWaitIdle();
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x88, 0); // deassert CS#
        }
        private byte EEReadByte()
        {
            EEWaitIdle();
            // Bits 18 and 17 with no data byte (0x60000) start a read; the byte shifted in then
            // appears in bits 8-15 of the next idle reading.
            int val = (1 << 18) + (1 << 17);
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x88, val); // clock in data bits, assert CS#
            val = EEWaitIdle();
            return (byte)((val & 0xff00) >> 8); // return byte
        }
        private void EEWriteByte(byte val)
        {
            EEWaitIdle();
            // Bits 18 and 16 plus the byte in bits 0-7 start a write; val 0x06 gives 0x50006. This
            // method does not wait for completion; the next call's EEWaitIdle does.
            int data = (1 << 18) + (1 << 16) + val;
            RETURN_CODE_52 rc = PlxPci_PciRegisterWriteFast(ref Device, 0x88, data); // clock in data bits, assert CS#
        }
        #endregion
    }
}
