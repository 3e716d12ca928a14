/*
 * Drives one PLX PCI 9054 bridge through the native PlxApi44 library. The constructor finds a
 * board by number and opens a handle, which Dispose or the finalizer closes. Every other call uses
 * that handle. The serial EEPROM methods move a 256-byte buffer as 64 32-bit words, reordering the
 * bytes within each word. ReloadConfigRegisters maps BAR 0 and pulses one bit of a control byte.
 * GetNumberofBoards is static and needs no open handle.
 */
using System;
using System.Runtime.InteropServices;
using nsNorriRix.nsAPI;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Summary description for GenericALPLX_44.
	/// </summary>
	[Serializable]
	public class GenericALPLX_44 : IGenericALPLX, IDisposable
	{
		protected int Handle;

		#region PCI 9054 Interface
		/// <summary>
		/// Passed by reference to the native find and open calls, so the field order and types must
		/// match what PlxApi44 expects. SerialNumber is marshalled as a fixed 20-byte array and
		/// must be allocated with 20 elements before any call.
		/// </summary>
		private struct DEVICE_LOCATION_44
		{
			public byte BusNumber;
			public byte SlotNumber;
			public short DeviceId;
			public short VendorId;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)]
			public byte[] SerialNumber;
		}
		[DllImport("PlxApi44.dll")]
		private static extern RETURN_CODE PlxPciDeviceFind(ref DEVICE_LOCATION_44 pDevice, ref Int64 pRequestLimit);
		[DllImport("PlxApi44.dll")]
		private static extern RETURN_CODE PlxPciDeviceOpen(ref DEVICE_LOCATION_44 pDevice, out Int32 pHandle);
		[DllImport("PlxApi44.dll")]
		private static extern RETURN_CODE PlxPciDeviceClose(Int32 Handle);
		[DllImport("PlxApi44.dll")]
		private static extern RETURN_CODE PlxPciBarMap(Int32 Handle, byte BarIndex, out int pVa);
		[DllImport("PlxApi44.dll")]
		private static extern RETURN_CODE PlxPciBarUnmap(Int32 Handle, ref int pVa);
		[DllImport("PlxApi44.dll")]
		private static extern void PlxPciBoardReset(Int32 Handle);

		[DllImport("PlxApi44.dll")]
		private unsafe static extern int PlxSerialEepromPresent(Int32 Handle, RETURN_CODE* ret);
		[DllImport("PlxApi44.dll")]
		private unsafe static extern RETURN_CODE PlxSerialEepromReadByOffset(Int32 Handle, Int16 offset, UInt32* pBuff);
		[DllImport("PlxApi44.dll")]
		private unsafe static extern Int32 PlxPciConfigRegisterRead(byte bus, byte slot, Int16 offset, RETURN_CODE* pRet);
		[DllImport("PlxAPI44.Dll")]
		private static extern RETURN_CODE PlxSerialEepromWriteByOffset(Int32 Handle, Int16 offset, UInt32 pBuff);

		private static RETURN_CODE Find(ref DEVICE_LOCATION_44 pDevice, ref Int64 pRequestLimit)
		{
			return PlxPciDeviceFind(ref pDevice, ref pRequestLimit);
		}
		private RETURN_CODE Open(ref DEVICE_LOCATION_44 pDevice, out Int32 pHandle)
		{
			return PlxPciDeviceOpen(ref pDevice, out pHandle);
		}
		private RETURN_CODE Close(Int32 Handle)
		{
			return PlxPciDeviceClose(Handle);
		}
		private RETURN_CODE BarMap(Int32 Handle, byte BarIndex, out int pVa)
		{
			return PlxPciBarMap(Handle, BarIndex, out pVa);
		}
		private RETURN_CODE BarUnmap(Int32 Handle, ref int pVa)
		{
			return PlxPciBarUnmap(Handle, ref pVa);
		}
		#endregion
		#region Constructors
		public GenericALPLX_44() : this(0) {}
		public GenericALPLX_44(long BoardNumber)
		{
			// Bus and slot of 0xff, IDs of -1 and an empty serial number leave every field
			// unrestricted, so the search matches any PLX device.
			DEVICE_LOCATION_44 DevLoc = new DEVICE_LOCATION_44();
			DevLoc.BusNumber = 0xff;
			DevLoc.SlotNumber = 0xff;
			DevLoc.VendorId = -1;
			DevLoc.DeviceId = -1;
			DevLoc.SerialNumber = new byte[20];
			DevLoc.SerialNumber[0] = 0x00;
			Int64 RequestLimit = 80001;

			// This first Find is used only for its count: RequestLimit comes back holding the
			// number of devices found. The constructor throws if that number is below BoardNumber.
			RETURN_CODE res = Find(ref DevLoc, ref RequestLimit);
			if(RequestLimit<BoardNumber)
			{
				throw new System.ApplicationException ("Board Number "+BoardNumber.ToString() + " Not Found.");
			}
			// BoardNumber is passed as the request limit, so this Find fills DevLoc with the
			// location of that board.
			res = Find(ref DevLoc, ref BoardNumber);// look up device location
			if(res != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXNotFound();
			}

			res = Open(ref DevLoc, out Handle);
			if(res != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXOpenFailed();
			}
			if(res != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXResetFailed();
			}
		}
		#endregion
		#region IDispose Implementation
		/// <summary>
		/// Close errors are swallowed so Dispose never throws. SuppressFinalize stops the finalizer
		/// from closing the handle a second time.
		/// </summary>
		public void Dispose()
		{
			try{Close(Handle);}catch{}
			System.GC.SuppressFinalize(this);
		}
		~GenericALPLX_44()
		{
			Dispose();
		}
		#endregion
		/// <summary>
		/// Runs the same wildcard search as the constructor and returns the count left in
		/// retNumber. If the native call throws, for example because the DLL cannot be loaded, the
		/// result is 0.
		/// </summary>
		public unsafe static long GetNumberofBoards()
		{
			long retNumber = 0;
			try
			{
				DEVICE_LOCATION_44 DevLoc = new DEVICE_LOCATION_44();
				DevLoc.BusNumber = 0xff;
				DevLoc.SlotNumber = 0xff;
				DevLoc.VendorId = -1;
				DevLoc.DeviceId = -1;
				DevLoc.SerialNumber = new byte[20];
				DevLoc.SerialNumber[0] = 0x00;
				retNumber = 80001;
			
				RETURN_CODE res = Find(ref DevLoc, ref retNumber);
			}
			catch
			{
				retNumber = 0;
			}

			return retNumber;
		}
		/// <summary>
		/// Each 32-bit word read at offset i is split so that bits 16-23 go to pBuff[i], bits 24-31
		/// to i+1, bits 0-7 to i+2 and bits 8-15 to i+3. For example, 0x44332211 gives 33 44 11 22.
		/// size must be a multiple of 4 no larger than pBuff.
		/// </summary>
		private unsafe void SerialRead(byte[] pBuff, int size)
		{
			UInt32 uiVal;
			for(Int16 i = 0; i < size; i += 4)
			{
				if(PlxSerialEepromReadByOffset(Handle, i, &uiVal) != RETURN_CODE.ApiSuccess)
				{
					throw new exPLXEEPROM("Serial EEPROM read failed.");
				}

				pBuff[i] = (byte)((uiVal & 0x00ff0000) >> 16);
				pBuff[i+1] = (byte)((uiVal & 0xff000000) >> 24);
				pBuff[i+2] = (byte)(uiVal & 0x000000ff);
				pBuff[i+3] = (byte)((uiVal & 0x0000ff00) >> 8);
			}
		}
		/// <summary>
		/// Packs bytes back in exactly the reverse order of SerialRead, so a buffer that is read
		/// and then written back reaches the EEPROM unchanged.
		/// </summary>
		private void SerialWrite(byte[] pBuff, int size)
		{
			UInt32 uiVal;
			for(Int16 i = 0; i < size; i += 4)
			{
				uiVal = (uint)pBuff[i] << 16;
				uiVal += ((uint)pBuff[i+1]) << 24;
				uiVal += (pBuff[i+2]);
				uiVal += ((uint)pBuff[i+3] << 8);

				if (PlxSerialEepromWriteByOffset(Handle, i, uiVal) != RETURN_CODE.ApiSuccess)
					throw new exPLXEEPROM("Serial EEPROM write failed.");
			}
		}
		/// <summary>
		/// Only a 256-byte buffer is accepted, which SerialRead fills as 64 words.
		/// </summary>
		public  void SerialEepromRead(byte[] buffer)
		{
			if (buffer.Length != 256)
			{
				throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
			}
			
			this.SerialRead(buffer, 256);
		}
	
		public  void SerialEepromWrite(byte[] buffer)
		{
			if (buffer.Length != 256)
			{	
				throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
			}
			
			this.SerialWrite(buffer, 256);
		}

		public void Reset()
		{
			PlxPciBoardReset(Handle);
		}
		/// <summary>
		/// Maps BAR 0 and reads the control byte at offset 111. It writes that byte back with 0x20
		/// set and then writes the original value again, so bit 0x20 is pulsed while all other bits
		/// are left as they were. The BAR is then unmapped.
		/// </summary>
		public unsafe void ReloadConfigRegisters()
		{
			int Va; 
			RETURN_CODE res = BarMap(Handle, 0, out Va);
			if(res != RETURN_CODE.ApiSuccess)
			{
				throw new exPLXBarMapFailed();
			}
			byte *BarAddr = (byte *)Va;
			// Read Control register
			byte temp = *(byte *)(BarAddr+111);
			// Set PD Bit
			*(BarAddr+111) = (byte)(temp | 0x20);
			// Clear PD Bit
			*(BarAddr+111) = temp;
			Va = (int)BarAddr;
			BarUnmap(Handle, ref Va);
		}

	}
}
