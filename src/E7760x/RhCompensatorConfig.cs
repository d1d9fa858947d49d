/*
 * Carries the inputs for a compensation request as public fields. The base class holds head index,
 * port, frequency, level and IF offset, RhUcCompensatorConfig adds RMS, and RhDcCompensatorConfig
 * adds SEM segment data.
 */
using Agilent.SAPhysics.Interfaces13;
using Agilent.ObtPhysics.PimInterfaces;
using SaPhysics = Agilent.SAPhysics.Interfaces13;

namespace Keysight.ObtPhysics.NG.E7760x
{
    public class RhCompensatorConfig
    {
        public int headIndex;
        public int headPort;
        public double Frequency;
        public double Level;
        public double IfOffset;

        public RhCompensatorConfig(int headIndex, int headPort, double Frequency, double Level, double IfOffset)
        {
            this.headIndex = headIndex;
            this.headPort = headPort;
            this.Frequency = Frequency;
            this.Level = Level;
            this.IfOffset = IfOffset;
        }

    }

    public class RhUcCompensatorConfig : RhCompensatorConfig
    {
        public double RMS;
        /// <summary>
        /// RMS defaults to 1.0 when the caller omits it.
        /// </summary>
        public RhUcCompensatorConfig(int headIndex, int headPort, double Frequency, double Level, double IfOffset, double RMS = 1.0) :
            base(headIndex, headPort, Frequency, Level, IfOffset)
        {
            this.RMS = RMS;
        }

    }

    public class RhDcCompensatorConfig : RhCompensatorConfig
    {
        public bool SEM_isSegment;
        public int SEM_SegmentIndex;
        public double SEM_centerFreq;
        /// <summary>
        /// CenterFrequency is stored in the base Frequency field, while SEM_centerFreq is kept in
        /// its own field.
        /// </summary>
        public RhDcCompensatorConfig(int headIndex, int headPort, double CenterFrequency, double Level, double IfOffset,
            bool SEM_isSegment, int SEM_SegmentIndex, double SEM_centerFreq) : 
            base(headIndex, headPort, CenterFrequency, Level, IfOffset)
        {
            this.SEM_isSegment = SEM_isSegment;
            this.SEM_SegmentIndex = SEM_SegmentIndex;
            this.SEM_centerFreq = SEM_centerFreq;
        }
    }
}
