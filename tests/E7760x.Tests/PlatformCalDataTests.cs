/*
 * Runs the platform's cal files through two routes, the cal-data access and ServerDebugSupport:
 * single values and ranges, store, load, clear, default and import of one file, each reset type,
 * and store-all with the zip backups. All tests in the "M1740A platform" collection get the same
 * SimulatedPlatform, so stored and in-memory cal data carry over from one test to the next. For
 * that reason each test ends by defaulting the files it touched and purging their stored data,
 * because later tests expect defaults such as VVA at 64000. File, Value and Manage are thin
 * wrappers, and Value and Manage assert success so that a failed call fails the test where it is
 * made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Agilent.PhysicsServices;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// Cal files through the platform's cal-data access and the debug support, on the shared M1740A platform:
    /// the base box's trigger DAC (alignment), a head file in the head's flash (factory) and head files on disk.
    /// Each test leaves every file at its default with nothing stored.
    /// </summary>
    [Collection("M1740A platform")]
    public class PlatformCalDataTests
    {
        /// <summary>
        /// Cal file numbers, used both as keys of CalFiles and as the table argument of the debug
        /// calls. Passing the negative of a number to ManageCalTable with Default also removes that
        /// file's stored data, as the second test shows.
        /// </summary>
        private const int TRIGGER_DAC = 7165, VVA = 8023, MOD_GAIN = 8122, RCV_INDEX = 6161, SOURCE_SETTING = 8100;
        private readonly SimulatedPlatform m_sim;
        private readonly PlatformE7760X m_platform;
        private readonly ServerDebugSupport m_debug;

        /// <summary>
        /// xUnit injects the collection's single fixture, so every test class in the collection
        /// works on one platform and one configuration folder.
        /// </summary>
        public PlatformCalDataTests(M1740APlatform fixture)
        {
            m_sim = fixture.Sim;
            m_platform = m_sim.Platform;
            m_debug = new ServerDebugSupport(m_platform);
        }

        private CalFile File(int number)
        {
            return m_platform.InstrumentServices.CalDataManager.CalFiles[number];
        }

        /// <summary>
        /// Asserting the bool means a bad file number or index fails here rather than returning an
        /// unset value.
        /// </summary>
        private double Value(int number, int index = 0)
        {
            Assert.True(m_platform.GetCalDataAccess(number).GetCalFileValue(number, index, out double value));
            return value;
        }

        private void Manage(int table, CalTableOp operation)
        {
            // The debug call's error text becomes the assertion message.
            Assert.True(m_debug.ManageCalTable(table, operation, out string error), error);
        }

        [Fact]
        public void ValuesAndRangesAreReadAndSetThroughTheCalDataAccessAndTheDebugSupport()
        {
            // The access object is fetched for TRIGGER_DAC but also serves MOD_GAIN and VVA below,
            // since each call names its file number again.
            IPimDiagCalDataAccess cal = m_platform.GetCalDataAccess(TRIGGER_DAC);
            Assert.Equal(64000, Value(VVA, 7));
            // Index 23 is the last valid one: reading index 24 fails below.
            Assert.True(cal.SetCalFileValue(TRIGGER_DAC, 23, 6144));
            Assert.True(m_debug.ReadCalTable(TRIGGER_DAC, 23, out double dac));
            Assert.Equal(6144, dac);
            Assert.True(m_debug.WriteCalTable(MOD_GAIN, 0, 8, new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
            // Ranges run from start to an exclusive end: 6..8 yields indices 6 and 7, which hold 7
            // and 8 from the write above.
            Assert.True(cal.GetCalFileRangeValue(MOD_GAIN, 6, 8, out double[] values));
            Assert.Equal(new double[] { 7, 8 }, values);
            // Indices 1 and 2 take the two values; index 0 keeps its default 64000, as the read of
            // 0..3 shows.
            Assert.True(cal.SetCalFileRangeValue(VVA, 1, 3, new double[] { 63000, 62000 }));
            Assert.True(m_debug.ReadCalTable(VVA, 0, 3, out values));
            Assert.Equal(new double[] { 64000, 63000, 62000 }, values);

            Assert.False(cal.GetCalFileValue(TRIGGER_DAC, 24, out _));
            Assert.False(m_debug.WriteCalTable(TRIGGER_DAC, -1, 1));
            Assert.False(m_debug.ReadCalTable(9999, 0, out _));
            // End 9 runs past the 8 values written above, so the read fails and the out array is
            // null.
            Assert.False(cal.GetCalFileRangeValue(MOD_GAIN, 7, 9, out values));
            Assert.Null(values);
            // A source array shorter than the range (1 value for 0..2) is rejected.
            Assert.False(m_debug.WriteCalTable(MOD_GAIN, 0, 2, new double[1]));

            // Defaulting restores the shared state; the trigger DAC default at index 23 is 0.
            foreach (int number in new[] { TRIGGER_DAC, MOD_GAIN, VVA })
            {
                Manage(number, CalTableOp.Default);
            }
            Assert.Equal(0, Value(TRIGGER_DAC, 23));
        }

        [Fact]
        public void OneFileIsStoredReloadedClearedDefaultedAndImported()
        {
            Manage(VVA, CalTableOp.Default);
            // Store saves 1.5; the following 2.5 exists only in memory, so the Load that comes
            // after proves it reads stored data, not memory.
            m_debug.WriteCalTable(VVA, 0, 1.5);
            Manage(VVA, CalTableOp.Store);
            m_debug.WriteCalTable(VVA, 0, 2.5);
            Manage(VVA, CalTableOp.Load);
            Assert.Equal(1.5, Value(VVA));
            Assert.False(File(VVA).LoadedFromDefault);

            // Clearing zeroes the values in memory, even index 7 whose default is 64000, without
            // touching stored data.
            m_platform.ClearCalFile(VVA);
            Assert.Equal(0, Value(VVA, 7));
            // A plain Default resets memory but keeps the stored 1.5, which the next Load brings
            // back.
            Manage(VVA, CalTableOp.Default);
            Assert.Equal(64000, Value(VVA));
            Manage(VVA, CalTableOp.Load);
            Assert.Equal(1.5, Value(VVA));
            // The negative number also purges stored data, so the next Load falls back to the
            // default and sets LoadedFromDefault.
            Manage(-VVA, CalTableOp.Default);
            Manage(VVA, CalTableOp.Load);
            Assert.Equal(64000, Value(VVA));
            Assert.True(File(VVA).LoadedFromDefault);

            // Import reads a file named after the cal file from an Import folder inside the head's
            // folder.
            string import = Path.Combine(m_sim.ConfigFolder, "M1740A_SLOT_0", "Import");
            Directory.CreateDirectory(import);
            System.IO.File.WriteAllText(Path.Combine(import, "HEAD_UC_VVA_TEMPERATURE_COMPENSATION.cal"), "data\n-3\n");
            Manage(VVA, CalTableOp.Import);
            Directory.Delete(import, true);
            // With the source gone, Import throws an IOException rather than returning false.
            IOException missing = Assert.Throws<IOException>(() => m_debug.ManageCalTable(VVA, CalTableOp.Import, out _));
            Assert.StartsWith("CalFile 8023 HEAD_UC_VVA_TEMPERATURE_COMPENSATION not imported", missing.Message);
            // The imported -3 arrives through Load, so Import wrote the stored data; entries
            // absent from the imported text read 0.
            Manage(VVA, CalTableOp.Load);
            Assert.Equal(-3, Value(VVA));
            Assert.Equal(0, Value(VVA, 1));
            Manage(-VVA, CalTableOp.Default);

            // An unknown file number makes Load and Store return false, each with its own message.
            Assert.False(m_debug.ManageCalTable(9999, CalTableOp.Load, out string error));
            Assert.StartsWith("Error Retrieving Cal File #9999", error);
            Assert.False(m_debug.ManageCalTable(9999, CalTableOp.Store, out error));
            Assert.StartsWith("Error Storing Cal File #9999", error);
        }

        [Fact]
        public void EachResetTypeDefaultsTheKindsItNamesAndPurgesTheirStoredDataOrKeepsIt()
        {
            // alignment (base box), factory (head flash), output (base box); defaults 0, 64000, 0
            int[] files = { TRIGGER_DAC, VVA, RCV_INDEX };
            double[] defaults = { 0, 64000, 0 };
            // One flag per entry of files, marking which files a reset returns to default; the
            // factory resets also cover RCV_INDEX.
            bool[] none = { false, false, false }, alignment = { true, false, false }, factory = { false, true, true }, all = { true, true, true };
            // Each ResetAllCalData type is paired with the ManageCalTable code that should act the
            // same: -5 reload only, -2 alignment, -3 factory, -1 output, -4 all. Purge tells
            // whether stored data is removed. UpdateOutputCalData defaults all three files but
            // keeps their stored data.
            var resets = new (Action Reset, bool[] Kinds, bool Purge)[]
            {
                (() => m_platform.ResetAllCalData(CalFileResetType.ReloadFilesOnly), none, false),
                (() => Manage(-5, CalTableOp.Default), none, false),
                (() => m_platform.ResetAllCalData(CalFileResetType.UpdateAlignmentCalData), alignment, true),
                (() => Manage(-2, CalTableOp.Default), alignment, true),
                (() => m_platform.ResetAllCalData(CalFileResetType.UpdateFactoryCalData), factory, true),
                (() => Manage(-3, CalTableOp.Default), factory, true),
                (() => m_platform.ResetAllCalData(CalFileResetType.UpdateOutputCalData), all, false),
                (() => Manage(-1, CalTableOp.Default), all, false),
                (() => m_platform.ResetAllCalData(CalFileResetType.UpdateAllCalData), all, true),
                (() => Manage(-4, CalTableOp.Default), all, true),
            };
            for (int r = 0; r < resets.Length; r++)
            {
                for (int f = 0; f < files.Length; f++)
                {
                    // Storing 11 and then setting 22 leaves different values in storage and
                    // memory, so the value read after the reset shows whether the file was
                    // defaulted, reloaded or untouched.
                    m_platform.SetCalFileValue(files[f], 0, 11);
                    m_platform.WriteCalFile(files[f]);
                    m_platform.SetCalFileValue(files[f], 0, 22);
                }
                resets[r].Reset();
                for (int f = 0; f < files.Length; f++)
                {
                    bool reset = resets[r].Kinds[f], purged = reset && resets[r].Purge;
                    // A reset file reads its default. Otherwise the reload-only entries,
                    // recognised by reference to the none array, read the stored 11, and every
                    // other entry leaves memory at 22. For example, reset 2 turns TRIGGER_DAC to 0
                    // and leaves VVA and RCV_INDEX at 22.
                    Assert.True((reset ? defaults[f] : resets[r].Kinds == none ? 11 : 22) == Value(files[f]), "reset " + r + ", file " + files[f]);
                    m_platform.ReadCalFile(files[f]);
                    // Reading from storage afterwards gives the default only where data was
                    // purged, and 11 everywhere else.
                    Assert.True((purged ? defaults[f] : 11) == Value(files[f]), "reset " + r + ", reloaded file " + files[f]);
                    Assert.Equal(purged, File(files[f]).LoadedFromDefault);
                }
            }
            // A value outside the enum is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => m_platform.ResetAllCalData((CalFileResetType)99));
        }

        [Fact]
        public void StoreAllAndTheThreeBackupsHoldTheirKinds()
        {
            m_platform.SetCalFileValue(TRIGGER_DAC, 0, 6144);
            m_platform.SetCalFileValue(SOURCE_SETTING, 0, 3);
            // Code -1 stores all files: base-box files go under BaseBox and head files under the
            // head's folder.
            m_platform.WriteCalFile(-1);
            Assert.Contains("\n6144,0,0\n", System.IO.File.ReadAllText(Path.Combine(m_sim.ConfigFolder, "BaseBox", "SRC_TRIGGER_DAC.cal")));
            Assert.True(System.IO.File.Exists(Path.Combine(m_sim.ConfigFolder, "M1740A_SLOT_0", "SOURCE_ATTEN_A_PATH_SETTING.cal")));
            m_platform.ReadCalFile(VVA);
            // VVA loads from storage and not from default, so store-all covered the head-flash
            // file as well.
            Assert.False(File(VVA).LoadedFromDefault);

            // Maps each stored entry name to its file's kind; files without an entry name are not
            // expected in any backup.
            Dictionary<string, CalFileKind> kinds = m_platform.InstrumentServices.CalDataManager.CalFiles.Values
                .Where(f => f.StoredEntryName != null).ToDictionary(f => f.StoredEntryName, f => f.Kind);
            // Each backup code writes one zip whose entries must be exactly the files of the
            // listed kinds; the factory backup also takes Output files.
            var backups = new (int Code, string Pattern, CalFileKind[] Kinds)[]
            {
                (-2, "BackupAlign_*.zip", new[] { CalFileKind.Alignment }),
                (-3, "BackupFactory_*.zip", new[] { CalFileKind.Factory, CalFileKind.Output }),
                (-4, "Backup_*.zip", new[] { CalFileKind.Alignment, CalFileKind.Factory, CalFileKind.Output }),
            };
            foreach (var backup in backups)
            {
                m_platform.WriteCalFile(backup.Code);
                // Each zip is deleted after it is checked, which keeps these patterns matching a
                // single file.
                string zipFile = Assert.Single(Directory.GetFiles(m_sim.ConfigFolder, backup.Pattern));
                using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                {
                    string[] entries = zip.Entries.Select(e => e.FullName).ToArray();
                    Assert.Equal(kinds.Where(k => backup.Kinds.Contains(k.Value)).Select(k => k.Key).OrderBy(n => n), entries.OrderBy(n => n));
                    // Entry names carry the folder they came from as a path prefix.
                    Assert.Contains("M1740A_SLOT_0/" + (backup.Code == -2 ? "ALIGN_MOD1GAIN_OFFSET" : "HEAD_UC_VVA_TEMPERATURE_COMPENSATION") + ".cal", entries);
                }
                System.IO.File.Delete(zipFile);
            }
            // Defaults and purges every file so that later tests in the collection start from
            // defaults.
            m_platform.ResetAllCalData(CalFileResetType.UpdateAllCalData);
        }
    }
}
