using System;
using System.Linq;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.Flash;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The flashes of a simulated head through RFHeadFlash, FlashLib's erase-write-verify and the board header.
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
            public int SkipReads;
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
        public void HeadFlashErasesProgramsAndReadsWithinItsBounds()
        {
            RHSession head = new RHSession(233, 1);
            RFHeadFlash flash = CalFlash(head);
            uint block = flash.EraseBlockSize;
            byte[] data = new byte[600];

            flash.BlockRead(block, data, 0, 600);
            Assert.All(data, b => Assert.Equal(0xFF, b));
            flash.BlockWrite(block, Bytes(600, 0x0F), 0, 600);
            flash.BlockWrite(block, Bytes(4, 0xF0), 0, 4);
            flash.BlockRead(block, data, 0, 600);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0x0F }, data.Take(5));
            flash.BlockErase(block, 1);
            flash.BlockRead(block, data, 0, 600);
            Assert.All(data, b => Assert.Equal(0xFF, b));

            Assert.Throws<ArgumentException>(() => flash.BlockErase(block / 2, block));
            Assert.Throws<ArgumentException>(() => flash.BlockWrite(block + 1, data, 0, 4));
            Assert.Throws<ArgumentException>(() => flash.BlockRead(flash.DeviceSize - 4, data, 0, 8));
            Assert.Throws<FlashException>(() => flash.BlockErase(0, 0));
            flash.ReadChunkSize = 4 * flash.WriteByteAlignment + 1;
            Assert.Throws<FlashException>(() => flash.BlockRead(0, new byte[2000], 0, 2000));
            Assert.Throws<ProtocolException>(() => new RFHeadFlash(head, (RH_Flash)7).Init());
        }

        [Fact]
        public void AWriteKeepsTheRestOfItsEraseBlocksAndIsVerified()
        {
            RFHeadFlash flash = CalFlash(new RHSession(213, 0));
            uint block = flash.EraseBlockSize;
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x1000, Bytes(100, 0x11), 0, 100, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x22), 0, 100, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x1000, Bytes(100, 0x33), 0, 50, 0, false);
            FlashLib.BlockWriteEraseDoubleVerify(flash, block - 10, Bytes(20, 0x44), 0, 20, 0, false);

            byte[] data = new byte[block + 10];
            FlashLib.Read(flash, 0, data, 0, block + 10, 0);
            Assert.Equal(Bytes(50, 0x33).Concat(Bytes(50, 0x11)), data.Skip(0x1000).Take(100));
            Assert.Equal(Bytes(100, 0x22), data.Skip(0x3000).Take(100));
            Assert.Equal(Bytes(20, 0x44), data.Skip((int)block - 10));
            Assert.Equal(0xFF, data[0x1000 - 1]);

            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x22), 0, 100, 0, true);
            Assert.Throws<FlashException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, 0x3000, Bytes(100, 0x55), 0, 100, 0, true));
            Assert.Throws<ArgumentException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, flash.DeviceSize - 10, data, 0, 20, 0, false));
        }

        [Fact]
        public void FlashFailuresAreRetriedAsOftenAsAsked()
        {
            FlakyFlash flash = new FlakyFlash(CalFlash(new RHSession(233, 1)));
            byte[] data = new byte[16];
            flash.FailingReads = 2;
            FlashLib.Read(flash, 0, data, 0, 16, 2);
            flash.FailingReads = 3;
            Assert.Throws<FlashException>(() => FlashLib.Read(flash, 0, data, 0, 16, 2));

            flash.FailingReads = 1;
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0x5A), 0, 16, 1, false);
            flash.SkipReads = 1;
            flash.FailingReads = 1;
            FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0xA5), 0, 16, 1, false);
            Assert.Equal(0, flash.FailingReads);
            FlashLib.Read(flash, 0x100, data, 0, 16, 0);
            Assert.Equal(Bytes(16, 0xA5), data);
            flash.SkipReads = 1;
            flash.FailingReads = 2;
            Assert.Throws<FlashException>(() => FlashLib.BlockWriteEraseDoubleVerify(flash, 0x100, Bytes(16, 0x00), 0, 16, 1, false));
        }

        [Fact]
        public void BoardHeaderIsWrittenReadBackAndRelocated()
        {
            RHSession head = new RHSession(233, 1);
            RFHeadFlash flash = CalFlash(head);
            uint top = flash.DeviceSize - flash.EraseBlockSize;
            uint flp = flash.DeviceSize / 2 - flash.EraseBlockSize;

            WbuBoardInfo blank = new WbuBoardInfo(flash, top);
            Assert.False(blank.HeaderValid);
            WbuBoardInfo alt = new WbuBoardInfo(flash, flp);
            alt.PendingHardwareRevision = 233 << 5 | 1;
            alt.PendingPartNumber = "M1740A";
            alt.PendingSerialNumber = "US12345678";
            alt.PendingMaterialRevision = "3";
            alt.PendingOfRevision = 'A';
            alt.PendingName = "RF Head";
            alt.PendingOptionFlags = 0x40;
            alt.BoardWrite(true);
            Assert.True(new WbuBoardInfo(flash, flp).HeaderValid);

            // Relocation as RhControllerBase.Build does it
            alt.Copy(blank);
            blank.BoardWrite(false);
            flash.ReadChunkSize = 115;
            WbuBoardInfo read = new WbuBoardInfo(flash, top);
            Assert.True(read.HeaderValid);
            Assert.Equal((233, 1), (read.PendingHwId, read.PendingHwRev));
            Assert.Equal(("M1740A", "US12345678", "3", 'A', "RF Head", (ushort)0x40),
                (read.PartNumber, read.SerialNumber, read.MaterialRevision, read.OfRevision, read.Name, read.OptionFlags));

            read.PendingName = "Other";
            read.PendingSerialNumber = "US87654321";
            read.BoardWrite(false);
            Assert.Equal(("RF Head", "US87654321"), (read.Name, read.SerialNumber));
            read.PendingPartNumber = new string('X', 25);
            Assert.Throws<ArgumentException>(() => read.BoardWrite(true));

            byte[] firstPartNumberByte = Bytes(13, 0xFF);
            firstPartNumberByte[12] = 0;
            Assert.Equal(0, head.WriteFlash(RH_Flash.CAL, top, 13, firstPartNumberByte, 0));
            Assert.False(new WbuBoardInfo(flash, top).HeaderValid);

            WbuBoardInfo stale = new WbuBoardInfo(flash, top);
            read.PendingPartNumber = "M1740A";
            read.BoardWrite(true);
            stale.RefreshBoardHeaderIfNeeded();
            Assert.True(stale.HeaderValid);
        }
    }
}
