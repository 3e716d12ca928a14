/*
 * Wraps one PCI board reached through the version-44 PLX API. The constructor finds the board by
 * index among devices with vendor id 0x1832, opens a handle, maps BAR 3 and BAR 0 into the
 * process, and reads the first 21 configuration dwords. Every later call uses that handle and the
 * two mapped addresses, so Dispose unmaps both before it closes the handle. DMA always runs on
 * channel 0, which is reopened with the descriptor word in DMADesc before each block and checked
 * afterwards. EEPROM reads and writes move 256 bytes as 64 dwords, with a fixed byte reordering.
 */
using System;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsHardware.SupportHW
{
   [Serializable ]
   public class ALPLX_44 : ALPLX_Base, IPlx, ISizedRegister, IDisposable 
   {
      /// <summary>
      /// Device handle from the open call. Every PLX call below passes it, and it stays in use
      /// until Dispose closes it.
      /// </summary>
      protected int	Handle;

      /// <summary>
      /// Entry points of the PLX API DLL. Handles and mapped addresses cross the boundary as 32-bit
      /// ints.
      /// </summary>
      [DllImport("PlxApi44.dll")] private static extern unsafe int  PlxSdkVersion (char* Major, char* Minor, char* Rev);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxPciDeviceFind(ref DEVICE_LOCATION_44 pDevice, ref long pRequestLimit);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxPciDeviceOpen(ref DEVICE_LOCATION_44 pDevice, out int pHandle);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxPciDeviceClose(int Handle );
      [DllImport("PlxApi44.dll")] private static extern void PlxPciBoardReset(int Handle);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxPciBarMap(int Handle, byte BarIndex, out int pVa);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxPciBarUnmap(int Handle, ref int pVa);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxDmaStatus(int Handle, eDMA_CHANNEL Channel);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxDmaSglChannelClose(int Handle, eDMA_CHANNEL Channel);
      [DllImport("PlxApi44.dll")] private static extern unsafe RETURN_CODE PlxDmaSglChannelOpen(int Handle, eDMA_CHANNEL Channel, DMA_CHANNEL_DESC_44 * pDesc);
      [DllImport("PlxApi44.dll")] private static extern RETURN_CODE PlxDmaControl(int Handle, eDMA_CHANNEL Channel, eDMA_COMMAND cmd);
      [DllImport("PlxApi44.dll")] private static extern unsafe RETURN_CODE PlxDmaSglTransfer(int Handle, eDMA_CHANNEL Channel, DMA_TRANSFER_ELEMENT_44 * pTrans, bool ret);
      [DllImport("PlxApi44.dll")] private static extern unsafe int PlxSerialEepromPresent (int Handle, RETURN_CODE * ret);
      [DllImport("PlxApi44.dll")] private static extern unsafe RETURN_CODE PlxSerialEepromReadByOffset(int Handle, short offset, uint* pBuff);
      [DllImport("PlxApi44.dll")] private static extern unsafe int  PlxPciConfigRegisterRead(byte bus, byte slot, short offset, RETURN_CODE * pRet);
      [DllImport("PlxAPI44.Dll")] private static extern RETURN_CODE PlxSerialEepromWriteByOffset(int Handle, short offset, uint pBuff);

      /// <summary>
      /// Maps channel numbers 0 to 3 onto the matching primary PCI DMA channel. Any other number
      /// falls back to channel 0.
      /// </summary>
      private eDMA_CHANNEL ConvertChan(int Channel)
      {
         eDMA_CHANNEL	eChannel;
               
         switch (Channel)
         {
            case 0 :
               eChannel = eDMA_CHANNEL.PrimaryPciChannel0;
               break;
            case 1 :
               eChannel = eDMA_CHANNEL.PrimaryPciChannel1;
               break;
            case 2 :
               eChannel = eDMA_CHANNEL.PrimaryPciChannel2;
               break;
            case 3 :
               eChannel = eDMA_CHANNEL.PrimaryPciChannel3;
               break;
            default :
               eChannel = eDMA_CHANNEL.PrimaryPciChannel0;
               break;				
         }

         return eChannel;
      }

      /// <summary>
      /// Passed by reference to the find call, which leaves the matched board's bus and slot here.
      /// The constructor reads those back for configuration reads. SerialNumber is marshalled as a
      /// fixed 20-byte inline array, so field order and sizes must match the native struct.
      /// </summary>
      private struct DEVICE_LOCATION_44
      {
         public	byte		BusNumber;
         public	byte		SlotNumber;
         public	short		DeviceId;
         public	short		VendorId;
         [MarshalAs( UnmanagedType.ByValArray, SizeConst=20)]
         public	byte[]	    SerialNumber;
      }

      /// <summary>
      /// Descriptor passed by pointer to the SGL channel open. Value1 carries DMADesc and Value2 is
      /// always zero.
      /// </summary>
      private struct DMA_CHANNEL_DESC_44
      {
         public	int Value1;
         public	int Value2;
         public	eDMA_CHANNEL_PRIORITY DmaChannelPriority;
      }

	
      /// <summary>
      /// One element for the SGL transfer call. It is passed by pointer, so field order and widths
      /// must match the native struct. Only PciAddrLow, LocalAddr, TransferCount and Flags are set
      /// below.
      /// </summary>
      private struct DMA_TRANSFER_ELEMENT_44
      {
         public	uint	PciAddrLow;
         public	uint	FILLFORUNION;
         public	uint	PciAddrHigh;
         public	uint	LocalAddr;
         public	uint	TransferCount;
         public	int	Flags;
      }
      /// <summary>
      /// Thin wrappers that return the PLX code unchanged; the callers decide what counts as
      /// failure.
      /// </summary>
      private static RETURN_CODE Find(ref DEVICE_LOCATION_44 pDevice, ref long pRequestLimit)
      {
         return PlxPciDeviceFind(ref pDevice, ref pRequestLimit);
      }

      private RETURN_CODE Open(ref DEVICE_LOCATION_44 pDevice, out int pHandle)
      {
         return PlxPciDeviceOpen(ref pDevice, out pHandle); 
      }

      private RETURN_CODE Close(int Handle)
      {
         return PlxPciDeviceClose(Handle);
      }	
		
      private RETURN_CODE BarMap(int Handle, byte BarIndex, out int pVa)
      {
         return PlxPciBarMap(Handle, BarIndex, out pVa);
      }

      private RETURN_CODE BarUnmap(int Handle, ref int pVa)
      {
         return PlxPciBarUnmap(Handle, ref pVa);
      }

      /// <summary>
      /// Opens board index 0.
      /// </summary>
      public ALPLX_44() : this(0) 
      {		
      }

      /// <summary>
      /// Throws ApplicationException when the index exceeds the board count, and exPLXNotFound,
      /// exPLXOpenFailed or exPLXBarMapFailed when the matching step fails. For example, with two
      /// boards found, index 3 throws here, while index 2 passes the count check and is left to the
      /// second find.
      /// </summary>
      public unsafe ALPLX_44(long BoardNumber)
      {
         RETURN_CODE		ret;
         DEVICE_LOCATION_44	DeviceStruct;
         int				  Tmp;
			
         // Bus and slot start at 0xFF and device id at -1, with the vendor id fixed. The find call
         // fills in the location of the match.
         DeviceStruct = new DEVICE_LOCATION_44();
         DeviceStruct.BusNumber		= 0xFF;
         DeviceStruct.SlotNumber		= 0xFF;
         DeviceStruct.VendorId		= (short) 0x1832;
         DeviceStruct.DeviceId		= -1;
         DeviceStruct.SerialNumber	= new byte[20];
         DeviceStruct.SerialNumber[0]	= 0;
         // After this call the code treats Tot as the number of matching boards.
         long Tot = 80001;
         ret = Find(ref DeviceStruct, ref Tot);

         if (Tot < BoardNumber)
         {
            throw new System.ApplicationException("Board Number " + BoardNumber.ToString() + " Not Found.");
         }

         // BoardNumber goes by ref as the request value, which selects that board and leaves its
         // location in DeviceStruct for Open.
         ret = Find(ref DeviceStruct, ref BoardNumber);

         if (ret != RETURN_CODE.ApiSuccess)
         {
            throw new exPLXNotFound();
         }

         ret = Open(ref DeviceStruct, out Handle);

         if (ret != RETURN_CODE.ApiSuccess)
         {
            throw new exPLXOpenFailed();
         }
         if (ret != RETURN_CODE.ApiSuccess)
         {
            throw new exPLXResetFailed();
         }
         // BAR 3 becomes _FPGAMMaddr, the base that BurstOn and BurstOff write through. BAR 0
         // becomes _PLXMMaddr.
         ret = BarMap(Handle, 3, out Tmp);

         if (ret != RETURN_CODE.ApiSuccess)
         {
            throw new exPLXBarMapFailed();
         }
         else
         {
            _FPGAMMaddr = (byte *) Tmp; 		
         }  

         ret = BarMap(Handle, 0, out Tmp);

         if (ret != RETURN_CODE.ApiSuccess)
         {
            throw new exPLXBarMapFailed();
         }
         else
         {
            _PLXMMaddr = (byte *) Tmp; 		
         }  

         // Publishes both mapped bases under the general address fields as well.
         _MemoryMapAddress = _FPGAMMaddr;
         _PLXMemoryMapAddress = _PLXMMaddr;
			
         RETURN_CODE pRet;
			
         // Reads configuration dwords at byte offsets 0, 4, ... 80 into _PciConfigRegs. The status
         // of each read lands in pRet and is not checked.
         for (int i = 0; i < 21; i++)
         {
            _PciConfigRegs[i] = PlxPciConfigRegisterRead (DeviceStruct.BusNumber, DeviceStruct.SlotNumber, (short) (i*4), &pRet);
         }

         // Default descriptor word for DmaOpen. SetDMADesc changes only its low four bits.
         DMADesc = 0x60D3;
      }

      /// <summary>
      /// Unmaps the FPGA base, then the PLX base, then closes the handle. Any exception is
      /// swallowed, so Dispose never throws.
      /// </summary>
      public unsafe void Dispose()
      {
         try
         {
            int Tmp = (int) _FPGAMMaddr;
            BarUnmap(Handle, ref Tmp);
            Tmp = (int) _PLXMMaddr;
            BarUnmap(Handle, ref Tmp);
            Close(Handle);
         }
         catch
         {
         }
         // Keeps the finalizer from running Dispose a second time.
         System.GC.SuppressFinalize(this);
      }
	
      /// <summary>
      /// Runs Dispose when the object is collected without being disposed.
      /// </summary>
      ~ALPLX_44() 
      {
         Dispose();
      }
	
      /// <summary>
      /// The three locals start at '0', are filled by the SDK call, then copied to the out
      /// parameters.
      /// </summary>
      public static unsafe void Version(out char Major, out char Minor, out char Rev)
      {
         char Maj =  '0';
         char Min =  '0';
         char Ver =  '0';
         PlxSdkVersion(&Maj,&Min,&Ver);
         Major = Maj;
         Minor = Min;
         Rev = Ver;
      }

      /// <summary>
      /// Counts boards with the same vendor-id search the constructor uses, without opening any.
      /// The find status is ignored, and 0 is returned if the native call throws, for instance when
      /// the DLL cannot be loaded.
      /// </summary>
      public static long GetNumberofBoards()
      {
         long Tot = 0;
         try
         {
            DEVICE_LOCATION_44	DeviceStruct;			
            DeviceStruct = new DEVICE_LOCATION_44();
            DeviceStruct.BusNumber		= 0xFF;
            DeviceStruct.SlotNumber		= 0xFF;
            DeviceStruct.VendorId		= (short) 0x1832;
            DeviceStruct.DeviceId		= -1;
            DeviceStruct.SerialNumber	= new byte[20];
            DeviceStruct.SerialNumber[0]	= 0;
            Tot = 80001;
            RETURN_CODE ret = Find(ref DeviceStruct, ref Tot);
         }
         catch
         {
            Tot = 0;
         }
         return Tot;
      }
	
      /// <summary>
      /// Reads one EEPROM dword per 4-byte offset and stores its bytes in the order 2, 3, 0, 1. For
      /// example, 0xAABBCCDD becomes BB, AA, DD, CC. SerialWrite applies the inverse, so a write
      /// then a read gives back the same buffer.
      /// </summary>
      private unsafe void SerialRead(byte[] pBuff, int size)
      {
         uint lBuff;
         for (short i = 0; i < size; i = (short) (i + 4))
         {
            PlxSerialEepromReadByOffset (Handle, i, &lBuff);
            pBuff[i]   = (byte) ((lBuff & 0x00FF0000) >> 16);
            pBuff[i+1] = (byte) ((lBuff & 0xFF000000) >> 24);
            pBuff[i+2] = (byte)  (lBuff & 0x000000FF);
            pBuff[i+3] = (byte) ((lBuff & 0x0000FF00) >> 8);
         }
      }

      /// <summary>
      /// Accepts only a 256-byte buffer, filled as 64 dwords from offset 0.
      /// </summary>
      public void SerialEepromRead(byte[] buffer)
      {
         if (buffer.Length != 256)
         {
            throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
         }
			
         SerialRead(buffer, 256);
      }
			
      /// <summary>
      /// DoDMATransferWithSize treats any result other than ApiDmaDone as a timeout.
      /// </summary>
      public RETURN_CODE DmaStatus(int Channel)
      {
         eDMA_CHANNEL	eChannel = ConvertChan(Channel);
			
         return PlxDmaStatus(Handle, eChannel);
      }

      /// <summary>
      /// Opens the channel in scatter-gather mode, with DMADesc as the first descriptor word, zero
      /// as the second, and rotational priority.
      /// </summary>
      public unsafe RETURN_CODE DmaOpen(int Channel)
      {
         eDMA_CHANNEL	eChannel = ConvertChan(Channel);
         DMA_CHANNEL_DESC_44 Desc;
			
         Desc.Value1       = DMADesc;
         Desc.Value2       = 0;
         Desc.DmaChannelPriority = eDMA_CHANNEL_PRIORITY.Rotational;
         return PlxDmaSglChannelOpen(Handle, eChannel, &Desc);
      }

      public RETURN_CODE DmaClose(int Channel)
      {
         eDMA_CHANNEL	eChannel = ConvertChan(Channel);
         return PlxDmaSglChannelClose(Handle, eChannel);
      }

      public RETURN_CODE DmaControl(int Channel, eDMA_COMMAND Cmd)
      {
         eDMA_CHANNEL	eChannel = ConvertChan(Channel);
         return PlxDmaControl(Handle, eChannel, Cmd);
      }

      public void Reset()
      {
         PlxPciBoardReset(Handle);
      }
  
      public void SoftReset()
      {
      }
			
      /// <summary>
      /// Replaces the low four bits of DMADesc with the low four bits of val. With the default
      /// 0x60D3, val 5 gives 0x60D5 and val 0x12 gives 0x60D2. The change takes effect at the next
      /// DmaOpen, which every transfer performs.
      /// </summary>
      public void SetDMADesc(int val)
      {
         int tmp = (int) DMADesc;
         tmp = (int) (tmp & 0xFFFFFFF0);
         tmp = tmp | ( val & 0x0F);
         DMADesc = tmp;
      }

      /// <summary>
      /// Moves Size bytes over channel 0 with the array pinned. The channel is closed and reopened
      /// so the current DMADesc applies, one element with fixed local address 0x40 is sent, then
      /// the status is read and the channel closed. Any status but ApiDmaDone aborts the channel
      /// and throws exIDMA. Size is not checked against the buffer length.
      /// </summary>
      public unsafe void DoDMATransferWithSize(byte[] buffer, int Size)
      {
         DmaClose(0);
         DmaOpen(0);

         int Tmp = Size;
			
         ////// Begin DMA transfer
         fixed (byte * bufferp = buffer) 
         {
            DMA_TRANSFER_ELEMENT_44 I;
                                                     
            I = new DMA_TRANSFER_ELEMENT_44();
            I.TransferCount = (uint) Tmp;
            I.LocalAddr  = 0x40;
            I.PciAddrLow = (uint) bufferp;
            I.Flags      = 0x0002;
				
				
            eDMA_CHANNEL eChan = ConvertChan(0);
            // The transfer call's own return code is ignored; success is judged only by the status
            // read afterwards.
            PlxDmaSglTransfer(Handle, eChan, &I, false);					
         }

         RETURN_CODE res = DmaStatus(0);
         if (res != RETURN_CODE.ApiDmaDone)
         {
            DmaControl(0, eDMA_COMMAND.DmaAbort);
            DmaClose(0);
            throw new exIDMA("DMA TimeOut");
         }
         DmaClose(0);
         ////// End DMA transfer
      }
      /// <summary>
      /// Same sequence as the array overload, for a buffer the caller has already fixed in memory.
      /// It must stay fixed until this returns.
      /// </summary>
      public unsafe void DoDMATransferWithSize(void * buffer, int Size)
      {
         DmaClose(0);
         DmaOpen(0);

         int Tmp = Size;
			
         ////// Begin DMA transfer
         {
            DMA_TRANSFER_ELEMENT_44 I;
         
            I = new DMA_TRANSFER_ELEMENT_44();
            I.TransferCount = (uint) Tmp;
            I.LocalAddr  = 0x40;
            I.PciAddrLow = (uint) buffer;
            I.Flags      = 0x0002;
            eDMA_CHANNEL eChan = ConvertChan(0);
            PlxDmaSglTransfer(Handle, eChan, &I, false);					
         }

         RETURN_CODE res = DmaStatus(0);
         if (res != RETURN_CODE.ApiDmaDone)
         {
            DmaControl(0, eDMA_COMMAND.DmaAbort);
            DmaClose(0);
            throw new exIDMA("DMA TimeOut");
         }
         DmaClose(0);
         ////// End DMA transfer
      }
      /// <summary>
      /// Packs each 4 bytes back into a dword as the inverse of SerialRead. For example, BB, AA,
      /// DD, CC are written as 0xAABBCCDD at offset i.
      /// </summary>
      private void SerialWrite(byte[] pBuff, int size)
      {
         uint lBuff;
         for (short i = 0; i < size; i = (short) (i + 4))
         {
            lBuff  = (uint) pBuff[i] << 16;
            lBuff += (uint) pBuff[i+1] << 24;
            lBuff += (uint) pBuff[i+2];
            lBuff += (uint) pBuff[i+3] << 8;
            if (PlxSerialEepromWriteByOffset (Handle, i, lBuff) != RETURN_CODE.ApiSuccess)
               throw new exPLXEEPROM("EEPROM write failed.");
         }
      }

      /// <summary>
      /// Accepts only 256 bytes and writes all 64 dwords.
      /// </summary>
      public void	SerialEepromWrite(byte[] buffer)
      {
         if (buffer.Length != 256)
         {
            throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
         }

         SerialWrite(buffer, 256);
      }

      /// <summary>
      /// Clears bit 0 of the byte at offset 0xF9 in the BAR 3 window. The read-modify-write leaves
      /// the other seven bits unchanged.
      /// </summary>
      public unsafe void	BurstOff()
      {
         // Burst off
         *((byte*)_FPGAMMaddr + 0xF9) &= 0xFE;
      }

      /// <summary>
      /// Sets the same bit that BurstOff clears.
      /// </summary>
      public unsafe void	BurstOn()
      {
         // Burst on
         *((byte*)_FPGAMMaddr + 0xF9) |= 0x01;
      }
   }
}
