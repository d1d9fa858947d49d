/*
 * Tests the cal-file stack from definition to loaded data. An XML definition is built in memory
 * and passed to CalFileXmlCreator.CreateCalFiles, and the files it creates are registered with a
 * CalDataManager and then loaded by StartupLoadCalFiles. NewManager points each manager at a
 * per-instance temporary folder through the process-wide E7760X_CONFIG_DIR variable, and Dispose
 * clears that variable and deletes the folder, so these tests must run one at a time. Default data
 * comes from embedded resources, with a primary subfolder searched before the root. A MemoryFlash
 * stands in for a head's flash where flash storage is tested.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.CalFiles.XmlCreator;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The named collection makes xUnit run this class serially with any other class in the same
    /// collection, because the config directory variable is shared by the whole process.
    /// </summary>
    [Collection("E7760X_CONFIG_DIR")]
    public class CalFileTests : IDisposable
    {
        /// <summary>
        /// Head folder name passed to CreateCalFiles; files stored for head 0 land under
        /// m_configDir in this folder, as StoredPath builds it.
        /// </summary>
        private const string HEAD0 = "M1740A_SLOT_0";
        /// <summary>
        /// xUnit constructs the class once per test, and each instance gets a new Guid folder, so
        /// files stored by one test cannot feed another.
        /// </summary>
        private readonly string m_configDir;
        private readonly CalFileDefaultStream m_defaults;

        public CalFileTests()
        {
            m_configDir = Path.Combine(Path.GetTempPath(), "e7760x-calfiles-" + Guid.NewGuid().ToString("N"));
            // Test defaults: CalData/RH233_1/HEAD_A.cal (primary), CalData/HEAD_A.cal and CalData/HEAD_B.cal (secondary).
            m_defaults = new CalFileDefaultStream(typeof(CalFileTests).Assembly, "E7760x.Tests.CalData.");
            // With the primary subfolder set, a file found there is used before one at the
            // resource root; the first test expects HEAD_A from the subfolder and HEAD_B from the
            // root.
            m_defaults.SetPrimarySubDirectory("RH233_1");
        }

        public void Dispose()
        {
            // Clears the variable before deleting the folder, so a later manager cannot pick up
            // this test's path.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", null);
            if (Directory.Exists(m_configDir))
            {
                Directory.Delete(m_configDir, true);
            }
        }

        /// <summary>
        /// kind must name a CalFileKind value such as Factory, Alignment or Output; anything else
        /// is reported and skipped, as BadDefinitionElementsAreReportedAndSkipped shows.
        /// </summary>
        private static string Def(int number, string name, int rows, int cols, string kind, int subTables = 1)
        {
            return string.Format("<CalFile number=\"{0}\" name=\"{1}\" rows=\"{2}\" cols=\"{3}\" subTables=\"{4}\" kind=\"{5}\" />", number, name, rows, cols, subTables, kind);
        }

        private static MemoryStream Definition(params string[] elements)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes("<CalFiles>" + string.Concat(elements) + "</CalFiles>"));
        }

        private CalDataManager NewManager()
        {
            // Set before construction; the tests expect the manager to store its files under
            // m_configDir.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", m_configDir);
            return new CalDataManager(typeof(CalFileTests).Assembly);
        }

        /// <summary>
        /// A new manager with the definition's files (head 0, on disk or in flash) registered and loaded.
        /// </summary>
        private CalDataManager Load(MemoryStream definition, ConcurrentBag<string> errors = null, ISmartFlash flash = null, bool reportAlignment = false)
        {
            CalDataManager cm = NewManager();
            List<string> errList = new List<string>();
            // The trailing arguments are file-number offset 0, flash storage (true only when a
            // flash is passed) and logical id 0.
            List<CalFile> files = CalFileXmlCreator.CreateCalFiles(definition, cm.BasePath, HEAD0, m_defaults, errList, 0, flash != null, 0);
            foreach (CalFile file in files)
            {
                ((CalFileArray)file).Flash = flash;
            }
            cm.AddFilesToCalManager(files, errList);
            // Registration problems fail the test before loading, so load errors can be checked
            // separately.
            Assert.Empty(errList);
            cm.StartupLoadCalFiles(reportAlignment, errors ?? new ConcurrentBag<string>(), files);
            return cm;
        }

        private string StoredPath(string name)
        {
            // The on-disk path of a head-0 file, which
            // StartupReportsUnreadableDataAndMissingAlignments writes to directly.
            return Path.Combine(m_configDir, HEAD0, name + ".cal");
        }

        [Fact]
        public void NothingStoredLoadsPrimaryThenSecondaryDefaultElseZeros()
        {
            // HEAD_A has a primary default, HEAD_B only a secondary one and HEAD_C none, so each
            // load path is taken once.
            CalDataManager cm = Load(Definition(Def(8010, "HEAD_A", 3, 2, "Factory"), Def(8011, "HEAD_B", 2, 2, "Factory"), Def(8012, "HEAD_C", 2, 2, "Alignment")));

            CalFile a = cm.CalFiles[8010];
            Assert.True(a.LoadedFromDefault);
            // A 3x2 table holds 6 values. The default fills the first four in row-major order
            // (rows 0 and 1) and the rest stay 0, so ValidRowSize is 2 and a[1,1] is a[3] = 4.
            Assert.Equal(new double[] { 1, 2, 3, 4, 0, 0 }, Enumerable.Range(0, a.Size).Select(i => a[i]));
            Assert.Equal(4, a[1, 1]);
            Assert.Equal(2, a.ValidRowSize);
            Assert.Equal(2, a.ValidColSize);
            // Temperature and version come from the default file as well as its data.
            Assert.Equal(31, a.Temperature);
            Assert.Equal(2, a.Version);

            CalFile b = cm.CalFiles[8011];
            Assert.True(b.LoadedFromDefault);
            Assert.Equal(6, b[0, 1]);

            CalFile c = cm.CalFiles[8012];
            Assert.True(c.LoadedFromDefault);
            // With no default found, the file is still flagged as loaded from default but holds
            // zeros.
            Assert.All(Enumerable.Range(0, c.Size), i => Assert.Equal(0, c[i]));
            Assert.Equal(2, c.ValidRowSize);
            // The test expects both diagnostics to report a requirement once the alignment and
            // factory files were filled from defaults.
            Assert.True(cm.DiagnosticInfoAlignmentsRequired());
            Assert.True(cm.DiagnosticInfoFactoryCalRequired());
        }

        [Fact]
        public void FlashFilesRoundTripAndErasedFlashHoldsNothing()
        {
            MemoryFlash flash = new MemoryFlash();
            // A lambda is used so that each load gets a fresh stream; the 200x4 alignment file is
            // the one the test writes.
            Func<MemoryStream> definition = () => Definition(Def(8010, "HEAD_A", 3, 2, "Factory"), Def(8011, "HEAD_B", 200, 4, "Alignment"), Def(8012, "HEAD_C", 2, 2, "Output"));
            CalDataManager cm = Load(definition(), flash: flash);
            CalFileArray a = (CalFileArray)cm.CalFiles[8010], b = (CalFileArray)cm.CalFiles[8011], c = (CalFileArray)cm.CalFiles[8012];
            // After the first load only the factory file is expected to be a flash file, and the
            // alignment and output files start from defaults.
            Assert.True(a.IsFlashFile && b.LoadedFromDefault && c.LoadedFromDefault);

            b[1, 3] = -42.5;
            b.Update();
            // Update went to the flash only, because no head folder was created under the config
            // dir.
            Assert.False(Directory.Exists(Path.Combine(m_configDir, HEAD0)));

            // A second manager on the same MemoryFlash reads the stored value back, while the
            // factory file, which was never updated, still comes from defaults.
            CalDataManager cm2 = Load(definition(), flash: flash);
            Assert.False(cm2.CalFiles[8011].LoadedFromDefault);
            Assert.Equal(-42.5, cm2.CalFiles[8011][1, 3]);
            Assert.True(cm2.CalFiles[8010].LoadedFromDefault);

            // LoadDefaultData with true reverts 8011 to defaults, and the next load shows that
            // nothing stored for it is left in flash.
            cm2.LoadDefaultData(8011, true);
            Assert.True(Load(definition(), flash: flash).CalFiles[8011].LoadedFromDefault);
        }

        [Fact]
        public void OneDefinitionStreamServesTwoHeadsAtTheirOffsets()
        {
            CalDataManager cm = NewManager();
            List<string> errList = new List<string>();
            MemoryStream definition = Definition(Def(8010, "HEAD_A", 3, 2, "Factory"), Def(8011, "HEAD_B", 2, 2, "Factory"));
            List<CalFile> head0 = CalFileXmlCreator.CreateCalFiles(definition, cm.BasePath, HEAD0, m_defaults, errList, 0, false, 0);
            // The same stream is read again for head 1 with offset 200 and logical id 1, which
            // turns 8010 into 8210.
            List<CalFile> head1 = CalFileXmlCreator.CreateCalFiles(definition, cm.BasePath, "M1740A_SLOT_1", m_defaults, errList, 200, false, 1);
            Assert.Equal(new[] { 8010, 8011 }, head0.Select(f => f.FileNumber));
            Assert.Equal(new[] { 8210, 8211 }, head1.Select(f => f.FileNumber));
            cm.AddFilesToCalManager(head0, errList);
            cm.AddFilesToCalManager(head1, errList);
            Assert.Empty(errList);

            // Adding the same files again reports one error per duplicate number and keeps the
            // objects registered first.
            cm.AddFilesToCalManager(head1, errList);
            Assert.Equal(2, errList.Count);
            Assert.Equal(4, cm.CalFiles.Count);
            Assert.Same(head1[0], cm.CalFiles[8210]);

            // the heads' files of one name are stored apart
            cm.StartupLoadCalFiles(false, new ConcurrentBag<string>(), null);
            // Head 1's HEAD_A is written under its own head folder, and head 0's path for the same
            // name stays empty.
            cm.SetCalFileValue(8210, 0, 9);
            cm.WriteCalFile(8210);
            Assert.True(File.Exists(Path.Combine(m_configDir, "M1740A_SLOT_1", "HEAD_A.cal")));
            Assert.False(File.Exists(StoredPath("HEAD_A")));
        }

        [Fact]
        public void BadDefinitionElementsAreReportedAndSkipped()
        {
            List<string> errList = new List<string>();
            // The non-numeric number and the unknown kind each add one error and are dropped,
            // which leaves only GOOD.
            List<CalFile> files = CalFileXmlCreator.CreateCalFiles(
                Definition("<CalFile number=\"x\" name=\"BAD_NUMBER\" rows=\"1\" cols=\"1\" kind=\"Factory\" />",
                           Def(8011, "BAD_KIND", 1, 1, "Other"), Def(8012, "GOOD", 1, 1, "Output")),
                m_configDir, HEAD0, m_defaults, errList, 0, false, 0);
            Assert.Equal("GOOD", Assert.Single(files).FileName);
            Assert.Equal(CalFileKind.Output, files[0].Kind);
            Assert.Equal(2, errList.Count);
        }

        [Fact]
        public void StartupReportsUnreadableDataAndMissingAlignments()
        {
            Directory.CreateDirectory(Path.Combine(m_configDir, HEAD0));
            // A stored file with only this line cannot supply HEAD_A's data.
            File.WriteAllText(StoredPath("HEAD_A"), "version=1\n");
            ConcurrentBag<string> errors = new ConcurrentBag<string>();
            // With reportAlignment true, the alignment file that has no stored data is also
            // expected to be reported.
            CalDataManager cm = Load(Definition(Def(8010, "HEAD_A", 3, 2, "Factory"), Def(8011, "HEAD_B", 2, 2, "Alignment")), errors, reportAlignment: true);

            Assert.Equal(2, errors.Count);
            Assert.Contains(errors, e => e.Contains("8010"));
            Assert.Contains(errors, e => e.Contains("8011"));
            Assert.False(cm.AllCalDataLoadedOk);
            Assert.False(cm.AllAlignmentDataLoadedOk);
            // After the failed stored read, index 0 holds 1, the same value the first test gets
            // from the default.
            Assert.Equal(1, cm.CalFiles[8010][0]);
            // A direct read of the bad stored file throws rather than falling back to defaults.
            Assert.Throws<IOException>(() => cm.ReadCalFile(8010));
        }

        [Fact]
        public void GenericAttenOverridesMatchWithinTolerance()
        {
            Directory.CreateDirectory(m_configDir);
            string csv = Path.Combine(m_configDir, "atten.csv");
            // The first two columns of each row are matched against the two numbers given, and the
            // remaining fields are returned.
            File.WriteAllText(csv, "1000,10,A,B\n2000,20,C,D,E\n");

            // 2000.5 and 20.05 match the 2000,20 row within tolerance, while 2002 (first key) and
            // 20.2 (second key) are too far and give null.
            Assert.Equal(new[] { "C", "D", "E" }, CommonCompensator.GetGenericAttenOverrides(csv, 2000.5, 20.05));
            Assert.Null(CommonCompensator.GetGenericAttenOverrides(csv, 2002, 20));
            Assert.Null(CommonCompensator.GetGenericAttenOverrides(csv, 2000, 20.2));
        }
    }
}
