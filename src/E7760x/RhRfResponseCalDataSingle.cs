using Agilent.Physics.Logging;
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
    /// RF response cal data of the single-IF-band remote heads (HwID 187 and 205). The derived classes
    /// load the head's cal files in Build and call the table generators of this class; this class answers
    /// the compensator's queries from them.
    /// Cal file conventions (as for the 213 head): powers and attenuations in milli-dB, frequencies in kHz.
    /// - channel definitions (UC and DC): one row per channel; columns LO, RF min, RF max and, when present,
    ///   the transmit filter select (non-zero sets TX_24G_28G_SEL);
    /// - flatness frequency indexes: one row per flatness point, one column per channel (SEM: per SEM LO);
    /// - SEM extra LO frequencies: one LO per row; SEM atten flatness file k and column k of the SEM flatness
    ///   frequency index hold the DC flatness measured at the LO of row k;
    /// - DC atten flatness and temp comp: one row per flatness point, one column per receiver atten state;
    /// - DC atten settings: one row per receiver atten state; columns ATT6:4, ATT7:2, ATT7:3;
    /// - UC atten settings: one row per source atten state; columns ATT6:1, ATT6:2, ATT7:1;
    /// - UC atten flatness and temp comp: one row per flatness point, one column per source atten state;
    ///   the atten flatness is relative to the UC path at its default attenuators;
    /// - UC ATT7:1 absolute and ATT6x relative responses: one row per flatness point, one column per dB
    ///   of that attenuator (column k = k dB); they give the UC path response at the default attenuators
    ///   (ATT7:1 at its minimum, ATT6x at its default);
    /// - per-channel power mode offsets: one row per flatness point, the offset in column 1;
    /// - UC and DC references and the UC reference temp comp: one row per IF cable alignment point;
    /// - fixed power mode offsets, the DC high power threshold, the UC attenuator defaults, the LO drive and
    ///   the target IF drives: one value per channel.
    /// </summary>
    internal abstract class RhRfResponseCalDataSingle : IRhRfResponseCalData
    {
        #region Nested types

        /// <summary>
        /// Complex flatness (dB, phase in cycles) indexed [channel, atten state, flatness point].
        /// </summary>
        protected class ComplexFlatnessTable
        {
            protected Complex[,,] table;

            /// <summary>
            /// Leaves table null, so only a derived class that overrides the indexer and GetLength
            /// can use it.
            /// </summary>
            protected ComplexFlatnessTable()
            {
            }

            public ComplexFlatnessTable(int xSize, int ySize, int zSize)
            {
                table = new Complex[xSize, ySize, zSize];
            }

            public virtual int GetLength(int channel, int index)
            {
                // The channel is not used: every channel has the sizes given at construction.
                return table.GetLength(index);
            }

            public virtual Complex this[int xIndex, int yIndex, int zIndex]
            {
                get { return table[xIndex, yIndex, zIndex]; }
                set { table[xIndex, yIndex, zIndex] = value; }
            }
        }

        /// <summary>
        /// DC complex flatness indexed [map slot, atten state, flatness point]; each slot of the DC flatness
        /// map has the size of its own data (atten states of its channel, points of its frequency index).
        /// </summary>
        protected class DcComplexFlatnessTable : ComplexFlatnessTable
        {
            private DcFlatnessMap m_map;
            private Dictionary<int, Complex[,]> m_slotTables;

            public DcComplexFlatnessTable(DcFlatnessMap map)
            {
                m_map = map;
                m_slotTables = new Dictionary<int, Complex[,]>();
            }

            public override int GetLength(int slot, int index)
            {
                // Dimension 0 is the slot count of the whole map, whatever slot is passed.
                // Dimensions 1 and 2 are the atten states and flatness points of that slot.
                if (index == 0)
                {
                    return m_map.Count;
                }
                return SlotTable(slot).GetLength(index - 1);
            }

            public override Complex this[int slot, int attenIndex, int freqIndex]
            {
                get { return SlotTable(slot)[attenIndex, freqIndex]; }
                set { SlotTable(slot)[attenIndex, freqIndex] = value; }
            }

            private Complex[,] SlotTable(int slot)
            {
                Complex[,] slotTable;
                // A slot table is sized on first access from the map entry present at that time.
                // The entry must therefore be added before the slot is read or written;
                // m_map[slot] throws for a slot not yet added.
                if (!m_slotTables.TryGetValue(slot, out slotTable))
                {
                    DcFlatnessMap.Entry entry = m_map[slot];
                    slotTable = new Complex[entry.AttenStates, entry.FreqIndex.RowSize];
                    m_slotTables.Add(slot, slotTable);
                }
                return slotTable;
            }
        }

        /// <summary>
        /// Maps a receiver channel and LO frequency to the DC flatness data measured for them: the channel's
        /// own data (LO 0) or the data of an extra (SEM) LO.
        /// </summary>
        protected class DcFlatnessMap
        {
            /// <summary>
            /// Flatness data of one channel and LO.
            /// </summary>
            public class Entry
            {
                public Entry(int dcChannel, double loFreq, CalFile response, CalFile freqIndex, int freqColumn, int attenStates)
                {
                    DcChannel = dcChannel;
                    LoFreq = loFreq;
                    Response = response;
                    FreqIndex = freqIndex;
                    FreqColumn = freqColumn;
                    AttenStates = attenStates;
                }

                public int DcChannel { get; private set; }
                public double LoFreq { get; private set; }
                public CalFile Response { get; private set; }
                public CalFile FreqIndex { get; private set; }
                public int FreqColumn { get; private set; }
                public int AttenStates { get; private set; }
            }

            private List<Entry> m_entries;
            private int[] m_channelSlots;

            public DcFlatnessMap(int receiverChannels)
            {
                m_entries = new List<Entry>();
                m_channelSlots = new int[receiverChannels];
                for (int i = 0; i < receiverChannels; i++)
                {
                    // -1 marks a channel without own data, so Find throws rather than falling back
                    // to slot 0.
                    m_channelSlots[i] = -1;
                }
            }

            public int Count
            {
                get { return m_entries.Count; }
            }

            public Entry this[int slot]
            {
                get { return m_entries[slot]; }
            }

            /// <summary>
            /// Adds the data of a channel and LO; LO 0 is the channel's own data.
            /// </summary>
            /// <returns>slot of the data</returns>
            public int Add(Entry entry)
            {
                m_entries.Add(entry);
                int slot = m_entries.Count - 1;
                if (entry.LoFreq == 0.0)
                {
                    // A second LO 0 entry for the same channel takes over the channel's slot. The
                    // earlier entry stays in the list under its own slot.
                    m_channelSlots[entry.DcChannel] = slot;
                }
                return slot;
            }

            /// <summary>
            /// Slot of the data of the channel at the given LO; the channel's own data when that LO has none.
            /// </summary>
            public int Find(int dcChannel, double loFreq)
            {
                if (loFreq != 0.0)
                {
                    for (int slot = 0; slot < m_entries.Count; slot++)
                    {
                        // Entries match within LO_FREQ_TOLERANCE_HZ (1 kHz). When several match,
                        // the first slot in insertion order wins.
                        if (m_entries[slot].DcChannel == dcChannel && Math.Abs(m_entries[slot].LoFreq - loFreq) < LO_FREQ_TOLERANCE_HZ)
                        {
                            return slot;
                        }
                    }
                }
                int channelSlot = m_channelSlots[dcChannel];
                if (channelSlot < 0)
                {
                    // Reached when a channel was mapped only at SEM LOs and is queried at LO 0 or
                    // at an LO with no SEM data.
                    throw new Exception("No DC flatness data for receiver channel " + dcChannel);
                }
                return channelSlot;
            }
        }

        /// <summary>
        /// A receiver channel and LO frequency whose flatness data Build maps.
        /// </summary>
        protected struct DcFlatnessInitEntry
        {
            public int dcChannel;
            public double loFreq;
            public bool isSemChannel;

            public DcFlatnessInitEntry(int dcChannel, double loFreq, bool isSemChannel)
            {
                this.dcChannel = dcChannel;
                this.loFreq = loFreq;
                this.isSemChannel = isSemChannel;
            }
        }

        #endregion

        #region Constants

        private const int CH_DEF_COL_LOFREQ = 0;
        private const int CH_DEF_COL_RFMINFREQ = 1;
        private const int CH_DEF_COL_RFMAXFREQ = 2;
        private const int CH_DEF_COL_FILTER = 3;
        private const int UC_ATT_COL_ATT6_1 = 0;
        private const int UC_ATT_COL_ATT6_2 = 1;
        private const int UC_ATT_COL_ATT7_1 = 2;
        private const int DC_ATT_COL_ATT6_4 = 0;
        private const int DC_ATT_COL_ATT7_2 = 1;
        private const int DC_ATT_COL_ATT7_3 = 2;
        private const int POWER_MODE_OFFSET_COL = 1;
        private const double MAX_DAC_ATTEN_DB = 30.0;
        private const double FLATNESS_FREQ_STEP = 20000.0;
        private const double LO_FREQ_TOLERANCE_HZ = 1000.0;
        private const double IF_MIN_FREQUENCY = 14e9;
        private const double IF_MAX_FREQUENCY = 18e9;

        #endregion

        #region Constructors

        protected RhRfResponseCalDataSingle(CalDataManager cm, int headIndex, int rhHwId, int rfHwRev)
        {
            m_calDataManager = cm;
            CalFiles = new CalFileList(cm);
            m_headIndex = headIndex;
            // Each head has 200 file numbers: head-relative file 15 of head 2 is file 415.
            m_fileOffset = headIndex * 200;
            RhHwId = rhHwId;
            RhRevision = rfHwRev;
            m_semLoFreqs = new Dictionary<double, bool>();
            // These defaults hold until Build sets them. HD_RECEIVER_NUM_VALID_ROWS stays 0 until
            // InitAttenStates.
            HD_RECEIVER_RANGING_OFFSET = -40.0;
            HD_RECEIVER_RANGING_SLOPE = 0.5;
            HD_RECEIVER_RANGING_TARGET_POWER = -8.0;
            HD_RECEIVER_NUM_VALID_ROWS = 0;
            HD_RECEIVER_ATT6_VAL = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 = 0;
            HD_SOURCE_RANGING_TARGET_POWER = -19.0;
            // The power modes stay off and the threshold invalid until Build reads the head's
            // files.
            SourceLowPowerModeConfig = RhPowerModeConfig.Off;
            ReceiverHighPowerModeConfig = RhPowerModeConfig.Off;
            ReceiverHighPowerThresholdValid = false;
        }

        #endregion

        #region State

        private CalDataManager m_calDataManager;
        private int m_headIndex;
        private int m_fileOffset;
        private int m_sourceAttenStates;
        private Dictionary<double, bool> m_semLoFreqs;
        protected int[] m_receiverAttenStates;
        protected DcFlatnessMap m_dcFlatnessMap;
        protected DcComplexFlatnessTable m_DCAttenFlatness_Cal;
        protected ComplexFlatnessTable m_UCAtten7_1AbsFlatness_Cal;
        protected ComplexFlatnessTable m_UCAtten6xRelFlatness_Cal;

        /// <summary>
        /// UC path response (dB) at the default attenuators, [channel, UC flatness point, attenuator]:
        /// index (int)HeadUcAttType.ATT7_1 the ATT7:1 absolute response, (int)HeadUcAttType.ATT6X the ATT6x
        /// relative response. Filled by RecalculateUCAttenCompensation.
        /// </summary>
        protected double[,,] m_UcAttenFlatness;

        /// <summary>
        /// Cal files by absolute file number (head files through HeadCalFiles).
        /// </summary>
        protected CalFileList CalFiles { get; }

        /// <summary>
        /// Number of extra (SEM) LO frequencies with DC flatness data.
        /// </summary>
        protected int ReceiverSemChannels { get; set; }

        #endregion

        #region Cal files

        protected CalFile[] CalFileDCAttenFlatness { get; set; }
        protected CalFile[] CalFileDCSemAttenFlatness { get; set; }
        protected CalFile CalFileAtt7_1DacSensitivity { get; set; }
        protected CalFile CalFileAtt7_2DacSensitivity { get; set; }
        protected CalFile CalFileBurstDetectorResponse { get; set; }
        protected CalFile CalFileChannel1DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel2DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel3DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel4DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel5DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel6DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel7DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel8DCAttenuatorSetting { get; set; }
        protected CalFile CalFileChannel1DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel2DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel3DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel4DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel5DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel6DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel7DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel8DCHighPowerOffset { get; set; }
        protected CalFile CalFileChannel1DCTempComp { get; set; }
        protected CalFile CalFileChannel2DCTempComp { get; set; }
        protected CalFile CalFileChannel3DCTempComp { get; set; }
        protected CalFile CalFileChannel4DCTempComp { get; set; }
        protected CalFile CalFileChannel5DCTempComp { get; set; }
        protected CalFile CalFileChannel6DCTempComp { get; set; }
        protected CalFile CalFileChannel7DCTempComp { get; set; }
        protected CalFile CalFileChannel8DCTempComp { get; set; }
        protected CalFile CalFileChannel1UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel2UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel3UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel4UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel5UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel6UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel7UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel8UCAtt6xRelResponse { get; set; }
        protected CalFile CalFileChannel1UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel2UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel3UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel4UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel5UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel6UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel7UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel8UCAtt7_1AbsResponse { get; set; }
        protected CalFile CalFileChannel1UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel2UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel3UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel4UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel5UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel6UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel7UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel8UCAttenFlatness { get; set; }
        protected CalFile CalFileChannel1UCAttenSetting { get; set; }
        protected CalFile CalFileChannel2UCAttenSetting { get; set; }
        protected CalFile CalFileChannel3UCAttenSetting { get; set; }
        protected CalFile CalFileChannel4UCAttenSetting { get; set; }
        protected CalFile CalFileChannel5UCAttenSetting { get; set; }
        protected CalFile CalFileChannel6UCAttenSetting { get; set; }
        protected CalFile CalFileChannel7UCAttenSetting { get; set; }
        protected CalFile CalFileChannel8UCAttenSetting { get; set; }
        protected CalFile CalFileChannel1UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel2UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel3UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel4UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel5UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel6UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel7UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel8UCLowPowerOffset { get; set; }
        protected CalFile CalFileChannel1UCTempComp { get; set; }
        protected CalFile CalFileChannel2UCTempComp { get; set; }
        protected CalFile CalFileChannel3UCTempComp { get; set; }
        protected CalFile CalFileChannel4UCTempComp { get; set; }
        protected CalFile CalFileChannel5UCTempComp { get; set; }
        protected CalFile CalFileChannel6UCTempComp { get; set; }
        protected CalFile CalFileChannel7UCTempComp { get; set; }
        protected CalFile CalFileChannel8UCTempComp { get; set; }
        protected CalFile CalFileDCChannelDefinition { get; set; }
        protected CalFile CalFileDCFlatnessFreqIndex { get; set; }
        protected CalFile CalFileDCHighPowerOffset { get; set; }
        protected CalFile CalFileDCHighPowerThreshold { get; set; }
        protected CalFile CalFileDCReference { get; set; }
        protected CalFile CalFileDCSemExtraLoFrequencies { get; set; }
        protected CalFile CalFileDCSemFlatnessFreqIndex { get; set; }
        protected CalFile CalFileDcHiPwrUserFlatnessCorrection { get; set; }
        protected CalFile CalFileDcLoAtten { get; set; }
        protected CalFile CalFileDcTargetIfDrive { get; set; }
        protected CalFile CalFileDcTargetRfinFullGain { get; set; }
        protected CalFile CalFileDcUserFlatnessCorrection { get; set; }
        protected CalFile CalFileDcUserFlatnessIndex { get; set; }
        protected CalFile CalFileIFCableAlignIndex { get; set; }
        protected CalFile CalFileLODrive { get; set; }
        protected CalFile CalFileRhDcCableLossOffset { get; set; }
        protected CalFile CalFileRhUcCableLossOffset { get; set; }
        protected CalFile CalFileTriggerDac { get; set; }
        protected CalFile CalFileUCAtt6xDefault { get; set; }
        protected CalFile CalFileUCAtt6xMin { get; set; }
        protected CalFile CalFileUCAtt7Min { get; set; }
        protected CalFile CalFileUCChannelDefinition { get; set; }
        protected CalFile CalFileUCFlatnessFreqIndex { get; set; }
        protected CalFile CalFileUCIM3Info { get; set; }
        protected CalFile CalFileUCLowPowerOffset { get; set; }
        protected CalFile CalFileUCReference { get; set; }
        protected CalFile CalFileUCReferenceTempComp { get; set; }
        protected CalFile CalFileUcLoAtten { get; set; }
        protected CalFile CalFileUcTargetIfDrive { get; set; }
        protected CalFile CalFileUcUserFlatnessCorrection { get; set; }
        protected CalFile CalFileUcUserFlatnessIndex { get; set; }

        #endregion

        #region Head static fields

        public int RhRevision { get; private set; }
        public int RhHwId { get; private set; }
        public int SourceChannels { get; protected set; }
        public int ReceiverChannels { get; protected set; }
        public RhPowerModeConfig SourceLowPowerModeConfig { get; protected set; }
        public RhPowerModeConfig ReceiverHighPowerModeConfig { get; protected set; }
        public bool ReceiverHighPowerThresholdValid { get; protected set; }
        public RhLoPowerCalData LoPowerCalData { get; protected set; }
        public double HD_RECEIVER_RANGING_OFFSET { get; protected set; }
        public double HD_RECEIVER_RANGING_SLOPE { get; protected set; }
        public double HD_RECEIVER_RANGING_TARGET_POWER { get; protected set; }
        public int HD_RECEIVER_NUM_VALID_ROWS { get; protected set; }
        public int HD_RECEIVER_ATT6_VAL { get; protected set; }
        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 { get; protected set; }
        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 { get; protected set; }
        public double HD_SOURCE_RANGING_TARGET_POWER { get; protected set; }

        /// <summary>
        /// Number of source atten states (the same for every channel).
        /// </summary>
        public virtual int SourceAttenStates(int chan)
        {
            // chan is not used: one count serves every source channel.
            return m_sourceAttenStates;
        }

        /// <summary>
        /// Number of receiver atten states of a channel.
        /// </summary>
        public virtual int ReceiverAttenStates(int chan)
        {
            return m_receiverAttenStates[chan];
        }

        /// <summary>
        /// Sorted extra LO frequencies (Hz) that have DC flatness data.
        /// </summary>
        public double[] SemLoFrequencies
        {
            get
            {
                double[] compileList = m_semLoFreqs.Keys.ToArray();
                // A new sorted array is built on each call, so callers can change it without
                // touching the map.
                Array.Sort(compileList);
                return compileList;
            }
        }

        public virtual bool IsDataNotRequiringAlignment()
        {
            return CalFiles.IsDataNotRequiringAlignment();
        }

        #endregion

        #region Build

        /// <summary>
        /// Loads the head's cal files and builds its tables.
        /// </summary>
        public abstract void Build(List<string> errList);

        /// <summary>
        /// Opens the cal file of this head with the given head-relative number.
        /// </summary>
        protected CalFile HeadCalFiles(int fileNumber)
        {
            return CalFiles[fileNumber + m_fileOffset];
        }

        /// <summary>
        /// DC attenuator setting file of a receiver channel.
        /// </summary>
        protected CalFile GetAttnSettingFile(AlignConstants.HeadChannels channel)
        {
            return ChannelFile((int)channel, CalFileChannel1DCAttenuatorSetting, CalFileChannel2DCAttenuatorSetting,
                CalFileChannel3DCAttenuatorSetting, CalFileChannel4DCAttenuatorSetting, CalFileChannel5DCAttenuatorSetting,
                CalFileChannel6DCAttenuatorSetting, CalFileChannel7DCAttenuatorSetting, CalFileChannel8DCAttenuatorSetting);
        }

        /// <summary>
        /// Sets the number of source atten states and, for every receiver channel, the number of receiver
        /// atten states; the receiver states are also the valid rows of the receiver ranging.
        /// Call after ReceiverChannels is set.
        /// </summary>
        protected void InitAttenStates(int sourceAttenStates, int receiverAttenStates)
        {
            m_sourceAttenStates = sourceAttenStates;
            // ReceiverChannels must already be set, because it sizes this array.
            m_receiverAttenStates = new int[ReceiverChannels];
            for (int i = 0; i < ReceiverChannels; i++)
            {
                m_receiverAttenStates[i] = receiverAttenStates;
            }
            // The receiver ranging uses one row per receiver atten state.
            HD_RECEIVER_NUM_VALID_ROWS = receiverAttenStates;
        }

        /// <summary>
        /// Maps the DC flatness data of a receiver channel at an LO: LO 0 maps the channel's own flatness
        /// data; another LO maps the SEM flatness data measured at that LO, when the head has some, and lists
        /// the LO in SemLoFrequencies.
        /// </summary>
        protected void MapDcFlatnessData(int dcChannel, double loFreq, bool isSemChannel)
        {
            if (loFreq == 0.0)
            {
                // LO 0 uses column dcChannel of the DC flatness frequency index. The entry stores
                // the receiver atten state count at this point, so InitAttenStates must run before
                // mapping.
                m_dcFlatnessMap.Add(new DcFlatnessMap.Entry(dcChannel, 0.0, CalFileDCAttenFlatness[dcChannel],
                    CalFileDCFlatnessFreqIndex, dcChannel, ReceiverAttenStates(dcChannel)));
                return;
            }
            // Only rows that have both a SEM atten flatness file and a row in the extra LO file
            // are searched. A null file or an LO of 0 skips the row.
            int semFiles = Math.Min(CalFileDCSemAttenFlatness.Length, CalFileDCSemExtraLoFrequencies.RowSize);
            for (int sem = 0; sem < semFiles; sem++)
            {
                if (CalFileDCSemAttenFlatness[sem] == null || CalFileDCSemExtraLoFrequencies[sem] == 0.0)
                {
                    continue;
                }
                // The row holds kHz and loFreq is in Hz. If no row matches, nothing is mapped, and
                // queries at this LO fall back to the channel's own data.
                if (Math.Abs(GetFrequencyHz(CalFileDCSemExtraLoFrequencies, sem) - loFreq) < LO_FREQ_TOLERANCE_HZ)
                {
                    // Column sem of the SEM frequency index goes with SEM file sem, per the file
                    // convention.
                    m_dcFlatnessMap.Add(new DcFlatnessMap.Entry(dcChannel, loFreq, CalFileDCSemAttenFlatness[sem],
                        CalFileDCSemFlatnessFreqIndex, sem, ReceiverAttenStates(dcChannel)));
                    bool wasSem;
                    // TryGetValue leaves wasSem false for a new LO, so the flag becomes true once
                    // any call for this LO passes isSemChannel. The key is the requested LO, not
                    // the value read from the file.
                    m_semLoFreqs.TryGetValue(loFreq, out wasSem);
                    m_semLoFreqs[loFreq] = wasSem || isSemChannel;
                    return;
                }
            }
        }

        /// <summary>
        /// Generates the complex flatness tables: DC for every mapped channel and LO, UC for every ATT7:1 and
        /// ATT6x step.
        /// </summary>
        protected void GenerateFlatnessTable()
        {
            Stopwatch overallWatch = new Stopwatch();
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Start.");
            overallWatch.Start();
            // Must run after every MapDcFlatnessData call and after m_DCAttenFlatness_Cal is built
            // on the same map. Every slot is filled for all of its atten states.
            for (int slot = 0; slot < m_dcFlatnessMap.Count; slot++)
            {
                DcFlatnessMap.Entry entry = m_dcFlatnessMap[slot];
                for (int attIndex = 0; attIndex < entry.AttenStates; attIndex++)
                {
                    List<Complex> results = GenerateAttenFlatness(entry.FreqIndex, entry.FreqColumn, attIndex,
                        AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL,
                        (AlignConstants.HeadChannels)entry.DcChannel, entry.LoFreq);
                    for (int i = 0; i < results.Count; i++)
                    {
                        // Each result goes to the flatness point at its position, so one result is
                        // expected per row of the entry's frequency index.
                        m_DCAttenFlatness_Cal[slot, attIndex, i] = results[i];
                    }
                }
            }
            for (int chan = 0; chan < SourceChannels; chan++)
            {
                GenerateUcAttenFlatness(m_UCAtten7_1AbsFlatness_Cal, AlignConstants.HeadUcAttType.ATT7_1, chan);
                GenerateUcAttenFlatness(m_UCAtten6xRelFlatness_Cal, AlignConstants.HeadUcAttType.ATT6X, chan);
            }
            overallWatch.Stop();
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Elapsed milliseconds: " + overallWatch.ElapsedMilliseconds.ToString());
        }

        private void GenerateUcAttenFlatness(ComplexFlatnessTable table, AlignConstants.HeadUcAttType attType, int chan)
        {
            // Dimension 1 is the attenuator step, one column per dB of ATT7:1 or ATT6x.
            for (int attIndex = 0; attIndex < table.GetLength(chan, 1); attIndex++)
            {
                List<Complex> results = GenerateAttenFlatness(CalFileUCFlatnessFreqIndex, chan, attIndex,
                    AlignConstants.HeadConverterType.UC, attType, (AlignConstants.HeadChannels)chan, 0.0);
                for (int i = 0; i < results.Count; i++)
                {
                    table[chan, attIndex, i] = results[i];
                }
            }
        }

        private List<Complex> GenerateAttenFlatness(CalFile freqIndexFile, int column, int attIndex,
            AlignConstants.HeadConverterType convertType, AlignConstants.HeadUcAttType attType,
            AlignConstants.HeadChannels channel, double loFreq)
        {
            // Every row of the index file is generated, so a table's flatness dimension must be at
            // least RowSize.
            List<int> freqList = new List<int>();
            for (int i = 0; i < freqIndexFile.RowSize; i++)
            {
                freqList.Add(i);
            }
            return CommonCalData.GenerateComplexResponse(
                false, FLATNESS_FREQ_STEP,
                freqIndexFile,
                freqList,
                column,
                (double freq) => QueryFrequencyIndex_UCDCFlatness(freq, convertType, channel, loFreq),
                (double index) => QueryAttenFlatnessResponse(index, attIndex, convertType, attType, channel, loFreq));
        }

        /// <summary>
        /// Recalculates the UC path response at the default attenuators (ATT7:1 at its minimum, ATT6x at its
        /// default) from the UC complex flatness tables; the UC atten states' responses build on it.
        /// </summary>
        public virtual void RecalculateUCAttenCompensation()
        {
            // Reads the complex UC tables, so it must run after GenerateFlatnessTable has filled
            // them, and before any query of a source atten state.
            for (int chan = 0; chan < SourceChannels; chan++)
            {
                // SettingColumn rounds to the nearest column with Math.Round's half-to-even rule.
                // 2500 milli-dB gives 2.5 dB and column 2; 3500 gives column 4. A setting past the
                // last column uses the last column.
                int att7Col = SettingColumn(GetPowerDb(CalFileUCAtt7Min, chan), m_UCAtten7_1AbsFlatness_Cal.GetLength(chan, 1));
                int att6Col = SettingColumn(GetPowerDb(CalFileUCAtt6xDefault, chan), m_UCAtten6xRelFlatness_Cal.GetLength(chan, 1));
                for (int row = 0; row < m_UcAttenFlatness.GetLength(1); row++)
                {
                    // Only the dB part of each complex point is kept; the phase part is not used
                    // here. The rows stop at the second dimension of m_UcAttenFlatness, which must
                    // not exceed the number of UC flatness points in the complex tables.
                    m_UcAttenFlatness[chan, row, (int)AlignConstants.HeadUcAttType.ATT7_1] = m_UCAtten7_1AbsFlatness_Cal[chan, att7Col, row].re;
                    m_UcAttenFlatness[chan, row, (int)AlignConstants.HeadUcAttType.ATT6X] = m_UCAtten6xRelFlatness_Cal[chan, att6Col, row].re;
                }
            }
        }

        /// <summary>
        /// Generates the SEM LO tables of the head.
        /// </summary>
        protected void GenerateSemTables()
        {
            // generate a table of the SEM LO frequencies needed
            CalFile file = CalFileDCChannelDefinition;
            int headLoFreqRows = file.RowSize;
            string tableName = "HEAD_SEM_LO_FREQUENCIES";
            // The generated table numbers move with the head's file offset: head 1 registers
            // 208200, 208201 and 208202.
            int index = 208000 + m_fileOffset;
            CalFile semFrequencies = new CalFileDynamicArray(headLoFreqRows, 1, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                // One row per DC channel definition, with the LO converted from kHz to Hz.
                semFrequencies[i] = GetFrequencyHz(file, i, CH_DEF_COL_LOFREQ);
            }
            m_calDataManager.CalFiles.Add(index, semFrequencies);
            // The 11AD and capture tables are registered with the sizes of these arrays and the
            // values they hold.
            double[,] sem11AdTable = new double[1, 4];
            headLoFreqRows = sem11AdTable.GetLength(0);
            int semTableSecondDim = sem11AdTable.GetLength(1);
            tableName = "HEAD_SEM_11AD_LO_FREQUENCIES";
            index = 208001 + m_fileOffset;
            semFrequencies = new CalFileDynamicArray(headLoFreqRows, semTableSecondDim, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                for (int j = 0; j < semTableSecondDim; j++)
                {
                    semFrequencies[i, j] = sem11AdTable[i, j];
                }
            }
            m_calDataManager.CalFiles.Add(index, semFrequencies);
            double[,] semCaptureTable = new double[4, 4];
            headLoFreqRows = semCaptureTable.GetLength(0);
            semTableSecondDim = semCaptureTable.GetLength(1);
            tableName = "HEAD_SEM_CAPTURE_LO_FREQUENCIES";
            index = 208002 + m_fileOffset;
            semFrequencies = new CalFileDynamicArray(headLoFreqRows, semTableSecondDim, tableName, index);
            for (int i = 0; i < headLoFreqRows; i++)
            {
                for (int j = 0; j < semTableSecondDim; j++)
                {
                    semFrequencies[i, j] = semCaptureTable[i, j];
                }
            }
            m_calDataManager.CalFiles.Add(index, semFrequencies);
        }

        #endregion

        #region Hardware settings

        /// <summary>
        /// Makes sure the result holds single-head settings the queries can fill.
        /// </summary>
        public virtual RhHwSettings VerifyHwConfig(RhUcCompensatorResult result)
        {
            if (!(result.HwSettings is RhHwSettingsSingle))
            {
                // Replacing the settings drops any settings of another type already in the result.
                result.HwSettings = new RhHwSettingsSingle();
            }
            return result.HwSettings;
        }

        /// <summary>
        /// Makes sure the result holds single-head settings the queries can fill.
        /// </summary>
        public virtual RhHwSettings VerifyHwConfig(RhDcCompensatorResult result)
        {
            if (!(result.HwSettings is RhHwSettingsSingle))
            {
                result.HwSettings = new RhHwSettingsSingle();
            }
            return result.HwSettings;
        }

        public virtual void SetLoAtten(RhCompensatorConfig config, IRhCompensatorResult result, int loAtten)
        {
            SetLoAtten(loAtten, config is RhUcCompensatorConfig, result.Channel, result.LOFreq, result.HwSettings);
        }

        /// <summary>
        /// Sets the LO attenuator (ATT6:3) of the transmit or the receive LO.
        /// </summary>
        public virtual void SetLoAtten(int loAtten, bool isTxAtten, int rhChannel, double loFreq, RhHwSettings hwSettings)
        {
            // Settings of other types are left unchanged. The byte cast drops any fractional dB.
            if (hwSettings is RhHwSettingsSingle)
            {
                RhHwSettingsSingle settings = (RhHwSettingsSingle)hwSettings;
                if (isTxAtten)
                {
                    settings.TX_ATT6_3_dB.val = (byte)loAtten;
                }
                else
                {
                    settings.RX_ATT6_3_dB.val = (byte)loAtten;
                }
            }
        }

        /// <summary>
        /// Sets the default UC attenuators of a channel: ATT6:1 and ATT6:2 at the ATT6x default, ATT7:1 at
        /// its minimum.
        /// </summary>
        public virtual void QueryUCAtten_AttDefault(AlignConstants.HeadChannels channel, RhHwSettings hwSettings)
        {
            // The byte casts drop the fractional part: 3700 milli-dB sets 3 dB. ATT6:1 and ATT6:2
            // both take the ATT6x default.
            byte att6x = (byte)GetPowerDb(CalFileUCAtt6xDefault, (int)channel);
            byte att7_1 = (byte)GetPowerDb(CalFileUCAtt7Min, (int)channel);
            RhHwSettingsSingle settings = (RhHwSettingsSingle)hwSettings;
            settings.ATT6_1_dB.val = att6x;
            settings.ATT6_2_dB.val = att6x;
            settings.ATT7_1_dB.val = att7_1;
            settings.ATT7_1_DAC.val = (ushort)QueryUCDacSetting_Att7_1(att7_1);
        }

        /// <summary>
        /// Sets the receiver attenuators of an atten state.
        /// </summary>
        public virtual void QueryDCAttenState(bool highPowerMode, int attenIndex, AlignConstants.HeadChannels channel,
            RhHwSettings hwSettings, double freqIndex)
        {
            RhHwSettingsSingle settings = (RhHwSettingsSingle)hwSettings;
            settings.ATT6_4_dB.val = (byte)QueryDCAttenSetting_Att6_4(attenIndex, channel);
            settings.ATT7_2_dB.val = (byte)QueryDCAttenSetting_Att7_2(attenIndex, channel);
            // The DAC follows the whole-dB ATT7:2 value stored above, not the file value.
            settings.ATT7_2_DAC.val = (ushort)QueryDCDacSetting_Att7_2(settings.ATT7_2_dB.val);
            settings.ATT7_3_dB.val = (byte)QueryDCAttenSetting_Att7_3(attenIndex, channel);
            settings.HighPowerMode.val = highPowerMode;
        }

        /// <summary>
        /// ATT6:4 (dB) of a receiver atten state.
        /// </summary>
        protected int QueryDCAttenSetting_Att6_4(int attenIndex, AlignConstants.HeadChannels channel)
        {
            return (int)GetPowerDb(GetAttnSettingFile(channel), attenIndex, DC_ATT_COL_ATT6_4);
        }

        /// <summary>
        /// ATT7:2 (dB) of a receiver atten state.
        /// </summary>
        protected int QueryDCAttenSetting_Att7_2(int attenIndex, AlignConstants.HeadChannels channel)
        {
            return (int)GetPowerDb(GetAttnSettingFile(channel), attenIndex, DC_ATT_COL_ATT7_2);
        }

        /// <summary>
        /// ATT7:3 (dB) of a receiver atten state.
        /// </summary>
        protected int QueryDCAttenSetting_Att7_3(int attenIndex, AlignConstants.HeadChannels channel)
        {
            return (int)GetPowerDb(GetAttnSettingFile(channel), attenIndex, DC_ATT_COL_ATT7_3);
        }

        #endregion

        #region Dac queries

        public int QueryUCDacSetting_Att7_1(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(CalFileAtt7_1DacSensitivity, attenSettingdB, maxdB: MAX_DAC_ATTEN_DB);
        }

        public double QueryUCDacAtten_Att7_1(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(CalFileAtt7_1DacSensitivity, dacSetting);
        }

        public int QueryDCDacSetting_Att7_2(double attenSettingdB)
        {
            return CommonCalData.QueryHeadDacSetting(CalFileAtt7_2DacSensitivity, attenSettingdB, maxdB: MAX_DAC_ATTEN_DB);
        }

        public double QueryDCDacAtten_Att7_2(int dacSetting)
        {
            return CommonCalData.QueryHeadDacAtten(CalFileAtt7_2DacSensitivity, dacSetting);
        }

        #endregion

        #region Complex flatness

        /// <summary>
        /// Complex flatness of a channel and atten state at a flatness frequency index: DC from the DC
        /// complex flatness of the channel at the LO, UC from the response of the source atten state.
        /// </summary>
        public virtual Complex QueryFlatness(AlignConstants.HeadConverterType convertType, AlignConstants.HeadChannels channel,
            double loFreq, double frequencyIndex, int attenIndex = 0)
        {
            Complex flatness;
            if (convertType == AlignConstants.HeadConverterType.DC)
            {
                // Find falls back to the channel's own data (LO 0) when no SEM data lies within 1
                // kHz of loFreq. It throws when the channel has no own data mapped.
                int slot = m_dcFlatnessMap.Find((int)channel, loFreq);
                int freqPts = m_DCAttenFlatness_Cal.GetLength(slot, 2);
                // Indexes below 0 use point 0. Any index whose ceiling reaches the point count
                // uses the last point, so both neighbours read below are inside the slot's table.
                // With 4 points, 2.6 interpolates points 2 and 3, and 3.2 becomes 3.
                if (frequencyIndex < 0)
                {
                    frequencyIndex = 0;
                }
                else if (Math.Ceiling(frequencyIndex) >= freqPts)
                {
                    frequencyIndex = freqPts - 1;
                }
                attenIndex = ClampIndex(attenIndex, m_DCAttenFlatness_Cal.GetLength(slot, 1));
                Complex flatnessLl = m_DCAttenFlatness_Cal[slot, attenIndex, (int)Math.Floor(frequencyIndex)];
                Complex flatnessUr = m_DCAttenFlatness_Cal[slot, attenIndex, (int)Math.Ceiling(frequencyIndex)];
                // The interpolation works on dB and cycles, before the conversion below. An index
                // of 1.25 between points a and b gives a + 0.25 * (b - a).
                flatness = flatnessLl + (flatnessUr - flatnessLl) * (frequencyIndex - Math.Floor(frequencyIndex));
            }
            else
            {
                flatness = new Complex(QueryAttenFlatnessResponse(frequencyIndex, attenIndex, convertType,
                    AlignConstants.HeadUcAttType.NULL, channel, loFreq), 0.0);
            }
            // Converts dB and cycles to a rectangular value. -6.02 dB and 0.25 cycles give a
            // magnitude of about 0.5 and a phase of pi/2, so the result is about (0, 0.5).
            double magRes = Math.Pow(10.0, (flatness.re / 20.0));
            double phRes = 2 * Math.PI * flatness.im;
            flatness.re = magRes * Math.Cos(phRes);
            flatness.im = magRes * Math.Sin(phRes);
            return flatness;
        }

        #endregion

        #region User flatness

        public virtual double QueryUserFlatness(AlignConstants.HeadConverterType convertType, double frequencyInHz, bool isHiPwr = false)
        {
            CalFile indexFile;
            CalFile responseFile;
            if (convertType == AlignConstants.HeadConverterType.DC)
            {
                indexFile = CalFileDcUserFlatnessIndex;
                responseFile = isHiPwr ? CalFileDcHiPwrUserFlatnessCorrection : CalFileDcUserFlatnessCorrection;
            }
            else
            {
                indexFile = CalFileUcUserFlatnessIndex;
                responseFile = CalFileUcUserFlatnessCorrection;
            }
            // A file loaded from default gives no correction. The index file is not checked.
            if (responseFile.LoadedFromDefault)
            {
                return 0.0; // No correction if we don't have a file.
            }
            double frequencyIndex = CommonCalData.QueryFrequencyIndex(frequencyInHz, indexFile);
            if (frequencyIndex < 0.0)
            {
                frequencyIndex = 0.0;
            }
            else if (Math.Ceiling(frequencyIndex) >= responseFile.RowSize)
            {
                frequencyIndex = responseFile.RowSize - 1;
            }
            // The user flatness file holds one column per head. Values are used as stored, without
            // the milli-dB scaling of GetPowerDb.
            double resLl = responseFile[(int)Math.Floor(frequencyIndex), m_headIndex];
            double resUr = responseFile[(int)Math.Ceiling(frequencyIndex), m_headIndex];
            return resLl + (resUr - resLl) * (frequencyIndex - Math.Floor(frequencyIndex));
        }

        #endregion

        #region Trigger DAC

        /// <summary>
        /// Trigger DAC of the head; only the ASK DAC is held.
        /// </summary>
        public virtual uint QueryTriggerDac(RhTrigDacType dacType)
        {
            switch (dacType)
            {
                case RhTrigDacType.TrigDacAsk:
                    // The row is the head index and the column is 0; the cast drops any fraction.
                    return (uint)CalFileTriggerDac[m_headIndex, 0];
                default:
                    return 0;
            }
        }

        public virtual void UpdateTriggerDac(bool doSave, bool doReset, uint askDacValue, uint fsk1DacValue, uint fsk2DacValue)
        {
            if (doReset)
            {
                StringBuilder warningMessages = new StringBuilder();
                CalFileTriggerDac.ResetCalFile(true, warningMessages);
            }
            else
            {
                // Only the ASK value is stored. It is written to the file object and persisted
                // only with doSave.
                CalFileTriggerDac[m_headIndex, 0] = askDacValue;
                if (doSave)
                {
                    CalFileTriggerDac.Update();
                }
            }
        }

        /// <summary>
        /// Valid if the calfile was modified with a calibrated value, even if just 1 value
        /// </summary>
        public virtual bool IsValidTriggerDacAlignment()
        {
            return !CalFileTriggerDac.LoadedFromDefault && CalFileTriggerDac.Size > 0;
        }

        #endregion

        #region Cable loss

        /// <summary>
        /// Included cable loss for the compensator; this head reports none.
        /// </summary>
        public virtual double QueryCableLoss(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            AlignConstants.HeadConverterType converter = config is RhUcCompensatorConfig
                ? AlignConstants.HeadConverterType.UC : AlignConstants.HeadConverterType.DC;
            return QueryCableLoss(converter, result.IFFreqIndex);
        }

        /// <summary>
        /// Included cable loss for the converter; this head reports none.
        /// </summary>
        public virtual double QueryCableLoss(AlignConstants.HeadConverterType convertType, double freqIndex)
        {
            return 0.0;
        }

        public virtual double[] QueryCableAlignFrequencyListHz()
        {
            List<double> frequencyList = new List<double>();
            for (int i = 0; i < CalFileIFCableAlignIndex.RowSize; i++)
            {
                // A -1 row ends the list, so later rows are ignored. Values are in kHz.
                if (CalFileIFCableAlignIndex[i] == -1.0)
                {
                    break;
                }
                frequencyList.Add(GetFrequencyHz(CalFileIFCableAlignIndex, i));
            }
            return frequencyList.ToArray();
        }

        public virtual string QueryCableAlignDetector()
        {
            return "RH_ALOG_DET_TX_" + m_headIndex;
        }

        /// <summary>
        /// Writes (dB values) or resets the head's UC or DC cable loss offsets.
        /// </summary>
        public virtual void UpdateCableAlignTables(bool doSave, bool doReset, AlignConstants.HeadConverterType conv, double[] data)
        {
            CalFile useCalFile = conv == AlignConstants.HeadConverterType.DC ? CalFileRhDcCableLossOffset : CalFileRhUcCableLossOffset;
            if (doReset)
            {
                StringBuilder warningMessages = new StringBuilder();
                useCalFile.ResetCalFile(true, warningMessages);
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // dB becomes milli-dB. Rows past data.Length keep their values, and a reset
                    // ignores data.
                    useCalFile[i] = data[i] * 1e3;
                }
                if (doSave)
                {
                    useCalFile.Update();
                }
            }
        }

        /// <summary>
        /// Temperature compensation (dB per degree) of the UC reference at a cable alignment frequency index.
        /// </summary>
        public virtual double QueryUcCableLossTempComp(double freqIdx)
        {
            // Column 0 holds the slope; the index is interpolated between cable alignment points.
            return InterpolateRows(CalFileUCReferenceTempComp, freqIdx, 0);
        }

        #endregion

        #region Atten state

        /// <summary>
        /// Chooses the atten state for the requested response and fills the result.
        /// </summary>
        /// <returns>whether the source needs its low power mode (UC) or the receiver its high power mode (DC)</returns>
        public virtual bool QueryAttenState(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex,
            double tempChange, double desiredResponse, out double actualResponse)
        {
            if (config is RhUcCompensatorConfig)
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
        /// Chooses the source atten state whose response is nearest the desired response.
        /// </summary>
        private bool QueryUCAttenState(bool lowPowerMode, int channel, double freqIndex, double tempChange,
            RhUcCompensatorResult ucResult, double desiredResponse, out double actualResponse)
        {
            double cableLoss = ucResult.IfCableLoss;
            // The cable loss is taken out before the search and added back to actualResponse.
            desiredResponse -= cableLoss;
            double minRespError = double.MaxValue;
            double respSetting = 0.0;
            double respCalValue = 0.0;
            int minRespIndex = 0;
            // With no source atten states the loop does not run, so row 0 of the settings file is
            // used with a zero response.
            for (int attenState = 0; attenState < SourceAttenStates(channel); attenState++)
            {
                double rowresp = QueryAttenFlatnessResponse(freqIndex, attenState, AlignConstants.HeadConverterType.UC,
                    AlignConstants.HeadUcAttType.NULL, (AlignConstants.HeadChannels)channel, ucResult.LOFreq);
                double tempchangerow = 0.0;
                if (tempChange != 0)
                {
                    tempchangerow = QueryTempCompSlope(freqIndex, attenState, AlignConstants.HeadConverterType.UC,
                        (AlignConstants.HeadChannels)channel) * tempChange;
                }
                // The temperature term moves the target rather than the row response. The strict
                // comparison below keeps the first state on ties. Example: desired -10 dB with 2
                // dB cable loss gives -12. Rows of -5, -11 and -14 dB with no temperature change
                // give errors 7, 1 and 2, so state 1 is chosen and actualResponse is -11 + 2 = -9
                // dB.
                double deltaResp = Math.Abs(rowresp - (desiredResponse + tempchangerow));
                if (deltaResp < minRespError)
                {
                    minRespError = deltaResp;
                    respSetting = rowresp;
                    minRespIndex = attenState;
                    respCalValue = tempchangerow;
                }
            }
            CalFile settingFile = ChannelFile(channel, CalFileChannel1UCAttenSetting, CalFileChannel2UCAttenSetting,
                CalFileChannel3UCAttenSetting, CalFileChannel4UCAttenSetting, CalFileChannel5UCAttenSetting,
                CalFileChannel6UCAttenSetting, CalFileChannel7UCAttenSetting, CalFileChannel8UCAttenSetting);
            // All attenuators come from row minRespIndex of the channel's UC atten setting file.
            byte att7_1 = (byte)GetPowerDb(settingFile, minRespIndex, UC_ATT_COL_ATT7_1);

            //Fill the resulting structure
            RhHwSettingsSingle hwSettings = (RhHwSettingsSingle)ucResult.HwSettings;
            hwSettings.ATT6_1_dB.val = (byte)GetPowerDb(settingFile, minRespIndex, UC_ATT_COL_ATT6_1);
            hwSettings.ATT6_2_dB.val = (byte)GetPowerDb(settingFile, minRespIndex, UC_ATT_COL_ATT6_2);
            hwSettings.ATT7_1_dB.val = att7_1;
            // The DAC follows the whole-dB ATT7:1 value.
            hwSettings.ATT7_1_DAC.val = (ushort)QueryUCDacSetting_Att7_1(att7_1);
            hwSettings.LowPowerMode.val = lowPowerMode;

            // this is displayed / used by top level, subtract cable loss
            actualResponse = respSetting - respCalValue + cableLoss;

            bool isHighInputPower = false;
            if (SourceLowPowerModeConfig != RhPowerModeConfig.Off)
            {
                // we only know if we are going to use low power mode if we have the option
                isHighInputPower = minRespIndex == SourceAttenStates(channel) - 1;
            }
            ucResult.Atten_Index = minRespIndex;
            ucResult.RhTableGain = -respSetting; // The atten/filter response
            ucResult.RhTempCompGain = respCalValue;    // Temperature comp gain
            ucResult.RhGain = -actualResponse; // The final gain we expect to get (for analog functions)
            return isHighInputPower;
        }

        /// <summary>
        /// Chooses the least receiver attenuation that gives at least the desired response, else the last state.
        /// </summary>
        private bool QueryDCAttenState(AlignConstants.HeadChannels channel, double freqIndex,
             double tempChange, RhDcCompensatorResult dcResult, double desiredResponse, out double actualResponse)
        {
            double cableLoss = dcResult.IfCableLoss;
            // The cable loss is taken out before the search and added back to actualResponse.
            desiredResponse -= cableLoss;
            bool isHighInputPower = false;
            int attenState;
            double value = 0;
            // Search Minimum Attenuation Setting For Requested Gain
            for (attenState = 0; attenState < ReceiverAttenStates((int)channel); attenState++)
            {
                value = QueryDcFlatnessResponse(freqIndex, attenState, channel, dcResult.LOFreq);
                // States are searched from 0 upward and the first one at or above the desired
                // response is taken, so the row order of the channel's atten files decides the
                // choice. Temperature is applied only after the choice, unlike the source search,
                // which includes it in the comparison.
                if (value >= desiredResponse)
                {       // Minimum Attenuation Found For Desired Gain
                    break;
                }
            }
            // None reaches it: the last state, whose response is in value
            attenState = Math.Min(attenState, ReceiverAttenStates((int)channel) - 1);
            if (ReceiverHighPowerModeConfig != RhPowerModeConfig.Off)
            {
                // The comparison is strict. A state whose response is exactly the desired response
                // leaves the flag false. When no state reaches the desired response, value is
                // below it, so the flag is also false. Example: desired -20 dB after cable loss,
                // with state responses -15 and -22 dB. State 0 is chosen, and with the mode
                // configured the flag is set.
                isHighInputPower = desiredResponse < value;
            }

            // Temp offset
            double temp = 0.0;
            if (tempChange != 0)
            {
                // The slope is taken for the chosen state.
                temp = QueryTempCompSlope(freqIndex, attenState, AlignConstants.HeadConverterType.DC, channel) * tempChange;
            }

            actualResponse = value - temp + cableLoss;

            dcResult.Atten_Index = attenState;
            dcResult.RhTableGain = -value; // The atten/filter response
            dcResult.RhTempCompGain = temp;    // Temperature comp gain
            dcResult.RhGain = -actualResponse; // The final gain we expect to get (for analog functions)
            return isHighInputPower;
        }

        /// <summary>
        /// Sets the transmit filter of the channel when its channel definition holds one; the receiver has
        /// no filter to select.
        /// </summary>
        public virtual void QueryFilters(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            if (config is RhUcCompensatorConfig && CalFileUCChannelDefinition.ColSize > CH_DEF_COL_FILTER)
            {
                RhHwSettingsSingle hwSettings = (RhHwSettingsSingle)result.HwSettings;
                // Only the source channel definition is checked for a filter column. A
                // three-column file leaves the select as it is.
                hwSettings.TX_24G_28G_SEL.val = CalFileUCChannelDefinition[result.Channel, CH_DEF_COL_FILTER] != 0.0;
            }
        }

        #endregion

        #region Frequencies

        /// <summary>
        /// The single head has one IF band.
        /// </summary>
        public double MinIfFrequency
        {
            get { return IF_MIN_FREQUENCY; }
        }

        public double MaxIfFrequency
        {
            get { return IF_MAX_FREQUENCY; }
        }

        public virtual double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency)
        {
            bool spectrumReversal;
            return GetIFFreq(channel, converterType, rfFrequency, loFrequency, out spectrumReversal);
        }

        /// <summary>
        /// IF frequency of an RF frequency: the channel mixes with a harmonic of the LO to the IF band,
        /// without spectrum reversal.
        /// </summary>
        public virtual double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency, out bool spectrumReversal)
        {
            spectrumReversal = false;
            // The harmonic comes from the channel definition's LO, while the product uses the
            // loFrequency passed in.
            return rfFrequency - LoHarmonic(channel, converterType) * loFrequency;
        }

        public virtual double GetRFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double ifFrequency, double loFrequency)
        {
            return ifFrequency + LoHarmonic(channel, converterType) * loFrequency;
        }

        /// <summary>
        /// Harmonic of the channel's LO that brings the middle of its RF range nearest the middle of the IF band.
        /// </summary>
        private int LoHarmonic(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType)
        {
            AlignConstants.HeadChannelFreqDef channelDef;
            QueryChannelDefinition(channel, converterType, out channelDef);
            // A non-positive LO gives harmonic 1, which also avoids dividing by zero below.
            if (channelDef.LoFrequency <= 0.0)
            {
                return 1;
            }
            double rfCenter = (channelDef.RfMinFrequency + channelDef.RfMaxFrequency) / 2;
            double ifCenter = (MinIfFrequency + MaxIfFrequency) / 2;
            // RF 37 to 40 GHz has a centre of 38.5 GHz. With an LO of 11.25 GHz, (38.5 - 16) /
            // 11.25 = 2, giving the second harmonic and an IF of 38.5 - 22.5 = 16 GHz at the
            // centre. Math.Round rounds halves to even, and a result below 1 is raised to 1.
            int harmonic = (int)Math.Round((rfCenter - ifCenter) / channelDef.LoFrequency);
            return harmonic < 1 ? 1 : harmonic;
        }

        public virtual double QueryFrequencyIndex_IFCableAlign(double frequencyInHz)
        {
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, CalFileIFCableAlignIndex);
        }

        public virtual double QueryFrequencyIndex_UCDCFlatness(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            AlignConstants.HeadConverterType converterType = config is RhUcCompensatorConfig
                ? AlignConstants.HeadConverterType.UC : AlignConstants.HeadConverterType.DC;
            return QueryFrequencyIndex_UCDCFlatness(config.Frequency, converterType, (AlignConstants.HeadChannels)result.Channel, result.LOFreq);
        }

        /// <summary>
        /// Flatness frequency index of an RF frequency: UC in the channel's column of the UC index, DC in the
        /// index of the flatness data mapped for the channel and LO.
        /// </summary>
        public virtual double QueryFrequencyIndex_UCDCFlatness(double frequencyInHz, AlignConstants.HeadConverterType converterType,
            AlignConstants.HeadChannels channel, double loFreq)
        {
            if (converterType == AlignConstants.HeadConverterType.DC)
            {
                DcFlatnessMap.Entry entry = m_dcFlatnessMap[m_dcFlatnessMap.Find((int)channel, loFreq)];
                // The DC index file and column come from the entry Find selects, so they match the
                // response file used for the same channel and LO.
                return CommonCalData.QueryFrequencyIndex(frequencyInHz, entry.FreqIndex, -1, -1, entry.FreqColumn);
            }
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, CalFileUCFlatnessFreqIndex, -1, -1, (int)channel);
        }

        public virtual void QueryChannelDefinition(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType convertype,
            out AlignConstants.HeadChannelFreqDef channelFreqDef)
        {
            CalFile channelFile = convertype == AlignConstants.HeadConverterType.DC ? CalFileDCChannelDefinition : CalFileUCChannelDefinition;
            channelFreqDef = new AlignConstants.HeadChannelFreqDef();
            // The row is the channel, and the values are converted from kHz to Hz.
            channelFreqDef.LoFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_LOFREQ);
            channelFreqDef.RfMinFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_RFMINFREQ);
            channelFreqDef.RfMaxFrequency = GetFrequencyHz(channelFile, (int)channel, CH_DEF_COL_RFMAXFREQ);
        }

        #endregion

        #region LO

        /// <summary>
        /// Detector of the UC (LO 1) or DC (LO 2) LO drive.
        /// </summary>
        public virtual string QueryLoAlignDetector(AlignConstants.HeadConverterType convertype)
        {
            return (convertype == AlignConstants.HeadConverterType.UC ? "RH_ALOG_DET_LO_1_" : "RH_ALOG_DET_LO_2_") + m_headIndex;
        }

        public virtual void QueryLoDrive(AlignConstants.HeadChannels channel, out AlignConstants.HeadLOdrive loDrive)
        {
            loDrive = new AlignConstants.HeadLOdrive();
            loDrive.UCLevel = GetPowerDb(CalFileLODrive, (int)channel);
            // One LO drive value per channel serves both UC and DC.
            loDrive.DCLevel = loDrive.UCLevel;
        }

        /// <summary>
        /// LO attenuator of the channel from the head's LO power table.
        /// </summary>
        public virtual double QueryDefLoAttenuator(AlignConstants.HeadChannels channel, bool isTx)
        {
            // Column 0 of the UC or DC LO attenuator file.
            return GetPowerDb(isTx ? CalFileUcLoAtten : CalFileDcLoAtten, (int)channel, 0);
        }

        #endregion

        #region References

        public virtual double QueryUCReference(int freqIndex)
        {
            // The index is an integer, so no interpolation is done.
            return GetPowerDb(CalFileUCReference, freqIndex);
        }

        public virtual double QueryDCReference(int freqIndex)
        {
            return GetPowerDb(CalFileDCReference, freqIndex);
        }

        public bool DCReferenceValid
        {
            get { return !CalFileDCReference.LoadedFromDefault; }
        }

        public bool UCReferenceValid
        {
            get { return !CalFileUCReference.LoadedFromDefault; }
        }

        /// <summary>
        /// Temperature at which the UC or DC reference table was measured.
        /// </summary>
        public virtual double QueryReferenceTableTemperature(AlignConstants.HeadConverterType convType)
        {
            return convType == AlignConstants.HeadConverterType.DC ? CalFileDCReference.Temperature : CalFileUCReference.Temperature;
        }

        #endregion

        #region Flatness responses

        /// <summary>
        /// Response (dB) of the DC cal data, uses the receiver atten state.
        /// </summary>
        public virtual double QueryDcFlatnessResponse(double frequencyIndex, int AttenIndex, AlignConstants.HeadChannels headChan, double loFreq)
        {
            return QueryAttenFlatnessResponse(frequencyIndex, AttenIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL, headChan, loFreq);
        }

        /// <summary>
        /// Response (dB) at a flatness frequency index: DC of a receiver atten state in the data mapped for the
        /// channel and LO; UC of an ATT7:1 step (absolute), an ATT6x step (relative) or, for attenuator type
        /// NULL, of a source atten state.
        /// </summary>
        public virtual double QueryAttenFlatnessResponse(double frequencyIndex, int AttenIndex, AlignConstants.HeadConverterType converterType,
            AlignConstants.HeadUcAttType attType, AlignConstants.HeadChannels channel, double loFreq)
        {
            int chan = (int)channel;
            if (converterType == AlignConstants.HeadConverterType.DC)
            {
                // The atten state is clamped to the channel's receiver states; the flatness point
                // is interpolated in the mapped file.
                DcFlatnessMap.Entry entry = m_dcFlatnessMap[m_dcFlatnessMap.Find(chan, loFreq)];
                return InterpolateRows(entry.Response, frequencyIndex, ClampIndex(AttenIndex, ReceiverAttenStates(chan)));
            }
            CalFile responseFile;
            switch (attType)
            {
                case AlignConstants.HeadUcAttType.ATT7_1:
                    responseFile = ChannelFile(chan, CalFileChannel1UCAtt7_1AbsResponse, CalFileChannel2UCAtt7_1AbsResponse,
                        CalFileChannel3UCAtt7_1AbsResponse, CalFileChannel4UCAtt7_1AbsResponse, CalFileChannel5UCAtt7_1AbsResponse,
                        CalFileChannel6UCAtt7_1AbsResponse, CalFileChannel7UCAtt7_1AbsResponse, CalFileChannel8UCAtt7_1AbsResponse);
                    // One column per dB, so a step past the last column uses the last column.
                    return InterpolateRows(responseFile, frequencyIndex, ClampIndex(AttenIndex, responseFile.ColSize));
                case AlignConstants.HeadUcAttType.ATT6X:
                    responseFile = ChannelFile(chan, CalFileChannel1UCAtt6xRelResponse, CalFileChannel2UCAtt6xRelResponse,
                        CalFileChannel3UCAtt6xRelResponse, CalFileChannel4UCAtt6xRelResponse, CalFileChannel5UCAtt6xRelResponse,
                        CalFileChannel6UCAtt6xRelResponse, CalFileChannel7UCAtt6xRelResponse, CalFileChannel8UCAtt6xRelResponse);
                    return InterpolateRows(responseFile, frequencyIndex, ClampIndex(AttenIndex, responseFile.ColSize));
                default:
                    responseFile = ChannelFile(chan, CalFileChannel1UCAttenFlatness, CalFileChannel2UCAttenFlatness,
                        CalFileChannel3UCAttenFlatness, CalFileChannel4UCAttenFlatness, CalFileChannel5UCAttenFlatness,
                        CalFileChannel6UCAttenFlatness, CalFileChannel7UCAttenFlatness, CalFileChannel8UCAttenFlatness);
                    // The source atten flatness is relative to the default attenuators, so the
                    // default path response is added. That needs RecalculateUCAttenCompensation to
                    // have filled m_UcAttenFlatness first. The ATT7_1 and ATT6X branches do not
                    // use it, which lets GenerateFlatnessTable build the UC tables before that
                    // recalculation runs.
                    return InterpolateRows(responseFile, frequencyIndex, ClampIndex(AttenIndex, SourceAttenStates(chan)))
                        + UcDefaultPathResponse(chan, frequencyIndex);
            }
        }

        /// <summary>
        /// UC path response (dB) at the default attenuators, interpolated between flatness points.
        /// </summary>
        private double UcDefaultPathResponse(int chan, double frequencyIndex)
        {
            int points = m_UcAttenFlatness.GetLength(1);
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= points)
            {
                frequencyIndex = points - 1;
            }
            int ll = (int)Math.Floor(frequencyIndex);
            int ur = (int)Math.Ceiling(frequencyIndex);
            // The default path is the ATT7:1 absolute response plus the ATT6x relative response.
            double respLl = m_UcAttenFlatness[chan, ll, (int)AlignConstants.HeadUcAttType.ATT7_1] + m_UcAttenFlatness[chan, ll, (int)AlignConstants.HeadUcAttType.ATT6X];
            double respUr = m_UcAttenFlatness[chan, ur, (int)AlignConstants.HeadUcAttType.ATT7_1] + m_UcAttenFlatness[chan, ur, (int)AlignConstants.HeadUcAttType.ATT6X];
            return respLl + (respUr - respLl) * (frequencyIndex - ll);
        }

        #endregion

        #region Power mode

        /// <summary>
        /// Fixed power mode offset (dB) of a channel: UC low power, DC high power.
        /// </summary>
        public virtual double QueryPowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            CalFile offsetFile = converterType == AlignConstants.HeadConverterType.UC ? CalFileUCLowPowerOffset : CalFileDCHighPowerOffset;
            return GetPowerDb(offsetFile, (int)channel);
        }

        /// <summary>
        /// Variable power mode offset (dB) of a channel at a flatness frequency index: UC low power, DC high power.
        /// </summary>
        public virtual double QueryVariablePowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType,
            AlignConstants.HeadChannels channel, RhHwSettings hwSettings)
        {
            CalFile pmFile;
            if (converterType == AlignConstants.HeadConverterType.UC)
            {
                pmFile = ChannelFile((int)channel, CalFileChannel1UCLowPowerOffset, CalFileChannel2UCLowPowerOffset,
                    CalFileChannel3UCLowPowerOffset, CalFileChannel4UCLowPowerOffset, CalFileChannel5UCLowPowerOffset,
                    CalFileChannel6UCLowPowerOffset, CalFileChannel7UCLowPowerOffset, CalFileChannel8UCLowPowerOffset);
            }
            else
            {
                pmFile = ChannelFile((int)channel, CalFileChannel1DCHighPowerOffset, CalFileChannel2DCHighPowerOffset,
                    CalFileChannel3DCHighPowerOffset, CalFileChannel4DCHighPowerOffset, CalFileChannel5DCHighPowerOffset,
                    CalFileChannel6DCHighPowerOffset, CalFileChannel7DCHighPowerOffset, CalFileChannel8DCHighPowerOffset);
            }
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= pmFile.RowSize)
            {
                frequencyIndex = pmFile.RowSize - 1;
            }
            // There is no interpolation here: the row at or below the index is used, so 2.7 reads
            // row 2.
            return GetPowerDb(pmFile, (int)Math.Floor(frequencyIndex), POWER_MODE_OFFSET_COL);
        }

        /// <summary>
        /// Input power (dBm) of a receiver channel from which the high power mode is used.
        /// </summary>
        public virtual double QueryPowerModeThreshold(AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            if (converterType == AlignConstants.HeadConverterType.UC)
            {
                // The threshold exists only for the receiver.
                throw new Exception("QueryPowerModeThreshold() not supported for the source");
            }
            return GetPowerDb(CalFileDCHighPowerThreshold, (int)channel);
        }

        #endregion

        #region Temperature compensation

        /// <summary>
        /// Temperature slope (dB per degree) of an atten state at a flatness frequency index.
        /// </summary>
        public virtual double QueryTempCompSlope(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            int chan = (int)channel;
            int states = converterType == AlignConstants.HeadConverterType.UC ? SourceAttenStates(chan) : ReceiverAttenStates(chan);
            // UC and DC clamp to their own state counts, since their temp comp files have
            // different column counts.
            return InterpolateRows(TempCompFile(converterType, chan), frequencyIndex, ClampIndex(attenIndex, states));
        }

        /// <summary>
        /// Temperature at which the channel's temperature compensation was measured.
        /// </summary>
        public virtual double QueryTempCompFileTemperature(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel)
        {
            return TempCompFile(converterType, (int)channel).Temperature;
        }

        private CalFile TempCompFile(AlignConstants.HeadConverterType converterType, int chan)
        {
            if (converterType == AlignConstants.HeadConverterType.UC)
            {
                return ChannelFile(chan, CalFileChannel1UCTempComp, CalFileChannel2UCTempComp, CalFileChannel3UCTempComp,
                    CalFileChannel4UCTempComp, CalFileChannel5UCTempComp, CalFileChannel6UCTempComp, CalFileChannel7UCTempComp,
                    CalFileChannel8UCTempComp);
            }
            return ChannelFile(chan, CalFileChannel1DCTempComp, CalFileChannel2DCTempComp, CalFileChannel3DCTempComp,
                CalFileChannel4DCTempComp, CalFileChannel5DCTempComp, CalFileChannel6DCTempComp, CalFileChannel7DCTempComp,
                CalFileChannel8DCTempComp);
        }

        #endregion

        #region Target IF drive

        /// <summary>
        /// Target IF drive (dBm) of the compensator setting.
        /// </summary>
        public virtual double QueryTargetIfDrive(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex)
        {
            if (config is RhUcCompensatorConfig)
            {
                double rms = ((RhUcCompensatorConfig)config).RMS;
                // rms must be above zero: 20 * log10 gives negative infinity for 0 and NaN for a
                // negative value. Example: rms 0.5 gives -6.02 dB. With the default -19 dBm target
                // and 1 dB cable loss, the result is -24.02 dBm.
                double rmsAdj = 20 * Math.Log10(rms);
                double target = CalFileUcTargetIfDrive.LoadedFromDefault
                    ? HD_SOURCE_RANGING_TARGET_POWER : GetPowerDb(CalFileUcTargetIfDrive, result.Channel);
                // The UC target adds the cable loss, while the DC full-gain target subtracts it.
                return target + rmsAdj + result.IfCableLoss;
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
        /// DC target IF drive: with a full-gain reference input of the channel, the IF power that input gives
        /// at the highest receiver atten state; else the channel's target IF drive; else the ranging target.
        /// </summary>
        private double QueryDCTargetIfDrive(double inputPower, int channel, double freqIndex, double loFreq, out bool addCableLoss)
        {
            if (!CalFileDcTargetRfinFullGain.LoadedFromDefault)
            {
                addCableLoss = true;              // Include the IF cableloss in the final result
                int max_attenIndex = ReceiverAttenStates(channel) - 1;
                double Rcal = -1.0 * QueryDcFlatnessResponse(freqIndex, max_attenIndex, (AlignConstants.HeadChannels)channel, loFreq);
                double refPwrPk = GetPowerDb(CalFileDcTargetRfinFullGain, channel);
                // rangingIfTargetPwr is added back to inputPower on the next line, so the input
                // power cancels and the result is refPwrPk + Rcal. Example: a reference input of
                // -5 dBm and a last-state response of 20 dB give an Rcal of -20 and a target of
                // -25 dBm, whatever the input level.
                double rangingIfTargetPwr = Rcal - (inputPower - refPwrPk);   // IF drive target
                return inputPower + rangingIfTargetPwr;
            }
            addCableLoss = false;
            // Without a full-gain reference, the channel's target IF drive is used, then the
            // ranging target. Neither includes cable loss.
            if (!CalFileDcTargetIfDrive.LoadedFromDefault)
            {
                return GetPowerDb(CalFileDcTargetIfDrive, channel);
            }
            return HD_RECEIVER_RANGING_TARGET_POWER;
        }

        /// <summary>
        /// Target IF drive (dBm) of a source channel for UC ranging.
        /// </summary>
        public virtual double QueryUCDetectorTargetIfDrive(AlignConstants.HeadChannels channel)
        {
            return GetPowerDb(CalFileUcTargetIfDrive, (int)channel);
        }

        #endregion

        #region Helpers

        private static CalFile ChannelFile(int channel, params CalFile[] channelFiles)
        {
            // The channel indexes the eight files in order; a channel above 7 throws
            // IndexOutOfRangeException.
            return channelFiles[channel];
        }

        private static int ClampIndex(int index, int count)
        {
            // With a count of 0 the index becomes -1 and then 0, so an empty dimension still
            // yields index 0.
            if (index >= count)
            {
                index = count - 1;
            }
            return index < 0 ? 0 : index;
        }

        /// <summary>
        /// Column of an attenuator setting in a response file with one column per dB.
        /// </summary>
        private static int SettingColumn(double settingdB, int columns)
        {
            return ClampIndex((int)Math.Round(settingdB), columns);
        }

        /// <summary>
        /// Value (dB) of a column interpolated between the rows around a frequency index.
        /// </summary>
        private double InterpolateRows(CalFile file, double frequencyIndex, int col)
        {
            if (frequencyIndex < 0)
            {
                frequencyIndex = 0;
            }
            else if (Math.Ceiling(frequencyIndex) >= file.RowSize)
            {
                frequencyIndex = file.RowSize - 1;
            }
            double responseDbLl = GetPowerDb(file, (int)Math.Floor(frequencyIndex), col);
            double responseDbUr = GetPowerDb(file, (int)Math.Ceiling(frequencyIndex), col);
            return responseDbLl + (responseDbUr - responseDbLl) * (frequencyIndex - Math.Floor(frequencyIndex));
        }

        private double GetPowerDb(CalFile file, int index)
        {
            // Cal files hold milli-dB; 1500 becomes 1.5 dB.
            return file[index] / 1000;
        }

        private double GetPowerDb(CalFile file, int row, int col)
        {
            return file[row, col] / 1000;
        }

        private double GetFrequencyHz(CalFile file, int index)
        {
            // Cal files hold kHz; 24000000 becomes 24 GHz.
            return file[index] * 1000;
        }

        private double GetFrequencyHz(CalFile file, int row, int col)
        {
            return file[row, col] * 1000;
        }

        #endregion
    }
}
