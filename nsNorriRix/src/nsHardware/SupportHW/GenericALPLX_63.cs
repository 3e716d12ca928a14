/*
 * Drives one PCI bridge device through native entry points in PlxApi631.dll. Private enums and
 * sequential structs mirror the driver's native types, and thin wrappers pass each driver status
 * through ConvertReturnCode so callers only ever see RETURN_CODE. The constructor finds the board
 * at a given index with a wildcard key and opens it into the Device field, which every later call
 * passes by reference, so Device must stay open until Dispose closes it. EEPROM transfers move 256
 * bytes as 64 four-byte words with a fixed byte shuffle, and the register reload maps BAR 0,
 * pulses one bit in mapped memory, then unmaps. GetNumberofBoards is static and needs no open
 * device.
 */
using System;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Summary description for GenericALPLX.
	/// </summary>
    public class GenericALPLX_63 : IGenericALPLX, IDisposable
    {
        /// <summary>
        /// Only ApiSuccess has an explicit value, so each later member is 0x200 plus its position:
        /// ApiFailed is 0x201 and ApiNullParam is 0x202. Inserting or reordering members shifts
        /// every later value away from the numbers the native calls return.
        /// </summary>
        private enum RETURN_CODE_63
        {
            ApiSuccess = 0x0200,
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
            ApiLastError   // Always last! Useful for bounds checking
        }

        /// <summary>
        /// The two pairs share the values 0 and 1, so PLX_DMA_USER_TO_PCI and PLX_DMA_PCI_TO_LOC
        /// are equal at run time and cannot be told apart by value.
        /// </summary>
        private enum ePLX_DMA_DIR
        {
            PLX_DMA_USER_TO_PCI = (int)0,
            PLX_DMA_PCI_TO_USER = (int)1,
            PLX_DMA_PCI_TO_LOC = (int)0,
            PLX_DMA_LOC_TO_PCI = (int)1
        }

        /// <summary>
        /// ConvertCommand maps the program's eDMA_COMMAND onto these members. DmaPauseImmediate has
        /// no source value there, so it is never produced.
        /// </summary>
        public enum eDMA_COMMAND_63
        {
            DmaPause,
            DmaPauseImmediate,
            DmaResume,
            DmaAbort
        }

        private enum ePlxApiMethod
        {
            PLX_API_METHOD_DRIVER,           // API is using PLX driver
            PLX_API_METHOD_I2C_AARDVARK      // API is using Aardvark for ROM access 
        }

        /// <summary>
        /// Sequential layout makes field order and field types the binary layout handed to the
        /// driver, so no field may be reordered, resized or removed. A successful search writes the
        /// found device's fields back into this key.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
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

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PLX_PCI_BAR_PROP_63
        {
            public UInt32 BarValue;
            public UInt64 Physical;
            public UInt64 Size;
            public sbyte BITS;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PHYSICAL_MEM_63
        {
            public System.UInt64 UserAddr;
            public System.UInt64 PhysicalAddr;
            public System.UInt64 CpuPhysical;
            public UInt32 Size;
        }
        /// <summary>
        /// Passed by reference to every device call. The ByValArray sizes fix PciBar, PciBarVa and
        /// BarMapRef at six elements and Reserved at eight, so the constructor allocates arrays of
        /// exactly those lengths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEVICE_OBJECT_63
        {
            public UInt32 IsValidTag;
            public DEVICE_KEY_63 Key;
            public IntPtr hDevice;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public PLX_PCI_BAR_PROP_63[] PciBar;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public System.UInt64[] PciBarVa;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public sbyte[] BarMapRef;
            private PHYSICAL_MEM_63 CommonBuffer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public UInt32[] Reserved;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DMA_CHANNEL_PROP_63
        {
            public Int32 Flags8600;
            public byte DescriptorPoolTime;
            public byte MaxDescriptorFetch;
            public ushort ReadReqDelayClocks;
            public Int32 Value1;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DMA_PARAMS_63
        {
            public UInt64 UserVa;
            public UInt64 AddrSource;
            public UInt64 AddrDest;
            public UInt64 PciAddr;
            public UInt32 LocalAddr;
            public UInt32 ByteCount;
            public ePLX_DMA_DIR Direction;
            public UInt32 Flags;
        }

        /// <summary>
        /// Holds the opened device for the object's whole lifetime. EEPROM, reset, mapping and
        /// close calls all pass this same field by reference, so the driver can update it in place.
        /// </summary>
        private DEVICE_OBJECT_63 Device;

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DeviceFind(ref DEVICE_KEY_63 pDevice, sbyte DeviceNumber);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DeviceOpen(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DeviceClose(ref DEVICE_OBJECT_63 pDevice);

        [DllImport("PlxApi631.dll")]
        private static extern void PlxPci_DeviceReset(ref DEVICE_OBJECT_63 pDevice);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_PciBarMap(ref DEVICE_OBJECT_63 pDevice, sbyte BarIndex, ref System.UIntPtr pVa);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_PciBarUnmap(ref DEVICE_OBJECT_63 pDevice, ref System.UIntPtr pVa);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DmaStatus(ref DEVICE_OBJECT_63 pDevice, sbyte Channel);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DmaChannelClose(ref DEVICE_OBJECT_63 pDevice, sbyte Channel);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DmaChannelOpen(ref DEVICE_OBJECT_63 pDevice, sbyte Channel, ref DMA_CHANNEL_PROP_63 pDesc);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_DmaControl(ref DEVICE_OBJECT_63 pDevice, sbyte Channel, eDMA_COMMAND_63 cmd);

        [DllImport("PlxApi631.dll")]
        private unsafe static extern RETURN_CODE_63 PlxPci_DmaTransferUserBuffer(ref DEVICE_OBJECT_63 pDevice, sbyte Channel, DMA_PARAMS_63* pTrans, System.UInt64 timeout);

        /// <summary>
        /// The pointer parameter lets the native call write its status into the caller's
        /// RETURN_CODE_63 while its int result carries the answer itself.
        /// </summary>
        [DllImport("PlxApi631.dll")]
        private unsafe static extern int PlxPci_EepromPresent(ref DEVICE_OBJECT_63 pDevice, RETURN_CODE_63* ret);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_EepromReadByOffset(ref DEVICE_OBJECT_63 pDevice, System.Int16 offset, System.UIntPtr pBuff);

        [DllImport("PlxApi631.dll")]
        private unsafe static extern int PlxPci_PciRegisterRead(sbyte bus, sbyte slot, sbyte function, System.Int16 offset, RETURN_CODE_63* pRet);

        [DllImport("PlxApi631.Dll")]
        private static extern RETURN_CODE_63 PlxPci_EepromWriteByOffset(ref DEVICE_OBJECT_63 pDevice, System.Int16 offset, System.UInt32 pBuff);

        [DllImport("PlxApi631.dll")]
        private static extern RETURN_CODE_63 PlxPci_PciRegisterWriteFast(ref DEVICE_OBJECT_63 pDevice, System.Int16 offset, Int32 value);

        [DllImport("PlxApi631.dll")]
        private unsafe static extern Int32 PlxPci_PciRegisterReadFast(ref DEVICE_OBJECT_63 pDevice, System.Int16 offset, RETURN_CODE_63* pRet);

        /// <summary>
        /// The native enum numbers commands differently from eDMA_COMMAND, so each value is matched
        /// by name rather than cast. Any command without a case throws exIDMA instead of sending an
        /// undefined value to the driver.
        /// </summary>
        private eDMA_COMMAND_63 ConvertCommand(eDMA_COMMAND cmd)
        {
            eDMA_COMMAND_63 retValue;

            switch (cmd)
            {
                case eDMA_COMMAND.DmaPause: retValue = eDMA_COMMAND_63.DmaPause; break;
                case eDMA_COMMAND.DmaResume: retValue = eDMA_COMMAND_63.DmaResume; break;
                case eDMA_COMMAND.DmaAbort: retValue = eDMA_COMMAND_63.DmaAbort; break;
                default: throw new exIDMA("Invalid DMA command!");
            }
            return retValue;
        }
        
        /// <summary>
        /// Every case, including default, assigns retValue, so the initial cast never reaches the
        /// return. Any value not listed becomes ApiFailed. Both scatter-gather page errors also
        /// collapse to ApiFailed, so callers cannot tell them apart from a plain failure.
        /// </summary>
        private static RETURN_CODE  ConvertReturnCode(RETURN_CODE_63 ret)
        {
            RETURN_CODE retValue = (RETURN_CODE)ret;
            switch  (ret)
            {
                case RETURN_CODE_63.ApiConfigAccessFailed: retValue = RETURN_CODE.ApiConfigAccessFailed; break;
                case RETURN_CODE_63.ApiDmaChannelInvalid: retValue = RETURN_CODE.ApiDmaChannelInvalid; break;
                case RETURN_CODE_63.ApiDmaChannelUnavailable: retValue = RETURN_CODE.ApiDmaChannelUnavailable; break;
                case RETURN_CODE_63.ApiDmaCommandInvalid: retValue = RETURN_CODE.ApiDmaCommandInvalid; break;
                case RETURN_CODE_63.ApiDmaDone: retValue = RETURN_CODE.ApiDmaDone; break;
                case RETURN_CODE_63.ApiDmaInProgress: retValue = RETURN_CODE.ApiDmaInProgress; break;
                case RETURN_CODE_63.ApiDmaInvalidChannelPriority: retValue = RETURN_CODE.ApiDmaInvalidChannelPriority; break;
                case RETURN_CODE_63.ApiDmaPaused: retValue = RETURN_CODE.ApiDmaPaused; break;
                case RETURN_CODE_63.ApiDmaSglPagesGetError: retValue = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_63.ApiDmaSglPagesLockError: retValue = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_63.ApiFailed: retValue = RETURN_CODE.ApiFailed; break;
                case RETURN_CODE_63.ApiHSNotSupported: retValue = RETURN_CODE.ApiHSNotSupported; break;
                case RETURN_CODE_63.ApiInsufficientResources: retValue = RETURN_CODE.ApiInsufficientResources; break;
                case RETURN_CODE_63.ApiInvalidAccessType: retValue = RETURN_CODE.ApiInvalidAccessType; break;
                case RETURN_CODE_63.ApiInvalidAddress: retValue = RETURN_CODE.ApiInvalidAddress; break;
                case RETURN_CODE_63.ApiInvalidBusIndex: retValue = RETURN_CODE.ApiInvalidBusIndex; break;
                case RETURN_CODE_63.ApiInvalidData: retValue = RETURN_CODE.ApiInvalidData; break;
                case RETURN_CODE_63.ApiInvalidDeviceInfo: retValue = RETURN_CODE.ApiInvalidDeviceInfo; break;
                case RETURN_CODE_63.ApiInvalidDriverVersion: retValue = RETURN_CODE.ApiInvalidDriverVersion; break;
                case RETURN_CODE_63.ApiInvalidHandle: retValue = RETURN_CODE.ApiInvalidHandle; break;
                case RETURN_CODE_63.ApiInvalidIndex: retValue = RETURN_CODE.ApiInvalidIndex; break;
                case RETURN_CODE_63.ApiInvalidIopSpace: retValue = RETURN_CODE.ApiInvalidIopSpace; break;
                case RETURN_CODE_63.ApiInvalidOffset: retValue = RETURN_CODE.ApiInvalidOffset; break;
                case RETURN_CODE_63.ApiInvalidPciSpace: retValue = RETURN_CODE.ApiInvalidPciSpace; break;
                case RETURN_CODE_63.ApiInvalidPowerState: retValue = RETURN_CODE.ApiInvalidPowerState; break;
                case RETURN_CODE_63.ApiInvalidSize: retValue = RETURN_CODE.ApiInvalidSize; break;
                case RETURN_CODE_63.ApiLastError: retValue = RETURN_CODE.ApiLastError; break;
                case RETURN_CODE_63.ApiMuFifoEmpty: retValue = RETURN_CODE.ApiMuFifoEmpty; break;
                case RETURN_CODE_63.ApiMuFifoFull: retValue = RETURN_CODE.ApiMuFifoFull; break;
                case RETURN_CODE_63.ApiNoActiveDriver: retValue = RETURN_CODE.ApiNoActiveDriver; break;
                case RETURN_CODE_63.ApiNullParam: retValue = RETURN_CODE.ApiNullParam; break;
                case RETURN_CODE_63.ApiPowerDown: retValue = RETURN_CODE.ApiPowerDown; break;
                case RETURN_CODE_63.ApiSuccess: retValue = RETURN_CODE.ApiSuccess; break;
                case RETURN_CODE_63.ApiUnsupportedFunction: retValue = RETURN_CODE.ApiUnsupportedFunction; break;
                case RETURN_CODE_63.ApiVPDNotSupported: retValue = RETURN_CODE.ApiVPDNotSupported; break;
                case RETURN_CODE_63.ApiWaitCanceled: retValue = RETURN_CODE.ApiWaitCanceled; break;
                case RETURN_CODE_63.ApiWaitTimeout: retValue = RETURN_CODE.ApiWaitTimeout; break;
                default: retValue = RETURN_CODE.ApiFailed; break;
            }
            return retValue;
        }
        private static RETURN_CODE Find(ref DEVICE_KEY_63 pDevice, sbyte DeviceNumber)
        {
            // The driver fills pDevice in place on success, which is how callers can read ApiIndex
            // after this call.
            return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice, DeviceNumber));
        }

        private RETURN_CODE Open(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle)
        {
             RETURN_CODE ret =ConvertReturnCode(PlxPci_DeviceOpen(ref pDevice, out pHandle));
             return ret;
        }

        private RETURN_CODE Close(ref DEVICE_OBJECT_63 pDevice)
        {
            return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
        }

        private RETURN_CODE BarMap(ref DEVICE_OBJECT_63 pDevice, sbyte BarIndex, ref System.UIntPtr pVa)
        {
            RETURN_CODE ret;
                // Only the status is converted. The caller must see ApiSuccess before it uses pVa
                // as an address.
                ret = ConvertReturnCode(PlxPci_PciBarMap(ref pDevice, BarIndex, ref pVa));
            return ret;
        }

        private RETURN_CODE BarUnmap(ref DEVICE_OBJECT_63 pDevice, System.UIntPtr pVa)
        {
            RETURN_CODE  ret;
            ret=ConvertReturnCode(PlxPci_PciBarUnmap(ref pDevice, ref pVa));
            // Only an invalid address is raised, as exHardware. Every other failure is returned
            // for the caller to inspect.
            if(ret==RETURN_CODE.ApiInvalidAddress)
                throw new exHardware("Invalid Address in BarUnMap");

            return ret;
        }

        /// <summary>
        /// Summary description for GenericALPLX.
        /// </summary>
        /// <param name="BoardNumber"></param>
        public GenericALPLX_63() : this(0) { }
        /// <summary>
        /// Builds a ready-to-use object or throws. It throws exPLXNotFound when no device exists at
        /// the index, and exPLXOpenFailed when the open fails, so a constructed instance always
        /// holds an opened Device.
        /// </summary>
        public GenericALPLX_63(Int64 BoardNumber)
        {
            // The embedded arrays are allocated at their declared marshaling lengths before the
            // struct is handed to native code.
            Device = new DEVICE_OBJECT_63();
            Device.PciBar = new PLX_PCI_BAR_PROP_63[6];
            Device.PciBarVa = new ulong [6];
            Device.BarMapRef = new sbyte[6];
            Device.Reserved = new UInt32[8];
            
            // All the match fields are set to their ignore values, so the search matches any
            // device and the board number alone picks which one.
            DEVICE_KEY_63 key = new DEVICE_KEY_63();
            key.IsValidTag = 0xFFFFFFFF; //PCI_IS_DEVICE_KEY_VALUE
            key.bus       = -1;         //PCI_FIELD_IGNORE,
            key.slot      = -1;         //PCI_FIELD_IGNORE,
            key.function  = -1;         //PCI_FIELD_IGNORE,
            key.VendorId  = 0xFFFF;     //PCI_FIELD_IGNORE,
            key.DeviceId  = 0xFFFF;     //PCI_FIELD_IGNORE,
            key.SubVendorId = 0xFFFF;   //PCI_FIELD_IGNORE,  
            key.SubDeviceId = 0xFFFF;   //PCI_FIELD_IGNORE,  
            key.Revision    = -1;       //PCI_FIELD_IGNORE,  
            key.ApiIndex    = -1;       //PLX_API_IGNORE
            key.DeviceNumber = -1;	    //PLX_DEVNUM_AUTO
           
            // The cast keeps only the low eight bits in the default unchecked context. For
            // example, 256 selects the same device as 0, and 128 becomes -128.
            RETURN_CODE ret = Find(ref key, (sbyte)BoardNumber);
            if (ret != RETURN_CODE.ApiSuccess)
                throw new exPLXNotFound();
            // A device found with ApiIndex 10 is refused as if it were absent, before any open is
            // attempted.
            if (key.ApiIndex == 10)
                throw new exPLXNotFound();

            // Open writes the whole Device struct through its out parameter. If it fails, the
            // constructor throws and no instance is returned.
            ret = Open(ref key, out Device);
            if (ret != RETURN_CODE.ApiSuccess)
                throw new exPLXOpenFailed();

            ret = RETURN_CODE.ApiSuccess;
            if (ret != RETURN_CODE.ApiSuccess)
                throw new exPLXResetFailed();
        }

        public void Dispose()
        {
            // Close errors and exceptions are swallowed, so disposal never throws. The finalizer
            // depends on this, since an exception escaping a finalizer ends the process.
            try
            {
                this.Close(ref Device);
            }
            catch
            {
            }
            // After an explicit Dispose the finalizer will not run, so Close is not called a
            // second time by the collector.
            GC.SuppressFinalize(this);
        }

        ~GenericALPLX_63()
        {
            // Covers objects collected without an explicit Dispose, so the device handle is still
            // closed.
            Dispose();
        }

        /// <summary>
        /// Counts devices by searching with index 0, 1, 2 and so on until a search fails. For
        /// example, if indices 0 to 2 succeed, index 3 fails and one of the three has ApiIndex 10,
        /// the result is 2.
        /// </summary>
        static public Int64 GetNumberofBoards()
        {
            Int64 Count = 0;
            try
            {
                RETURN_CODE ret = RETURN_CODE.ApiSuccess;
                int i = 0;
                // ret starts as ApiSuccess so the loop runs at least once. The first failed search
                // ends the loop, so a gap in the indices stops the count.
                while (ret == RETURN_CODE.ApiSuccess)
                {
                    // The key is rebuilt on every pass because a successful search overwrites its
                    // fields with the found device's values.
                    DEVICE_KEY_63 key = new DEVICE_KEY_63();
                    key.IsValidTag = 0xFFFFFFFF; //PCI_IS_DEVICE_KEY_VALUE
                    key.bus = -1;         //PCI_FIELD_IGNORE,
                    key.slot = -1;         //PCI_FIELD_IGNORE,
                    key.function = -1;         //PCI_FIELD_IGNORE,
                    key.VendorId = 0xFFFF;     //PCI_FIELD_IGNORE,
                    key.DeviceId = 0xFFFF;     //PCI_FIELD_IGNORE,
                    key.SubVendorId = 0xFFFF;   //PCI_FIELD_IGNORE,  
                    key.SubDeviceId = 0xFFFF;   //PCI_FIELD_IGNORE,  
                    key.Revision = -1;       //PCI_FIELD_IGNORE,  
                    key.ApiIndex = -1;       //PLX_API_IGNORE
                    key.DeviceNumber = -1;	    //PLX_DEVNUM_AUTO

                    ret = Find(ref key, (sbyte)i);
                    if (ret == RETURN_CODE.ApiSuccess)
                    {
                        i++;
                        // The index still advances past a device with ApiIndex 10, but that device
                        // is left out of the count.
                        if (key.ApiIndex != 10)
                            Count++;
                    }
                }
            }
            catch
            {
                // Any exception, such as the driver library failing to load, yields 0 rather than
                // a partial count.
                Count = 0;
            }
            return Count;
        }

        public void SerialEepromRead(byte[] buffer)
        {
            // Exactly 256 bytes are required because SerialRead indexes the buffer in fixed
            // four-byte steps up to that size.
            if (buffer.Length != 256)
                throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
            SerialRead(buffer, 256);
        }

        public void SerialEepromWrite(byte[] buffer)
        {
            if (buffer.Length != 256)
                throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
            SerialWrite(buffer, 256);
        }

        /// <summary>
        /// Each 32-bit word is split into bytes in the order bits 16-23, 24-31, 0-7, 8-15. For
        /// example, the word 0xAABBCCDD is stored as BB AA DD CC.
        /// </summary>
        unsafe private void SerialRead(byte[] pBuff, int size)
        {
            uint i = 0;
            // The offset steps by 4 from 0 to 252, so 64 words fill the 256-byte buffer.
            for (Int16 index = 0; index < size; index += 4)
            {
                if (PlxPci_EepromReadByOffset(ref Device, index, (System.UIntPtr)(&i)) != RETURN_CODE_63.ApiSuccess)
                    throw new exPLXEEPROM("EEPROM read failed.");
                pBuff[index] = (byte)((i & 0xFF0000) >> 16);
                pBuff[index + 1] = (byte)((i & 0xFF000000) >> 24);
                pBuff[index + 2] = (byte)(i & 0xFF);
                pBuff[index + 3] = (byte)((i & 0xFF00) >> 8);
            }
        }

        /// <summary>
        /// Reverses SerialRead's shuffle, so a buffer read and then written back is unchanged. For
        /// example, bytes BB AA DD CC rebuild the word 0xAABBCCDD.
        /// </summary>
        private void SerialWrite(byte[] pBuff, int size)
        {
            uint i;
            for (Int16 index = 0; index < size; index += 4)
            {
                i = ((uint)pBuff[index]) << 16;
                i += ((uint)pBuff[index + 1]) << 24;
                i += pBuff[index + 2];
                i += ((uint)pBuff[index + 3]) << 8;
                if (PlxPci_EepromWriteByOffset(ref Device, index, i) != RETURN_CODE_63.ApiSuccess)
                    throw new exPLXEEPROM("EEPROM write failed.");
            }
        }

        public void Reset()
        {
            // The native reset returns no status, so a failed reset cannot be detected here.
            PlxPci_DeviceReset(ref Device);
        }

        public unsafe void ReloadConfigRegisters()
        {
            System.UIntPtr PciDataBase = new System.UIntPtr(0);
            // BAR 0 is mapped into this process so its bytes can be read and written through a
            // pointer. A failed map throws before any memory is touched.
            RETURN_CODE ret = BarMap(ref Device, (sbyte)0, ref PciDataBase);
            if (ret != RETURN_CODE.ApiSuccess)
                throw new exPLXBarMapFailed();
            byte* pData = (byte*)PciDataBase;
            // The byte is first written with bit 0x20 set, then restored to its original value.
            // The bit is raised and dropped again, and every other bit in that byte keeps its
            // value.
            byte temp = *(pData + 0x6F);
            *(pData + 0x6F) = (byte)(temp | 0x20);
            *(pData + 0x6F) = (byte)temp;
            PciDataBase = (System.UIntPtr)pData;
                   // The same address that was mapped is unmapped. An invalid address makes
                   // BarUnmap throw exHardware.
                   BarUnmap(ref Device, PciDataBase);
        }
    }
}
