using RemoteHead;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.Measurements;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Temperature;

using RHCOM = Keysight.ObtPhysics.NG.E7760x.RHCOM;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    // We will create separate caches for LO1 and LO2 (the only heads that we cal with).
    internal struct BandSelection
    {
        internal int BandNumber;
        internal double StartFrequency_Hz;
        internal double MaxPassBand_Hz;
    }
}
