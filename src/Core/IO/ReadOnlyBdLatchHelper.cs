namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// Holds the value of a back-door latch that stands in for a latch a map does not define
    /// (HwController.GetOptionalLatch binds it by its property Value32).
    /// </summary>
    public class ReadOnlyBdLatchHelper
    {
        public ReadOnlyBdLatchHelper(ulong value)
        {
            // Keeps the low 32 bits only: 0x100000005 gives 5.
            Value32 = (uint)value;
        }

        public uint Value32 { get; set; }
    }
}
