/*
 * Supplies one RF head's calibration data to the compensator. It opens that head's numbered
 * calibration tables, precomputes complex flatness tables, and answers queries for attenuator
 * states, filter and path settings, IF/RF frequency mapping, DAC values and IF drive targets. The
 * constructor only records identity and registers the object on the head configuration. Build must
 * run before any query, because it opens every table, counts channels and attenuator states,
 * allocates and fills the flatness tables and registers the SEM tables. Most queries branch on the
 * IF port (low or high) and Tx port (Tx or TxRx) read live from m_headConfig, and results are
 * written into an RhHwSettingsDouble block that VerifyHwConfig puts in place.
 */
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Serves calibration queries for a single head, selected by HeadIndex. Head-specific tables
    /// are reached through HeadCalFiles, which adds a per-head offset, while shared tables such as
    /// user flatness and trigger DAC are opened unshifted and indexed by HeadIndex instead.
    /// </summary>
    class RhRfResponseCalDataDouble : IRhRfResponseCalData
    {
        #region Constructors
        /// <summary>
        /// Three-dimensional store indexed as [channel, attenuator state, frequency point].
        /// QueryFlatness_Cal reads the real part of each entry as a magnitude in dB and the
        /// imaginary part as a phase in cycles, so entries are not ready-to-use complex gains.
        /// </summary>
        protected class ComplexFlatnessTable
        {
            protected Complex[,,] table;

            /// <summary>
            /// Leaves the backing array null, so a derived class using this constructor must
            /// allocate table itself before any indexer or GetLength call.
            /// </summary>
            public ComplexFlatnessTable()
            {
            }

            public ComplexFlatnessTable(int xSize, int ySize, int zSize)
            {
                table = new Complex[xSize, ySize, zSize];
            }

            /// <summary>
            /// The base version ignores the channel because every channel shares one size per
            /// dimension; index 0 is channels, 1 is attenuator states and 2 is frequency points.
            /// </summary>
            public virtual int GetLength(int channel, int index)
            {
                return table.GetLength(index);
            }

            public virtual Complex this[int xIndex, int yIndex, int zIndex]
            {
                get { return table[xIndex, yIndex, zIndex]; }
                set { table[xIndex, yIndex, zIndex] = value; }
            }
        }

        /// <summary>
        /// Receiver channels can have different numbers of valid attenuator states, so this table
        /// allocates the largest count for every channel and reports each channel's own count for
        /// dimension 1.
        /// </summary>
        protected class DcComplexFlatnessTable : ComplexFlatnessTable
        {
            private int[] m_ySize;

            public DcComplexFlatnessTable(int xSize, int[] ySize, int zSize)
            {
                m_ySize = ySize;
                // Finds the largest per-channel state count, e.g. ySize {12, 9} allocates 12
                // states for both channels, leaving states 9 to 11 unused for the second channel.
                int maxSize = 0;
                for(int i=0; i<m_ySize.Length; i++)
                {
                    if (m_ySize[i] > maxSize)
                        maxSize = m_ySize[i];
                }
                table = new Complex[xSize, maxSize, zSize];
            }

            /// <summary>
            /// Only dimension 1 is per channel: GetLength(1, 1) with ySize {12, 9} returns 9, while
            /// dimensions 0 and 2 fall back to the shared array lengths.
            /// </summary>
            public override int GetLength(int channel, int index)
            {
                if (index == 1)
                    return m_ySize[channel];
                return base.GetLength(channel, index);
            }
        }
        /// <summary>
        /// Records identity and configuration only; no tables are opened here, so every query that
        /// reads a CalFile or flatness table depends on Build having been called first.
        /// </summary>
        public RhRfResponseCalDataDouble(CalDataManager cm, int headIndex, int rhHwId, int rfHwRev,
            RhConfig headConfig)
        {
            m_headConfig = headConfig;
            CalDataManager = cm;
            CalFiles = new CalFileList(cm);
            HeadIndex = headIndex;
            RhHwId = rhHwId;
            RhRevision = rfHwRev;
            // Each head's tables sit 200 numbers apart, so head 1 asking for table 8130 actually
            // opens 8330, and the SEM tables registered later are shifted the same way.
            m_fileOffset = headIndex * 200;
            m_semLoFreqs = new Dictionary<double, bool>();
            // These ranging constants are fixed here and have private setters that nothing else in
            // this class assigns; of them, only HD_RECEIVER_RANGING_TARGET_POWER is read within
            // this class, by the DC branch of QueryTargetIfDrive.
            HD_RECEIVER_RANGING_OFFSET = -40.0;
            HD_RECEIVER_RANGING_SLOPE = 0.5;
            HD_RECEIVER_RANGING_TARGET_POWER = -8.0;
            HD_RECEIVER_NUM_VALID_ROWS = 0;
            HD_RECEIVER_ATT6_VAL = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 = 0;
            HD_SOURCE_RANGING_TARGET_POWER = -19.0;
            // Makes the head configuration point back at this instance, so code holding only the
            // configuration reaches these calibration queries.
            headConfig.calData = this;
        }

        #endregion

        #region Private Members
        private CalDataManager CalDataManager { get; set; }
        private CalFileList CalFiles { get; set; }
        private int HeadIndex { get; set; }
        private int m_fileOffset;
        /// <summary>
        /// Keyed by LO frequency so each frequency appears once; it is created empty here and
        /// SemLoFrequencies exposes its keys.
        /// </summary>
        protected Dictionary<double, bool> m_semLoFreqs;
        private RhConfig m_headConfig;
        public double HD_RECEIVER_RANGING_OFFSET { get; private set; }
        public double HD_RECEIVER_RANGING_SLOPE { get; private set; }
        public double HD_RECEIVER_RANGING_TARGET_POWER { get; private set; }
        public int HD_RECEIVER_NUM_VALID_ROWS { get; private set; }
        public int HD_RECEIVER_ATT6_VAL { get; private set; }
        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 { get; private set; }
        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 { get; private set; }
        public double HD_SOURCE_RANGING_TARGET_POWER { get; private set; }
        private int FileOffset { get { return m_fileOffset; } }
        /// <summary>
        /// Column indices into a channel definition row: LO frequency, minimum RF frequency and
        /// maximum RF frequency, each stored scaled and converted by GetFrequencyHz.
        /// </summary>
        private const int CH_DEF_COL_LOFREQ = 0;
        private const int CH_DEF_COL_RFMINFREQ = 1;
        private const int CH_DEF_COL_RFMAXFREQ = 2;

        #endregion

        #region Public Methods and Properties
        /// <summary>
        /// Property returns the sorted SEM LO frequencies
        /// </summary>
        public double[] SemLoFrequencies
        {
            // Builds a fresh array of the dictionary keys on each call and sorts it ascending, so
            // callers may modify the result without touching m_semLoFreqs.
            get
            {
                double[] compileList = m_semLoFreqs.Keys.ToArray();
                Array.Sort(compileList);
                return compileList;
            }
        }

        /// <summary>
        /// Construct the Head data sets
        /// </summary>
        /// <param name="errList"></param>
        public void Build(List<string> errList)
        {
            // The four channel definition tables are opened first because their row counts decide
            // how many source and receiver channels exist, and every per-channel array below is
            // sized from those counts.
            lfIfDcChannelDefinition = HeadCalFiles(8130);
            lfIfUcChannelDefinition = HeadCalFiles(8131);
            hfIfDcChannelDefinition = HeadCalFiles(8132);
            hfIfUcChannelDefinition = HeadCalFiles(8133);

            m_lfSourceChannels = lfIfUcChannelDefinition.RowSize;
            m_hfSourceChannels = hfIfUcChannelDefinition.RowSize;
            m_lfReceiverChannels = lfIfDcChannelDefinition.RowSize;
            m_hfReceiverChannels = hfIfDcChannelDefinition.RowSize;

            // Per-channel receiver tables for the low IF port. Numbers are laid out in blocks
            // spaced five apart (8010, 8015, 8020 ...), so channel i of a block takes base + i and
            // a count above five would reach into the next block.
            lfIfDcAttenResponse = new CalFileArray[m_lfReceiverChannels];
            lfIfDcTempComp = new CalFileArray[m_lfReceiverChannels];
            lfIfDcAttenSetting = new CalFileArray[m_lfReceiverChannels];
            for (int i = 0; i < m_lfReceiverChannels; i++)
            {
                lfIfDcAttenResponse[i] = HeadCalFiles(8010 + i);
                lfIfDcTempComp[i] = HeadCalFiles(8090 + i);
                lfIfDcAttenSetting[i] = HeadCalFiles(8110 + i);
            }
            hfIfDcAttenResponse = new CalFileArray[m_hfReceiverChannels];
            hfIfDcTempComp = new CalFileArray[m_hfReceiverChannels];
            hfIfDcAttenSetting = new CalFileArray[m_hfReceiverChannels];
            for (int i = 0; i < m_hfReceiverChannels; i++)
            {
                hfIfDcAttenResponse[i] = HeadCalFiles(8015 + i);
                hfIfDcTempComp[i] = HeadCalFiles(8095 + i);
                hfIfDcAttenSetting[i] = HeadCalFiles(8115 + i);
            }
            // Low IF source channels have both Tx and TxRx variants of each table, while the high
            // IF source arrays below hold TxRx variants only; high IF Tx lookups therefore have no
            // table to use.
            lfIfUcAttenPathResponseTx = new CalFileArray[m_lfSourceChannels];
            lfIfUcAttenPathResponseTxRx = new CalFileArray[m_lfSourceChannels];
            lfIfUcAmpPathResponseTx = new CalFileArray[m_lfSourceChannels];
            lfIfUcAmpPathResponseTxRx = new CalFileArray[m_lfSourceChannels];
            lfIfUcAtt7_1_RelResponse = new CalFileArray[m_lfSourceChannels];
            lfIfUcLowPowerOffsetTx = new CalFileArray[m_lfSourceChannels];
            lfIfUcLowPowerOffsetTxRx = new CalFileArray[m_lfSourceChannels];
            lfIfUcTempComp = new CalFileArray[m_lfSourceChannels];
            for (int i = 0; i < m_lfSourceChannels; i++)
            {
                lfIfUcAttenPathResponseTx[i] = HeadCalFiles(8020 + i);
                lfIfUcAttenPathResponseTxRx[i] = HeadCalFiles(8025 + i);
                lfIfUcAmpPathResponseTx[i] = HeadCalFiles(8035 + i);
                lfIfUcAmpPathResponseTxRx[i] = HeadCalFiles(8040 + i);
                lfIfUcAtt7_1_RelResponse[i] = HeadCalFiles(8050 + i);
                lfIfUcLowPowerOffsetTx[i] = HeadCalFiles(8065 + i);
                lfIfUcLowPowerOffsetTxRx[i] = HeadCalFiles(8070 + i);
                lfIfUcTempComp[i] = HeadCalFiles(8080 + i);
            }
            hfIfUcAttenPathResponseTxRx = new CalFileArray[m_hfSourceChannels];
            hfIfUcAmpPathResponseTxRx = new CalFileArray[m_hfSourceChannels];
            hfIfUcLowPowerOffsetTxRx = new CalFileArray[m_hfSourceChannels];
            hfIfUcTempComp = new CalFileArray[m_hfSourceChannels];
            for (int i = 0; i < m_hfSourceChannels; i++)
            {
                hfIfUcAttenPathResponseTxRx[i] = HeadCalFiles(8030 + i);
                hfIfUcAmpPathResponseTxRx[i] = HeadCalFiles(8045 + i);
                hfIfUcLowPowerOffsetTxRx[i] = HeadCalFiles(8075 + i);
                hfIfUcTempComp[i] = HeadCalFiles(8085 + i);
            }
            lfIfDcFlatnessFreqIndex = HeadCalFiles(8055);
            lfIfUcFlatnessFreqIndex = HeadCalFiles(8056);
            hfIfDcFlatnessFreqIndex = HeadCalFiles(8057);
            hfIfUcFlatnessFreqIndex = HeadCalFiles(8058);
            lfIfCableAlignmentIndex = HeadCalFiles(8059);
            hfIfCableAlignmentIndex = HeadCalFiles(8060);
            lfIfUcReference = HeadCalFiles(8100);
            lfIfDcReference = HeadCalFiles(8101);
            hfIfUcReference = HeadCalFiles(8102);
            lfIfDcFeReferencePwrPk = HeadCalFiles(8103);
            hfIfDcFeReferencePwrPk = HeadCalFiles(8104);
            dsUcReferencePower = HeadCalFiles(8105);
            dsUcAtt7_3_DacSensitivity = HeadCalFiles(8120);
            dsUcAtt7_4_DacSensitivity = HeadCalFiles(8121);
            dsDcAtt7_5_DacSensitivity = HeadCalFiles(8122);
            dsDcAtt7_6_DacSensitivity = HeadCalFiles(8123);
            dsDcAtt7_7_DacSensitivity = HeadCalFiles(8124);
            dsUcAmpPathSetting = HeadCalFiles(8125);
            dsUcAttenPathSetting = HeadCalFiles(8126);
            lfIfLoPower = HeadCalFiles(8139);
            lfIfLoDrive = HeadCalFiles(8140);
            hfIfLoPower = HeadCalFiles(8141);
            hfIfLoDrive = HeadCalFiles(8142);
            lfIfLoAttenuator = HeadCalFiles(8143);
            hfIfLoAttenuator = HeadCalFiles(8144);
            dsUcAtt6_1_Default = HeadCalFiles(8145);
            dsUcAtt6_2_Default = HeadCalFiles(8146);
            dsUcAtt6_3_Default = HeadCalFiles(8152);
            dsUcAtt7_1_Default = HeadCalFiles(8147);
            dsUcAtt7_2_Setting = HeadCalFiles(8148);
            dsDcAtt7_6_Default = HeadCalFiles(8149);
            dsDcAtt7_7_Default = HeadCalFiles(8150);
            dsDcAtt7_8_Default = HeadCalFiles(8151);
            dsUcIfTargetPkPower = HeadCalFiles(8155);
            dsAttenP1DbBackoff = HeadCalFiles(8156);

            CalFileRhUcCableLossOffset = HeadCalFiles(8181);
            CalFileRhDcCableLossOffset = HeadCalFiles(8180);

            CalFileUcLoAtten = HeadCalFiles(8183);
            CalFileDcLoAtten = HeadCalFiles(8182);

            // The LO power data is built from the two LO attenuator tables just opened and keeps a
            // reference back to this object.
            LoPowerCalData = new RhLoPowerCalData(this, CalFileUcLoAtten, CalFileDcLoAtten);

            // These tables are opened without FileOffset, so one table serves every head; the head
            // is selected inside them by HeadIndex as a column (user flatness) or a row (trigger
            // DAC).
            CalFileDcUserFlatnessIndex = CalFiles[6161];
            CalFileDcUserFlatnessCorrection = CalFiles[6162];
            CalFileDcHiPwrUserFlatnessCorrection = CalFiles[6163];
            CalFileUcUserFlatnessIndex = CalFiles[7161];
            CalFileUcUserFlatnessCorrection = CalFiles[7162];
            CalFileTriggerDac = CalFiles[7165];

            // A source attenuator state is either an amplifier path row or an attenuator path row;
            // SourceAttenStates adds both counts to form one combined index range.
            m_sourceAttenStates = dsUcAttenPathSetting.RowSize;
            m_sourceAttenAmpStates = dsUcAmpPathSetting.RowSize;
            // The valid receiver attenuator state count per channel is the table's row count minus
            // any trailing rows whose column 0 is below 1000, i.e. below 1.0 once read through
            // GetPowerDb.
            m_lfReceiverAttenStates = new int[m_lfReceiverChannels];
            for (int i = 0; i < m_lfReceiverChannels; i++)
            {
                CalFile att = lfIfDcAttenSetting[i];
                int attenStateCount = att.RowSize;
                // Walks back from the last row, e.g. RowSize 10 with rows 7, 8 and 9 below 1000
                // gives a count of 7. The loop requires at least one row at or above 1000 so the
                // index stays at 0 or more.
                while(att[attenStateCount-1, 0] < 1000)
                {
                    attenStateCount--;
                }
                m_lfReceiverAttenStates[i] = attenStateCount;
            }
            m_hfReceiverAttenStates = new int[m_hfReceiverChannels];
            for (int i = 0; i < m_hfReceiverChannels; i++)
            {
                CalFile att = hfIfDcAttenSetting[i];
                int attenStateCount = att.RowSize;
                while (att[attenStateCount - 1, 0] < 1000)
                {
                    attenStateCount--;
                }
                m_hfReceiverAttenStates[i] = attenStateCount;
            }

            // Receiver tables use the per-channel state counts, and each table's frequency
            // dimension is the row count of the matching flatness frequency index table, which is
            // the same list GenerateAttenFlatnessTable_Cal iterates.
            m_lfIfDcAttenResponse_Cal = new DcComplexFlatnessTable(m_lfReceiverChannels, m_lfReceiverAttenStates, lfIfDcFlatnessFreqIndex.RowSize);
            m_hfIfDcAttenResponse_Cal = new DcComplexFlatnessTable(m_hfReceiverChannels, m_hfReceiverAttenStates, hfIfDcFlatnessFreqIndex.RowSize);
            // Source tables use SourceAttenStates(0) for every channel, since the source state
            // count does not depend on the channel.
            m_lfIfUcAttenResponseTx_Cal = new ComplexFlatnessTable(m_lfSourceChannels, SourceAttenStates(0), lfIfUcFlatnessFreqIndex.RowSize);
            m_lfIfUcAttenResponseTxRx_Cal = new ComplexFlatnessTable(m_lfSourceChannels, SourceAttenStates(0), lfIfUcFlatnessFreqIndex.RowSize);
            m_hfIfUcAttenResponseTxRx_Cal = new ComplexFlatnessTable(m_hfSourceChannels, SourceAttenStates(0), hfIfUcFlatnessFreqIndex.RowSize);
            // Filling needs the tables allocated just above and every response table opened
            // earlier; GenerateSemTables runs after it, once the original head configuration has
            // been restored.
            GenerateFlatnessTable();
            GenerateSemTables();
        }

        /// <summary>
        /// Verify Results contains a settings block that the DSO function
        /// expects this object to fill. Creates a new settings block if not
        /// valid.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public RhHwSettings VerifyHwConfig(RhUcCompensatorResult result)
        {
            // The `is` test is false both for another settings type and for null, so either case
            // is replaced by a fresh block; later query methods cast HwSettings to
            // RhHwSettingsDouble and depend on this having run.
            if (!(result.HwSettings is RhHwSettingsDouble))
            {
                result.HwSettings = new RhHwSettingsDouble();
            }
            return result.HwSettings;
        }

        /// <summary>
        /// Verify Results contains a settings block that the DSO function
        /// expects this object to fill. Creates a new settings block if not
        /// valid.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public RhHwSettings VerifyHwConfig(RhDcCompensatorResult result)
        {
            if (!(result.HwSettings is RhHwSettingsDouble))
            {
                result.HwSettings = new RhHwSettingsDouble();
            }
            return result.HwSettings;
        }

        public void SetLoAtten(RhCompensatorConfig config, IRhCompensatorResult result, int loAtten)
        {
            // A UC configuration writes the Tx LO attenuator, anything else the Rx one; channel
            // and LO frequency are passed on but do not affect the value written.
            SetLoAtten(loAtten, config is RhUcCompensatorConfig, result.Channel, result.LOFreq, result.HwSettings);
        }

        /// <summary>
        /// Add the LO attenuation of the passed head index to the hwSettings block for the system head
        /// </summary>
        /// <param name="loAtten"></param>
        /// <param name="isTxAtten"></param>
        /// <param name="hwSettings"></param>
        public void SetLoAtten(int loAtten, bool isTxAtten, int rhChannel, double loFreq, RhHwSettings hwSettings)
        {
            // Settings of any other type are left unchanged. The attenuation is cast to byte, so
            // in C#'s default unchecked context values above 255 wrap, e.g. 260 becomes 4.
            if(hwSettings is RhHwSettingsDouble)
            {
                RhHwSettingsDouble dspHwSettings = (RhHwSettingsDouble)hwSettings;
                if (isTxAtten)
                {
                    dspHwSettings.TX_ATT6_4_dB.val = (byte)loAtten;
                }
                else
                {
                    dspHwSettings.RX_ATT6_4_dB.val = (byte)loAtten;
                }
            }
        }

        /// <summary>
        /// Reserved.  This is mechanism RH uses if it needs to create new hw constraints that 
        /// must be enforced on compensator calls.  Not needed in hotmock for double.
        /// </summary>
        public void RecalculateUCAttenCompensation()
        {
        }

        /// <summary>
        /// Opens the Cal File for head 0 or 1
        /// </summary>
        /// <param name="fileNumber">Cal File number</param>
        /// <returns>Opened head cal file</returns>
        private CalFile HeadCalFiles(int fileNumber)
        {
            // Adds this head's offset, so the same table number opens a different file for each
            // head.
            return CalFiles[fileNumber + FileOffset];
        }
        private double GetPowerDb(CalFile file, int index)
        {
            // Stored values are scaled by 1000, so a raw 1500 reads as 1.5 dB and a raw -8000 as
            // -8.0 dB.
            return file[index] / 1000;
        }
        private double GetPowerDb(CalFile file, int row, int col)
        {
            return file[row, col] / 1000;
        }
        private double GetFrequencyHz(CalFile file, int index)
        {
            // Frequencies are stored in units of 1000 Hz, so a raw 2,000,000 becomes 2e9 Hz.
            return file[index] * 1000;
        }
        private double GetFrequencyHz(CalFile file, int row, int col)
        {
            return file[row, col] * 1000;
        }
        public int RhRevision { get; private set; }
        public int RhHwId { get; private set; }
        /// <summary>
        /// These read m_headConfig on every access, so temporarily swapping m_headConfig, as
        /// GenerateFlatnessTable does, redirects every port-dependent table choice in the class.
        /// </summary>
        private RhTxPortConfig TxPortConfig { get { return m_headConfig.txPortConfig; } }
        private RhIfPortConfig IfPortConfig { get { return m_headConfig.ifPortConfig; } }
        private RhIfTarget IfTxTarget { get { return m_headConfig.ifTarget; } }
        #endregion

        #region Data Members

        #region Calibration Data

        private CalFile[] lfIfDcAttenResponse { get; set; }
        private CalFile[] hfIfDcAttenResponse { get; set; }
        private CalFile[] lfIfUcAttenPathResponseTx { get; set; }
        private CalFile[] lfIfUcAttenPathResponseTxRx { get; set; }
        private CalFile[] hfIfUcAttenPathResponseTxRx { get; set; }
        private CalFile[] lfIfUcAmpPathResponseTx { get; set; }
        private CalFile[] lfIfUcAmpPathResponseTxRx { get; set; }
        private CalFile[] hfIfUcAmpPathResponseTxRx { get; set; }
        private CalFile[] lfIfUcAtt7_1_RelResponse { get; set; }
        private CalFile lfIfDcFlatnessFreqIndex { get; set; }
        private CalFile lfIfUcFlatnessFreqIndex { get; set; }
        private CalFile hfIfDcFlatnessFreqIndex { get; set; }
        private CalFile hfIfUcFlatnessFreqIndex { get; set; }
        private CalFile lfIfCableAlignmentIndex { get; set; }
        private CalFile hfIfCableAlignmentIndex { get; set; }
        private CalFile[] lfIfUcLowPowerOffsetTx { get; set; }
        private CalFile[] lfIfUcLowPowerOffsetTxRx { get; set; }
        private CalFile[] hfIfUcLowPowerOffsetTxRx { get; set; }
        private CalFile[] lfIfUcTempComp { get; set; }
        private CalFile[] hfIfUcTempComp { get; set; }
        private CalFile[] lfIfDcTempComp { get; set; }
        private CalFile[] hfIfDcTempComp { get; set; }
        private CalFile lfIfUcReference { get; set; }
        private CalFile lfIfDcReference { get; set; }
        private CalFile hfIfUcReference { get; set; }
        private CalFile lfIfDcFeReferencePwrPk { get; set; }
        private CalFile hfIfDcFeReferencePwrPk { get; set; }
        private CalFile dsUcReferencePower { get; set; }
        private CalFile[] lfIfDcAttenSetting { get; set; }
        private CalFile[] hfIfDcAttenSetting { get; set; }
        private CalFile dsUcAtt7_3_DacSensitivity { get; set; }
        private CalFile dsUcAtt7_4_DacSensitivity { get; set; }
        private CalFile dsDcAtt7_5_DacSensitivity { get; set; }
        private CalFile dsDcAtt7_6_DacSensitivity { get; set; }
        private CalFile dsDcAtt7_7_DacSensitivity { get; set; }
        private CalFile dsUcAmpPathSetting { get; set; }
        private CalFile dsUcAttenPathSetting { get; set; }
        private CalFile lfIfDcChannelDefinition { get; set; }
        private CalFile lfIfUcChannelDefinition { get; set; }
        private CalFile hfIfDcChannelDefinition { get; set; }
        private CalFile hfIfUcChannelDefinition { get; set; }
        private CalFile lfIfLoPower { get; set; }
        private CalFile lfIfLoDrive { get; set; }
        private CalFile hfIfLoPower { get; set; }
        private CalFile hfIfLoDrive { get; set; }
        private CalFile lfIfLoAttenuator { get; set; }
        private CalFile hfIfLoAttenuator { get; set; }
        private CalFile dsUcAtt6_1_Default { get; set; }
        private CalFile dsUcAtt6_2_Default { get; set; }
        private CalFile dsUcAtt6_3_Default { get; set; }
        private CalFile dsUcAtt7_1_Default { get; set; }
        private CalFile dsUcAtt7_2_Setting { get; set; }
        private CalFile dsDcAtt7_6_Default { get; set; }
        private CalFile dsDcAtt7_7_Default { get; set; }
        private CalFile dsDcAtt7_8_Default { get; set; }
        private CalFile dsUcIfTargetPkPower { get; set; }
        private CalFile dsAttenP1DbBackoff { get; set; }
        private CalFile CalFileDcUserFlatnessIndex { get; set; }
        private CalFile CalFileDcUserFlatnessCorrection { get; set; }
        private CalFile CalFileDcHiPwrUserFlatnessCorrection { get; set; }
        private CalFile CalFileUcUserFlatnessIndex { get; set; }
        private CalFile CalFileUcUserFlatnessCorrection { get; set; }
        private CalFile CalFileRhUcCableLossOffset { get; set; }
        private CalFile CalFileRhDcCableLossOffset { get; set; }
        private CalFile CalFileTriggerDac { get; set; }
        private CalFile CalFileUcLoAtten { get; set; }
        private CalFile CalFileDcLoAtten { get; set; }

        #endregion

        #region Calculation and Calibration Tables

        /// <summary>
        /// High IF reports the high IF source channel count; any other IF port value reports the
        /// low IF count.
        /// </summary>
        public int SourceChannels
        {
            get
            {
                if (IfPortConfig == RhIfPortConfig.High)
                {
                    return m_hfSourceChannels;
                }
                else
                {
                    return m_lfSourceChannels;
                }
            }
        }

        /// <summary>
        /// Same port split as SourceChannels, applied to receiver channels.
        /// </summary>
        public int ReceiverChannels
        {
            get
            {
                if (IfPortConfig == RhIfPortConfig.High)
                {
                    return m_hfReceiverChannels;
                }
                else
                {
                    return m_lfReceiverChannels;
                }
            }
        }

        public int SourceAttenStates(int chan)
        {
            // The channel argument does not affect the result. Combined indices run amp path
            // states first, then attenuator path states, e.g. 4 amp rows and 20 attenuator rows
            // give 24 states, with states 0 to 3 on the amp path.
            return m_sourceAttenAmpStates + m_sourceAttenStates;
        }
        public int ReceiverAttenStates(int channel)
        {
            // Only the Low port uses the low IF counts; any other port value uses the high IF
            // counts. The channel must be below the receiver channel count of that port or the
            // array index fails.
            if(IfPortConfig == RhIfPortConfig.Low)
            {
                return m_lfReceiverAttenStates[channel];
            }
            return m_hfReceiverAttenStates[channel];
        }
        private int m_sourceAttenStates;
        private int m_sourceAttenAmpStates;
        private int m_lfSourceChannels;
        private int m_hfSourceChannels;
        private int m_lfReceiverChannels;
        private int m_hfReceiverChannels;
        private int[] m_lfReceiverAttenStates;
        private int[] m_hfReceiverAttenStates;
        private ComplexFlatnessTable m_lfIfDcAttenResponse_Cal;
        private ComplexFlatnessTable m_hfIfDcAttenResponse_Cal;
        private ComplexFlatnessTable m_lfIfUcAttenResponseTx_Cal;
        private ComplexFlatnessTable m_lfIfUcAttenResponseTxRx_Cal;
        private ComplexFlatnessTable m_hfIfUcAttenResponseTxRx_Cal;

        #endregion

        #region Generation Attributes

        public RhPowerModeConfig SourceLowPowerModeConfig
        {
            // Because this reports Variable rather than Off, QueryUCAttenState always evaluates
            // its high-input-power check, and QueryVariablePowerModeOffset supplies the UC offset
            // for that mode.
            get { return RhPowerModeConfig.Variable; }
        }
        public RhPowerModeConfig ReceiverHighPowerModeConfig
        {
            // Because this reports Off, QueryDCAttenState never reports high input power, and
            // together with ReceiverHighPowerThresholdValid it marks the receiver high power mode
            // as unused.
            get { return RhPowerModeConfig.Off; }
        }
        public bool ReceiverHighPowerThresholdValid
        {
            get { return false; }
        }
        public bool IsDataNotRequiringAlignment()
        {
            // Delegates to the cal file list, which judges this across all the tables it has
            // opened.
            return CalFiles.IsDataNotRequiringAlignment();
        }

        #endregion

        #region File selection helpers using state
        private CalFile getCalFile(CalFile lfFile, CalFile hfFile)
        {
            // Chooses between the low and high IF version of a table from the live IF port; any
            // port other than High gets the low IF table.
            return IfPortConfig == RhIfPortConfig.High ? hfFile : lfFile;
        }
        private CalFile getCalFile(AlignConstants.HeadConverterType converterType, CalFile lfDcFile, CalFile lfUcFile, CalFile hfDcFile, CalFile hfUcFile)
        {
            bool isDc = converterType == AlignConstants.HeadConverterType.DC;
            return getCalFile(isDc, lfDcFile, lfUcFile, hfDcFile, hfUcFile);
        }

        /// <summary>
        /// Returns whichever argument matches the port and converter, including null; callers pass
        /// null for combinations with no table and then throw or test for it.
        /// </summary>
        private CalFile getCalFile(bool isDc, CalFile lfDcFile, CalFile lfUcFile, CalFile hfDcFile, CalFile hfUcFile)
        {
            if (IfPortConfig == RhIfPortConfig.High)
            {
                return isDc ? hfDcFile : hfUcFile;
            }
            else
            {
                return isDc ? lfDcFile : lfUcFile;
            }
        }

        /// <summary>
        /// Same selection as the CalFile version, applied to the precomputed flatness tables.
        /// </summary>
        private ComplexFlatnessTable getCalFile(bool isDc, ComplexFlatnessTable lfDcFile, ComplexFlatnessTable lfUcFile, ComplexFlatnessTable hfDcFile, ComplexFlatnessTable hfUcFile)
        {
            if (IfPortConfig == RhIfPortConfig.High)
            {
                return isDc ? hfDcFile : hfUcFile;
            }
            else
            {
                return isDc ? lfDcFile : lfUcFile;
            }
        }
        private double getUcAttenResponse(int freqRow, int attenState, CalFile attenFile, CalFile ampFile, out bool isAmp)
        {
            // Splits a combined state index between the two tables, e.g. with 4 amp states, state
            // 2 reads amp column 2 and state 7 reads attenuator column 3. isAmp tells the caller
            // which path was used.
            isAmp = attenState < m_sourceAttenAmpStates;
            CalFile useFile = isAmp ? ampFile : attenFile;
            int useAttenState = isAmp ? attenState : attenState - m_sourceAttenAmpStates;
            return GetPowerDb(useFile, freqRow, useAttenState);
        }
        private CalFile[] getCalFileArray(CalFile[] lfTxFile, CalFile[] lfTxRxFile, CalFile[] hfTxFile, CalFile[] hfTxRxFile)
        {
            // Picks Tx or TxRx tables within the selected IF port. A null argument passes through,
            // so high IF with Tx selected returns null for the UC arrays, which
            // QueryAttenFlatnessResponse turns into an exception.
            if (IfPortConfig == RhIfPortConfig.High)
            {
                return TxPortConfig == RhTxPortConfig.Tx ? hfTxFile : hfTxRxFile;
            }
            else
            {
                return TxPortConfig == RhTxPortConfig.Tx ? lfTxFile : lfTxRxFile;
            }
        }
        #endregion
        #endregion

        #region Compensator Queries

        #region Complex Flatness
        /// <summary>
        /// Compensator queries this object to obtain the complex flatness.
        ///  *NOTE: An implementation must be given to handle Table 64 - 66, but it
        /// may be implemented as a zero return.
        /// </summary>
        /// <param name="convertType"></param>
        /// <param name="channel"></param>
        /// <param name="loFreq"></param>
        /// <param name="frequencyIndex"></param>
        /// <param name="attenIndex"></param>
        /// <returns></returns>
        public Complex QueryFlatness(AlignConstants.HeadConverterType convertType, AlignConstants.HeadChannels channel, double loFreq, double frequencyIndex, int attenIndex=0)
        {
            // LO frequency is passed through but the lookup uses only the converter, channel,
            // frequency index and attenuator index against the precomputed tables.
            return QueryFlatness_Cal(convertType, channel, loFreq, frequencyIndex, attenIndex);
        }

        /// <summary>
        /// searches the cal file for a power / mag+phase combination
        /// </summary>
        /// <param name="convertType"></param>
        /// <param name="channel"></param>
        /// <param name="loFreq"></param>
        /// <param name="frequencyIndex"></param>
        /// <param name="attenIndex"></param>
        /// <returns></returns>
        private Complex QueryFlatness_Cal(AlignConstants.HeadConverterType convertType, AlignConstants.HeadChannels channel, double loFreq, double frequencyIndex, int attenIndex)
        {
            ComplexFlatnessTable useFile;
            int maxAttenIndex;
            // DC lookups use the receiver table of the current IF port; UC lookups use the TxRx or
            // Tx table, and since no high IF Tx table exists, high IF with Tx selected yields null
            // and the exception below.
            if (convertType == AlignConstants.HeadConverterType.DC)
            {
                useFile = getCalFile(true, m_lfIfDcAttenResponse_Cal, null,
                    m_hfIfDcAttenResponse_Cal, null);
                maxAttenIndex = ReceiverAttenStates((int)channel);
            }
            else
            {
                if (TxPortConfig == RhTxPortConfig.TxRx)
                {
                    useFile = getCalFile(false, null, m_lfIfUcAttenResponseTxRx_Cal,
                        null, m_hfIfUcAttenResponseTxRx_Cal);
                }
                else
                {
                    useFile = getCalFile(false, null, m_lfIfUcAttenResponseTx_Cal,
                        null, null);
                }
                maxAttenIndex = SourceAttenStates((int)channel);
            }
            if (useFile == null)
                throw new Exception("Invalid TX/RX path");
            // Dimension 2 is the frequency-point count, the same for every channel in both table
            // types.
            int freqPts = useFile.GetLength((int)channel, 2);
            // Clamps the fractional index into range: with 10 points, -0.3 becomes 0 and 9.4
            // becomes 9.0, because its ceiling 10 is out of range. The attenuator index is clamped
            // the same way to the valid state count.
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= freqPts)
            {
                frequencyIndex = freqPts - 1;
            }
            if (attenIndex < 0)
            {
                attenIndex = 0;
            }
            else if (attenIndex >= maxAttenIndex)
            {
                attenIndex = maxAttenIndex - 1;
            }
            // Interpolates linearly between the two neighbouring frequency points, separately on
            // dB magnitude and phase, e.g. index 2.25 takes point 2 plus 0.25 of the step to point
            // 3.
            Complex flatnessLl = useFile[(int)channel, attenIndex, (int)Math.Floor(frequencyIndex)];
            Complex flatnessUr = useFile[(int)channel, attenIndex, (int)Math.Ceiling(frequencyIndex)];
            Complex flatness  = flatnessLl + (flatnessUr - flatnessLl) * (frequencyIndex - Math.Floor(frequencyIndex));
            // Converts dB and cycles to a rectangular complex gain: -6 dB with 0.25 cycles gives
            // magnitude about 0.501 at 90 degrees, so the result is about (0, 0.501).
            double magRes = Math.Pow(10.0, (flatness.re / 20.0));
            double phRes = 2 * Math.PI * flatness.im;
            flatness.re = magRes * Math.Cos(phRes);
            flatness.im = magRes * Math.Sin(phRes);
            return flatness;
        }
        #endregion

        #region User Flatness
        public double QueryUserFlatness(AlignConstants.HeadConverterType convertType, double frequencyInHz,
            bool isHiPwr = false)
        {
            CalFile indexFile;
            CalFile responseFile;
            // DC queries can use a separate high power correction table when isHiPwr is set; UC
            // has a single correction table, so isHiPwr has no effect there.
            if (convertType == AlignConstants.HeadConverterType.DC)
            {
                indexFile = CalFileDcUserFlatnessIndex;
                responseFile = isHiPwr
                    ? CalFileDcHiPwrUserFlatnessCorrection
                    : CalFileDcUserFlatnessCorrection;
            }
            else
            {
                indexFile = CalFileUcUserFlatnessIndex;
                responseFile = CalFileUcUserFlatnessCorrection;
            }
            // A correction table loaded from its default means no user flatness calibration
            // exists, so the correction is zero dB.
            if (responseFile.LoadedFromDefault)
            {
                return 0.0; // No correction if we don't have a file.
            }
            // The index table maps the frequency to a fractional row, which is clamped to the
            // response table's rows in the same way as the flatness queries.
            double frequencyIndex = CommonCalData.QueryFrequencyIndex(frequencyInHz, indexFile);
            if (frequencyIndex < 0.0)
            {
                frequencyIndex = 0.0;
            }
            else if (Math.Ceiling(frequencyIndex) >= responseFile.RowSize)
            {
                frequencyIndex = responseFile.RowSize - 1;
            }
            // Each column of the shared correction table belongs to one head, so HeadIndex picks
            // the column; rows are interpolated linearly, e.g. index 4.5 between values 1.0 and
            // 2.0 gives 1.5.
            double resLl = responseFile[(int)Math.Floor(frequencyIndex), HeadIndex];
            double resUr = responseFile[(int)Math.Ceiling(frequencyIndex), HeadIndex];
            return resLl + (resUr - resLl) * (frequencyIndex - Math.Floor(frequencyIndex));
        }
        #endregion

        #region Trigger DAC value
        /// <summary>
        /// Query the trigger DAC for the head
        /// </summary>
        /// <returns></returns>
        public uint QueryTriggerDac(RhTrigDacType dacType)
        {
            // Only the ASK type has a stored value, in row HeadIndex column 0 of the shared table;
            // every other type returns 0.
            switch (dacType)
            {
                case RhTrigDacType.ASK:
                    return (uint)CalFileTriggerDac[HeadIndex, 0];
                default:
                    return 0;
            }
        }

        public void UpdateTriggerDac(bool doSave, bool doReset, uint askDacValue,
            uint fsk1DacValue, uint fsk2DacValue)
        {
            // A reset restores the table to its defaults and ignores the supplied DAC values.
            // Otherwise only the ASK value is stored, as row HeadIndex, and the FSK values have no
            // effect.
            if (doReset)
            {
                StringBuilder warningMessages = new StringBuilder();
                CalFileTriggerDac.ResetCalFile(true, warningMessages);
            }
            else
            {
                CalFileTriggerDac[HeadIndex, 0] = askDacValue;
                // Without doSave the new value stays in the in-memory table only; Update is called
                // only when saving is requested.
                if (doSave)
                {
                    CalFileTriggerDac.Update();
                }
            }
        }

        /// <summary>
        /// Valid if the calfile was modified with a calibrated value, even if just 1 value
        /// </summary>
        /// <returns></returns>
        public bool IsValidTriggerDacAlignment()
        {
            // Requires both that the table was not loaded from its default and that it holds at
            // least one value.
            return !CalFileTriggerDac.LoadedFromDefault && CalFileTriggerDac.Size > 0;
        }
        #endregion

        protected void GenerateFlatnessTable()
        {
            // Fills every precomputed flatness table by stepping a temporary head configuration
            // through each IF port and Tx port combination, because the lookup helpers read ports
            // from m_headConfig. The elapsed time is traced when it finishes.
            Stopwatch overallWatch_Start = new Stopwatch();
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Start.");
            overallWatch_Start.Start();
            // The caller's configuration is kept aside and reinstated at the end, so port state
            // seen by later queries is unaffected by the sweep.
            RhConfig original = m_headConfig;
            m_headConfig = new RhConfig();
            m_headConfig.ifPortConfig = RhIfPortConfig.Low;
            m_headConfig.txPortConfig = RhTxPortConfig.Tx;
            // Each low IF receiver channel is filled for its own number of valid attenuator
            // states, matching the per-channel sizes in DcComplexFlatnessTable.
            for (int i = 0; i < m_lfReceiverChannels; i++)
            {
                GenerateAttenFlatnessTable_Cal(m_lfReceiverAttenStates[i], AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
            }
            for (int i = 0; i < m_lfSourceChannels; i++)
            {
                GenerateAttenFlatnessTable_Cal(SourceAttenStates(0), AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
            }
            // Switching to TxRx sends the second pass of low IF source channels into the TxRx
            // table instead of the Tx table.
            m_headConfig.txPortConfig = RhTxPortConfig.TxRx;
            for (int i = 0; i < m_lfSourceChannels; i++)
            {
                GenerateAttenFlatnessTable_Cal(SourceAttenStates(0), AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
            }

            // The Tx port is still TxRx at this point, which the high IF source pass depends on:
            // with Tx selected, the high IF UC response arrays resolve to null and the lookups
            // throw.
            m_headConfig.ifPortConfig = RhIfPortConfig.High;
            for (int i = 0; i < m_hfReceiverChannels; i++)
            {
                GenerateAttenFlatnessTable_Cal(m_hfReceiverAttenStates[i], AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
            }
            for (int i = 0; i < m_hfSourceChannels; i++)
            {
                GenerateAttenFlatnessTable_Cal(SourceAttenStates(0), AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
            }

            // Restored only after all passes, so every pass above saw the temporary configuration.
            m_headConfig = original;

            overallWatch_Start.Stop();
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Elapsed milliseconds: " + overallWatch_Start.ElapsedMilliseconds.ToString());

        }
        protected void GenerateAttenFlatnessTable_Cal(int AttenSettingStates, AlignConstants.HeadConverterType convertType, AlignConstants.HeadChannels channel, double loFreq = 0.0)
        {
            // The frequency index table for this converter and port supplies the list of frequency
            // points; its row count also sized the destination table's frequency dimension in
            // Build.
            CalFile calFile = getCalFile(convertType, lfIfDcFlatnessFreqIndex, lfIfUcFlatnessFreqIndex, hfIfDcFlatnessFreqIndex, hfIfUcFlatnessFreqIndex);
            for (int attIndex = 0; attIndex < AttenSettingStates; attIndex++)
            {
                List<Complex> results = new List<Complex>();
                List<int> freqList = new List<int>();
                bool spectrumReversal = false;
                // Every row of the index table is a frequency point, so the generated response has
                // one entry per row.
                for (int i = 0; i < calFile.RowSize; i++)
                {
                    freqList.Add(i);
                }
                // The response is generated by CommonCalData from two callbacks: one maps a
                // frequency to a fractional flatness index for this channel, the other reads the
                // interpolated dB response at that index for the current attenuator state. The
                // channel is also passed as the column to read.
                results = CommonCalData.GenerateComplexResponse(
                    spectrumReversal, 20000.0,
                    calFile,  // calFile
                    freqList,  // freqList
                    (int)channel, // colIndex
                    (double freq) => QueryFrequencyIndex_UCDCFlatness(freq, convertType, channel, loFreq),
                    (double index) => QueryAttenFlatnessResponse(index, attIndex, convertType, 
                        AlignConstants.HeadUcAttType.NULL, channel, loFreq) // reponse
                    );
                // Chooses the destination table with the same converter and Tx port rules as
                // QueryFlatness_Cal, so the reader finds exactly what was written here.
                ComplexFlatnessTable lclTable = null;
                if (convertType == AlignConstants.HeadConverterType.DC)
                {
                    lclTable = getCalFile(true, m_lfIfDcAttenResponse_Cal, null,
                        m_hfIfDcAttenResponse_Cal, null);
                }
                else if(TxPortConfig == RhTxPortConfig.TxRx)
                {
                    lclTable = getCalFile(false, null, m_lfIfUcAttenResponseTxRx_Cal,
                        null, m_hfIfUcAttenResponseTxRx_Cal);
                }
                else
                {
                    lclTable = getCalFile(false, null, m_lfIfUcAttenResponseTx_Cal,
                        null, null);
                }
                if (lclTable == null)
                    throw new Exception("Invalid TX/RX path");
                // Stores the response for this channel and attenuator state, one entry per
                // frequency point in order.
                for (int i = 0; i < results.Count; i++)
                {
                    lclTable[(int)channel, attIndex, i] = results.ElementAt(i);
                }
            }
        }
        #endregion

        #region UC Cable Loss
        /// <summary>
        /// Included cable loss for the compensator; this head reports none.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public double QueryCableLoss(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            // UC configurations map to the UC converter, every other configuration to DC.
            AlignConstants.HeadConverterType converter = 
                config is RhUcCompensatorConfig
                    ? AlignConstants.HeadConverterType.UC : AlignConstants.HeadConverterType.DC;
            return QueryCableLoss(converter, result.IFFreqIndex);
        }

        /// <summary>
        /// Included cable loss for the converter; this head reports none.
        /// </summary>
        /// <param name="convertType"></param>
        /// <param name="freqIndex"></param>
        /// <returns></returns>
        public double QueryCableLoss(AlignConstants.HeadConverterType convertType, double freqIndex)
        {
            // Reports no cable loss for either converter; the cable loss used by the attenuator
            // and drive queries comes from the result's IfCableLoss instead.
            return 0.0;
        }
        #endregion

        #region Query Atten State
        /// <summary>
        /// Calculates the filters, attenuations defined by the compensator result. 
        /// </summary>
        /// <param name="config"></param>
        /// <param name="result"></param>
        /// <param name="freqIndex"></param>
        /// <param name="tempChange"></param>
        /// <param name="desiredResponse"></param>
        /// <param name="actualResponse"></param>
        /// <returns></returns>
        public bool QueryAttenState(RhCompensatorConfig config, IRhCompensatorResult result,
            double freqIndex, double tempChange, double desiredResponse, out double actualResponse)
        {
            // The result is cast to the type matching the configuration, so a UC configuration
            // paired with a DC result fails with an invalid cast.
            if(config is RhUcCompensatorConfig)
            {
                RhUcCompensatorResult ucResult = (RhUcCompensatorResult)result;
                return QueryUCAttenState(ucResult.LowPowerMode, ucResult.Channel, freqIndex, tempChange, ucResult, desiredResponse, out actualResponse);
            }
            else
            {
                RhDcCompensatorResult dcResult = (RhDcCompensatorResult)result;
                return QueryDCAttenState((AlignConstants.HeadChannels)dcResult.Channel, freqIndex, tempChange, dcResult, desiredResponse, out actualResponse);
            }
        }

        /// <summary>
        /// Query the atten state for the UC cal file
        /// </summary>
        /// <param name="lowPowerMode"></param>
        /// <param name="channel"></param>
        /// <param name="freqIndex"></param>
        /// <param name="tempChange"></param>
        /// <param name="desiredResponse"></param>
        /// <param name="actualResponse"></param>
        /// <returns></returns>
        private bool QueryUCAttenState(bool lowPowerMode, int channel, double freqIndex, double tempChange,
            RhUcCompensatorResult ucResult, double desiredResponse, out double actualResponse)
        {
            // Cable loss is removed from the target before the table search and added back to
            // actualResponse, so table values are compared against the head's own response.
            double cableLoss = ucResult.IfCableLoss;
            desiredResponse -= cableLoss;
            // The search uses the nearest whole frequency row; Math.Round uses round-half-to-even
            // by default, so 2.5 becomes 2 and 3.5 becomes 4.
            int freqPt = (int)Math.Round(freqIndex);

            //Hardware frequency dependent target IF drive attenuator settings
            double UCATTEN6_1 ;
            double UCATTEN6_2 ;
            double UCATTEN7_1 ;
            double att7PowerOffset = 0.0;
            ushort UCATTEN7_2 = 16383;
            CalFile ampFile;
            CalFile attenFile;
            // High IF always uses the TxRx tables, takes the 6_1 and 6_2 attenuators from
            // per-channel default tables, fixes 7_1 at 31.75 and applies no 7_1 relative offset.
            if (IfPortConfig == RhIfPortConfig.High)
            {
                ampFile = hfIfUcAmpPathResponseTxRx[channel];
                attenFile = hfIfUcAttenPathResponseTxRx[channel];
                UCATTEN6_1 = GetPowerDb(dsUcAtt6_1_Default, channel);
                UCATTEN6_2 = GetPowerDb(dsUcAtt6_2_Default, channel);
                UCATTEN7_1 = 31.75;
                att7PowerOffset = 0.0;
                UCATTEN7_2 = 16383;
            }
            else
            {
                // Low IF picks Tx or TxRx response tables from the Tx port, fixes 6_1 and 6_2 at
                // 15.5, and takes 7_1 and its relative response from the column chosen by the IF
                // target setting.
                if (TxPortConfig == RhTxPortConfig.TxRx)
                {
                    ampFile = lfIfUcAmpPathResponseTxRx[channel];
                    attenFile = lfIfUcAttenPathResponseTxRx[channel];
                }
                else
                {
                    ampFile = lfIfUcAmpPathResponseTx[channel];
                    attenFile = lfIfUcAttenPathResponseTx[channel];
                }
                UCATTEN6_1 = 15.5;
                UCATTEN6_2 = 15.5;
                UCATTEN7_1 = GetPowerDb(dsUcAtt7_1_Default, channel, (int)IfTxTarget);
                CalFile att7_1_rel = lfIfUcAtt7_1_RelResponse[channel];
                // The 7_1 relative response at this frequency is removed from the target before
                // searching and added back into respSetting afterwards, because the path tables do
                // not include it.
                att7PowerOffset = GetPowerDb(att7_1_rel, freqPt, (int)IfTxTarget);
                desiredResponse -= att7PowerOffset; 
                // This value is used raw as a DAC code, without the /1000 scaling of GetPowerDb.
                UCATTEN7_2 = (ushort)dsUcAtt7_2_Setting[channel];
            }

            // Two searches run together: the best state over all states, and the best state among
            // attenuator path states only, so the attenuator path can be preferred when it is
            // close enough.
            double minRespError = double.MaxValue, respSetting = double.NaN, respCalValue = 0.0;
            int minRespIndex = 0;
            double minRespErrorS = double.MaxValue, respSettingS = double.NaN, respCalValueS = 0.0;
            int minRespIndexS = 0;
            bool isAmp = false;
            bool isAmpS = false;
            for (int attenState = 0; attenState < SourceAttenStates(channel); attenState++)
            {
                
                bool isAmpLocal;
                double rowresp = getUcAttenResponse(freqPt, attenState, attenFile, ampFile, out isAmpLocal);
                double tempchangerow = 0.0;
                // The temperature term is evaluated only for a nonzero temperature change;
                // QueryTempCompSlope in this class returns 0, so the term is always 0 here.
                if (tempChange != 0)
                {
                    tempchangerow = QueryTempCompSlope(freqIndex, attenState, AlignConstants.HeadConverterType.UC,
                        (AlignConstants.HeadChannels)channel) * tempChange;
                }

                // Error is the absolute distance to the target; the strict less-than keeps the
                // lowest state index when two states tie.
                double deltaResp = Math.Abs(rowresp - (desiredResponse + tempchangerow));
                if (deltaResp < minRespError)
                {
                    minRespError = deltaResp;
                    respSetting = rowresp;
                    minRespIndex = attenState;
                    isAmp = isAmpLocal;
                    respCalValue = tempchangerow;
                }

                // Amp path states never enter this second search, so it finds the best attenuator
                // path state even when an amp state is better overall.
                if (!isAmpLocal && deltaResp < minRespErrorS)
                {
                    minRespErrorS = deltaResp;
                    respSettingS = rowresp;
                    minRespIndexS = attenState;
                    respCalValueS = tempchangerow;
                }
            }
            // An attenuator path state within 1 dB of the target replaces a better amp path
            // choice, e.g. amp error 0.2 dB and attenuator error 0.7 dB selects the attenuator
            // state.
            if (isAmp && minRespErrorS < 1.0)
            {
                minRespError = minRespErrorS;
                respSetting = respSettingS;
                minRespIndex = minRespIndexS;
                respCalValue = respCalValueS;
                isAmp = false;
            }
            byte UCATTEN7_3_dB ;
            byte UCATTEN7_4_dB ;
            // On the amp path, 7_3 comes from the amp path setting row and 7_4 is fixed at 30. The
            // byte casts truncate toward zero, so 12.75 becomes 12.
            if (isAmp)
            {
                UCATTEN7_3_dB = (byte)GetPowerDb(dsUcAmpPathSetting, minRespIndex, 0);
                UCATTEN7_4_dB = 30;
            }
            else
            {
                // Attenuator path rows start after the amp states, so the combined index minus the
                // amp count gives the row; columns 0 and 1 hold 7_3 and 7_4.
                int attenIndex = minRespIndex - m_sourceAttenAmpStates;
                UCATTEN7_3_dB = (byte)GetPowerDb(dsUcAttenPathSetting, attenIndex, 0);
                UCATTEN7_4_dB = (byte)GetPowerDb(dsUcAttenPathSetting, attenIndex, 1);
            }
            //Fill the resulting structure
            RhHwSettingsDouble hwSettings = (RhHwSettingsDouble)ucResult.HwSettings;
            // The cast just above requires VerifyHwConfig to have placed an RhHwSettingsDouble
            // block in the result; any other settings type raises an invalid cast.
            hwSettings.ATT6_1_dB.val = UCATTEN6_1;
            hwSettings.ATT6_2_dB.val = UCATTEN6_2;
            hwSettings.ATT7_1_dB.val = UCATTEN7_1;
            hwSettings.ATT7_2_DAC.val = UCATTEN7_2;
            hwSettings.ATT7_3_dB.val = UCATTEN7_3_dB;
            // Each DAC code is derived from the whole-dB setting just chosen via its sensitivity
            // table.
            hwSettings.ATT7_3_DAC.val = (ushort)QueryUCDacSetting_Att7_3(UCATTEN7_3_dB);
            hwSettings.ATT7_4_dB.val = UCATTEN7_4_dB;
            hwSettings.ATT7_4_DAC.val = (ushort)QueryUCDacSetting_Att7_4(UCATTEN7_4_dB);
            hwSettings.UseTxAmpPath.val = isAmp;
            hwSettings.TxLowPowerMode.val = lowPowerMode;

            // include att7_1 relative response, which is not otherwise accounted for
            respSetting += att7PowerOffset;

            // this is displayed / used by top level, subtract cable loss
            actualResponse = respSetting - respCalValue + cableLoss;

            // indicates the index's below are for the amp setting vs the attenuator setting
            bool isHighInputPower = false;
            // With the low power mode available, the last combined state counts as high input
            // power; with 24 states that is index 23.
            if (SourceLowPowerModeConfig != RhPowerModeConfig.Off)
            {
                // we only know if we are goign to use hiPowerMode if we have the option
                isHighInputPower = minRespIndex == SourceAttenStates(channel) - 1;
            }
            // Worked example: target 5 with cable loss 2 becomes 3, and a 0.5 offset makes it 2.5.
            // A chosen row of 2.4 gives respSetting 2.9 and actualResponse 4.9, so RhTableGain is
            // -2.9 and RhGain is -4.9.
            ucResult.Atten_Index = minRespIndex;
            ucResult.RhTableGain = -respSetting; // The atten/filter response
            ucResult.RhTempCompGain = respCalValue;    // Temperature comp gain
            ucResult.RhGain = -actualResponse; // The final gain we expect to get (for analog functions)
            return isHighInputPower;
        }

        /// <summary>
        /// Query the atten state for the dc cal file
        /// </summary>
        /// <param name="?">Not used</param>
        /// <param name="?">Not used</param>
        /// <param name="targetResponseForward">Response at the end of the main signal path</param>
        /// <param name="freqIndex">Mapped frequency index</param>
        /// <param name="tempChange">Temperature offset</param>
        /// <param name="targetResponseForward">Total response</param>
        /// <returns></returns>
        private bool QueryDCAttenState(AlignConstants.HeadChannels channel, double freqIndex,
             double tempChange, RhDcCompensatorResult dcResult, double desiredResponse, out double actualResponse)
        {
            // Like the UC search, cable loss is removed from the target and added back into
            // actualResponse.
            double cableLoss = dcResult.IfCableLoss;
            desiredResponse -= cableLoss;
            bool isHighInputPower = false;
            // Takes the first state whose interpolated response reaches the target, e.g. responses
            // -20, -15, -8 and -2 against a target of -10 select state 2.
            int attenState = 0;
            double value = 0;
            // Search Minimum Attenuation Setting For Requested Gain
            for (attenState = 0; attenState < ReceiverAttenStates((int)channel); attenState++)
            {
                value = QueryDcFlatnessResponse(freqIndex, attenState, channel, dcResult.LOFreq);
                if (value >= desiredResponse)
                {       // Minimum Attenuation Found For Desired Gain
                    break;
                }
            }
            // None reaches it: the last state, whose response is in value
            attenState = Math.Min(attenState, ReceiverAttenStates((int)channel) - 1);
            // ReceiverHighPowerModeConfig is Off here, so isHighInputPower stays false.
            if (ReceiverHighPowerModeConfig != RhPowerModeConfig.Off)
            {
                isHighInputPower = desiredResponse < value;
            }

            /// Temp offset
            double temp = 0.0;
            // QueryTempCompSlope returns 0 in this class, so temp is 0 whenever it is computed.
            if (tempChange != 0)
            {
                temp = QueryTempCompSlope(freqIndex, attenState, AlignConstants.HeadConverterType.DC, channel) * tempChange;
            }

            // value is the response of the chosen state, or of the last state when no state
            // reached the target, because the loop leaves value from its final iteration.
            actualResponse = value - temp + cableLoss;

            // The gains are negated responses, so a chosen response of -8 records RhTableGain 8.
            dcResult.Atten_Index = attenState;
            dcResult.RhTableGain = -value; // The atten/filter response
            dcResult.RhTempCompGain = temp;    // Temperature comp gain
            dcResult.RhGain = -actualResponse; // The final gain we expect to get (for analog functions)
            return isHighInputPower;
        }

        /// <summary>
        /// Translates a chosen receiver attenuator state into hardware settings; only the
        /// attenuator index, channel and IF port decide the values, while highPowerMode and
        /// freqIndex do not.
        /// </summary>
        public void QueryDCAttenState(bool highPowerMode, int attenIndex, 
            AlignConstants.HeadChannels channel, RhHwSettings hwSettings,
            double freqIndex)
        {
            int headChan = (int)channel;
            CalFile useCalFile;
            double UCATTEN6_3_dB;
            byte ATTEN7_5_dB;
            byte ATTEN7_6_dB;
            byte ATTEN7_7_dB;
            byte ATTEN7_8_dB;
            // High IF reads 7_5 and 7_6 from columns 0 and 1 of the state row, takes 6_3 from a
            // per-channel default table and fixes 7_7 and 7_8 at 30.
            if (IfPortConfig == RhIfPortConfig.High)
            {
                useCalFile = hfIfDcAttenSetting[headChan];
                UCATTEN6_3_dB = GetPowerDb(dsUcAtt6_3_Default, headChan);
                ATTEN7_5_dB = (byte)GetPowerDb(useCalFile, attenIndex, 0);
                ATTEN7_6_dB = (byte)GetPowerDb(useCalFile, attenIndex, 1);
                ATTEN7_7_dB = 30;
                ATTEN7_8_dB = 30;
            }
            else
            {
                // Low IF fixes 6_3 at 15.5, reads 7_5 to 7_7 from columns 0 to 2 of the state row
                // and takes 7_8 from a per-channel default table.
                useCalFile = lfIfDcAttenSetting[headChan];
                UCATTEN6_3_dB = 15.5;
                ATTEN7_5_dB = (byte)GetPowerDb(useCalFile, attenIndex, 0);
                ATTEN7_6_dB = (byte)GetPowerDb(useCalFile, attenIndex, 1);
                ATTEN7_7_dB = (byte)GetPowerDb(useCalFile, attenIndex, 2);
                ATTEN7_8_dB = (byte)GetPowerDb(dsDcAtt7_8_Default, headChan);
            }

            //Fill the resulting structure
            RhHwSettingsDouble dspHwSettings = (RhHwSettingsDouble)hwSettings;
            // 7_5 to 7_7 also get DAC codes from their sensitivity tables; 7_8 is written in dB
            // only.
            dspHwSettings.ATT6_3_dB.val = UCATTEN6_3_dB;
            dspHwSettings.ATT7_5_dB.val = ATTEN7_5_dB;
            dspHwSettings.ATT7_5_DAC.val = (ushort)QueryDCDacSetting_Att7_5(ATTEN7_5_dB);
            dspHwSettings.ATT7_6_dB.val = ATTEN7_6_dB;
            dspHwSettings.ATT7_6_DAC.val = (ushort)QueryDCDacSetting_Att7_6(ATTEN7_6_dB);
            dspHwSettings.ATT7_7_dB.val = ATTEN7_7_dB;
            dspHwSettings.ATT7_7_DAC.val = (ushort)QueryDCDacSetting_Att7_7(ATTEN7_7_dB);
            dspHwSettings.ATT7_8_dB.val = ATTEN7_8_dB;
        }
        #endregion

        #region query filters
        public void QueryFilters(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            // UC configurations set the transmit filters and path; all others set only the receive
            // path.
            if(config is RhUcCompensatorConfig)
            {
                QueryUCFilters((AlignConstants.HeadChannels)result.Channel, result.IFFreq, result.SpectrumReversal, result.HwSettings);
            }
            else
            {
                QueryDCFilters((AlignConstants.HeadChannels)result.Channel, result.IFFreq, result.SpectrumReversal, result.HwSettings);
            }
        }
        /// <summary>
        /// Query the Filters for the UC cal file
        /// </summary>
        /// <param name="Ifchannel"></param>
        /// <param name="ifFreq"></param>
        /// <param name="spectrumReversal"></param>
        /// <param name="hwSettings"></param>
        private void QueryUCFilters(AlignConstants.HeadChannels channel, double ifFreq,
            bool spectrumReversal, RhHwSettings hwSettings)
        {
            RhHwSettingsDouble dspHwSettings = (RhHwSettingsDouble)hwSettings;
            // Only the channel and IF port decide these settings; IF frequency and spectrum
            // reversal are not used.
            dspHwSettings.TxRfFiltHi.val = ((int)channel) > 0; // I channels RF filt '1' for channel '1'/'2'
            if (IfPortConfig == RhIfPortConfig.High)
            {
                dspHwSettings.TxPathConfig.val = RhPathConfig.HighIfSingle;

                dspHwSettings.TxIfFiltHi.val = false; // High filter '0' for high IF only '0b10'
            }
            else
            {
                // In low IF, channel 0 uses path LowIf0 and every higher channel LowIf1, and the
                // IF filter flag is true for channels 0 and 1 only.
                dspHwSettings.TxPathConfig.val = ((int)channel) > 0
                    ? RhPathConfig.LowIf1 : RhPathConfig.LowIf0; // 0x0 - Lower IF0 0x1 - Lower IF1
                dspHwSettings.TxIfFiltHi.val = ((int)channel) < 2; // High filter '0' for channel '1'/'2'
            }
        }

        /// <summary>
        /// Query the filters for the DC cal file
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="ifFreq"></param>
        /// <param name="spectrumReversal"></param>
        /// <param name="hwSettings"></param>
        private void QueryDCFilters(AlignConstants.HeadChannels channel, double ifFreq, bool spectrumReversal,
            RhHwSettings hwSettings)
        {
            RhHwSettingsDouble dspHwSettings = (RhHwSettingsDouble)hwSettings;
            // Same path choice as the transmit side; no receive filter bits are set here.
            if (IfPortConfig == RhIfPortConfig.High)
            {
                dspHwSettings.RxPathConfig.val = RhPathConfig.HighIfSingle;
            }
            else
            {
                dspHwSettings.RxPathConfig.val = ((int)channel) > 0
                    ? RhPathConfig.LowIf1 : RhPathConfig.LowIf0; // 0x0 - Lower IF0 0x1 - Lower IF1
            }
        }
        #endregion

        #region Head query method
        public double MinIfFrequency
        {
            // Fixed IF band per port: 14 to 18 GHz for high IF and 2 to 6 GHz otherwise.
            get { return IfPortConfig == RhIfPortConfig.High ? 14e9 : 2e9; }
        }
        public double MaxIfFrequency
        {
            get { return IfPortConfig == RhIfPortConfig.High ? 18e9 : 6e9; }
        }


        /// <summary>
        /// Query the IF frequency from the RF and LO frequency
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="converterType"></param>
        /// <param name="rfFrequency"></param>
        /// <param name="loFrequency"></param>
        /// <returns></returns>
        public double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency)
        {
            bool spectrumReversal;
            return GetIFFreq(channel, converterType, rfFrequency, loFrequency, out spectrumReversal);
        }

        /// <summary>
        /// Query the IF frequency from the RF and LO frequency
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="converterType"></param>
        /// <param name="rfFrequency"></param>
        /// <param name="loFrequency"></param>
        /// <param name="spectrumReversal"></param>
        /// <returns></returns>
        public double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency, out bool spectrumReversal)
        {
            // High IF is a plain difference. Low IF channel 0 mixes with twice the LO, e.g. LO 10
            // GHz and RF 24 GHz give 4 GHz. Other channels use three times the LO below the RF,
            // e.g. RF 26 GHz gives 30 - 26 = 4 GHz with the spectrum reversed.
            if(IfPortConfig == RhIfPortConfig.High)
            {
                spectrumReversal = false;
                return rfFrequency - loFrequency;
            }
            if(((int)channel) == 0)
            {
                spectrumReversal = false;
                return rfFrequency - 2 * loFrequency;
            }
            spectrumReversal = true;
            return (3 * loFrequency) - rfFrequency;
        }
        
        /// <summary>
        /// Query the RF frequency from the IF and LO frequency
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="converterType"></param>
        /// <param name="ifFrequency"></param>
        /// <param name="loFrequency"></param>
        /// <returns></returns>
        public double GetRFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double ifFrequency, double loFrequency)
        {
            // Inverts GetIFFreq for the same port and channel rules, e.g. channel 1 with IF 4 GHz
            // and LO 10 GHz gives 30 - 4 = 26 GHz. The converter type does not affect the result.
            if (IfPortConfig == RhIfPortConfig.High)
                return ifFrequency + loFrequency;
            if (((int)channel) == 0)
            {
                return ifFrequency + 2 * loFrequency;
            }
            return (3 * loFrequency) - ifFrequency;
        }

        /// <summary>
        /// Query the frequency index of the cable alignment file.  Mainly exists for T set to RF,
        /// and the main data system needing to index into the a common data other collectors use.
        /// T needs to align the differences in RH calibration systems.
        /// </summary>
        /// <param name="frequencyInHz"></param>
        /// <returns></returns>
        public double QueryFrequencyIndex_IFCableAlign(double frequencyInHz)
        {
            // The cable alignment index table of the current IF port maps the frequency to a
            // fractional row.
            CalFile calFile = getCalFile(lfIfCableAlignmentIndex, hfIfCableAlignmentIndex);
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, calFile);
        }

        /// <summary>
        /// Query the frequency index from the flatness table
        /// Only dependent on frequency and IfFlatnessFrequencyTable.dat file
        /// </summary>
        /// <param name="frequencyInHz"></param>
        /// <returns>returns the index of the values in the flatness table for the corresponding frequency</returns>
        public double QueryFrequencyIndex_UCDCFlatness(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            AlignConstants.HeadConverterType converterType =
                config is RhUcCompensatorConfig
                    ? AlignConstants.HeadConverterType.UC : AlignConstants.HeadConverterType.DC;
            // The configured frequency is mapped using the result's channel and LO frequency.
            return QueryFrequencyIndex_UCDCFlatness(config.Frequency, converterType, (AlignConstants.HeadChannels)result.Channel, result.LOFreq);
        }
        public double QueryFrequencyIndex_UCDCFlatness(double frequencyInHz, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel, double loFreq)
        {
            CalFile file = getCalFile(converterType, lfIfDcFlatnessFreqIndex,
                lfIfUcFlatnessFreqIndex, hfIfDcFlatnessFreqIndex, hfIfUcFlatnessFreqIndex);
            // The channel is passed as the final argument so the index is taken for that channel;
            // the LO frequency does not affect the lookup.
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, file, -1, -1, (int)channel);
        }

        public void QueryChannelDefinition(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType convertype,
            out AlignConstants.HeadChannelFreqDef channelFreqDef)
        {
            bool isDC = convertype == AlignConstants.HeadConverterType.DC;
            CalFile channelFile;
            if (IfPortConfig == RhIfPortConfig.High)
            {
                channelFile = isDC ? hfIfDcChannelDefinition : hfIfUcChannelDefinition;
            }
            else
            {
                channelFile = isDC ? lfIfDcChannelDefinition : lfIfUcChannelDefinition;
            }
            channelFreqDef = new AlignConstants.HeadChannelFreqDef();
            // The channel is the row and each column is scaled to Hz, e.g. a stored LO value of
            // 10,000,000 becomes 1e10 Hz.
            channelFreqDef.LoFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_LOFREQ);
            channelFreqDef.RfMinFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_RFMINFREQ);
            channelFreqDef.RfMaxFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_RFMAXFREQ);
        }
        #region Dac Queryies, these rely almost completely on cal file data
        public int QueryUCDacSetting_Att7_2(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsDcAtt7_7_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryUCDacAtten_Att7_2(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsDcAtt7_7_DacSensitivity, dacSetting);
        }
        /// <summary>
        /// Setting and attenuation queries for the same attenuator read the same sensitivity table,
        /// converting dB to a DAC code with a 30 dB ceiling and a DAC code back to dB.
        /// </summary>
        public int QueryUCDacSetting_Att7_3(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsUcAtt7_3_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryUCDacAtten_Att7_3(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsUcAtt7_3_DacSensitivity, dacSetting);
        }
        public int QueryUCDacSetting_Att7_4(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsUcAtt7_4_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryUCDacAtten_Att7_4(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsUcAtt7_4_DacSensitivity, dacSetting);
        }
        /// <summary>
        /// Receiver-side attenuator conversions, used by the public QueryDCAttenState overload to
        /// fill the 7_5 to 7_7 DAC fields.
        /// </summary>
        public int QueryDCDacSetting_Att7_5(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsDcAtt7_5_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryDCDacAtten_Att7_5(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsDcAtt7_5_DacSensitivity, dacSetting);
        }
        public int QueryDCDacSetting_Att7_6(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsDcAtt7_6_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryDCDacAtten_Att7_6(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsDcAtt7_6_DacSensitivity, dacSetting);
        }
        public int QueryDCDacSetting_Att7_7(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(dsDcAtt7_7_DacSensitivity, attenSettingdB, maxdB: 30.0);
        }
        public double QueryDCDacAtten_Att7_7(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(dsDcAtt7_7_DacSensitivity, dacSetting);
        }
        #endregion

        #region lo round
        /// <summary>
        /// Query the name of the lo align detector. This assumes no LO round atten queries
        /// for T are rquired. Even the final result of that loop has been determined.
        /// </summary>
        /// <param name="convertype"></param>
        /// <returns></returns>
        public string QueryLoAlignDetector(AlignConstants.HeadConverterType convertype)
        {
            // The same detector name is returned for both converter types.
            return "RH_ALOG_DET_LO_1";
        }
        public void QueryLoDrive(AlignConstants.HeadChannels channel, out AlignConstants.HeadLOdrive loDrive)
        {
            // One per-channel LO drive value, chosen by IF port, is reported for both the UC and
            // DC levels.
            CalFile loDriveLevel = getCalFile(lfIfLoDrive, hfIfLoDrive);
            loDrive = new AlignConstants.HeadLOdrive();
            loDrive.UCLevel = GetPowerDb(loDriveLevel, (int)channel);
            loDrive.DCLevel = loDrive.UCLevel;
        }
        public double QueryDefLoAttenuator(AlignConstants.HeadChannels channel, bool isTx)
        {
            // The default depends only on the channel and IF port; isTx does not affect it.
            CalFile defAtten = getCalFile(lfIfLoAttenuator, hfIfLoAttenuator);
            return GetPowerDb(defAtten, (int)channel);
        }
        public RhLoPowerCalData LoPowerCalData
        {
            get; protected set;
        }
        #endregion
        #region Query Attenuators
        /// <summary>
        /// Query the default attenuator for the UC cal file
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="hwSettings"></param>
        public void QueryUCAtten_AttDefault(AlignConstants.HeadChannels channel, RhHwSettings hwSettings)
        {
            // Each value reads the channel's row of its default table and truncates it to whole
            // dB; the 7_2 DAC value is used raw without the /1000 scaling.
            byte UCATTEN6_1_dB = (byte)GetPowerDb(dsUcAtt6_1_Default, (int)channel);
            byte UCATTEN6_2_dB = (byte)GetPowerDb(dsUcAtt6_2_Default, (int)channel);
            byte UCATTEN7_1_dB = (byte)GetPowerDb(dsUcAtt7_1_Default, (int)channel);
            ushort UCATTEN7_2_DAC = (ushort)dsUcAtt7_2_Setting[(int)channel];

            RhHwSettingsDouble dspHwSettings = (RhHwSettingsDouble)hwSettings;
            dspHwSettings.ATT6_1_dB.val = UCATTEN6_1_dB;
            dspHwSettings.ATT6_2_dB.val = UCATTEN6_2_dB;
            dspHwSettings.ATT7_1_dB.val = UCATTEN7_1_dB;
            dspHwSettings.ATT7_2_DAC.val = UCATTEN7_2_DAC;
        }

        /// <summary>
        /// Query the UC cal file reference
        /// </summary>
        /// <param name="freqIndex"></param>
        /// <returns></returns>
        public double QueryUCReference(int freqIndex)
        {       
            // The row index is a whole frequency point; no interpolation is done.
            CalFile calFile = getCalFile(lfIfUcReference, hfIfUcReference);
            return GetPowerDb(calFile, freqIndex);
        }

        /// <summary>
        /// Query the DC cal file reference
        /// </summary>
        /// <param name="freqIndex"></param>
        /// <returns></returns>
        public double QueryDCReference(int freqIndex)
        {
            // Only a low IF DC reference exists, so high IF resolves to null and throws.
            CalFile calFile = getCalFile(lfIfDcReference, null);
            if (calFile == null)
                throw new Exception("Unsupported DC reference table");
            return GetPowerDb(calFile, freqIndex);
        }

        public bool DCReferenceValid
        {
            get {
                // False for high IF, where no DC reference table exists, and false when the low IF
                // table was loaded from its default.
                CalFile calFile = getCalFile(lfIfDcReference, null);
                return calFile != null && !calFile.LoadedFromDefault;
            }
        }
        public bool UCReferenceValid
        {
            get
            {
                // Valid only when the reference table for the current IF port was not loaded from
                // its default.
                CalFile calFile = getCalFile(lfIfUcReference, hfIfUcReference);
                return !calFile.LoadedFromDefault;
            }
        }
        #endregion

        #region Query Flatness

        /// <summary>
        /// Query the flatness response of the DC cal file, uses the highest atten for max ranging
        /// </summary>
        /// <param name="frequencyIndex"></param>
        /// <param name="headChan"></param>
        /// <returns></returns>
        public double QueryDcFlatnessResponse(double frequencyIndex, int AttenIndex, AlignConstants.HeadChannels headChan, double loFreq)
        {
            // The caller picks the attenuator state; QueryDCTargetIfDrive passes the last valid
            // state, and the DC search steps through every state.
            return QueryAttenFlatnessResponse(frequencyIndex, AttenIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL, headChan, loFreq);
        }

        /// <summary>
        /// Query the UC cal file response
        /// </summary>
        /// <param name="frequencyIndex"></param>
        /// <param name="AttenIndex"></param>
        /// <param name="converterType"></param>
        /// <param name="attType"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double QueryAttenFlatnessResponse(double frequencyIndex, int AttenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadUcAttType attType, AlignConstants.HeadChannels channel, double loFreq)
        {
            CalFile[] responseFile = null;
            CalFile[] ampResp = null;
            int useMaxAttenIndex;
            // DC passes the same array for Tx and TxRx, so only the IF port matters; UC passes
            // null for high IF Tx, which makes the lookup throw below. Neither attType nor loFreq
            // affects the result.
            if (converterType == AlignConstants.HeadConverterType.DC)
            {
                responseFile = getCalFileArray(lfIfDcAttenResponse, lfIfDcAttenResponse,
                    hfIfDcAttenResponse, hfIfDcAttenResponse);
                useMaxAttenIndex = ReceiverAttenStates((int)channel);
            }
            else // converterType == AlignConstants.HeadConverterType.UC
            {
                responseFile = getCalFileArray(lfIfUcAttenPathResponseTx, lfIfUcAttenPathResponseTxRx,
                    null, hfIfUcAttenPathResponseTxRx);
                ampResp = getCalFileArray(lfIfUcAmpPathResponseTx, lfIfUcAmpPathResponseTxRx,
                    null, hfIfUcAmpPathResponseTxRx);
                useMaxAttenIndex = SourceAttenStates((int)channel);
            }
            if (responseFile == null)
                throw new Exception("Invalid TX/RX path");
            CalFile loResponse = responseFile[(int)channel];
            // Clamping mirrors QueryFlatness_Cal: the frequency index to the rows of the channel's
            // response table and the attenuator index to the valid state count.
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= loResponse.RowSize)
            {
                frequencyIndex = loResponse.RowSize - 1;
            }
            if (AttenIndex < 0)
            {
                AttenIndex = 0;
            }
            else if (AttenIndex >= useMaxAttenIndex)
            {
                AttenIndex = useMaxAttenIndex - 1;
            }
            double responseDbLl;
            double responseDbUr;
            // UC lookups use the combined state index, reading amp or attenuator path columns
            // through getUcAttenResponse; DC reads the state column directly.
            if (ampResp != null)
            {
                CalFile ampRespLo = ampResp[(int)channel];
                bool isAmp;
                 responseDbLl = getUcAttenResponse((int)Math.Floor(frequencyIndex), AttenIndex, loResponse, ampRespLo, out isAmp);
                 responseDbUr = getUcAttenResponse((int)Math.Ceiling(frequencyIndex), AttenIndex, loResponse, ampRespLo, out isAmp);
            }
            else
            {
                responseDbLl = GetPowerDb(loResponse, (int)Math.Floor(frequencyIndex), AttenIndex);
                responseDbUr = GetPowerDb(loResponse, (int)Math.Ceiling(frequencyIndex), AttenIndex);
            }
            // Linear interpolation between the two neighbouring rows, e.g. index 3.5 between -10
            // dB and -12 dB gives -11 dB.
            return responseDbLl + (responseDbUr - responseDbLl) * (frequencyIndex - Math.Floor(frequencyIndex));
        }
        #endregion

        #region Sem Tables
        /// <summary>
        /// Generates the necessary SEM tables
        /// </summary>
        protected void GenerateSemTables()
        {
            // generate a table of the SEM LO frequencies needed
            CalFile file = getCalFile(lfIfDcChannelDefinition, hfIfDcChannelDefinition);
            // The receiver channel definition of the current IF port supplies one LO frequency per
            // row, converted to Hz.
            int headLoFreqRows = file.RowSize;
            string tableName = "HEAD_SEM_LO_FREQUENCIES";
            // Each SEM table is registered with the shared manager under a number shifted by
            // FileOffset, so every head's tables stay distinct.
            int index = 208000 + FileOffset;
            CalFile semFrequencies = new CalFileDynamicArray(headLoFreqRows, 1, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                semFrequencies[i] = GetFrequencyHz(file, i, 0);
            }
            CalDataManager.CalFiles.Add(index, semFrequencies);
            // The 11AD table is 1 by 4 and the capture table below is 4 by 4; both are copied from
            // newly created arrays, so every registered value is zero.
            double[,] sem11AdTable = new double[1, 4];
            headLoFreqRows = sem11AdTable.GetLength(0);
            int semTableSecondDim = sem11AdTable.GetLength(1);
            tableName = "HEAD_SEM_11AD_LO_FREQUENCIES";
            index = 208001 + FileOffset;
            semFrequencies = new CalFileDynamicArray(headLoFreqRows, semTableSecondDim, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                for (int j = 0; j < semTableSecondDim; j++)
                {
                    semFrequencies[i, j] = sem11AdTable[i, j];
                }
            }
            CalDataManager.CalFiles.Add(index, semFrequencies);
            double[,] semCaptureTable = new double[4, 4];
            headLoFreqRows = semCaptureTable.GetLength(0);
            semTableSecondDim = semCaptureTable.GetLength(1);
            tableName = "HEAD_SEM_CAPTURE_LO_FREQUENCIES";
            index = 208002 + FileOffset;
            semFrequencies = new CalFileDynamicArray(headLoFreqRows, semTableSecondDim, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                for (int j = 0; j < semTableSecondDim; j++)
                {
                    semFrequencies[i, j] = semCaptureTable[i, j];
                }
            }
            CalDataManager.CalFiles.Add(index, semFrequencies);
        }
        #endregion

        #region Power Mode
        public double QueryPowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            // Fixed power mode offsets are not supported; QueryVariablePowerModeOffset supplies
            // the offset for the Variable mode this head reports.
            throw new Exception("QueryPowerModeOffset() not supported");
        }

        public double QueryVariablePowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType,
            AlignConstants.HeadChannels channel, RhHwSettings hwSettings)
        {
            // Receivers have no power mode offset, so DC returns 0 dB.
            if(converterType == AlignConstants.HeadConverterType.DC)
            {
                return 0.0;
            }
            int headChan = (int)channel;
            CalFile pmFile;
            if (IfPortConfig == RhIfPortConfig.High)
            {
                pmFile = hfIfUcLowPowerOffsetTxRx[headChan];
            }
            else if (TxPortConfig == RhTxPortConfig.TxRx)
            {
                pmFile = lfIfUcLowPowerOffsetTxRx[headChan];
            }
            else
            {
                pmFile = lfIfUcLowPowerOffsetTx[headChan];
            }
            // The table is chosen like the UC response tables and the index is clamped to its
            // rows; no interpolation follows, so index 3.7 reads row 3, column 1.
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= pmFile.RowSize)
            {
                frequencyIndex = pmFile.RowSize - 1;
            }
            return GetPowerDb(pmFile, (int)Math.Floor(frequencyIndex), 1);
        }
        public double QueryPowerModeThreshold(AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            // Power mode thresholds are not supported and always throw.
            throw new Exception("QueryPowerModeThreshold() not supported");
        }
        #endregion

        #region Temperature Compensation

        public double QueryTempCompSlope(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            // Slope and file temperature are both 0, so every temperature compensation term
            // computed in this class is 0.
            return 0;
        }
        
        public double QueryTempCompFileTemperature(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            return 0;
        }

        #endregion

        #region Query Cable Align
        public double[] QueryCableAlignFrequencyListHz()
        {
            // The cable alignment table of the current IF port lists frequencies until the first
            // raw -1.0 entry, which ends the list.
            CalFile freqList = getCalFile(lfIfCableAlignmentIndex, hfIfCableAlignmentIndex);
            List<double> frequencyList = new List<double>();
            for (int i = 0; i < freqList.RowSize; i++)
            {
                if (freqList[i] == -1.0)
                {
                    break;
                }
                frequencyList.Add(GetFrequencyHz(freqList, i));
            }
            return frequencyList.ToArray();
        }
        public string QueryCableAlignDetector()
        {
            // The head index is appended, e.g. head 1 gives "RH_ALOG_DET_TX_1".
            return "RH_ALOG_DET_TX_" + HeadIndex;
        }
        #endregion

        #region Write calfile tables
        /// <summary>
        /// Updates the calFile with the given data, uses doSave and doReset
        /// <param name="doSave">Should the files be written back to cal files. Eg if something goes wrong, 
        /// dont save any data to the calfiles</param>
        /// <param name="doReset">resets the cal file to default</param>
        /// <param name="conv">source or receiver</param>
        /// <param name="newData">new data to be updated to the cal file</param>
        /// </summary>
        public void UpdateCableAlignTables(bool doSave, bool doReset, 
            AlignConstants.HeadConverterType conv, double[] newData)
        {
            // The same table is passed for both IF ports, so only the converter type decides which
            // cable loss table is used.
            CalFile useCalFile = getCalFile(
                conv, CalFileRhDcCableLossOffset, CalFileRhUcCableLossOffset,
                CalFileRhDcCableLossOffset, CalFileRhUcCableLossOffset);
            if (useCalFile == null)
                throw new Exception("Invalid cable alignment table");
            if (doReset)
            { // Reset the data to the default values. Delete Cal Table.
                StringBuilder warningMessages = new StringBuilder();
                useCalFile.ResetCalFile(true, warningMessages);
            }
            else
            {
                // Values are multiplied by 1000 to match the stored scaling read by GetPowerDb,
                // e.g. 1.25 dB is stored as 1250; nothing persists unless doSave is set.
                for (int i = 0; i < newData.Length; i++)
                {
                    useCalFile[i] = newData[i] * 1e3;
                }
                if (doSave)
                {
                    useCalFile.Update();
                }
            }
        }
        #endregion

        /// <summary>
        /// Reserved for future use (OCXO).
        /// </summary>
        /// <param name="convType"> DC or UC converter</param> 
        /// <returns></returns>
        public double QueryReferenceTableTemperature(AlignConstants.HeadConverterType convType)
        {
            // No reference table temperature is tracked, so 0 is returned for both converters.
            return 0.0;
        }
        /// <summary>
        /// Query the temperature compensation value for the UC Cable Align file.  The is NOT the same
        /// as the UC temperature compensation values from 8080-8089.
        /// </summary>
        /// <param name="freqIdx"></param>
        /// <returns></returns>
        public double QueryUcCableLossTempComp(double freqIdx)
        {
            // No UC cable loss temperature compensation is applied, so the value is always 0.
            return 0;
        }
        #endregion

        #region Query IF drive from cal files
        /// <summary>
        /// Use cal data to calculate the target IF drive
        /// </summary>
        /// <param name="config"></param>
        /// <param name="result"></param>
        /// <param name="freqIndex"></param>
        /// <returns></returns>
        public double QueryTargetIfDrive(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex)
        {
            // UC adds the IF cable loss to the target drive; DC subtracts it only when the
            // reference table is calibrated, as reported by addCableLoss.
            if(config is RhUcCompensatorConfig)
            {
                double rms = ((RhUcCompensatorConfig)config).RMS;
                double res = QueryTargetIfDrive(AlignConstants.HeadConverterType.UC, result.Channel, rms);
                return res + result.IfCableLoss;
            }
            else
            {
                bool addCableLoss;
                double result_db = QueryDCTargetIfDrive(config.Level, result.Channel, freqIndex, result.LOFreq, out addCableLoss);
                if (addCableLoss)
                {
                    result_db -= result.IfCableLoss;
                }
                return result_db;
            }
        }

        /// <summary>
        /// Calculate the target IF drive for the UC Cal file
        /// </summary>
        /// <param name="convertType"></param>
        /// <param name="channel"></param>
        /// <param name="RMS"></param>
        /// <returns></returns>
        private double QueryTargetIfDrive(AlignConstants.HeadConverterType converterType, int channel, double RMS=1.0)
        {
            if (converterType == AlignConstants.HeadConverterType.DC)
            {
                return HD_RECEIVER_RANGING_TARGET_POWER;
            }
            CalFile targetPkPower = dsUcIfTargetPkPower;
            // Adjusts the target peak power by the RMS in dB, e.g. RMS 0.5 lowers it by about 6.02
            // dB; RMS 1 leaves it unchanged and RMS 0 gives negative infinity.
            double rmsAdj = (20 * Math.Log10(RMS)) + 0; // The extra 0 is inputPower
            return GetPowerDb(targetPkPower, (int)IfTxTarget) + rmsAdj;
        }

        /// <summary>
        /// Used by UC ranging ID's
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double QueryUCDetectorTargetIfDrive(AlignConstants.HeadChannels channel)
        {
            // The reference power row is chosen by IF port only: row 1 for high IF and row 0
            // otherwise. The channel does not affect it.
            int ifPortIndex = IfPortConfig == RhIfPortConfig.High ? 1 : 0;
            return GetPowerDb(dsUcReferencePower, ifPortIndex);
        }
        /// <summary>
        /// IF drive result calculations for DC cal files
        /// </summary>
        /// <param name="inputPower"></param>
        /// <param name="channel"></param>
        /// <param name="freqIndex"></param>
        /// <param name="loFreq"></param>
        /// <returns></returns>
        private double QueryDCTargetIfDrive(double inputPower, int channel,
            double freqIndex, double loFreq, out bool addCableLoss)
        {
            // Rcal is the negated DC response at the last valid attenuator state for this
            // frequency.
            int max_attenIndex = ReceiverAttenStates(channel) - 1;
            double Rcal = -1.0 * QueryDcFlatnessResponse(
                freqIndex, max_attenIndex, (AlignConstants.HeadChannels)channel, loFreq);
            CalFile calFile = getCalFile(lfIfDcFeReferencePwrPk, hfIfDcFeReferencePwrPk);
            // Without a calibrated reference, the fixed receiver ranging target is returned and
            // the caller adds no cable loss.
            if (calFile.LoadedFromDefault)
            {
                addCableLoss = false;
                return QueryTargetIfDrive(AlignConstants.HeadConverterType.DC, channel);
            }
            else
            {
                addCableLoss = true;              // Include the IF cableloss in the final result
                double refPwrPk = GetPowerDb(calFile, channel);
                // The input power cancels out: the result equals Rcal plus the reference peak
                // power, e.g. a response of -12 dB and a reference of 3 dB give 15 for any input
                // power.
                double rangingIfTargetPwr = Rcal - (inputPower - refPwrPk);   // IF drive target 
                return inputPower + rangingIfTargetPwr;
            }
        }
        #endregion
    }
}
