// Stand-in for the remote head hardware (a device): the enums of its driver interface and its modem control.
namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// The flashes of a head: the processor's application, the FPGA image, the calibration data.
    /// </summary>
    public enum RH_Flash
    {
        APP = 0,
        FPGA = 1,
        CAL = 2,
    }

    /// <summary>
    /// How a head restarts: its application, or its boot loader (to reprogram the application).
    /// </summary>
    public enum RH_Boot
    {
        DEFAULT = 0,
        FORCE_BOOTLOADER = 1,
    }

    /// <summary>
    /// The nodes of a head's analog test bus, numbered 0 to 127 (the controllers cast their node numbers).
    /// </summary>
    public enum RH_Abus
    {
    }

    /// <summary>
    /// The modem link to a head.
    /// </summary>
    public class RhControl
    {
        /// <summary>
        /// A modem debug value of the head: index 0 is the received signal strength (the head's
        /// DIAG_MODEM_RSSI register); -1 for an index the modem has not, or when the head does not answer.
        /// </summary>
        public int ReadModemDebugData(RHSession session, int index)
        {
            uint value;
            if (index != 0 || session.ReadLatch(RHSession.REG_MODEM_RSSI, 4, out value) != 0)
            {
                return -1;
            }
            return (int)value;
        }
    }
}
