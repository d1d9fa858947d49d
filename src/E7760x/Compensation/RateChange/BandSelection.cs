using RemoteHead;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.Measurements;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Temperature;

using RHCOM = Keysight.ObtPhysics.NG.E7760x.RHCOM;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    // One band of a band selection table: its number, start frequency and top of its pass band.
    internal struct BandSelection
    {
        /// <summary>
        /// Band numbers in the shown tables equal the entry's index and start at 0.
        /// </summary>
        internal int BandNumber;
        internal double StartFrequency_Hz;
        /// <summary>
        /// Upper pass-band edge. The tables keep it 1 Hz below the next band's start, for example
        /// 15 GHz - 1 against 15 GHz.
        /// </summary>
        internal double MaxPassBand_Hz;
    }
}
