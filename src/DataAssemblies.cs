namespace Keysight.ObtPhysics
{
    /// <summary>
    /// Marks the assembly that carries the base box default cal data (Keysight.ObtPhysics.NG.DefaultDataB.*).
    /// </summary>
    public class PimDataBB0
    {
    }
}

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Marks the assembly that carries the remote heads' default cal data (Keysight.ObtPhysics.NG.DefaultData.*).
    /// </summary>
    public class PimDataRh
    {
    }
}
