namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// One device instance for which IOManager.BuildMultiLatchesFromFile creates the latches of a latch map.
    /// Only these five fields: callers assign them one by one.
    /// </summary>
    public struct MultiDeviceParserInfo
    {
        /// <summary>
        /// Instance number, appended to every latch name of the map as "_id".
        /// </summary>
        public int id;

        /// <summary>
        /// Base of the device's register space (documentation; addresses that reach their device through
        /// the session, as RFHeadAddress, carry their own).
        /// </summary>
        public uint offset;

        /// <summary>
        /// Whether the base advances from instance to instance (not for devices reached through a session).
        /// </summary>
        public bool offsetIncrement;

        /// <summary>
        /// The device session given to each address's constructor.
        /// </summary>
        public object ioSession;

        /// <summary>
        /// Lock object shared by all latches of the device (null: each latch its own).
        /// </summary>
        public object latchLockGroup;
    }
}
