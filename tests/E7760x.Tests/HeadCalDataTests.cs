/*
 * Loads cal-file definitions and default data shipped as embedded resources of the plugin assembly
 * and checks what head-specific code reads from them. Create makes files the way they are made per
 * head: base-box files use logical id -1 and folder BB, and head files use folder SLOT_n with
 * numbers shifted by 200 per logical id. MemoryFlash keeps an erased 1 MiB flash image in memory
 * for flash-backed sets. The trigger test stores a threshold through one SimulatedPlatform, keeps
 * its config folder and reopens it to read the value back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.CalFiles.XmlCreator;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.E7760x;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// A head's CAL flash in memory, erased at the start.
    /// </summary>
    internal class MemoryFlash : ISmartFlash
    {
        /// <summary>
        /// 1 &lt;&lt; 20 bytes preset to 0xFF, the erased state; the load tests expect a fresh
        /// image to hold no stored files.
        /// </summary>
        private readonly byte[] m_bytes = Enumerable.Repeat((byte)0xFF, 1 << 20).ToArray();

        public void WriteEraseVerify(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite, uint retryAttempts)
        {
            // retryAttempts is not used, and the copy is the whole erase, write and verify.
            Array.Copy(data, startIndex, m_bytes, address, numberOfBytesToWrite);
        }

        public void Read(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead, uint retryAttempts)
        {
            Array.Copy(m_bytes, address, data, startIndex, numberOfBytesToRead);
        }
    }

    /// <summary>
    /// The heads' trigger DAC file, cal-file definitions of a head at LogicalId 1 and the cable-loss redirects.
    /// </summary>
    public class HeadCalDataTests : IDisposable
    {
        /// <summary>
        /// Definition XML and default data are read from the assembly that holds RhCompensator.
        /// </summary>
        private static readonly Assembly Plugin = typeof(RhCompensator).Assembly;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "e7760x-headcal-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", null);
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        /// <summary>
        /// The files of a shipped definition, as StorageController creates them for a head (logicalId -1: base box).
        /// </summary>
        private static List<CalFile> Create(CalDataManager cm, string definition, CalFileDefaultStream defaults, int logicalId, bool isFlash, List<string> errors)
        {
            using (Stream xml = Plugin.GetManifestResourceStream("Keysight.ObtPhysics.NG.xml." + definition + ".xml"))
            {
                // The base box (logicalId -1) gets offset 0 like head 0, and head n gets n * 200,
                // so at logical id 1 file 8010 becomes 8210.
                return CalFileXmlCreator.CreateCalFiles(xml, cm.BasePath, logicalId < 0 ? "BB" : "SLOT_" + logicalId, defaults, errors, Math.Max(0, logicalId) * 200, isFlash, logicalId);
            }
        }

        private CalDataManager NewManager()
        {
            // Set before construction so the manager stores files in this test's folder.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", m_folder);
            return new CalDataManager(Plugin);
        }

        [Theory]
        [InlineData("233.1")]
        [InlineData("213.0")]
        public void TriggerThresholdChangesOnlyTheAskValueAndIsStored(string head)
        {
            SimulatedPlatform sim = new SimulatedPlatform(head);
            // Each head owns three consecutive values of file 7165, starting at LogicalId * 3; the
            // first is the one UpdateRhTriggerDacThreshold sets.
            int index = sim.Head.LogicalId * 3;
            double[] values;
            try
            {
                // Fills the two values after the threshold so the test can show that the update
                // leaves them alone.
                Assert.True(sim.Platform.SetCalFileRangeValue(7165, index + 1, index + 3, new double[] { 11, 22 }));
                sim.Platform.UpdateRhTriggerDacThreshold(0, 777);
                Assert.Equal(777u, sim.Platform.QueryRhTriggerDacThreshold(0));
                Assert.True(sim.Platform.GetCalFileRangeValue(7165, index, index + 3, out values));
                Assert.Equal(new double[] { 777, 11, 22 }, values);
            }
            finally
            {
                // keepFolder leaves the config folder in place so the second platform reads what
                // the first one stored.
                sim.Dispose(keepFolder: true);
            }
            using (SimulatedPlatform again = new SimulatedPlatform(head, sim.ConfigFolder))
            {
                Assert.Equal(777u, again.Platform.QueryRhTriggerDacThreshold(0));
                Assert.True(again.Platform.GetCalFileRangeValue(7165, index, index + 3, out values));
                Assert.Equal(new double[] { 777, 11, 22 }, values);
            }
        }

        [Theory]
        [InlineData(233, "RH233_1", "CalFilesHead_M1740A_1", "CalFilesHeadNoFlash_M1740A_1", 8, 24e9)]
        [InlineData(213, "RH213", "CalFilesHead213", "CalFilesHeadNoFlash213", 4, 24.5e9)]
        public void DefinitionsGiveTheReadersOfAHeadAtLogicalIdOneTheirFilesAt200On(int hwId, string defaultsFolder, string flashSet, string otherSet, int channels, double rfMin)
        {
            CalDataManager cm = NewManager();
            CalFileDefaultStream defaults = new CalFileDefaultStream(Plugin, "Keysight.ObtPhysics.NG.DefaultData.");
            defaults.SetPrimarySubDirectory(defaultsFolder);
            List<string> errors = new List<string>();
            List<CalFile> files = Create(cm, "PA_CalFilesSource", cm.CalFileBaseBoxDefaultStream, -1, false, errors)
                .Concat(Create(cm, "PA_CalFilesReceiver", cm.CalFileBaseBoxDefaultStream, -1, false, errors)).ToList();
            MemoryFlash flash = new MemoryFlash();
            // Each head type has a flash-backed set and a disk-backed set; both are created at
            // logical id 1 and compared with the same set at id 0.
            foreach ((string set, bool isFlash) in new[] { (flashSet, true), (otherSet, false) })
            {
                List<CalFile> head1 = Create(cm, set, defaults, 1, isFlash, errors);
                Assert.Equal(Create(cm, set, defaults, 0, isFlash, errors).Select(f => f.FileNumber + 200), head1.Select(f => f.FileNumber));
                // With the 200 offset, every head-1 number falls in 8200..8399.
                Assert.All(head1, f => Assert.InRange(f.FileNumber, 8200, 8399));
                Assert.All(head1, f => Assert.Equal(isFlash, ((CalFileArray)f).IsFlashFile));
                // A single MemoryFlash serves all flash-backed files, and disk-backed files get no
                // flash.
                head1.ForEach(f => ((CalFileArray)f).Flash = isFlash ? flash : null);
                files.AddRange(head1);
            }
            cm.AddFilesToCalManager(files, errors);
            ConcurrentBag<string> loadErrors = new ConcurrentBag<string>();
            cm.StartupLoadCalFiles(false, loadErrors, null);
            Assert.Empty(loadErrors);
            // Value 3 of file 7165 is head 1's threshold slot (1 * 3), so the reader built below
            // should report 42 for TrigDacAsk.
            Assert.True(cm.SetCalFileValue(7165, 3, 42));

            RhConfig config = new RhConfig { ifPortConfig = RhIfPortConfig.Low, ifTarget = RhIfTarget.Default, txIfPortConfig = RhIfPortConfig.IfOnly, rxIfPortConfig = RhIfPortConfig.IfOnly, txLoPortConfig = RhLoPortConfig.TxRxCombined };
            IRhRfResponseCalData data = hwId == 233 ? new RhRfResponseCalData_M1740A_1(cm, 1, 233, 1, config) : new RhRfResponseCalDataDouble(cm, 1, 213, 0, config);
            data.Build(errors);
            Assert.Empty(errors);
            data.QueryChannelDefinition(AlignConstants.HeadChannels.Channel1, AlignConstants.HeadConverterType.UC, out AlignConstants.HeadChannelFreqDef channel);
            // Channel count and minimum RF frequency are expected per head type: 8 and 24 GHz for
            // 233, 4 and 24.5 GHz for 213.
            Assert.Equal((channels, rfMin), (data.SourceChannels, channel.RfMinFrequency));
            Assert.Equal(42u, data.QueryTriggerDac(RhTrigDacType.TrigDacAsk));
            // The test also expects file 208200 to be registered once Build has run.
            Assert.True(cm.CalFiles.ContainsKey(208200));
        }

        [Fact]
        public void CableLossRedirectsTakeTheHeadFromTheColumnAndItsTableByHwId()
        {
            CalDataManager cm = NewManager();
            List<string> errors = new List<string>();
            CalFileDefaultStream defaults = new CalFileDefaultStream(Plugin, "Keysight.ObtPhysics.NG.DefaultData.");
            // Head 0 gets the 213 set and head 1 the other no-flash set, so the redirect has to
            // choose a table per head.
            cm.AddFilesToCalManager(Create(cm, "CalFilesHeadNoFlash213", defaults, 0, false, errors), errors);
            cm.AddFilesToCalManager(Create(cm, "CalFilesHeadNoFlash_M1740A_1", defaults, 1, false, errors), errors);
            cm.StartupLoadCalFiles(false, new ConcurrentBag<string>(), null);
            Assert.Empty(errors);

            // Redirect indexes are row * MAX_RH + head, so 2 * heads + 1 means row 2 of head 1.
            int heads = HwSystemConfig.MAX_RH;
            int[] hwIds = new int[heads];
            hwIds[0] = 213;
            hwIds[1] = 233;
            // hwIds gives each head column a hardware id, and the dictionary picks the base file
            // for that id. Head 1 (233) uses 8191 + 200 = 8391, which is why the write shows up at
            // 8391 index 2.
            CalFileCableLossRedirect uc = new CalFileCableLossRedirect(cm, 7131, hwIds, new Dictionary<int, int> { { 213, 8181 }, { 233, 8191 } });
            uc.SetValue(2 * heads + 1, 1500);
            Assert.Equal(1500, cm.CalFiles[8391][2]);
            Assert.Equal(1500, uc.GetValue(2 * heads + 1));
            // Row 2 of head 0 reads 0 because nothing was written to its table there.
            Assert.Equal(0, uc.GetValue(2 * heads));

            // no head at column 2; the M1740A table ends at row 20
            uc.SetValue(2 * heads + 2, 9);
            uc.SetValue(30 * heads + 1, 9);
            Assert.Equal(0, uc.GetValue(2 * heads + 2));
            Assert.Equal(0, uc.GetValue(30 * heads + 1));
            // Row 30 of head 0 lies within the 213 table, so the write lands at 8181 index 30.
            uc.SetValue(30 * heads, 9);
            Assert.Equal(9, cm.CalFiles[8181][30]);
        }
    }
}
