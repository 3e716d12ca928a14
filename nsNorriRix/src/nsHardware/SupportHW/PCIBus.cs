/*
 * Opens an A/D board's PLX bridge by trying four driver classes in turn, keeps the first that
 * constructs, and reads its 256-byte serial EEPROM into an array. The properties decode IDs,
 * serial number and revisions from that array, picking between two byte layouts by the value at
 * offset 255. For some device types the constructor then finds the sub-board whose EEPROM serial
 * matches this board's serial and keeps that handle in P8111. The register dump and read/write
 * methods work on the live bridge through P. Base_FPGA adds loading of an RBF image, either
 * embedded in an assembly or from a file named in configuration.
 */
using System;
using System.IO;
using System.Reflection;

namespace nsNorriRix.nsHardware.SupportHW
{
	[Serializable()]
	public class PCIBus
	{

		#region Data Members

		/// <summary>
		/// Bridge driver chosen by the constructor; all register, DMA and EEPROM access in this
		/// class goes through it.
		/// </summary>
		public IPlx P;
		/// <summary>
		/// Set only when a sub-board with a matching serial number is found; otherwise it stays
		/// null.
		/// </summary>
		public ISIP P8111;
		public EEPROM_AT25640 SIPEEPROM;
		/// <summary>
		/// Copy of the bridge EEPROM read at construction; the property setters change only this
		/// array.
		/// </summary>
		public System.Byte[] pciEEPROM;

		#endregion

		#region Constructors

		public PCIBus(Int64 BoardNumber, bool InitPlx)
		{

			// Each driver constructor that throws is treated as "not present" and the next one is
			// tried, so the order 63, 52, 44, 35 decides which driver wins when several could open
			// the board.
			try { this.P = new ALPLX_63(BoardNumber); }
			catch { this.P = null; }

			if (this.P == null)
			{
				try { this.P = new ALPLX_52(BoardNumber); }
				catch { this.P = null; }
			} 

			if (this.P == null)
			{
				try { this.P = new ALPLX_44(BoardNumber); }
				catch { this.P = null; }
			}

			if (this.P == null)
			{
				try { this.P = new ALPLX_35(BoardNumber); }
				catch { this.P = null; }
			}

			if (this.P == null) throw new exHardware("Could not find any A/D Boards");

			if (InitPlx)
			{

				// Resets happen only when the caller asks for them; otherwise the bridge is used
				// in its current state.
				this.P.SoftReset();
				this.P.Reset();

			}

			this.pciEEPROM = new System.Byte[256];
			// Must run before the DeviceID and SerialNumber checks below, since both decode this
			// array.
			this.P.SerialEepromRead(this.pciEEPROM);

			long n = 0;
			int ii = 0;
			ALPLX52_8111 iP;
			EEPROM_AT25640 iEeprom;
			byte[] n1;
			int n2;

			// Now the harder part - we have to open the sub board to get the serial number,
			// and see if this matches, so that we know which board THIS PCI Bus corresponds to
			// Just do it now for the 6152
			if (this.P is ALPLX_52)
			{
				// Only when the EEPROM reports device ID 0x8311 is a sub-board searched; any other
				// ID leaves P8111 null.
				if (this.DeviceID == 0x8311)
				{
					n = ALPLX52_8111.GetNumberofBoards();
					for (ii = 0; ii < n; ii++)
					{
						iP = null;
						try
						{
							iP = new ALPLX52_8111(ii);
							iEeprom = new EEPROM_AT25640(iP);
							n1 = iEeprom.SharedMemory;
							if ((n1 != null) && (n1.Length>=4))
							{
								// Little-endian assembly of the first four bytes, e.g. 0x10, 0x27,
								// 0x00, 0x00 gives 10000.
								n2 = (int) n1[0] + ((int) n1[1] << 8) + ((int) n1[2] << 16) + ((int) n1[3] << 24);
								// On a match the handle and its EEPROM are kept and the
								// constructor returns; non-matching handles are disposed before
								// the next index is tried.
								if (n2 == this.SerialNumber)
								{
									P8111 = iP;
									this.SIPEEPROM = iEeprom;
									if (InitPlx)
										iP.Reset();
									return;
								}
								else
									iP.Dispose();
							}
							else
								iP.Dispose();
						}
						catch
						{
							// A handle already stored in P8111 is not disposed, so an exception
							// from Reset after a match leaves the kept handle open while the
							// search continues.
							if ((iP != null) && !object.ReferenceEquals(iP, P8111))
								iP.Dispose();
						}
					}
				}
			}

			// Just do it now for the 6163
			if (this.P is ALPLX_63)
			{
				// Same serial-number search as above, using ALPLX63_8111 handles.
				if (this.DeviceID == 0x8311)
				{
					n = ALPLX63_8111.GetNumberofBoards();
					for (ii = 0; ii < n; ii++)
					{
						ALPLX63_8111 iPA = null;
						try
						{
							iPA = new ALPLX63_8111(ii);
							iEeprom = new EEPROM_AT25640(iPA);
							n1 = iEeprom.SharedMemory;
							if ((n1 != null) && (n1.Length>=4))
							{
								n2 = (int) n1[0] + ((int) n1[1] << 8) + ((int) n1[2] << 16) + ((int) n1[3] << 24);
								if (n2 == this.SerialNumber)
								{
									P8111 = iPA;
									this.SIPEEPROM = iEeprom;
									if (InitPlx)
										iPA.Reset();
									return;
								}
								else
									iPA.Dispose();
							}
							else
								iPA.Dispose();
						}
						catch
						{
							if ((iPA != null) && !object.ReferenceEquals(iPA, P8111))
								iPA.Dispose();
						}
					}
				}
			}

		}

		/// <summary>
		/// Releases the bridge and, when one was matched, the sub-board handle.
		/// </summary>
		public void Dispose()
		{
			if (this.P != null) P.Dispose();
			if (this.P8111 != null) P8111.Dispose();
		}
		#endregion

		#region Properties

		public UInt16 DeviceID
		{
			// Bytes 0 and 1, low byte first: [0]=0x11, [1]=0x83 gives 0x8311.
			get { return (UInt16) (((int) this.pciEEPROM[1] << 8) + (int) this.pciEEPROM[0]); }
		}

		public Int16 VendorID
		{
			get { return (Int16) (((int) this.pciEEPROM[3] << 8) + (int) this.pciEEPROM[2]); }
		}

		public UInt16 subSystemID
		{
			// Stored low byte first at offsets 68 and 69.
			get { return (UInt16) (((int) this.pciEEPROM[69] << 8) + (int) this.pciEEPROM[68]); }
			set
			{
				this.pciEEPROM[69] = (byte) (value >> 8);
				this.pciEEPROM[68] = (byte) (value & 0xff);
			}
		}

		public Int16 subVendorID
		{
			get { return (Int16) (((int) this.pciEEPROM[71] << 8) + (int) this.pciEEPROM[70]); }
			set
			{
				this.pciEEPROM[71] = (byte) (value >> 8);
				this.pciEEPROM[70] = (byte) (value & 0xff);
			}
		}

		public UInt16 oldCustomerNumber
		{
			get
			{
				// A value of 0xff at offset 255 selects the older layout; only that layout holds
				// this number, so the getter returns 0 and the setter does nothing otherwise.
				if (this.pciEEPROM[255] == 0xff)
					return (UInt16) (((int) this.pciEEPROM[13] << 8) + (int) this.pciEEPROM[12]);
				else
					return 0;
			}
			set
			{
				if (this.pciEEPROM[255] == 0xff)
				{
					this.pciEEPROM[13] = (byte) (value >> 8);
					this.pciEEPROM[12] = (byte) (value & 0xff);
				}

			}
		}

		public Int32 OEMNumber
		{
			get
			{
				Int32 n = 0;
				// The newer layout stores the number low byte first at 242..245; the older stores
				// it high byte first at 104..107. Example: older bytes 0x00, 0x00, 0x01, 0x02 give
				// 0x0102 = 258.
				if (this.pciEEPROM[255] != 0xff)
					n = (Int32) ((int) this.pciEEPROM[245] << 24 | (int) this.pciEEPROM[244] << 16 | (int) this.pciEEPROM[243] << 8 | (int) this.pciEEPROM[242]);
				else
					n = (Int32) ((int) this.pciEEPROM[104] << 24 | (int) this.pciEEPROM[105] << 16 | (int) this.pciEEPROM[106] << 8 | (int) this.pciEEPROM[107]);
				return n;
			}
			set
			{
				if (this.pciEEPROM[255] != 0xff)
				{
					// The long cast lets the 0xff000000 mask take the top byte of a negative
					// value; the shift leaves 0..255 for the byte cast.
					this.pciEEPROM[245] = (byte) ((value & (long) 0xff000000) >> 24);
					this.pciEEPROM[244] = (byte) ((value & 0xff0000) >> 16);
					this.pciEEPROM[243] = (byte) ((value & 0xff00) >> 8);
					this.pciEEPROM[242] = (byte) ((value & 0xff));
				}
				else
				{
					this.pciEEPROM[104] = (byte) ((value & (long) 0xff000000) >> 24);
					this.pciEEPROM[105] = (byte) ((value & 0xff0000) >> 16);
					this.pciEEPROM[106] = (byte) ((value & 0xff00) >> 8);
					this.pciEEPROM[107] = (byte) ((value & 0xff));
				}

			}
		}

		public Int32 SerialNumber
		{
			get
			{
				Int32 n = 0;
				// Same split as OEMNumber: 249..252 low byte first, or 93..96 high byte first; the
				// constructor compares sub-board serials against this value.
				if (this.pciEEPROM[255] != 0xff)
					n = (Int32) ((int) this.pciEEPROM[252] << 24 | (int) this.pciEEPROM[251] << 16 | (int) this.pciEEPROM[250] << 8 | (int) this.pciEEPROM[249]);
				else
					n = (Int32) ((int) this.pciEEPROM[93] << 24 | (int) this.pciEEPROM[94] << 16 | (int) this.pciEEPROM[95] << 8 | (int) this.pciEEPROM[96]);
				return n;
			}
		}

		public int BoardRevision
		{
			get
			{
				// Revision bytes sit at 248, 247, 246 in the newer layout and 97, 98, 99 in the
				// older one.
				if (this.pciEEPROM[255] != 0xff)
					return (int) this.pciEEPROM[248];
				else
					return (int) this.pciEEPROM[97];
			}
		}

		public int AssemblyRevision
		{
			get
			{
				if (this.pciEEPROM[255] != 0xff)
					return (int) this.pciEEPROM[247];
				else
					return (int) this.pciEEPROM[98];
			}
		}

		public int EPLDRevision
		{
			get
			{
				if (this.pciEEPROM[255] != 0xff)
					return (int) this.pciEEPROM[246];
				else
					return (int) this.pciEEPROM[99];
			}
		}

		public int MemSize
		{
			get
			{
				// Only the older layout records a memory size; the newer one reports 0.
				if (this.pciEEPROM[255] != 0xff)
					return 0;
				else
					return (int) this.pciEEPROM[100];
			}
		}

		public eDMA_STATUS DmaStatus(int Channel)
		{
			// Maps the driver return code onto eDMA_STATUS; any code not listed becomes
			// DmaStatusINVALID.
			RETURN_CODE rc = this.P.DmaStatus(Channel);
			eDMA_STATUS status;
			switch (rc)
			{
				case RETURN_CODE.ApiDmaChannelInvalid:
					status = eDMA_STATUS.DmaChannelInvalid;
					break;
				case RETURN_CODE.ApiDmaChannelTypeError:
					status = eDMA_STATUS.DmaChannelTypeError;
					break;
				case RETURN_CODE.ApiDmaChannelUnavailable:
					status = eDMA_STATUS.DmaChannelUnavailable;
					break;
				case RETURN_CODE.ApiDmaCommandInvalid:
					status = eDMA_STATUS.DmaCommandInvalid;
					break;
				case RETURN_CODE.ApiDmaDone:
					status = eDMA_STATUS.DmaDone;
					break;
				case RETURN_CODE.ApiDmaInProgress:
					status = eDMA_STATUS.DmaInProgress;
					break;
				case RETURN_CODE.ApiDmaPaused:
					status = eDMA_STATUS.DmaPaused;
					break;
				case RETURN_CODE.ApiDmaNotPaused:
					status = eDMA_STATUS.DmaNotPaused;
					break;
				default:
					status = eDMA_STATUS.DmaStatusINVALID;
					break;

			}

			return status;

		}

		#endregion

		#region Methods

		public void DmaOpen(int Channel)
		{
			RETURN_CODE rc = P.DmaOpen(Channel);
			return;
		}

		public void DmaClose(int Channel)
		{
			// Any running transfer on the channel is aborted before the channel is closed.
			RETURN_CODE rc = P.DmaControl(Channel, eDMA_COMMAND.DmaAbort);
			rc  = this.P.DmaClose(Channel);
			return;
		}

		public void DmaAbort(int Channel)
		{
			RETURN_CODE rc = P.DmaControl(Channel, eDMA_COMMAND.DmaAbort);
			return;
		}

		public void DoDMATransfer(System.Byte[] buffer)
		{

			// Transfers the whole buffer.
			this.DoDMATransferWithSize(buffer, buffer.Length);

		}

		public void DoDMATransferWithSize(System.Byte[] buffer, Int32 Size)
		{

			this.P.DoDMATransferWithSize(buffer, Size);

		}

		// Unsafe version - passes pointer to PCI routines
		public unsafe void DoDMATransferWithSize(void* buffer, Int32 Size)
		{

			this.P.DoDMATransferWithSize(buffer, Size);

		}

		public Byte[] ReadAll()
		{
			// Reads the live bridge registers 0..255, not the cached EEPROM copy.
			Byte[] res = new Byte[256];

			for (int ii = 0; ii < 256; ii++)
			{
				res[ii] = this.P.Get_byte(ii);
			}

			return res;
		}

		public string DumpRegs(Boolean block)
		{

			// Output is 16 bytes per line with "- " after the eighth and a three-digit hex offset
			// prefix, e.g. "010: " for offset 16.
			string res = "000: ";

			for (int ii = 0; ii < 256; ii++)
			{
				if (block)
				{
					// With block set, offsets 64..95 are printed as "**" and never read.
					if ((ii < 64) || (ii >= 96))
						res += this.P.Get_byte(ii).ToString("X2") + " ";
					else
						res += "** ";
				}
				else
					res += this.P.Get_byte(ii).ToString("X2") + " ";

				if (((ii + 1) % 8 == 0) && ((ii + 1) % 16 != 0))
					res += "- ";
				if (((ii + 1) % 16 == 0))
				{
					res += "\n";
					// No offset prefix follows the last line.
					if (ii < 255)
						res += (ii + 1).ToString("X3") + ": ";
				}
			}

			return res;
		}

		public string DumpRegs()
		{
			return this.DumpRegs(false);
		}

		public string DumpRegsFull(Boolean block)
		{

			string res = "000: ";
			int ii = 0;

			for (; ii < 16; ii++)
			{
				res += this.P.Get_byte(ii).ToString("X2") + " ";
				if (((ii + 1) % 8 == 0) && ((ii + 1) % 16 != 0))
					res += "- ";
				if (((ii + 1) % 16 == 0))
				{
					res += "\n";
				}
			}

			res += "---\n";

			// Writes 0..7 to register 16 and re-reads registers 16..31 after each write, giving
			// eight "010:" lines; register 16 is left at 7 afterwards.
			for (byte j=0; j<8; j++)
			{

				this.P.Set_byte(16, j);
				res += "010: ";

				for (ii=16; ii < 32; ii++)
				{
                    res += this.P.Get_byte(ii).ToString("X2") + " ";
					if (((ii + 1) % 8 == 0) && ((ii + 1) % 16 != 0))
						res += "- ";
					if (((ii + 1) % 16 == 0))
					{
						res += "\n";
					}
				}

			}

			res += "---\n";
			res += "020: ";
			ii = 32;
			for (; ii < 256; ii++)
			{

				// With block set, offsets 0x40..0x4F are masked here, a narrower range than in
				// DumpRegs.
				if ((block) && (ii >=0x40) && (ii < 0x50))
				{
					res += "** ";
				}
				else
				{
					res += this.P.Get_byte(ii).ToString("X2") + " ";
				}

				if (((ii + 1) % 8 == 0) && ((ii + 1) % 16 != 0))
					res += "- ";
				if (((ii + 1) % 16 == 0))
				{
					res += "\n";
					if (ii < 255)
						res += (ii + 1).ToString("X3") + ": ";
				}
			}

			return res;

		}

		public string DumpPciConfig()
		{
			string res = "000: ";
			Byte c;

			// Prints 21 dwords, each low byte first, four per line; the prefix is the byte offset,
			// e.g. "010: " after the fourth dword.
			for (int ii = 0; ii < 21; ii++)
			{
				c = (byte) (this.P.PciConfigRegs[ii] & 0xff);
				res += c.ToString("X2") + " ";
				c = (byte) ((this.P.PciConfigRegs[ii] & 0xff00) >> 8);
				res += c.ToString("X2") + " ";
				c = (byte) ((this.P.PciConfigRegs[ii] & 0xff0000) >> 16);
				res += c.ToString("X2") + " ";
				c = (byte) ((this.P.PciConfigRegs[ii] & 0xff000000) >> 24);
				res += c.ToString("X2") + " ";
				if (((ii + 1) % 2 == 0) && ((ii + 1) % 4 != 0))
					res += "- ";
				if (((ii + 1) % 4 == 0))
				{
					res += "\n";
					if (ii < 255)
						res += ((ii + 1) * 4).ToString("X3") + ": ";
				}
			}

			return res;

		}

		public Byte ReadByte(int address)
		{
			// Offsets outside 0..255 raise exBadAddress before the bridge is touched; the same
			// check guards each accessor below.
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			return this.P.Get_byte(address);
		}
		public UInt16 ReadWord(int address)
		{
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			return this.P.Get_ushort(address);
		}

		public UInt32 ReadDWord(int address)
		{
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			return this.P.Get_uint(address);
		}

		public void WriteByte(int address, Byte v)
		{
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			this.P.Set_byte(address, v);
		}

		public void WriteWord(int address, UInt16 v)
		{
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			this.P.Set_ushort(address, v);
		}
		public void WriteDWord(int address, UInt32 v)
		{
			if ((address < 0) || (address > 255)) throw new exBadAddress(address);
			this.P.Set_uint(address, v);
		}


		#endregion

	}

	/// <summary>
	/// Subclasses supply, per device ID, the configuration tag and the embedded resource name used
	/// to find the RBF image.
	/// </summary>
	public abstract class Base_FPGA : PCIBus
	{

		protected abstract string ConfigTagName(UInt16 DeviceID);
		protected abstract string RBFResourceName(UInt16 DeviceID);


		protected Base_FPGA(Int64 BoardNumber, bool InitPlx)
			: base(BoardNumber, InitPlx)
		{

		}

		/// <summary>
		/// Assembly that holds the embedded RBF resource; override it when the resource lives in
		/// another assembly.
		/// </summary>
		protected virtual System.Reflection.Assembly GetRBFAssembly
		{
			get
			{
				return Assembly.GetExecutingAssembly();
			}
		}
		

		protected virtual Byte[] GetRBFArray()
		{
			byte[] m;

#pragma warning disable 0219
			try
			{

				ReadConfig c = new ReadConfig();
				// An empty configuration value selects the embedded resource; otherwise the value
				// is a file name under RBFPath, which defaults to the current directory.
				string t = c[this.ConfigTagName(this.DeviceID)];
				if (t == "")
				{
					// Hardcoded Configuration
					Assembly a1 = this.GetRBFAssembly;
					// A resource name that is not found gives a null stream, so the read fails and
					// the catch below reports it.
					Stream m1 = a1.GetManifestResourceStream(this.RBFResourceName(this.DeviceID));
					m = new Byte[m1.Length];
					m1.Read(m, 0, (int) m1.Length);
					m1.Close();
				}
				else
				{
					string path = c["RBFPath"];
					if (path == "") path = "."; 
					FileInfo f = new FileInfo(Path.Combine(path, t));
					if (!f.Exists)
						throw new exRBFFile(f.FullName);
					FileStream fs = new FileStream(f.FullName, FileMode.Open, FileAccess.Read);
					try
					{
						m = new Byte[f.Length];
						fs.Read(m, 0, (int) f.Length);
					}
					finally
					{
						fs.Close();
					}

				}
				

			}
			catch (Exception e)
			{
				// Every failure, including exRBFFile for a missing file, is rethrown as a new
				// exRBFFile carrying the full exception text.
				throw new exRBFFile("Error Trying to Read RBF file. " + e.ToString());
			}
#pragma warning restore 0219
			return m;
		}

		public string PLXDumpRegs()
		{
			// Delegates to the bridge driver's own register dump.
			return this.P.PLXDumpRegs();
		}



	}

}
