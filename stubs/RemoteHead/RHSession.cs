// Stand-in for the remote head hardware (a device): the session to a simulated head. Its latch registers are
// kept in memory (a read returns what was written; the version registers give the head's FPGA and firmware
// versions, the temperature registers a room temperature, the trigger detectors the simulated trigger inputs
// against the head's trigger DACs), its APP, FPGA and CAL flashes too (erased = 0xFF,
// programming clears bits), with the bounds and alignment errors of the real ones. A head is found only for
// simulation: the setting E7760X_SIM_HEAD ("hwId.hwRev", default 233.1) names it. A head stays connected to its
// instrument (the configuration folder E7760X_CONFIG_DIR): opening it again finds the same head, flashes and all.
using System;
using System.Collections.Generic;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// The session to one remote head. Calls return 0 or an error code.
    /// </summary>
    public class RHSession
    {
        // Error codes
        public const int ERR_NOT_CONNECTED = 0x01;  // rebooted, not yet reconnected (GetStatus with reconnect)
        public const int ERR_ARGUMENT = 0x02;       // buffer, node or value out of range
        public const int ERR_REGISTER = 0x10;       // register offset outside the register space or not 4-aligned
        public const int ERR_REGISTER_SIZE = 0x11;  // access size not 1, 2 or 4 bytes
        public const int FLASH_ERR_RANGE = 0x20;    // beyond the end of the flash
        public const int FLASH_ERR_ALIGN = 0x21;    // erase not on a sector, write not on a page
        public const int FLASH_ERR_LENGTH = 0x22;   // empty transfer, or longer than a transfer may be
        public const int FLASH_ERR_DEVICE = 0x23;   // no such flash

        // Registers the head answers itself (offsets in its register space)
        public const uint REG_FPGA_VER = 0x000;
        public const uint REG_FW_VER = 0x004;
        public const uint REG_TEMP_MCU = 0x008;
        public const uint REG_TEMP_TX = 0x00C;
        public const uint REG_TEMP_RX = 0x010;
        public const uint REG_MODEM_RSSI = 0x014;
        public const uint REG_TRIG_DET = 0x030;         // bit 0: ASK input seen above its DAC, bit 1: seen below
        public const uint REG_STATUS_ALL_233 = 0x10C;   // M1740A: holds the FSK1 and FSK2 detectors
        public const uint REGISTER_SPACE = 0x1000;

        /// <summary>
        /// Temperature the head's sensors read, in 0.1 degC.
        /// </summary>
        public const uint ROOM_TEMPERATURE = 250;

        /// <summary>
        /// Last node of the analog test bus: nodes 0..127.
        /// </summary>
        public const uint ABUS_LAST_NODE = 127;

        /// <summary>
        /// The simulated trigger inputs idle at mid-scale with a noise band of 0x80 codes: a DAC at or below
        /// TRIGGER_NOISE_LOW sees the input always above it, one at or above TRIGGER_NOISE_HIGH always below it.
        /// </summary>
        private const ushort TRIGGER_NOISE_LOW = 0x8000 - 0x40;
        private const ushort TRIGGER_NOISE_HIGH = 0x8000 + 0x40;

        // M1740A STATUS_ALL: FSK1 and FSK2 switched (toggled) bits, and their current levels
        private static readonly uint[] FSK_SWITCHED = { 0x300, 0xC0 };
        private static readonly uint[] FSK_LEVEL = { 0x08000000, 0x04000000 };

        private const uint TRANSFER_PAGES = 4;

        private static readonly Dictionary<string, RHSession> m_opened = new Dictionary<string, RHSession>();

        private readonly Dictionary<uint, uint> m_registers = new Dictionary<uint, uint>();
        private readonly SimulatedFlash[] m_flashes;
        private readonly uint m_fpgaVersion;
        private readonly uint m_firmwareVersion;
        private bool m_connected = true;

        public uint hwId;
        public uint hwRev;
        public uint protoVersion = 3;

        /// <summary>
        /// A session to a simulated head of that hardware ID and revision.
        /// </summary>
        public RHSession(uint hwId, uint hwRev)
        {
            this.hwId = hwId;
            this.hwRev = hwRev;
            RhControl = new RhControl();
            switch (hwId)
            {
                case 187: m_fpgaVersion = 0x01870200; m_firmwareVersion = 0x12870201; break;
                case 205: m_fpgaVersion = 0x02050100; m_firmwareVersion = 0x12050101; break;
                case 213: m_fpgaVersion = 0x02130100; m_firmwareVersion = 0x12130101; break;
                case 233: m_fpgaVersion = 0x02330300; m_firmwareVersion = 0x12330301; break;
            }
            bool older = hwId == 187 || hwId == 205;
            SimulatedFlash fpga;
            if (hwId == 213)
            {
                fpga = new SimulatedFlash(6, 0x4000000, 0x40000, 512);
            }
            else
            {
                fpga = new SimulatedFlash(older ? 3u : 7u, 0x1000000, 0x10000, 256);
            }
            m_flashes = new[]
            {
                new SimulatedFlash(older ? 2u : 5u, 0x2000000, 0x1000, 256),
                fpga,
                new SimulatedFlash(5, 0x2000000, 0x10000, 256),
            };
        }

        public RhControl RhControl { get; private set; }

        /// <summary>
        /// Opens the head the setting E7760X_SIM_HEAD names when asked for simulation (the head already opened for
        /// this configuration folder when there is one); without simulation no head is found.
        /// </summary>
        public static bool FindAndOpen(List<string> errList, bool isIOSimulation, out RHSession session)
        {
            session = null;
            if (!isIOSimulation)
            {
                return false;
            }
            string setting = Environment.GetEnvironmentVariable("E7760X_SIM_HEAD");
            if (string.IsNullOrEmpty(setting))
            {
                setting = "233.1";
            }
            string[] parts = setting.Split('.');
            uint id, rev;
            if (parts.Length != 2 || !uint.TryParse(parts[0], out id) || !uint.TryParse(parts[1], out rev))
            {
                errList.Add("E7760X_SIM_HEAD must be hwId.hwRev, not " + setting);
                return false;
            }
            string key = Environment.GetEnvironmentVariable("E7760X_CONFIG_DIR") + "|" + setting;
            lock (m_opened)
            {
                if (!m_opened.TryGetValue(key, out session))
                {
                    session = new RHSession(id, rev);
                    m_opened.Add(key, session);
                }
            }
            return true;
        }

        /// <summary>
        /// versions[0] the FPGA version, [1] the firmware version, [2] and [3] 0, [4] hwId &lt;&lt; 16 | hwRev.
        /// After a reboot the head answers again only when asked to reconnect.
        /// </summary>
        public int GetStatus(uint[] versions, bool reconnect)
        {
            lock (this)
            {
                if (!m_connected && !reconnect)
                {
                    return ERR_NOT_CONNECTED;
                }
                if (versions == null || versions.Length < 5)
                {
                    return ERR_ARGUMENT;
                }
                m_connected = true;
                versions[0] = m_fpgaVersion;
                versions[1] = m_firmwareVersion;
                versions[2] = 0;
                versions[3] = 0;
                versions[4] = hwId << 16 | hwRev;
                return 0;
            }
        }

        /// <summary>
        /// Restarts the head; it answers again after GetStatus with reconnect.
        /// </summary>
        public int Reboot(RH_Boot mode)
        {
            lock (this)
            {
                m_connected = false;
                return 0;
            }
        }

        /// <summary>
        /// Reads size bytes (1, 2 or 4) of the register at offset.
        /// </summary>
        public int ReadLatch(uint offset, uint size, out uint value)
        {
            value = 0;
            lock (this)
            {
                int status = CheckRegister(offset, size);
                if (status != 0)
                {
                    return status;
                }
                switch (offset)
                {
                    case REG_FPGA_VER: value = m_fpgaVersion; break;
                    case REG_FW_VER: value = m_firmwareVersion; break;
                    case REG_TEMP_MCU:
                    case REG_TEMP_TX:
                    case REG_TEMP_RX: value = ROOM_TEMPERATURE; break;
                    case REG_TRIG_DET: value = TriggerSeen(AskDacRegister()); break;
                    default: m_registers.TryGetValue(offset, out value); break;
                }
                if (offset == REG_STATUS_ALL_233 && hwId == 233)
                {
                    for (int fsk = 0; fsk < 2; fsk++)
                    {
                        uint seen = TriggerSeen(0x140 + 4 * (uint)fsk);    // TRIG_DAC_VAL_C, TRIG_DAC_VAL_D
                        value &= ~(FSK_SWITCHED[fsk] | FSK_LEVEL[fsk]);
                        value |= (seen == 3 ? FSK_SWITCHED[fsk] : 0) | (seen == 1 ? FSK_LEVEL[fsk] : 0);
                    }
                }
                value &= SizeMask(size);
                return 0;
            }
        }

        /// <summary>
        /// Writes size bytes (1, 2 or 4) of the register at offset; the registers the head answers itself ignore writes.
        /// </summary>
        public int WriteLatch(uint offset, uint size, uint value)
        {
            lock (this)
            {
                int status = CheckRegister(offset, size);
                if (status == 0)
                {
                    m_registers[offset] = value & SizeMask(size);
                }
                return status;
            }
        }

        /// <summary>
        /// The flash's type (as the driver numbers them), size, erase sector size and program page size.
        /// </summary>
        public int GetFlashConfig(RH_Flash flashId, out uint flashType, out uint flashSize, out uint sectorSize, out uint pageSize)
        {
            flashType = flashSize = sectorSize = pageSize = 0;
            lock (this)
            {
                SimulatedFlash flash;
                int status = GetFlash(flashId, out flash);
                if (status == 0)
                {
                    flashType = flash.Type;
                    flashSize = flash.Size;
                    sectorSize = flash.SectorSize;
                    pageSize = flash.PageSize;
                }
                return status;
            }
        }

        /// <summary>
        /// Erases the sectors covering size bytes from address, which must start a sector.
        /// </summary>
        public int EraseFlash(RH_Flash flashId, uint address, uint size)
        {
            lock (this)
            {
                SimulatedFlash flash;
                int status = GetFlash(flashId, out flash);
                if (status == 0)
                {
                    status = flash.Erase(address, size);
                }
                return status;
            }
        }

        /// <summary>
        /// Programs size bytes of data from startIndex at address, which must start a page; at most four pages a transfer.
        /// </summary>
        public int WriteFlash(RH_Flash flashId, uint address, uint size, byte[] data, uint startIndex)
        {
            lock (this)
            {
                SimulatedFlash flash;
                int status = GetFlash(flashId, out flash);
                if (status == 0)
                {
                    status = CheckTransfer(flash, address, size, data, startIndex);
                }
                if (status == 0)
                {
                    status = flash.Write(address, size, data, startIndex);
                }
                return status;
            }
        }

        /// <summary>
        /// Reads size bytes at address into data from startIndex; at most four pages a transfer.
        /// </summary>
        public int ReadFlash(RH_Flash flashId, uint address, uint size, byte[] data, uint startIndex)
        {
            lock (this)
            {
                SimulatedFlash flash;
                int status = GetFlash(flashId, out flash);
                if (status == 0)
                {
                    status = CheckTransfer(flash, address, size, data, startIndex);
                }
                if (status == 0)
                {
                    flash.Read(address, size, data, startIndex);
                }
                return status;
            }
        }

        /// <summary>
        /// The voltage of an analog test-bus node in mV; the simulated head has nothing connected to its nodes (0 mV).
        /// </summary>
        public int ReadAbus(RH_Abus node, out uint value)
        {
            value = 0;
            lock (this)
            {
                if (!m_connected)
                {
                    return ERR_NOT_CONNECTED;
                }
                return (uint)node > ABUS_LAST_NODE ? ERR_ARGUMENT : 0;
            }
        }

        /// <summary>
        /// Sweeps the trigger DAC of dacType (the plug-in's RhTrigDacType), waiting delay ms per step, and gives the
        /// edges of the band where the trigger comparator toggles on noise. The simulated trigger inputs idle at
        /// mid-scale with a noise band of 0x80 codes.
        /// </summary>
        public int AlignDac(Enum dacType, int delay, out ushort lowDac, out ushort highDac)
        {
            lowDac = highDac = 0;
            lock (this)
            {
                if (!m_connected)
                {
                    return ERR_NOT_CONNECTED;
                }
                if (dacType == null || delay < 0)
                {
                    return ERR_ARGUMENT;
                }
                lowDac = TRIGGER_NOISE_LOW;
                highDac = TRIGGER_NOISE_HIGH;
                return 0;
            }
        }

        /// <summary>
        /// The register of the ASK trigger DAC in the head's latch map (TRIG_DAC_VAL_A, TRIG_DAC_NORM on older heads).
        /// </summary>
        private uint AskDacRegister()
        {
            return hwId == 233 ? 0x138u : hwId == 213 ? 0x118u : 0x11Cu;
        }

        /// <summary>
        /// What a trigger detector has seen of its input against the DAC of that register: 1 above, 2 below, 3 both.
        /// </summary>
        private uint TriggerSeen(uint dacRegister)
        {
            uint dac;
            m_registers.TryGetValue(dacRegister, out dac);
            dac &= 0xFFFF;
            return dac <= TRIGGER_NOISE_LOW ? 1u : dac >= TRIGGER_NOISE_HIGH ? 2u : 3u;
        }

        private int CheckRegister(uint offset, uint size)
        {
            if (!m_connected)
            {
                return ERR_NOT_CONNECTED;
            }
            if (offset >= REGISTER_SPACE || offset % 4 != 0)
            {
                return ERR_REGISTER;
            }
            return size == 1 || size == 2 || size == 4 ? 0 : ERR_REGISTER_SIZE;
        }

        private static uint SizeMask(uint size)
        {
            return size == 4 ? 0xFFFFFFFF : (1u << (int)(size * 8)) - 1;
        }

        private int GetFlash(RH_Flash flashId, out SimulatedFlash flash)
        {
            flash = null;
            if (!m_connected)
            {
                return ERR_NOT_CONNECTED;
            }
            if ((int)flashId < 0 || (int)flashId >= m_flashes.Length)
            {
                return FLASH_ERR_DEVICE;
            }
            flash = m_flashes[(int)flashId];
            return 0;
        }

        private static int CheckTransfer(SimulatedFlash flash, uint address, uint size, byte[] data, uint startIndex)
        {
            if (size == 0 || size > TRANSFER_PAGES * flash.PageSize)
            {
                return FLASH_ERR_LENGTH;
            }
            if ((ulong)address + size > flash.Size)
            {
                return FLASH_ERR_RANGE;
            }
            if (data == null || (ulong)startIndex + size > (ulong)data.Length)
            {
                return ERR_ARGUMENT;
            }
            return 0;
        }

        /// <summary>
        /// A NOR flash in memory, sector by sector (a sector never written reads erased).
        /// </summary>
        private class SimulatedFlash
        {
            private readonly Dictionary<uint, byte[]> m_sectors = new Dictionary<uint, byte[]>();

            public SimulatedFlash(uint type, uint size, uint sectorSize, uint pageSize)
            {
                Type = type;
                Size = size;
                SectorSize = sectorSize;
                PageSize = pageSize;
            }

            public uint Type { get; private set; }
            public uint Size { get; private set; }
            public uint SectorSize { get; private set; }
            public uint PageSize { get; private set; }

            public int Erase(uint address, uint size)
            {
                if (size == 0)
                {
                    return FLASH_ERR_LENGTH;
                }
                if ((ulong)address + size > Size)
                {
                    return FLASH_ERR_RANGE;
                }
                if (address % SectorSize != 0)
                {
                    return FLASH_ERR_ALIGN;
                }
                for (uint sector = address / SectorSize; (ulong)sector * SectorSize < (ulong)address + size; sector++)
                {
                    m_sectors.Remove(sector);
                }
                return 0;
            }

            public int Write(uint address, uint size, byte[] data, uint startIndex)
            {
                if (address % PageSize != 0)
                {
                    return FLASH_ERR_ALIGN;
                }
                for (uint i = 0; i < size; i++)
                {
                    uint at = address + i;
                    byte[] sector;
                    if (!m_sectors.TryGetValue(at / SectorSize, out sector))
                    {
                        sector = new byte[SectorSize];
                        Array.Fill(sector, (byte)0xFF);
                        m_sectors[at / SectorSize] = sector;
                    }
                    sector[at % SectorSize] &= data[startIndex + i];
                }
                return 0;
            }

            public void Read(uint address, uint size, byte[] data, uint startIndex)
            {
                for (uint i = 0; i < size; i++)
                {
                    uint at = address + i;
                    byte[] sector;
                    data[startIndex + i] = m_sectors.TryGetValue(at / SectorSize, out sector) ? sector[at % SectorSize] : (byte)0xFF;
                }
            }
        }
    }
}
