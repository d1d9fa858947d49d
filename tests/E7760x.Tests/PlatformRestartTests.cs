/*
 * Covers calls that need a platform of their own and so build their own SimulatedPlatform outside
 * the shared collection. One test stores cal data and a board header, stops with the folder kept,
 * and starts a second platform on the same folder to read them back. The other checks that the
 * trace level filters messages, that self-tests pass, and that the final shutdown powers the
 * head's latch down and leaves the platform with no latches, cal data or head controller.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Agilent.Physics.Logging;
using Agilent.SAPhysics.VersionInformation;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// Calls that need a platform of their own: a restart on the same configuration folder, and the final shutdown.
    /// </summary>
    public class PlatformRestartTests
    {
        /// <summary>
        /// Builds the assembly UpdateAssemblyHeader takes; the slot chooses which board gets the
        /// header.
        /// </summary>
        private static HardwareAssembly Assembly(int slot, string header)
        {
            return new HardwareAssembly()
            {
                LocationInformation = new SerialBusLocation() { Slot = slot, SubAddress = 0 },
                IdentificationInformation = new AssemblyEepromHeader() { HeaderString = header }
            };
        }

        /// <summary>
        /// Asserts that exactly one assembly is listed and returns its header.
        /// </summary>
        private static string Header(PlatformE7760X platform)
        {
            ArrayList assemblies = new ArrayList();
            platform.GetHardwareAssemblies(assemblies);
            return ((HardwareAssembly)Assert.Single(assemblies)).IdentificationInformation.HeaderString;
        }

        private static double Value(PlatformE7760X platform, int number)
        {
            Assert.True(platform.GetCalFileValue(number, 0, out double value));
            return value;
        }

        [Fact]
        public void StoredCalDataAndTheBoardHeaderSurviveARestart()
        {
            // The trigger DAC, VVA and MOD_GAIN file numbers of the cal-data tests.
            int[] files = { 7165, 8023, 8122 };
            SimulatedPlatform first = new SimulatedPlatform("233.1");
            SimulatedPlatform second = null;
            try
            {
                // A fresh folder has no stored header, so placeholder fields are reported.
                Assert.Equal("-,-,-,-,-,-,040,-,-", Header(first.Platform));
                first.Platform.UpdateAssemblyHeader(Assembly(4, "233,1,M1740A,US12345678,3,A,RF Head,64"));
                // The stored header is read back with an extra trailing ",0" field.
                Assert.Equal("233,1,M1740A,US12345678,3,A,RF Head,64,0", Header(first.Platform));
                // Slot 3 holds no assembly; Assert.Throws requires exactly Exception, not a
                // subtype.
                Assert.Throws<Exception>(() => first.Platform.UpdateAssemblyHeader(Assembly(3, "233,1,M1740A,US1,3,A,RF Head,0")));
                foreach (int number in files)
                {
                    Assert.True(first.Platform.SetCalFileValue(number, 0, 6144));
                    first.Platform.WriteCalFile(number);
                }

                // The folder is kept so that the second platform starts on the stored data.
                first.Dispose(keepFolder: true);
                second = new SimulatedPlatform("233.1", first.ConfigFolder);
                Assert.True(second.Built, string.Join("; ", second.Errors));
                // Unlike a fresh build, the restart reports no board-header error.
                Assert.DoesNotContain(second.Errors, e => e.Contains("Board header"));
                Assert.Equal("233,1,M1740A,US12345678,3,A,RF Head,64,0", Header(second.Platform));
                foreach (int number in files)
                {
                    Assert.Equal(6144, Value(second.Platform, number));
                }
            }
            finally
            {
                (second ?? first).Dispose();
            }
        }

        [Fact]
        public void TraceLevelFiltersTheTraceSelfTestsPassAndShutdownEndsTheIO()
        {
            using (SimulatedPlatform sim = new SimulatedPlatform("233.1"))
            {
                PlatformE7760X platform = sim.Platform;
                RHSession head = sim.Head.RemoteHeadSession;
                SourceLevels level = PhysicsTrace.TraceLevel;
                TextWriter error = Console.Error;
                StringWriter trace = new StringWriter();
                // The trace is captured from Console.Error, and Console.Error and the trace level
                // are restored before the assertions run.
                Console.SetError(trace);
                foreach (SourceLevels set in new[] { SourceLevels.Information, SourceLevels.Warning })
                {
                    platform.SetTraceLevel(set);
                    new ServerDebugSupport(platform).ManageCalTable(7165, CalTableOp.Load, out _);
                }
                Console.SetError(error);
                platform.SetTraceLevel(level);
                // The load is traced at Information and filtered at Warning, so exactly one "Read
                // CalFile 7165" line appears.
                Assert.Single(trace.ToString().Split('\n'), line => line.Contains("Read CalFile 7165"));
                Assert.True(platform.RunSelfTests(5, "report.html"));

                // Reads the latch directly from the head session: 0xF before shutdown, 0 after it.
                Assert.Equal(0, head.ReadLatch(0x020, 4, out uint power));
                Assert.Equal(0xFu, power);
                platform.PlatformFinalShutdown();
                Assert.Equal(0, head.ReadLatch(0x020, 4, out power));
                Assert.Equal(0u, power);
                // After shutdown, latches, cal data, the head controller and head availability are
                // all gone.
                Assert.Empty(platform.GetAllLatchNames());
                Assert.Null(platform.GetLatch("RH FPGA_VER_0"));
                Assert.False(platform.GetCalFileValue(7165, 0, out _));
                Assert.Null(platform.InstrumentServices.GetRhController(0));
                Assert.False(platform.InstrumentServices.HwSystemConfig.HwAvailableVersion.HeadAvailable(0));
            }
        }
    }
}
