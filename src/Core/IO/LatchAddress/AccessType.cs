using System;

namespace Keysight.ObtPhysics.NG.Core.IO.LatchAddress
{
    /// <summary>
    /// What the code may do with a latch or an address: read it, write it, or both.
    /// The long names are aliases of the short ones.
    /// </summary>
    [Flags]
    public enum AccessType
    {
        /// <summary>
        /// Bits, not a list: a latch may claim only bits its address's access has, and RW holds
        /// both.
        /// </summary>
        R = 1,
        W = 2,
        RW = R | W,
        Read = R,
        Write = W,
        WriteOnly = W,
        ReadWrite = RW,
    }
}
