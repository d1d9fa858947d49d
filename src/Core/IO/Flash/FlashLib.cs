using System;
using System.Diagnostics;
using Agilent.Physics.Logging;

namespace Keysight.ObtPhysics.NG.Core.IO.Flash
{
    /// <summary>
    /// Reading and writing a block flash with retries. A write takes each erase block it touches whole: it reads
    /// the block, leaves it alone when it already holds the data (first verify), else merges the data into
    /// what the block holds, erases it, programs it and reads it back (second verify).
    /// </summary>
    public static class FlashLib
    {
        /// <summary>
        /// Reads; a flash or protocol failure is retried retryAttempts times.
        /// </summary>
        public static void Read(IBlockFlash flash, uint address, byte[] data, uint startIndex, uint numberOfBytesToRead, uint retryAttempts)
        {
            Exception last = null;
            // The loop runs retryAttempts + 1 times, so 0 still gives one read and 2 gives three.
            for (uint attempt = 0; attempt <= retryAttempts; attempt++)
            {
                try
                {
                    flash.BlockRead(address, data, startIndex, numberOfBytesToRead);
                    return;
                }
                catch (Exception ex)
                {
                    // Argument errors and other exceptions are not retried and propagate
                    // unchanged.
                    if (!(ex is FlashException || ex is ProtocolException))
                    {
                        throw;
                    }
                    last = ex;
                    PhysicsTrace.Trace(TraceEventType.Warning, string.Format("Flash read at 0x{0:X} failed: {1}", address, ex.Message));
                }
            }
            // last is set here: the loop runs at least once, and every pass that does not return
            // sets it.
            throw new FlashException(string.Format("Flash read at 0x{0:X} failed after {1} attempts: {2}", address, retryAttempts + 1, last.Message));
        }

        /// <summary>
        /// Writes the bytes at address, keeping the rest of every erase block it touches, and verifies them.
        /// With verifyOnly nothing is written: a difference throws FlashException.
        /// A failed erase, program or verify is retried retryAttempts times.
        /// </summary>
        public static void BlockWriteEraseDoubleVerify(IBlockFlash flash, uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite,
            uint retryAttempts, bool verifyOnly)
        {
            // The sums are taken in ulong, so an address near uint.MaxValue cannot wrap past the
            // check.
            if ((ulong)address + numberOfBytesToWrite > flash.DeviceSize || (ulong)startIndex + numberOfBytesToWrite > (ulong)data.Length)
            {
                throw new ArgumentException("Invalid address range");
            }
            uint blockSize = flash.EraseBlockSize;
            uint end = address + numberOfBytesToWrite;
            // This starts at the block holding address. With address 0x1234 and 0x1000-byte blocks
            // it visits 0x1000, then 0x2000, and so on while below end.
            for (uint blockStart = address - address % blockSize; blockStart < end; blockStart += blockSize)
            {
                // The last block of the device may be shorter than EraseBlockSize.
                uint blockLength = Math.Min(blockSize, flash.DeviceSize - blockStart);
                uint from = Math.Max(address, blockStart);
                uint to = Math.Min(end, blockStart + blockLength);
                // With address 0x1F00, 0x200 bytes and 0x1000-byte blocks, block 0x1000 gets
                // offset 0xF00, index startIndex and 0x100 bytes. Block 0x2000 gets offset 0,
                // index startIndex + 0x100 and 0x100 bytes.
                WriteBlock(flash, blockStart, blockLength, from - blockStart, data, startIndex + (from - address), to - from, retryAttempts, verifyOnly);
            }
        }

        /// <summary>
        /// Puts count bytes of data at offset within one erase block. offset + count never exceeds
        /// blockLength.
        /// </summary>
        private static void WriteBlock(IBlockFlash flash, uint blockStart, uint blockLength, uint offset, byte[] data, uint dataIndex, uint count,
            uint retryAttempts, bool verifyOnly)
        {
            byte[] image = new byte[blockLength];
            // Reading first keeps the block's other bytes across the erase, and it lets an
            // unchanged block skip the erase.
            Read(flash, blockStart, image, 0, blockLength, retryAttempts);
            if (Same(image, offset, data, dataIndex, count))
            {
                return;
            }
            if (verifyOnly)
            {
                throw new FlashException(string.Format("Flash verify failed in the block at 0x{0:X}", blockStart));
            }
            // The image now holds the old block with the new bytes merged in.
            Array.Copy(data, dataIndex, image, offset, count);

            // Erased bytes read 0xFF: the block's erased tail needs no programming.
            uint programLength = blockLength;
            while (programLength > 0 && image[programLength - 1] == 0xFF)
            {
                programLength--;
            }

            string failure = null;
            byte[] check = new byte[blockLength];
            for (uint attempt = 0; attempt <= retryAttempts; attempt++)
            {
                try
                {
                    // BlockWrite programs only erased bytes, so every attempt erases the whole
                    // block again.
                    flash.BlockErase(blockStart, blockLength);
                    // If the image is all 0xFF, programLength is 0 and the block is only erased.
                    if (programLength > 0)
                    {
                        flash.BlockWrite(blockStart, image, 0, programLength);
                    }
                    // The whole block is read back, so the unprogrammed tail's erase is verified
                    // as well.
                    flash.BlockRead(blockStart, check, 0, blockLength);
                    if (Same(check, 0, image, 0, blockLength))
                    {
                        return;
                    }
                    failure = "verify found other data";
                }
                catch (Exception ex)
                {
                    if (!(ex is FlashException || ex is ProtocolException))
                    {
                        throw;
                    }
                    failure = ex.Message;
                }
                // Each failed attempt is traced. Only the last failure is reported in the final
                // exception.
                PhysicsTrace.Trace(TraceEventType.Warning, string.Format("Flash write of the block at 0x{0:X} failed: {1}", blockStart, failure));
            }
            throw new FlashException(string.Format("Flash write of the block at 0x{0:X} failed after {1} attempts: {2}", blockStart, retryAttempts + 1, failure));
        }

        private static bool Same(byte[] a, uint aIndex, byte[] b, uint bIndex, uint count)
        {
            // ReadOnlySpan throws ArgumentOutOfRangeException when a range runs past its array.
            return new ReadOnlySpan<byte>(a, (int)aIndex, (int)count).SequenceEqual(new ReadOnlySpan<byte>(b, (int)bIndex, (int)count));
        }
    }
}
