using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// Result of loading a cal file.
    /// </summary>
    public enum LoadSuccess
    {
        /// <summary>The stored (or imported) data was loaded.</summary>
        FileLoadSuccess,
        /// <summary>Nothing was stored: the default data (or zeros where none ships) was loaded.</summary>
        DefaultLoadSuccess,
        /// <summary>The stored (or imported) data could not be read; see LoadError.</summary>
        FileLoadFailed,
    }

    /// <summary>
    /// The kind of data a cal file holds, from its definition.
    /// </summary>
    public enum CalFileKind
    {
        /// <summary>Not defined by a cal file definition (in-memory and redirecting files).</summary>
        None,
        Alignment,
        Factory,
        Output,
    }

    /// <summary>
    /// A cal table of RowSize rows by ColSize columns in SubTableSize sub-tables, held as doubles.
    /// Flat index = (subTable * RowSize + row) * ColSize + col.
    /// The base class keeps its data in memory only; derived classes give it a store (CalFileArray).
    /// </summary>
    public class CalFile
    {
        /// <summary>
        /// Empty until Allocate, so a file never allocated has Size 0 and every index is out of
        /// range.
        /// </summary>
        private double[] m_data = new double[0];
        /// <summary>
        /// True only while memory matches the store; smart loads rely on it.
        /// </summary>
        private bool m_loadedFromStore;
        /// <summary>
        /// The store's stamp at the last load or store, compared by smart loads.
        /// </summary>
        private DateTime? m_storedStamp;
        /// <summary>
        /// Whether the last default load found default text; ResetCalFile warns when it did not.
        /// </summary>
        private bool m_defaultFound;

        /// <summary>
        /// Creates an empty cal file; derived classes set its size.
        /// </summary>
        public CalFile(string fileName, int fileNumber)
        {
            FileName = fileName;
            FileNumber = fileNumber;
        }

        public string FileName { get; }

        public int FileNumber { get; }

        public int RowSize { get; protected set; }

        public int ColSize { get; protected set; }

        public int SubTableSize { get; protected set; }

        /// <summary>
        /// Rows of sub-table 0 that hold data (loaded or set); all rows for a zero-filled file.
        /// </summary>
        public int ValidRowSize { get; protected set; }

        /// <summary>
        /// Columns that hold data (loaded or set); all columns for a zero-filled file.
        /// </summary>
        public int ValidColSize { get; protected set; }

        public int Size { get; protected set; }

        /// <summary>
        /// True for a file with no store of its own (it is not stored by StoreAllCalFiles).
        /// </summary>
        public bool IsDefaultOnly { get; protected set; }

        /// <summary>
        /// Temperature in degrees Celsius at which the data was taken.
        /// </summary>
        public double Temperature { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// True when the memory holds default data (or zeros) rather than stored data.
        /// </summary>
        public bool LoadedFromDefault { get; protected set; }

        /// <summary>
        /// True when the file is kept in a head's CAL flash.
        /// </summary>
        public bool IsFlashFile { get; internal set; }

        /// <summary>
        /// Alignment, factory or output data, from the definition.
        /// </summary>
        public CalFileKind Kind { get; internal set; }

        /// <summary>
        /// Why the last Load returned FileLoadFailed; null after a good load.
        /// </summary>
        internal string LoadError { get; private set; }

        public double this[int index]
        {
            get { return GetValue(index); }
            set { SetValue(index, value); }
        }

        /// <summary>
        /// Value of sub-table 0.
        /// </summary>
        public double this[int row, int col]
        {
            // Only the flat index is bounds-checked, by the array. A col of ColSize or more lands
            // in a later row: with ColSize 4, [1,5] is flat 9, which is [2,1].
            get { return GetValue(row * ColSize + col); }
            set { SetValue(row * ColSize + col, value); }
        }

        public double this[int subTable, int row, int col]
        {
            // With RowSize 3 and ColSize 4, [1,2,3] is (1*3+2)*4+3 = 23.
            get { return GetValue((subTable * RowSize + row) * ColSize + col); }
            set { SetValue((subTable * RowSize + row) * ColSize + col, value); }
        }

        /// <summary>
        /// Stores the data in memory (disk or flash, by the derived class) and marks it as not default.
        /// </summary>
        public virtual void Update()
        {
            // The flags change only after WriteStored returns, so a failing write leaves them as
            // they were.
            WriteStored(ToText());
            LoadedFromDefault = false;
            m_loadedFromStore = true;
            // The stamp is read after the write, so a following smart load sees the store as
            // unchanged.
            m_storedStamp = GetStoredStamp();
        }

        /// <summary>
        /// Loads the stored data, else the default data, else zeros.
        /// </summary>
        /// <param name="smartLoadFromCache">true to skip reading when memory already holds the unchanged stored data</param>
        /// <param name="notify">not used (overrides and callers pass it)</param>
        /// <param name="loadDefault">true to load the default data whatever is stored</param>
        /// <param name="import">true to load the import data instead (memory is unchanged if there is none)</param>
        public virtual LoadSuccess Load(bool smartLoadFromCache, bool notify = true, bool loadDefault = false, bool import = false)
        {
            // Cleared so that LoadError describes only this call.
            LoadError = null;
            LoadSuccess result = LoadSuccess.DefaultLoadSuccess;
            try
            {
                if (import)
                {
                    string text = ReadImport();
                    if (text == null)
                    {
                        // Missing import data returns before any fallback, so memory keeps its
                        // current data.
                        LoadError = "no import data";
                        return LoadSuccess.FileLoadFailed;
                    }
                    ApplyText(text);
                    LoadedFromDefault = false;
                    // Memory now differs from the store until Update stores it.
                    m_loadedFromStore = false;
                    result = LoadSuccess.FileLoadSuccess;
                }
                else if (!loadDefault)
                {
                    // The stamp is taken before reading. A change made between the two leaves an
                    // older stamp, so the next smart load reads again.
                    DateTime? stamp = GetStoredStamp();
                    // A null stamp never matches, so files whose store gives no stamp are always
                    // read.
                    if (smartLoadFromCache && m_loadedFromStore && stamp.HasValue && stamp == m_storedStamp)
                    {
                        return LoadSuccess.FileLoadSuccess;
                    }
                    string text = ReadStored();
                    // Nothing stored leaves the result DefaultLoadSuccess, and the default data is
                    // loaded below.
                    if (text != null)
                    {
                        ApplyText(text);
                        LoadedFromDefault = false;
                        m_loadedFromStore = true;
                        m_storedStamp = stamp;
                        result = LoadSuccess.FileLoadSuccess;
                    }
                }
            }
            catch (Exception ex)
            {
                // ApplyText changes nothing when it throws, so memory is still the previous data
                // at this point.
                LoadError = ex.Message;
                if (import)
                {
                    return LoadSuccess.FileLoadFailed;
                }
                result = LoadSuccess.FileLoadFailed;
            }

            // Runs for nothing stored, for loadDefault, and for a failed read. The result is
            // FileLoadFailed when the default data cannot be read either; memory then holds zeros.
            if (result != LoadSuccess.FileLoadSuccess && !LoadDefaultData())
            {
                result = LoadSuccess.FileLoadFailed;
            }
            return result;
        }

        /// <summary>
        /// Sets every value to zero (in memory).
        /// </summary>
        public virtual void ClearAll()
        {
            // The valid sizes and LoadedFromDefault are left as they were.
            Array.Clear(m_data, 0, m_data.Length);
        }

        public virtual double GetValue(int index)
        {
            return m_data[index];
        }

        /// <summary>
        /// Values from startindex up to, not including, endindex.
        /// </summary>
        public virtual void GetRangeValues(int startindex, int endindex, out double[] value)
        {
            // Callers check the range, as CalDataManager's IsRange does; an endindex before
            // startindex throws here.
            value = new double[endindex - startindex];
            Array.Copy(m_data, startindex, value, 0, value.Length);
        }

        /// <summary>
        /// The column's values over the rows of sub-table 0.
        /// </summary>
        public virtual void GetColValues(int colindex, out double[] value)
        {
            value = new double[RowSize];
            for (int row = 0; row < RowSize; row++)
            {
                // Sub-table 0 only.
                value[row] = GetValue(row * ColSize + colindex);
            }
        }

        /// <summary>
        /// The row's values (flat row index: rows of sub-table 0 first).
        /// </summary>
        public virtual void GetRowValues(int rowindex, out double[] value)
        {
            value = new double[ColSize];
            // Row r of sub-table s is flat row s * RowSize + r.
            Array.Copy(m_data, rowindex * ColSize, value, 0, ColSize);
        }

        /// <summary>
        /// Sets one value; the valid rows and columns grow to cover it.
        /// </summary>
        public virtual void SetValue(int index, double data)
        {
            m_data[index] = data;
            // With ColSize 4, index 9 is row 2, col 1, so the valid sizes grow to at least 3 rows
            // and 2 columns. They never shrink here.
            int col = index % ColSize;
            int row = index / ColSize;
            if (col >= ValidColSize)
            {
                ValidColSize = col + 1;
            }
            // A value past sub-table 0 makes every row valid, so ToText writes all sub-tables
            // rather than only part of sub-table 0.
            if (row >= RowSize)
            {
                ValidRowSize = RowSize;
            }
            else if (row >= ValidRowSize)
            {
                ValidRowSize = row + 1;
            }
        }

        /// <summary>
        /// Sets the values from startindex up to, not including, endindex.
        /// </summary>
        public virtual void SetRangeValues(int startindex, int endindex, double[] value)
        {
            for (int i = startindex; i < endindex; i++)
            {
                SetValue(i, value[i - startindex]);
            }
        }

        /// <summary>
        /// Binary search of an ascending range of the flat data (Array.BinarySearch result).
        /// </summary>
        public virtual int BinarySearch(double value, int startIndex, int length)
        {
            // The given range must be in ascending order; it is not limited to one row.
            return Array.BinarySearch(m_data, startIndex, length, value);
        }

        /// <summary>
        /// A C# constant naming this file's number.
        /// </summary>
        public virtual string CreateFileConstantDefinition()
        {
            // FileName becomes part of a C# identifier.
            return string.Format("\t/// <summary>CalFile {0}: {1}</summary>\r\n", FileName, FileNumber) +
                   string.Format("\tpublic const int CAL_FN_{0} = {1};", FileName, FileNumber);
        }

        /// <summary>
        /// Loads the default data into memory; with purge, also erases the stored data.
        /// Errors and warnings are appended to log.
        /// </summary>
        public void ResetCalFile(bool purge, StringBuilder log)
        {
            // With loadDefault set, FileLoadFailed means the default data could not be read;
            // memory then holds zeros.
            if (Load(false, true, true, false) == LoadSuccess.FileLoadFailed)
            {
                log.AppendLine(string.Format("CalFile {0} {1}: {2}", FileNumber, FileName, LoadError));
            }
            else if (LoadedFromDefault && !m_defaultFound)
            {
                log.AppendLine(string.Format("CalFile {0} {1}: no default data, set to zeros", FileNumber, FileName));
            }
            // The purge runs after the load and regardless of its result. Once the store is
            // erased, later loads also get the default data.
            if (purge)
            {
                try
                {
                    DeleteStored();
                    // Only after the delete succeeds.
                    m_loadedFromStore = false;
                }
                catch (Exception ex)
                {
                    log.AppendLine(string.Format("CalFile {0} {1}: stored data not purged: {2}", FileNumber, FileName, ex.Message));
                }
            }
        }

        /// <summary>
        /// Does nothing; kept for the derived classes that call it (CalFileCableLossRedirect).
        /// </summary>
        protected void SetCreationDateTime(DateTime time)
        {
        }

        /// <summary>
        /// Does nothing; kept for the derived classes that call it (CalFileCableLossRedirect).
        /// </summary>
        protected void DoNotify()
        {
        }

        /// <summary>
        /// Does nothing; kept for the derived classes that call it (CalFileCableLossRedirect).
        /// </summary>
        protected void SendItemChanged(int index, double data)
        {
        }

        /// <summary>
        /// Sets the size and allocates zeroed data, all of it valid.
        /// </summary>
        protected void Allocate(int rows, int cols, int subTables)
        {
            RowSize = rows;
            ColSize = cols;
            SubTableSize = subTables;
            // For example, 5 rows, 4 cols and 2 sub-tables give Size 40.
            Size = rows * cols * subTables;
            // Everything is valid, so a zero-filled file is stored in full.
            ValidRowSize = rows;
            ValidColSize = cols;
            m_data = new double[Size];
        }

        // The store of the file: none in the base class.
        internal virtual string ReadStored()
        {
            return null;
        }

        internal virtual void WriteStored(string text)
        {
        }

        internal virtual void DeleteStored()
        {
        }

        internal virtual string ReadImport()
        {
            return null;
        }

        internal virtual string ReadDefault()
        {
            return null;
        }

        /// <summary>
        /// Last change of the stored data when the store can tell it, else null.
        /// </summary>
        internal virtual DateTime? GetStoredStamp()
        {
            // null turns off smart loading for the file.
            return null;
        }

        /// <summary>
        /// Name of the stored file in a backup zip (folder/name.cal), null for a file with no store.
        /// </summary>
        internal virtual string StoredEntryName
        {
            get { return null; }
        }

        /// <summary>
        /// Loads the default data, or zeros where none ships; false when the default data could not be read.
        /// </summary>
        private bool LoadDefaultData()
        {
            string text = null;
            bool ok = true;
            try
            {
                text = ReadDefault();
                if (text != null)
                {
                    ApplyText(text);
                }
            }
            catch (Exception ex)
            {
                // Keeps the earlier error from the stored read, giving "<stored error>; default
                // data: <error>".
                LoadError = (LoadError == null ? "" : LoadError + "; ") + "default data: " + ex.Message;
                text = null;
                ok = false;
            }
            // False both when no default data ships and when reading it failed.
            m_defaultFound = text != null;
            if (!m_defaultFound)
            {
                Array.Clear(m_data, 0, m_data.Length);
                // The valid sizes are reset to full, so storing the zeros writes the whole table.
                ValidRowSize = RowSize;
                ValidColSize = ColSize;
                Temperature = 0;
                Version = 0;
            }
            // Set for zeros as well as for default data.
            LoadedFromDefault = true;
            m_loadedFromStore = false;
            return ok;
        }

        /// <summary>
        /// The cal-file text of the data: key=value header lines, a "data" line, then one line per row of
        /// ','-separated values (sub-table 0's rows first), in invariant culture. It holds the valid columns of
        /// the valid rows when only part of sub-table 0 is valid, else of every row of every sub-table.
        /// </summary>
        internal string ToText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("number=").Append(FileNumber).Append('\n');
            sb.Append("name=").Append(FileName).Append('\n');
            sb.Append("rows=").Append(RowSize).Append('\n');
            sb.Append("cols=").Append(ColSize).Append('\n');
            sb.Append("subTables=").Append(SubTableSize).Append('\n');
            sb.Append("temperature=").Append(Temperature.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
            sb.Append("version=").Append(Version).Append('\n');
            sb.Append("data\n");
            // With RowSize 5 and SubTableSize 2, ValidRowSize 3 gives 3 lines and ValidRowSize 5
            // gives 10 lines.
            int lines = ValidRowSize < RowSize ? ValidRowSize : RowSize * SubTableSize;
            for (int line = 0; line < lines; line++)
            {
                for (int col = 0; col < ValidColSize; col++)
                {
                    if (col > 0)
                    {
                        sb.Append(',');
                    }
                    // "R" round-trips the double exactly. Invariant culture keeps '.' as the
                    // decimal point, so it cannot clash with the ',' separator.
                    sb.Append(m_data[line * ColSize + col].ToString("R", CultureInfo.InvariantCulture));
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads cal-file text into memory: values beyond the size are ignored, missing ones are zero.
        /// Memory is unchanged when the text cannot be read.
        /// </summary>
        internal void ApplyText(string text)
        {
            // Parsing goes into locals and fields are set only at the end, so a throwing Parse
            // leaves memory unchanged.
            double[] data = new double[Size];
            double temperature = 0;
            int version = 0;
            int lines = 0;
            int maxCols = 0;
            bool inData = false;
            using (StringReader reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Blank and '#' lines are skipped everywhere, including among the data rows.
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (!inData)
                    {
                        // Other header lines are ignored, so the text's rows, cols and name never
                        // resize the file.
                        if (line == "data")
                        {
                            inData = true;
                        }
                        else if (line.StartsWith("temperature="))
                        {
                            // 12 and 8 are the lengths of "temperature=" and "version=".
                            temperature = double.Parse(line.Substring(12), CultureInfo.InvariantCulture);
                        }
                        else if (line.StartsWith("version="))
                        {
                            version = int.Parse(line.Substring(8), CultureInfo.InvariantCulture);
                        }
                        continue;
                    }
                    string[] values = line.Split(',');
                    // Rows past RowSize * SubTableSize and columns past ColSize are dropped, but
                    // the rows are still counted.
                    if (lines < RowSize * SubTableSize)
                    {
                        for (int col = 0; col < values.Length && col < ColSize; col++)
                        {
                            // An empty field or a non-number throws FormatException, leaving
                            // memory unchanged.
                            data[lines * ColSize + col] = double.Parse(values[col], NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                    }
                    maxCols = Math.Max(maxCols, values.Length);
                    lines++;
                }
            }
            // A "data" line with no rows after it is accepted and gives zeros with 0 valid rows.
            if (!inData)
            {
                throw new InvalidDataException(string.Format("cal file {0} text has no data line", FileName));
            }
            m_data = data;
            Temperature = temperature;
            Version = version;
            // With RowSize 5, 3 lines give ValidRowSize 3 and 12 lines give 5.
            ValidRowSize = Math.Min(lines, RowSize);
            ValidColSize = Math.Min(maxCols, ColSize);
        }
    }
}
