/*
 * Runs RFHeadFlash over simulated head sessions and FlashLib's read and erase-write-verify
 * routines on top of it. FlakyFlash wraps any IBlockFlash and passes every call through, but it
 * can let a set number of reads pass and then fail the next ones, which shows how the retry count
 * given to FlashLib bounds recovery. A flash is initialised before use, as CalFlash does, because
 * the tests read its sizes straight away.
 */
using System;
using System.Linq;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.Flash;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The flashes of a simulated head through RFHeadFlash and FlashLib's erase-write-verify.
    /// </summary>
    public class HeadFlashTests
    {
        private static RFHeadFlash CalFlash(RHSession head)
        {
            RFHeadFlash flash = new RFHeadFlash(head, RH_Flash.CAL);
            flash.Init();
            return flash;
        }

        private static byte[] Bytes(int count, byte value)
        {
            return Enumerable.Repeat(value, count).ToArray();
        }

        /// <summary>
        /// After SkipReads reads, fails FailingReads reads with a flash error.
        /// </summary>
        private class FlakyFlash : IBlockFlash
        {
            private readonly IBlockFlash m_flash;
            /// <summary>
            /// Reads let through before failures start; it counts down to 0.
            /// </summary>
            public int SkipReads;
            /// <summary>
            /// Reads failed once SkipReads is 0; a failing read throws without reaching the wrapped
            /// flash.
            /// </summary>
            public int FailingReads;

            public FlakyFlash(IBlockFlash flash)
            {
                m_flash = flash;
            }

            public void Init() { m_flash.Init(); }
            public uint DeviceSize { get { return m_flash.DeviceSize; } }
            public uint EraseBlockSize { get { return m_flash.EraseBlockSize; } }
            public uint WriteByteAlignment { get { return m_flash.WriteByteAlignment; } }
            public uint ReadChunkSize { get { return m_flash.ReadChunkSize; } set { m_flash.ReadChunkSize = value; } }
            public uint WriteChunkSize { get { return m_flash.WriteChunkSize; } }
            public uint WordAlignment { get { return m_flash.WordAlignment; } }
            public void BlockErase(uint address, uint size) { m_flash.BlockErase(address, size); }
            public void BlockWrite(uint address, byte[] data, uint startIndex, uint count) { m_flash.BlockWrite(address, data, startIndex, count); }

            public void BlockRead(uint address, byte[] data, uint startIndex, uint count)
            {
                if (SkipReads > 0)
                {
                    SkipReads--;
                }
                else if (FailingReads > 0)
                {
                    FailingReads--;
                    throw new FlashException("Flash Read failed. Error #32");
                }
                m_flash.BlockRead(address, data, startIndex, count);
            }
        }

        [Fact]
        public void HeadFlashKeepsWithinItsBoundsAndTellsFlashFromProtocolErrors()
        {
            RHSession head = new RHSession(233, 1);
            RFHeadFlash flash = CalFlash(head);
            uint block = flash.EraseBlockSize;
            byte[] data = new byte[600];

            // An erase that starts halfway into a block is rejected as an argument error.
            Assert.Throws<ArgumentException>(() => flash.BlockErase(block / 2, block));
            Assert.Throws<ArgumentException>(() => flash.BlockWrite(block + 1, data, 0, 4));
            // A read running 4 bytes past the device end is refused.
            Assert.Throws<ArgumentException>(() => flash.BlockRead(flash.DeviceSize - 4, data, 0, 8));
            // A zero-size erase passes the argument checks but is expected to fail as a flash
            // error.
            Assert.Throws<FlashException>(() => flash.BlockErase(0, 0));
            // The test expects a read with a chunk size of four write alignments plus one byte to
            // fail as a FlashException.
            flash.ReadChunkSize = 4 * flash.WriteByteAlignment + 1;
            Assert.Throws<FlashException>(() => flash.BlockRead(0, new byte[2000], 0, 2000));
            // An unknown flash selector fails at Init with a ProtocolException, not a
            // FlashException.
            Assert.Throws<ProtocolException>(() => new RFHeadFlash(head, (RH_Flash)7).Init());
        }

        [Fact]
        public void AWriteKeepsTheRestOfItsEraseBlocksAndIsVerified()
        {
            RFHeadFlash flash = CalFlash(new RHSession(213, 0));
            uint block = flash.EraseBlockSize;
            // Two writes, then a 50-byte overwrite at 0x1000 and a 20-byte write across the first
            // block end (block - 10 to block + 10).
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x1000, Bytes(100, 0x11), 0, 100, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x22), 0, 100, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x1000, Bytes(100, 0x33), 0, 50, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, block - 10, Bytes(20, 0x44), 0, 20, 0, false);

            byte[] data = new byte[block + 10];
            FlashLib.Read(flash, 0, data, 0, block + 10, 0);
            // Only the first 50 bytes at 0x1000 change and the next 50 keep 0x11, so the rest of
            // the erased block is written back.
            Assert.Equal(Bytes(50, 0x33).Concat(Bytes(50, 0x11)), data.Skip(0x1000).Take(100));
            Assert.Equal(Bytes(100, 0x22), data.Skip(0x3000).Take(100));
            Assert.Equal(Bytes(20, 0x44), data.Skip((int)block - 10));
            // A byte never written still reads 0xFF.
            Assert.Equal(0xFF, data[0x1000 - 1]);

            // With the last argument true, rewriting the bytes already there passes, while writing
            // different bytes at the same place throws.
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x22), 0, 100, 0, true);
            Assert.Throws<FlashException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x55), 0, 100, 0, true));
            // A write that runs past the device end is rejected as an argument error.
            Assert.Throws<ArgumentException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, flash.DeviceSize - 10, data, 0, 20, 0, false));
        }

        [Fact]
        public void FlashFailuresAreRetriedAsOftenAsAsked()
        {
            FlakyFlash flash = new FlakyFlash(CalFlash(new RHSession(233, 1)));
            byte[] data = new byte[16];
            flash.FailingReads = 2;
            // A retry count of 2 allows three attempts, so two failed reads are absorbed but three
            // are not.
            FlashLib.Read(flash, 0, data, 0, 16, 2);
            flash.FailingReads = 3;
            Assert.Throws<FlashException>(() => FlashLib.Read(flash, 0, data, 0, 16, 2));

            flash.FailingReads = 1;
            // A single failing read during the write is covered by one retry.
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0x5A), 0, 16, 1, false);
            // Letting one read pass moves the failure later in the write sequence; one retry still
            // covers it and the new bytes are stored.
            flash.SkipReads = 1;
            flash.FailingReads = 1;
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0xA5), 0, 16, 1, false);
            Assert.Equal(0, flash.FailingReads);
            FlashLib.Read(flash, 0x100, data, 0, 16, 0);
            Assert.Equal(Bytes(16, 0xA5), data);
            flash.SkipReads = 1;
            flash.FailingReads = 2;
            // Two failures after the first read exceed one retry, so the write throws.
            Assert.Throws<FlashException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0x00), 0, 16, 1, false));
        }
    }
}
