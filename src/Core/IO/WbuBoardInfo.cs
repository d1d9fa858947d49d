using System;
using System.Diagnostics;
using System.Text;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.IO.Flash;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// The board header an assembly keeps in its flash: hardware revision (hardware ID &lt;&lt; 5 | revision),
    /// part and serial number, material and "of" revision, name and option flags. The current fields are what
    /// the flash holds; the pending fields are what BoardWrite writes (after a read, the current ones).
    /// Layout at the header's address, 128 bytes little-endian: "WBUH", format 1 (ushort), hardware revision,
    /// option flags (ushort each), of-revision (byte), 0, part number (24 bytes), serial number (24),
    /// material revision (16), name (48) (ASCII, zero-padded), CRC-32 of the bytes before it.
    /// An erased flash (0xFF) holds no valid header.
    /// </summary>
    public class WbuBoardInfo
    {
        private const int HEADER_SIZE = 128;
        private const ushort FORMAT = 1;
        private const uint RETRIES = 2;
        private static readonly byte[] m_magic = Encoding.ASCII.GetBytes("WBUH");

        // Text fields: offset, length
        private const int PART_NUMBER = 12, PART_NUMBER_LENGTH = 24;
        private const int SERIAL_NUMBER = 36, SERIAL_NUMBER_LENGTH = 24;
        private const int MATERIAL_REVISION = 60, MATERIAL_REVISION_LENGTH = 16;
        private const int NAME = 76, NAME_LENGTH = 48;
        private const int CRC = 124;

        private readonly IBlockFlash m_flash;
        private readonly uint m_address;

        /// <summary>
        /// The header at address of the flash, read at once.
        /// </summary>
        public WbuBoardInfo(IBlockFlash flash, uint address)
        {
            m_flash = flash;
            m_address = address;
            // A FlashException is traced and leaves HeaderValid false; other exceptions escape the
            // constructor.
            ReadHeader();
        }

        public bool HeaderValid { get; private set; }

        public ushort HardwareRevision { get; private set; }
        public string PartNumber { get; private set; } = "";
        public string SerialNumber { get; private set; } = "";
        public string MaterialRevision { get; private set; } = "";
        public char OfRevision { get; private set; }
        public string Name { get; private set; } = "";
        public ushort OptionFlags { get; private set; }

        public ushort PendingHardwareRevision { get; set; }
        public string PendingPartNumber { get; set; } = "";
        public string PendingSerialNumber { get; set; } = "";
        public string PendingMaterialRevision { get; set; } = "";
        public char PendingOfRevision { get; set; }
        public string PendingName { get; set; } = "";
        public ushort PendingOptionFlags { get; set; }

        /// <summary>
        /// Hardware ID of the pending hardware revision.
        /// </summary>
        public int PendingHwId
        {
            // Example: a hardware revision of 0xA3 (163) has hardware ID 5 and revision 3.
            get { return PendingHardwareRevision >> 5; }
        }

        /// <summary>
        /// Revision of the pending hardware revision.
        /// </summary>
        public int PendingHwRev
        {
            // The low 5 bits, so a revision is at most 31.
            get { return PendingHardwareRevision & 0x1F; }
        }

        /// <summary>
        /// Reads the header again when the one read is not valid (it may have been written since).
        /// </summary>
        public void RefreshBoardHeaderIfNeeded()
        {
            if (!HeaderValid)
            {
                ReadHeader();
            }
        }

        /// <summary>
        /// Gives the destination this header: its current and pending fields, to be written with its BoardWrite.
        /// </summary>
        public void Copy(WbuBoardInfo destination)
        {
            // Copies the source's current fields, not its pending ones, and also sets the
            // destination's current fields, though its flash is unchanged until BoardWrite. The
            // destination's HeaderValid is left as it was.
            destination.HardwareRevision = destination.PendingHardwareRevision = HardwareRevision;
            destination.PartNumber = destination.PendingPartNumber = PartNumber;
            destination.SerialNumber = destination.PendingSerialNumber = SerialNumber;
            destination.MaterialRevision = destination.PendingMaterialRevision = MaterialRevision;
            destination.OfRevision = destination.PendingOfRevision = OfRevision;
            destination.Name = destination.PendingName = Name;
            destination.OptionFlags = destination.PendingOptionFlags = OptionFlags;
        }

        /// <summary>
        /// Writes the pending fields as the header (the rest of the flash block is kept) and reads it back.
        /// Unless skipNameReplace, the name the header holds replaces the pending name.
        /// </summary>
        public void BoardWrite(bool skipNameReplace)
        {
            // Without skipNameReplace, a pending name set by the caller is discarded and the
            // stored name is written back.
            if (!skipNameReplace)
            {
                PendingName = Name;
            }
            // A new array is all zero, so byte 11 and the tail of each text field stay zero.
            byte[] header = new byte[HEADER_SIZE];
            Array.Copy(m_magic, header, m_magic.Length);
            PutUInt16(header, 4, FORMAT);
            PutUInt16(header, 6, PendingHardwareRevision);
            PutUInt16(header, 8, PendingOptionFlags);
            // Only the low byte of the char is stored.
            header[10] = (byte)PendingOfRevision;
            // An over-long field throws here, before the flash is touched.
            PutText(header, PART_NUMBER, PART_NUMBER_LENGTH, PendingPartNumber, "part number");
            PutText(header, SERIAL_NUMBER, SERIAL_NUMBER_LENGTH, PendingSerialNumber, "serial number");
            PutText(header, MATERIAL_REVISION, MATERIAL_REVISION_LENGTH, PendingMaterialRevision, "material revision");
            PutText(header, NAME, NAME_LENGTH, PendingName, "name");
            // The CRC covers bytes 0 to 123 and fills the last four bytes, 124 to 127.
            PutUInt32(header, CRC, Crc32(header, CRC));

            FlashLib.BlockWriteEraseDoubleVerify(m_flash, m_address, header, 0, HEADER_SIZE, RETRIES, false);
            // The read-back sets HeaderValid and both field sets from what the flash now holds.
            ReadHeader();
        }

        private void ReadHeader()
        {
            byte[] header = new byte[HEADER_SIZE];
            try
            {
                FlashLib.Read(m_flash, m_address, header, 0, HEADER_SIZE, RETRIES);
            }
            catch (FlashException ex)
            {
                PhysicsTrace.Trace(TraceEventType.Error, string.Format("Board header at 0x{0:X} unreadable: {1}", m_address, ex.Message));
                HeaderValid = false;
                return;
            }
            // Erased flash (0xFF) fails the magic test; a wrong format or CRC also marks the
            // header invalid.
            HeaderValid = header[0] == m_magic[0] && header[1] == m_magic[1] && header[2] == m_magic[2] && header[3] == m_magic[3]
                && BitConverter.ToUInt16(header, 4) == FORMAT && BitConverter.ToUInt32(header, CRC) == Crc32(header, CRC);
            if (!HeaderValid)
            {
                // Invalid: current and pending fields keep their earlier values, or their defaults
                // on the first read.
                return;
            }
            PendingHardwareRevision = HardwareRevision = BitConverter.ToUInt16(header, 6);
            PendingOptionFlags = OptionFlags = BitConverter.ToUInt16(header, 8);
            PendingOfRevision = OfRevision = (char)header[10];
            PendingPartNumber = PartNumber = GetText(header, PART_NUMBER, PART_NUMBER_LENGTH);
            PendingSerialNumber = SerialNumber = GetText(header, SERIAL_NUMBER, SERIAL_NUMBER_LENGTH);
            PendingMaterialRevision = MaterialRevision = GetText(header, MATERIAL_REVISION, MATERIAL_REVISION_LENGTH);
            PendingName = Name = GetText(header, NAME, NAME_LENGTH);
        }

        private static void PutUInt16(byte[] buffer, int offset, ushort value)
        {
            BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 2), value);
        }

        private static void PutUInt32(byte[] buffer, int offset, uint value)
        {
            BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 4), value);
        }

        private static void PutText(byte[] buffer, int offset, int length, string text, string field)
        {
            // Null writes an empty field; characters outside ASCII become '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(text ?? "");
            // A text of exactly length bytes fills the field with no zero after it; GetText then
            // reads the field whole.
            if (bytes.Length > length)
            {
                throw new ArgumentException(string.Format("Board header {0} longer than {1} characters: {2}", field, length, text));
            }
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
        }

        private static string GetText(byte[] buffer, int offset, int length)
        {
            // Text stops at the first zero: "AB" followed by zeros gives "AB".
            int end = Array.IndexOf(buffer, (byte)0, offset, length);
            return Encoding.ASCII.GetString(buffer, offset, (end < 0 ? offset + length : end) - offset);
        }

        private static uint Crc32(byte[] buffer, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    // Reflected CRC-32 (polynomial 0xEDB88320, start and final inversion all
                    // ones): "123456789" gives 0xCBF43926.
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
