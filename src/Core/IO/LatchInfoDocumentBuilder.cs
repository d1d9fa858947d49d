using System.Globalization;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// What the latch document (a CSV file, IOManager.CreateLatchDocumentCsvFile) says of an address.
    /// </summary>
    public class LatchInfoDocumentBuilder
    {
        /// <summary>
        /// Header line of the document.
        /// </summary>
        public const string CsvHeader = "Name,Device,Access,Size,Address,Bit,Width";

        private readonly string m_prefix;
        private readonly string m_access;
        private readonly int m_size;
        private readonly uint m_baseAddress;
        private readonly uint m_offset;

        /// <param name="prefix">device the address belongs to</param>
        /// <param name="access">access of the address</param>
        /// <param name="size">width of the address in bits</param>
        /// <param name="baseAddress">base of the device's register space</param>
        /// <param name="offset">offset of the address in that space</param>
        public LatchInfoDocumentBuilder(string prefix, string access, int size, uint baseAddress, uint offset)
        {
            m_prefix = prefix;
            m_access = access;
            m_size = size;
            m_baseAddress = baseAddress;
            m_offset = offset;
        }

        /// <summary>
        /// The document line of a latch at bitPosition, width bits wide, of this address.
        /// </summary>
        public string ToCsvLine(string latchName, int bitPosition, int width)
        {
            // The seven fields follow CsvHeader's order, so change both together. The address
            // column is base plus offset, e.g. 0x1000 + 0x20 prints 0x00001020; the uint sum wraps
            // silently. Invariant culture keeps numbers free of local separators. Only the name is
            // quoted.
            return string.Format(CultureInfo.InvariantCulture, "\"{0}\",{1},{2},{3},0x{4:X8},{5},{6}",
                latchName, m_prefix, m_access, m_size, m_baseAddress + m_offset, bitPosition, width);
        }
    }
}
