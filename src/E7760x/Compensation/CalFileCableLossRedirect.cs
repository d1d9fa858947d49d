using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Cal file implementation for storing Head cable loss redirect.
    /// Internally multiple CalFiles are allocated to get stored on BaseBox cal files.
    /// But externally, this class looks as if it were a one(virtual)
    /// cal file per Head.
    /// Exteral consumer would see GetValue(colNum=headIdx, rowNum)
    /// and SetVlaue(headIdx, rowNum).
    /// Initialization requires RH id.
    /// </summary>
    public class CalFileCableLossRedirect : CalFile
    {
        /// <summary>
        /// There is one slot per remote head. A slot stays null when that head's MMID has no table
        /// on the base box; reads from it give 0 and writes to it are dropped.
        /// </summary>
        CalFile[] m_headTables = new CalFile[HwSystemConfig.MAX_RH];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cm">CalDataManager instance</param>
        /// <param name="fileNumber">File offset in order to access MMCVcal (base box)</param>
        /// <param name="headIds">Array of MMID numbers (up to four, 0-filled)</param>
        /// <param name="tableMap">Dictionary map from MMID to cal table</param>
        public CalFileCableLossRedirect(CalDataManager cm, int fileNumber, int[] headIds, Dictionary<int, int> tableMap)
            : base("none", fileNumber)
        {
            // The flat index is row-major with the head as the column: index = row * MAX_RH +
            // head. With four heads, index 9 is row 2 of head 1.
            ColSize = HwSystemConfig.MAX_RH;
            RowSize = 400;
            SubTableSize = 1;
            ValidColSize = ColSize;
            ValidRowSize = RowSize;
            Size = ColSize * RowSize * SubTableSize;
            IsDefaultOnly = true;
            SetCreationDateTime(DateTime.Now);
            Temperature = 0;
            Version = 0;

            // The per-head tables are entries of this base box list, not separate files.
            CalFiles = new CalFileList(cm);
            for (int headIdx = 0; headIdx < HwSystemConfig.MAX_RH; headIdx++)
            {
                int tableIdx;
                // headIds must have at least MAX_RH entries. An id missing from tableMap leaves
                // the slot null. A 0-filled id gets a table only if tableMap has key 0.
                if (tableMap.TryGetValue(headIds[headIdx], out tableIdx))
                {
                    // we have a match, this cal table exists on bbox
                    m_headTables[headIdx] = HeadCalFiles(tableIdx, headIdx);
                }
            }
        }

        /// <summary>
        /// Gets or sets cal file list (base box)
        /// </summary>
        CalFileList CalFiles
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the allocated tables on CalFileList per Head
        /// </summary>
        /// <param name="fileNumber">First cal file number of the set</param>
        /// <param name="headIndex">RH index 0-3</param>
        /// <returns>Allocated cal table</returns>
        CalFile HeadCalFiles(int fileNumber, int headIndex)
        {
            // Each head's tables are 200 file numbers apart; e.g. table 10 for head 2 is file 410.
            return CalFiles[fileNumber + (headIndex * 200)];
        }
        /// <summary>
        /// updaete base box cal file
        /// </summary>
        public override void Update()
        {
            // update cal files (base box) loaded to m_headTables[]
            for (int headIdx = 0; headIdx < HwSystemConfig.MAX_RH; headIdx++)
            {
                // Heads without a base box table have nothing to write back.
                if (m_headTables[headIdx] != null)
                {
                    m_headTables[headIdx].Update();
                }
            }
        }
        /// <summary>
        /// load base box cal file
        /// </summary>
        /// <param name="smartLoadFromCache">true to load if file "lastmodified" is changed. else load</param>
        /// <param name="notify">true to inform to deps</param>
        /// <param name="loadDefault">reset if SmartLoadCacheCheck fails</param>
        /// <param name="import">set by CalApp as true</param>
        /// <returns></returns>
        public override LoadSuccess Load(bool smartLoadFromCache, bool notify = true, bool loadDefault = false, bool import = false)
        {
            // Nothing is read here, and success is always reported; the data lives in the base box
            // files reached through CalFiles.
            return LoadSuccess.FileLoadSuccess;
        }
        /// <summary>
        /// all Row data in Cal File m_headTables[col](offset=col*col*row)
        /// clear to 0
        /// </summary>
        public override void ClearAll()
        {
            // Each SetValue raises its own item change, and a single DoNotify follows once all
            // Size points are cleared.
            for (int index = 0; index < Size; index++)
            {
                SetValue(index, 0.0);
            }
            DoNotify();
        }

        /// <summary>
        /// Gets value in cal file based on headIndex and rowIndex
        /// </summary>
        /// <param name="index">point at cal table data</param>
        /// <returns>value</returns>
        public override double GetValue(int index)
        {
            // Rows beyond the underlying table's Size read as 0 rather than throwing.
            int rowIndex = index / ColSize;
            int headIndex = index % ColSize; // colIndex
            CalFile headTable = m_headTables[headIndex];
            if (headTable == null || rowIndex >= headTable.Size)
            {
                return 0.0;
            }
            return headTable.GetValue(rowIndex);
        }
        /// <summary>
        /// this is wrapper of GetValue which produce data among m_headTable CalFile data
        /// </summary>
        /// <param name="startindex"> starting index of m_headTabled CalFile data</param>
        /// <param name="endindex"> last index of m_headTabled CalFile data</param>
        /// <param name="value"> array data of given range</param>
        public override void GetRangeValues(int startindex, int endindex, out double[] value)
        {
            // endindex is exclusive. Equal indices give an empty array, and endindex below
            // startindex throws when the array is allocated.
            value = new double[endindex - startindex];
            int index = 0;
            for (int i = startindex; i < endindex; i++)
            {
                value[index++] = GetValue(i);
            }
        }
        /// <summary>
        /// this is wrapper of GetValue which produce data of m_headTable CalFile data in transposed slice for given colindex
        /// </summary>
        /// <param name="colindex"> index m_headTable</param>
        /// <param name="value"> whole rows of given colindex in m_headTable</param>
        public override void GetColValues(int colindex, out double[] value)
        {
            value = new double[RowSize];
            // Stepping by ColSize walks one head's rows: for head 1 the indices are 1, 1 +
            // ColSize, 1 + 2 * ColSize and so on.
            int index = colindex;
            for (int i = 0; i < RowSize; i++)
            {
                value[i] = GetValue(index);
                index += ColSize;
            }
        }
        /// <summary>
        /// this is wrapper of GetValue which produce data point of a row of given index[0..399]
        /// </summary>
        /// <param name="rowindex">index at row[0..399]</param>
        /// <param name="value">in 1D array of intended across[0..fileColSize]</param>
        public override void GetRowValues(int rowindex, out double[] value)
        {
            value = new double[ColSize];
            // Row r covers the flat indices r * ColSize through r * ColSize + ColSize - 1.
            int index = rowindex * ColSize;
            for (int i = 0; i < ColSize; i++)
            {
                value[i] = GetValue(index++);
            }
        }
        /// <summary>
        /// similar to GetValue, but instead of just read, 
        /// set given data point put in to the cal table
        /// </summary>
        /// <param name="index">index at m_headTab[0..(3*400)]</param>
        /// <param name="data">data to set</param>
        public override void SetValue(int index, double data)
        {
            // This call sets the value of the cal file.  For some media this is a no-op (cal files are not modifiable).
            int rowIndex = index / ColSize;
            int headIndex = index % ColSize;
            CalFile headTable = m_headTables[headIndex];
            if (headTable == null || rowIndex >= headTable.Size)
            {
                return;
            }
            headTable.SetValue(rowIndex, data);
            // The item change is raised only when the underlying table actually took the value.
            SendItemChanged(index, data);
        }
        /// <summary>
        /// wrapper SetValue
        /// </summary>
        /// <param name="startindex">start index at m</param>
        /// <param name="endindex"></param>
        /// <param name="value"></param>
        public override void SetRangeValues(int startindex, int endindex, double[] value)
        {
            // value must hold at least endindex - startindex entries. Points of heads without a
            // table are skipped silently.
            int index = 0;
            for (int i = startindex; i < endindex; i++)
            {
                SetValue(i, value[index++]);
            }
            DoNotify();
        }
        /// <summary>
        /// do binary search given value within startIndex, length of m_headTable[0..399]. 
        /// Implementation here is incomplete
        /// </summary>
        /// <param name="value"> given value to sear0..399</param>
        /// <param name="startIndex">start pos. of searching</param>
        /// <param name="length">length of search</param>
        /// <returns>index of cal table where value is stored</returns>
        public override int BinarySearch(double value, int startIndex, int length)
        {
            // This is fine, this feature is not needed in the usage of this cal file
            return 0;
        }
        /// <summary>
        /// Put comment with cal file name&number
        /// </summary>
        /// <returns></returns>
        public override string CreateFileConstantDefinition()
        {
            // For file "Foo" number 12 this gives a summary line "CalFile Foo: 12" and "public
            // const int CAL_FN_Foo = 12;".
            return string.Format("\t/// <summary>CalFile {0}: {1}</summary>\r\n", FileName, FileNumber) +
                   string.Format("\tpublic const int CAL_FN_{0} = {1};", FileName, FileNumber);
        }
    }
}
