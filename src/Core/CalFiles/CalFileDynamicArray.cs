namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// A cal file built in memory by code (rows x cols, one sub-table). It has no store and no default data:
    /// loading or resetting it keeps its values.
    /// </summary>
    public class CalFileDynamicArray : CalFile
    {
        public CalFileDynamicArray(int rows, int cols, string fileName, int fileNumber)
            : base(fileName, fileNumber)
        {
            // The table is allocated only here, so its size and values are fixed by the code that
            // builds it.
            Allocate(rows, cols, 1);
            IsDefaultOnly = true;
        }

        /// <summary>
        /// Keeps the values in memory.
        /// </summary>
        public override LoadSuccess Load(bool smartLoadFromCache, bool notify = true, bool loadDefault = false, bool import = false)
        {
            // Reports success without touching the data, so values set by code survive any load or
            // reset.
            return LoadSuccess.FileLoadSuccess;
        }
    }
}
