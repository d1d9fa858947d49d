using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Agilent.Physics.Logging;

namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// The registry of all cal files by number, and the platform's cal-data operations on them.
    /// </summary>
    public class CalDataManager
    {
        /// <summary>
        /// Creates an empty registry; base-box default data is read from defaultDataAssembly.
        /// </summary>
        public CalDataManager(Assembly defaultDataAssembly)
        {
            // Keyed by FileNumber; AddFilesToCalManager keeps one file per number.
            CalFiles = new Dictionary<int, CalFile>();
            BasePath = CalFileDirectoryInfo.GetBasePath();
            CalFileBaseBoxDefaultStream = new CalFileDefaultStream(defaultDataAssembly, "");
        }

        public Dictionary<int, CalFile> CalFiles { get; }

        /// <summary>
        /// The folder cal files and backups are stored in.
        /// </summary>
        public string BasePath { get; }

        public CalFileDefaultStream CalFileBaseBoxDefaultStream { get; }

        /// <summary>
        /// Lowered by StartupLoadCalFiles when a file's data could not be read.
        /// </summary>
        public bool AllCalDataLoadedOk { get; set; }

        /// <summary>
        /// Lowered by StartupLoadCalFiles when an alignment file could not be read or had nothing stored.
        /// </summary>
        public bool AllAlignmentDataLoadedOk { get; set; }

        /// <summary>
        /// Loads the files (all registered files when files is null). Called from several threads at once,
        /// each with its own list; errors go to the shared bag.
        /// </summary>
        /// <param name="reportAlignmentBackupFileError">true to report alignment files that had nothing stored</param>
        public void StartupLoadCalFiles(bool reportAlignmentBackupFileError, ConcurrentBag<string> errors, List<CalFile> files)
        {
            // ToList takes a copy, so the loop does not enumerate the dictionary itself.
            List<CalFile> toLoad = files ?? CalFiles.Values.ToList();
            foreach (CalFile file in toLoad)
            {
                // false forces a read of the store even when memory already holds the unchanged
                // stored data.
                LoadSuccess result = file.Load(false);
                bool isAlignment = file.Kind == CalFileKind.Alignment;
                // FileLoadFailed also covers unreadable default data. The flags are only ever
                // lowered here, so callers raise them before loading.
                if (result == LoadSuccess.FileLoadFailed)
                {
                    errors.Add(string.Format("CalFile {0} {1} failed to load, default data used: {2}", file.FileNumber, file.FileName, file.LoadError));
                    AllCalDataLoadedOk = false;
                    if (isAlignment)
                    {
                        AllAlignmentDataLoadedOk = false;
                    }
                }
                else if (isAlignment && file.LoadedFromDefault)
                {
                    // A failed load also leaves LoadedFromDefault set. The else keeps this to
                    // files whose load did not fail, so each file gives at most one message.
                    AllAlignmentDataLoadedOk = false;
                    if (reportAlignmentBackupFileError)
                    {
                        errors.Add(string.Format("CalFile {0} {1}: no stored alignment data, default data used", file.FileNumber, file.FileName));
                    }
                }
            }
        }

        /// <summary>
        /// Registers the files; a number already registered is reported in errList and that file is not added.
        /// </summary>
        public void AddFilesToCalManager(List<CalFile> files, List<string> errList)
        {
            foreach (CalFile file in files)
            {
                // The first file registered under a number stays; a later one with the same number
                // is skipped, not swapped in.
                if (CalFiles.ContainsKey(file.FileNumber))
                {
                    errList.Add(string.Format("CalFile {0} {1}: number already used by {2}", file.FileNumber, file.FileName, CalFiles[file.FileNumber].FileName));
                    continue;
                }
                CalFiles.Add(file.FileNumber, file);
            }
        }

        /// <summary>
        /// Releases all files (the heads holding flash files are gone).
        /// </summary>
        public void ShutDown()
        {
            // Afterwards GetFile throws for every number, and the Set/Get methods return false.
            CalFiles.Clear();
        }

        /// <summary>
        /// True when some alignment file holds default data.
        /// </summary>
        public bool DiagnosticInfoAlignmentsRequired()
        {
            // Zero-filled files count too, since LoadedFromDefault is also set when no default
            // data ships.
            return CalFiles.Values.Any(f => f.Kind == CalFileKind.Alignment && f.LoadedFromDefault);
        }

        /// <summary>
        /// True when some factory file holds default data.
        /// </summary>
        public bool DiagnosticInfoFactoryCalRequired()
        {
            return CalFiles.Values.Any(f => f.Kind == CalFileKind.Factory && f.LoadedFromDefault);
        }

        /// <summary>
        /// Reloads every file from its store.
        /// </summary>
        public void ReloadAllCalData()
        {
            foreach (CalFile file in CalFiles.Values)
            {
                // After a failed load the file holds its default data, or zeros. The failure is
                // traced and the loop goes on.
                if (file.Load(false) == LoadSuccess.FileLoadFailed)
                {
                    PhysicsTrace.Trace(TraceEventType.Error, string.Format("CalFile {0} {1} failed to reload: {2}", file.FileNumber, file.FileName, file.LoadError));
                }
            }
        }

        /// <summary>
        /// Loads the default data of the alignment files and/or the factory ("OF": factory and output) files;
        /// with purge, also erases their stored data.
        /// </summary>
        public void ResetAllCalFiles(bool alignment, bool purge, bool factory)
        {
            StringBuilder log = new StringBuilder();
            // factory is passed for both factory and output, so one flag selects both Factory and
            // Output files.
            foreach (CalFile file in SelectKinds(alignment, factory, factory))
            {
                // Each file appends its problems to log, so one failing file does not stop the
                // rest; everything is traced once at the end.
                file.ResetCalFile(purge, log);
            }
            TraceLog(log);
        }

        /// <summary>
        /// Sets the file's values to zero (in memory).
        /// </summary>
        public void ClearCalFile(int fileN)
        {
            GetFile(fileN).ClearAll();
        }

        /// <summary>
        /// Loads the file's default data; with purge, also erases its stored data.
        /// </summary>
        public void LoadDefaultData(int fileN, bool purge)
        {
            StringBuilder log = new StringBuilder();
            GetFile(fileN).ResetCalFile(purge, log);
            TraceLog(log);
        }

        /// <summary>
        /// Loads the file's import data and stores it; throws when the import data cannot be read.
        /// </summary>
        public void ImportData(int fileN)
        {
            CalFile file = GetFile(fileN);
            // import = true. If this fails, memory is left unchanged with no default fallback, and
            // nothing is stored.
            if (file.Load(false, true, false, true) == LoadSuccess.FileLoadFailed)
            {
                throw new IOException(string.Format("CalFile {0} {1} not imported: {2}", file.FileNumber, file.FileName, file.LoadError));
            }
            file.Update();
        }

        /// <summary>
        /// Stores every file that has a store; throws after trying all when some could not be stored.
        /// </summary>
        public void StoreAllCalFiles()
        {
            List<string> failures = new List<string>();
            foreach (CalFile file in CalFiles.Values)
            {
                // Files with no store of their own are skipped, not counted as failures.
                if (file.IsDefaultOnly)
                {
                    continue;
                }
                // Each file is tried separately, so one failing store does not keep the others
                // from being written.
                try
                {
                    file.Update();
                }
                catch (Exception ex)
                {
                    failures.Add(string.Format("{0} {1}: {2}", file.FileNumber, file.FileName, ex.Message));
                }
            }
            if (failures.Count > 0)
            {
                throw new IOException("Cal files not stored: " + string.Join("; ", failures));
            }
        }

        /// <summary>
        /// Writes a zip, in the base folder, of the stored data of the files of the selected kinds
        /// (entries &lt;folder&gt;/&lt;name&gt;.cal; files with nothing stored are left out).
        /// </summary>
        public void BackupAllCalFiles(string zipFileName, bool alignment, bool factory, bool output)
        {
            // FileMode.Create overwrites an existing zip of that name, but it needs the folder to
            // exist.
            Directory.CreateDirectory(BasePath);
            // Disposing the ZipArchive also closes the FileStream it owns.
            using (ZipArchive zip = new ZipArchive(new FileStream(Path.Combine(BasePath, zipFileName), FileMode.Create), ZipArchiveMode.Create))
            {
                foreach (CalFile file in SelectKinds(alignment, factory, output))
                {
                    // null means nothing is stored. A read error propagates and ends the backup.
                    string text = file.ReadStored();
                    if (text == null)
                    {
                        continue;
                    }
                    // The entry is written only after the null check, so a file without a store
                    // never reaches CreateEntry.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(file.StoredEntryName).Open()))
                    {
                        writer.Write(text);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the file.
        /// </summary>
        public void WriteCalFile(int fileN)
        {
            GetFile(fileN).Update();
        }

        /// <summary>
        /// Reloads the file from its store; throws when its stored data cannot be read.
        /// </summary>
        public void ReadCalFile(int fileN)
        {
            CalFile file = GetFile(fileN);
            // Even when this throws, memory already holds the default data or zeros.
            if (file.Load(false) == LoadSuccess.FileLoadFailed)
            {
                throw new IOException(string.Format("CalFile {0} {1}: {2}", file.FileNumber, file.FileName, file.LoadError));
            }
        }

        /// <summary>
        /// False for an unknown file or an index outside it.
        /// </summary>
        public bool SetCalFileValue(int fileN, int index, double value)
        {
            CalFile file;
            // The range is checked here because SetValue only has the array's own bounds check,
            // and it also moves the valid sizes.
            if (!CalFiles.TryGetValue(fileN, out file) || index < 0 || index >= file.Size)
            {
                return false;
            }
            file.SetValue(index, value);
            return true;
        }

        /// <summary>
        /// Sets values from startindex up to, not including, endindex; false for an unknown file, a range
        /// outside it or too few values.
        /// </summary>
        public bool SetCalFileRangeValue(int fileN, int startindex, int endindex, double[] value)
        {
            CalFile file;
            // Extra values past endindex - startindex are ignored. start == end is an empty write
            // and returns true.
            if (!CalFiles.TryGetValue(fileN, out file) || !IsRange(file, startindex, endindex) || value == null || value.Length < endindex - startindex)
            {
                return false;
            }
            file.SetRangeValues(startindex, endindex, value);
            return true;
        }

        /// <summary>
        /// False (value 0) for an unknown file or an index outside it.
        /// </summary>
        public bool GetCalFileValue(int fileN, int index, out double value)
        {
            // value is set first, so the out parameter is assigned on every path.
            value = 0;
            CalFile file;
            if (!CalFiles.TryGetValue(fileN, out file) || index < 0 || index >= file.Size)
            {
                return false;
            }
            value = file.GetValue(index);
            return true;
        }

        /// <summary>
        /// Values from startindex up to, not including, endindex; false (value null) for an unknown file or
        /// a range outside it.
        /// </summary>
        public bool GetCalFileRangeValue(int fileN, int startindex, int endindex, out double[] value)
        {
            value = null;
            CalFile file;
            if (!CalFiles.TryGetValue(fileN, out file) || !IsRange(file, startindex, endindex))
            {
                return false;
            }
            file.GetRangeValues(startindex, endindex, out value);
            return true;
        }

        private static bool IsRange(CalFile file, int startindex, int endindex)
        {
            // Both ends are allowed to be equal, and endindex may equal Size because it is
            // exclusive. With Size 10, (10,10) is true and (3,11) is false.
            return startindex >= 0 && startindex <= endindex && endindex <= file.Size;
        }

        private CalFile GetFile(int fileN)
        {
            CalFile file;
            if (!CalFiles.TryGetValue(fileN, out file))
            {
                throw new ArgumentException(string.Format("No cal file {0}", fileN), "fileN");
            }
            return file;
        }

        private IEnumerable<CalFile> SelectKinds(bool alignment, bool factory, bool output)
        {
            // A list copy, so callers may reload or reset the files while they iterate.
            return CalFiles.Values.Where(f => (alignment && f.Kind == CalFileKind.Alignment)
                || (factory && f.Kind == CalFileKind.Factory)
                || (output && f.Kind == CalFileKind.Output)).ToList();
        }

        private static void TraceLog(StringBuilder log)
        {
            // Nothing is traced for an empty log.
            if (log.Length > 0)
            {
                PhysicsTrace.Trace(TraceEventType.Warning, log.ToString());
            }
        }
    }
}
