/*
 * Wraps the native PLX API to find, open and close PCI bridge boards matched by vendor and device
 * ID, and to reach their registers through the handle kept in Device. Main-control registers are
 * reached indirectly: the register number is written at offset 0x84, and the value is then written
 * or read at 0x88. The serial EEPROM routines build on that pair. Each public entry point first
 * writes 0x1004 to 0x84, then pushes bytes through 0x88 with EEWriteByte and EEReadByte, which
 * wait in EEWaitIdle for bit 0x80000 to clear, and finishes with EEOff. The constructor must open
 * a board before any register call, and Dispose closes it.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Owns one opened board; the finalizer calls Dispose so the native handle is closed even if
    /// the caller never disposes the object.
    /// </summary>
    public class ALPLX63_8111 : ISIP, IDisposable
    {
        /// <summary>
        /// Native device object filled by PlxPci_DeviceOpen and passed by ref to every register
        /// call that follows.
        /// </summary>
        private DEVICE_OBJECT_63 Device;
        /// <summary>
        /// Zero-based index among matching boards, as passed to Find.
        /// </summary>
        private long boardNumber;

        /// <summary>
        /// The imported entry points return native RETURN_CODE_63 values, which the Find, Open and
        /// Close wrappers translate through ConvertReturnCode; the register calls keep the raw
        /// codes.
        /// </summary>
        [DllImport("PlxApi631.dll", EntryPoint="PlxPci_DeviceFind")]
        private static extern RETURN_CODE_63 PlxPci_DeviceFind(ref DEVICE_KEY_63 pDevice, sbyte DeviceNumber);
        [DllImport("PlxApi631.dll", EntryPoint="PlxPci_DeviceOpen")]
        private static extern RETURN_CODE_63 PlxPci_DeviceOpen(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle);
        [DllImport("PlxApi631.dll", EntryPoint="PlxPci_DeviceClose")]
        private static extern RETURN_CODE_63 PlxPci_DeviceClose(ref DEVICE_OBJECT_63 pDevice);
        [DllImport("PlxApi631.dll", EntryPoint="PlxPci_PciRegisterWriteFast")]
        private static extern RETURN_CODE_63 PlxPci_PciRegisterWriteFast(ref DEVICE_OBJECT_63 pDevice, short offset, int value);
        /// <summary>
        /// Returns the register value directly and reports its status through the pointer, so
        /// callers must be unsafe and pass the address of a local.
        /// </summary>
        [DllImport("PlxApi631.dll", EntryPoint="PlxPci_PciRegisterReadFast")]
        private static extern unsafe int PlxPci_PciRegisterReadFast(ref DEVICE_OBJECT_63 pDevice, short offset, RETURN_CODE_63* pRet);

        /// <summary>
        /// Translates a native code into the shared RETURN_CODE by matching each case by name
        /// rather than by numeric value.
        /// </summary>
        private static RETURN_CODE ConvertReturnCode(RETURN_CODE_63 ret)
        {
            RETURN_CODE rETURN_CODE = (RETURN_CODE) ret;
            switch (ret)
            {
                case RETURN_CODE_63.ApiConfigAccessFailed:
                    return RETURN_CODE.ApiConfigAccessFailed;

                case RETURN_CODE_63.ApiDmaChannelInvalid:
                    return RETURN_CODE.ApiDmaChannelInvalid;

                case RETURN_CODE_63.ApiDmaChannelUnavailable:
                    return RETURN_CODE.ApiDmaChannelUnavailable;

                case RETURN_CODE_63.ApiDmaCommandInvalid:
                    return RETURN_CODE.ApiDmaCommandInvalid;

                case RETURN_CODE_63.ApiDmaDone:
                    return RETURN_CODE.ApiDmaDone;

                case RETURN_CODE_63.ApiDmaInProgress:
                    return RETURN_CODE.ApiDmaInProgress;

                case RETURN_CODE_63.ApiDmaInvalidChannelPriority:
                    return RETURN_CODE.ApiDmaInvalidChannelPriority;

                case RETURN_CODE_63.ApiDmaPaused:
                    return RETURN_CODE.ApiDmaPaused;

                case RETURN_CODE_63.ApiDmaSglPagesGetError:
                    return RETURN_CODE.ApiFailed;

                case RETURN_CODE_63.ApiDmaSglPagesLockError:
                    return RETURN_CODE.ApiFailed;

                case RETURN_CODE_63.ApiFailed:
                    return RETURN_CODE.ApiFailed;

                case RETURN_CODE_63.ApiHSNotSupported:
                    return RETURN_CODE.ApiHSNotSupported;

                case RETURN_CODE_63.ApiInsufficientResources:
                    return RETURN_CODE.ApiInsufficientResources;

                case RETURN_CODE_63.ApiInvalidAccessType:
                    return RETURN_CODE.ApiInvalidAccessType;

                case RETURN_CODE_63.ApiInvalidAddress:
                    return RETURN_CODE.ApiInvalidAddress;

                case RETURN_CODE_63.ApiInvalidBusIndex:
                    return RETURN_CODE.ApiInvalidBusIndex;

                case RETURN_CODE_63.ApiInvalidData:
                    return RETURN_CODE.ApiInvalidData;

                case RETURN_CODE_63.ApiInvalidDeviceInfo:
                    return RETURN_CODE.ApiInvalidDeviceInfo;

                case RETURN_CODE_63.ApiInvalidDriverVersion:
                    return RETURN_CODE.ApiInvalidDriverVersion;

                case RETURN_CODE_63.ApiInvalidHandle:
                    return RETURN_CODE.ApiInvalidHandle;

                case RETURN_CODE_63.ApiInvalidIndex:
                    return RETURN_CODE.ApiInvalidIndex;

                case RETURN_CODE_63.ApiInvalidIopSpace:
                    return RETURN_CODE.ApiInvalidIopSpace;

                case RETURN_CODE_63.ApiInvalidOffset:
                    return RETURN_CODE.ApiInvalidOffset;

                case RETURN_CODE_63.ApiInvalidPciSpace:
                    return RETURN_CODE.ApiInvalidPciSpace;

                case RETURN_CODE_63.ApiInvalidPowerState:
                    return RETURN_CODE.ApiInvalidPowerState;

                case RETURN_CODE_63.ApiInvalidSize:
                    return RETURN_CODE.ApiInvalidSize;

                case RETURN_CODE_63.ApiLastError:
                    return RETURN_CODE.ApiLastError;

                case RETURN_CODE_63.ApiMuFifoEmpty:
                    return RETURN_CODE.ApiMuFifoEmpty;

                case RETURN_CODE_63.ApiMuFifoFull:
                    return RETURN_CODE.ApiMuFifoFull;

                case RETURN_CODE_63.ApiNoActiveDriver:
                    return RETURN_CODE.ApiNoActiveDriver;

                case RETURN_CODE_63.ApiNullParam:
                    return RETURN_CODE.ApiNullParam;

                case RETURN_CODE_63.ApiPowerDown:
                    return RETURN_CODE.ApiPowerDown;

                case RETURN_CODE_63.ApiSuccess:
                    return RETURN_CODE.ApiSuccess;

                case RETURN_CODE_63.ApiUnsupportedFunction:
                    return RETURN_CODE.ApiUnsupportedFunction;

                case RETURN_CODE_63.ApiVPDNotSupported:
                    return RETURN_CODE.ApiVPDNotSupported;

                case RETURN_CODE_63.ApiWaitCanceled:
                    return RETURN_CODE.ApiWaitCanceled;

                case RETURN_CODE_63.ApiWaitTimeout:
                    return RETURN_CODE.ApiWaitTimeout;
            }
            // Any value that no case matches, such as an undefined number, becomes ApiFailed.
            return RETURN_CODE.ApiFailed;
        }

        /// <summary>
        /// Asks the driver for the DeviceNumber-th device that matches the key; on success the
        /// driver fills in the rest of the key, which Open then uses.
        /// </summary>
        private static RETURN_CODE Find(ref DEVICE_KEY_63 pDevice, sbyte DeviceNumber)
        {
            return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice, (sbyte) DeviceNumber));
        }

        private RETURN_CODE Open(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle)
        {
            RETURN_CODE rETURN_CODE = ConvertReturnCode(PlxPci_DeviceOpen(ref pDevice, out pHandle));
            return rETURN_CODE;
        }

        private RETURN_CODE Close(ref DEVICE_OBJECT_63 pDevice)
        {
            return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
        }

        /// <summary>
        /// Throws exPLXNotFound when no board exists at this index and exPLXOpenFailed when one is
        /// found but cannot be opened. Because the index is cast to sbyte, only 0 to 127 keep their
        /// value; 128 would become -128.
        /// </summary>
        public ALPLX63_8111(long boardNumber)
        {
            this.boardNumber = boardNumber;
            // The arrays are sized to match the SizeConst of their ByValArray attributes, so
            // Device can still be marshaled by ref, for example by Dispose, even if Open never
            // replaces it.
            this.Device = new DEVICE_OBJECT_63();
            this.Device.PciBar = new PLX_PCI_BAR_PROP_63[6];
            this.Device.PciBarVa = new ulong[6];
            this.Device.BarMapRef = new sbyte[6];
            this.Device.Reserved = new uint[8];
            DEVICE_KEY_63 pDevice = new DEVICE_KEY_63();
            // Only VendorId and DeviceId carry real values; every other key field is set to -1 or
            // all ones, matching the key that GetNumberofBoards uses, so both methods number the
            // same boards.
            pDevice.IsValidTag = uint.MaxValue;
            pDevice.bus = -1;
            pDevice.slot = -1;
            pDevice.function = -1;
            pDevice.VendorId = 0x10b5;
            pDevice.DeviceId = 0x8111;
            pDevice.SubVendorId = 0xffff;
            pDevice.SubDeviceId = 0xffff;
            pDevice.Revision = -1;
            pDevice.ApiIndex = -1;
            pDevice.DeviceNumber = -1;
            RETURN_CODE rETURN_CODE = Find(ref pDevice, (sbyte) boardNumber);
            if (rETURN_CODE != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXNotFound();
            }
            // Open overwrites Device through its out parameter, replacing the preallocated struct
            // with the driver's handle.
            rETURN_CODE = Open(ref pDevice, out this.Device);
            if (rETURN_CODE != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXOpenFailed();
            }
        }

        /// <summary>
        /// Closes the native device and swallows any exception, so a close that fails neither
        /// throws from here nor from the finalizer; SuppressFinalize then stops a second close from
        /// the finalizer.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.Close(ref this.Device);
            }
            catch
            {
            }
            GC.SuppressFinalize(this);
        }

        ~ALPLX63_8111()
        {
            this.Dispose();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Counts boards by probing indexes 0, 1, 2 and so on until Find fails. With two boards,
        /// indexes 0 and 1 succeed, index 2 fails, and the result is 2. Any exception, for example
        /// from loading the native DLL, makes the result 0.
        /// </summary>
        public static long GetNumberofBoards()
        {
            long num = 0L;
            try
            {
                RETURN_CODE rETURN_CODE = RETURN_CODE.ApiSuccess;
                int index = 0;
                // The loop ends only on the first non-success code, so the count is the number of
                // consecutive indexes that were found.
                while (rETURN_CODE == RETURN_CODE.ApiSuccess)
                {
                    DEVICE_KEY_63 pDevice = new DEVICE_KEY_63();
                    pDevice.IsValidTag = uint.MaxValue;
                    pDevice.bus = -1;
                    pDevice.slot = -1;
                    pDevice.function = -1;
                    pDevice.VendorId = 0x10b5;
                    pDevice.DeviceId = 0x8111;
                    pDevice.SubVendorId = 0xffff;
                    pDevice.SubDeviceId = 0xffff;
                    pDevice.Revision = -1;
                    pDevice.ApiIndex = -1;
                    pDevice.DeviceNumber = -1;
                    rETURN_CODE = Find(ref pDevice, (sbyte) index);
                    if (rETURN_CODE == RETURN_CODE.ApiSuccess)
                    {
                        index++;
                        num += 1L;
                    }
                }
            }
            catch
            {
                num = 0L;
            }
            return num;
        }

        /// <summary>
        /// Writes directly at the given offset; the native status is kept in a local and is not
        /// returned.
        /// </summary>
        public void WriteRegister(short reg, int val)
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, reg, val);
        }

        /// <summary>
        /// The register number must be written at 0x84 before the value goes to 0x88, because the
        /// 0x88 write acts on whichever register 0x84 selects.
        /// </summary>
        public void WriteMainControlRegister(short reg, int val)
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, reg);
            re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x88, val);
        }

        /// <summary>
        /// Reads the given offset directly; the status goes into a local and only the value is
        /// returned.
        /// </summary>
        public unsafe int ReadRegister(short reg)
        {
            int num = 0;
            RETURN_CODE_63 re;
            num = PlxPci_PciRegisterReadFast(ref this.Device, reg, &re);
            return num;
        }

        /// <summary>
        /// Selects the register through 0x84 and then reads it back through 0x88; re is reused as
        /// the status target for the read.
        /// </summary>
        public unsafe int ReadMainControlRegister(short reg)
        {
            int num = 0;
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, reg);
            num = PlxPci_PciRegisterReadFast(ref this.Device, 0x88, &re);
            return num;
        }

        /// <summary>
        /// Writes 0x1004 at 0x84, the same selection that every EEPROM routine makes before it uses
        /// 0x88.
        /// </summary>
        public void SIPEnable()
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, 0x1004);
        }

        /// <summary>
        /// Selects the EEPROM interface, then returns the single byte read back by EEStatus.
        /// </summary>
        public byte SIPEepromStatus()
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, 0x1004);
            return this.EEStatus();
        }

        /// <summary>
        /// Expects the layout that SerialSIPEepromRead produces: two leading bytes, a little-endian
        /// 16-bit length followed by that many bytes, then a second length and its block. The
        /// buffer must hold at least that total, or indexing throws.
        /// </summary>
        public void SerialSIPEepromWrite(byte[] buffer)
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, 0x1004);
            // Computes the total byte count. With lengths 10 and 5, offset goes 2, 4, 14, 16 and
            // ends at 21, so bytes 0 to 20 are written.
            int offset = 2;
            int num2 = buffer[offset] | (buffer[offset + 1] << 8);
            offset += 2;
            offset += num2;
            int num3 = buffer[offset] | (buffer[offset + 1] << 8);
            offset += 2;
            offset += num3;
            for (int i = 0; i < offset; i++)
            {
                // Every 32 bytes (i = 0, 32, 64 and so on), EEWriteEnable ends the current
                // sequence and opens a new one at address i. It is sent three times with 100 ms
                // pauses, so a 21-byte buffer starts only one sequence and a 40-byte buffer starts
                // two.
                if ((i % 0x20) == 0)
                {
                    this.EEWriteEnable(i);
                    Thread.Sleep(100);
                    this.EEWriteEnable(i);
                    Thread.Sleep(100);
                    this.EEWriteEnable(i);
                    Thread.Sleep(100);
                }
                this.EEWriteByte(buffer[i]);
            }
            // Ends the last sequence once the final byte has been sent.
            this.EEOff();
        }

        /// <summary>
        /// Ends any open sequence, sends byte 6 as a command of its own, then starts a new sequence
        /// with byte 2 followed by the 16-bit address, high byte first. For offset 0x0120 that is
        /// 0x01 and then 0x20.
        /// </summary>
        private void EEWriteEnable(int offset)
        {
            this.EEOff();
            this.EEWriteByte(6);
            this.EEOff();
            this.EEWriteByte(2);
            this.EEWriteByte((byte) ((offset & 0xff00) >> 8));
            this.EEWriteByte((byte) (offset & 0xff));
        }

        /// <summary>
        /// Sends byte 3 and a zero address, then reads sequentially from address 0. The buffer must
        /// be large enough for both length-prefixed blocks that the header announces.
        /// </summary>
        public void SerialSIPEepromRead(byte[] buffer)
        {
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x84, 0x1004);
            this.EEWriteByte(3);
            this.EEWriteByte(0);
            this.EEWriteByte(0);
            buffer[0] = this.EEReadByte();
            buffer[1] = this.EEReadByte();
            int index = 2;
            // The blocks are read only when the first byte is 90. Otherwise bytes 2 to 5 are
            // zeroed, so a caller that parses the layout sees two empty blocks.
            if (buffer[0] == 90)
            {
                buffer[index] = this.EEReadByte();
                buffer[index + 1] = this.EEReadByte();
                int num2 = buffer[index] | (buffer[index + 1] << 8);
                index += 2;
                for (int i = 0; i < num2; i++)
                {
                    buffer[index + i] = this.EEReadByte();
                }
                index += num2;
                buffer[index] = this.EEReadByte();
                buffer[index + 1] = this.EEReadByte();
                int num4 = buffer[index] | (buffer[index + 1] << 8);
                index += 2;
                for (int j = 0; j < num4; j++)
                {
                    buffer[index + j] = this.EEReadByte();
                }
                index += num4;
            }
            else
            {
                buffer[2] = 0;
                buffer[3] = 0;
                buffer[4] = 0;
                buffer[5] = 0;
            }
            this.EEOff();
        }

        /// <summary>
        /// Polls 0x88 up to 1000 times with no delay and returns the first value whose bit 0x80000
        /// is clear. EEReadByte relies on this value to extract its data byte.
        /// </summary>
        private unsafe int EEWaitIdle()
        {
            RETURN_CODE_63 re;
            for (int i = 0; i < 0x3e8; i++)
            {
                int num3 = PlxPci_PciRegisterReadFast(ref this.Device, 0x88, &re);
                if ((num3 & 0x80000) == 0)
                {
                    return num3;
                }
            }
            // Thrown when the bit stays set for all 1000 reads, so every EEPROM routine can throw
            // this exception.
            throw new Exception("EEPROM Timeout!");
        }

        /// <summary>
        /// Sends byte 5, reads one reply byte, then ends the sequence with EEOff.
        /// </summary>
        private byte EEStatus()
        {
            this.EEWriteByte(5);
            byte num = this.EEReadByte();
            this.EEOff();
            return num;
        }

        /// <summary>
        /// Waits for the interface to go idle before writing 0 at 0x88, so a byte still in progress
        /// is not cut off.
        /// </summary>
        private void EEOff()
        {
            this.EEWaitIdle();
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x88, 0);
        }

        /// <summary>
        /// Writes 0x60000 to start a read, waits for idle again, and takes the data from bits 8 to
        /// 15 of the idle value; 0x0000A500 yields 0xA5.
        /// </summary>
        private byte EEReadByte()
        {
            this.EEWaitIdle();
            int reg = 0x60000;
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x88, reg);
            reg = this.EEWaitIdle();
            return (byte) ((reg & 0xff00) >> 8);
        }

        /// <summary>
        /// Waits only before writing, placing the byte in the low 8 bits with 0x50000 above them;
        /// the next call's EEWaitIdle covers completion of this byte.
        /// </summary>
        private void EEWriteByte(byte val)
        {
            this.EEWaitIdle();
            int reg = 0x50000 | val;
            RETURN_CODE_63 re = PlxPci_PciRegisterWriteFast(ref this.Device, 0x88, reg);
        }

        private enum ePlxApiMethod
        {
            PLX_API_METHOD_DRIVER,
            PLX_API_METHOD_I2C_AARDVARK
        }

        /// <summary>
        /// Numeric values returned by the native API, running consecutively from 0x200;
        /// ConvertReturnCode maps them by name.
        /// </summary>
        private enum RETURN_CODE_63
        {
            ApiSuccess = 0x200,
            ApiFailed = 0x201,
            ApiNullParam = 0x202,
            ApiUnsupportedFunction = 0x203,
            ApiNoActiveDriver = 0x204,
            ApiConfigAccessFailed = 0x205,
            ApiInvalidDeviceInfo = 0x206,
            ApiInvalidDriverVersion = 0x207,
            ApiInvalidOffset = 0x208,
            ApiInvalidData = 0x209,
            ApiInvalidSize = 0x20a,
            ApiInvalidAddress = 0x20b,
            ApiInvalidAccessType = 0x20c,
            ApiInvalidIndex = 0x20d,
            ApiInvalidPowerState = 0x20e,
            ApiInvalidIopSpace = 0x20f,
            ApiInvalidHandle = 0x210,
            ApiInvalidPciSpace = 0x211,
            ApiInvalidBusIndex = 0x212,
            ApiInsufficientResources = 0x213,
            ApiWaitTimeout = 0x214,
            ApiWaitCanceled = 0x215,
            ApiDmaChannelUnavailable = 0x216,
            ApiDmaChannelInvalid = 0x217,
            ApiDmaDone = 0x218,
            ApiDmaPaused = 0x219,
            ApiDmaInProgress = 0x21a,
            ApiDmaCommandInvalid = 0x21b,
            ApiDmaInvalidChannelPriority = 0x21c,
            ApiDmaSglPagesGetError = 0x21d,
            ApiDmaSglPagesLockError = 0x21e,
            ApiMuFifoEmpty = 0x21f,
            ApiMuFifoFull = 0x220,
            ApiPowerDown = 0x221,
            ApiHSNotSupported = 0x222,
            ApiVPDNotSupported = 0x223,
            ApiLastError = 0x224
        }

        /// <summary>
        /// Passed by ref to native code, so the field order and types define its memory layout and
        /// must not be rearranged.
        /// </summary>
        private struct DEVICE_KEY_63
        {
            public uint IsValidTag;
            public sbyte bus;
            public sbyte slot;
            public sbyte function;
            public ushort VendorId;
            public ushort DeviceId;
            public ushort SubVendorId;
            public ushort SubDeviceId;
            public sbyte Revision;
            public ushort PlxChip;
            public sbyte PlxRevision;
            public sbyte ApiIndex;
            public sbyte DeviceNumber;
            public sbyte ApiMode;
            public sbyte PlxPort;
            public sbyte NTPortType;
            public sbyte NTPortNum;
            public uint ApiInternal0;
            public uint ApiInternal1;
        }

        /// <summary>
        /// Also marshaled by ref; the fixed-length arrays and the private CommonBuffer are part of
        /// the layout even where this class never reads them.
        /// </summary>
        private struct DEVICE_OBJECT_63
        {
            public uint IsValidTag;
            public DEVICE_KEY_63 Key;
            public IntPtr hDevice;
            /// <summary>
            /// With ByValArray, these arrays are marshaled inline with exactly SizeConst elements,
            /// which is why the constructor allocates them at these sizes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
            public PLX_PCI_BAR_PROP_63[] PciBar;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
            public ulong[] PciBarVa;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
            public sbyte[] BarMapRef;
            private PHYSICAL_MEM_63 CommonBuffer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
            public uint[] Reserved;
        }

        private struct PHYSICAL_MEM_63
        {
            public ulong UserAddr;
            public ulong PhysicalAddr;
            public ulong CpuPhysical;
            public uint Size;
        }

        private struct PLX_PCI_BAR_PROP_63
        {
            public uint BarValue;
            public ulong Physical;
            public ulong Size;
            public sbyte BITS;
        }
    }
}
