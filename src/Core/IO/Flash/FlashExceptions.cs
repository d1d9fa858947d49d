using System;

namespace Keysight.ObtPhysics.NG.Core.IO.Flash
{
    /// <summary>
    /// The flash itself failed (its erase, program or read error, or a verify that found other data).
    /// </summary>
    public class FlashException : Exception
    {
        /// <summary>
        /// FlashLib retries only on this and on ProtocolException; any other exception ends its
        /// operation at once.
        /// </summary>
        public FlashException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The exchange with the device that holds the flash failed.
    /// </summary>
    public class ProtocolException : Exception
    {
        /// <summary>
        /// RFHeadFlash throws it for any nonzero session result outside 0x20..0x26.
        /// </summary>
        public ProtocolException(string message)
            : base(message)
        {
        }
    }
}
