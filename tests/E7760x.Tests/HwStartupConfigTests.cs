/*
 * Checks HwStartupConfig. SetModelAndOptions turns a model string and option strings into enabled
 * and expected boards. LoadInitialHwAssignments reads head and LO assignments from
 * HwAssignments.xml in the E7760X_CONFIG_DIR folder when that file exists and from a shipped
 * resource otherwise. The assignment test sets and clears the process-wide variable itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    public class HwStartupConfigTests
    {
        private static HwStartupConfig Start(string model, params string[] options)
        {
            HwStartupConfig config = new HwStartupConfig();
            config.SetModelAndOptions(model, options);
            return config;
        }

        [Fact]
        public void ModelsSelectTheirBoardsAndAnUnknownTestModelThrows()
        {
            // Of the two models, only the B model enables the add-on reference.
            Assert.True(Start("E7760B").AddOnReference.Enabled);
            Assert.False(Start("E7760A").AddOnReference.Enabled);

            // "SIM" here and "sim" below both turn on IO simulation.
            HwStartupConfig testLo = Start("TEST_LO", "SIM");
            Assert.Equal(HwSystemConfig.InstrumentModel.TESTHARNESS_LO, testLo.Model);
            Assert.True(testLo.Lo(0).Enabled && testLo.Lo(1).Enabled);
            Assert.False(testLo.ModDemod.Enabled || testLo.HeadIF.Enabled || testLo.RfHead(0).Enabled);
            Assert.True(testLo.IsIOSimulation);
            Assert.Equal(HwSystemConfig.InstrumentModel.TESTHARNESS_HEADIF2, Start("TESTHEADIF2").Model);

            // An unknown test-harness model throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => Start("TESTOTHER"));
        }

        [Fact]
        public void OptionsEnableSimulationHeadsLosAndPorts()
        {
            HwStartupConfig sim = Start("E7760B", "sim");
            Assert.True(sim.IsIOSimulation);
            // Simulation alone leaves head 0 and the IF ports off.
            Assert.False(sim.RfHead(0).Enabled);
            Assert.False(sim.IFPortsEnabled);

            HwStartupConfig rf4 = Start("E7760B", "RF4", "RF2");
            Assert.True(rf4.RfHead(0).Enabled);
            // With RF4 both LO 2 and LO 3 are expected; with RF3 below only LO 2 is.
            Assert.True(rf4.Lo(2).Expected && rf4.Lo(3).Expected);
            Assert.True(rf4.IFPortsEnabled);

            HwStartupConfig cal = Start("E7760B", "CAL", "NRH");
            Assert.False(cal.RfHead(0).Enabled);
            // CAL enables LO 2 without expecting it.
            Assert.True(cal.Lo(2).Enabled && !cal.Lo(2).Expected);
            Assert.True(cal.Allow1740 && cal.RFBlankingEnabled);

            HwStartupConfig rf3 = Start("E7760A", "RF3");
            Assert.True(rf3.RfHead(0).Enabled && rf3.Lo(2).Expected);
            Assert.False(rf3.Lo(3).Expected);

            HwStartupConfig noIf = Start("E7760B", "CAL", "NIF");
            // NIF also turns off head 0 and LO 2, and NMD turns off ModDemod, head IF, LO 0 and
            // the add-on reference as well.
            Assert.False(noIf.HeadIF.Enabled || noIf.RfHead(0).Enabled || noIf.Lo(2).Enabled);

            HwStartupConfig noModDemod = Start("E7760B", "CAL", "NMD");
            Assert.False(noModDemod.ModDemod.Enabled || noModDemod.HeadIF.Enabled || noModDemod.Lo(0).Enabled || noModDemod.AddOnReference.Enabled);
        }

        [Fact]
        public void HardwareAssignmentsComeFromTheOverrideFileElseTheShippedResource()
        {
            string folder = Path.Combine(Path.GetTempPath(), "e7760x-assign-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Set before any config is created; cleared in finally so later tests see it unset.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", folder);
            try
            {
                List<string> errors = new List<string>();
                HwStartupConfig shipped = new HwStartupConfig();
                shipped.LoadInitialHwAssignments(errors);
                Assert.Empty(errors);
                // With no override file, the shipped assignments enable head 7 and keep LO 2
                // internal.
                Assert.True(shipped.RfHead(7).Enabled);
                Assert.False(shipped.IsExteralLo(2));

                HardwareAssignments assignments = new HardwareAssignments();
                assignments.RhEnabled[1] = true;
                assignments.RhDiag[1] = "diag1";
                assignments.ExtLoAddress[2] = "TCPIP::lo2";
                assignments.ExtLoSim[2] = true;
                using (Stream stream = File.Create(Path.Combine(folder, "HwAssignments.xml")))
                {
                    new XmlSerializer(typeof(HardwareAssignments)).Serialize(stream, assignments);
                }

                HwStartupConfig overridden = new HwStartupConfig();
                overridden.LoadInitialHwAssignments(errors);
                Assert.Empty(errors);
                // The override replaces the shipped set: head 0 is off, head 1 is on with its diag
                // string as Resource, and LO 2 is external and simulated.
                Assert.False(overridden.RfHead(0).Enabled);
                Assert.True(overridden.RfHead(1).Enabled);
                Assert.Equal("diag1", overridden.RfHead(1).Resource);
                Assert.True(overridden.IsExteralLo(2) && overridden.Lo(2).HackSim);
                Assert.False(overridden.IsExteralLo(3));

                // A truncated override file adds one error instead of throwing.
                File.WriteAllText(Path.Combine(folder, "HwAssignments.xml"), "<HardwareAssignments><RhEnabled>");
                new HwStartupConfig().LoadInitialHwAssignments(errors);
                Assert.Single(errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", null);
                Directory.Delete(folder, true);
            }
        }
    }
}
