/*
 * Exposes a single field within a shared register area as a uint that can be read and written.
 * TRegister keeps an address, an access width, a mask and a shift, and goes through ISizedRegister
 * for each access. Get reads the whole register, masks it and shifts the field down. Set checks
 * the value against the field width, then either writes the register directly or does read,
 * modify, write for the RBW sizes. An optional AutoResetEvent serializes these accesses, with a
 * two-second wait. The subclasses fix the width and the mask.
 */
using System;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
    //////////////////////////////
    public class exRegister : exHardware
    {
        public exRegister() : base("General Register Exception") { }
        public exRegister(string s) : base(s) { }
    }

    [Serializable]
    public class TRegister : IRegister
    {

        /// <summary>
        /// Offset passed to the ISizedRegister accessors.
        /// </summary>
        private int Address;  // in the shared area where it lives.
        private ISizedRegister SR;      // Object that defines the shared area/register
        /// <summary>
        /// Chooses the access width and, for the RBW kinds, whether Set keeps the bits outside
        /// Mask.
        /// </summary>
        private eREG_SIZE Size;
        private uint Value;
        /// <summary>
        /// Mask is in register position. Shift moves the field down to bit 0 on reads and back up
        /// on RBW writes.
        /// </summary>
        private uint Mask;
        private int Shift;
        /// <summary>
        /// When null, Get and Set do no locking.
        /// </summary>
        private AutoResetEvent waitMutex;
        //-----------------------------------------------------
        public TRegister(ISizedRegister sr, int a, eREG_SIZE s, uint M, int S)
            : this(null, sr, a, s, M, S)
        {
        }

        //-----------------------------------------------------
        public TRegister(AutoResetEvent Mutex, ISizedRegister sr, int a, eREG_SIZE s, uint M, int S)
        {
            waitMutex = Mutex;
            SR = sr;
            Address = a;
            Size = s;
            Mask = M;
            Shift = S;
            Value = 0;
        }


        //-----------------------------------------------------
        public uint Get()
        {
            // WaitOne takes the event, and Set later releases it to the next waiter. The wait
            // times out after 2000 ms and then throws.
            if (waitMutex != null)
            {
                if (!waitMutex.WaitOne(2000, false))
                    throw new System.ApplicationException(string.Format(
                        "Timeout waiting for Mutex in TRegister.Get, Addr={0:X}", Address));
            }

            // RBW sizes read the same way as plain ones. An unknown size gives 0.
            switch (Size)
            {
                case eREG_SIZE.BYTE:
                case eREG_SIZE.RBW_BYTE:
                    Value = SR.Get_byte(Address);
                    break;
                case eREG_SIZE.WORD:
                case eREG_SIZE.RBW_WORD:
                    Value = SR.Get_ushort(Address);
                    break;
                case eREG_SIZE.LONG:
                case eREG_SIZE.RBW_LONG:
                    Value = SR.Get_uint(Address);
                    break;
                default:
                    Value = 0;
                    break;
            }
            // For example, with raw 0xA5, Mask 0xF0 and Shift 4, 0xA5 masked is 0xA0, and shifted
            // down it is 0x0A.
            Value &= Mask;
            Value >>= Shift;

            if (waitMutex != null)
            {
                waitMutex.Set();
            }
            return Value;
        }

        //-----------------------------------------------------
        public void Set(uint V)
        {
            if (waitMutex != null)
            {
                if (!waitMutex.WaitOne(2000, false))
                throw new System.ApplicationException(string.Format(
                    "Timeout waiting for Mutex in TRegister.Set, Addr={0:X}", Address));
            }

            Value = V;
            // The value must fit in the unshifted field. With Mask 0xF0 and Shift 4 the allowed
            // bits are 0x0F, so 0x12 throws and 0x03 passes.
            if ((V & ~(Mask >> Shift)) != 0)
            {
                // The event is released before throwing so that other callers don't wait until the
                // timeout.
                if (waitMutex != null)
                    waitMutex.Set();
                throw new exRegister("Attempt to set a TRegister to a value outside it's size range.");
            }

            // The plain sizes write V unshifted over the whole register. The RBW sizes keep the
            // bits outside Mask. A size not listed writes nothing.
            switch (Size)
            {
                case eREG_SIZE.BYTE:
                    SR.Set_byte(Address, (byte)(V & 0xFF));
                    break;
                case eREG_SIZE.RBW_BYTE:
                    // For example, with current 0xA5, Mask 0xF0, Shift 4 and V 3, the byte is
                    // cleared to 0x05 and OR'd with 0x30, giving 0x35.
                    byte bn = SR.Get_byte(Address);
                    bn &= ((byte)~Mask);
                    bn |= (byte)((V << Shift) & Mask);
                    SR.Set_byte(Address, bn);
                    break;
                case eREG_SIZE.WORD:
                    SR.Set_ushort(Address, (ushort)(V & 0xFFFF));
                    break;
                case eREG_SIZE.RBW_WORD:
                    ushort wn = SR.Get_ushort(Address);
                    wn &= ((ushort)~Mask);
                    wn |= (ushort)((V << Shift) & Mask);
                    SR.Set_ushort(Address, wn);
                    break;
                case eREG_SIZE.LONG:
                    SR.Set_uint(Address, V);
                    break;
                case eREG_SIZE.RBW_LONG:
                    uint ln = SR.Get_uint(Address);
                    ln &= ~Mask;
                    ln |= (V << Shift) & Mask;
                    SR.Set_uint(Address, ln);
                    break;
            }

            if (waitMutex != null)
            {
                waitMutex.Set();
            }
        }
    }



    /////////////////////////////////
    [Serializable]
    public class TRegByte : TRegister
    {
        /// <summary>
        /// Whole byte, Shift 0, so Set writes it directly.
        /// </summary>
        public TRegByte(ISizedRegister sr, int a)
            : this(null, sr, a)
        {
        }

        public TRegByte(AutoResetEvent Mutex, ISizedRegister sr, int a)
            : base(Mutex, sr, a, eREG_SIZE.BYTE, 0x00FF, 0)
        {
        }


    }

    [Serializable]
    public class TRegWord : TRegister
    {
        public TRegWord(ISizedRegister sr, int a)
            : this(null, sr, a)
        {
        }

        /// <summary>
        /// Whole 16-bit word, written directly.
        /// </summary>
        public TRegWord(AutoResetEvent Mutex, ISizedRegister sr, int a)
            : base(Mutex, sr, a, eREG_SIZE.WORD, 0x0000FFFF, 0)
        {
        }

    }

    [Serializable]
    public class TRegLong : TRegister
    {
        //-----------------------------------------------------
        public TRegLong(ISizedRegister sr, int a)
            : this(null, sr, a)
        {
        }

        //-----------------------------------------------------
        public TRegLong(AutoResetEvent Mutex, ISizedRegister sr, int a)
            : base(Mutex, sr, a, eREG_SIZE.LONG, 0xFFFFFFFF, 0)
        {

        }
    }

    [Serializable]
    public class TReg3Byte : TRegister
    {
        //-----------------------------------------------------
        public TReg3Byte(ISizedRegister sr, int a)
            : this(null, sr, a)
        {
        }

        //-----------------------------------------------------
        public TReg3Byte(AutoResetEvent Mutex, ISizedRegister sr, int a)
            : base(Mutex, sr, a, eREG_SIZE.RBW_LONG, 0x00FFFFFF, 0)
        {
        }
    }
}
