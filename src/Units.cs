/*
 * Decimal scale factors for the giga and mega prefixes; for example, 2.4 * GIGA gives
 * 2400000000.0.
 */
namespace Keysight.ObtPhysics.NG
{
    /// <summary>
    /// Unit multipliers.
    /// </summary>
    public static class Units
    {
        public const double GIGA = 1000000000.0;
        public const double MEGA = 1000000.0;
    }
}
