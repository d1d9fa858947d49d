/*
 * Groups four double compensator results, three attenuations in dB and one power value, each field
 * starting as its own new instance so none is null.
 */
namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Compensated LO amplitude settings.
    /// </summary>
    public class LOAmplitudeSettings
    {
        public CompensatorResult<double> MainAttendB = new CompensatorResult<double>();
        public CompensatorResult<double> Out1AttendB = new CompensatorResult<double>();
        public CompensatorResult<double> Out2AttendB = new CompensatorResult<double>();
        public CompensatorResult<double> Power = new CompensatorResult<double>();
    }
}
