namespace Keysight.ObtPhysics.NG.Core.IO.LatchAddress
{
    /// <summary>
    /// A register of a device. Its latches are fields of its bits; the value last written is kept in its
    /// shadow, so that a latch can change its own bits and write the register whole.
    /// Derived types reach the device (vread/vwrite in the width Size gives).
    /// </summary>
    public abstract class Address
    {
        /// <summary>
        /// Null until Access is set, so the type's DefaultAccess applies until then.
        /// </summary>
        private AccessType? m_access;
        private readonly Shadow m_shadow = new Shadow();

        /// <summary>
        /// Width of the register in bits (8, 16, 32 or 64).
        /// </summary>
        public int Size { get; set; } = 32;

        /// <summary>
        /// What the code may do with the register; DefaultAccess until set.
        /// </summary>
        public AccessType Access
        {
            get { return m_access ?? DefaultAccess; }
            set { m_access = value; }
        }

        /// <summary>
        /// The value last written.
        /// </summary>
        public Shadow Shadow
        {
            get { return m_shadow; }
        }

        /// <summary>
        /// Whether the register is reached at its alternate address.
        /// </summary>
        public abstract bool UseAlternateAddress { get; set; }

        /// <summary>
        /// The access of an address whose definition gives none.
        /// </summary>
        public abstract AccessType DefaultAccess { get; }

        protected abstract void vread(out byte rtrn);
        protected abstract void vread(out ushort rtrn);
        protected abstract void vread(out uint rtrn);
        protected abstract void vread(out ulong rtrn);
        protected abstract void vwrite(byte value);
        protected abstract void vwrite(ushort value);
        protected abstract void vwrite(uint value);
        protected abstract void vwrite(ulong value);

        /// <summary>
        /// A control function of the address (deferral, for addresses that defer).
        /// </summary>
        public abstract int Ctrl(int function);

        /// <summary>
        /// The address's line of the latch document.
        /// </summary>
        public abstract LatchInfoDocumentBuilder GetDumpInfo();

        /// <summary>
        /// Reads the register from the device, in its width.
        /// </summary>
        internal ulong ReadRegister()
        {
            // The smallest width that holds Size is used: a Size of 12 reads 16 bits, and any Size
            // above 32 reads 64.
            if (Size <= 8)
            {
                vread(out byte value);
                return value;
            }
            if (Size <= 16)
            {
                vread(out ushort value);
                return value;
            }
            if (Size <= 32)
            {
                vread(out uint value);
                return value;
            }
            vread(out ulong wide);
            return wide;
        }

        /// <summary>
        /// Keeps the value in the shadow and writes it to the device, in the register's width.
        /// </summary>
        internal void WriteRegister(ulong value)
        {
            // The shadow is set before the device write, so it holds the whole value even when the
            // write is deferred or throws. The device gets only the low Size-wide bits, e.g.
            // 0x1234 to an 8-bit register writes 0x34.
            m_shadow.u64 = value;
            if (Size <= 8)
            {
                vwrite((byte)value);
            }
            else if (Size <= 16)
            {
                vwrite((ushort)value);
            }
            else if (Size <= 32)
            {
                vwrite((uint)value);
            }
            else
            {
                vwrite(value);
            }
        }
    }
}
