/*
 * Wraps the PLX SDK native API to open one board by its position among matches, map its two
 * register BARs, run single-block DMA into host memory on channel 0, and read or write the
 * bridge's serial EEPROM. The constructor finds, opens and maps in that order and throws on any
 * failed step, so a constructed object always has Device open and both BARs mapped. The native
 * structs and enums are laid out to match the DLL. Every native return code goes through
 * ConvertReturnCode before callers see it. Dispose unmaps both BARs and closes the device, and the
 * finalizer calls Dispose.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsHardware.SupportHW
{
	
	
	/// <summary>
	/// Holds one opened device object; every instance method passes Device by ref to the native
	/// calls, so the DLL can update it in place.
	/// </summary>
	public class ALPLX_52 : ALPLX_Base, IPlx, ISizedRegister, IDisposable
	{
        /// <summary>
        /// Mirrors the native per-BAR properties; field order and widths must match the DLL because
        /// an array of these is embedded by value in DEVICE_OBJECT_52.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PLX_PCI_BAR_PROP_52
        {
            public UInt32   BarValue;       /*!< BAR value */
            public UInt64   Physical;       /*!< Physical address (remapped by OS and not directly usable in API) */
            public UInt64   Size;           /*!< Size (in bytes) */
            public sbyte    BITS;           /*!< Number of significant address bits in Memory or I/O BAR */
        }

        /// <summary>
        /// Native device block filled by Open and passed by ref to every later call; its size and
        /// field order must match the DLL exactly, including the fixed-length arrays and the
        /// private CommonBuffer field, or every later field is read at the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DEVICE_OBJECT_52
        {
	        /*
	         * Common section for handle validation and general information
	         */
            public uint IsValidTag;
            public ePlxApiMethod            ApiMethod;      /*!< Method used to access the device (Driver or HiQ) */
            public DEVICE_KEY_52            Key;            /*!< General PCI location/device key structure */
            public IntPtr                   hDevice;        /*!< OS-specific device handle */
            /*
	         * PCI/PCIe information
	         */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public PLX_PCI_BAR_PROP_52[]    PciBar;         /*!< PCI BAR properties */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public UInt64[]                 PciBarVa;       /*!< Virtual address of mapped BARs (if auto-mapped) */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public SByte[]                  BarMapRef;      /*!< Driver BAR mapping reference count (PCIe Auto-Map only) */
            /*
	         * Chip information
	         */
	        public uint                     PlxChipType;    /*!< PLX chip type */
            public sbyte                    PlxRevision;    /*!< PLX chip revision */
            /*
	         * Driver information
	         */
            PHYSICAL_MEM_52                 CommonBuffer;   /*!< Information for Common Buffer mapping */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[]                   Reserved;       /*!< Reserved for future use */
        };

        /// <summary>
        /// Search key and result for Find: -1 in a field means do not match, and Find writes the
        /// found device's values back into the key, which Open then uses to select the device.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_KEY_52
        {
            public uint IsValidTag;
            public SByte bus;               /*!< PCI bus number, starting at 0 */
            public SByte slot;              /*!< Slot/Device number, starting at 0. Also known as "device" in the PCI specification. */
            public SByte function;          /*!< PCI Function number, starting at 0 */
            public Int16 VendorId;          /*!< PCI Vendor ID */
            public Int16 DeviceId;          /*!< PCI Device ID */
            public Int16 SubVendorId;       /*!< PCI Subsystem Vendor ID */
            public Int16 SubDeviceId;       /*!< PCI Subsystem Device ID */
            public SByte Revision;          /*!< PCI Device Revision ID */
            public SByte ApiIndex;          /*!< Order detected by the API (relative 0, not PCI slot specific) */
            public SByte DeviceNumber;      /*!< Device/Board Number (for devices with multiple PLX chips) */
        }

        /// <summary>
        /// The code uses DeviceNumber as the zero-based index among the devices that match the key.
        /// </summary>
        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DeviceFind")]
        private static extern RETURN_CODE_52 PlxPci_DeviceFind(ref DEVICE_KEY_52 pDevice, SByte DeviceNumber);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DeviceOpen")]
        private static extern RETURN_CODE_52 PlxPci_DeviceOpen(ref DEVICE_KEY_52 pDevice, out DEVICE_OBJECT_52 pHandle);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DeviceClose")]
        private static extern RETURN_CODE_52 PlxPci_DeviceClose(ref DEVICE_OBJECT_52 pDevice);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DeviceReset")]
        private static extern void PlxPci_DeviceReset(ref DEVICE_OBJECT_52 pDevice);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_PciBarMap")]
        private static extern RETURN_CODE_52 PlxPci_PciBarMap(ref DEVICE_OBJECT_52 pDevice, SByte BarIndex, ref UIntPtr pVa);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_PciBarUnmap")]
        private static extern RETURN_CODE_52 PlxPci_PciBarUnmap(ref DEVICE_OBJECT_52 pDevice, ref UIntPtr pVa);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DmaStatus")]
        private static extern RETURN_CODE_52 PlxPci_DmaStatus(ref DEVICE_OBJECT_52 pDevice,SByte Channel);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DmaChannelClose")]
        private static extern RETURN_CODE_52 PlxPci_DmaChannelClose(ref DEVICE_OBJECT_52 pDevice, sbyte Channel);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DmaChannelOpen")]
        private static extern RETURN_CODE_52 PlxPci_DmaChannelOpen(ref DEVICE_OBJECT_52 pDevice, sbyte Channel, ref DMA_CHANNEL_PROP_52 pDesc);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DmaControl")]
        private static extern RETURN_CODE_52 PlxPci_DmaControl(ref DEVICE_OBJECT_52 pDevice, sbyte Channel, eDMA_COMMAND_52 cmd);

        /// <summary>
        /// Takes the parameter block by pointer; the callers pass a stack local, which the garbage
        /// collector does not move during the call.
        /// </summary>
        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_DmaTransferUserBuffer")]
        private unsafe static extern RETURN_CODE_52 PlxPci_DmaTransferUserBuffer(ref DEVICE_OBJECT_52 pDevice, sbyte Channel,DMA_PARAMS_52* pTrans,ulong timeout);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_EepromPresent")]
        unsafe private static extern int PlxPci_EepromPresent(ref DEVICE_OBJECT_52 pDevice, RETURN_CODE_52* ret);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_EepromReadByOffset")]
        unsafe private static extern RETURN_CODE_52 PlxPci_EepromReadByOffset(ref DEVICE_OBJECT_52 pDevice, Int16 offset, UIntPtr pBuff);

        /// <summary>
        /// Addresses the device by bus, slot and function rather than by handle, returns the
        /// register value and writes the status through pRet.
        /// </summary>
        [DllImport("PlxApi521.dll", EntryPoint="PlxPci_PciRegisterRead")]
        unsafe private static extern int  PlxPci_PciRegisterRead(SByte bus,SByte slot,SByte function,Int16 offset,RETURN_CODE_52* pRet);

        [DllImport("PlxApi521.Dll",EntryPoint="PlxPci_EepromWriteByOffset")]
        private static extern RETURN_CODE_52 PlxPci_EepromWriteByOffset(ref DEVICE_OBJECT_52 pDevice,Int16 offset, UInt32 pBuff);
        
        /// <summary>
        /// Writes a configuration register of the opened device; SoftReset uses it for its reset
        /// pulse.
        /// </summary>
        [DllImport("PlxApi521.dll", EntryPoint= "PlxPci_PciRegisterWriteFast")]
        private static extern RETURN_CODE_52 PlxPci_PciRegisterWriteFast(ref DEVICE_OBJECT_52 pDevice,Int16 offset, Int32 value);

        [DllImport("PlxApi521.dll", EntryPoint = "PlxPci_PciRegisterReadFast")]
        unsafe private static extern int PlxPci_PciRegisterReadFast(ref DEVICE_OBJECT_52 pDevice, Int16 offset, RETURN_CODE_52* pRet);


        /// <summary>
        /// Filled by Open in the constructor, passed by ref to every native call afterwards, and
        /// closed by Dispose.
        /// </summary>
        DEVICE_OBJECT_52 Device;

        /// <summary>
        /// Maps the shared command enum onto the native numbering; any value other than pause,
        /// resume or abort throws exIDMA before the driver is called.
        /// </summary>
        private eDMA_COMMAND_52 ConvertCommand(eDMA_COMMAND cmd)
        {
            switch(cmd)
            {
                case eDMA_COMMAND.DmaPause:  return eDMA_COMMAND_52.DmaPause;
                case eDMA_COMMAND.DmaResume: return eDMA_COMMAND_52.DmaResume;
                case eDMA_COMMAND.DmaAbort:  return eDMA_COMMAND_52.DmaAbort;
                default: throw new exIDMA("Invalid DMA command!");
            }
        }

        /// <summary>
        /// Translates native codes, which are numbered from 512, into the shared RETURN_CODE by
        /// name, so the two enums do not need the same numbers.
        /// </summary>
        private static RETURN_CODE ConvertReturnCode(RETURN_CODE_52 ret)
        {
            RETURN_CODE retRC = (RETURN_CODE)ret;

            switch(ret)
            {
                case RETURN_CODE_52.ApiConfigAccessFailed: retRC = RETURN_CODE.ApiConfigAccessFailed;       break;
                case RETURN_CODE_52.ApiDmaChannelInvalid:   retRC = RETURN_CODE.ApiDmaChannelInvalid;       break;
                case RETURN_CODE_52.ApiDmaChannelUnavailable: retRC = RETURN_CODE.ApiDmaChannelUnavailable; break;
                case RETURN_CODE_52.ApiDmaCommandInvalid:   retRC = RETURN_CODE.ApiDmaCommandInvalid;       break;
                case RETURN_CODE_52.ApiDmaDone:             retRC = RETURN_CODE.ApiDmaDone;                 break;
                case RETURN_CODE_52.ApiDmaInProgress:       retRC = RETURN_CODE.ApiDmaInProgress;           break;
                case RETURN_CODE_52.ApiDmaInvalidChannelPriority: retRC = RETURN_CODE.ApiDmaInvalidChannelPriority; break;
                case RETURN_CODE_52.ApiDmaPaused:           retRC = RETURN_CODE.ApiDmaPaused;               break;
                // Both scatter-gather page errors collapse into the general ApiFailed.
                case RETURN_CODE_52.ApiDmaSglPagesGetError: retRC = RETURN_CODE.ApiFailed;                  break;
                case RETURN_CODE_52.ApiDmaSglPagesLockError: retRC = RETURN_CODE.ApiFailed;                 break;
                case RETURN_CODE_52.ApiFailed:              retRC = RETURN_CODE.ApiFailed;                  break;
                case RETURN_CODE_52.ApiHSNotSupported:        retRC = RETURN_CODE.ApiHSNotSupported;        break;
                case RETURN_CODE_52.ApiInsufficientResources: retRC = RETURN_CODE.ApiInsufficientResources; break;
                case RETURN_CODE_52.ApiInvalidAccessType:   retRC = RETURN_CODE.ApiInvalidAccessType;       break;
                case RETURN_CODE_52.ApiInvalidAddress:      retRC = RETURN_CODE.ApiInvalidAddress;          break;
                case RETURN_CODE_52.ApiInvalidBusIndex:      retRC = RETURN_CODE.ApiInvalidBusIndex;        break;
                case RETURN_CODE_52.ApiInvalidData:         retRC = RETURN_CODE.ApiInvalidData;             break;
                case RETURN_CODE_52.ApiInvalidDeviceInfo:   retRC = RETURN_CODE.ApiInvalidDeviceInfo;       break;
                case RETURN_CODE_52.ApiInvalidDriverVersion: retRC = RETURN_CODE.ApiInvalidDriverVersion;   break;
                case RETURN_CODE_52.ApiInvalidHandle:       retRC = RETURN_CODE.ApiInvalidHandle;           break;
                case RETURN_CODE_52.ApiInvalidIndex:        retRC = RETURN_CODE.ApiInvalidIndex;            break;
                case RETURN_CODE_52.ApiInvalidIopSpace:     retRC = RETURN_CODE.ApiInvalidIopSpace;         break;
                case RETURN_CODE_52.ApiInvalidOffset:       retRC = RETURN_CODE.ApiInvalidOffset;           break;
                case RETURN_CODE_52.ApiInvalidPciSpace:     retRC = RETURN_CODE.ApiInvalidPciSpace;         break;
                case RETURN_CODE_52.ApiInvalidPowerState:   retRC = RETURN_CODE.ApiInvalidPowerState;       break;
                case RETURN_CODE_52.ApiInvalidSize:         retRC = RETURN_CODE.ApiInvalidSize;             break;
                case RETURN_CODE_52.ApiLastError:           retRC = RETURN_CODE.ApiLastError;               break;
                case RETURN_CODE_52.ApiMuFifoEmpty:         retRC = RETURN_CODE.ApiMuFifoEmpty;             break;
                case RETURN_CODE_52.ApiMuFifoFull:          retRC = RETURN_CODE.ApiMuFifoFull;              break;
                case RETURN_CODE_52.ApiNoActiveDriver:      retRC = RETURN_CODE.ApiNoActiveDriver;          break;
                case RETURN_CODE_52.ApiNullParam:           retRC = RETURN_CODE.ApiNullParam;               break;
                case RETURN_CODE_52.ApiPowerDown:           retRC = RETURN_CODE.ApiPowerDown;               break;
                case RETURN_CODE_52.ApiSuccess:             retRC = RETURN_CODE.ApiSuccess;                 break;
                case RETURN_CODE_52.ApiUnsupportedFunction: retRC = RETURN_CODE.ApiUnsupportedFunction;     break;
                case RETURN_CODE_52.ApiVPDNotSupported:     retRC = RETURN_CODE.ApiVPDNotSupported;         break;
                case RETURN_CODE_52.ApiWaitCanceled:        retRC = RETURN_CODE.ApiWaitCanceled;            break;
                case RETURN_CODE_52.ApiWaitTimeout:         retRC = RETURN_CODE.ApiWaitTimeout;             break;
                // Any native code not listed above also becomes ApiFailed.
                default:                                    retRC = RETURN_CODE.ApiFailed;                  break;
            }

            return retRC;
        }

	    /// <summary>
	    /// Static so that GetNumberofBoards can search without an open instance.
	    /// </summary>
	    private static RETURN_CODE Find(ref DEVICE_KEY_52 pDevice, SByte DeviceNumber)
        {
            return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice,DeviceNumber));
        }

        /// <summary>
        /// Fills pHandle from the key that Find has already filled in; the constructor throws
        /// unless this returns ApiSuccess.
        /// </summary>
        private RETURN_CODE Open(ref DEVICE_KEY_52 pDevice, out DEVICE_OBJECT_52 pHandle)
        {
            RETURN_CODE ret = ConvertReturnCode(PlxPci_DeviceOpen(ref pDevice, out pHandle));

            return ret;
        }

        private RETURN_CODE Close(ref DEVICE_OBJECT_52 pDevice)
        {
            return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
        }

        /// <summary>
        /// On success pVa receives the user-space address of the mapped BAR, which the constructor
        /// stores as a byte pointer.
        /// </summary>
        private RETURN_CODE BarMap(ref DEVICE_OBJECT_52 pDevice,SByte BarIndex,ref UIntPtr pVa)
        {
            RETURN_CODE status = ConvertReturnCode(PlxPci_PciBarMap(ref pDevice, BarIndex, ref pVa));
            return status;
        }

        /// <summary>
        /// ApiInvalidAddress is raised as exHardware and other failures are returned; Dispose's
        /// catch absorbs the exception.
        /// </summary>
        private RETURN_CODE BarUnmap(ref DEVICE_OBJECT_52 pDevice,UIntPtr pVa)
        {
            RETURN_CODE retval = ConvertReturnCode(PlxPci_PciBarUnmap(ref pDevice, ref pVa));
            if (retval == RETURN_CODE.ApiInvalidAddress)
            {
                throw new exHardware("Invalid Address in BarUnMap");
            }
            return retval;
        }

        /// <summary>
        /// Formats the first 256 bytes at A as rows of 16 hex bytes, each row prefixed by its
        /// three-digit hex offset, with "- " after the eighth byte; A must point to at least 256
        /// readable bytes.
        /// </summary>
        unsafe public String DumpRegs(UIntPtr A)
        {
            byte* reg = (byte*)A.ToPointer();
            string RegSpace = "000: ";
            for (int i=0 ; i < 256 ; i++)
            {
                RegSpace += reg[i].ToString("X2") + " ";
                // Example: after i = 7 the separator "- " is added; after i = 15 the row ends and
                // the next row starts with "010: ".
                if (((i+1) % 8) == 0 && ((i+1) % 16) != 0)
                    RegSpace += "- ";
                if (((i+1) % 16) == 0)
                {
                    RegSpace += "\n";
                    // No prefix follows the last byte (i = 255), so the text ends with a newline.
                    if (i < 255)
                        RegSpace +=  (i+1).ToString("X3") + ": ";
                }
            }
            return RegSpace;
        }

        /// <summary>
        /// Opens the first matching board.
        /// </summary>
        public ALPLX_52() : this(0)
        {
        }

        /// <summary>
        /// Runs find, open, BAR 3 map and BAR 0 map in that order, throwing a specific exception at
        /// the first failure, then caches the configuration registers and sets the default DMA
        /// descriptor.
        /// </summary>
        unsafe public ALPLX_52(long BoardNumber)
        {
            // Sized to the fixed lengths declared on the marshaled array fields of
            // DEVICE_OBJECT_52.
            Device.PciBar    = new PLX_PCI_BAR_PROP_52[6];
            Device.PciBarVa  = new UInt64[6];
            Device.BarMapRef = new SByte[6];
            Device.Reserved  = new uint[8];

            DEVICE_KEY_52 Key;

            // Every field except VendorId is -1, so any board with that vendor ID matches, and
            // BoardNumber picks which match is used.
            Key.IsValidTag       = 0xFFFFFFFF;
            Key.bus              = -1;
            Key.slot             = -1;
            Key.function         = -1;
            Key.VendorId         = 0x1832;    // Match VendorId
            Key.DeviceId         = -1;        // Do not match DeviceId
            Key.SubVendorId      = -1;        // Do not match SubVendorId
            Key.SubDeviceId      = -1;        // Do not match SubDeviceId
            Key.Revision         = -1;           // Do not match Revision
            Key.ApiIndex         = -1;           // Do not match Index
            Key.DeviceNumber     = -1;           // Do not match DeviceNumber
        
            RETURN_CODE rc  = RETURN_CODE.ApiSuccess;

            // BoardNumber is narrowed to SByte, so values above 127 wrap to negative.
            rc = Find(ref Key, (SByte)BoardNumber);

            if (rc != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXNotFound();
            }

            // A match that reports ApiIndex 9 is rejected the same way as no match;
            // GetNumberofBoards also leaves such devices out of its count.
            if (Key.ApiIndex == 9)
            {
                throw new exPLXNotFound();
            }
        

            rc = Open(ref Key, out Device);

            if (rc != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXOpenFailed();
            }
            
            if (rc != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXResetFailed();
            }
            
            UIntPtr       ptr     = UIntPtr.Zero;
            
            // BAR 3 goes into _FPGAMMaddr, the base address that BurstOn and BurstOff use.
            rc = BarMap(ref Device,(SByte)3,ref ptr);
            
            if (rc != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXBarMapFailed();
            }

            string s = string.Format("  FPGAAMMaddr BarMapping is {0:X8}",ptr);
            Trace.WriteLine(s);
            // The dump reads 256 bytes through the new mapping, so it can only run after the map
            // has succeeded.
            s = DumpRegs(ptr);
            Trace.WriteLine(string.Format(" FPGA Registers Pre Load: {0}",s),string.Format("{0}:{1}",DateTime.Now.ToString(),"RegSpace"));
            _FPGAMMaddr = (byte*)ptr;

            ptr = UIntPtr.Zero;
            
            rc = BarMap(ref Device,(SByte)0,ref ptr);
            
            if (rc != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXBarMapFailed();
            }

            s = string.Format("  PLXMMaddr   BarMapping is {0:X8}",ptr);
            Trace.WriteLine(s);
            _PLXMMaddr = (byte*)ptr;
            // These fields hold the same addresses as the private pointers, so they become invalid
            // once Dispose unmaps the BARs.
            _MemoryMapAddress = _FPGAMMaddr;
            _PLXMemoryMapAddress = _PLXMMaddr;


            RETURN_CODE_52 val52;
            // Reads the first 21 configuration dwords, offsets 0 through 0x50, of function 0 at
            // the board's bus and slot; dword 0 holds the vendor and device IDs that SoftReset
            // tests.
            for (int i=0;i<0x15;i++)
            {
                _PciConfigRegs[i]  = PlxPci_PciRegisterRead((sbyte)Key.bus,(sbyte)Key.slot,0,(Int16)(i*4),&val52);
            }

            // Default descriptor value passed by DmaOpen; SetDMADesc replaces only its low four
            // bits.
            DMADesc = 0x4617;
        }


		/// <summary>
		/// Unmaps each BAR only if its pointer is set, then closes Device. Any exception, including
		/// exHardware from BarUnmap, is swallowed, so SuppressFinalize always runs.
		/// </summary>
		unsafe public void Dispose()	//public destructor
		{
			try
			{
				RETURN_CODE ret;
				UIntPtr ptr = (UIntPtr)_FPGAMMaddr;
				if (ptr != UIntPtr.Zero)
				{
					ret = BarUnmap(ref Device,ptr);
				}
				ptr = (UIntPtr)_PLXMMaddr;
				if (ptr != UIntPtr.Zero)
				{
					ret = BarUnmap(ref Device,ptr);
				}
				Close(	ref Device);
			}
			catch{}
			
			GC.SuppressFinalize(this);
            
		}

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~ALPLX_52()
        {
            Dispose();
        }


        /// <summary>
        /// Passed to the driver as a single 32-bit value taken from DMADesc.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DMA_CHANNEL_PROP_52
        {
            public int Value1;
        }

        /// <summary>
        /// Opens the channel with the current DMADesc, so SetDMADesc must be called before this to
        /// take effect.
        /// </summary>
        public RETURN_CODE DmaOpen(int Channel)
        {           
            DMA_CHANNEL_PROP_52 Desc;
            Desc.Value1 = DMADesc;
            RETURN_CODE_52 rc = PlxPci_DmaChannelOpen(ref Device,(sbyte)Channel,ref Desc);
            return ConvertReturnCode(rc);
        }

        /// <summary>
        /// Return code is converted but ignored by the transfer methods, which close channel 0 both
        /// before opening it and after each transfer.
        /// </summary>
        public RETURN_CODE DmaClose(int Channel)
        {
            return ConvertReturnCode(PlxPci_DmaChannelClose(ref Device,(sbyte)Channel));
        }

        public RETURN_CODE DmaStatus(int Channel)
        {
            return ConvertReturnCode(PlxPci_DmaStatus(ref Device,(sbyte)Channel));
        }

        /// <summary>
        /// ConvertCommand runs first, so an unsupported command throws before any driver call.
        /// </summary>
        public RETURN_CODE DmaControl(int Channel, eDMA_COMMAND Cmd)
        {
            eDMA_COMMAND_52 c52 = ConvertCommand(Cmd);
            return ConvertReturnCode(PlxPci_DmaControl(ref Device,(sbyte)Channel,c52));
        }

        /// <summary>
        /// Passed by pointer to the driver, so the six 32-bit fields (24 bytes) must keep this
        /// order and width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DMA_PARAMS_52
        {
            public UInt32 PciAddrLow;
            public UInt32 PciAddrHigh;
            // Use FILLFORUNION to convert native device address from IntPtr to floating memory  UInt32 pointer
            public UInt32 FILLFORUNION;
            public UInt32 LocalAddr;
            public UInt32 ByteCount;
            public UInt32 Flags;
        };

        /// <summary>
        /// Runs one blocking transfer of Size bytes into buffer on channel 0, then throws exIDMA
        /// carrying the status if the channel does not report ApiDmaDone.
        /// </summary>
        unsafe public void DoDMATransferWithSize(byte[] buffer,int Size)
        {
            // Closing first lets the open that follows succeed even if an earlier call left
            // channel 0 open.
            DmaClose(0);
            DmaOpen(0);
            int SizeToDMA = Size;


            DMA_PARAMS_52 Params;
            // fixed pins the array so its address stays valid while the driver writes into it; the
            // pin ends before the status check.
            fixed (byte* ptr = buffer)
            {
                Params = new DMA_PARAMS_52();
                Params.ByteCount  = (UInt32)SizeToDMA;
                Params.LocalAddr  = 0x40;
                // Example: the 64-bit address 0x0000000123456780 gives PciAddrLow 0x23456780 and
                // PciAddrHigh 0x1; in a 32-bit process both high fields stay 0.
                Params.PciAddrLow = (UInt32)ptr;
                if (sizeof (byte*) == 8)
                {
                    Params.PciAddrHigh = (UInt32)(((UInt64)ptr) >> 32);
                    Params.FILLFORUNION = (UInt32)Params.PciAddrHigh;
                }
                Params.Flags      = 0x02;
                
                ulong timeout  = 1000;

                RETURN_CODE_52 ret = PlxPci_DmaTransferUserBuffer(ref this.Device,0,&Params,timeout);
                if (ret != RETURN_CODE_52.ApiSuccess)
                {
                    timeout = 0;
                }

            }


                // Success is decided by the channel status read after the transfer call, and
                // channel 0 is closed only after that status is tested.
                RETURN_CODE rc = DmaStatus(0);


            // Any status other than ApiDmaDone, for example ApiDmaInProgress, triggers an abort on
            // channel 0 and an exception naming the code.
            if (rc != RETURN_CODE.ApiDmaDone)
            {
                DmaControl(0,eDMA_COMMAND.DmaAbort);
                DmaClose(0);
                throw new exIDMA(string.Format("DMA Error/TimeOut {0}",rc));
            }
            DmaClose(0);
        }


        /// <summary>
        /// Same sequence for a raw pointer. Nothing here pins the memory, so the caller must keep
        /// buffer fixed and at least Size bytes long until this returns.
        /// </summary>
        unsafe public void DoDMATransferWithSize(void* buffer, int Size)
        {
            DmaClose(0);
            DmaOpen(0);
            int SizeToDMA = Size;

            DMA_PARAMS_52 Params = new DMA_PARAMS_52();
                Params.ByteCount  = (UInt32)SizeToDMA;
                Params.LocalAddr  = 0x40;
                Params.PciAddrLow = (UInt32)buffer;
                if (sizeof (byte*) == 8)
                {
                    Params.PciAddrHigh = (UInt32)(((UInt64)buffer) >> 32);
                    Params.FILLFORUNION = (UInt32)Params.PciAddrHigh;
                }
                Params.Flags      = 0x02;
                
                ulong timeout  = 1000;

                RETURN_CODE_52 ret = PlxPci_DmaTransferUserBuffer(ref this.Device,0,&Params,timeout);



                RETURN_CODE rc = DmaStatus(0);


            if (rc != RETURN_CODE.ApiDmaDone)
            {
                DmaControl(0,eDMA_COMMAND.DmaAbort);
                DmaClose(0);
                throw new exIDMA("DMA TimeOut");
            }
            DmaClose(0);
        }


		/// <summary>
		/// Requires exactly 256 bytes, otherwise throws exPLXEEPROM, and fills all of them from the
		/// EEPROM.
		/// </summary>
		public void SerialEepromRead(byte[] buffer)
		{			
			if (buffer.Length != 256)
				throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
			SerialRead(buffer,256);
		}

        /// <summary>
        /// Calls the native reset on the open device; the call returns no status.
        /// </summary>
        public void Reset()
        {
            PlxPci_DeviceReset(ref Device);
        }

		/// <summary>
		/// Pulses configuration offset 0x44 only on boards whose cached device ID is 0x8311; for
		/// any other board it does nothing.
		/// </summary>
		public void SoftReset()
		{
            // Example: a cached dword 0 of 0x8311ABCD has upper half 0x8311, so the pulse runs.
            if (((this._PciConfigRegs[0] & 0xFFFF0000) >> 16) == 0x8311)
            {
                // Writes 0x03 and then 0x00, with a 250 ms sleep after each, so the caller blocks
                // for about half a second.
                RETURN_CODE_52 ret = PlxPci_PciRegisterWriteFast(ref this.Device, 0x44, 0x03);
                System.Threading.Thread.Sleep(250);
                ret = PlxPci_PciRegisterWriteFast(ref this.Device, 0x44, 0x00);
                System.Threading.Thread.Sleep(250);
            }
		}
        

		/// <summary>
		/// Example: DMADesc 0x4617 with val 5 gives 0x4615; bits of val above the low four are
		/// dropped, so val 0x12 writes 2.
		/// </summary>
		public void SetDMADesc(int val){
			Int32 hold;
			hold = (int)DMADesc & (~0x0f);
			hold |= (val & 0x0f);
			DMADesc = hold;
		}

		/// <summary>
		/// Requires exactly 256 bytes, otherwise throws exPLXEEPROM, and writes the whole buffer to
		/// the EEPROM.
		/// </summary>
		public void SerialEepromWrite(byte[] buffer)
		{
			if (buffer.Length != 256)
				throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
			SerialWrite(buffer,256);
		}
        
        /// <summary>
        /// Packs each group of four bytes into one dword, the inverse of SerialRead: bytes 11 22 33
        /// 44 become 0x22114433 and are written at byte offset addr. size must be a multiple of 4
        /// no larger than pBuff.
        /// </summary>
        private void SerialWrite(byte[] pBuff,int size)
        {
           UInt32 tempReg;
           for (short addr = 0; addr < size;addr += 4)
           {
               tempReg = ((UInt32)pBuff[addr] << 16);
               tempReg += (((UInt32)pBuff[addr+1]) << 24);
               tempReg += pBuff[addr+2];
               tempReg += (((UInt32)pBuff[addr+3]) << 8);
               if (PlxPci_EepromWriteByOffset(ref this.Device,addr,tempReg) != RETURN_CODE_52.ApiSuccess)
                   throw new exPLXEEPROM("EEPROM write failed.");
           }
        }

        /// <summary>
        /// Calls Find with index 0, 1, 2 and so on until it fails, counting the matches except
        /// those with ApiIndex 9; any exception makes the result 0.
        /// </summary>
        unsafe public static long GetNumberofBoards()
        {
            long cnt = 0;
            try
            {
                RETURN_CODE rc = RETURN_CODE.ApiSuccess;
               int i=0;
               while (rc == RETURN_CODE.ApiSuccess)
                {
                 // The key is rebuilt on every pass because Find writes the found device's values
                 // back into it.
                 DEVICE_KEY_52 Key;
                 Key.IsValidTag       = 0xFFFFFFFF;
                 Key.bus              = -1;
                 Key.slot             = -1;
                 Key.function         = -1;
                 Key.VendorId         = 0x1832;    // Match VendorId
                 Key.DeviceId         = -1;        // Do not match DeviceId
                 Key.SubVendorId      = -1;        // Do not match SubVendorId
                 Key.SubDeviceId      = -1;        // Do not match SubDeviceId
                 Key.Revision         = -1;        // Do not match Revision
                 Key.ApiIndex         = -1;        // Do not match Index
                 Key.DeviceNumber     = -1;        // Do not match DeviceNumber

                 rc = Find(ref Key,(SByte)i);
                 if (rc == RETURN_CODE.ApiSuccess)
                 {
                    // i advances for every device found, including excluded ones, so each pass
                    // asks for the next match.
                    i++;
                    if (Key.ApiIndex != 9)
                        cnt++;
                }
                }
            }
            catch
            {
                cnt = 0;
            }
           return cnt;
        }

        /// <summary>
        /// Reads one dword per four-byte offset and stores its upper half first, each half low byte
        /// first: 0xAABBCCDD becomes BB AA DD CC.
        /// </summary>
        unsafe private void SerialRead(byte[] pBuff,int size)
        {
           UInt32 tempReg = 0;
           for (short addr = 0; addr < size;addr += 4)
           {
               PlxPci_EepromReadByOffset(ref this.Device,addr,(UIntPtr)(&tempReg));
               pBuff[addr]   = (byte)((tempReg & 0x00FF0000) >> 16);
               pBuff[addr+1] = (byte)((tempReg & 0xFF000000) >> 24);
               pBuff[addr+2] = (byte)(tempReg & 0x000000FF);
               pBuff[addr+3] = (byte)((tempReg & 0x0000FF00) >> 8);
           }            
        }


        /// <summary>
        /// Clears bit 0 of the FPGA byte at offset 0xF9 and keeps its other bits; this needs the
        /// BAR 3 mapping made by the constructor.
        /// </summary>
        unsafe public void BurstOff()
        {
            *(byte*)(byte*)((IntPtr)(void*)_FPGAMMaddr+0xF9) = (byte)(*(byte*)((IntPtr)(void*)_FPGAMMaddr+0xF9) & 0xFE);
            return;
        }

        /// <summary>
        /// Sets bit 0 of the FPGA byte at offset 0xF9 and keeps its other bits.
        /// </summary>
        unsafe public void BurstOn()
        {
            *(byte*)((IntPtr)(void*)_FPGAMMaddr+0xF9) = (byte)(*(byte*)((IntPtr)(void*)_FPGAMMaddr+0xF9) | 0x01);
            return;
        }

        /// <summary>
        /// Embedded by value in DEVICE_OBJECT_52, so its size shifts the offset of the Reserved
        /// array that follows.
        /// </summary>
        struct PHYSICAL_MEM_52
        {
            public UInt64 UserAddr;        /*!< User address */
            public UInt64 PhysicalAddr;    /*!< Device physical address */
            public UInt64 CpuPhysical;     /*!< CPU physical address */
            public UInt32 Size;            /*!< Size (in bytes) */
        };


        /// <summary>
        /// Values count up from 512 in declaration order, so ApiFailed is 513; inserting or
        /// reordering members changes every later value and breaks matching with the DLL.
        /// </summary>
        private enum RETURN_CODE_52
        {
            /*
            * Generic Codes
            */
            ApiSuccess = 512,                   /*!< Success */
            ApiFailed,                          /*!< General failure */
            ApiNullParam,                       /*!< A required pointer parameter was NULL */
            ApiUnsupportedFunction,             /*!< The requested function is not supported */
            ApiNoActiveDriver,                  /*!< The driver is not loaded */
            ApiConfigAccessFailed,              /*!< Failed to access device configuration */
            ApiInvalidDeviceInfo,               /*!< Device information parameter is invalid */
            ApiInvalidDriverVersion,            /*!< Driver version is invalid or incompatible */
            ApiInvalidOffset,                   /*!< Invalid location specified */
            ApiInvalidData,                     /*!< Specified data is invalid */
            ApiInvalidSize,                     /*!< Invalid size */
            ApiInvalidAddress,                  /*!< An invalid address was specified or resolved */
            ApiInvalidAccessType,               /*!< Invalid access type */
            ApiInvalidIndex,                    /*!< Invalid index */
            ApiInvalidPowerState,               /*!< Invalid or unrecognized power specification */
            ApiInvalidIopSpace,                 /*!< Invalid or unmapped I/O space */
            ApiInvalidHandle,                   /*!< The specified handle is invalid or unrecognized */
            ApiInvalidPciSpace,                 /*!< Invalid or unmapped PCI BAR */
            ApiInvalidBusIndex,                 /*!< Invalid bus index */
            ApiInsufficientResources,           /*!< Insufficient resources to complete the request */
            ApiWaitTimeout,                     /*!< A wait operation timed out */
            ApiWaitCanceled,                    /*!< A wait operation was canceled */
            ApiDmaChannelUnavailable,           /*!< No DMA channels capable of the request are available */
            ApiDmaChannelInvalid,               /*!< The specified DMA channel is invalid */
            ApiDmaDone,                         /*!< DMA transfer completed (not an error) */
            ApiDmaPaused,                       /*!< DMA transfer paused (not an error) */
            ApiDmaInProgress,                   /*!< DMA transfer is in progress (not an error) */
            ApiDmaCommandInvalid,               /*!< An invalid DMA command was specified or issued */
            ApiDmaInvalidChannelPriority,       /*!< A DMA operation failed due to an invalid descriptor priority */
            ApiDmaSglPagesGetError,             /*!< Failed to retrieve pages for use in scatter-gather list */
            ApiDmaSglPagesLockError,            /*!< Failed to lock pages to create scatter-gather list */
            ApiMuFifoEmpty,                     /*!< The M/U FIFO is empty and no message is available */
            ApiMuFifoFull,                      /*!< The M/U FIFO is full and could not be posted */
            ApiPowerDown,                       /*!< Requested operation failed because device is in power down state */
            ApiHSNotSupported,                  /*!< Hot Swap is not supported */
            ApiVPDNotSupported,                 /*!< VPD is not supported */
            ApiLastError,                       /*!< Place-holder for last API error code */
        };

        /// <summary>
        /// Stored in DEVICE_OBJECT_52.ApiMethod; values must match the native enum.
        /// </summary>
        enum ePlxApiMethod
        {
            PLX_API_METHOD_DRIVER = 0,          /*!< Driver access method */
            PLX_API_METHOD_I2C_AARDVARK = 1,    /*!< Aardvark I2C cable access method */
        }

        /// <summary>
        /// Native command numbers used by DmaControl; ConvertCommand maps the shared commands to
        /// them by name.
        /// </summary>
        public enum eDMA_COMMAND_52
        {
            DmaPause = 0,
            DmaResume = 1,
            DmaAbort = 2,
        }

    }
}
