namespace Keysight.ObtPhysics.NG.Core.IO.LatchAddress
{
    /// <summary>
    /// The value last written to an address, as the latches of the address see it.
    /// </summary>
    public class Shadow
    {
        /// <summary>
        /// The whole value.
        /// </summary>
        public ulong u64;

        /// <summary>
        /// The low 32 bits of the value.
        /// </summary>
        public uint u32
        {
            // Low 32 bits only: a u64 of 0x100000002 gives 2.
            get { return (uint)u64; }
        }
    }
}
