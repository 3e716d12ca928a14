/*
 * Opens one PCI board through the PlxApi631 native library, maps two of its memory regions into
 * the process and keeps them as raw byte pointers. The constructor must run its steps in order:
 * find the board by vendor ID, open it, map BAR 3, map BAR 0, then cache its configuration
 * registers. Dispose undoes the mappings before closing. Every DMA transfer closes and reopens
 * channel 0, runs one transfer into a caller buffer and judges the result by the channel status.
 * Serial EEPROM access moves 256 bytes as 4-byte words in a fixed byte order. Native status codes
 * always pass through ConvertReturnCode before callers see them.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace nsNorriRix.nsHardware.SupportHW
{

	/// <summary>
	/// The shared Device struct is filled once by the constructor and passed by ref to every native
	/// call until Dispose closes it.
	/// </summary>
	public class ALPLX_63: ALPLX_Base, IPlx, ISizedRegister, IDisposable
	{

		#region  Private Type Declares

		/// <summary>
		/// Search key for PlxPci_DeviceFind and PlxPci_DeviceOpen, marshalled by ref, so field
		/// order and types must match the native layout. Find writes the matched board's values
		/// back into it, and the constructor then reads ApiIndex, bus and slot from it.
		/// </summary>
		private struct DEVICE_KEY_63
		{
			public UInt32 IsValidTag;
			public SByte bus;
			public SByte slot;
			public SByte function;
			public UInt16 VendorId;
			public UInt16 DeviceId;
			public UInt16 SubVendorId;
			public UInt16 SubDeviceId;
			public SByte Revision;
			public UInt16 PlxChip;
			public SByte PlxRevision;
			public SByte ApiIndex;
			public SByte DeviceNumber;
			public SByte ApiMode;
			public SByte PlxPort;	// Internal PLX Port Number
			public SByte NTPortType;
			public SByte NTPortNum;
			public UInt32 ApiInternal0;		// Internal API storage
			public UInt32 ApiInternal1;		// Internal API storage
		}

		/// <summary>
		/// Per-BAR properties embedded six times in DEVICE_OBJECT_63; field order sets the
		/// marshalled layout.
		/// </summary>
		private struct PLX_PCI_BAR_PROP_63
		{
			public UInt32 BarValue;
			public UInt64 Physical;
			public UInt64 Size;
			public SByte BITS;
		}

		/// <summary>
		/// Handle struct filled by PlxPci_DeviceOpen. The SizeConst values fix the inline array
		/// lengths, so any managed arrays put in it must have exactly 6 and 8 elements.
		/// </summary>
		private struct DEVICE_OBJECT_63
		{
			public UInt32 IsValidTag;
			public DEVICE_KEY_63 Key;
			public IntPtr hDevice;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public PLX_PCI_BAR_PROP_63[] PciBar;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public UInt64[] PciBarVa;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public SByte[] BarMapRef;
			PHYSICAL_MEM_63 CommonBuffer;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public UInt32[] Reserved;
		}

		/// <summary>
		/// The two pairs share the values 0 and 1, so PLX_DMA_LOC_TO_PCI and PLX_DMA_PCI_TO_USER
		/// both send 1 to the library.
		/// </summary>
		private enum ePLX_DMA_DIR
		{
			PLX_DMA_PCI_TO_LOC = 0,
			PLX_DMA_LOC_TO_PCI = 1,
			PLX_DMA_USER_TO_PCI = 0,
			PLX_DMA_PCI_TO_USER = 1
		}

		/// <summary>
		/// Passed by pointer to PlxPci_DmaTransferUserBuffer. Only UserVa, LocalAddr, ByteCount and
		/// Direction are set in this class; the other fields stay zero.
		/// </summary>
		private struct DMA_PARAMS_63
		{
			public UInt64 UserVa;
			public UInt64 AddrSource;
			public UInt64 AddrDest;			// Destination address
			public UInt64 PciAddr;           // Local PCI address
			public UInt32 LocalAddr;         // Local address
			public UInt32 ByteCount;		// Number of bytes to transfer
			public ePLX_DMA_DIR Direction;	// LOCAL-to-PCI or PCI-to-LOCAL
			public UInt32 Flags;
		}

		/// <summary>
		/// Embedded in DEVICE_OBJECT_63 as CommonBuffer; it is never read here, but it still counts
		/// toward the struct layout.
		/// </summary>
		private struct PHYSICAL_MEM_63
		{
			public UInt64 UserAddr;
			public UInt64 PhysicalAddr;	// Physical address
			public UInt64 CpuPhysical;      // CPU Physical address
			public UInt32 Size;			// Size of memory
		}

		private enum ePlxApiMethod
		{
			PLX_API_METHOD_DRIVER = 0,
			PLX_API_METHOD_I2C_AARDVARK = 1
		}

		/// <summary>
		/// Native status values start at 512. They are never handed out directly; ConvertReturnCode
		/// maps each one to the shared RETURN_CODE.
		/// </summary>
		enum RETURN_CODE_63
		{
			ApiSuccess = 512,
			ApiFailed = 513,
			ApiNullParam = 514,
			ApiUnsupportedFunction = 515,
			ApiNoActiveDriver = 516,
			ApiConfigAccessFailed = 517,
			ApiInvalidDeviceInfo = 518,
			ApiInvalidDriverVersion = 519,
			ApiInvalidOffset = 520,
			ApiInvalidData = 521,
			ApiInvalidSize = 522,
			ApiInvalidAddress = 523,
			ApiInvalidAccessType = 524,
			ApiInvalidIndex = 525,
			ApiInvalidPowerState = 526,
			ApiInvalidIopSpace = 527,
			ApiInvalidHandle = 528,
			ApiInvalidPciSpace = 529,
			ApiInvalidBusIndex = 530,
			ApiInsufficientResources = 531,
			ApiWaitTimeout = 532,
			ApiWaitCanceled = 533,
			ApiDmaChannelUnavailable = 534,
			ApiDmaChannelInvalid = 535,
			ApiDmaDone = 536,
			ApiDmaPaused = 537,
			ApiDmaInProgress = 538,
			ApiDmaCommandInvalid = 539,
			ApiDmaInvalidChannelPriority = 540,
			ApiDmaSglPagesGetError = 541,
			ApiDmaSglPagesLockError = 542,
			ApiMuFifoEmpty = 543,
			ApiMuFifoFull = 544,
			ApiPowerDown = 545,
			ApiHSNotSupported = 546,
			ApiVPDNotSupported = 547,
			ApiLastError = 548
		}


		public enum eDMA_COMMAND_63
		{
			DmaPause,
			DmaPauseImmediate,
			DmaResume,
			DmaAbort
		}

		/// <summary>
		/// Only pause, resume and abort have native equivalents here; any other eDMA_COMMAND throws
		/// exIDMA before the library is called.
		/// </summary>
		private eDMA_COMMAND_63 ConvertCommand(eDMA_COMMAND cmd)
		{
			switch (cmd)
			{
				case eDMA_COMMAND.DmaPause:
					return eDMA_COMMAND_63.DmaPause;
				case eDMA_COMMAND.DmaResume:
					return eDMA_COMMAND_63.DmaResume;
				case eDMA_COMMAND.DmaAbort:
					return eDMA_COMMAND_63.DmaAbort;
				default:
					throw new exIDMA("Invalid DMA command!");
			}
		}

		/// <summary>
		/// The initial numeric cast is always overwritten, because every case, including default,
		/// assigns r. Both SGL page errors and any unlisted value come back as ApiFailed.
		/// </summary>
		private static RETURN_CODE ConvertReturnCode(RETURN_CODE_63 ret)
		{
			RETURN_CODE r = (RETURN_CODE)ret;
			switch (ret)
			{
				case RETURN_CODE_63.ApiConfigAccessFailed:
					r = RETURN_CODE.ApiConfigAccessFailed;
					break;
				case RETURN_CODE_63.ApiDmaChannelInvalid:
					r = RETURN_CODE.ApiDmaChannelInvalid;
					break;
				case RETURN_CODE_63.ApiDmaChannelUnavailable:
					r = RETURN_CODE.ApiDmaChannelUnavailable;
					break;
				case RETURN_CODE_63.ApiDmaCommandInvalid:
					r = RETURN_CODE.ApiDmaCommandInvalid;
					break;
				case RETURN_CODE_63.ApiDmaDone:
					r = RETURN_CODE.ApiDmaDone;
					break;
				case RETURN_CODE_63.ApiDmaInProgress:
					r = RETURN_CODE.ApiDmaInProgress;
					break;
				case RETURN_CODE_63.ApiDmaInvalidChannelPriority:
					r = RETURN_CODE.ApiDmaInvalidChannelPriority;
					break;
				case RETURN_CODE_63.ApiDmaPaused:
					r = RETURN_CODE.ApiDmaPaused;
					break;
				case RETURN_CODE_63.ApiDmaSglPagesGetError:
					r = RETURN_CODE.ApiFailed;
					break;
				case RETURN_CODE_63.ApiDmaSglPagesLockError:
					r = RETURN_CODE.ApiFailed;
					break;
				case RETURN_CODE_63.ApiFailed:
					r = RETURN_CODE.ApiFailed;
					break;
				case RETURN_CODE_63.ApiHSNotSupported:
					r = RETURN_CODE.ApiHSNotSupported;
					break;
				case RETURN_CODE_63.ApiInsufficientResources:
					r = RETURN_CODE.ApiInsufficientResources;
					break;
				case RETURN_CODE_63.ApiInvalidAccessType:
					r = RETURN_CODE.ApiInvalidAccessType;
					break;
				case RETURN_CODE_63.ApiInvalidAddress:
					r = RETURN_CODE.ApiInvalidAddress;
					break;
				case RETURN_CODE_63.ApiInvalidBusIndex:
					r = RETURN_CODE.ApiInvalidBusIndex;
					break;
				case RETURN_CODE_63.ApiInvalidData:
					r = RETURN_CODE.ApiInvalidData;
					break;
				case RETURN_CODE_63.ApiInvalidDeviceInfo:
					r = RETURN_CODE.ApiInvalidDeviceInfo;
					break;
				case RETURN_CODE_63.ApiInvalidDriverVersion:
					r = RETURN_CODE.ApiInvalidDriverVersion;
					break;
				case RETURN_CODE_63.ApiInvalidHandle:
					r = RETURN_CODE.ApiInvalidHandle;
					break;
				case RETURN_CODE_63.ApiInvalidIndex:
					r = RETURN_CODE.ApiInvalidIndex;
					break;
				case RETURN_CODE_63.ApiInvalidIopSpace:
					r = RETURN_CODE.ApiInvalidIopSpace;
					break;
				case RETURN_CODE_63.ApiInvalidOffset:
					r = RETURN_CODE.ApiInvalidOffset;
					break;
				case RETURN_CODE_63.ApiInvalidPciSpace:
					r = RETURN_CODE.ApiInvalidPciSpace;
					break;
				case RETURN_CODE_63.ApiInvalidPowerState:
					r = RETURN_CODE.ApiInvalidPowerState;
					break;
				case RETURN_CODE_63.ApiInvalidSize:
					r = RETURN_CODE.ApiInvalidSize;
					break;
				case RETURN_CODE_63.ApiLastError:
					r = RETURN_CODE.ApiLastError;
					break;
				case RETURN_CODE_63.ApiMuFifoEmpty:
					r = RETURN_CODE.ApiMuFifoEmpty;
					break;
				case RETURN_CODE_63.ApiMuFifoFull:
					r = RETURN_CODE.ApiMuFifoFull;
					break;
				case RETURN_CODE_63.ApiNoActiveDriver:
					r = RETURN_CODE.ApiNoActiveDriver;
					break;
				case RETURN_CODE_63.ApiNullParam:
					r = RETURN_CODE.ApiNullParam;
					break;
				case RETURN_CODE_63.ApiPowerDown:
					r = RETURN_CODE.ApiPowerDown;
					break;
				case RETURN_CODE_63.ApiSuccess:
					r = RETURN_CODE.ApiSuccess;
					break;
				case RETURN_CODE_63.ApiUnsupportedFunction:
					r = RETURN_CODE.ApiUnsupportedFunction;
					break;
				case RETURN_CODE_63.ApiVPDNotSupported:
					r = RETURN_CODE.ApiVPDNotSupported;
					break;
				case RETURN_CODE_63.ApiWaitCanceled:
					r = RETURN_CODE.ApiWaitCanceled;
					break;
				case RETURN_CODE_63.ApiWaitTimeout:
					r = RETURN_CODE.ApiWaitTimeout;
					break;
				default:
					r = RETURN_CODE.ApiFailed;
					break;
			}
			return r;
		}

		#endregion

		#region  Declarations from Plx2000.dll

		/// <summary>
		/// Fills pDevice with the DeviceNumber-th board that matches the key. GetNumberofBoards
		/// stops counting at the first index that returns anything other than success.
		/// </summary>
		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DeviceFind")]
		private static extern RETURN_CODE_63 PlxPci_DeviceFind
			(ref DEVICE_KEY_63 pDevice, SByte DeviceNumber);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DeviceOpen")]
		private static extern RETURN_CODE_63 PlxPci_DeviceOpen
			(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DeviceClose")]
		private static extern RETURN_CODE_63 PlxPci_DeviceClose(ref DEVICE_OBJECT_63 pDevice);

		/// <summary>
		/// Returns void, so Reset can give callers no failure status.
		/// </summary>
		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DeviceReset")]
		private static extern void PlxPci_DeviceReset(ref DEVICE_OBJECT_63 pDevice);

		/// <summary>
		/// On success the library writes the mapped virtual address of the BAR into pVa.
		/// </summary>
		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_PciBarMap")]
		private static extern RETURN_CODE_63 PlxPci_PciBarMap(ref DEVICE_OBJECT_63 pDevice, SByte BarIndex, ref UIntPtr pVa);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_PciBarUnmap")]
		private static extern RETURN_CODE_63 PlxPci_PciBarUnmap(ref DEVICE_OBJECT_63 pDevice, ref UIntPtr pVa);

		#endregion

		#region  DMA Declares

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DmaStatus")]
		private static extern RETURN_CODE_63 PlxPci_DmaStatus(ref DEVICE_OBJECT_63 pDevice, SByte Channel);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DmaChannelClose")]
		private static extern RETURN_CODE_63 PlxPci_DmaChannelClose(ref DEVICE_OBJECT_63 pDevice, SByte Channel);

		/// <summary>
		/// DmaOpen sets only Value1, from DMADesc; the other fields are passed as zero.
		/// </summary>
		private struct DMA_CHANNEL_PROP_63
		{
			public Int32 Flags8600;     // DescriptorPoolTime=8 bits;MaxDescriptorFetch=8bits;ReadReqDelayClocks=16bits
			public Byte DescriptorPoolTime;
			public Byte MaxDescriptorFetch;
			public UInt16 ReadReqDelayClocks;
			public Int32 Value1;
		}

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DmaChannelOpen")]
		private static extern RETURN_CODE_63 PlxPci_DmaChannelOpen(ref DEVICE_OBJECT_63 pDevice, SByte Channel, ref DMA_CHANNEL_PROP_63 pDesc);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DmaControl")]
		private static extern RETURN_CODE_63 PlxPci_DmaControl(ref DEVICE_OBJECT_63 pDevice, SByte Channel, eDMA_COMMAND_63 cmd);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_DmaTransferUserBuffer")]
		private unsafe static extern RETURN_CODE_63 PlxPci_DmaTransferUserBuffer(ref DEVICE_OBJECT_63 pDevice, SByte Channel, DMA_PARAMS_63* pTrans, UInt64 timeout);

		#endregion

		#region  EEProm Declares

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_EepromPresent")]
		private unsafe static extern int PlxPci_EepromPresent(ref DEVICE_OBJECT_63 pDevice, RETURN_CODE_63* ret);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_EepromReadByOffset")]
		private static extern RETURN_CODE_63 PlxPci_EepromReadByOffset(ref DEVICE_OBJECT_63 pDevice, Int16 offset, UIntPtr pBuff);

		/// <summary>
		/// Addresses the device by bus, slot and function rather than by handle. It returns the
		/// register value and writes the status through pRet.
		/// </summary>
		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_PciRegisterRead")]
		private unsafe static extern int PlxPci_PciRegisterRead(SByte bus, SByte slot, SByte function, Int16 offset, RETURN_CODE_63* pRet);

		/// <summary>
		/// The word to write is passed by value, unlike the read call, which writes into a caller
		/// pointer.
		/// </summary>
		[DllImport("PlxApi631.Dll", EntryPoint = "PlxPci_EepromWriteByOffset")]
		private static extern RETURN_CODE_63 PlxPci_EepromWriteByOffset(ref DEVICE_OBJECT_63 pDevice, Int16 offset, UInt32 pBuff);

		#endregion

		#region Fast Registers

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_PciRegisterWriteFast")]
		private static extern RETURN_CODE_63 PlxPci_PciRegisterWriteFast(ref DEVICE_OBJECT_63 pDevice, Int16 offset, Int32 value);

		[DllImport("PlxApi631.dll", EntryPoint = "PlxPci_PciRegisterReadFast")]
		private unsafe static extern int PlxPci_PciRegisterReadFast(ref DEVICE_OBJECT_63 pDevice, Int16 offset, RETURN_CODE_63* pRet);

		#endregion

		#region  Private Wrapper Methods

		/// <summary>
		/// Static, so GetNumberofBoards can search without an opened instance.
		/// </summary>
		private static RETURN_CODE Find(ref DEVICE_KEY_63 pDevice, SByte DeviceNumber)
		{
			return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice, DeviceNumber));
		}
		private RETURN_CODE Open(ref DEVICE_KEY_63 pDevice, out DEVICE_OBJECT_63 pHandle)
		{
			RETURN_CODE ret = ConvertReturnCode(PlxPci_DeviceOpen(ref pDevice, out pHandle));

			return ret;
		}
		private RETURN_CODE Close(ref DEVICE_OBJECT_63 pDevice)
		{
			return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
		}
		private RETURN_CODE BarMap(ref DEVICE_OBJECT_63 pDevice, SByte BarIndex, ref UIntPtr pVa)
		{
			RETURN_CODE ret = ConvertReturnCode(PlxPci_PciBarMap(ref pDevice, BarIndex, ref pVa));

			return ret;
		}
		/// <summary>
		/// ApiInvalidAddress is raised as exHardware instead of being returned; Dispose swallows
		/// it.
		/// </summary>
		private RETURN_CODE BarUnmap(ref DEVICE_OBJECT_63 pDevice, UIntPtr pVa)
		{
			RETURN_CODE ret = ConvertReturnCode(PlxPci_PciBarUnmap(ref pDevice, ref pVa));
			if (ret == RETURN_CODE.ApiInvalidAddress)
			{
				throw new exHardware("Invalid Address in BarUnMap");
			}

			return ret;
		}

		#endregion

		#region Debugging Crap

		/// <summary>
		/// Reads 256 bytes from A, so A must point at that many readable bytes. It writes 16 bytes
		/// per line, adds "- " after the eighth and starts each new line with a 3-digit hex offset.
		/// For example, after byte 15 it writes a newline and then "010: ". After byte 255 it
		/// writes only the newline.
		/// </summary>
		public unsafe string DumpRegs(UIntPtr A)
		{
			string s;
			byte* b;
			b = (byte*)A;
			int i;
			s = "000: ";
			for (i = 0; i <= 255; ++i)
			{
				s = s + b[i].ToString("X2") + " ";
				if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
					s = s + "- ";
				if (((i + 1) % 16) == 0)
				{
					s = s + "\n";
					if (i < 255)
						s = s + (i + 1).ToString("X3") + ": ";
				}
			}
			return s;
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Constructor
		/// </summary>
		public ALPLX_63(): this(0)
		{
		}

		/// <summary>
		/// Device object of the opened board
		/// </summary>
		/// <remarks></remarks>
		private DEVICE_OBJECT_63 Device;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="BoardNumber">The board number to use see <see cref="nsNorriRix.nsHardware.SupportHW.ALPLX_63.GetNumberofBoards" /></param>
		public unsafe ALPLX_63(long BoardNumber)
		{
			//' Basic Key Structure
			Device = new DEVICE_OBJECT_63();
			// Array lengths match the SizeConst values on DEVICE_OBJECT_63.
			Device.PciBar = new PLX_PCI_BAR_PROP_63[6];
			Device.PciBarVa = new UInt64[6];
			Device.BarMapRef = new SByte[6];
			Device.Reserved = new UInt32[8];
			DEVICE_KEY_63 DeviceKey = new DEVICE_KEY_63();
			DeviceKey.IsValidTag = (UInt32)0xFFFFFFFF;

			DeviceKey.bus = -1;
			DeviceKey.slot = -1;
			DeviceKey.function = -1;
			// Only VendorId is given a specific value; every other identity field is set to -1 or
			// 0xFFFF.
			DeviceKey.VendorId = (UInt16)0x1832;
			DeviceKey.DeviceId = 0xFFFF;
			DeviceKey.SubVendorId = 0xFFFF;
			DeviceKey.SubDeviceId = 0xFFFF;
			DeviceKey.Revision = (SByte)(-1);
			DeviceKey.ApiIndex = (SByte)(-1);
			DeviceKey.DeviceNumber = (SByte)(-1);
			RETURN_CODE rc;
			// BoardNumber is cast to SByte, so only 0 to 127 reach Find unchanged.
			rc = Find(ref DeviceKey, (SByte)BoardNumber);
			if (rc != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXNotFound();
			}
			// This raises the same exception as a failed search, so callers cannot tell the two
			// cases apart.
			if (DeviceKey.ApiIndex == 10)
			{
				// found a NT 
				throw new exPLXNotFound();
			}
			// Device is an out argument, so the struct built above is replaced by the one the
			// library fills.
			rc = Open(ref DeviceKey, out Device);
			if (rc != RETURN_CODE.ApiSuccess)
				throw new exPLXOpenFailed();

			if (rc != RETURN_CODE.ApiSuccess)
				throw new exPLXResetFailed();

			// Map the Matrix PCI Space
			UIntPtr MapAddr;
			MapAddr = UIntPtr.Zero;

			// BAR 3 is mapped and dumped to Trace before anything writes to it. Its address
			// becomes _FPGAMMaddr, which BurstOn and BurstOff then access at byte 249.
			rc = BarMap(ref Device, 3, ref MapAddr);
			if (rc != RETURN_CODE.ApiSuccess)
				throw new exPLXBarMapFailed();
			string DumpString = string.Format("  FPGAAMMaddr BarMapping is {0:X8}", MapAddr);
			Trace.WriteLine(DumpString);
			// DumpRegs reads 256 bytes here, so BAR 3 must be at least that large.
			DumpString = DumpRegs((UIntPtr)MapAddr);
			Trace.WriteLine(string.Format(" FPGA Registers Pre Load: {0}", DumpString), string.Format("{0}:{1}", DateTime.Now.ToString(), "RegSpace"));
			_FPGAMMaddr = (byte*)MapAddr;

			// Map the PLX Register Space
			UIntPtr MapAddrPlx = UIntPtr.Zero;

			rc = BarMap(ref Device, 0, ref MapAddrPlx);
			if (rc != RETURN_CODE.ApiSuccess)
				throw new exPLXBarMapFailed();
			DumpString = string.Format("  PLXMMaddr   BarMapping is {0:X8}", MapAddrPlx);
			Trace.WriteLine(DumpString);
			_PLXMMaddr =(byte*) MapAddrPlx;

			// Both pointers are also published under the general map fields. Dispose unmaps only
			// through _FPGAMMaddr and _PLXMMaddr.
			_MemoryMapAddress = _FPGAMMaddr;
			_PLXMemoryMapAddress = _PLXMMaddr;

			RETURN_CODE_63 r;
			// Caches the first 21 dwords of configuration space (offsets 0, 4, … 80) using the bus
			// and slot that Find returned, with function 0. Per-read status is ignored. SoftReset
			// later reads index 0.
			for (int  i = 0; i < 21; i++)
			{
				_PciConfigRegs[i] = PlxPci_PciRegisterRead(DeviceKey.bus, DeviceKey.slot, 0, (Int16)(i * 4), &r);
			}

			// This default keeps its low 4 bits at 7 (131911 is 0x20347) until SetDMADesc changes
			// them.
			DMADesc = 131911;
		}

		/// <summary>
		/// Disposes off the PLX Object
		/// </summary>
		/// <remarks></remarks>
		public unsafe void Dispose()
		{
			// Each mapping whose pointer is still zero is skipped. Every exception is swallowed,
			// so Dispose can run from the finalizer without throwing.
			try
			{
				UIntPtr p = (UIntPtr)_FPGAMMaddr;
				RETURN_CODE rc;
				if (p != UIntPtr.Zero)
				{
					rc = BarUnmap(ref Device, p);
				}
				p = (UIntPtr)_PLXMMaddr;
				if (p != UIntPtr.Zero)
				{
					rc = BarUnmap(ref Device, p);
				}

				Close(ref Device);
			}
			catch
			{
			}
			// Stops the finalizer from running Dispose again after an explicit call.
			GC.SuppressFinalize(this);
		}

		~ALPLX_63()
		{
			// Runs the same unmapping and close path if the object was never disposed.
			Dispose();
		}

		/// <summary>
		/// Open DMA Channel, causes standard PCI Bus Metering according to user option
		/// </summary>
		/// <param name="Channel"></param>
		/// <returns></returns>
		public RETURN_CODE DmaOpen(int Channel)
		{
			// The channel properties are zeroed except Value1, so a SetDMADesc change takes effect
			// only at the next open.
			DMA_CHANNEL_PROP_63 ch = new DMA_CHANNEL_PROP_63();
			ch.Value1 = DMADesc;

			RETURN_CODE_63 ret = PlxPci_DmaChannelOpen(ref Device, (SByte)Channel, ref ch);
			return ConvertReturnCode(ret);
		}

		public RETURN_CODE DmaClose(int Channel)
		{
			return ConvertReturnCode(PlxPci_DmaChannelClose(ref Device, (SByte)Channel));
		}

		public RETURN_CODE DmaStatus(int Channel)
		{
			return ConvertReturnCode(PlxPci_DmaStatus(ref Device, (SByte)Channel));
		}

		public RETURN_CODE DmaControl(int Channel, eDMA_COMMAND Cmd)
		{
			eDMA_COMMAND_63 c = ConvertCommand(Cmd);
			// ConvertCommand can throw exIDMA before the library is called.
			return ConvertReturnCode(PlxPci_DmaControl(ref Device, (SByte)Channel, c));
		}

		public unsafe void DoDMATransferWithSize(byte[] buffer, int Size)
		{
			// exception in driver if you don't do this?
			DmaClose(0);
			// Closing first lets this run whether or not channel 0 was left open; the return codes
			// of close and open are ignored.
			DmaOpen(0);
			int ABC2 = Size;
			// The array is pinned only while the transfer call runs. Size is not checked, so the
			// buffer must hold at least Size bytes.
			fixed (byte* PinBuffer = buffer)
			{
				DMA_PARAMS_63 dparams = new DMA_PARAMS_63();
				dparams.ByteCount = (UInt32)ABC2;
				dparams.LocalAddr = 64;
				// The address is first truncated to 32 bits, then replaced by the full value when
				// pointers are 8 bytes. On a 64-bit process an address such as 0x1_0000_2000
				// therefore reaches the library intact.
				dparams.UserVa = (UInt32)PinBuffer;
				if (sizeof(byte*) == 8)
				{
					dparams.UserVa = (UInt64)PinBuffer;
				}
				dparams.Direction = ePLX_DMA_DIR.PLX_DMA_LOC_TO_PCI;

				UInt64 timeout = 1000;
				RETURN_CODE_63 ret;
				ret = PlxPci_DmaTransferUserBuffer(ref Device, 0, &dparams, timeout);
				if (ret != RETURN_CODE_63.ApiSuccess)
				{
					timeout = 0;
				}
			}
			// Success is judged by the channel status read before the abort and close, not by the
			// transfer's return code; anything other than ApiDmaDone fails.
			RETURN_CODE ret2 = DmaStatus(0);

			// wait done or timeout then abort DMA transfer
			if (ret2 != RETURN_CODE.ApiDmaDone)
			{
				// Abort DMA transfer
				DmaControl(0, eDMA_COMMAND.DmaAbort);
				DmaClose(0);
				// The message carries the converted status, for example ApiDmaInProgress.
				throw new exIDMA(string.Format("DMA Error/TimeOut {0}", ret2));
			}
			DmaClose(0);
		}

		/// <summary>
		/// Same sequence as the array overload, but the caller must keep the memory fixed and valid
		/// for Size bytes. The transfer's own return code is discarded.
		/// </summary>
		public unsafe void DoDMATransferWithSize(void* buffer, int Size)
		{
			// exception in driver if you don't do this?
			DmaClose(0);
			DmaOpen(0);
			int ABC2 = Size;
			DMA_PARAMS_63 dparams = new DMA_PARAMS_63();
			dparams.ByteCount = (UInt32)ABC2;
			dparams.LocalAddr = 64;
			dparams.UserVa = (UInt32)buffer;
			if (sizeof(byte*) == 8)
			{
				dparams.UserVa = (UInt64)buffer;
			}
			dparams.Direction = ePLX_DMA_DIR.PLX_DMA_LOC_TO_PCI;

			UInt64 timeout = 1000;
			PlxPci_DmaTransferUserBuffer(ref Device, 0, &dparams, timeout);
			RETURN_CODE ret = DmaStatus(0);

			// wait done or timeout then abort DMA transfer
			if (ret != RETURN_CODE.ApiDmaDone)
			{
				// Abort DMA transfer
				DmaControl(0, eDMA_COMMAND.DmaAbort);
				DmaClose(0);
				// The message is the same whatever status caused the failure.
				throw new exIDMA("DMA TimeOut");
			}
			DmaClose(0);
		}

		public void SerialEepromRead(byte[] buffer)
		{
			// Exactly 256 bytes are required; SerialRead fills all of them in 64 word reads.
			if (buffer.Length != 256)
			{
				throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
			}
			SerialRead(buffer, 256);
		}

		/// <summary>
		/// Resets the PLX chip, virtually disconnects it FPGA MM access
		/// </summary>
		/// <remarks></remarks>
		public void Reset()
		{
			// No status comes back, so callers cannot detect a failed reset.
			PlxPci_DeviceReset(ref Device);
		}

		/// <summary>
		/// Toggles bits 0 and 1 of the register at offset 68 on the PLX chip
		/// </summary>
		/// <remarks></remarks>
		public void SoftReset()
		{
			// < 15:0 > These bits reflect the "Vendor ID" loaded from the serial EEPROM (offset CCh, bits <15:0>.)
			int VenID;
			VenID = (int)(_PciConfigRegs[0] & 0xffff);
			// < 31:16> These bits reflect the "Device ID" loaded from the serial EEPROM (offset CCh, bits <31:16>.)
			int DevID;
			// This takes the upper 16 bits of the dword cached at offset 0. A cached value of
			// 0x83111832 gives 33553; any other value makes SoftReset do nothing.
			DevID = (int)((_PciConfigRegs[0] & 0xffff0000) >> 16);
			// DevID should = 33553
			if (DevID == 33553)
			{
				RETURN_CODE_63 rc;

				// Writes 3 and then 0 to offset 68, with a 250 ms sleep after each write, so the
				// call blocks about half a second. Write results are ignored.
				rc = PlxPci_PciRegisterWriteFast(ref Device, 68, 3);
				System.Threading.Thread.Sleep(250);
				rc = PlxPci_PciRegisterWriteFast(ref Device, 68, 0);
				System.Threading.Thread.Sleep(250);
			}
		}

		/// <summary>
		/// Read and Write can be of different DMA Modes.  for the FPGA for example
		/// ReadDMA uses four SG Buffers, and Metering (16 Universal Clocks/Command) see Page 300
		/// while  Write Uses DMA Transfer Count to transfer any number Of long words
		/// </summary>
		/// <param name="val"></param>
		/// <remarks></remarks>
		public void SetDMADesc(System.Int32 val)
		{
			Int32 temp;
			// The upper 28 bits are kept and the low 4 bits are replaced with those of val. For
			// example, 0x20347 with val 0x1A becomes 0x2034A.
			temp = (int)(DMADesc & 0xFFFFFFF0);
			temp |= (val & 0x0000000F);
			DMADesc = temp;
		}


		public void SerialEepromWrite(byte[] buffer)
		{
			// Exactly 256 bytes are required, written as 64 words at byte offsets 0, 4, … 252.
			if (buffer.Length != 256)
			{
				throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
			}
			SerialWrite(buffer, 256);
		}

		private void SerialWrite(byte[] pBuff, int size)
		{
			UInt32 W;
			Int16 i;
			for (i = 0; i < size; i += 4)
			{
				// Packs bytes into the word as [i+2] bits 0–7, [i+3] bits 8–15, [i] bits 16–23 and
				// [i+1] bits 24–31. For example, bytes 11 22 33 44 become 0x22114433. SerialRead
				// unpacks in the same order, so a write followed by a read returns the original
				// buffer.
				W = ((UInt32)pBuff[i]) << 16;
				W = W + ((UInt32)(pBuff[i + 1]) << 24);
				W = W + pBuff[i + 2];
				W = W + ((UInt32)(pBuff[i + 3]) << 8);
				if (PlxPci_EepromWriteByOffset(ref Device, i, W) != RETURN_CODE_63.ApiSuccess)
					throw new exPLXEEPROM("EEPROM write failed.");
			}
		}

		#endregion

		/// <summary>
		/// Walks device indexes from 0 upward until Find fails. idx advances for every match, but a
		/// match whose ApiIndex is 10 is not counted. Any exception, such as a native DLL that
		/// fails to load, gives 0.
		/// </summary>
		public static Int64 GetNumberofBoards()
		{
			Int64 counter = 0;
			try
			{
				RETURN_CODE rc;
				rc = RETURN_CODE.ApiSuccess;
				SByte idx = 0;
				//try the first PCI Bus for boards
				while (rc == RETURN_CODE.ApiSuccess)
				{
					DEVICE_KEY_63 Key;
					// A fresh key is built on every pass because Find overwrites the previous one
					// with the matched board's values.
					Key = new DEVICE_KEY_63();
					Key.IsValidTag = (uint) 0xFFFFFFFF;
					Key.bus = -1;
					Key.slot = -1;
					Key.function = -1;
					Key.VendorId = (UInt16) 0x1832;
					Key.DeviceId = 0xFFFF;
					Key.SubVendorId = 0xFFFF;
					Key.SubDeviceId = 0xFFFF;
					Key.Revision = (SByte)(-1);
					Key.ApiIndex = (SByte)(-1);
					Key.DeviceNumber = (SByte)(-1);
					rc = Find(ref Key, (SByte)idx);
					if(rc == RETURN_CODE.ApiSuccess)
					{
						idx++;
						if(Key.ApiIndex != 10) counter += 1L;
					}
				}
			}
			catch
			{
				counter = 0;
			}
			return counter;
		}

		#region "Burstie"

		private unsafe void SerialRead(byte[] pBuff, int size)
		{
			UInt32 W;
			W = 0;
			for (Int16 i = 0; i < size; i += 4)
			{
				// The library writes each word into W through its address. The unpacking below
				// reverses SerialWrite, so 0x22114433 gives bytes 11 22 33 44.
				PlxPci_EepromReadByOffset(ref Device, i, (UIntPtr)(void*)(&W));
				pBuff[i] = (byte)((W & 0xFF0000) >> 16);
				pBuff[i + 1] = (byte)((W & 0xFF000000) >> 24);
				pBuff[i + 2] = (byte)(W & 0xFF);
				pBuff[i + 3] = (byte)((W & 0xFF00) >> 8);
			}
		}

		/// <summary>
		/// burstie off
		/// </summary>
		public unsafe void BurstOff()
		{
			*(byte*)(_FPGAMMaddr+249) = (byte) (*(byte*) (_FPGAMMaddr+249) & 254);
		}

		/// <summary>
		/// burstie on
		/// </summary>
		public unsafe void BurstOn()
		{
			*(byte*)(_FPGAMMaddr + 249) = (byte)(*(byte*)(_FPGAMMaddr + 249) | 1);
		}
		#endregion
	}
}
