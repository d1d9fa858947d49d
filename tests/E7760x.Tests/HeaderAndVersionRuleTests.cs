/*
 * Checks the assembly header kept at the start of the last erase block of a simulated head's CAL
 * flash, and the FPGA version check a head controller runs in Build. Each header is written
 * through AssemblyHeader.SetAssemblyHeader and read back through a new WbuBoardInfo, so the values
 * come from flash and not from the object that wrote them. The version test builds remote-head
 * latches on an IOManagerE776X before creating the controller on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.Flash;
using Keysight.ObtPhysics.NG.Core.Util;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The rules under UpdateAssemblyHeader and CheckForSpecificErrors: the assembly header string and the board
    /// header, and the head's version check against the required versions.
    /// </summary>
    public class HeaderAndVersionRuleTests
    {
        [Fact]
        public void HeaderStringFieldsBecomeTheBoardHeaderAndAMalformedOneWritesNothing()
        {
            RFHeadFlash flash = new RFHeadFlash(new RHSession(233, 1), RH_Flash.CAL);
            flash.Init();
            uint top = flash.DeviceSize - flash.EraseBlockSize;
            WbuBoardInfo info = new WbuBoardInfo(flash, top);
            // A fresh flash gives an empty header string.
            Assert.Equal("", AssemblyHeader.GetAssemblyHeader(info));

            AssemblyHeader.SetAssemblyHeader(info, "233,1,M1740A,US12345678,3,Bx,RF Head,x");
            // The stored header keeps only the first letter of "Bx", turns the non-numeric "x"
            // into 0 and gains a ninth field of 0.
            Assert.Equal("233,1,M1740A,US12345678,3,B,RF Head,0,0", AssemblyHeader.GetAssemblyHeader(new WbuBoardInfo(flash, top)));

            AssemblyHeader.SetAssemblyHeader(info, "2281,33,M1740A,US1,3,A,RF Head,65535");
            // The leading "2281,33" does not replace the stored 233,1, while the other fields,
            // including 65535, are updated.
            Assert.Equal("233,1,M1740A,US1,3,A,RF Head,65535,0", AssemblyHeader.GetAssemblyHeader(new WbuBoardInfo(flash, top)));

            // Too few fields, a non-numeric id and an empty revision letter each throw.
            Assert.Throws<IndexOutOfRangeException>(() => AssemblyHeader.SetAssemblyHeader(info, "233,1,M1740A"));
            Assert.Throws<FormatException>(() => AssemblyHeader.SetAssemblyHeader(info, "X,1,M1740A,US2,3,A,RF Head,0"));
            Assert.Throws<IndexOutOfRangeException>(() => AssemblyHeader.SetAssemblyHeader(info, "233,1,M1740A,US2,3,,RF Head,0"));
            // After the failed writes the earlier header is still in flash.
            Assert.Equal("233,1,M1740A,US1,3,A,RF Head,65535,0", AssemblyHeader.GetAssemblyHeader(new WbuBoardInfo(flash, top)));
        }

        [Fact]
        public void AHeadBuildReportsAMismatchedAndAMissingRequiredVersion()
        {
            RHSession session = new RHSession(233, 1);
            IOManagerE776X io = new IOManagerE776X();
            MultiDeviceParserInfo adapter;
            adapter.id = 0;
            adapter.offset = 0x8090000;
            adapter.offsetIncrement = false;
            adapter.ioSession = session;
            adapter.latchLockGroup = io.GetLockGroupForRemoteHead();
            List<string> errors = new List<string>();
            io.BuildRemoteHeadLatches(errors, new List<MultiDeviceParserInfo> { adapter });

            HwSystemConfig config = new HwSystemConfig();
            // Only one required version is given; the test expects a mismatch against it and a
            // separate missing-version error for the head's revision.
            config.FpgaVersions.LoadFpgaIndexData(new MemoryStream(Encoding.UTF8.GetBytes(
                "<DeviceVersions><Version hwId='233' minRev='0' maxRev='10' assembly='Head' value='02330400' /></DeviceVersions>")));
            // the head configuration InstrumentServices.BuildRhControllers gives an M1740A
            RhConfig rhConfig = new RhConfig() { ifPortConfig = RhIfPortConfig.Low, ifTarget = RhIfTarget.Default, txIfPortConfig = RhIfPortConfig.IfOnly,
                rxIfPortConfig = RhIfPortConfig.IfOnly, txLoPortConfig = RhLoPortConfig.TxRxCombined, rxLoPortConfig = RhLoPortConfig.TxRxCombined };
            RhController_M1740A_1 head = new RhController_M1740A_1(io, new CalDataManager(typeof(HwSystemConfig).Assembly), 0, session,
                null, null, new[] { new Shadow(60, 600, 45) }, rhConfig);
            head.Build(errors, config);

            // The message prints versions as numbers, so the leading zero of 02330400 is dropped.
            Assert.Contains("Fpga version mismatch: Head 0 [233.1 Requires: 2330400 - Found: 2330300]", errors);
            Assert.Contains("Unable to find required FPGA version for hwID: 233, rev: 1", errors);
            Assert.False(head.AllFpgaVersionsOk);
        }
    }
}
