using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// A back-door latch holding a flag of the code (1 = true); a locked one keeps its value against the code.
    /// </summary>
    public class DataLatchBool : Latch
    {
        private bool m_value;

        internal DataLatchBool(string name, bool defaultValue)
            : base(name, 1, AccessType.RW)
        {
            m_value = defaultValue;
        }

        /// <summary>
        /// Hides the ulong Value of Latch; through a Latch reference the number form is used. Any
        /// nonzero value reads as true.
        /// </summary>
        public new bool Value
        {
            get { return base.Value != 0; }
            // Writes go through the base Latch Value rather than straight to m_value.
            set { base.Value = value ? 1UL : 0UL; }
        }

        protected override ulong ReadValue()
        {
            return m_value ? 1UL : 0UL;
        }

        /// <summary>
        /// No separate shadow: the shadow is the current value.
        /// </summary>
        protected override ulong ShadowValue()
        {
            return ReadValue();
        }

        protected override void WriteValue(ulong value)
        {
            m_value = value != 0;
        }
    }

    /// <summary>
    /// A back-door latch holding a number of the code (its 32 bits); a locked one keeps its value against the code.
    /// </summary>
    public class DataLatchInt32 : Latch
    {
        private int m_value;

        internal DataLatchInt32(string name, int defaultValue)
            : base(name, 32, AccessType.RW)
        {
            m_value = defaultValue;
        }

        public new int Value
        {
            // Going through uint keeps the 32 bits, so −1 is held as 0xFFFFFFFF and read back as
            // −1.
            get { return (int)(uint)base.Value; }
            set { base.Value = (uint)value; }
        }

        protected override ulong ReadValue()
        {
            return (uint)m_value;
        }

        protected override ulong ShadowValue()
        {
            return ReadValue();
        }

        protected override void WriteValue(ulong value)
        {
            // Only the low 32 bits of the written value are kept.
            m_value = (int)(uint)value;
        }
    }
}
