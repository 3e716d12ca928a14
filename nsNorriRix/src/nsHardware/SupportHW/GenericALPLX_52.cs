/*
 * Wraps the board's driver DLL behind a class that finds, opens and drives one board, translating
 * each driver return code into the program's RETURN_CODE through ConvertReturnCode. The
 * constructor fills a key with -1 in every field, asks the driver for the Nth matching device,
 * rejects a key whose ApiIndex is 9, and opens it into the Device field. Every later call passes
 * that field by ref, so the constructor must have succeeded first. Device errors in the
 * constructor become exceptions, EEPROM access moves 256 bytes as 64 reordered 32-bit words, and
 * Dispose or the finalizer closes the handle.
 */
using System;
using System.Runtime.InteropServices;
using nsNorriRix.nsHardware;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
    /// Checks AND resets the asic to reload the EEPROM
    /// </summary>
    public class GenericALPLX_52: nsNorriRix.nsHardware.SupportHW.IGenericALPLX, IDisposable
	{
		// External functions from the APCI driver which we import from DLL:

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_DeviceFind")]
		private static extern RETURN_CODE_52 PlxPci_DeviceFind(ref DEVICE_KEY_52 pDevice, sbyte DeviceNumber);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_DeviceOpen")]
		private static extern RETURN_CODE_52 PlxPci_DeviceOpen(ref DEVICE_KEY_52 pDevice, out DEVICE_OBJECT_52 pHandle);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_DeviceClose")]
		private static extern RETURN_CODE_52 PlxPci_DeviceClose(ref DEVICE_OBJECT_52 pDevice);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_DeviceReset")]
		private static extern void PlxPci_DeviceReset(ref DEVICE_OBJECT_52 pDevice);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_PciBarMap")]
		private static extern RETURN_CODE_52 PlxPci_PciBarMap(ref DEVICE_OBJECT_52 pDevice, sbyte BarIndex, ref uint pVa);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_PciBarUnmap")]
		private static extern RETURN_CODE_52 PlxPci_PciBarUnmap(ref DEVICE_OBJECT_52 pDevice, UIntPtr pVa);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_EepromPresent")]
		unsafe static extern int PlxPci_EepromPresent(ref DEVICE_OBJECT_52 pDevice, RETURN_CODE_52 * ret);
		
		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_EepromReadByOffset")]
		private static extern RETURN_CODE_52 PlxPci_EepromReadByOffset(ref DEVICE_OBJECT_52 pDevice, short offset, UIntPtr pBuff);

		[DllImport("PlxApi521.dll",EntryPoint="PlxPci_PciRegisterRead")]
		unsafe static extern int PlxPci_PciRegisterRead(sbyte bus, sbyte slot, sbyte function, short offset, RETURN_CODE_52 * pRet);

		[DllImport("PlxApi521.Dll",EntryPoint="PlxPci_EepromWriteByOffset")]
		private static extern RETURN_CODE_52 PlxPci_EepromWriteByOffset(ref DEVICE_OBJECT_52 pDevice, short offset, uint pBuff);

		// Structures To Pass to methods

		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private struct PHYSICAL_MEM_52
		{
			public UInt64 UserAddr;
			public UInt64 PhysicalAddr;
			public UInt64 CpuPhysical;
			public UInt32 Size;
		};

		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private struct PLX_PCI_BAR_PROP_52
		{
			public UInt32 BarValue;
			public UInt64 Physical;
			public UInt64 Size;
			public sbyte BITS;
		};

		/// <summary>
		/// Handed to the driver by ref, so field order and sizes must line up with the native
		/// layout. Each ByValArray needs a managed array of exactly SizeConst elements before
		/// marshalling, which is why the constructor allocates 6, 6, 6 and 8.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private struct DEVICE_OBJECT_52
		{
			public UInt32	IsValidTag;
			public ePlxApiMethod ApiMethod;
			public DEVICE_KEY_52	Key;
			public IntPtr	hDevice;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
			public PLX_PCI_BAR_PROP_52[]	PciBar;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
			public UInt64[] PciBarVa;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
			public sbyte[] BarMapRef;
			public UInt32	PlxChipType;
			public sbyte	PlxRevision;
			PHYSICAL_MEM_52		CommonBuffer;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
			public UInt32[]	Reserved;
		};

		/// <summary>
		/// Callers set every field to -1, with IsValidTag all ones, before calling Find. The key is
		/// read back afterwards, so the driver's result returns through it.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private struct DEVICE_KEY_52
		{
			public UInt32 IsValidTag;
			public sbyte bus;
			public sbyte slot;
			public sbyte function;
			public Int16 VendorId;
			public Int16 DeviceId;
			public Int16 SubVendorId;
			public Int16 SubDeviceId;
			public sbyte Revision;
			public sbyte ApiIndex;
			public sbyte DeviceNumber;

		};

		/// <summary>
		/// These are the numeric codes returned by the imported functions, so the values must stay
		/// as listed. ConvertReturnCode maps any value not named here to ApiFailed.
		/// </summary>
		private enum RETURN_CODE_52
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
		};

		public enum eDMA_COMMAND_52
		{
			DmaPause,
			DmaResume,
			DmaAbort
		};

		enum ePlxApiMethod
		{
			PLX_API_METHOD_DRIVER,
			PLX_API_METHOD_I2C_AARDVARK
		};

		/// <summary>
		/// Each of the program's three DMA commands maps to the same-named local value, and
		/// anything else throws exIDMA.
		/// </summary>
		private eDMA_COMMAND_52 ConvertCommand(eDMA_COMMAND cmd)
		{
			eDMA_COMMAND_52 cm;
			switch (cmd)
			{
				case eDMA_COMMAND.DmaPause: cm = eDMA_COMMAND_52.DmaPause; break;
				case eDMA_COMMAND.DmaResume: cm = eDMA_COMMAND_52.DmaResume; break;
				case eDMA_COMMAND.DmaAbort: cm = eDMA_COMMAND_52.DmaAbort; break;
				default: throw new exIDMA("Invalid DMA command!");
			}
			return cm;
		}

		/// <summary>
		/// Static so that GetNumberofBoards can search for boards without an instance.
		/// </summary>
		private static RETURN_CODE Find(ref DEVICE_KEY_52 pDevice,sbyte DeviceNumber)
		{
			return ConvertReturnCode(PlxPci_DeviceFind(ref pDevice, DeviceNumber));
		}

		private RETURN_CODE Open(ref DEVICE_KEY_52 pKey, out DEVICE_OBJECT_52 pDevice)
		{
			RETURN_CODE ret_cod = ConvertReturnCode(PlxPci_DeviceOpen(ref pKey,out pDevice));
			return ret_cod;
		}

		private RETURN_CODE Close(ref DEVICE_OBJECT_52 pDevice)
		{
				return ConvertReturnCode(PlxPci_DeviceClose(ref pDevice));
		}

		private RETURN_CODE BarMap(ref DEVICE_OBJECT_52 pDevice, sbyte BarIndex,  ref uint pVa)
		{
			RETURN_CODE ret_cod = ConvertReturnCode(PlxPci_PciBarMap(ref pDevice,BarIndex,ref pVa));
			return ret_cod;
		}

		/// <summary>
		/// The fixed block pins pVa so its address stays put during the call. ApiInvalidAddress
		/// becomes an exHardware, and every other code is returned to the caller.
		/// </summary>
		unsafe private RETURN_CODE BarUnmap(ref DEVICE_OBJECT_52 pDevice,ref uint pVa)
		{
			uint* ptr;
			RETURN_CODE ret_cod;
			fixed(uint *ptrfix = &pVa)
			{
				ptr = ptrfix;
				ret_cod = ConvertReturnCode(PlxPci_PciBarUnmap(ref pDevice, (UIntPtr) ptr));
			}
			if (ret_cod == RETURN_CODE.ApiInvalidAddress)
			{
				throw new exHardware("Invalid Address in BarUnMap");
			}
			return ret_cod;
		}

		// Device you will be dealing with;
		private DEVICE_OBJECT_52 Device;


		/// <summary>
		/// Maps each local code to the program's code by name, so 528 (ApiInvalidHandle) becomes
		/// RETURN_CODE.ApiInvalidHandle. Both SGL page errors, and any value outside the enum,
		/// collapse into ApiFailed.
		/// </summary>
		private static nsNorriRix.nsHardware.SupportHW.RETURN_CODE ConvertReturnCode(RETURN_CODE_52 ret)	
		{
			nsNorriRix.nsHardware.SupportHW.RETURN_CODE rt;
			switch (ret)
			{
				case RETURN_CODE_52.ApiConfigAccessFailed: rt = RETURN_CODE.ApiConfigAccessFailed; break;
				case RETURN_CODE_52.ApiDmaChannelInvalid: rt = RETURN_CODE.ApiDmaChannelInvalid; break;
				case RETURN_CODE_52.ApiDmaChannelUnavailable: rt = RETURN_CODE.ApiDmaChannelUnavailable; break;
				case RETURN_CODE_52.ApiDmaCommandInvalid: rt = RETURN_CODE.ApiDmaCommandInvalid; break;
				case RETURN_CODE_52.ApiDmaDone: rt = RETURN_CODE.ApiDmaDone; break;
				case RETURN_CODE_52.ApiDmaInProgress: rt = RETURN_CODE.ApiDmaInProgress; break;
				case RETURN_CODE_52.ApiDmaInvalidChannelPriority: rt = RETURN_CODE.ApiDmaInvalidChannelPriority; break;
				case RETURN_CODE_52.ApiDmaPaused: rt = RETURN_CODE.ApiDmaPaused; break;
				case RETURN_CODE_52.ApiDmaSglPagesGetError: rt = RETURN_CODE.ApiFailed; break;
				case RETURN_CODE_52.ApiDmaSglPagesLockError: rt = RETURN_CODE.ApiFailed; break;
				case RETURN_CODE_52.ApiFailed: rt = RETURN_CODE.ApiFailed; break;
				case RETURN_CODE_52.ApiHSNotSupported: rt = RETURN_CODE.ApiHSNotSupported; break;
				case RETURN_CODE_52.ApiInsufficientResources: rt = RETURN_CODE.ApiInsufficientResources; break;
				case RETURN_CODE_52.ApiInvalidAccessType: rt = RETURN_CODE.ApiInvalidAccessType; break;
				case RETURN_CODE_52.ApiInvalidAddress: rt = RETURN_CODE.ApiInvalidAddress; break;
				case RETURN_CODE_52.ApiInvalidBusIndex: rt = RETURN_CODE.ApiInvalidBusIndex;break;
				case RETURN_CODE_52.ApiInvalidData: rt = RETURN_CODE.ApiInvalidData; break;
				case RETURN_CODE_52.ApiInvalidDeviceInfo: rt = RETURN_CODE.ApiInvalidDeviceInfo; break;
				case RETURN_CODE_52.ApiInvalidDriverVersion: rt = RETURN_CODE.ApiInvalidDriverVersion; break;
				case RETURN_CODE_52.ApiInvalidHandle: rt = RETURN_CODE.ApiInvalidHandle;break;
				case RETURN_CODE_52.ApiInvalidIndex: rt = RETURN_CODE.ApiInvalidIndex; break;
				case RETURN_CODE_52.ApiInvalidIopSpace: rt = RETURN_CODE.ApiInvalidIopSpace; break;
				case RETURN_CODE_52.ApiInvalidOffset: rt = RETURN_CODE.ApiInvalidOffset; break;
				case RETURN_CODE_52.ApiInvalidPciSpace: rt = RETURN_CODE.ApiInvalidPciSpace; break;
				case RETURN_CODE_52.ApiInvalidPowerState: rt = RETURN_CODE.ApiInvalidPowerState; break;
				case RETURN_CODE_52.ApiInvalidSize: rt = RETURN_CODE.ApiInvalidSize; break;
				case RETURN_CODE_52.ApiLastError: rt = RETURN_CODE.ApiLastError; break;
				case RETURN_CODE_52.ApiMuFifoEmpty: rt = RETURN_CODE.ApiMuFifoEmpty; break;
				case RETURN_CODE_52.ApiMuFifoFull: rt = RETURN_CODE.ApiMuFifoFull; break;
				case RETURN_CODE_52.ApiNoActiveDriver: rt = RETURN_CODE.ApiNoActiveDriver;break;
				case RETURN_CODE_52.ApiNullParam: rt = RETURN_CODE.ApiNullParam; break;
				case RETURN_CODE_52.ApiPowerDown: rt = RETURN_CODE.ApiPowerDown; break;
				case RETURN_CODE_52.ApiSuccess: rt = RETURN_CODE.ApiSuccess; break;
				case RETURN_CODE_52.ApiUnsupportedFunction: rt = RETURN_CODE.ApiUnsupportedFunction; break;
				case RETURN_CODE_52.ApiVPDNotSupported: rt = RETURN_CODE.ApiVPDNotSupported; break;
				case RETURN_CODE_52.ApiWaitCanceled: rt = RETURN_CODE.ApiWaitCanceled; break;
				case RETURN_CODE_52.ApiWaitTimeout: rt = RETURN_CODE.ApiWaitTimeout; break;
				default: rt = RETURN_CODE.ApiFailed;break;
			}
			return rt;
		}


		/// <summary>
		/// Opens board 0.
		/// </summary>
		public GenericALPLX_52():this(0)
		{
		}

			/// <param name="BoardNumber">0 == first device</param>
		public GenericALPLX_52(long BoardNumber)
		{
			// Sizes the marshalled arrays to their SizeConst counts, so Device is valid before the
			// driver fills it.
			Device = new DEVICE_OBJECT_52();
			Device.PciBar = new PLX_PCI_BAR_PROP_52[6];
			Device.PciBarVa = new ulong[6];
			Device.BarMapRef = new sbyte[6]; 
			Device.Reserved = new uint[8]; 

			// -1 in every field leaves each match criterion open, so only the DeviceNumber passed
			// to Find selects the board.
			DEVICE_KEY_52 key = new DEVICE_KEY_52(); 
			key.IsValidTag = 0xffffffff;
			key.bus = -1;
			key.slot = -1;
			key.function = -1;
			key.VendorId = -1;
			key.DeviceId = -1;
			key.SubVendorId = -1;
			key.SubDeviceId = -1;
			key.Revision = -1;
			key.ApiIndex = -1;
			key.DeviceNumber = -1;

			// BoardNumber is narrowed to sbyte, so only 0 to 127 reach the driver unchanged.
			RETURN_CODE ret = Find(ref key,(sbyte) BoardNumber);
			if (ret != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXNotFound();
			}

			// A found device whose ApiIndex is 9 is treated as absent, and GetNumberofBoards
			// leaves such devices out of its count.
			if (key.ApiIndex == 9)
			{
				throw new exPLXNotFound();
			}
			// Open writes the whole Device through out, replacing the arrays allocated above with
			// the driver's handle and data.
			ret = Open(ref key, out Device);
			if (ret != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXOpenFailed();
			}
			if (ret != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXResetFailed();
			}
			return ;
		}

		/// <summary>
		/// Any exception from Close is swallowed, so Dispose does not throw even if the device
		/// never opened.
		/// </summary>
		public void Dispose()
		{
			try
			{
				Close(ref Device);
			}
			catch {}
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Runs only if Dispose was never called, since Dispose suppresses finalization.
		/// </summary>
		~GenericALPLX_52()
		{
			Dispose();
		}

		/// <summary>
		/// Asks the driver for device 0, 1, 2 and so on until Find stops returning success,
		/// counting only devices whose ApiIndex is not 9. For example, three devices with one at
		/// ApiIndex 9 leave j at 3 and return 2. Any exception, such as the DLL failing to load,
		/// returns 0.
		/// </summary>
		public static long GetNumberofBoards()
		{
			long i=0;
			try
			{
				RETURN_CODE ret = RETURN_CODE.ApiSuccess;
				sbyte j=0;

				while (ret == RETURN_CODE.ApiSuccess)
				{
					DEVICE_KEY_52 key = new DEVICE_KEY_52(); 
					key.IsValidTag = 0xffffffff;
					key.bus = -1;
					key.slot = -1;
					key.function = -1;
					key.VendorId = -1;
					key.DeviceId = -1;
					key.SubVendorId = -1;
					key.SubDeviceId = -1;
					key.Revision = -1;
					key.ApiIndex = -1;
					key.DeviceNumber = -1;
					ret = Find(ref key,j);
					if (ret == RETURN_CODE.ApiSuccess)
					{
						j++;
						if (key.ApiIndex != 9)
							i++;
					}
				}
			}
			catch
			{
				i = 0;
			}
			return i;
		}

		/// <summary>
		/// Reads one 32-bit word per step of 4 bytes and stores its bytes in the order bits 16-23,
		/// 24-31, 0-7, 8-15. For example, 0xAABBCCDD becomes BB, AA, DD, CC. size should be a
		/// multiple of 4 no larger than pBuff.
		/// </summary>
		unsafe private void SerialRead(byte[] pBuff, int size)
		{
			uint Val = 0;
			for (short i =0; i< size;i += 4)
			{
				if (PlxPci_EepromReadByOffset(ref Device,i,(UIntPtr) (&Val)) != RETURN_CODE_52.ApiSuccess)
					throw new exPLXEEPROM("EEPROM read failed.");
				pBuff[i] = (byte)((Val & 0x00FF0000) >> 16);
				pBuff[i+1] = (byte)((Val & 0xFF000000) >> 24);
				pBuff[i+2] = (byte)((Val & 0x000000FF));
				pBuff[i+3] = (byte)((Val & 0x0000FF00) >> 8);
			}
		}

		/// <summary>
		/// Packs bytes back in the same order SerialRead unpacks them, so BB, AA, DD, CC becomes
		/// 0xAABBCCDD. A buffer read and then written back gives the EEPROM the same words.
		/// </summary>
		private void SerialWrite(byte[] pBuff, int size)
		{
			uint Val;
			short i=0;
			for(; i< size;i += 4)
			{
				Val =	(((uint)pBuff[i]) << 16) +
					(((uint)pBuff[i+1]) << 24) +
					(pBuff[i+2]) +
					(((uint)pBuff[i+3])<< 8);
				if (PlxPci_EepromWriteByOffset(ref Device,i,Val) != RETURN_CODE_52.ApiSuccess)
					throw new exPLXEEPROM("EEPROM write failed.");
			}
		}

		/// <summary>
		/// Only exactly 256 bytes are accepted, which is 64 words at offsets 0 to 252.
		/// </summary>
		public void SerialEepromRead(byte[] buffer)
		{
			if (buffer.Length != 256)
			{
				throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
			}
			SerialRead(buffer,256);
		}

		/// <summary>
		/// Same 256-byte rule as SerialEepromRead, with the same byte order.
		/// </summary>
		public void SerialEepromWrite(byte[] buffer)
		{
			if (buffer.Length != 256)
			{
				throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
			}
			SerialWrite(buffer,256);
		}


		public void Reset()
		{
			// Passes the opened Device, so it depends on the constructor having succeeded.
			PlxPci_DeviceReset(ref Device);
		}

		/// <summary>
		/// Only Accurate for the initial load for the first time
		/// on a power up or enabling of the asic.  Bad for re-LOAD
		/// as I can't find a bit to set to make
		/// LOAD_FROM_EEPROM True.
		/// </summary>
		unsafe public void ReloadConfigRegisters()
		{
			uint pVa=0;
			// Maps BAR 0 and takes the returned pVa as the start of its registers.
			RETURN_CODE ret = BarMap(ref Device, 0, ref pVa);
			if (ret != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXBarMapFailed();
			}
			byte *p = (byte *)pVa;

			// Saves the byte at offset 0x6f, sets bit 0x20 in it, then writes the saved value
			// back. This pulses the bit without leaving any other bit of that byte changed.
			byte temp = p[0x6f];
			p[0x6f] = (byte)(temp | 0x20);
			p[0x6f] = temp;
			pVa =(uint) p;
			// Unmaps the mapping made above, and an exHardware may escape from here.
			BarUnmap(ref Device, ref pVa);
		}
	}
}
