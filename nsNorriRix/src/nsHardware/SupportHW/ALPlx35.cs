/*
 * Reaches the board through the PLX SDK 3.5 library. The base class reads and writes bytes, 16-bit
 * and 32-bit words through two raw pointers. One points to the FPGA-mapped region and one to the
 * PLX register region. It also formats 256-byte hex dumps of the PLX registers. The derived class
 * finds a board by vendor id and its index among matches, and opens a handle. It maps BAR 3 for
 * the FPGA and BAR 0 for the PLX registers, and caches PCI config dwords. It then runs
 * single-element DMA transfers on channel 0, handles the serial EEPROM and toggles a burst bit.
 * Dispose, also called by the finalizer, unmaps both BARs and closes the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace nsNorriRix.nsHardware.SupportHW
{
    [Serializable()]
    public class ALPLX_Base : ISizedRegister
    {
        [NonSerialized()]
        protected unsafe byte* _MemoryMapAddress;//this is current Memory map Address
        [NonSerialized()]
        protected unsafe byte* _PLXMemoryMapAddress;//this is PLX Memory map Address
        [NonSerialized()]
        protected unsafe byte* _FPGAMMaddr;   //this is the fpga memory map address
        [NonSerialized()]
        protected unsafe byte* _PLXMMaddr;   //this is the hw memory map address
        /// <summary>
        /// Becomes Value1 of the channel descriptor each time a DMA channel is opened.
        /// </summary>
        protected int DMADesc;

        /// <summary>
        /// Holds 21 dwords read from PCI config offsets 0, 4 and so on up to 80 when the board is
        /// opened.
        /// </summary>
        protected int[] _PciConfigRegs = new int[21];

        protected unsafe byte* MemoryMapAddress { get { return _MemoryMapAddress; } }
        public int[] PciConfigRegs { get { return _PciConfigRegs; ; } }

        /// <summary>
        /// Register accessors add Address as a byte offset to the mapped pointer and do no range
        /// check. Callers must keep Address, plus the access width, inside the mapped BAR.
        /// </summary>
        public unsafe byte Get_byte(int Address)
        {
            return _MemoryMapAddress[Address];
        }

        public unsafe UInt16 Get_ushort(int Address)
        {
            return *(ushort*)(_MemoryMapAddress + Address);
        }

        public unsafe uint Get_uint(int Address)
        {
            return *(uint*)(_MemoryMapAddress + Address);
        }

        public unsafe void Set_byte(int Address, byte V)
        {
            _MemoryMapAddress[Address] = V;
        }

        public unsafe void Set_ushort(int Address, UInt16 V)
        {
            *(UInt16*) (_MemoryMapAddress + Address) = V;
        }

        public unsafe void Set_uint(int Address, uint V)
        {
            *(uint*) (_MemoryMapAddress + Address)=V;
        }

        /// <summary>
        /// Copies the first 256 bytes of the PLX region, so a dump shows one snapshot instead of
        /// values read while formatting.
        /// </summary>
        unsafe private byte[] ReadAll()
        {
            byte[] buffer = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                buffer[i] = _PLXMemoryMapAddress[i];
            }

            return buffer;
        }


        /// <summary>
        /// Each row holds 16 bytes and starts with a three-digit hex address, with "- " after the
        /// eighth byte. A row reads like "010: 00 11 22 33 44 55 66 77 - 88 99 AA BB CC DD EE FF".
        /// The row for 0xF0 is followed by a newline and no further label.
        /// </summary>
        public string PLXDumpRegs()
        {

            byte[] data = ReadAll();
            string tempData = "000: ";

            for (int i = 0; i < 256; i++)
            {
                tempData += data[i].ToString("X2") + " ";

                if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
                    tempData += "- ";

                if (((i + 1) % 16) == 0)
                {
                    tempData += "\n";
                    if (i < 255)
                        tempData += (i + 1).ToString("X3") + ": ";
                }

            }
            return tempData;
        }


        /// <summary>
        /// Dumps all the addrresses. Resets the Index 4 (PLX regs) to 0 - 7 to get next 8 regs
        /// Use this instead of PLXDumpRegs (which has the potential to get caught having switched the registers)
        /// </summary>
        /// <returns></returns>
        public string PLXDumpRegsFull()
        {
            byte[] data = ReadAll();
            string tempData = "000: ";

            for (int i = 0; i < 16; i++)
            {
                tempData += data[i].ToString("X2") + " ";

                if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
                    tempData += "- ";

                if (((i + 1) % 16) == 0)
                {
                    tempData += "\n";
                    if (i < 255)
                        tempData += (i + 1).ToString("X3") + ": ";
                }
            }

            // For each k from 0 to 7, k is written to byte 0x10 of the PLX region, then the 16
            // bytes at PLX offset 0x10 are read live and appended.
            for (byte k = 0; k <= 7; k++)
            {
                tempData += "\n010: ";
                unsafe { _PLXMemoryMapAddress[0x10] = k; } //reset TIMEOUT_SELECTION_REGISTER3 register selector
                for (int i = 0; i < 16; i++)
                {
                    tempData += PLXReadByte(0x10 + i).ToString("X2") + " ";

                    if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
                        tempData += "- ";

                    if (((i + 1) % 16) == 0)
                    {
                        tempData += "\n";
                        if (i < 255)
                            tempData += (i + 1).ToString("X3") + ": ";
                    }
                }
            }

            tempData += "\n020: ";
            // The tail of the dump picks up at offset 0x20 and runs through 0xFF.
            for (int i = 0x20; i < 256; i++)
            {
                tempData += data[i].ToString("X2") + " ";

                if (((i + 1) % 8) == 0 && ((i + 1) % 16) != 0)
                    tempData += "- ";

                if (((i + 1) % 16) == 0)
                {
                    tempData += "\n";
                    if (i < 255)
                        tempData += (i + 1).ToString("X3") + ": ";
                }

            }
            return tempData;
        }




        /// <summary>
        /// Read a Byte (address can be 8 bit only
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public unsafe byte PLXReadByte(int address)
        {
            if (address < 0 || address > 0xFF)
                throw new exBadAddress(address);

            return _PLXMemoryMapAddress[address];
        }

        /// <summary>
        ///  Get PLX uint
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        public unsafe uint Get_PLX_uint(int Address)
        {
            return *(uint*)(_PLXMemoryMapAddress + Address);
        }

        /// <summary>
        /// Set PLX uint
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="V"></param>
        public unsafe void Set_PLX_uint(int Address, uint V)
        {
            *(uint*)(_PLXMemoryMapAddress + Address) = V;
        }


        /// <summary>
        /// Returns the FPGA mapping pointer cast to a uint.
        /// </summary>
        public unsafe uint FPGAAddress()
        {
            return (uint)_MemoryMapAddress;
        }


    }//

    
    [Serializable()]
    public class ALPLX_35 : ALPLX_Base,IPlx, ISizedRegister, IDisposable
    {
        //This is in plx.h
        #region PLX defines

        [StructLayout(LayoutKind.Sequential,Pack=4)]
        private struct DEVICE_LOCATION
        {
            public Byte BusNumber;
            public Byte SlotNumber;
            public Int16 DeviceId;
            public Int16 VendorId;
            /// <summary>
            /// The serial number is marshalled inline as exactly 12 bytes, so the array must hold
            /// 12 elements when passed.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Byte[] SerialNumber;
        }
        
        [StructLayout(LayoutKind.Sequential,Pack=4)]
        private struct DMA_CHANNEL_DESC
        {
            public Int32 Value1; 	//contains Init_Constant in first 28 bits and StartAddr lower 4 bits
			public Int32 Value2;   // star addr higher part of DMA Start Address..
			public eDMA_CHANNEL_PRIORITY DmaChannelPriority;      
        }
        
        [StructLayout(LayoutKind.Sequential,Pack=4)]
        private struct DMA_TRANSFER_ELEMENT
        {
            public UInt32 PciAddrLow;
	        public UInt32 PciAddrHigh;
	        
			public UInt32 LocalAddr;
			public UInt32 DestAddr;
	        
			public UInt32 TransferCount; 
	        
			public UInt32 NextSglPtr;         
	        
			/// <summary>
			/// Set to 0x8 for the transfers made in this class.
			/// </summary>
			public Int32 Flags;
        }
        #endregion

        #region internal direct PLX dll calls

        [DllImport("PlxAPI35.dll", ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern Int32 PlxSdkVersion(char* Major, char* Minor, char* Rev);

        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxPciDeviceFind(ref DEVICE_LOCATION pDevice, ref Int64 pRequestLimit);

        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxPciDeviceOpen(ref DEVICE_LOCATION pDevice, out int pHandle);
       
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxPciDeviceClose(int Handle);
        
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern void PlxPciBoardReset(int Handle);
        
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxPciBarMap(int Handle, byte BarIndex, out Int32 pVa);
       
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxPciBarUnmap(int Handle, ref Int32 pVa);
    
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxDmaStatus(int Handle, eDMA_CHANNEL Channel);
        
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxDmaSglChannelClose(int Handle, eDMA_CHANNEL Channel);

        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern RETURN_CODE PlxDmaSglChannelOpen(int Handle, eDMA_CHANNEL Channel, DMA_CHANNEL_DESC* pDesc);
        
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern RETURN_CODE PlxDmaControl(int Handle, eDMA_CHANNEL Channel, eDMA_COMMAND cmd);
       
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern RETURN_CODE PlxDmaSglTransfer(int Handle, eDMA_CHANNEL Channel, DMA_TRANSFER_ELEMENT* pTrans, bool ret);

        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern int PlxSerialEepromPresent(int Handle, RETURN_CODE* ret);
        
        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern RETURN_CODE PlxSerialEepromRead(int Handle, eEEPROM_TYPE type, byte* pBuff, int size);

        [DllImport("PlxAPI35.dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern Int32 PlxPciConfigRegisterRead(byte bus, byte slot, Int16 offset, RETURN_CODE* pRet);

        [DllImport("PlxAPI35.Dll", CallingConvention = CallingConvention.Winapi)]
        unsafe private static extern RETURN_CODE PlxSerialEepromWrite(int Handle, eEEPROM_TYPE type, byte* pBuff, int size);

        #endregion


        /// <summary>
        /// The device handle from PlxPciDeviceOpen. Every DMA, EEPROM, reset and unmap call goes
        /// through it.
        /// </summary>
        protected int Handle;

        /// <summary>
        /// Maps channels 0 to 3 to the primary PCI DMA channels. Any other value falls back to
        /// channel 0.
        /// </summary>
        eDMA_CHANNEL ConvertChan(int Channel) //converts for us
        {
            eDMA_CHANNEL chan;
            switch (Channel)
            {
                case 0:
                    chan = eDMA_CHANNEL.PrimaryPciChannel0;
                    break;
                case 1:
                    chan = eDMA_CHANNEL.PrimaryPciChannel1;
                    break;
                case 2:
                    chan = eDMA_CHANNEL.PrimaryPciChannel2;
                    break;
                case 3:
                    chan = eDMA_CHANNEL.PrimaryPciChannel3;
                    break;
                default:
                    chan = eDMA_CHANNEL.PrimaryPciChannel0;
                    break;
            }
            return chan;
        }

        #region More Direct PLX dll calls

      
        static RETURN_CODE Find(ref DEVICE_LOCATION pDevice, ref Int64 pRequestLimit)
        {
            return PlxPciDeviceFind(ref pDevice, ref pRequestLimit);
        }

        RETURN_CODE Open(ref DEVICE_LOCATION pDevice, out int pHandle)
        {
            return PlxPciDeviceOpen(ref pDevice, out pHandle);
        }

        RETURN_CODE Close(int Handle)
        {
            return PlxPciDeviceClose(Handle);
        }


        RETURN_CODE BarMap(int Handle, byte BarIndex, out int pVa)
        {
            return PlxPciBarMap(Handle, BarIndex, out pVa);
        }

        RETURN_CODE BarUnmap(int Handle, ref int pVa)
        {
            return PlxPciBarUnmap(Handle, ref pVa);
        }        

        #endregion

        public ALPLX_35()
            : this(0)
        {

        }


        /// <summary>
        /// The bus number, slot number and device id are set to all-ones values, so the vendor id
        /// is the one specific search field. The first Find passes a large request value and reads
        /// NumBoards back as the match count. The second Find passes BoardNumber to choose that
        /// match and fill pDevice.
        /// </summary>
        unsafe public ALPLX_35(long BoardNumber)
        {
            #region find board
            DEVICE_LOCATION pDevice = new DEVICE_LOCATION();
            pDevice.BusNumber = 255;
            pDevice.SlotNumber = 255;
            pDevice.VendorId = 0x1832;
            pDevice.DeviceId = -1;
            pDevice.SerialNumber = new byte[12];
            pDevice.SerialNumber[0] = 0;

            long NumBoards = 0x13881;
            RETURN_CODE ret = Find(ref pDevice, ref NumBoards);

            // A BoardNumber equal to NumBoards passes this check. In that case the second Find
            // decides, and a failure throws exPLXNotFound.
            if (NumBoards < BoardNumber)
            {
                throw new exALBoard("Board Number " + BoardNumber.ToString() + " Not Found.");
            }

            ret = Find(ref pDevice, ref BoardNumber);

            if (ret != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXNotFound();
            }

            #endregion

            ret = Open(ref pDevice, out  Handle);

            if (ret != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXOpenFailed();
            }

            int MemMapAddr;

            // BAR 3 is the FPGA region and BAR 0 is the PLX region. The FPGA map becomes the
            // default target of the Get_/Set_ accessors.
            ret = BarMap(Handle, 3, out MemMapAddr);

            if (ret != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXBarMapFailed();
            }
            _FPGAMMaddr = (byte*)MemMapAddr;

            ret = BarMap(Handle, 0, out MemMapAddr);

            if (ret != RETURN_CODE.ApiSuccess)
            {
                throw new exPLXBarMapFailed();
            }
            _PLXMMaddr = (byte*)MemMapAddr;

            _MemoryMapAddress = _FPGAMMaddr;
            _PLXMemoryMapAddress = _PLXMMaddr;

            //get PCIConfigRegs

            RETURN_CODE pRet;
            for (int i = 0; i < 21; i++)
            {
                // Reads from the bus and slot that Find wrote into pDevice, at offsets i*4. The
                // per-read return code in pRet is not checked.
                _PciConfigRegs[i] = (PlxPciConfigRegisterRead(pDevice.BusNumber, pDevice.SlotNumber, (Int16)(i * 4), &pRet));
            }

            // The default descriptor value. SetDMADesc replaces it, and the new value takes effect
            // on the next DmaOpen.
            DMADesc = 0x60253;
        }

        /// <summary>
        /// Unmaps both BARs and closes the handle. Any exception is swallowed, so the finalizer,
        /// which also calls this, never throws.
        /// </summary>
        unsafe public void Dispose()
        {
            try
            {
                Int32 temp = (Int32)_FPGAMMaddr;
                BarUnmap(Handle, ref temp);
                temp = (Int32)_PLXMMaddr;
                BarUnmap(Handle, ref temp);
                Close(Handle);
            }
            catch
            {                
            }
            GC.SuppressFinalize(this);
        }

        ~ALPLX_35()
        {
            Dispose();
        }
        #region Public Functions
        /// <summary>
        /// Each output starts as '0' before the native call fills it.
        /// </summary>
        unsafe public static void Version(out char Major, out char Minor, out char Rev)
        {
            char Ma = '0';
            char Mi = '0';
            char Re = '0';
            PlxSdkVersion(&Ma, &Mi, &Re);
            Major = Ma;
            Minor = Mi;
            Rev = Re;
        }

        /// <summary>
        /// Runs the same search as the constructor and returns the count it reports. Any exception,
        /// such as PlxAPI35.dll failing to load, yields 0.
        /// </summary>
        public static Int64 GetNumberofBoards()
        {
            try
            {
                DEVICE_LOCATION pDevice = new DEVICE_LOCATION();
                pDevice.BusNumber = 255;
                pDevice.SlotNumber = 255;
                pDevice.VendorId = 0x1832;
                pDevice.DeviceId = -1;
                pDevice.SerialNumber = new byte[12];
                pDevice.SerialNumber[0] = 0;

                Int64 NumBoards = 0x13881;
                RETURN_CODE ret = Find(ref pDevice, ref NumBoards);
                return NumBoards;
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// The buffer must be exactly 0x100 bytes, or exPLXEEPROM is thrown. It is pinned while the
        /// native read fills it.
        /// </summary>
        unsafe public void SerialEepromRead(Byte[] buffer)
        {
            if (buffer.Length != 0x100)
            {
                throw new exPLXEEPROM("buffer Passed to SerialEepromRead is not the correct size.");
            }
            fixed (byte* pBuff = buffer)
            {
                PlxSerialEepromRead(Handle, eEEPROM_TYPE.Eeprom93CS56, pBuff, 0x100);
            }
        }

        public RETURN_CODE DmaStatus(int Channel)
        {
            //conv chan
            eDMA_CHANNEL chan = ConvertChan(Channel);
            return PlxDmaStatus(Handle, chan);
        }

        /// <summary>
        /// The descriptor lives on the stack and is passed by pointer, so it only has to last for
        /// the open call.
        /// </summary>
        unsafe public RETURN_CODE DmaOpen(int Channel)
        {
            //conv
            eDMA_CHANNEL chan = ConvertChan(Channel);
            DMA_CHANNEL_DESC desc = new DMA_CHANNEL_DESC();

            desc.Value1 = DMADesc;
            desc.Value2 = 0x0;
            desc.DmaChannelPriority = eDMA_CHANNEL_PRIORITY.Rotational;

            return PlxDmaSglChannelOpen(Handle, chan, &desc);
        }

        public RETURN_CODE DmaClose(int Channel)
        {
            eDMA_CHANNEL chan = ConvertChan(Channel);
            return PlxDmaSglChannelClose(Handle, chan);
        }

        public RETURN_CODE DmaControl(int Channel, eDMA_COMMAND Cmd)
        {
            eDMA_CHANNEL chan = ConvertChan(Channel);
            return PlxDmaControl(Handle, chan, Cmd);
        }


        public void Reset()
        {
            PlxPciBoardReset(Handle);
        }


        public void SoftReset()
        {
        }

        public void SetDMADesc(int val)
        {
            DMADesc=val;
        }

        /// <summary>
        /// DO THE ACTUAL DMA
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="Size"></param>
        unsafe public void DoDMATransferWithSize(byte[] buffer, int Size)
        {
            // Channel 0 is closed first so a channel left open by an earlier transfer does not
            // block the open. The channel is closed again after the status is read.
            DmaClose(0);//close from previous
            DmaOpen(0);
            // Size is used as the transfer count without being checked, so the caller must keep it
            // no larger than buffer.Length.
            int ts = Size;
            // Pinning keeps the array's address fixed while PlxDmaSglTransfer runs.
            fixed (byte* pbuff = buffer)
            {
                DMA_TRANSFER_ELEMENT trans = new DMA_TRANSFER_ELEMENT();
                trans.TransferCount = (uint)ts;
                trans.LocalAddr = 0x40;
                trans.PciAddrLow = (uint)pbuff;
                trans.Flags = 0x8;

                eDMA_CHANNEL chan = ConvertChan(0);
                PlxDmaSglTransfer(Handle, chan, &trans, false);
            }
            RETURN_CODE r = DmaStatus(0);
            // Any status other than ApiDmaDone aborts channel 0 and throws exIDMA. The abort runs
            // while the channel is still open, and the channel is closed afterwards.
            if (r != RETURN_CODE.ApiDmaDone)
            {
                DmaControl(0, eDMA_COMMAND.DmaAbort);
                DmaClose(0);
                throw new exIDMA("DMA TimeOut");
            }
            DmaClose(0);
        }

        /// <summary>
        /// DO THE ACTUAL DMA where size is different than buffer
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="Size"></param>
        unsafe public void DoDMATransferWithSize(void* buffer, int Size)
        {
            DmaClose(0);//close from previous
            DmaOpen(0);
            int ts = Size;
            DMA_TRANSFER_ELEMENT trans = new DMA_TRANSFER_ELEMENT();
            trans.TransferCount = (uint)ts;
            trans.LocalAddr = 0x40;
            trans.PciAddrLow = (uint)buffer;
            trans.Flags = 0x8;

            eDMA_CHANNEL chan = ConvertChan(0);
            PlxDmaSglTransfer(Handle, chan, &trans, false);
            
            RETURN_CODE r = DmaStatus(0);
            if (r != RETURN_CODE.ApiDmaDone)
            {
                DmaControl(0, eDMA_COMMAND.DmaAbort);
                DmaClose(0);
                throw new exIDMA("DMA TimeOut");
            }
            DmaClose(0);
        }

        /// <summary>
        /// Like SerialEepromRead, this accepts only a 0x100-byte buffer and pins it during the
        /// native write.
        /// </summary>
        unsafe public void SerialEepromWrite(Byte[] buffer)
        {
            if (buffer.Length != 0x100)
            {
                throw new exPLXEEPROM("buffer Passed to SerialEepromWrite is not the correct size.");
            }
            fixed (byte* pBuff = buffer)
            {
                if (PlxSerialEepromWrite(Handle, eEEPROM_TYPE.Eeprom93CS56, pBuff, 0x100) != RETURN_CODE.ApiSuccess)
                    throw new exPLXEEPROM("SerialEepromWrite failed.");
            }
        }


        #endregion


        /// <summary>
        /// Clears bit 0 of FPGA byte 249 and leaves its other bits as they were. 254 is the mask
        /// with only bit 0 cleared.
        /// </summary>
        unsafe public void BurstOff()
        {
            *(_FPGAMMaddr + 249) &= 254;
        }

        /// <summary>
        /// Sets bit 0 of FPGA byte 249 and leaves its other bits as they were.
        /// </summary>
        unsafe public void BurstOn()
        {
            *(_FPGAMMaddr + 249) |= 1;
        }
    }
}
