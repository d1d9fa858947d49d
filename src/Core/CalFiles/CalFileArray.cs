using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// A cal file defined by a cal-file definition, stored as cal-file text in
    /// &lt;base folder&gt;/&lt;primary directory&gt;/&lt;name&gt;.cal or, for a flash file, in the head's CAL flash at
    /// its address: a 4-byte little-endian length, then the text in UTF-8 (erased flash: nothing stored).
    /// Its default data comes from its CalFileDefaultStream; import data from
    /// &lt;base folder&gt;/&lt;primary directory&gt;/Import/&lt;name&gt;.cal.
    /// </summary>
    public class CalFileArray : CalFile
    {
        /// <summary>
        /// Flash files start on boundaries of this many bytes.
        /// </summary>
        internal const uint FLASH_BLOCK_SIZE = 4096;

        /// <summary>
        /// Passed to every flash read and write.
        /// </summary>
        private const uint FLASH_RETRIES = 3;
        /// <summary>
        /// The length word of erased flash; it means nothing is stored.
        /// </summary>
        private const uint FLASH_ERASED = 0xFFFFFFFF;

        private string m_basePath = "";
        private string m_primaryDirectory = "";
        private CalFileDefaultStream m_defaultStream;

        /// <summary>
        /// A file of a definition, zero-filled until loaded.
        /// </summary>
        internal CalFileArray(string fileName, int fileNumber, int rows, int cols, int subTables, CalFileKind kind,
            string basePath, string primaryDirectory, CalFileDefaultStream defaultStream)
            : base(fileName, fileNumber)
        {
            // Full size, zero-filled and all valid from the start.
            Allocate(rows, cols, subTables);
            Kind = kind;
            m_basePath = basePath;
            m_primaryDirectory = primaryDirectory;
            m_defaultStream = defaultStream;
        }

        /// <summary>
        /// The CAL flash of a flash file.
        /// </summary>
        public ISmartFlash Flash { get; set; }

        /// <summary>
        /// Address of a flash file in the CAL flash.
        /// </summary>
        internal uint FlashAddress { get; set; }

        /// <summary>
        /// Bytes of the CAL flash kept for a flash file.
        /// </summary>
        internal uint FlashRegionSize { get; set; }

        internal string FilePath
        {
            get { return Path.Combine(m_basePath, m_primaryDirectory, FileName + ".cal"); }
        }

        internal override string StoredEntryName
        {
            // Always '/', whatever the platform's separator, because it is used as a zip entry
            // name.
            get { return m_primaryDirectory + "/" + FileName + ".cal"; }
        }

        /// <summary>
        /// Bytes a file of this name and size can take in flash: the length word, the header
        /// and at most 25 characters (value and separator) per value.
        /// </summary>
        internal static uint FlashRegionBytes(string fileName, int size)
        {
            // For the name "Gain" and size 100: 4+160+4+2500 = 2668 bytes, rounded up to 4096.
            // Size 200 gives 5168, rounded up to 8192.
            uint bytes = 4 + 160 + (uint)Encoding.UTF8.GetByteCount(fileName) + 25 * (uint)size;
            // Rounds up to a whole number of FLASH_BLOCK_SIZE blocks.
            return (bytes + FLASH_BLOCK_SIZE - 1) / FLASH_BLOCK_SIZE * FLASH_BLOCK_SIZE;
        }

        internal override string ReadStored()
        {
            if (!IsFlashFile)
            {
                string path = FilePath;
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
            RequireFlash();
            byte[] word = new byte[4];
            Flash.Read(FlashAddress, word, 0, 4, FLASH_RETRIES);
            uint length = BinaryPrimitives.ReadUInt32LittleEndian(word);
            if (length == FLASH_ERASED)
            {
                return null;
            }
            // Checked before allocating, so a bad length word cannot read past the region or ask
            // for a huge buffer.
            if (length > FlashRegionSize - 4)
            {
                throw new InvalidDataException(string.Format("flash length {0} at 0x{1:X} exceeds the file's {2} bytes", length, FlashAddress, FlashRegionSize));
            }
            byte[] text = new byte[length];
            Flash.Read(FlashAddress + 4, text, 0, length, FLASH_RETRIES);
            return Encoding.UTF8.GetString(text);
        }

        internal override void WriteStored(string text)
        {
            if (!IsFlashFile)
            {
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
                return;
            }
            RequireFlash();
            int length = Encoding.UTF8.GetByteCount(text);
            // Checked before the flash is touched, so an oversized text leaves the stored data as
            // it was.
            if (4 + length > FlashRegionSize)
            {
                throw new InvalidOperationException(string.Format("cal file {0} needs {1} bytes, its flash region holds {2}", FileName, 4 + length, FlashRegionSize));
            }
            byte[] data = new byte[4 + length];
            // Explicit little-endian, matching ReadStored whatever the host's byte order.
            BinaryPrimitives.WriteUInt32LittleEndian(data, (uint)length);
            Encoding.UTF8.GetBytes(text, 0, text.Length, data, 4);
            // Only 4 + length bytes are written; ReadStored reads by the length word, so older
            // bytes beyond them are ignored.
            Flash.WriteEraseVerify(FlashAddress, data, 0, (uint)data.Length, FLASH_RETRIES);
        }

        internal override void DeleteStored()
        {
            if (!IsFlashFile)
            {
                File.Delete(FilePath);
                return;
            }
            RequireFlash();
            // All four bytes are 0xFF, so byte order does not matter. Only the length word is
            // rewritten, after which ReadStored returns null.
            byte[] erased = BitConverter.GetBytes(FLASH_ERASED);
            Flash.WriteEraseVerify(FlashAddress, erased, 0, 4, FLASH_RETRIES);
        }

        internal override string ReadImport()
        {
            string path = Path.Combine(m_basePath, m_primaryDirectory, "Import", FileName + ".cal");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        internal override string ReadDefault()
        {
            // With no default stream, the file loads as zeros.
            return m_defaultStream == null ? null : m_defaultStream.ReadDefault(FileName);
        }

        internal override DateTime? GetStoredStamp()
        {
            // Flash files have no stamp, so smart loads always read the flash.
            if (IsFlashFile || !File.Exists(FilePath))
            {
                return null;
            }
            // UTC, so a time-zone or daylight-saving change does not alter the comparison.
            return File.GetLastWriteTimeUtc(FilePath);
        }

        private void RequireFlash()
        {
            if (Flash == null)
            {
                throw new InvalidOperationException(string.Format("flash cal file {0} has no CAL flash", FileName));
            }
        }
    }
}
