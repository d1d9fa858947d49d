namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// Reads the value of a back-door latch; param is the one given when the latch was created.
    /// </summary>
    public delegate ulong BackDoorReadDelegate(int param);

    /// <summary>
    /// Writes the value of a back-door latch; param is the one given when the latch was created.
    /// </summary>
    public delegate void BackDoorWriteDelegate(ulong value, int param);
}
