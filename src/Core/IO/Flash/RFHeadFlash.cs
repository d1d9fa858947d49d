/*
 * Wraps one flash device on an RF head behind the block-flash interface, forwarding erase, write
 * and read requests to the RH session tagged with that flash's ID. Init queries the device
 * geometry (type, total size, sector size, page size) into fields that every size property and
 * block operation reads. Init therefore has to run first: until then the sizes are zero and the
 * alignment checks take a modulo by zero. Writes and reads are split into fixed-size chunks plus
 * one trailing partial chunk. Each nonzero session return code becomes a FlashException or a
 * ProtocolException depending on its range.
 */
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.E7760x;
using Keysight.ObtPhysics.PimDataRh;
using System;
using System.Diagnostics;

namespace Keysight.ObtPhysics.NG.Core.IO.Flash
{
    public class RFHeadFlash : IBlockFlash
    {
        /// <summary>
        /// Session and flash ID are set once in the constructor and passed to every firmware call.
        /// </summary>
        RHSession m_rhSession;
        RH_Flash m_flashId;
        /// <summary>
        /// Geometry is filled only by Init through GetFlashConfig's out parameters and stays zero
        /// until then.
        /// </summary>
        uint m_flashType;
        uint m_flashSize;
        uint m_sectorSize;
        uint m_pageSize;
        /// <summary>
        /// Optional read-chunk override set through ReadChunkSize; zero means the page-derived
        /// default is used.
        /// </summary>
        uint m_userBlockSize;

        private const TraceEventType TRACE_IO_LEVEL = TraceEventType.Verbose;
        private const TraceEventType TRACE_INFO_LEVEL = TraceEventType.Information;

        public RFHeadFlash(RHSession rhSession, RH_Flash flashId)
        {
            m_rhSession = rhSession;
            m_flashId = flashId;
        }

        /// <summary>
        /// Maps the numeric type code from GetFlashConfig to readable text, used only in the Init
        /// trace; codes outside 0..7 give a generic unknown string.
        /// </summary>
        static private string GetFlashType(uint flashType)
        {
            switch (flashType)
            {
                case 0:
                    return "FLASH_NONE";
                case 1:
                    return "FLASH_CPU - Internal CPU Flash";
                case 2:
                    return "FLASH_N25Q256 - CPU Flash on M1650A and M1620A";
                case 3:
                    return "FLASH_3ANISF - FPGA Flash on M1650A and M1620A";
                case 4:
                    return "FLASH_MT25QU512 - CPU and FPGA Flash on M1720A rev A";
                case 5:
                    return "FLASH_S25FL256L - CPU Flash on M1720A/M1740A";
                case 6:
                    return "FLASH_S25FL512S - FPGA Flash on M1720A/M1740A";
                case 7:
                    return "FLASH_S25FL128S - FPGA Flash on M1740A";
                default:
                    return "Unknown flash type";
            }
        }

        virtual public void Init()
        {
            // Query the flash configuration
            int result = m_rhSession.GetFlashConfig(m_flashId, out m_flashType, out m_flashSize, out m_sectorSize, out m_pageSize);
            // Any nonzero code aborts Init with a ProtocolException carrying that code; unlike the
            // block operations, no flash-specific range check is applied here.
            if (result != 0)
            {
                throw new ProtocolException("Flash query failed. Error #" + result.ToString());
            }
            string typeStr = GetFlashType(m_flashType);
            PhysicsTrace.Trace(TRACE_INFO_LEVEL, string.Format("Head Flash {0} is of type {1}", m_flashId, typeStr));
        }

        virtual public uint DeviceSize
        {
            get { return m_flashSize; }
        }
        virtual public uint EraseBlockSize
        {
            get { return m_sectorSize; }
        }
        virtual public uint WriteByteAlignment
        {
            get { return m_pageSize; }
        }
        virtual public uint ReadChunkSize
        {
            get
            {
                // Returns the override when one was set, otherwise four pages. For example, a
                // 256-byte page gives 1024-byte reads, while setting 4096 makes reads go out 4096
                // bytes at a time; setting zero restores the default.
                return m_userBlockSize == 0 ? m_pageSize * 4 : m_userBlockSize;
            }
            set
            {
                m_userBlockSize = value;
            }
        }
        virtual public uint WriteChunkSize
        {
            // Writes always go four pages per call and, unlike reads, have no override.
            get { return m_pageSize * 4; }
        }
        virtual public uint WordAlignment
        {
            get
            {
                // Byte addressable
                return 1;
            }
        }

        public void BlockErase(uint address, uint size)
        {
            // The range check covers the whole span, and the start must sit on a sector boundary,
            // but the size need not be a multiple of the sector size.
            if (address + size > DeviceSize)
            {
                throw new ArgumentException("Invalid address range");
            }
            if (address % EraseBlockSize != 0)
            {
                throw new ArgumentException("Block Erase address not aligned");
            }
            // Rounds up to whole sectors for the trace: with 4096-byte sectors, a size of 5000
            // gives one full sector plus a remainder, so 2. The session call itself receives the
            // byte size, not this count.
            uint blocks = size / EraseBlockSize;
            if (size % EraseBlockSize != 0)
            {
                blocks++;
            }
            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("RFHeadFlash BlockErase address: 0x{0:X}, size {1}", address, size));
            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("RFHeadFlash BlockErase Sectors: {0}", blocks));
            int result = m_rhSession.EraseFlash(m_flashId, address, size);
            if (result != 0)
            {
                if (IsFlashSpecificError(result))
                    throw new FlashException("Flash Erase failed. Error #" + result.ToString());
                else
                    throw new ProtocolException("Flash Erase failed. Error #" + result.ToString());
            }
        }

        /// <summary>
        /// Codes 0x20 through 0x26 inclusive count as flash-device errors and raise FlashException;
        /// every other nonzero session code is reported as a ProtocolException.
        /// </summary>
        private bool IsFlashSpecificError(int err)
        {
            // Error range 0x20..0x26
            if (err < 0x20 || err > 0x26) return false;
            return true;
        }

        public void BlockWrite(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite)
        {
            if (address + numberOfBytesToWrite > DeviceSize)
            {
                throw new ArgumentException("Invalid address range");
            }
            // Only the flash address is checked against page alignment; startIndex into the buffer
            // can be any offset.
            if (address % WriteByteAlignment != 0)
            {
                throw new ArgumentException("Block write not aligned");
            }
            // Example with 256-byte pages: WriteChunkSize is 1024, so 2500 bytes become two full
            // calls at address and address+1024, then one 452-byte call at address+2048.
            uint chunks = numberOfBytesToWrite / WriteChunkSize; // Number of full chunks
            uint partialChunkBytes = numberOfBytesToWrite % WriteChunkSize;

            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("RFHeadFlash BlockWrite address: 0x{0:X}, startIndex {1}, numberOfBytesToWrite {2}", address, startIndex, numberOfBytesToWrite));
            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("RFHeadFlash BlockWrite chunks: {0}, partialChunkBytes: {1}", chunks, partialChunkBytes));
            uint currAddress = address;
            uint currIndex = startIndex;
            for (int i = 0; i < chunks; ++i)
            {
                int result = m_rhSession.WriteFlash(m_flashId, currAddress, WriteChunkSize, data, currIndex);
                if (result != 0)
                {
                    if (IsFlashSpecificError(result))
                        throw new FlashException("Flash Write failed. Error #" + result.ToString());
                    else
                        throw new ProtocolException("Flash Write failed. Error #" + result.ToString());
                }
                // Device address and buffer index advance together, so each chunk takes the next
                // bytes of data for the next flash location.
                currAddress += WriteChunkSize;
                currIndex += WriteChunkSize;
            }
            // A zero remainder skips the extra call, so a length of zero makes no session call at
            // all.
            if (partialChunkBytes > 0)
            {
                int presult = m_rhSession.WriteFlash(m_flashId, currAddress, partialChunkBytes, data, currIndex);
                if (presult != 0)
                {
                    if (IsFlashSpecificError(presult))
                        throw new FlashException("Flash Write failed. Error #" + presult.ToString());
                    else
                        throw new ProtocolException("Flash Write failed. Error #" + presult.ToString());
                }
            }
        }

        public void BlockRead(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead)
        {
            if (address + numberOfBytesToRead > DeviceSize)
            {
                throw new ArgumentException("Invalid address range");
            }
            // Uses the same chunking as BlockWrite but sizes chunks by ReadChunkSize, and the read
            // address has no alignment check.
            uint chunks = numberOfBytesToRead / ReadChunkSize; // Number of full chunks
            uint partialChunkBytes = numberOfBytesToRead % ReadChunkSize;

            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("Flash Read address: 0x{0:X}, startIndex {1}, numberOfBytesToRead {2}", address, startIndex, numberOfBytesToRead));
            PhysicsTrace.Trace(TRACE_IO_LEVEL, string.Format("Flash Read chunks: {0}, partialChunkBytes: {1}", chunks, partialChunkBytes));
            uint currAddress = address;
            uint currIndex = startIndex;
            for (int i = 0; i < chunks; ++i)
            {
                int result = m_rhSession.ReadFlash(m_flashId, currAddress, ReadChunkSize, data, currIndex);
                if (result != 0)
                {
                    if (IsFlashSpecificError(result))
                        throw new FlashException("Flash Read failed. Error #" + result.ToString());
                    else
                        throw new ProtocolException("Flash Read failed. Error #" + result.ToString());
                }
                currAddress += ReadChunkSize;
                currIndex += ReadChunkSize;
            }
            if (partialChunkBytes > 0)
            {
                int presult = m_rhSession.ReadFlash(m_flashId, currAddress, partialChunkBytes, data, currIndex);
                if (presult != 0)
                {
                    if (IsFlashSpecificError(presult))
                        throw new FlashException("Flash Read failed. Error #" + presult.ToString());
                    else
                        throw new ProtocolException("Flash Read failed. Error #" + presult.ToString());
                }
            }
        }
    }
}
