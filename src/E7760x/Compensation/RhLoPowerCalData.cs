using System.Linq;
using System.Text;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Cal data access for the RH LO power (up-converter and down-converter tables).
    /// Values are stored in the cal files in milli-dB.
    /// </summary>
    public class RhLoPowerCalData
    {
        /// <summary>
        /// Stored but never read in this class.
        /// </summary>
        private IRhRfResponseCalData m_rhRfResponseCalData;
        private Core.CalFiles.CalFile m_ucLoCalFile;
        private Core.CalFiles.CalFile m_dcLoCalFile;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rhRfResponseCalData">RH RF response cal data</param>
        /// <param name="ucLoCalFile">Up-converter LO cal file</param>
        /// <param name="dcLoCalFile">Down-converter LO cal file</param>
        public RhLoPowerCalData(IRhRfResponseCalData rhRfResponseCalData, Core.CalFiles.CalFile ucLoCalFile, Core.CalFiles.CalFile dcLoCalFile)
        {
            m_rhRfResponseCalData = rhRfResponseCalData;
            m_ucLoCalFile = ucLoCalFile;
            m_dcLoCalFile = dcLoCalFile;
        }

        /// <summary>
        /// Query whether the LO cal file is not loaded from default and holds data
        /// </summary>
        /// <param name="isTx">true for the up-converter table, false for the down-converter table</param>
        /// <returns>true if no alignment is required</returns>
        public bool IsDataNotRequiringAlignment(bool isTx)
        {
            // isTx picks the up-converter table; false picks the down-converter table. The other
            // LO methods select the same way.
            Core.CalFiles.CalFile file = isTx ? m_ucLoCalFile : m_dcLoCalFile;
            // A file that fell back to its defaults, or holds no data, counts as needing
            // alignment.
            return !file.LoadedFromDefault && file.Size > 0;
        }

        /// <summary>
        /// Reads the LO attenuation settings of a channel
        /// </summary>
        /// <returns>false if the channel is out of range</returns>
        public bool QueryRhLoAttenuation(uint chanNum, bool isTx, out double rhLoAtten, out double bbLoPower, out double bbLoAtten, out double bbLoMainAtten, out double bbLoOutAtten)
        {
            Core.CalFiles.CalFile file = isTx ? m_ucLoCalFile : m_dcLoCalFile;
            // RowSize is the channel count. Out-of-range channels set every output to NaN, so a
            // caller that ignores the return value still gets no usable number.
            if (chanNum >= file.RowSize)
            {
                rhLoAtten = double.NaN;
                bbLoPower = double.NaN;
                bbLoAtten = double.NaN;
                bbLoMainAtten = double.NaN;
                bbLoOutAtten = double.NaN;
                return false;
            }
            // Columns hold RH LO atten, BB LO power, BB main atten and BB out atten, each in
            // milli-dB.
            rhLoAtten = GetPowerDb(file, (int)chanNum, 0);
            bbLoPower = GetPowerDb(file, (int)chanNum, 1);
            bbLoMainAtten = GetPowerDb(file, (int)chanNum, 2);
            bbLoOutAtten = GetPowerDb(file, (int)chanNum, 3);
            // The total BB attenuation is derived, not stored. For example, 10.5 dB main plus 3.25
            // dB out gives 13.75 dB.
            bbLoAtten = bbLoMainAtten + bbLoOutAtten;
            return true;
        }

        /// <summary>
        /// Writes the LO attenuation settings of a channel
        /// </summary>
        /// <returns>false if the channel is out of range</returns>
        public bool UpdateRhLoAttenuation(uint chanNum, bool isTx, double rhLoAtten, double bbLoPower, double bbLoMainAtten, double bbLoOutAtten)
        {
            Core.CalFiles.CalFile file = isTx ? m_ucLoCalFile : m_dcLoCalFile;
            if (chanNum >= file.RowSize)
            {
                return false;
            }
            // The cast truncates toward zero: 1.2345 dB is stored as 1234 and -1.2345 dB as -1234.
            // Writing here does not call Update; SaveLoAttenuation does.
            file[(int)chanNum, 0] = (int)(rhLoAtten * 1000.0);
            file[(int)chanNum, 1] = (int)(bbLoPower * 1000.0);
            file[(int)chanNum, 2] = (int)(bbLoMainAtten * 1000.0);
            file[(int)chanNum, 3] = (int)(bbLoOutAtten * 1000.0);
            return true;
        }

        /// <summary>
        /// Saves the LO cal file
        /// </summary>
        public void SaveLoAttenuation(bool isTx)
        {
            (isTx ? m_ucLoCalFile : m_dcLoCalFile).Update();
        }

        /// <summary>
        /// Resets the LO cal file
        /// </summary>
        public void ResetLoAttenuation(bool isTx)
        {
            Core.CalFiles.CalFile file = isTx ? m_ucLoCalFile : m_dcLoCalFile;
            StringBuilder log = new StringBuilder();
            // The reset log is built and then discarded.
            file.ResetCalFile(true, log);
        }

        private double GetPowerDb(Core.CalFiles.CalFile file, int row, int col)
        {
            // Dividing by 1000.0 keeps the fraction, so 1234 milli-dB reads back as 1.234 dB.
            return file[row, col] / 1000.0;
        }

        private void SetPowerDb(Core.CalFiles.CalFile file, int row, int col, double power)
        {
            file[row, col] = (int)(power * 1000.0);
        }
    }
}
