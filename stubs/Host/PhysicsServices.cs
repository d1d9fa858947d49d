// Stand-in for the physics server's framework: the service interfaces and types the server hands to a platform plug-in.
using System;

namespace Agilent.Physics
{
    /// <summary>
    /// Remote head RF ports of the source.
    /// </summary>
    public enum CRFSourceRFIO
    {
        RFIO_RH_1A, RFIO_RH_1T_RR_RK, RFIO_RH_2A, RFIO_RH_2T_RR_RK, RFIO_RH_3A, RFIO_RH_3T_RR_RK,
        RFIO_RH_4A, RFIO_RH_4T_RR_RK, RFIO_RH_5A, RFIO_RH_5T_RR_RK, RFIO_RH_6A, RFIO_RH_6T_RR_RK,
    }

    /// <summary>
    /// Remote head RF ports of the receiver.
    /// </summary>
    public enum SignalInput
    {
        RFIO_RH_1A, RFIO_RH_1T_RR_RK, RFIO_RH_2A, RFIO_RH_2T_RR_RK, RFIO_RH_3A, RFIO_RH_3T_RR_RK,
        RFIO_RH_4A, RFIO_RH_4T_RR_RK, RFIO_RH_5A, RFIO_RH_5T_RR_RK, RFIO_RH_6A, RFIO_RH_6T_RR_RK,
    }

    /// <summary>
    /// Kinds of USB devices the server lists.
    /// </summary>
    public enum USBDeviceType
    {
        RH,
    }
}

namespace Agilent.PhysicsServices
{
    /// <summary>
    /// Deployment kinds of a PIM.
    /// </summary>
    public enum HwDeploymentType
    {
    }

    /// <summary>
    /// A PIM object of the server.
    /// </summary>
    public class PimObject
    {
    }

    /// <summary>
    /// Diagnostic access to one latch.
    /// </summary>
    public interface IPimLatchAccess
    {
        bool Lock { get; set; }
        ulong Value { get; }
        void Set(ulong value);
    }

    /// <summary>
    /// Diagnostic access to the cal data.
    /// </summary>
    public interface IPimDiagCalDataAccess
    {
        bool GetCalFileValue(int fileN, int index, out double value);
        bool GetCalFileRangeValue(int fileN, int startindex, int endindex, out double[] value);
        bool SetCalFileValue(int fileN, int index, double value);
        bool SetCalFileRangeValue(int fileN, int startindex, int endindex, double[] value);
        void ReadCalFile(int fileN);
        void WriteCalFile(int fileN);
        void LoadDefaultCalData(int fileN, bool purge);
        void LoadImportCalData(int fileN);
    }
}
