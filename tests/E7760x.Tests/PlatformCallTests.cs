/*
 * Makes the platform calls the physics server makes, on the shared M1740A platform: the latch
 * list, latch reads, writes and locks through both the platform and ServerDebugSupport, hardware
 * assembly discovery with FPGA and firmware programming into the head's flash, test points, and
 * thermometers. Results are checked against the simulated head directly, through its controller
 * and its RH session. Tests undo changes that others could see: the power latch ends at 0 and the
 * image file is deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Agilent.Physics.Logging;
using Agilent.PhysicsServices;
using Agilent.SAPhysics.AssemblyUpdate;
using Agilent.SAPhysics.VersionInformation;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The platform's public calls as the physics server makes them, on the shared M1740A platform.
    /// </summary>
    [Collection("M1740A platform")]
    public class PlatformCallTests
    {
        private readonly SimulatedPlatform m_sim;
        private readonly PlatformE7760X m_platform;
        private readonly ServerDebugSupport m_debug;

        /// <summary>
        /// xUnit passes in the one fixture of the collection, so these tests share the platform
        /// with the cal-data tests.
        /// </summary>
        public PlatformCallTests(M1740APlatform fixture)
        {
            m_sim = fixture.Sim;
            m_platform = m_sim.Platform;
            m_debug = new ServerDebugSupport(m_platform);
        }

        [Fact]
        public void LatchesAreListedReadWrittenAndLockedThroughThePlatformAndTheDebugSupport()
        {
            const string power = "RH MODEM_TX_POWER_0", none = "RH NO_SUCH_0";
            List<string> names = m_platform.GetAllLatchNames();
            Assert.Contains(power, names);
            Assert.True(m_debug.GetLatchNames(out string[] listed));
            // The debug list holds the same names in the same order as the platform's list.
            Assert.Equal(names, listed);
            Assert.Equal(0x02330300ul, m_platform.GetLatch("RH FPGA_VER_0").Value);
            Assert.Equal(1ul, m_platform.GetLatch("RH BD_BOARD_VERSION_0").Value);

            IPimLatchAccess latch = m_platform.GetLatch(power);
            latch.Set(5);
            Assert.True(m_debug.ReadLatch(power, out ulong value));
            Assert.Equal(5ul, value);
            Assert.True(m_debug.WriteLatchLock(power, true));
            Assert.True(latch.Lock);
            // While the latch is locked, the head's own setter leaves it at 5, whereas a debug
            // write of 7 still goes through.
            m_sim.Head.SetModemTxPower(9);
            Assert.Equal(5, m_sim.Head.GetModemTxPower());
            Assert.True(m_debug.WriteLatch(power, 7));
            Assert.Equal(7, m_sim.Head.GetModemTxPower());
            Assert.True(m_debug.ReadLatchLock(power, out bool locked) && locked);
            latch.Lock = false;
            // Once unlocked, the head's setter takes effect again; this also returns the power
            // latch to 0 for later tests.
            m_sim.Head.SetModemTxPower(0);
            Assert.True(m_debug.ReadLatchLock(power, out locked) && !locked);
            Assert.Equal(0ul, latch.Value);

            Assert.Contains("BD WRITE_LDOC", names);
            // Writing this latch produces LatchDocument.csv: a header line and one line per listed
            // latch, each with its name quoted.
            Assert.True(m_debug.WriteLatch("BD WRITE_LDOC", 1));
            string[] document = File.ReadAllLines(Path.Combine(m_sim.ConfigFolder, "LatchDocument.csv"));
            Assert.Equal(names.Count + 1, document.Length);
            Assert.Equal("Name,Device,Access,Size,Address,Bit,Width", document[0]);
            Assert.Contains(document, line => line.StartsWith("\"" + power + "\","));

            // For an unknown name, GetLatch returns null and each debug call returns false without
            // throwing.
            Assert.Null(m_platform.GetLatch(none));
            Assert.False(m_debug.WriteLatch(none, 1));
            Assert.False(m_debug.ReadLatch(none, out _));
            Assert.False(m_debug.WriteLatchLock(none, true));
            Assert.False(m_debug.ReadLatchLock(none, out _));
        }

        [Fact]
        public void AssembliesAreListedAndTheHeadsFpgaAndFirmwareProgrammed()
        {
            ArrayList assemblies = new ArrayList();
            m_platform.GetHardwareAssemblies(assemblies);
            HardwareAssembly head = Assert.IsType<HardwareAssembly>(Assert.Single(assemblies));
            SerialBusLocation location = Assert.IsType<SerialBusLocation>(head.LocationInformation);
            // The single assembly found is the head, at slot 4, subaddress 0.
            Assert.Equal((4, 0), (location.Slot, location.SubAddress));

            List<string> errors = new List<string>();
            ArrayList targets = new ArrayList();
            // The head yields two programmable targets, the FPGA and the firmware, and their
            // specifier "4.0" joins slot and subaddress.
            m_platform.FindProgramableAssemblies(errors, targets);
            Assert.Empty(errors);
            TargetAssembly[] found = targets.Cast<TargetAssembly>().ToArray();
            Assert.Equal(new[] { ("4.0", "Head", "233.1", "02.33.03.00"), ("4.0", "Head FW", "233.1", "12.33.03.01") },
                found.Select(t => (t.TargetSpecifier, t.TargetDescription, t.TargetHardwareIdRev, t.TargetRevision)));

            RHSession session = m_sim.Head.RemoteHeadSession;
            // A fixed seed makes the images the same on every run; the firmware image is the 16 KB
            // boot loader plus 3000 bytes.
            Random random = new Random(7);
            byte[] fpga = new byte[5000], firmware = new byte[0x4000 + 3000];
            random.NextBytes(fpga);
            random.NextBytes(firmware);
            string file = Path.Combine(m_sim.ConfigFolder, "image.bit");
            File.WriteAllBytes(file, fpga);
            // The same ProgramFpga call handles both targets, and the target decides which flash
            // is written.
            Assert.True(m_platform.ProgramFpga(found[0], file));
            File.WriteAllBytes(file, firmware);
            Assert.True(m_platform.ProgramFpga(found[1], file));
            File.Delete(file);

            byte[] read = new byte[1000];
            // 5000 is a multiple of 1000, so each chunk read back is full.
            for (uint at = 0; at < fpga.Length; at += 1000)
            {
                Assert.Equal(0, session.ReadFlash(RH_Flash.FPGA, at, 1000, read, 0));
                Assert.Equal(fpga.Skip((int)at).Take(1000), read);
            }
            // the firmware without its 16 KB boot loader, its first word cleared by the update
            Assert.Equal(0, session.ReadFlash(RH_Flash.APP, 0x4000, 1000, read, 0));
            Assert.Equal(new byte[4].Concat(firmware.Skip(0x4004).Take(996)), read);
            // Reading from offset 0x4000 + 2000 returns the last 1000 bytes of the image, from
            // 0x4000 + 2000 to 0x4000 + 3000.
            Assert.Equal(0, session.ReadFlash(RH_Flash.APP, 0x4000 + 2000, 1000, read, 0));
            Assert.Equal(firmware.Skip(0x4000 + 2000), read);

            // After programming, the head's versions no longer show a mismatch.
            m_platform.CheckForSpecificErrors(out bool mismatch);
            Assert.False(mismatch);
        }

        [Fact]
        public void TestPointsAreListedAndAKnownOneMeasured()
        {
            string[] points = m_platform.FindAllTestPoints();
            Assert.Equal(30, points.Length);
            Assert.Contains("RH_ALOG_VMON_P10V_0", points);
            Assert.True(m_platform.MeasureTestPoint("RH_ALOG_VMON_P10V_0", out double volts));
            Assert.Equal(0.0, volts);
            // An unknown point returns false and leaves volts at 0.
            Assert.False(m_platform.MeasureTestPoint("RH_ALOG_NONE_0", out volts));
            Assert.Equal(0.0, volts);
        }

        [Fact]
        public void ThermometersGiveTheHeadsShadowTemperature()
        {
            // Updates the head's temperature so the platform has a value to report.
            m_sim.Head.GetTemperatureValue(true);
            m_platform.UpdateThermometersAndTemperatures(out string[] thermometers, out double[] temperatures);
            Assert.Equal(new[] { "TEMP_SENSOR", "MH_RX_1", "MH_RX_2" }, thermometers.Take(3));
            // The array has one slot more than MAX_RH; slot 1 carries the head's 25.0 and slot 2
            // stays 0.
            Assert.Equal(HwSystemConfig.MAX_RH + 1, temperatures.Length);
            Assert.Equal(25.0, temperatures[1], 6);
            Assert.Equal(0.0, temperatures[2]);
        }
    }
}
