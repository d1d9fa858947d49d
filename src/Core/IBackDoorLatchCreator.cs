using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core
{
    /// <summary>
    /// Creates latches that reach code instead of hardware ("back door" latches), so that diagnostics can read
    /// and set values of the software by latch name. A latch created again under a name replaces the earlier one.
    /// </summary>
    public interface IBackDoorLatchCreator
    {
        /// <summary>
        /// A latch holding a flag of the code.
        /// </summary>
        DataLatchBool CreateBackDoorDataLatchBool(string name, bool defaultValue);

        /// <summary>
        /// A latch holding a number of the code.
        /// </summary>
        DataLatchInt32 CreateBackDoorDataLatchInt32(string name, int defaultValue);

        /// <summary>
        /// A latch bound to a public property of the target, found by its name.
        /// </summary>
        Latch CreateBackDoorPropertyLatch(string name, string propertyName, object target, AccessType access);

        /// <summary>
        /// A latch whose reads and writes call the delegates with param; either may be null when the access does not need it.
        /// </summary>
        Latch CreateBackDoorLatch(string name, BackDoorReadDelegate read, BackDoorWriteDelegate write, int param = 0, AccessType access = AccessType.ReadWrite);
    }
}
