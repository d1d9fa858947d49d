using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.E7760x.Alignments;

/// <summary>
/// This enumeration identifies the default table to operate on for a given cal type
/// </summary>
namespace Keysight.ObtPhysics.NG.E7760x
{
    public enum CalTableDefault
    {
        /// <summary>
        /// Negative values keep these operation selectors apart from any non-negative table number.
        /// </summary>
        All = -1,
        PurgeAlignments = -2,
        PurgeFactory = -3,
        PurgeAll = -4,
        Reload = -5,
        Import = -6,
    }
}
