using System;
using Agilent.PhysicsServices;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// A named field of bits of an address (a register of a device). Writes change the field in the address's
    /// shadow and write the register whole; reads of a readable latch read the device, reads of a write-only
    /// latch give the shadow. A locked latch ignores writes from the code (Write, LazyWrite, Value); Set, the
    /// diagnostic write, writes it all the same. Back-door latches derive from it and reach code instead.
    /// </summary>
    public class Latch : IPimLatchAccess
    {
        private readonly Address m_address;
        private readonly int m_bitPosition;
        private readonly ulong m_mask;
        /// <summary>
        /// When a lock group is shared by a device's latches, the read-modify-write of a shared
        /// register is not interleaved.
        /// </summary>
        private readonly object m_syncRoot;

        /// <summary>
        /// A latch of bits bitPosition .. bitPosition + width - 1 of the address; lockGroup serialises the
        /// accesses of all latches of a device (null: the latch's own).
        /// </summary>
        internal Latch(string name, Address address, int bitPosition, int width, AccessType access, object lockGroup)
            : this(name, width, access)
        {
            m_address = address;
            m_bitPosition = bitPosition;
            m_syncRoot = lockGroup ?? new object();
        }

        /// <summary>
        /// A latch that reaches no address (the back-door kinds).
        /// </summary>
        protected Latch(string name, int width, AccessType access)
        {
            Name = name;
            Width = width;
            Access = access;
            // Width 3 gives 0b111. Width 64 is handled apart because C# masks a ulong shift count
            // to 6 bits, so 1UL << 64 would be 1 and the mask 0.
            m_mask = width >= 64 ? ulong.MaxValue : (1UL << width) - 1;
            // Back-door latches serialise on themselves.
            m_syncRoot = this;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Number of bits of the field.
        /// </summary>
        public int Width { get; private set; }

        public AccessType Access { get; private set; }

        /// <summary>
        /// While set, writes from the code are ignored.
        /// </summary>
        public bool Lock { get; set; }

        /// <summary>
        /// The field's value: from the device when the latch is readable, else the value last written.
        /// Setting it is a write from the code.
        /// </summary>
        public ulong Value
        {
            get
            {
                lock (m_syncRoot)
                {
                    return ReadValue();
                }
            }
            // Setting Value is a non-lazy write from the code, so Lock applies.
            set { WriteFromCode(value, false); }
        }

        /// <summary>
        /// The diagnostic write: writes even a locked latch.
        /// </summary>
        public void Set(ulong value)
        {
            // Set checks writability but ignores Lock.
            CheckWritable();
            lock (m_syncRoot)
            {
                WriteValue(value & m_mask);
            }
        }

        public void Write(int value)
        {
            // The long cast sign-extends: -1 becomes all ones, then the mask keeps the width, so
            // width 4 gives 0xF.
            WriteFromCode((ulong)(long)value, false);
        }

        public void Write(uint value)
        {
            WriteFromCode(value, false);
        }

        /// <summary>
        /// Writes only when the value differs from the one last written.
        /// </summary>
        public void LazyWrite(int value)
        {
            WriteFromCode((ulong)(long)value, true);
        }

        /// <summary>
        /// Writes only when the value differs from the one last written.
        /// </summary>
        public void LazyWrite(uint value)
        {
            WriteFromCode(value, true);
        }

        public void Read(out byte value)
        {
            // The cast keeps only the low 8 bits of a wider field.
            value = (byte)Value;
        }

        public void Read(out int value)
        {
            value = (int)Value;
        }

        public void Read(out uint value)
        {
            value = (uint)Value;
        }

        /// <summary>
        /// A control function of the latch's address (deferral: RFHeadAddress.CTRL_DEFER_START, _END, _END_FORCE);
        /// -1 when there is none.
        /// </summary>
        public virtual int Ctrl(int function)
        {
            if (m_address == null)
            {
                return -1;
            }
            lock (m_syncRoot)
            {
                return m_address.Ctrl(function);
            }
        }

        /// <summary>
        /// The latch's line of the latch document.
        /// </summary>
        internal string GetDumpLine()
        {
            // Back-door latches are listed as "BD" with zero address fields.
            LatchInfoDocumentBuilder info = m_address != null ? m_address.GetDumpInfo()
                : new LatchInfoDocumentBuilder("BD", Access.ToString(), Width, 0, 0);
            return info.ToCsvLine(Name, m_bitPosition, Width);
        }

        /// <summary>
        /// The field's value as the device or the back door gives it.
        /// </summary>
        protected virtual ulong ReadValue()
        {
            // Write-only latches give the shadow, the bits last written.
            ulong register = (Access & AccessType.R) != 0 ? m_address.ReadRegister() : m_address.Shadow.u64;
            return (register >> m_bitPosition) & m_mask;
        }

        /// <summary>
        /// The value last written to the field.
        /// </summary>
        protected virtual ulong ShadowValue()
        {
            return (m_address.Shadow.u64 >> m_bitPosition) & m_mask;
        }

        /// <summary>
        /// Writes the field (value already within its width).
        /// </summary>
        protected virtual void WriteValue(ulong value)
        {
            // This clears the field in the shadow and keeps the other fields' last written bits,
            // because the register is written whole. With shadow 0xFF, bit 4, width 2 and value 1,
            // the result is 0xCF | 0x10 = 0xDF.
            ulong register = m_address.Shadow.u64 & ~(m_mask << m_bitPosition);
            m_address.WriteRegister(register | (value << m_bitPosition));
        }

        private void WriteFromCode(ulong value, bool lazy)
        {
            CheckWritable();
            // A locked latch drops the write silently, but only after the writability check, so a
            // read-only latch still throws.
            if (Lock)
            {
                return;
            }
            value &= m_mask;
            lock (m_syncRoot)
            {
                // The lazy check compares with the shadow, not the device, so a register the
                // device changed is not rewritten.
                if (lazy && ShadowValue() == value)
                {
                    return;
                }
                WriteValue(value);
            }
        }

        private void CheckWritable()
        {
            if ((Access & AccessType.W) == 0)
            {
                throw new InvalidOperationException("Latch " + Name + " is read-only");
            }
        }
    }
}
