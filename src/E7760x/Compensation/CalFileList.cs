using System.Collections.Generic;
using System.Linq;
using Keysight.ObtPhysics.NG.Core;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Implements container of CalTable that retrieves file# once and uses it
    /// If file# is already visited, it finds it from the cache.
    /// otherwise, open calfile files
    /// </summary>
    public class CalFileList
    {
        private Core.CalFiles.CalDataManager m_cm;// to open cal file
        private Dictionary<int, Core.CalFiles.CalFile> m_calFiles;// cached CalFiles info
        
        /// <summary>
        /// Constructor that creates map for calTable
        /// </summary>
        /// <param name="cm">Core.CalFiles.CalDataManager to load cal file </param>
        public CalFileList(Core.CalFiles.CalDataManager cm)
        {
            m_cm = cm;
            m_calFiles = new Dictionary<int, Core.CalFiles.CalFile>();
        }
       
        /// <summary>
        /// getIndex[.] which is of type Core.CalFiles.CalFile
        /// and will open calfile if calfile is not created
        /// return cache table refernece
        /// </summary>
        /// <param name="fileNumber">File number</param>
        /// <returns>Core.CalFiles.cal</returns>
        public Core.CalFiles.CalFile this[int fileNumber]
        {
            get
            {
                Core.CalFiles.CalFile file;
                // On a miss the file comes from m_cm and is stored, so later calls return the same
                // CalFile instance.
                if (m_calFiles.TryGetValue(fileNumber, out file))
                {
                    // it is already here
                    return file;
                }
                else
                {
                    // load up the cal file
                    file = m_cm.CalFiles[fileNumber];
                    // If the m_cm lookup throws, nothing is added and the next call tries again.
                    m_calFiles.Add(fileNumber, file);
                    return file;
                }
            }
        }
        /// <summary>
        /// Query all CalTables's LoadedFromDefault, and Size>0
        /// </summary>
        /// <returns> true if all calfile is not loaded from default and all calfile size >0</returns>
        public bool IsDataNotRequiringAlignment()
        {
            // Only files already fetched through the indexer are checked. With nothing cached,
            // this returns true.
            bool result = true;
            
            Dictionary<int, Core.CalFiles.CalFile>.ValueCollection values = m_calFiles.Values;
            foreach (Core.CalFiles.CalFile c in values)
                result = result && !(c.LoadedFromDefault);
            // Once result is false, the && short-circuits and Size is no longer read.
            foreach (Core.CalFiles.CalFile c in values)
                result = result && c.Size > 0;
            return result;
        }
    }
}
