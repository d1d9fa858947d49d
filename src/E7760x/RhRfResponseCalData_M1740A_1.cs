/*
 * Turns one RF head's calibration files into attenuator-state tables and answers compensator
 * queries from them. Build binds each head file at a per-head offset and trims trailing empty
 * channels. It then writes generated setting rows and millidB response sums back into the setting
 * and flatness files, wraps those in complex flatness tables, and publishes SEM LO frequency
 * files. QueryAttenState scans a channel's states for the response nearest the requested one,
 * packs port and path into an encoded index, and writes the chosen row as dB register values onto
 * the hardware settings object, next to the filter, LO and IQ values set by the other Query and
 * Set methods. The state counts and crossover rows written while generating settings size the
 * flatness tables and bound every search, so setting generation must come before flatness
 * generation, and changing AttModOffset or UseV6SidebandData reruns both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Keysight.ObtPhysics.NG.E7760x.Systems;

namespace Keysight.ObtPhysics.NG.E7760x {

    /// <summary>
    /// Holds data for MxR Human Body Head.
    /// </summary>
    internal class RhRfResponseCalData_M1740A_1 : IRhRfResponseCalDataM1740 {

        /// <summary>
        /// Per-head base that HeadCalFiles adds to every head cal file number: each head owns a
        /// block of 200 numbers, so head 2 reads file 15 as file 415.
        /// </summary>
        private int m_fileOffset;

        /// <summary>
        /// Head configuration supplying the IF/LO port layouts and IF target; generated tables use
        /// the values present when they were built, while direct queries read it each time.
        /// </summary>
        private RhConfig m_headConfig;

        // Each head can have only up to 2 Multi Head Kits, so 2 entries are enough
        // Key is the loFreq core clocks (per cal files), the bool indicates MHK
        protected Dictionary<double, bool> m_semLoFreqs;
        /// <summary>
        /// Used to determine WHPP list for SEM and if FSCP is allowed during SEM HDR
        /// </summary>
        public double[] SemLoFrequencies {
            // Copies the keys into a new array and sorts it ascending, so callers get ordered
            // frequencies and cannot change the dictionary; an empty dictionary gives an empty
            // array.
            get {
                // sort the list
                double[] loFreqs = m_semLoFreqs.Keys.ToArray();
                Array.Sort(loFreqs);
                return loFreqs;
            }
        }

        /// <summary>
        /// If true, then the voltage to power SB table is over all sidebands
        /// If false, then the voltage to power SB table is over the true sideband
        /// </summary>
        private bool m_useV6SidebandData;
        /// <summary>
        /// Changing this flag reloads both sideband selection files with it, then rebuilds settings
        /// and flatness tables, because each channel's sideband value picks the USB or LSB response
        /// files, the default-attenuator columns and the LO column used throughout this class.
        /// </summary>
        public bool UseV6SidebandData {
            get {
                return m_useV6SidebandData;
            }
            set {
                // Setting the same value again returns early and skips the costly table
                // regeneration.
                if (m_useV6SidebandData == value) {
                    return;
                }
                m_useV6SidebandData = value;
                // The null-conditional calls cover use before Build has bound the sideband files.
                ucSidebandSelection?.Load(true, true, m_useV6SidebandData, false);
                dcSidebandSelection?.Load(true, true, m_useV6SidebandData, false);
                // Settings must be regenerated before GenerateFlatnessTable, which sizes its
                // complex tables from the state counts written during setting generation.
                RecalculateUCAttenCompensation();
                GenerateFlatnessTable();
            }
        }

        #region ctor and build

        /// <summary>
        /// Only stores identity and configuration and sets fixed ranging values; no cal file is
        /// read until Build, so queries made before Build see unbound files.
        /// </summary>
        public RhRfResponseCalData_M1740A_1(CalDataManager cm, int headIndex, int rhHwId, int rfHwRev, RhConfig headConfig) {

            m_headConfig = headConfig;
            CalDataManager = cm;
            CalFiles = new CalFileList(cm);
            HeadIndex = headIndex;
            RhHwId = rhHwId;
            RhRevision = rfHwRev;
            // HeadIndex 0 gives offset 0 and head 1 gives 200, matching the block of 200 file
            // numbers each head owns.
            m_fileOffset = HeadIndex * 200;
            m_semLoFreqs = new Dictionary<double, bool>();

            // Fixed receiver and source ranging values for this head type; the private setters
            // mean they are set only here.
            HD_RECEIVER_RANGING_OFFSET = -40;
            HD_RECEIVER_RANGING_SLOPE = 0.5;
            HD_RECEIVER_RANGING_TARGET_POWER = -8;
            HD_RECEIVER_NUM_VALID_ROWS = 0;
            HD_RECEIVER_ATT6_VAL = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 = 0;
            HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 = 0;

            HD_SOURCE_RANGING_TARGET_POWER = -19;

            // Registers this object as the config's cal data, so code holding the config reaches
            // these tables; headConfig must not be null.
            headConfig.calData = this;
        }

        private CalDataManager CalDataManager {
            get; set;
        }
        private CalFileList CalFiles {
            get; set;
        }
        private int HeadIndex {
            get; set;
        }
        private int FileOffset {
            get {
                return m_fileOffset;
            }
        }
        public double HD_RECEIVER_RANGING_OFFSET { get; private set; }

        public double HD_RECEIVER_RANGING_SLOPE { get; private set; }

        public double HD_RECEIVER_RANGING_TARGET_POWER { get; private set; }

        public int HD_RECEIVER_NUM_VALID_ROWS { get; private set; }

        public int HD_RECEIVER_ATT6_VAL { get; private set; }

        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 { get; private set; }

        public int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 { get; private set; }

        public double HD_SOURCE_RANGING_TARGET_POWER { get; private set; }

        /// <summary>
        /// Must run once after construction and before any query. Channel definitions are read
        /// first because their row counts bound every channel loop. Then every head table is bound,
        /// the counts are trimmed, the state arrays are allocated, and the three generation passes
        /// run in dependency order.
        /// </summary>
        public void Build(List<string> errList) {
            ucChannelDefinition = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_FREQUENCY_CHANNEL_DEF);
            dcChannelDefinition = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_FREQUENCY_CHANNEL_DEF);
            // RowSize is only an upper bound here; trailing all-zero rows are removed further
            // down.
            m_sourceChannels = ucChannelDefinition.RowSize;
            m_receiverChannels = dcChannelDefinition.RowSize;

            ucAttModRespRel = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_ATTMOD_RESPONSE);
            ucAttenAPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_A_ATTEN_USB_RESPONSE);
            ucAttenAPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_A_ATTEN_LSB_RESPONSE);
            ucAttenBPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_B_ATTEN_USB_RESPONSE);
            ucAttenBPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_B_ATTEN_LSB_RESPONSE);
            ucAmpAPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_A_AMP_USB_RESPONSE);
            ucAmpAPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_A_AMP_LSB_RESPONSE);
            ucAmpBPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_B_AMP_USB_RESPONSE);
            ucAmpBPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_B_AMP_LSB_RESPONSE);
            ucAt2RespRel = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_AT2_RESPONSE);

            ucAttModSens = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_ATTMOD_SENSITIVITY);
            ucFlatnessFreqIndex = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_FLATNESS_FREQ);
            ucSidebandSelection = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_SIDEBAND_SELECTION);
            ucIfAttenRelPathOffset = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_SIDEBAND_ATTEN_OFFSET);
            ucAt2AttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_AT2_DEFAULT);
            ucAttModAttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_ATTMOD_DEFAULT);
            ucIfAtt1AttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_FSC_ATT1_DEFAULT);
            ucTargetIfDrivePk = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_TARGET_ATTEN);
            ucPathCrossoverRowOffset = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_TRANSITION_OFFSET);
            ucReferencePower = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_REF_POWER_PK);
            ucReferenceVoltage = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_REF_VOLTAGE_PK);

            ucAttenAPathFlatness = HeadCalFiles((int)CalFileIndexOffset.SOURCE_ATTEN_A_PATH_FLATNESS);
            ucAttenBPathFlatness = HeadCalFiles((int)CalFileIndexOffset.SOURCE_ATTEN_B_PATH_FLATNESS);
            ucAmpAPathFlatness = HeadCalFiles((int)CalFileIndexOffset.SOURCE_AMP_A_PATH_FLATNESS);
            ucAmpBPathFlatness = HeadCalFiles((int)CalFileIndexOffset.SOURCE_AMP_B_PATH_FLATNESS);
            ucAmpAPathSetting = HeadCalFiles((int)CalFileIndexOffset.SOURCE_AMP_A_PATH_SETTING);
            ucAttenAPathSetting = HeadCalFiles((int)CalFileIndexOffset.SOURCE_ATTEN_A_PATH_SETTING);
            ucAmpBPathSetting = HeadCalFiles((int)CalFileIndexOffset.SOURCE_AMP_B_PATH_SETTING);
            ucAttenBPathSetting = HeadCalFiles((int)CalFileIndexOffset.SOURCE_ATTEN_B_PATH_SETTING);

            dcAttDemodRespRel = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_ATT_DEMOD_RESPONSE);
            dcAttenAPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_ATTEN_USB_RESPONSE);
            dcAttenAPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_ATTEN_LSB_RESPONSE);
            dcAttenBPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_ATTEN_USB_RESPONSE);
            dcAttenBPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_ATTEN_LSB_RESPONSE);
            dcAmpAPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_AMP_USB_RESPONSE);
            dcAmpAPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_AMP_LSB_RESPONSE);
            dcAmpBPathRespAbsUsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_AMP_USB_RESPONSE);
            dcAmpBPathRespAbsLsb = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_AMP_LSB_RESPONSE);

            dcAttDemodSens = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_ATT_DEMOD_SENSITIVITY);
            dcFlatnessFreqIndex = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_FLATNESS_FREQ);
            dcSidebandSelection = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_SIDEBAND_SELECTION);
            dcIfPortOffset = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_PORT_OFFSET);
            dcAmpAPathSetting = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_AMP_PATH_SETTING);
            dcAttenAPathSetting = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_A_ATTEN_PATH_SETTING);
            dcAmpBPathSetting = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_AMP_PATH_SETTING);
            dcAttenBPathSetting = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_B_ATTEN_PATH_SETTING);
            dcAt2AttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_AT2_DEFAULT);
            dcIfAtt1AttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_IF_ATT1_DEFAULT);
            dcAttDemodAttenDefault = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_ATT_DEMOD_DEFAULT);
            dcFeReferencePwrPk = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_FE_REF_POWER_PK);
            dcReferencePower = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_REF_POWER);
            dcReferenceVoltage = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_REF_VOLTAGE);

            dcAttenAPathFlatness = HeadCalFiles((int)CalFileIndexOffset.RF_A_ATTEN_PATH_FLATNESS);
            dcAttenBPathFlatness = HeadCalFiles((int)CalFileIndexOffset.RF_B_ATTEN_PATH_FLATNESS);
            dcAmpAPathFlatness = HeadCalFiles((int)CalFileIndexOffset.RF_A_AMP_PATH_FLATNESS);
            dcAmpBPathFlatness = HeadCalFiles((int)CalFileIndexOffset.RF_B_AMP_PATH_FLATNESS);

            // The RX IF default counts as the older single-value layout when the file has one
            // valid column or both columns of row 0 match. Together with the IfLoCombined RX port
            // and AdjustRxIfAttDefault, this adds 10000 mdB to the RX IF default and to every DC
            // flatness entry.
            m_isOldDcIfAtten = dcIfAtt1AttenDefault.ValidColSize == 1 || dcIfAtt1AttenDefault[0, 0] == dcIfAtt1AttenDefault[0, 1];

            loAttenSetting = HeadCalFiles((int)CalFileIndexOffset.HEAD_LO_ATTEN_SETTING);
            loPower = HeadCalFiles((int)CalFileIndexOffset.HEAD_LO_POWER_SETTING);

            ifCableAlignmentIndex = HeadCalFiles((int)CalFileIndexOffset.HEAD_IF_CABLE_TABLE_FREQUENCY_INDEX_CAL_FILE_OFFSET);

            modMixerCm = HeadCalFiles((int)CalFileIndexOffset.MOD1MIXER_CM);
            txifAttenResp = HeadCalFiles((int)CalFileIndexOffset.MOD1IF_ATTEN_RESP);
            modIqOffsetUsb = HeadCalFiles((int)CalFileIndexOffset.MOD1IQ_OFFSET_USB);
            modIqOffsetLsb = HeadCalFiles((int)CalFileIndexOffset.MOD1IQ_OFFSET_LSB);
            modIqPhaseUsb = HeadCalFiles((int)CalFileIndexOffset.MOD1IQ_PHASE_USB);
            modIqPhaseLsb = HeadCalFiles((int)CalFileIndexOffset.MOD1IQ_PHASE_LSB);
            demodIqPhaseUsb = HeadCalFiles((int)CalFileIndexOffset.DEMOD1IQ_PHASE_USB);
            demodIqPhaseLsb = HeadCalFiles((int)CalFileIndexOffset.DEMOD1IQ_PHASE_LSB);
            demodIqGainUsb = HeadCalFiles((int)CalFileIndexOffset.DEMOD1IQ_GAIN_USB);
            demodIqGainLsb = HeadCalFiles((int)CalFileIndexOffset.DEMOD1IQ_GAIN_LSB);
            ucAttModBase = HeadCalFiles((int)CalFileIndexOffset.TXIF_ATTMOD_BASE_MILLIDB);
            ucTempComp = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_TEMPERATURE_COMPENSATION);
            dcTempComp = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_TEMPERATURE_COMPENSATION);
            ucVvaTempComp = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_VVA_TEMPERATURE_COMPENSATION);

            alignModIqOffset = HeadCalFiles((int)CalFileIndexOffset.ALIGN_MOD1IQ_OFFSET);
            alignModIqPhase = HeadCalFiles((int)CalFileIndexOffset.ALIGN_MOD1IQ_PHASE);
            alignModGainOffset = HeadCalFiles((int)CalFileIndexOffset.ALIGN_MOD1GAIN_OFFSET);

            alignDemodIqPhase = HeadCalFiles((int)CalFileIndexOffset.ALIGN_DEMOD1IQ_PHASE);
            alignDemodIqGain = HeadCalFiles((int)CalFileIndexOffset.ALIGN_DEMOD1IQ_GAIN);
            alignDemodGainOffset = HeadCalFiles((int)CalFileIndexOffset.ALIGN_DEMOD1GAIN_OFFSET);

            CalFileRhUcCableLossOffset = HeadCalFiles((int)CalFileIndexOffset.HEAD_UC_IF_CABLE_LOSS);
            CalFileRhDcCableLossOffset = HeadCalFiles((int)CalFileIndexOffset.HEAD_DC_IF_CABLE_LOSS);

            CalFileUcLoAtten = HeadCalFiles((int)CalFileIndexOffset.UC_LO_ATTENUATION);
            CalFileDcLoAtten = HeadCalFiles((int)CalFileIndexOffset.DC_LO_ATTENUATION);

            // Wraps the UC and DC LO attenuation files in one object, exposed as LoPowerCalData.
            LoPowerCalData = new RhLoPowerCalData(this, CalFileUcLoAtten, CalFileDcLoAtten);

            // These files are read by absolute index without FileOffset, so all heads share them.
            // The head is chosen later by using HeadIndex as a column (user flatness) or as a row
            // (trigger DAC).
            CalFileDcUserFlatnessIndex = CalFiles[(int)CalFileIndex.DC_USER_FLATNESS_RESPONSE_CAL_FILE_OFFSET];
            CalFileDcUserFlatnessCorrection = CalFiles[(int)CalFileIndex.DC_USER_FLATNESS_CORRECTION_CAL_FILE_OFFSET];
            CalFileDcHiPwrUserFlatnessCorrection = CalFiles[(int)CalFileIndex.DC_HIPWR_USER_FLATNESS_CORRECTION_CAL_FILE_OFFSET];

            CalFileUcUserFlatnessIndex = CalFiles[(int)CalFileIndex.UC_USER_FLATNESS_RESPONSE_CAL_FILE_OFFSET];
            CalFileUcUserFlatnessCorrection = CalFiles[(int)CalFileIndex.UC_USER_FLATNESS_CORRECTION_CAL_FILE_OFFSET];

            CalFileTriggerDac = CalFiles[(int)CalFileIndex.TRIGGER_DAC];

            // remove remaining zero channels
            while (ucChannelDefinition[m_sourceChannels - 1, 0] == 0) {
                // Drops only trailing rows whose first column (RF minimum) is zero; e.g. 8 rows
                // with the last 2 zero leave 6 source channels, while a zero row followed by a
                // non-zero row stays counted.
                m_sourceChannels--;
            }
            while (dcChannelDefinition[m_receiverChannels - 1, 0] == 0) {
                // Same trailing-row trimming for receiver channels, using the DC channel
                // definition.
                m_receiverChannels--;
            }

            // Crossover row per [channel, port], written by GenerateUcAttenPathSettings and read
            // by the UC search to decide when to switch to the amp path.
            m_attenCrossover = new int[m_sourceChannels, 2];

            // State counts per [port][channel]: the arrays are allocated here, filled by the
            // setting generators, and the complex flatness tables keep references to these inner
            // arrays.
            m_sourceAmpStates = new int[2][];
            m_sourceAmpStates[0] = new int[m_sourceChannels];
            m_sourceAmpStates[1] = new int[m_sourceChannels];
            m_sourceAttenStates = new int[2][];
            m_sourceAttenStates[0] = new int[m_sourceChannels];
            m_sourceAttenStates[1] = new int[m_sourceChannels];
            m_receiverAmpStates = new int[2][];
            m_receiverAmpStates[0] = new int[m_receiverChannels];
            m_receiverAmpStates[1] = new int[m_receiverChannels];
            m_receiverAttenStates = new int[2][];
            m_receiverAttenStates[0] = new int[m_receiverChannels];
            m_receiverAttenStates[1] = new int[m_receiverChannels];

            // Settings and millidB flatness files come first, because GenerateFlatnessTable reads
            // both the state counts and the flatness files they fill.
            RecalculateUCAttenCompensation();

            GenerateFlatnessTable();

            // SEM LO files are built from every row of the DC channel definition, trimmed channels
            // included, and registered with the manager.
            GenerateSemTables();
        }

        #endregion

        #region RhRfResponseCalData.cs
        /// <summary>
        /// Replaces settings of any other type, or null, with a fresh instance and returns it, so
        /// later casts to the expected settings type succeed; settings already of that type keep
        /// their values.
        /// </summary>
        public RhHwSettings VerifyHwConfig(RhUcCompensatorResult result) {
            if (!(result.HwSettings is RhHwSettings_M1740A)) {
                result.HwSettings = new RhHwSettings_M1740A();
            }
            return result.HwSettings;
        }
        public RhHwSettings VerifyHwConfig(RhDcCompensatorResult result) {
            if (!(result.HwSettings is RhHwSettings_M1740A)) {
                result.HwSettings = new RhHwSettings_M1740A();
            }
            return result.HwSettings;
        }
        /// <summary>
        /// The converter is inferred from the config type: a UC config writes the TX LO fields,
        /// anything else writes the RX fields.
        /// </summary>
        public void SetLoAtten(RhCompensatorConfig config, IRhCompensatorResult result, int loAtten) {
            int chan = result.Channel;
            bool isTx = config is RhUcCompensatorConfig;
            SetLoAtten(loAtten, isTx, chan, result.LOFreq, result.HwSettings);
        }
        public void SetLoAtten(int loAtten, bool isTxAtten, int rhChannel, double loFreq, RhHwSettings hwSettings) {
            // Settings of any other type are left untouched, with no error.
            if (hwSettings is RhHwSettings_M1740A) {

                RhHwSettings_M1740A hmConfig = (RhHwSettings_M1740A)hwSettings;
                bool div2;
                double scaledLoFreq;

                if (isTxAtten) {
                    // Reads the mixer sense-invert flag that QueryFilters sets from spectrum
                    // reversal, so a non-inverted mixer is treated as USB. Calling QueryFilters
                    // first keeps the divide-by-2 and filter choice in step with the current
                    // sideband.
                    scaledLoFreq = GetScaledLoFreq(isTxAtten, !hmConfig.MOD_MIX_SENSE_INVERT.val, rhChannel, loFreq, out div2);
                    hmConfig.LO_TX_ATTEN.val = (byte)loAtten;
                    hmConfig.LO_TX_DIV2.val = div2;
                    // The LO filter is chosen from the frequency after any divide by 2.
                    hmConfig.LO_TX_FILT.val = GetLoFilter(scaledLoFreq);

                    // Each offset comes from the alignment table once SaveLoOffset has run,
                    // otherwise from the sideband cal file; the byte cast keeps only the low 8
                    // bits of the int.
                    int offsetI = QueryLoOffsetAdjust((AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureOffsetSignalType.Ip); 
                    int offsetIn = QueryLoOffsetAdjust((AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureOffsetSignalType.In); 
                    hmConfig.TX_Pos_Offset_I.val = (byte)offsetI;
                    hmConfig.TX_Neq_Offset_I.val = (byte)offsetIn;
                    int offsetQ = QueryLoOffsetAdjust((AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureOffsetSignalType.Qp); 
                    int offsetQn = QueryLoOffsetAdjust((AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureOffsetSignalType.Qn); 
                    hmConfig.TX_Pos_Offset_Q.val = (byte)offsetQ;
                    hmConfig.TX_Neq_Offset_Q.val = (byte)offsetQn;



                } else {
                    // The receive side mirrors the transmit side without IQ offsets: only LO
                    // attenuation, divide-by-2 and filter are set.
                    scaledLoFreq = GetScaledLoFreq(isTxAtten, !hmConfig.DEMOD_MIX_SENSE_INVERT.val, rhChannel, loFreq, out div2);
                    hmConfig.LO_RX_ATTEN.val = (byte)loAtten;
                    hmConfig.LO_RX_DIV2.val = div2;
                    hmConfig.LO_RX_FILT.val = GetLoFilter(scaledLoFreq);
                }
            }
        }

        /// <summary>
        /// Maps LO frequency to a filter code by band: below 7 GHz gives 15, 7 to under 9 GHz gives
        /// 5, and 9 GHz and up gives 0; e.g. 8.2e9 returns 5.
        /// </summary>
        private byte GetLoFilter(double loFreq) {
            if (loFreq < 7e9) {
                return 15;
            } else if (loFreq < 9e9) {
                return 5;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// This overload takes the LO from the channel definition. It uses column 2 when the
        /// channel's sideband value is positive (USB) and column 3 otherwise, scaled to Hz.
        /// </summary>
        private double GetScaledLoFreq(bool isTx, int rhChannel, out bool div2) {
            var channelFile = isTx ? ucChannelDefinition : dcChannelDefinition;
            bool isUpperSideBand = GetSidebandFile(isTx)[rhChannel] > 0;
            // The index is intentionally different from HeadUCLoFreqIndex for backwards compatibility with physics calls
            double loFreq = GetFrequencyHz(channelFile, rhChannel, isUpperSideBand ? CH_DEF_COL_LOFREQ_USB : CH_DEF_COL_LOFREQ_LSB);

            // Hands the band test to the overload below, using the channel-definition LO.
            return GetScaledLoFreq(isTx, isUpperSideBand, rhChannel, loFreq, out div2);
        }
        /// <summary>
        /// Computes IF from the channel's RF minimum and twice the LO: USB gives rfMin - 2*LO, LSB
        /// gives 2*LO - rfMin. When that IF lies within 2.5 to 4.5 GHz inclusive, div2 is set and
        /// half the LO is returned; e.g. rfMin 24e9 and LO 10.5e9 on USB give IF 3e9, so div2 and
        /// 5.25e9. Otherwise the LO is returned unchanged.
        /// </summary>
        private double GetScaledLoFreq(bool isTx, bool isUsb, int rhChannel, double loFreq, out bool div2) {
            var channelFile = isTx ? ucChannelDefinition : dcChannelDefinition;
            double rfMin = GetFrequencyHz(channelFile, rhChannel, CH_DEF_COL_RFMINFREQ);

            double ifFreq = (isUsb) ? rfMin - loFreq * 2 : loFreq * 2 - rfMin;

            if (ifFreq >= 2.5e9 && ifFreq <= 4.5e9) {
                div2 = true;
                return loFreq / 2;
            } else {
                div2 = false;
                return loFreq;
            }
        }

        /// <summary>
        /// Despite the name, regenerates the UC and DC setting rows and millidB flatness files for
        /// both ports; callers must follow with GenerateFlatnessTable to refresh the complex
        /// tables.
        /// </summary>
        public void RecalculateUCAttenCompensation() {
            GenerateAttenSetting(m_headConfig);
        }

        #endregion

        #region RhRfResponseCalData_M1740.cs
        #region Constants

        /// <summary>
        /// All attenuator limits and steps in this group are in millidB, so 30000 is 30 dB.
        /// </summary>
        private const int MINIMUM_TX_AT2 = 0;
        private const int MINIMUM_TX_AT1 = 0;
        private const int MAXIMUM_ATT_MOD = 40000;
        private const int MAXIMUM_TX_AT2 = 30000;
        private const int MAXIMUM_TX_AT1 = 30000;
        /// <summary>
        /// 1 dB step for the IF attenuator and ATT_MOD/ATT_DEMOD rows. It is also the divisor that
        /// turns those settings into response-file column indices (12000 mdB gives column 12).
        /// </summary>
        private const int TX_INTERPOLATION_LIMIT = 1000;
        /// <summary>
        /// 5 dB step for the AT1/AT2/amp rows, and the divisor for their response columns (10000
        /// mdB gives column 2).
        /// </summary>
        private const int PRE_AMP_INTEROP_LIMIT = 5000;
        /// <summary>
        /// Block width of encoded attenuator indices: port A amp 0-999, port A atten 1000-1999,
        /// port B amp 2000-2999, port B atten 3000 and up. No path may therefore have 1000 or more
        /// states.
        /// </summary>
        private const int CONSTRUCT_SIZE = 1000;
        /// <summary>
        /// Upper DAC code passed to the ATT_MOD and ATT_DEMOD DAC lookups.
        /// </summary>
        private const int MAX_VALID_DAC_SETTING = 47185;
        /// <summary>
        /// 17000 mdB, passed as 17 dB to the DC ATT_DEMOD DAC lookups.
        /// </summary>
        private const int MAXIMUM_ATT_UTIL_DCATTDEMOD = 17000;
        /// <summary>
        /// Value that ends a frequency list early in the frequency-list queries.
        /// </summary>
        private const double MARKER_INDEX = -1;

        #endregion

        /// <summary>
        /// Every per-head table is fetched here, so FileOffset selects this head's copy.
        /// </summary>
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile HeadCalFiles(int fileNumber) {
            return CalFiles[fileNumber + FileOffset];
        }

        /// <summary>
        /// Flatness, attenuator and reference files store millidB; dividing by 1000 gives dB, e.g.
        /// 12500 gives 12.5.
        /// </summary>
        private double GetPowerDb(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int index) { return file[index] / 1e3; }

        private double GetPowerDb(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int channel, int row, int col) { return file[channel, row, col] / 1e3; }

        private double GetPowerDb(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int row, int col) { return file[row, col] / 1e3; }

        /// <summary>
        /// Frequency values are multiplied by 1000 to get Hz, e.g. 24000000 gives 2.4e10.
        /// </summary>
        private double GetFrequencyHz(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int index) { return file[index] * 1e3; }

        private double GetFrequencyHz(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int row, int col) { return file[row, col] * 1e3; }

        private double GetFrequencyHz(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int channel, int row, int col) { return file[channel, row, col] * 1e3; }

        /// <summary>
        /// Columns of each UC/DC channel definition row: RF min, RF max, LO for USB, LO for LSB,
        /// and filter code.
        /// </summary>
        const int CH_DEF_COL_LOFREQ_USB = 2;
        const int CH_DEF_COL_LOFREQ_LSB = 3;
        const int CH_DEF_COL_RFMINFREQ = 0;
        const int CH_DEF_COL_RFMAXFREQ = 1;
        const int CH_DEF_COL_FILTER = 4;

        #region variables and properties

        #region H/W identification

        //5-bit configuration status readback representing the HW installation identifier. 
        //Revision A does not have this function
        public int RhRevision { get; private set; }
        //Unique hardware version identifier selecting the cal file offset through the head software using rhInit(). 
        //Unique ID for Rh_A09S, R2BS, and R2BL is 0, 2, and 3, respectively.
        //Revision A does not have this ID and is assigned to 0.
        public int RhHwId { get; private set; }

        #endregion

        #region Configuration

        /// <summary>
        /// These config views read through m_headConfig on every access, so they reflect the
        /// current config.
        /// </summary>
        private RhTxPortConfig TxPortConfig { get { return m_headConfig.txPortConfig; } }
        private RhIfPortConfig TxIfPortConfig { get { return m_headConfig.txIfPortConfig; } }
        private RhIfTarget IfTxTarget { get { return m_headConfig.ifTarget; } }
        private RhIfPortConfig RxIfPortConfig { get { return m_headConfig.rxIfPortConfig; } }

        /// <summary>
        /// Channel counts after Build trims trailing empty rows; every per-channel loop is bounded
        /// by these.
        /// </summary>
        private int m_sourceChannels, m_receiverChannels;
        private int[][] m_sourceAmpStates;
        private int[][] m_sourceAttenStates;
        private int[][] m_receiverAmpStates;
        private int[][] m_receiverAttenStates;
        private int[,] m_attenCrossover;
        public int SourceChannels { get { return m_sourceChannels; } }
        public int ReceiverChannels { get { return m_receiverChannels; } }
        public int SourceAttenStates(int channel) { throw new Exception("Unimplemented method"); }
        public int ReceiverAttenStates(int channel) { throw new Exception("Unimplemented method"); }

        /// <summary>
        /// This head reports no source low-power mode, no receiver high-power mode and no valid
        /// high-power threshold.
        /// </summary>
        public RhPowerModeConfig SourceLowPowerModeConfig {
            get {
                return RhPowerModeConfig.Off;
            }
        }
        public RhPowerModeConfig ReceiverHighPowerModeConfig {
            get {
                return RhPowerModeConfig.Off;
            }
        }
        public bool ReceiverHighPowerThresholdValid {
            get {
                return false;
            }
        }

        #endregion

        #region Cal files

        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttModRespRel { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttDemodRespRel { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenAPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenAPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenBPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenBPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpAPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpAPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpBPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpBPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenAPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenAPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenBPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenBPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpAPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpAPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpBPathRespAbsUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpBPathRespAbsLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAt2RespRel { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttModSens { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttDemodSens { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucFlatnessFreqIndex { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcFlatnessFreqIndex { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucChannelDefinition { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcChannelDefinition { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucSidebandSelection { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcSidebandSelection { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucIfAttenRelPathOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcIfPortOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpAPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenAPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpBPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenBPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAt2AttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAt2AttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttModAttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucIfAtt1AttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcIfAtt1AttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttDemodAttenDefault { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile loAttenSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile loPower { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucTargetIfDrivePk { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucPathCrossoverRowOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcFeReferencePwrPk { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ifCableAlignmentIndex { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucReferencePower { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucReferenceVoltage { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcReferencePower { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcReferenceVoltage { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile modMixerCm { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile txifAttenResp { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile modIqOffsetUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile modIqOffsetLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile modIqPhaseUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile modIqPhaseLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile demodIqPhaseUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile demodIqPhaseLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile demodIqGainUsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile demodIqGainLsb { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttModBase { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucTempComp { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcTempComp { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucVvaTempComp { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenAPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenBPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpAPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpBPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenAPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAttenBPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpAPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcAmpBPathFlatness { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpAPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenAPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAmpBPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucAttenBPathSetting { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignModIqOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignModIqPhase { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignModGainOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignDemodIqPhase { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignDemodIqGain { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alignDemodGainOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileUcLoAtten { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileDcLoAtten { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileRhUcCableLossOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileRhDcCableLossOffset { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileDcUserFlatnessIndex { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileDcUserFlatnessCorrection { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileDcHiPwrUserFlatnessCorrection { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileUcUserFlatnessIndex { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileUcUserFlatnessCorrection { get; set; }
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile CalFileTriggerDac { get; set; }

        #endregion

        #endregion

        public bool IsDataNotRequiringAlignment() { return CalFiles.IsDataNotRequiringAlignment(); }
        /// <summary>
        /// Defaults to true. It is one of the three conditions in UseAdjustedRxIfAttDefault, and
        /// setting it does not regenerate tables by itself.
        /// </summary>
        public bool AdjustRxIfAttDefault { get { return m_adjustRxIfAttDefault; } set { m_adjustRxIfAttDefault = value; } }
        bool m_adjustRxIfAttDefault = true;
        private bool m_isOldDcIfAtten;
        /// <summary>
        /// All three must hold: adjustment enabled, the older single-value RX IF default layout
        /// (see Build), and the RX IF port set to IfLoCombined. Then 10000 mdB is added in the RX
        /// IF default and in DC flatness generation.
        /// </summary>
        private bool UseAdjustedRxIfAttDefault { get { return AdjustRxIfAttDefault && m_isOldDcIfAtten && RxIfPortConfig == RhIfPortConfig.IfLoCombined; } }
        /// <summary>
        /// Picks the DC file only for DC; every other converter type gets the UC file.
        /// </summary>
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile getCalFile(AlignConstants.HeadConverterType converterType, Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcFile, Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucFile) {
            bool isDc = (converterType == AlignConstants.HeadConverterType.DC);
            return getCalFile(isDc, dcFile, ucFile);
        }

        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile getCalFile(bool isDc, Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dcFile, Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ucFile) {
            return (isDc) ? dcFile : ucFile;
        }

        private ComplexFlatnessTable getCalFile(bool isDc, ComplexFlatnessTable dcFile, ComplexFlatnessTable ucFile) {
            return (isDc) ? dcFile : ucFile;
        }

        /// <summary>
        /// The default attenIndex 0 decodes as port A, amp path, state 0.
        /// </summary>
        public Complex QueryFlatness(AlignConstants.HeadConverterType convertType, Keysight.ObtPhysics.NG.E7760x.Alignments.AlignConstants.HeadChannels channel, double loFreq, double frequencyIndex, int attenIndex = 0) {

            return QueryFlatness_Cal(convertType, channel, loFreq, frequencyIndex, attenIndex);
        }

        /// <summary>
        /// Reads the complex table built by GenerateFlatnessTable for the decoded port and path and
        /// clamps both indices. It then interpolates linearly in frequency, subtracts the alignment
        /// gain offset, and turns the dB/cycles pair into a complex gain.
        /// </summary>
        private Complex QueryFlatness_Cal(AlignConstants.HeadConverterType convertType, Keysight.ObtPhysics.NG.E7760x.Alignments.AlignConstants.HeadChannels channel, double loFreq, double frequencyIndex, int encodedAttenIndex) {
            bool isDC = (convertType == AlignConstants.HeadConverterType.DC);

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile atFile;
            int[] atStates;
            var attenIndex = decodeAttenState(encodedAttenIndex, isDC, out atFile, out atStates);

            ComplexFlatnessTable flatFile = getFlatnessTable(atFile);
            int atState = atStates[(int)channel];

            // The table is null until GenerateFlatnessTable has run.
            if (flatFile == null) { throw new Exception("Invalid TX/RX path"); }
            // Dimension 2 of the table is its frequency count.
            int max = flatFile.GetLength((int)channel, 2);

            // An index whose ceiling reaches max is pinned to the last row: 7.3 with 8 rows
            // becomes 7, with no interpolation, while 6.5 still blends rows 6 and 7.
            if (frequencyIndex < 0) {
                frequencyIndex = 0;
            } else if (Math.Ceiling(frequencyIndex) >= max) {
                frequencyIndex = max - 1;
            }

            // The state index is clamped to this channel's own state count, not to the table's
            // allocated width, which is the largest count over all channels.
            if (attenIndex < 0) {
                attenIndex = 0;
            } else if (attenIndex >= atState) {
                attenIndex = atState - 1;
            }
            // Interpolate: Real = Real0 + (Real1 - Real0) * FI;
            Complex c0 = flatFile[(int)channel, attenIndex, (int)Math.Floor(frequencyIndex)];
            // Both components interpolate with the same fraction; index 2.25 takes 75% of row 2
            // and 25% of row 3.
            Complex c1 = flatFile[(int)channel, attenIndex, (int)Math.Ceiling(frequencyIndex)];
            Complex real = c0 + (c1 - c0) * (frequencyIndex - Math.Floor(frequencyIndex));

            //LO Feed Thru compensation
            real -= QueryIRMGainOffset(convertType, channel);

            //Now, convert to Complex and return
            double mag = Math.Pow(10, real.re / 20);
            // The real part is treated as magnitude in dB and the imaginary part as phase in
            // cycles: -6 dB and 0.25 give about 0.501 at 90 degrees, i.e. (0, 0.501).
            double phase = 2 * Math.PI * real.im;
            real.re = mag * Math.Cos(phase);
            real.im = mag * Math.Sin(phase);

            return real;
        }

        /// <summary>
        /// Returns a raw correction interpolated from the shared user flatness file, with HeadIndex
        /// as the column; the DC side can use the high-power file instead. A correction file still
        /// at its defaults gives 0.
        /// </summary>
        public double QueryUserFlatness(AlignConstants.HeadConverterType convertType, double frequencyInHz, bool isHiPwr = false) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile indexCalFile, flatnessCalFile;
            if (convertType == AlignConstants.HeadConverterType.DC) {
                indexCalFile = CalFileDcUserFlatnessIndex;
                flatnessCalFile = (isHiPwr) ? CalFileDcHiPwrUserFlatnessCorrection : CalFileDcUserFlatnessCorrection;
            } else {
                indexCalFile = CalFileUcUserFlatnessIndex;
                flatnessCalFile = CalFileUcUserFlatnessCorrection;
            }

            if (flatnessCalFile.LoadedFromDefault) {
                return 0;
            }

            // Fractional index over all channels and rows of the index file, searching column 0.
            double freqIndex = CommonCalData.QueryFrequencyIndex(frequencyInHz, indexCalFile, /*winnerCh = all channels*/-1, /*winnerRow = all rows*/ -1, /* winnerCol */ 0);
            //Check range
            if (freqIndex < 0) {
                freqIndex = 0;
            } else if (Math.Ceiling(freqIndex) >= flatnessCalFile.RowSize) {
                freqIndex = flatnessCalFile.RowSize - 1;
            }
            // Interpolates between the bracketing rows, e.g. index 2.25 with values 100 and 200
            // gives 125; the value is returned without unit scaling.
            double flatnessStart = flatnessCalFile[(int)Math.Floor(freqIndex), HeadIndex];
            double flatnessEnd = flatnessCalFile[(int)Math.Ceiling(freqIndex), HeadIndex];

            return flatnessStart + (flatnessEnd - flatnessStart) * (freqIndex - Math.Floor(freqIndex));
        }

        /// <summary>
        /// The row is this head and the column the DAC type; the value is cast to uint.
        /// </summary>
        public uint QueryTriggerDac(RhTrigDacType dacType) {
            return (uint)CalFileTriggerDac[HeadIndex, (int)dacType];
        }
        /// <summary>
        /// Reset restores the file defaults and returns without writing the three values. Otherwise
        /// the three values go into this head's row and are persisted by Update only when doSave is
        /// set; without it they live in memory only.
        /// </summary>
        public void UpdateTriggerDac(bool doSave, bool doReset, uint askDacValue, uint fsk1DacValue, uint fsk2DacValue) {
            if (doReset) {
                StringBuilder stringbuilder = new StringBuilder();
                CalFileTriggerDac.ResetCalFile(true, stringbuilder);
                return;
            }
            CalFileTriggerDac[HeadIndex, (int)RhTrigDacType.AM_CAL_DAC_EN] = askDacValue;
            CalFileTriggerDac[HeadIndex, (int)RhTrigDacType.FSK_CAL_DAC_EN_FSK_1] = fsk1DacValue;
            CalFileTriggerDac[HeadIndex, (int)RhTrigDacType.FSK_CAL_DAC_EN_FSK_2] = fsk2DacValue;
            if (doSave) {
                CalFileTriggerDac.Update();
            }

        }
        /// <summary>
        /// Valid only when the file was not loaded from defaults and holds at least one value.
        /// </summary>
        public bool IsValidTriggerDacAlignment() {
            return !CalFileTriggerDac.LoadedFromDefault &&
                   CalFileTriggerDac.Size > 0;
        }
        /// <summary>
        /// Rebuilds all eight complex tables from the current millidB flatness files; each table is
        /// reallocated, so values from earlier calls are dropped.
        /// </summary>
        protected void GenerateFlatnessTable() {
            Stopwatch stopwatch = new Stopwatch();
            #region Trace
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Start.");
            #endregion

            stopwatch.Start();

            // Sized by the current state counts, which the ATT_MOD offset and the sideband data change
            m_ucAttenAPathFlatness_Cal = new DcComplexFlatnessTable(m_sourceChannels, m_sourceAttenStates[0], ucFlatnessFreqIndex.RowSize);
            m_ucAttenBPathFlatness_Cal = new DcComplexFlatnessTable(m_sourceChannels, m_sourceAttenStates[1], ucFlatnessFreqIndex.RowSize);
            m_ucAmpAPathFlatness_Cal = new DcComplexFlatnessTable(m_sourceChannels, m_sourceAmpStates[0], ucFlatnessFreqIndex.RowSize);
            m_ucAmpBPathFlatness_Cal = new DcComplexFlatnessTable(m_sourceChannels, m_sourceAmpStates[1], ucFlatnessFreqIndex.RowSize);

            m_dcAttenAPathFlatness_Cal = new DcComplexFlatnessTable(m_receiverChannels, m_receiverAttenStates[0], dcFlatnessFreqIndex.RowSize);
            m_dcAttenBPathFlatness_Cal = new DcComplexFlatnessTable(m_receiverChannels, m_receiverAttenStates[1], dcFlatnessFreqIndex.RowSize);
            m_dcAmpAPathFlatness_Cal = new DcComplexFlatnessTable(m_receiverChannels, m_receiverAmpStates[0], dcFlatnessFreqIndex.RowSize);
            m_dcAmpBPathFlatness_Cal = new DcComplexFlatnessTable(m_receiverChannels, m_receiverAmpStates[1], dcFlatnessFreqIndex.RowSize);

            // Do Receivers
            for (int i = 0; i < m_receiverChannels; i++) {
                // Each channel gets four passes, one per encoded block: 0 port A amp, 1000 port A
                // atten, 2000 port B amp, 3000 port B atten.
                GenerateAttenFlatnessTable_Cal(0, AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE, AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE * 2, AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE * 3, AlignConstants.HeadConverterType.DC, (AlignConstants.HeadChannels)i);
            }
            // Do sources
            for (int i = 0; i < m_sourceChannels; i++) {
                GenerateAttenFlatnessTable_Cal(0, AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE, AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE * 2, AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
                GenerateAttenFlatnessTable_Cal(CONSTRUCT_SIZE * 3, AlignConstants.HeadConverterType.UC, (AlignConstants.HeadChannels)i);
            }
            stopwatch.Stop();
            #region Trace
            PhysicsTrace.Trace(TraceEventType.Information, "RF Head generate tables Elapsed milliseconds: " + stopwatch.ElapsedMilliseconds);
            #endregion
        }
        /// <summary>
        /// AttenStateRange is the block base of an encoded index; decoding it selects the millidB
        /// flatness file and state counts. Each state's response at every frequency row comes
        /// through the frequency-index and response callbacks. Those pass attIndex +
        /// AttenStateRange so that QueryAttenFlatnessResponse decodes back to the same file, and
        /// the result is stored in the matching complex table.
        /// </summary>
        private void GenerateAttenFlatnessTable_Cal(int AttenStateRange, AlignConstants.HeadConverterType convertType,
                                                    AlignConstants.HeadChannels channel, double loFreq = 0) {
            var frequencyIndex = getCalFile(convertType, dcFlatnessFreqIndex, ucFlatnessFreqIndex);
            bool isDC = convertType == AlignConstants.HeadConverterType.DC;

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile atFile;
            int[] atStates;

            decodeAttenState(AttenStateRange, isDC, out atFile, out atStates);

            // generate flatness table for each attenuator state
            for (int attIndex = 0; attIndex < atStates[(int)channel]; attIndex++) {
                // Generate Flat response cal file and index (per attenuation state)
                List<Complex> flatResponse = new List<Complex>();
                // Every row of the frequency index file is requested, so each state fills up to
                // RowSize entries.
                List<int> freqIndices = new List<int>();
                for (int rIndex = 0; rIndex < frequencyIndex.RowSize; rIndex++) {
                    freqIndices.Add(rIndex);
                }

                bool useFreqHighPwr = false;
                flatResponse = CommonCalData.GenerateComplexResponse(
                    useFreqHighPwr,
                    20000,
                    frequencyIndex,
                    freqIndices,
                    (int)channel,
                    freq => QueryFrequencyIndex_UCDCFlatness(freq, convertType, channel, loFreq),
                    index => QueryAttenFlatnessResponse(index, attIndex + AttenStateRange, convertType,
                                                           AlignConstants.HeadUcAttType.NULL, channel, loFreq));
                // The complex table is found from the identity of the decoded flatness file.
                var flatTbl = getFlatnessTable(atFile);
                if (flatTbl == null) { throw new Exception("Invalid TX/RX path"); }
                // save into table
                for (int nIndex = 0; nIndex < flatResponse.Count; nIndex++) {
                    // Entries are written in list order, so entry n lands at frequency position n.
                    flatTbl[(int)channel, attIndex, nIndex] = flatResponse.ElementAt(nIndex);
                }
            }
        }

        /// <summary>
        /// UC settings for both ports must exist before UC flatness, which reads the setting rows
        /// and counts; DC follows the same order. The IF target from the config feeds the UC IF
        /// attenuator defaults.
        /// </summary>
        protected void GenerateAttenSetting(RhConfig config) {
            GenerateUcAttenPathSettings(config.ifTarget, true);
            GenerateUcAmpPathSettings(config.ifTarget, true);
            GenerateUcAttenPathSettings(config.ifTarget, false);
            GenerateUcAmpPathSettings(config.ifTarget, false);

            GenerateUcAmpFlatness(true, config.ifTarget);
            GenerateUcAttenFlatness(true, config.ifTarget);
            GenerateUcAmpFlatness(false, config.ifTarget);
            GenerateUcAttenFlatness(false, config.ifTarget);

            GenerateDcAttenPathSettings(true);
            GenerateDcAmpPathSettings(true);
            GenerateDcAttenPathSettings(false);
            GenerateDcAmpPathSettings(false);

            GenerateDcAmpFlatness(true);
            GenerateDcAttenFlatness(true);
            GenerateDcAmpFlatness(false);
            GenerateDcAttenFlatness(false);
        }
        /// <summary>
        /// Builds the UC attenuator-path rows per channel in millidB: column 0 goes to the ATT_TX
        /// high/low field, 1 to ATT_TX, 2 to ATT_MOD, 3 to the TX IF attenuator. Five segments
        /// raise attenuation in order: IF sweep, ATT_MOD sweep, AT2 steps up to its default, column
        /// 0 steps to 30 dB, then column 1 beyond its default. The crossover row and state count
        /// are also recorded.
        /// </summary>
        protected void GenerateUcAttenPathSettings(RhIfTarget target, bool isPortA) {
            int port = isPortA ? 0 : 1;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile = isPortA ? ucAttenAPathSetting : ucAttenBPathSetting;
            for (int chan = 0; chan < m_sourceChannels; chan++) {
                int txIfAt1Default = (int)QueryTxIfAttenDefault(target, /*isMilliDb:*/ true);
                int attModDefault = (int)QueryAttModDefault(chan, port, /*isMilliDb:*/ true);
                int at2Default = (int)QueryTxAt2Default(chan, /*isMilliDb:*/ true);
                // The IF sweep starts 10 dB below the IF default and never below 0; e.g. a default
                // of 15000 gives 5000 to 14000, which is 10 rows.
                int startInt = Math.Max(txIfAt1Default - 10000, MINIMUM_TX_AT1);
                int endInt = txIfAt1Default;
                int attModBase = (int)ucAttModBase[chan];
                // The ATT_MOD sweep runs from the per-channel base to 4 dB above its default,
                // capped at 40 dB.
                int endAttMod = Math.Min(attModDefault + 4000, MAXIMUM_ATT_MOD);
                int rangeRowIdx = 0;

                // The crossover is the row where the default AT2/ATT_MOD combination starts, plus
                // this per-channel offset from the file. When the file has a valid second column,
                // port index 1 gets its own offset.
                int crossoverRowOffset = (int)ucPathCrossoverRowOffset[chan, 0];

                // If ValidColSize is 2, then the ucPathCrossoverRowOffset 
                // holds a separate offset in its second column
                int secondCrossoverRowOffset = ucPathCrossoverRowOffset.ValidColSize == 2 ? (int)ucPathCrossoverRowOffset[chan, 1] : crossoverRowOffset;

                for (int i = startInt; i < endInt; i += TX_INTERPOLATION_LIMIT) { // step 1000 MDB
                    settingFile[chan, rangeRowIdx, 0] = 0;
                    settingFile[chan, rangeRowIdx, 1] = 0;
                    settingFile[chan, rangeRowIdx, 2] = attModBase;
                    settingFile[chan, rangeRowIdx, 3] = i;
                    rangeRowIdx++;
                }

                for (int en = attModBase; en <= endAttMod; en += TX_INTERPOLATION_LIMIT) { // 0 - 40000, step 1000 MDB
                    // With an AT2 default of 0, the crossover is the ATT_MOD row equal to its
                    // default; it is set only if a 1 dB step from the base lands on the default
                    // exactly.
                    if (at2Default == 0 && en == attModDefault) {
                        m_attenCrossover[chan, 0] = rangeRowIdx + crossoverRowOffset;
                        m_attenCrossover[chan, 1] = rangeRowIdx + secondCrossoverRowOffset;
                    }
                    settingFile[chan, rangeRowIdx, 0] = 0;
                    settingFile[chan, rangeRowIdx, 1] = 0;
                    settingFile[chan, rangeRowIdx, 2] = en;
                    settingFile[chan, rangeRowIdx, 3] = endInt;
                    rangeRowIdx++;
                }

                // Adds five ATT_MOD steps (default to default+4000) for each 5 dB AT2 step up to
                // the AT2 default; with a default of 0 this segment is empty.
                for (int at2 = PRE_AMP_INTEROP_LIMIT; at2 <= at2Default; at2 += PRE_AMP_INTEROP_LIMIT) { // 5000 - 30000, step 5000 MDB
                    for (int en = 0; en < PRE_AMP_INTEROP_LIMIT; en += TX_INTERPOLATION_LIMIT) { // 0 - 4000, step 1000 MDB
                        // Otherwise the crossover is the first row at the AT2 default. With IF
                        // default 15000, base 0, ATT_MOD default 10000 and AT2 default 10000, 25
                        // rows precede this segment, so the crossover is row 30 plus the offset.
                        // If neither case is hit, the entry keeps its previous value.
                        if (at2 == at2Default && en == 0) {
                            m_attenCrossover[chan, 0] = rangeRowIdx + crossoverRowOffset;
                            m_attenCrossover[chan, 1] = rangeRowIdx + secondCrossoverRowOffset;
                        }
                        settingFile[chan, rangeRowIdx, 0] = 0;
                        settingFile[chan, rangeRowIdx, 1] = at2;
                        settingFile[chan, rangeRowIdx, 2] = attModDefault + en;
                        settingFile[chan, rangeRowIdx, 3] = endInt;
                        rangeRowIdx++;
                    }
                }

                // Column 0 steps from 5 to 30 dB (6 x 5 rows) while AT2 stays at its default.
                for (int at2 = PRE_AMP_INTEROP_LIMIT; at2 <= MAXIMUM_TX_AT2; at2 += PRE_AMP_INTEROP_LIMIT) { // 5000 - 30000, step 5000 MDB
                    for (int en = 0; en < PRE_AMP_INTEROP_LIMIT; en += TX_INTERPOLATION_LIMIT) { // 0 - 4000, step 1000 MDB
                        settingFile[chan, rangeRowIdx, 0] = at2;
                        settingFile[chan, rangeRowIdx, 1] = at2Default;
                        settingFile[chan, rangeRowIdx, 2] = attModDefault + en;
                        settingFile[chan, rangeRowIdx, 3] = endInt;
                        rangeRowIdx++;
                    }
                }

                // Column 1 then steps from 5 dB above its default to 30 dB, with column 0 at 30
                // dB; the worked case adds 4 x 5 rows, for 85 states in total.
                for (int at1 = at2Default + PRE_AMP_INTEROP_LIMIT; at1 <= MAXIMUM_TX_AT1; at1 += PRE_AMP_INTEROP_LIMIT) { // 5000 - 30000, step 5000 MDB
                    for (int en = 0; en < PRE_AMP_INTEROP_LIMIT; en += TX_INTERPOLATION_LIMIT) { // 0 - 4000, step 1000 MDB
                        settingFile[chan, rangeRowIdx, 0] = MAXIMUM_TX_AT2;
                        settingFile[chan, rangeRowIdx, 1] = at1;
                        settingFile[chan, rangeRowIdx, 2] = attModDefault + en;
                        settingFile[chan, rangeRowIdx, 3] = txIfAt1Default;
                        rangeRowIdx++;
                    }
                }
                // The row count becomes the channel's state count, and it must stay under
                // CONSTRUCT_SIZE for encoded indices to decode.
                m_sourceAttenStates[port][chan] = rangeRowIdx;
            }
        }
        /// <summary>
        /// Same rows as the attenuator path, minus the final segment and without a crossover; the
        /// worked case above yields 10 + 15 + 10 + 30 = 65 states.
        /// </summary>
        protected void GenerateUcAmpPathSettings(RhIfTarget target, bool isPortA) {
            int port = isPortA ? 0 : 1;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile = isPortA ? ucAmpAPathSetting : ucAmpBPathSetting;
            for (int chan = 0; chan < m_sourceChannels; chan++) {
                int txIfAt1Default = (int)QueryTxIfAttenDefault(target, /*isMilliDb:*/ true);
                int attModDefault = (int)QueryAttModDefault(chan, port, /*isMilliDb:*/ true);
                int at2Default = (int)QueryTxAt2Default(chan, /*isMilliDb:*/ true);
                int startInt = Math.Max(txIfAt1Default - 10000, MINIMUM_TX_AT1);
                int endInt = txIfAt1Default;
                int attModBase = (int)ucAttModBase[chan];
                int endAttMod = Math.Min(attModDefault + 4000, MAXIMUM_ATT_MOD);
                int rangeRowIdx = 0;

                for (int i = startInt; i < endInt; i += TX_INTERPOLATION_LIMIT) { // step 1000 MDB
                    settingFile[chan, rangeRowIdx, 0] = 0;
                    settingFile[chan, rangeRowIdx, 1] = 0;
                    settingFile[chan, rangeRowIdx, 2] = attModBase;
                    settingFile[chan, rangeRowIdx, 3] = i;
                    rangeRowIdx++;
                }

                for (int en = attModBase; en <= endAttMod; en += TX_INTERPOLATION_LIMIT) { // 0 - 40000, step 1000 MDB
                    settingFile[chan, rangeRowIdx, 0] = 0;
                    settingFile[chan, rangeRowIdx, 1] = 0;
                    settingFile[chan, rangeRowIdx, 2] = en;
                    settingFile[chan, rangeRowIdx, 3] = endInt;
                    rangeRowIdx++;
                }

                for (int at2 = PRE_AMP_INTEROP_LIMIT; at2 <= at2Default; at2 += PRE_AMP_INTEROP_LIMIT) { // 5000 - 30000, step 5000 MDB
                    for (int en = 0; en < PRE_AMP_INTEROP_LIMIT; en += TX_INTERPOLATION_LIMIT) { // 0 - 4000, step 1000 MDB
                        settingFile[chan, rangeRowIdx, 0] = 0;
                        settingFile[chan, rangeRowIdx, 1] = at2;
                        settingFile[chan, rangeRowIdx, 2] = attModDefault + en;
                        settingFile[chan, rangeRowIdx, 3] = endInt;
                        rangeRowIdx++;
                    }
                }

                for (int at2 = PRE_AMP_INTEROP_LIMIT; at2 <= MAXIMUM_TX_AT2; at2 += PRE_AMP_INTEROP_LIMIT) { // 5000 - 30000, step 5000 MDB
                    for (int en = 0; en < PRE_AMP_INTEROP_LIMIT; en += TX_INTERPOLATION_LIMIT) { // 0 - 4000, step 1000 MDB
                        settingFile[chan, rangeRowIdx, 0] = at2;
                        settingFile[chan, rangeRowIdx, 1] = at2Default;
                        settingFile[chan, rangeRowIdx, 2] = attModDefault + en;
                        settingFile[chan, rangeRowIdx, 3] = endInt;
                        rangeRowIdx++;
                    }
                }
                m_sourceAmpStates[port][chan] = rangeRowIdx;
            }
        }
        /// <summary>
        /// The UC sideband sign picks the USB or LSB absolute response file per channel. The port's
        /// amp flatness, response and setting files then feed GenerateUcFlatness.
        /// </summary>
        protected void GenerateUcAmpFlatness(bool isPortA, RhIfTarget target) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile sbFile = GetSidebandFile(true);
            int port = isPortA ? 0 : 1;

            for (int chan = 0; chan < m_sourceChannels; chan++) {
                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile, respAbsFile, settingFile;
                if (isPortA) {
                    flatnessFile = ucAmpAPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? ucAmpAPathRespAbsUsb : ucAmpAPathRespAbsLsb;
                    settingFile = ucAmpAPathSetting;
                } else {
                    flatnessFile = ucAmpBPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? ucAmpBPathRespAbsUsb : ucAmpBPathRespAbsLsb;
                    settingFile = ucAmpBPathSetting;
                }
                GenerateUcFlatness(port, chan, m_sourceAmpStates[port][chan], target, flatnessFile, respAbsFile,
                                   settingFile);
            }
        }
        /// <summary>
        /// Attenuator-path counterpart, using the attenuator files and state counts.
        /// </summary>
        protected void GenerateUcAttenFlatness(bool isPortA, RhIfTarget target) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile sbFile = GetSidebandFile(true);
            int port = isPortA ? 0 : 1;
            for (int chan = 0; chan < m_sourceChannels; chan++) {
                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile, respAbsFile, settingFile;
                if (isPortA) {
                    flatnessFile = ucAttenAPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? ucAttenAPathRespAbsUsb : ucAttenAPathRespAbsLsb;
                    settingFile = ucAttenAPathSetting;
                } else {
                    flatnessFile = ucAttenBPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? ucAttenBPathRespAbsUsb : ucAttenBPathRespAbsLsb;
                    settingFile = ucAttenBPathSetting;
                }
                GenerateUcFlatness(port, chan, m_sourceAttenStates[port][chan], target, flatnessFile, respAbsFile,
                                   settingFile);
            }
        }
        /// <summary>
        /// Fills flatnessFile[channel, frequency row, state] with a millidB sum of five terms:
        /// absolute response at the column-0 setting, ATT_MOD response relative to its base, AT2
        /// response, TX IF attenuator response at the state's IF setting, and IF attenuator
        /// response at its default less the IF target's path offset. A row holding 0, 10000, 12000
        /// with base 0 reads absolute column 0, ATT_MOD column 12 and AT2 column 2.
        /// </summary>
        void GenerateUcFlatness(int rfPort, int channel, int stateCount, RhIfTarget target,
                                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile,
                                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile respAbsFile,
                                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile) {
            int txIfAtten1Default = (int)QueryTxIfAttenDefault(target, /*isMilliDb*/ true);
            int attModBase = (int)ucAttModBase[channel];
            double[] flatFreqIndex = QueryFlatnessFrequencyIndex(channel, /*isSource*/ true);
            AlignConstants.HeadChannelFreqDef ucChanFreqDef;
            QueryChannelDefinition((AlignConstants.HeadChannels)channel, AlignConstants.HeadConverterType.UC, out ucChanFreqDef);

            for (int flatIndex = 0; flatIndex < respAbsFile.RowSize; flatIndex++) {
                // Convert flatness freq index to Hz
                double IfFreq = GetIFFreq((AlignConstants.HeadChannels)channel, AlignConstants.HeadConverterType.UC,
                                                 flatFreqIndex[flatIndex], ucChanFreqDef.LoFrequency);
                // Each flatness frequency is converted to IF with the channel's defined LO, then
                // mapped to the nearest IF cable alignment row, rounding halves away from zero.
                int ifCableFreqIndex = (int)Math.Round(QueryFrequencyIndex_IFCableAlign(IfFreq), MidpointRounding.AwayFromZero);

                for (int stateIndex = 0; stateIndex < stateCount; stateIndex++) {
                    // settingTbl
                    int txIF = (int)settingFile[channel, stateIndex, 0];
                    int at2 = (int)settingFile[channel, stateIndex, 1];
                    int attm = (int)settingFile[channel, stateIndex, 2];
                    int txifat = (int)settingFile[channel, stateIndex, 3];
                    int abs = (int)respAbsFile[channel, flatIndex, txIF / PRE_AMP_INTEROP_LIMIT];
                    int attMod = (int)ucAttModRespRel[channel, flatIndex, (attm - attModBase) / TX_INTERPOLATION_LIMIT];
                    int at2From = (int)ucAt2RespRel[channel, flatIndex, at2 / PRE_AMP_INTEROP_LIMIT];
                    int ifAt = (int)txifAttenResp[ifCableFreqIndex, txifat / TX_INTERPOLATION_LIMIT];
                    int ifAtDefault = (int)txifAttenResp[ifCableFreqIndex, txIfAtten1Default / TX_INTERPOLATION_LIMIT]
                                      - (int)ucIfAttenRelPathOffset[ifCableFreqIndex, (int)target];
                    int response = abs + attMod + at2From + ifAt + ifAtDefault;

                    flatnessFile[channel, flatIndex, stateIndex] = response;
                }
            }
            // The generated file takes the response file's temperature, which
            // QueryTempCompFileTemperature later reports.
            flatnessFile.Temperature = respAbsFile.Temperature;
        }
        /// <summary>
        /// Builds 45 DC attenuator rows per channel whatever the defaults: column 0 is the high/low
        /// RX attenuator, 1 is ATT_RX and 2 is ATT_DEMOD. Rows 0-4 hold ATT_RX 5 dB below the RX
        /// AT2 default and rows 5-9 hold it at the default, each with ATT_DEMOD from default to
        /// default+4000. Then column 0 steps from 5 to 30 dB (30 rows), and 5 rows follow with
        /// column 0 at 30 dB and ATT_RX 5 dB above the default.
        /// </summary>
        private void GenerateDcAttenPathSettings(bool isPortA) {
            int port = isPortA ? 0 : 1;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile = isPortA ? dcAttenAPathSetting : dcAttenBPathSetting;
            for (int chan = 0; chan < m_receiverChannels; chan++) {
                int pm = (int)QueryRxAt2Default(chan, /*isMilliDb:*/ true);
                int attDemodDefault = (int)QueryAttDemodDefault(chan, port, /*isMilliDb:*/ true);
                int startInt = pm - PRE_AMP_INTEROP_LIMIT;
                int endInt = pm;
                int startAttDemod = attDemodDefault;
                int endAttDemod = attDemodDefault + 4000;
                int rangeRowIdx = 0;

                for (int i = startInt; i <= endInt; i += PRE_AMP_INTEROP_LIMIT) { // between pm - 5000 and pm, step 5000 mdB
                    for (int j = startAttDemod; j <= endAttDemod; j += TX_INTERPOLATION_LIMIT) { // between attDemod and attDemod + 4000, step 1000 mdB
                        settingFile[chan, rangeRowIdx, 0] = 0; // amp
                        settingFile[chan, rangeRowIdx, 1] = i; // atten
                        settingFile[chan, rangeRowIdx, 2] = j; // att_demod
                        rangeRowIdx++;
                    }
                }

                for (int i = PRE_AMP_INTEROP_LIMIT; i <= MAXIMUM_TX_AT1; i += PRE_AMP_INTEROP_LIMIT) { // between 5000 and maximum, step 5000 mdB
                    for (int j = startAttDemod; j <= endAttDemod; j += TX_INTERPOLATION_LIMIT) { // between attDemod and attDemod + 4000, step 1000 mdB
                        settingFile[chan, rangeRowIdx, 0] = i;
                        settingFile[chan, rangeRowIdx, 1] = pm;
                        settingFile[chan, rangeRowIdx, 2] = j;
                        rangeRowIdx++;
                    }
                }

                for (int i = startAttDemod; i <= endAttDemod; i += TX_INTERPOLATION_LIMIT) { // between attDemod and attDemod + 4000, step 1000 mdB
                    settingFile[chan, rangeRowIdx, 0] = MAXIMUM_TX_AT1;
                    settingFile[chan, rangeRowIdx, 1] = pm + PRE_AMP_INTEROP_LIMIT;
                    settingFile[chan, rangeRowIdx, 2] = i;
                    rangeRowIdx++;
                }
                m_receiverAttenStates[port][chan] = rangeRowIdx;
            }
        }
        /// <summary>
        /// DC amp rows have two columns, ATT_RX and ATT_DEMOD. First ATT_DEMOD runs from 0 to
        /// default+4000 with ATT_RX 0; then ATT_RX steps from 5 dB to 5 dB above the AT2 default,
        /// each step with five ATT_DEMOD values. E.g. ATT_DEMOD default 6000 and AT2 default 10000
        /// give 11 + 15 = 26 states.
        /// </summary>
        private void GenerateDcAmpPathSettings(bool isPortA) {

            int port = isPortA ? 0 : 1;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile = isPortA ? dcAmpAPathSetting : dcAmpBPathSetting;

            for (int chan = 0; chan < m_receiverChannels; chan++) {
                int pm = (int)QueryRxAt2Default(chan, /*isMilliDb:*/ true);
                int attDemodDefault = (int)QueryAttDemodDefault(chan, port, /*isMilliDb:*/ true);
                int endInt = pm + PRE_AMP_INTEROP_LIMIT;
                int startAttDemod = 0;
                int endAttDemod = attDemodDefault + 4000;
                int rangeRowIdx = 0;

                for (int i = startAttDemod; i <= endAttDemod; i += TX_INTERPOLATION_LIMIT) { // between 0 and attDemod + 4000, step 1000 mdB
                    settingFile[chan, rangeRowIdx, 0] = 0;   // amp
                    settingFile[chan, rangeRowIdx, 1] = i;   // att_demod
                    rangeRowIdx++;
                }

                for (int i = PRE_AMP_INTEROP_LIMIT; i <= endInt; i += PRE_AMP_INTEROP_LIMIT) { // between 5000 and pm + 5000, step 5000 mdB
                    for (int j = attDemodDefault; j <= endAttDemod; j += TX_INTERPOLATION_LIMIT) { // between attDemod and attDemod + 4000, step 1000 mdB
                        settingFile[chan, rangeRowIdx, 0] = i;
                        settingFile[chan, rangeRowIdx, 1] = j;
                        rangeRowIdx++;
                    }
                }

                m_receiverAmpStates[port][chan] = rangeRowIdx;
            }
        }
        /// <summary>
        /// Each entry sums the absolute response at the ATT_RX column (setting / 5000), the
        /// relative ATT_DEMOD response (setting / 1000), and the IF port offset for the RX IF port.
        /// When the adjusted RX IF default applies, 10000 mdB is added; frequency rows follow the
        /// ATT_DEMOD response file's row count.
        /// </summary>
        protected void GenerateDcAmpFlatness(bool isPortA) {

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile sbFile = GetSidebandFile(false);

            int[] stateCountArray = m_receiverAmpStates[isPortA ? 0 : 1];
            int adjustRxIfAttDefault = UseAdjustedRxIfAttDefault ? 10000 : 0;
            for (int chan = 0; chan < m_receiverChannels; chan++) {
                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile, respAbsFile, settingFile;
                if (isPortA) {
                    flatnessFile = dcAmpAPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? dcAmpAPathRespAbsUsb : dcAmpAPathRespAbsLsb;
                    settingFile = dcAmpAPathSetting;
                } else {
                    flatnessFile = dcAmpBPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? dcAmpBPathRespAbsUsb : dcAmpBPathRespAbsLsb;
                    settingFile = dcAmpBPathSetting;
                }
                flatnessFile.Temperature = respAbsFile.Temperature;
                // The port offset column follows the RX IF port layout.
                int portOffset = (int)dcIfPortOffset[chan, GetDcPortIndex(false)];
                for (int flatIndex = 0; flatIndex < dcAttDemodRespRel.RowSize; flatIndex++) {
                    for (int stateIndex = 0; stateIndex < stateCountArray[chan]; stateIndex++) {
                        int atten = (int)settingFile[chan, stateIndex, 0];
                        int demod = (int)settingFile[chan, stateIndex, 1];
                        int absolute = (int)respAbsFile[chan, flatIndex, atten / PRE_AMP_INTEROP_LIMIT];
                        int att_demod = (int)dcAttDemodRespRel[chan, flatIndex, demod / TX_INTERPOLATION_LIMIT];

                        flatnessFile[chan, flatIndex, stateIndex] = absolute + att_demod + portOffset +
                                                                      adjustRxIfAttDefault;
                    }
                }
            }
        }
        /// <summary>
        /// Same sum for the attenuator path, but the absolute column combines both attenuators,
        /// shifted by the AT2 default less 5 dB. With an AT2 default of 10000 the shift is 5000, so
        /// 0 + 5000 maps to column 0, 0 + 10000 to column 1, and 30000 + 15000 to column 8.
        /// </summary>
        protected void GenerateDcAttenFlatness(bool isPortA) {

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile sbFile = GetSidebandFile(false);

            int[] stateCountArray = m_receiverAttenStates[isPortA ? 0 : 1];
            int adjustRxIfAttDefault = UseAdjustedRxIfAttDefault ? 10000 : 0;
            for (int chan = 0; chan < m_receiverChannels; chan++) {
                Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile, respAbsFile, settingFile;
                if (isPortA) {
                    flatnessFile = dcAttenAPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? dcAttenAPathRespAbsUsb : dcAttenAPathRespAbsLsb;
                    settingFile = dcAttenAPathSetting;
                } else {
                    flatnessFile = dcAttenBPathFlatness;
                    respAbsFile = sbFile[chan] > 0 ? dcAttenBPathRespAbsUsb : dcAttenBPathRespAbsLsb;
                    settingFile = dcAttenBPathSetting;
                }
                flatnessFile.Temperature = respAbsFile.Temperature;
                int attenOffset = (int)QueryRxAt2Default(chan, true) - PRE_AMP_INTEROP_LIMIT;
                int portOffset = (int)dcIfPortOffset[chan, GetDcPortIndex(false)];
                for (int flatIndex = 0; flatIndex < dcAttDemodRespRel.RowSize; flatIndex++) {
                    for (int stateIndex = 0; stateIndex < stateCountArray[chan]; stateIndex++) {
                        int atten = (int)settingFile[chan, stateIndex, 0];
                        int amp = (int)settingFile[chan, stateIndex, 1];
                        int demod = (int)settingFile[chan, stateIndex, 2];
                        int absolute = (int)respAbsFile[chan, flatIndex, (atten + amp - attenOffset) / PRE_AMP_INTEROP_LIMIT];
                        int att_demod = (int)dcAttDemodRespRel[chan, flatIndex, demod / TX_INTERPOLATION_LIMIT];

                        flatnessFile[chan, flatIndex, stateIndex] = absolute + att_demod + portOffset +
                                                                      adjustRxIfAttDefault;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first row whose columns match every non-null value in order (value j against
        /// column j), with null skipping a column; returns -1 when no row matches.
        /// </summary>
        private int FindAttenTableIndex(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile table, int channel, params int?[] defaultValues) {
            for (int i = 0; i < table.RowSize; i++) {
                bool found = true;
                for (int j = 0; j < defaultValues.Length; j++) {
                    if (defaultValues[j].HasValue) {
                        found &= (defaultValues[j].Value == Convert.ToInt32(table[channel, i, j]));
                    }
                }
                if (found) { return i; }
            }
            return -1;
        }
        /// <summary>
        /// Rounds to the nearest multiple, halves away from zero: 12500 at 1000 gives 13000, and
        /// -12500 gives -13000.
        /// </summary>
        private double RoundTo(double value, int resolution) {
            return (int)Math.Round(value / resolution, MidpointRounding.AwayFromZero) * resolution;
        }
        /// <summary>
        /// With a combined TX/RX LO port both converters follow the UC sideband file; a positive
        /// value marks USB throughout.
        /// </summary>
        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile GetSidebandFile(bool isUc) {
            if (m_headConfig.txLoPortConfig == RhLoPortConfig.TxRxCombined) {
                isUc = true;
            }
            return (isUc) ? ucSidebandSelection : dcSidebandSelection;
        }
        /// <summary>
        /// Only picks the converter from the config type; the overload below returns 0 for every
        /// input.
        /// </summary>
        public double QueryCableLoss(RhCompensatorConfig config, IRhCompensatorResult result) {
            AlignConstants.HeadConverterType sourceConverter =
                (config is RhUcCompensatorConfig)
                ? AlignConstants.HeadConverterType.UC
                : AlignConstants.HeadConverterType.DC;
            return QueryCableLoss(sourceConverter, result.IFFreqIndex);
        }

        public double QueryCableLoss(AlignConstants.HeadConverterType convertType, double freqIndex) {
            return 0;
        }

        #region RH Head Specific

        /// <summary>
        /// Settings must already be of the expected type (see VerifyHwConfig), or ArgumentException
        /// is thrown. Port A means headPort 0; it is stored on the settings before dispatch because
        /// both searches read it. Both branches return false.
        /// </summary>
        public bool QueryAttenState(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex, double tempChange, double desiredResponse, out double actualResponse) {
            var hwSettings = result.HwSettings as RhHwSettings_M1740A;
            if (hwSettings == null) {
                throw new ArgumentException("Expected type of RhHwSettings_M1740A", "HwSettings");
            }

            hwSettings.IsPortA.val = (config.headPort == 0);

            bool success;
            if (config is RhUcCompensatorConfig) {
                RhUcCompensatorResult ucResult = (RhUcCompensatorResult)result;
                success = QueryUCAttenState(ucResult.LowPowerMode, config.headPort, ucResult.Channel, freqIndex, tempChange,
                                            ucResult, desiredResponse, out actualResponse);
            } else {
                RhDcCompensatorResult dcResult = (RhDcCompensatorResult)result;
                success = QueryDCAttenState(config.headPort, (AlignConstants.HeadChannels)dcResult.Channel, freqIndex,
                                            tempChange, dcResult, desiredResponse, out actualResponse);
            }
            return success;
        }

        /// <summary>
        /// Searches the attenuator path first for the state nearest the desired response less IF
        /// cable loss, shifting each state's target by its temperature slope times tempChange.
        /// Strict &lt; keeps the earliest of equal deltas. If the best state lies below the
        /// crossover row, a full amp-path search runs and its winner is used as is; the chosen
        /// state is then encoded and turned into register values.
        /// </summary>
        private bool QueryUCAttenState(bool lowPowerMode, int rfPort, int rhChannel, double freqIndex, double tempChange,
                                       RhUcCompensatorResult ucResult, double desiredResponse, out double actualResponse) {
            double ifCableLoss = ucResult.IfCableLoss;
            // The search compares against table values, so the cable loss is removed first and
            // added back into actualResponse.
            desiredResponse -= ifCableLoss;
            var hwSettings = ucResult.HwSettings as RhHwSettings_M1740A;
            int freqIndexInt = Convert.ToInt32(Math.Round(freqIndex));
            bool isPortA = hwSettings.IsPortA.val;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ampFlatness, attFlatness;
            if (isPortA) {
                ampFlatness = ucAmpAPathFlatness;
                attFlatness = ucAttenAPathFlatness;
            } else {
                ampFlatness = ucAmpBPathFlatness;
                attFlatness = ucAttenBPathFlatness;
            }

            double minDelta = double.MaxValue;
            double minResp = double.NaN;
            int minIndex = 0;
            double minTempGain = 0;
            double tempChangeComp;

            // if a response could not be obtained with the amp path then use the attenuator path
            int stateCount = m_sourceAttenStates[rfPort][rhChannel];
            for (int attenIndex = 0; attenIndex < stateCount; attenIndex++) {
                int encodedAttenIndex = encodeAttenState(attenIndex, isPortA, /*isAmpPath:*/ false);
                double response = QueryAttenFlatnessResponse(freqIndex, encodedAttenIndex, AlignConstants.HeadConverterType.UC,
                                                             AlignConstants.HeadUcAttType.NULL, (AlignConstants.HeadChannels)rhChannel, ucResult.LOFreq);
                tempChangeComp = 0;
                // The slope lookup is skipped when tempChange is zero.
                if (tempChange != 0) {
                    tempChangeComp = QueryTempCompSlope(freqIndex, encodedAttenIndex, AlignConstants.HeadConverterType.UC,
                                                        (AlignConstants.HeadChannels)rhChannel) * tempChange;
                }
                double delta = Math.Abs(response - (desiredResponse + tempChangeComp));
                if (delta < minDelta) {
                    minDelta = delta;
                    minResp = response;
                    minIndex = attenIndex;
                    minTempGain = tempChangeComp;
                }
            }

            // With a crossover of 30, a best attenuator row of 12 selects the amp path, while row
            // 30 or above stays on the attenuator path.
            bool ampPath = ((minIndex < m_attenCrossover[rhChannel, rfPort]));
            if (ampPath) {
                minDelta = double.MaxValue;
                minResp = double.NaN;
                minIndex = 0;
                minTempGain = 0;

                // if a response could not be obtained with the attenuator path then use the amp path
                stateCount = m_sourceAmpStates[rfPort][rhChannel];
                for (int ampIndex = 0; ampIndex < stateCount; ampIndex++) {
                    int encodedAmpIndex = encodeAttenState(ampIndex, isPortA, /*isAmpPath:*/ true);
                    double response = QueryAttenFlatnessResponse(freqIndex, encodedAmpIndex, AlignConstants.HeadConverterType.UC,
                                                                 AlignConstants.HeadUcAttType.NULL, (AlignConstants.HeadChannels)rhChannel, ucResult.LOFreq);
                    tempChangeComp = 0;
                    if (tempChange != 0) {
                        tempChangeComp = QueryTempCompSlope(freqIndex, encodedAmpIndex, AlignConstants.HeadConverterType.UC,
                                                            (AlignConstants.HeadChannels)rhChannel) * tempChange;
                    }
                    double delta = Math.Abs(response - (desiredResponse + tempChangeComp));
                    if (delta < minDelta) {
                        minDelta = delta;
                        minResp = response;
                        minIndex = ampIndex;
                        minTempGain = tempChangeComp;
                    }
                }
            }
            // With desired 5 and cable loss 1 (target 4), a best response of 4.2 and no
            // temperature change give actualResponse 5.2, RhTableGain -4.2 and RhGain -5.2.
            actualResponse = minResp - minTempGain + ifCableLoss;
            ucResult.Atten_Index = encodeAttenState(minIndex, isPortA, ampPath);
            ucResult.RhTableGain = -minResp;
            ucResult.RhTempCompGain = minTempGain;
            ucResult.RhGain = -actualResponse;

            return QueryUCAttenState(rhChannel, freqIndex,
                                     ucResult.Atten_Index, hwSettings);
        }

        /// <summary>
        /// Decodes port and path, reads the four millidB columns of that setting row as dB, and
        /// writes them with the derived DAC codes and calibration adjustments. E.g. encoded 1037 is
        /// port A, attenuator path, row 37; the method returns false.
        /// </summary>
        public bool QueryUCAttenState(int rhChannel, double freqIndex, int encodedAttenIndex, RhHwSettings hwSettings) {
            RhHwSettings_M1740A hmConfig = hwSettings as RhHwSettings_M1740A;
            if (hmConfig == null) {
                throw new ArgumentException("Expected type of RhHwSettings_M1740A", "hwSettings");
            }

            int rfPort;
            bool isAttenPath;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile;
            int[] stateCount;
            int index = decodeAttenState(encodedAttenIndex, false, out rfPort, out isAttenPath, out settingFile, out stateCount);
            int attenIndex = stateCount[rhChannel];

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile attenTableFile;
            if (!isAttenPath) {
                attenTableFile = (rfPort == 0) ? ucAmpAPathSetting : ucAmpBPathSetting;
            } else {
                attenTableFile = (rfPort == 0) ? ucAttenAPathSetting : ucAttenBPathSetting;
            }

            double at6 = GetPowerDb(attenTableFile, rhChannel, index, 0);
            double atten = GetPowerDb(attenTableFile, rhChannel, index, 1);
            double attenMod = GetPowerDb(attenTableFile, rhChannel, index, 2);
            double ifAtten = GetPowerDb(attenTableFile, rhChannel, index, 3);

            // Column 0 goes to the high field for the amp path and to the low field for the
            // attenuator path.
            if (!isAttenPath) {
                hmConfig.ATT_TX_High_dB.val = at6;
            } else {
                hmConfig.ATT_TX_Low_dB.val = at6;
            }

            hmConfig.ATT_TX_dB.val = atten;
            hmConfig.ATT_MOD_dB.val = attenMod;
            // The DAC code comes from this channel's ATT_MOD sensitivity table.
            hmConfig.ATT_MOD_DAC.val = (ushort)QueryUCDacSetting_AttMod(attenMod, rhChannel);
            hmConfig.IF_TX_ATTEN_dB.val = ifAtten;
            hmConfig.MOD_CW_DAC.val = (byte)QueryModMixerCmDac(rhChannel);
            hmConfig.TX_VVA_Temp_Comp.val = QueryUcVvaTempComp(rhChannel);
            hmConfig.TX_Phase_I.val = (byte)QueryIRMPhaseAdj(AlignConstants.HeadConverterType.UC,
                                                (AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureSignalType.I);
            hmConfig.TX_Phase_Q.val = (byte)QueryIRMPhaseAdj(AlignConstants.HeadConverterType.UC,
                                                (AlignConstants.HeadChannels)rhChannel, AlignConstants.QuadratureSignalType.Q);
            return false;
        }

        /// <summary>
        /// Searches attenuator states first. If the best is among the first five rows (ATT_RX 5 dB
        /// below its default), the amp path is searched too and wins when its best delta is under 2
        /// dB or below the attenuator delta. Temperature compensation is applied once, to the
        /// chosen state after the search, and the method returns false.
        /// </summary>
        private bool QueryDCAttenState(int rfPort, AlignConstants.HeadChannels channel, double freqIndex,
                                       double tempChange, RhDcCompensatorResult dcResult, double desiredResponse,
                                       out double actualResponse) {
            var hwSettings = dcResult.HwSettings as RhHwSettings_M1740A;
            int freqIndexInt = Convert.ToInt32(Math.Round(freqIndex));
            double ifCableLoss = dcResult.IfCableLoss;
            desiredResponse -= ifCableLoss;
            bool isPortA = hwSettings.IsPortA.val;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile ampFlatness, attFlatness;

            if (isPortA) {
                ampFlatness = dcAmpAPathFlatness;
                attFlatness = dcAttenAPathFlatness;
            } else {
                ampFlatness = dcAmpBPathFlatness;
                attFlatness = dcAttenBPathFlatness;
            }

            double minDelta = double.MaxValue;
            double minResp = double.NaN;
            int minIndex = 0;
            int intChan = (int)channel;
            int stateCount = m_receiverAttenStates[rfPort][intChan];

            //Find minimum attenuator response delta 
            for (int i = 0; i < stateCount; i++) {
                int atState = encodeAttenState(i, isPortA, /*isAmpPath:*/ false);
                double attenResponse = QueryDcFlatnessResponse(freqIndex, atState, channel, dcResult.LOFreq);

                // Calculate Flatness delta
                double delta = Math.Abs(attenResponse - desiredResponse);

                if (delta < minDelta) {
                    minDelta = delta;
                    minResp = attenResponse;
                    minIndex = i;
                }
            }

            // if a response could not be obtained with the amp path then
            // use the attenuator path
            bool ampPath = false;
            if (minIndex <= 4) {

                double minDeltaAmp = double.MaxValue;
                double minRespAmp = double.NaN;
                int minIndexAmp = 0;

                // if a response could not be obtained with the attenuator path then
                // use the amp path
                stateCount = m_receiverAmpStates[rfPort][intChan];
                for (int i = 0; i < stateCount; i++) {
                    int atState = encodeAttenState(i, isPortA, /*isAmpPath:*/ true);
                    double ampResponse = QueryDcFlatnessResponse(freqIndex, atState, channel, dcResult.LOFreq);

                    // Calculate Flatness delta
                    double deltaAmp = Math.Abs(ampResponse - desiredResponse);

                    if (deltaAmp < minDeltaAmp) {
                        minDeltaAmp = deltaAmp;
                        minRespAmp = ampResponse;
                        minIndexAmp = i;
                    }
                }

                // Under 2 dB the amp path is preferred even when the attenuator fit is closer:
                // attenuator delta 0.8 at row 3 and amp delta 1.5 choose the amp path.
                if (minDeltaAmp < 2 || minDeltaAmp < minDelta) {
                    ampPath = true;
                    minDelta = minDeltaAmp;
                    minResp = minRespAmp;
                    minIndex = minIndexAmp;
                }
            }

            var encodedIndex = encodeAttenState(minIndex, isPortA, ampPath);

            double tempChangeComp = 0;
            if (tempChange != 0) {
                tempChangeComp = QueryTempCompSlope(freqIndex, encodedIndex, AlignConstants.HeadConverterType.DC,
                                                    channel) * tempChange;
            }
            // Same bookkeeping as the UC search: table gain is the negated raw response, and
            // RhGain is the negated compensated response.
            actualResponse = minResp - tempChangeComp + ifCableLoss;
            dcResult.Atten_Index = encodedIndex;
            dcResult.RhTableGain = -minResp;
            dcResult.RhTempCompGain = tempChangeComp;
            dcResult.RhGain = -actualResponse;
            return false;
        }

        /// <summary>
        /// Writes the decoded DC row to the RX fields. Amp rows give ATT_RX and ATT_DEMOD and leave
        /// 0 in the low field; attenuator rows also put column 0 into the high field. The RX IF
        /// attenuator always takes its default, not a table value.
        /// </summary>
        public void QueryDCAttenState(bool highPowerMode, int encodedAttenIndex, AlignConstants.HeadChannels channel, RhHwSettings hwSettings, double freqIndex) {
            RhHwSettings_M1740A hmConfig = hwSettings as RhHwSettings_M1740A;
            if (hmConfig == null) {
                throw new ArgumentException("Expected type of RhHwSettings_M1740A", "hwSettings");
            }

            bool isAttenPath;
            int rfPort;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile settingFile;
            int[] stateCount;
            int index = decodeAttenState(encodedAttenIndex, true, out rfPort, out isAttenPath, out settingFile, out stateCount);
            int intChan = (int)channel;
            int attenIndex = stateCount[intChan];

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile attenTableFile;

            if (!isAttenPath) {
                attenTableFile = (rfPort == 0) ? dcAmpAPathSetting : dcAmpBPathSetting;
            } else {
                attenTableFile = (rfPort == 0) ? dcAttenAPathSetting : dcAttenBPathSetting;
            }

            double rxAt2 = 0;
            double atten, attenMod;

            if (!isAttenPath) {
                atten = GetPowerDb(attenTableFile, intChan, index, 0);
                attenMod = GetPowerDb(attenTableFile, intChan, index, 1);
            } else {
                rxAt2 = GetPowerDb(attenTableFile, intChan, index, 0);
                atten = GetPowerDb(attenTableFile, intChan, index, 1);
                attenMod = GetPowerDb(attenTableFile, intChan, index, 2);
            }
            // The RX IF default depends on the RX IF port layout and includes the 10 dB adjustment
            // when it applies.
            double targetIfAtt1 = QueryRxIfAtt1Default(intChan);

            if (!isAttenPath) {
                hmConfig.ATT_RX_Low_dB.val = rxAt2;
            } else {
                hmConfig.ATT_RX_High_dB.val = rxAt2;
            }

            hmConfig.ATT_RX_dB.val = atten;
            hmConfig.ATT_DEMOD_dB.val = attenMod;
            hmConfig.ATT_DEMOD_DAC.val = (ushort)QueryDCDacSetting_AttDemod(attenMod, intChan);
            hmConfig.IF_RX_ATTEN_dB.val = targetIfAtt1;
            hmConfig.RX_Phase_I.val = (byte)QueryIRMPhaseAdj(AlignConstants.HeadConverterType.DC, channel, AlignConstants.QuadratureSignalType.I);
            hmConfig.RX_Phase_Q.val = (byte)QueryIRMPhaseAdj(AlignConstants.HeadConverterType.DC, channel, AlignConstants.QuadratureSignalType.Q);
            hmConfig.RX_Fine_Gain_I.val = (byte)QueryIRMGainAdj(channel, AlignConstants.QuadratureSignalType.I);
            hmConfig.RX_Fine_Gain_Q.val = (byte)QueryIRMGainAdj(channel, AlignConstants.QuadratureSignalType.Q);
        }

        /// <summary>
        /// The filter code comes from column 4 of the channel definition, and the mixer
        /// sense-invert flag records spectrum reversal for SetLoAtten to read.
        /// </summary>
        public void QueryFilters(RhCompensatorConfig config, IRhCompensatorResult result) {
            if (config is RhUcCompensatorConfig) {
                QueryUCFilters((AlignConstants.HeadChannels)result.Channel, result.IFFreq, result.SpectrumReversal, result.HwSettings);
            } else {
                QueryDCFilters((AlignConstants.HeadChannels)result.Channel, result.IFFreq, result.SpectrumReversal, result.HwSettings);
            }
        }

        private void QueryUCFilters(AlignConstants.HeadChannels channel, double ifFreq, bool spectrumReversal, RhHwSettings hwSettings) {

            RhHwSettings_M1740A hambgMxRMemsConfig = (RhHwSettings_M1740A)hwSettings;
            hambgMxRMemsConfig.TX_Filter.val = (RhHwSettings_M1740A.Filter)(int)ucChannelDefinition[(int)channel, CH_DEF_COL_FILTER];
            hambgMxRMemsConfig.MOD_MIX_SENSE_INVERT.val = (spectrumReversal);
        }

        private void QueryDCFilters(AlignConstants.HeadChannels channel, double ifFreq, bool spectrumReversal, RhHwSettings hwSettings) {

            RhHwSettings_M1740A hambgMxRMemsConfig = (RhHwSettings_M1740A)hwSettings;
            hambgMxRMemsConfig.RX_Filter.val = (RhHwSettings_M1740A.Filter)(int)dcChannelDefinition[(int)channel, CH_DEF_COL_FILTER];
            hambgMxRMemsConfig.DEMOD_MIX_SENSE_INVERT.val = (spectrumReversal);
        }

        /// <summary>
        /// Same 2.5-4.5 GHz IF band that GetScaledLoFreq uses to choose divide-by-2.
        /// </summary>
        public double MinIfFrequency { get { return 2.5e9; } }
        public double MaxIfFrequency { get { return 4.5e9; } }
        public double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency) {
            bool spectrumReversal;
            return GetIFFreq(channel, converterType, rfFrequency, loFrequency, out spectrumReversal);
        }
        /// <summary>
        /// The LO multiplier is 2 when the channel's defined LO needs divide-by-2, otherwise 4. USB
        /// gives RF - k*LO and LSB gives k*LO - RF, with spectrum reversal marking LSB; e.g. k 4,
        /// LO 3e9 and RF 15e9 on USB give IF 3e9.
        /// </summary>
        public double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency, out bool spectrumReversal) {
            bool isSourceConverter = converterType == AlignConstants.HeadConverterType.UC;
            bool isUsb = QueryUpperSideBand((int)channel, isSourceConverter);
            bool isLoDiv2 = QueryLoDivideByTwo((int)channel, isSourceConverter);
            int divisor = isLoDiv2 ? 2 : 4;
            spectrumReversal = !isUsb;
            return (isUsb) ? (rfFrequency - (loFrequency * divisor)) : ((loFrequency * divisor) - rfFrequency);
        }
        /// <summary>
        /// Inverse of GetIFFreq, except that divide-by-2 is decided from the passed LO rather than
        /// the channel's defined LO; e.g. LO 3e9 without divide-by-2, USB, IF 3e9 gives RF 15e9.
        /// </summary>
        public double GetRFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double ifFrequency, double loFrequency) {
            bool isSourceConverter = converterType == AlignConstants.HeadConverterType.UC;
            var sidebandFile = GetSidebandFile(isSourceConverter);
            bool isUsb = sidebandFile[(int)channel] > 0;
            bool isLoDiv2;
            GetScaledLoFreq(isSourceConverter, isUsb, (int)channel, loFrequency, out isLoDiv2);
            int divisor = isLoDiv2 ? 2 : 4;
            return (isUsb) ? loFrequency * divisor + ifFrequency : loFrequency * divisor - ifFrequency;
        }
        #endregion

        #region Flatness
        /// <summary>
        /// Complex flatness per converter, path and port, rebuilt by GenerateFlatnessTable and null
        /// before it first runs; getFlatnessTable finds them from the matching millidB file.
        /// </summary>
        private ComplexFlatnessTable m_ucAttenAPathFlatness_Cal;
        private ComplexFlatnessTable m_ucAttenBPathFlatness_Cal;
        private ComplexFlatnessTable m_ucAmpAPathFlatness_Cal;
        private ComplexFlatnessTable m_ucAmpBPathFlatness_Cal;
        private ComplexFlatnessTable m_dcAttenAPathFlatness_Cal;
        private ComplexFlatnessTable m_dcAttenBPathFlatness_Cal;
        private ComplexFlatnessTable m_dcAmpAPathFlatness_Cal;
        private ComplexFlatnessTable m_dcAmpBPathFlatness_Cal;

        /// <summary>
        /// Matches by reference; any file other than the first seven, including null, returns the
        /// DC port B attenuator table.
        /// </summary>
        private ComplexFlatnessTable getFlatnessTable(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile) {
            if (flatnessFile == ucAmpAPathFlatness) {
                return m_ucAmpAPathFlatness_Cal;
            } else if (flatnessFile == ucAttenAPathFlatness) {
                return m_ucAttenAPathFlatness_Cal;
            } else if (flatnessFile == ucAmpBPathFlatness) {
                return m_ucAmpBPathFlatness_Cal;
            } else if (flatnessFile == ucAttenBPathFlatness) {
                return m_ucAttenBPathFlatness_Cal;
            } else if (flatnessFile == dcAmpAPathFlatness) {
                return m_dcAmpAPathFlatness_Cal;
            } else if (flatnessFile == dcAttenAPathFlatness) {
                return m_dcAttenAPathFlatness_Cal;
            } else if (flatnessFile == dcAmpBPathFlatness) {
                return m_dcAmpBPathFlatness_Cal;
            } else {
                return m_dcAttenBPathFlatness_Cal;
            }
        }
        /// <summary>
        /// Indexed [channel, state, frequency]; the base GetLength ignores the channel.
        /// </summary>
        protected class ComplexFlatnessTable {
            protected Complex[,,] table;

            public ComplexFlatnessTable() { }
            public ComplexFlatnessTable(int xSize, int ySize, int zSize) {
                table = new Complex[xSize, ySize, zSize];
            }

            public virtual int GetLength(int channel, int index) {
                return table.GetLength(index);
            }

            public virtual Complex this[int xIndex, int yIndex, int zIndex] {
                get { return table[xIndex, yIndex, zIndex]; }
                set { table[xIndex, yIndex, zIndex] = value; }
            }
        }
        /// <summary>
        /// Allocates the state dimension for the largest channel count but reports each channel's
        /// own count for dimension 1; counts {85, 80} give width 85 while channel 1 reports 80. The
        /// counts array is held by reference, not copied.
        /// </summary>
        protected class DcComplexFlatnessTable : ComplexFlatnessTable {
            int[] m_ySize;

            public DcComplexFlatnessTable(int xSize, int[] ySize, int zSize) {
                m_ySize = ySize;
                int max = 0;
                for (int i = 0; i < m_ySize.Length; i++) {
                    if (m_ySize[i] > max) {
                        max = m_ySize[i];
                    }
                }
                table = new Complex[xSize, max, zSize];
            }
            public override int GetLength(int channel, int index) {
                if (index == 1) {
                    return m_ySize[channel];
                } else {
                    return base.GetLength(channel, index);
                }
            }
        }
        /// <summary>
        /// Adds 2000 for port B and 1000 for the attenuator path: state 12 on the port B attenuator
        /// path becomes 3012.
        /// </summary>
        private int encodeAttenState(int attenState, bool isPortA, bool isAmpPath) {
            int retVal = attenState;
            if (!isPortA) {
                retVal += CONSTRUCT_SIZE * 2;
            }
            if (!isAmpPath) {
                retVal += CONSTRUCT_SIZE;
            }
            return retVal;
        }

        /// <summary>
        /// Decodes for the UC converter.
        /// </summary>
        private int decodeAttenState(int encodedState) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file;
            int[] states;
            return decodeAttenState(encodedState, false, out file, out states);
        }

        private int decodeAttenState(int encodedState, bool isDc, out Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, out int[] states) {
            int rfPort;
            bool isAttenPath;
            return decodeAttenState(encodedState, isDc, out rfPort, out isAttenPath, out file, out states);
        }
        /// <summary>
        /// Inverse of encodeAttenState: the block picks port, path, millidB flatness file and state
        /// counts for the converter, and the remainder is the row; e.g. 2045 is port B, amp path,
        /// row 45.
        /// </summary>
        private int decodeAttenState(int encodedState, bool isDc, out int rfPort, out bool isAttenPath, out Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, out int[] states) {
            if (encodedState >= CONSTRUCT_SIZE * 3) { // Port B ATT
                rfPort = 1;
                file = isDc ? dcAttenBPathFlatness : ucAttenBPathFlatness;
                states = isDc ? m_receiverAttenStates[rfPort] : m_sourceAttenStates[rfPort];
                isAttenPath = true;
            } else if (encodedState >= CONSTRUCT_SIZE * 2) { // Port B AMP
                rfPort = 1;
                file = isDc ? dcAmpBPathFlatness : ucAmpBPathFlatness;
                states = isDc ? m_receiverAmpStates[rfPort] : m_sourceAmpStates[rfPort];
                isAttenPath = false;
            } else if (encodedState >= CONSTRUCT_SIZE) { // Port A ATT
                rfPort = 0;
                file = isDc ? dcAttenAPathFlatness : ucAttenAPathFlatness;
                states = isDc ? m_receiverAttenStates[rfPort] : m_sourceAttenStates[rfPort];
                isAttenPath = true;
            } else { // Port A AMP
                rfPort = 0;
                file = isDc ? dcAmpAPathFlatness : ucAmpAPathFlatness;
                states = isDc ? m_receiverAmpStates[rfPort] : m_sourceAmpStates[rfPort];
                isAttenPath = false;
            }
            return encodedState % (CONSTRUCT_SIZE);
        }
        /// <summary>
        /// Fractional row in the IF cable alignment frequency file, searching column 0.
        /// </summary>
        public double QueryFrequencyIndex_IFCableAlign(double frequencyInHz) {
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, ifCableAlignmentIndex, /*winnerCh = all channels*/-1, /*winnerRow = all rows*/ -1, /* winnerCol */ 0);
        }
        public double QueryFrequencyIndex_UCDCFlatness(RhCompensatorConfig config, IRhCompensatorResult result) {
            AlignConstants.HeadConverterType convertType = (config is RhUcCompensatorConfig) ? AlignConstants.HeadConverterType.UC : AlignConstants.HeadConverterType.DC;
            return QueryFrequencyIndex_UCDCFlatness(
                config.Frequency, convertType, (AlignConstants.HeadChannels)result.Channel, result.LOFreq);
        }
        /// <summary>
        /// Fractional row in the flatness frequency file, with the channel as the column.
        /// </summary>
        public double QueryFrequencyIndex_UCDCFlatness(double frequencyInHz, AlignConstants.HeadConverterType converterType,
                                                       AlignConstants.HeadChannels channel, double loFreq) {
            var calFile = getCalFile(converterType, dcFlatnessFreqIndex, ucFlatnessFreqIndex);
            return CommonCalData.QueryFrequencyIndex(frequencyInHz, calFile,
                                                     /*winnerCh = all channels*/-1, /*winnerRow = all rows*/ -1,
                                                     /* winnerCol */ (int)channel);
        }
        /// <summary>
        /// The LO is read from the USB or LSB column by the channel's sideband sign, and the RF
        /// limits from columns 0 and 1, all in Hz.
        /// </summary>
        public void QueryChannelDefinition(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType convertype, out AlignConstants.HeadChannelFreqDef channelFreqDef) {
            bool isReceiver = (convertype == AlignConstants.HeadConverterType.DC);
            var freqFile = (isReceiver) ? dcChannelDefinition : ucChannelDefinition;
            var sidebandFile = GetSidebandFile(!isReceiver);
            channelFreqDef = new AlignConstants.HeadChannelFreqDef();
            int colLo = (sidebandFile[(int)channel] > 0) ? CH_DEF_COL_LOFREQ_USB : CH_DEF_COL_LOFREQ_LSB;
            channelFreqDef.LoFrequency = GetFrequencyHz(freqFile, (int)channel, colLo);
            channelFreqDef.RfMinFrequency = GetFrequencyHz(freqFile, (int)channel, CH_DEF_COL_RFMINFREQ);
            channelFreqDef.RfMaxFrequency = GetFrequencyHz(freqFile, (int)channel, CH_DEF_COL_RFMAXFREQ);
        }
        /// <summary>
        /// DAC code for a dB ATT_MOD setting from the sensitivity table, bounded by 40 dB and DAC
        /// codes 0 to 47185; channel + 1 is passed as the column.
        /// </summary>
        public int QueryUCDacSetting_AttMod(double attenSettingdB, int channel) {
            return CommonCalData.QueryHeadDacSetting(
                    ucAttModSens, attenSettingdB, MAXIMUM_ATT_MOD / 1000, 0, MAX_VALID_DAC_SETTING, channel + 1);
        }
        public double QueryUCDacAtten_AttMod(int dacSetting, int channel) {
            return CommonCalData.QueryHeadDacAtten(
                    ucAttModSens, dacSetting, 0, 0, MAXIMUM_ATT_MOD / 1000, channel + 1);
        }
        /// <summary>
        /// DC counterpart, limited to 17 dB of ATT_DEMOD.
        /// </summary>
        public int QueryDCDacSetting_AttDemod(double attenSettingdB, int channel) {
            return CommonCalData.QueryHeadDacSetting(
                    dcAttDemodSens, attenSettingdB, MAXIMUM_ATT_UTIL_DCATTDEMOD / 1.0e+3, 0, MAX_VALID_DAC_SETTING, channel + 1);
        }
        public double QueryDCDacAtten_AttDemod(int dacSetting, int channel) {
            return CommonCalData.QueryHeadDacAtten(
                    dcAttDemodSens, dacSetting, 0, 0, MAXIMUM_ATT_UTIL_DCATTDEMOD / 1.0e+3, channel + 1);
        }
        /// <summary>
        /// Returns a fixed detector name chosen by converter type.
        /// </summary>
        public string QueryLoAlignDetector(AlignConstants.HeadConverterType convertype) {
            return (convertype == AlignConstants.HeadConverterType.UC)
                ? "RH_ALOG_LO1_VDET1"
                : "RH_ALOG_LO2_VDET1";
        }
        /// <summary>
        /// Defaults to the USB columns.
        /// </summary>
        public void QueryLoDrive(AlignConstants.HeadChannels channel, out AlignConstants.HeadLOdrive loDrive) {
            QueryLoDrive(channel, out loDrive, true);
        }
        /// <summary>
        /// Columns 0/1 (USB) or 2/3 (LSB) hold the UC and DC levels. The values divided by 1000 are
        /// clamped to 0.2-0.5, so a stored 650 gives 0.65 and then 0.5.
        /// </summary>
        public void QueryLoDrive(AlignConstants.HeadChannels channel, out AlignConstants.HeadLOdrive loDrive, bool isUsb) {
            int index = (isUsb ? 0 : 0 + 2);
            loDrive = new AlignConstants.HeadLOdrive();
            loDrive.UCLevel = GetPowerDb(loPower, (int)channel, index); // in volts
            loDrive.DCLevel = GetPowerDb(loPower, (int)channel, index + 1); // in volts
            loDrive.UCLevel = Math.Min(Math.Max(loDrive.UCLevel, 0.2), 0.5);
            loDrive.DCLevel = Math.Min(Math.Max(loDrive.DCLevel, 0.2), 0.5);
        }
        public double QueryDefLoAttenuator(AlignConstants.HeadChannels channel, bool isTx) {
            return QueryDefLoAttenuator(channel, isTx, QueryUpperSideBand((int)channel, isTx));
        }
        /// <summary>
        /// The column is 0 or 2 for USB/LSB, plus 1 for receive, so LSB receive reads column 3. The
        /// raw file value is returned without scaling.
        /// </summary>
        public double QueryDefLoAttenuator(AlignConstants.HeadChannels channel, bool isTx, bool isUsb) {
            int index = (isUsb ? 0 : 0 + 2) + (isTx ? 0 : 1);
            return loAttenSetting[(int)channel, index];
        }
        public RhLoPowerCalData LoPowerCalData { get; protected set; }
        /// <summary>
        /// Only casts the settings; an explicit cast from another type throws InvalidCastException.
        /// </summary>
        public void QueryUCAtten_AttDefault(AlignConstants.HeadChannels channel, RhHwSettings hwSettings) {
            RhHwSettings_M1740A hambgMxRMemsConfig = (RhHwSettings_M1740A)hwSettings;
            // Attenuator defaults are set in flatness tables, not here.
        }
        /// <summary>
        /// The column comes from the TX IF port layout: IfOnly 0, IfLoCombined 1, TxRxCombined 2;
        /// other layouts throw. Returns dB from the UC reference voltage file at row freqIndex.
        /// </summary>
        public double QueryUCReference(int freqIndex) {
            int channelIndex;
            switch (m_headConfig.txIfPortConfig) {
                case RhIfPortConfig.IfOnly:
                    channelIndex = 0;
                    break;
                case RhIfPortConfig.IfLoCombined:
                    channelIndex = 1;
                    break;
                case RhIfPortConfig.TxRxCombined:
                    channelIndex = 2;
                    break;
                default:
                    throw new Exception("Unsupported UC reference table");
            }
            // Use ucReferenceVoltage
            return GetPowerDb(ucReferenceVoltage, freqIndex, channelIndex);
        }
        /// <summary>
        /// The row is the frequency index and the column the RX IF port.
        /// </summary>
        public double QueryDCReference(int freqIndex) {
            return GetPowerDb(dcReferenceVoltage, freqIndex, GetDcPortIndex(false));
        }
        /// <summary>
        /// Maps the RX IF port to a column: IfOnly and TxRxCombined give 0, IfLoCombined gives 1,
        /// and isReversed swaps them. Other layouts throw.
        /// </summary>
        private int GetDcPortIndex(bool isReversed) {
            int port;
            switch (m_headConfig.rxIfPortConfig) {
                case RhIfPortConfig.IfOnly:
                case RhIfPortConfig.TxRxCombined:
                    port = 0;
                    break;
                case RhIfPortConfig.IfLoCombined:
                    port = 1;
                    break;
                default:
                    throw new Exception("Unsupported DC port configuration");
            }
            return isReversed ? 1 - port : port;
        }
        public bool DCReferenceValid {
            get { return !dcReferenceVoltage.LoadedFromDefault; }
        }
        public bool UCReferenceValid {
            get { return !ucReferenceVoltage.LoadedFromDefault; }
        }
        public int QueryModMixerCmDac(int rhChannel) {
            return (int)modMixerCm[rhChannel];
        }
        /// <summary>
        /// The millidB path rounds to whole dB expressed in mdB (14600 gives 15000); the dB path
        /// rounds to whole dB (14.6 gives 15).
        /// </summary>
        public double QueryTxIfAttenDefault(RhIfTarget ifTarget, bool isMilliDb = false) {
            if (isMilliDb) {
                return RoundTo(ucIfAtt1AttenDefault[(int)ifTarget], 1000);
            } else {
                return Math.Round(GetPowerDb(ucIfAtt1AttenDefault, (int)ifTarget), MidpointRounding.AwayFromZero);
            }
        }
        /// <summary>
        /// Adds the user ATT_MOD offset (whole dB) to the per-port default and floors the sum at 0:
        /// default 12000 with offset -15 gives -3000, returned as 0.
        /// </summary>
        public double QueryAttModDefault(int rhChannel, int rfPort, bool isMilliDb = false) {
            // Att_Mod = UC_Attenuator_Default + UC_Attenuator_Offset
            double defaultAttModdB = QueryDefaultAtt(ucAttModAttenDefault, rhChannel, isMilliDb, rfPort);
            double OffsetAttModdBsetup = isMilliDb ? m_attModOffset * 1000 : (double)m_attModOffset;

            return Math.Max(defaultAttModdB + OffsetAttModdBsetup, 0d);
        }
        int m_attModOffset;
        /// <summary>
        /// Changing the offset regenerates settings and flatness tables, because the ATT_MOD
        /// default moves every UC row built from it.
        /// </summary>
        public int AttModOffset {
            get {
                return m_attModOffset;
            }
            set {
                if (value == m_attModOffset) { return; }
                m_attModOffset = value;
                RecalculateUCAttenCompensation();
                GenerateFlatnessTable();
            }
        }
        /// <summary>
        /// The bool overload selects the column by the UC sideband.
        /// </summary>
        public double QueryTxAt2Default(int rhChannel, bool isMilliDb = false) {
            return QueryDefaultAtt(ucAt2AttenDefault, rhChannel, isMilliDb, true);
        }
        /// <summary>
        /// The bool overload selects the column by the DC sideband, or by the UC sideband when the
        /// LO port is TxRxCombined.
        /// </summary>
        public double QueryRxAt2Default(int rhChannel, bool isMilliDb = false) {
            return QueryDefaultAtt(dcAt2AttenDefault, rhChannel, isMilliDb, false);
        }
        public double QueryRxIfAtt1Default(int rhChannel, bool isMilliDb = false) {
            return QueryDefaultAtt(dcIfAtt1AttenDefault, rhChannel, isMilliDb, RxIfPortConfig);
        }
        public double QueryAttDemodDefault(int rhChannel, int rfPort, bool isMilliDb = false) {
            return QueryDefaultAtt(dcAttDemodAttenDefault, rhChannel, isMilliDb, rfPort);
        }
        /// <summary>
        /// Two valid columns mean USB in column 0 and LSB in column 1; a single column is shared.
        /// millidB results round to 1000, dB results to whole dB.
        /// </summary>
        private double QueryDefaultAtt(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int rhChannel, bool isMilliDb, bool isUc) {
            int col;
            if (file.ValidColSize == 2) {
                col = GetSidebandFile(isUc)[rhChannel] > 0 ? 0 : 1;
            } else {
                col = 0;
            }
            if (isMilliDb) {
                return RoundTo(file[rhChannel, col], 1000);
            } else {
                return Math.Round(GetPowerDb(file, rhChannel, col), MidpointRounding.AwayFromZero);
            }
        }
        /// <summary>
        /// With two columns the reversed DC port index is used: IfLoCombined reads column 0, other
        /// layouts read column 1.
        /// </summary>
        private double QueryDefaultAtt(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int rhChannel, bool isMilliDb, RhIfPortConfig ifPortConfig) {
            int col;
            if (file.ValidColSize == 2) {
                col = GetDcPortIndex(true);
            } else {
                col = 0;
            }
            double val = file[rhChannel, col];
            // Legacy adjustment for attenuation offset
            if (this.UseAdjustedRxIfAttDefault && file == dcIfAtt1AttenDefault) {
                // 10000 mdB is added to the RX IF default only, before rounding.
                val += 10000;
            }
            if (isMilliDb) {
                return RoundTo(val, 1000);
            } else {
                return Math.Round(val / 1000, MidpointRounding.AwayFromZero);
            }
        }
        /// <summary>
        /// Two columns are per RF port; a single column is shared by both ports.
        /// </summary>
        private double QueryDefaultAtt(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int rhChannel, bool isMilliDb, int rfPort) {
            int col;
            if (file.ValidColSize == 2) {
                col = rfPort;
            } else {
                col = 0;
            }
            if (isMilliDb) {
                return RoundTo(file[rhChannel, col], 1000);
            } else {
                return Math.Round(GetPowerDb(file, rhChannel, col), MidpointRounding.AwayFromZero);
            }
        }
        /// <summary>
        /// DC shorthand for QueryAttenFlatnessResponse.
        /// </summary>
        public double QueryDcFlatnessResponse(double frequencyIndex, int EncodedAttenIndex, AlignConstants.HeadChannels headChan, double loFreq) {
            return QueryAttenFlatnessResponse(frequencyIndex, EncodedAttenIndex, AlignConstants.HeadConverterType.DC,
                                              AlignConstants.HeadUcAttType.NULL,
                                              headChan, loFreq);
        }
        /// <summary>
        /// Reads the millidB flatness file [channel, frequency row, state] for the decoded port and
        /// path and clamps both indices like QueryFlatness_Cal. It then interpolates in frequency,
        /// converts to dB and subtracts the alignment gain offset; e.g. index 3.4 between -12000
        /// and -13000 gives -12.4 dB before the offset.
        /// </summary>
        public double QueryAttenFlatnessResponse(double frequencyIndex, int EncodedAttenIndex,
                                                 AlignConstants.HeadConverterType converterType,
                                                 AlignConstants.HeadUcAttType attType,
                                                 AlignConstants.HeadChannels channel, double loFreq) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile flatnessFile;
            int[] atStates;
            bool isDC = (converterType == AlignConstants.HeadConverterType.DC);
            var attenIndex = decodeAttenState(EncodedAttenIndex, isDC, out flatnessFile, out atStates);
            var atState = atStates[(int)channel];
            if (frequencyIndex < 0) {
                frequencyIndex = 0;
            } else if (Math.Ceiling(frequencyIndex) >= flatnessFile.RowSize) {
                frequencyIndex = flatnessFile.RowSize - 1;
            }

            if (attenIndex < 0) {
                attenIndex = 0;
            } else if (attenIndex >= atState) {
                attenIndex = atState - 1;
            }

            // Interpolate: Real = Real0 + (Real1 - Real0) * FI;
            // FI is frequencyIndex
            double flatness0 = GetPowerDb(flatnessFile, (int)channel, (int)Math.Floor(frequencyIndex), attenIndex);
            double flatness1 = GetPowerDb(flatnessFile, (int)channel, (int)Math.Ceiling(frequencyIndex), attenIndex);
            double response = flatness0 + (flatness1 - flatness0) * (frequencyIndex - Math.Floor(frequencyIndex));

            // LO Feed Thru compensation
            double gainOffset = QueryIRMGainOffset(converterType, channel);

            // The offset is read now from the alignment table, so updates take effect on the next
            // call; complex tables keep the offset used when they were built until they are
            // regenerated.
            response -= gainOffset;

            return response;
        }
        /// <summary>
        /// Creates three in-memory SEM cal files at this head's offset ids and adds them to the
        /// manager. One has a row per DC channel-definition row holding that row's USB LO in Hz;
        /// the other two are a 1x4 and a 4x4 array copied from freshly allocated zero arrays.
        /// </summary>
        protected void GenerateSemTables() {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile freqChanData = dcChannelDefinition;
            int numRows = freqChanData.RowSize;
            int numCols = freqChanData.ValidColSize;
            string name;
            int fileId;

            // Holds WHPP list
            // This file should be UC but, it is always assumed to be DC
            name = CalFileIndexOffset.HEAD_SEM_LO_FREQUENCIES.ToString();
            // Each id is the file's base number plus FileOffset, so every head registers its own
            // copy.
            fileId = (int)CalFileIndex.HEAD_SEM_LO_FREQUENCIES_FILE_OFFSET + FileOffset;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile semLoFreqs = new CalFileDynamicArray(numRows, 1, name, fileId);
            for (int row = 0; row < numRows; row++) {
                // Uses every row, including the trailing empty channels that were trimmed from the
                // counts.
                semLoFreqs[row] = GetFrequencyHz(freqChanData, row, CH_DEF_COL_LOFREQ_USB);
            }
            CalDataManager.CalFiles.Add(fileId, semLoFreqs);

            // This is a cal file that needs to be 1x4
            var mhk11ADSemLoFrequencies = new double[1, 4];
            // Row and column counts come from the array shape, 1 x 4 here.
            numRows = mhk11ADSemLoFrequencies.GetLength(0);
            numCols = mhk11ADSemLoFrequencies.GetLength(1);
            name = CalFileIndexOffset.HEAD_SEM_11AD_LO_FREQUENCIES.ToString();
            fileId = (int)CalFileIndex.HEAD_SEM_11AD_LO_FREQUENCIES_FILE_OFFSET + FileOffset;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile semLoFreqs11ad = new CalFileDynamicArray(numRows, numCols, name, fileId);
            for (int i = 0; i < numRows; i++) {
                for (int j = 0; j < numCols; j++) {
                    semLoFreqs11ad[i, j] = mhk11ADSemLoFrequencies[i, j];
                }
            }
            CalDataManager.CalFiles.Add(fileId, semLoFreqs11ad);

            // This is a cal file that needs to be 4x4
            var mhkSemLoFrequencies = new double[4, 4];
            // 4 x 4 here; every copied value is zero as allocated.
            numRows = mhkSemLoFrequencies.GetLength(0);
            numCols = mhkSemLoFrequencies.GetLength(1);
            name = CalFileIndexOffset.HEAD_SEM_CAPTURE_LO_FREQUENCIES.ToString();
            fileId = (int)CalFileIndex.HEAD_SEM_CAPTURE_LO_FREQUENCIES_FILE_OFFSET + FileOffset;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile semLoFreqsMHK = new CalFileDynamicArray(numRows, numCols, name, fileId);
            for (int i = 0; i < numRows; i++) {
                for (int j = 0; j < numCols; j++) {
                    semLoFreqsMHK[i, j] = mhkSemLoFrequencies[i, j];
                }
            }
            CalDataManager.CalFiles.Add(fileId, semLoFreqsMHK);
        }

        /// <summary>
        /// Returns the head's power mode offset. This offset is used to support "variable" power mode of M1740A
        /// 'Variable' power mode allows the head to take on different settings for each channels regardless of whether
        /// one to bring the head's receiver power closer to a specific target power level.
        /// </summary>
        public double QueryPowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType,
                                          AlignConstants.HeadChannels channel) {
            //Only MV24 supports a head of this type.
            throw new Exception("QueryPowerModeOffset() not supported");
        }
        /// <summary>
        /// Returns the lower bound of power mode offset. This value is used to provide the lower bound of "variable" power mode usage of M1740A
        /// 'Variable' power mode allows the head to take on different settings for each channels regardless of whether
        /// one to bring the head's receiver power closer to a specific target power level.
        /// </summary>
        /// <param name="frequencyIndex"></param>
        /// <param name="converterType"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double QueryVariablePowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType,
                                          AlignConstants.HeadChannels channel, RhHwSettings hwSettings) {
            //Only MV24 supports a head of this type.
            throw new Exception("QueryVariablePowerModeOffset() not supported");
        }
        /// <summary>
        /// Returns the power mode threshold. Head's transitions between two FSC only above this power threshold for LTI (receive) and equal-to-or-
        /// below this power threshold for ITL (transmit). 
        /// </summary>
        public double QueryPowerModeThreshold(AlignConstants.HeadConverterType converterType,
                                          AlignConstants.HeadChannels channel) {
            //Only MV24 supports a head of this type.
            throw new Exception("QueryPowerModeThreshold() not supported");
        }

        /// <summary>
        /// Slope column: 0 amp USB, 1 amp LSB, 2 attenuator USB, 3 attenuator LSB; only the path is
        /// taken from the decoded index. The call sites multiply the returned dB value by
        /// tempChange.
        /// </summary>
        public double QueryTempCompSlope(double frequencyIndex, int encodedAttenIndex, AlignConstants.HeadConverterType converterType,
                                         AlignConstants.HeadChannels channel) {
            bool isSourceConverter = converterType == AlignConstants.HeadConverterType.UC;
            var isUSB = QueryUpperSideBand((int)channel, isSourceConverter);
            int rfPort;
            bool isAttenPath;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile dummyFile;
            int[] dummyStates;
            decodeAttenState(encodedAttenIndex, !isSourceConverter, out rfPort, out isAttenPath, out dummyFile, out dummyStates);

            int unregCol = (isAttenPath ? 2 : 0) + (isUSB ? 0 : 1);
            var tempCompFile = isSourceConverter ? ucTempComp : dcTempComp;
            return GetPowerDb(tempCompFile, (int)channel, unregCol);
        }
        /// <summary>
        /// Returns the temperature of the decoded millidB flatness file, copied from its response
        /// file during generation.
        /// </summary>
        public double QueryTempCompFileTemperature(double frequencyIndex, int encodedAttenIndex,
                                                   AlignConstants.HeadConverterType converterType,
                                                   AlignConstants.HeadChannels channel) {
            bool isSourceConverter = converterType == AlignConstants.HeadConverterType.UC;
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile tempCompFile;
            int[] dummyStates;
            decodeAttenState(encodedAttenIndex, !isSourceConverter, out tempCompFile, out dummyStates);
            return tempCompFile.Temperature;
        }
        private ushort QueryUcVvaTempComp(int rhChannel) {
            return (ushort)ucVvaTempComp[rhChannel];
        }
        /// <summary>
        /// Walks the flatness frequency file until an entry equals MARKER_INDEX and returns the
        /// channel's column in Hz; rows past the marker are not returned.
        /// </summary>
        public double[] QueryFlatnessFrequencyIndex(int channel, bool isSource) {
            var freqIndexFile = (isSource) ? ucFlatnessFreqIndex : dcFlatnessFreqIndex;
            var freqIndices = new List<double>();
            for (int i = 0; i < freqIndexFile.RowSize; i++) {
                if (freqIndexFile[i] == MARKER_INDEX) { break; }
                freqIndices.Add(GetFrequencyHz(freqIndexFile, i, channel));
            }
            return freqIndices.ToArray();
        }
        /// <summary>
        /// Same walk over the IF cable alignment frequency file.
        /// </summary>
        public double[] QueryCableAlignFrequencyListHz() {
            var freqIndices = ifCableAlignmentIndex;
            var freqList = new List<double>();
            for (int i = 0; i < freqIndices.RowSize; i++) {
                if (freqIndices[i] == MARKER_INDEX) { break; }
                freqList.Add(GetFrequencyHz(freqIndices, i));
            }
            return freqList.ToArray();
        }
        /// <summary>
        /// Appends the head index to a fixed detector name prefix.
        /// </summary>
        public string QueryCableAlignDetector() {
            return "RH_ALOG_IF_TX_VDET2_P_" +
                   HeadIndex.ToString();
        }
        /// <summary>
        /// Reset restores defaults and ignores doSave. Otherwise newData is scaled by 1000 into the
        /// first newData.Length entries and persisted only when doSave is set.
        /// </summary>
        public void UpdateCableAlignTables(bool doSave, bool doReset, AlignConstants.HeadConverterType conv, double[] newData) {
            var file = getCalFile(conv, CalFileRhDcCableLossOffset, CalFileRhUcCableLossOffset);
            if (file == null) { throw new Exception("Invalid cable alignment table"); }
            if (doReset) {
                file.ResetCalFile( /*VerifyLimit*/true, /*errBuffer*/ new StringBuilder());
            } else {
                for (int i = 0; i < newData.Length; i++) {
                    file[i] = newData[i] * 1000;
                }
                if (doSave) {
                    file.Update();
                }
            }
        }







        #region MISC

        public double QueryReferenceTableTemperature(AlignConstants.HeadConverterType convType) {
            return 0;
        }
        public double QueryUcCableLossTempComp(double freqIdx) {
            return 0;
        }
        #endregion

        #endregion

        /// <summary>
        /// Cable loss is added for UC targets and subtracted for DC targets.
        /// </summary>
        public double QueryTargetIfDrive(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex) {
            if (config is RhUcCompensatorConfig) {
                double rms = ((RhUcCompensatorConfig)config).RMS;
                return QueryUCTargetIfDrive(result.Channel, rms) + result.IfCableLoss;
            } else {
                return QueryDCTargetIfDrive(config.Level, config.headPort, result.Channel, freqIndex, result.LOFreq) -
                        result.IfCableLoss;
            }
        }
        /// <summary>
        /// Converts RMS to dB and caps it at -13.5 dB before adding it to the peak target for the
        /// current IF target: RMS 0.1 gives -20 dB, while RMS 0.5 (-6.0 dB) and the default 1 both
        /// become -13.5.
        /// </summary>
        private double QueryUCTargetIfDrive(int channel, double RMS = 1) {
            double rms_dB = 20 * Math.Log10(RMS);
            if (rms_dB > -13.5) {
                rms_dB = -13.5;
            }
            double deltaRMS_dB = rms_dB;

            double detectorOffset = 0;

            return GetPowerDb(ucTargetIfDrivePk, (int)IfTxTarget) + deltaRMS_dB + detectorOffset;
        }
        /// <summary>
        /// Same TX IF port to row mapping as QueryUCReference, reading column 0 of the UC reference
        /// power file.
        /// </summary>
        public double QueryUCDetectorTargetIfDrive(AlignConstants.HeadChannels channel) {
            int channelIndex;
            switch (m_headConfig.txIfPortConfig) {
                case RhIfPortConfig.IfOnly:
                    channelIndex = 0;
                    break;
                case RhIfPortConfig.IfLoCombined:
                    channelIndex = 1;
                    break;
                case RhIfPortConfig.TxRxCombined:
                    channelIndex = 2;
                    break;
                default:
                    throw new ArgumentException("Unsupported UC reference power table");
            }

            return GetPowerDb(ucReferencePower, channelIndex, 0);
        }
        /// <summary>
        /// Maps the RX IF port to a row as in GetDcPortIndex, reading column 0 of the DC reference
        /// power file.
        /// </summary>
        public double QueryDCDetectorTargetIfDrive() {
            int channelIndex;
            switch (m_headConfig.rxIfPortConfig) {
                case RhIfPortConfig.IfOnly:
                case RhIfPortConfig.TxRxCombined:
                    channelIndex = 0;
                    break;
                case RhIfPortConfig.IfLoCombined:
                    channelIndex = 1;
                    break;
                default:
                    throw new Exception("Unsupported DC reference power table");
            }
            return GetPowerDb(dcReferencePower, channelIndex, 0);
        }
        public double QueryDCDetectorIFOutputPower() {
            return GetPowerDb(dcReferencePower, GetDcPortIndex(false));
        }
        /// <summary>
        /// Uses encoded state 5 on the port's attenuator path, the row with the RX AT2 default and
        /// the default ATT_DEMOD. The result equals mixerFlatness + ReceiverV2P, because inputPower
        /// cancels: response 20 dB and reference 30 dB give -20 + (30 - 39) = -29 for any input.
        /// </summary>
        private double QueryDCTargetIfDrive(double inputPower, int port, int channel, double freqIndex, double loFreq) {
            bool isPortA = port == 0;
            int encodedState = encodeAttenState(5, isPortA, false);
            double mixerFlatness = -1 * QueryDcFlatnessResponse(freqIndex,
                                            encodedState, (AlignConstants.HeadChannels)channel, loFreq);

            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile feRefTable = dcFeReferencePwrPk;
            // A single-column reference file is shared, so the port falls back to 0.
            if (feRefTable.ValidColSize == 1) {
                port = 0;
            }
            double ReceiverV2P = GetPowerDb(feRefTable, channel, port) - 39; // dBm/V
            double rfSignalStrength = mixerFlatness - (inputPower - ReceiverV2P);

            return inputPower + rfSignalStrength;
        }

        #region Unregulated System Alignment

        /// <summary>
        /// Each flag stays false until the matching Save method runs, and nothing in this class
        /// clears it. While false, the phase, gain and LO offset queries read the sideband cal
        /// files instead of the alignment tables.
        /// </summary>
        private bool m_IRMAlignTxLoOffsetValid;
        private bool m_IRMAlignTxPhaseAdjValid;
        private bool m_IRMAlignRxPhaseAdjValid;
        private bool m_IRMAlignRxFineGainValid;

        /// <summary>
        /// Each converter has its own validity flag.
        /// </summary>
        public int QueryIRMPhaseAdj(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan,
                                    AlignConstants.QuadratureSignalType signal) {
            if (type == AlignConstants.HeadConverterType.UC && !m_IRMAlignTxPhaseAdjValid) {
                return QueryIRMPhaseAdjCal(type, chan, signal);
            }
            if (type == AlignConstants.HeadConverterType.DC && !m_IRMAlignRxPhaseAdjValid) {
                return QueryIRMPhaseAdjCal(type, chan, signal);
            }
            return QueryIRMPhaseAdjAlign(type, chan, signal);
        }

        /// <summary>
        /// Picks the USB or LSB phase file for the converter and reads [channel, signal].
        /// </summary>
        public int QueryIRMPhaseAdjCal(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan,
                                       AlignConstants.QuadratureSignalType signal, bool isUSB) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file;
            bool isTx = (type == AlignConstants.HeadConverterType.UC);
            if (isUSB) {
                file = isTx ? modIqPhaseUsb : demodIqPhaseUsb;
            } else {
                file = isTx ? modIqPhaseLsb : demodIqPhaseLsb;
            }
            return (int)file[(int)chan, (int)signal];
        }

        public int QueryIRMPhaseAdjCal(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan,
                                       AlignConstants.QuadratureSignalType signal) {
            return QueryIRMPhaseAdjCal(type, chan, signal,
                                       QueryUpperSideBand((int)chan, type == AlignConstants.HeadConverterType.UC));
        }

        /// <summary>
        /// Alignment tables are read without sideband selection.
        /// </summary>
        public int QueryIRMPhaseAdjAlign(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan,
                                         AlignConstants.QuadratureSignalType signal) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile alCalTable = ((type == AlignConstants.HeadConverterType.UC)
                ? alignModIqPhase
                : alignDemodIqPhase);
            int channel = (int)chan;
            return (int)alCalTable[channel, (int)signal];
        }



        /// <summary>
        /// Only the DC side has a fine gain adjustment.
        /// </summary>
        public int QueryIRMGainAdj(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal) {
            if (!m_IRMAlignRxFineGainValid) {
                return QueryIRMGainAdjCal(chan, signal);
            }
            return QueryIRMGainAdjAlign(chan, signal);
        }

        public int QueryIRMGainAdjCal(
            AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal, bool isUSB) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file;
            if (isUSB) {
                file = demodIqGainUsb;
            } else {
                file = demodIqGainLsb;
            }
            return (int)file[(int)chan, (int)signal];
        }

        public int QueryIRMGainAdjCal(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal) {
            return QueryIRMGainAdjCal(chan, signal, QueryUpperSideBand((int)chan, false));
        }

        public int QueryIRMGainAdjAlign(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal) {
            return (int)alignDemodIqGain[(int)chan, (int)signal];
        }

        /// <summary>
        /// Alignment values take over only after SaveLoOffset.
        /// </summary>
        public int QueryLoOffsetAdjust(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal)
        {
            if (!m_IRMAlignTxLoOffsetValid)
            {
                return QueryLoOffsetAdjCal(chan, signal);
            }
            return QueryLoOffsetAdjAlign(chan, signal);
        }
        public int QueryLoOffsetAdjCal(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal, bool isUSB) {
            Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file;
            if (isUSB) {
                file = modIqOffsetUsb;
            } else {
                file = modIqOffsetLsb;
            }
            return (int)file[(int)chan, (int)signal];
        }

        public int QueryLoOffsetAdjCal(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal) {
            return QueryLoOffsetAdjCal(chan, signal, QueryUpperSideBand((int)chan, true));
        }

        public int QueryLoOffsetAdjAlign(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal)
        {
            // The alignment value is a double but this method returns an int, so round it.
            return (int) Math.Round(alignModIqOffset[(int)chan, (int)signal]);
        }

        /// <summary>
        /// Read from the alignment tables regardless of the validity flags.
        /// </summary>
        public double QueryIRMGainOffset(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan) {
            return ((type == AlignConstants.HeadConverterType.UC) ? alignModGainOffset : alignDemodGainOffset)[(int)chan];
        }

        private Keysight.ObtPhysics.NG.Core.CalFiles.CalFile GetIRMPhaseAdjustFile(AlignConstants.HeadConverterType type) {
            return (type == AlignConstants.HeadConverterType.UC) ? alignModIqPhase : alignDemodIqPhase;
        }

        /// <summary>
        /// Writes into the in-memory alignment table; reads keep using the cal files until
        /// SaveIRMPhaseAdjust sets the flag, and nothing here persists the table.
        /// </summary>
        public void UpdateIRMPhaseAdjust(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan,
                                         AlignConstants.QuadratureSignalType signal, int val) {
            GetIRMPhaseAdjustFile(type)[(int)chan, (int)signal] = (double)val;
        }

        /// <summary>
        /// Sets the flag only, so call it after the Update calls to switch reads to the finished
        /// values.
        /// </summary>
        public void SaveIRMPhaseAdjust(AlignConstants.HeadConverterType type) {
            if (type == AlignConstants.HeadConverterType.UC) {
                m_IRMAlignTxPhaseAdjValid = true;
            } else {
                m_IRMAlignRxPhaseAdjValid = true;
            }
        }

        /// <summary>
        /// Follows the same update-then-save order as phase adjustment, finished by
        /// SaveIRMGainAdjust.
        /// </summary>
        public void UpdateIRMGainAdjust(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal, int val) {
            alignDemodIqGain[(int)chan, (int)signal] = (double)val;
        }

        public void SaveIRMGainAdjust() {
            m_IRMAlignRxFineGainValid = true;
        }

        /// <summary>
        /// Values apply once SaveLoOffset runs, and QueryLoOffsetAdjAlign rounds them back to int.
        /// </summary>
        public void UpdateLoOffset(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal, int val) {
            alignModIqOffset[(int)chan, (int)signal] = (double)val;
        }

        public void SaveLoOffset() {
            m_IRMAlignTxLoOffsetValid = true;
        }

        /// <summary>
        /// Takes effect on the next response query with no save step; complex tables built earlier
        /// keep the old offset until GenerateFlatnessTable reruns.
        /// </summary>
        public void UpdateIRMGainOffset(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan, double val) {
            ((type == AlignConstants.HeadConverterType.UC) ? alignModGainOffset : alignDemodGainOffset)[(int)chan] = val;
        }

        public void SaveIRMGainOffset(AlignConstants.HeadConverterType type) {
        }
        #endregion

        /// <summary>
        /// Divide-by-2 is decided from the channel's defined LO, not from a runtime LO.
        /// </summary>
        public bool QueryLoDivideByTwo(int chan, bool isSource) {
            bool isLoDiv2;
            GetScaledLoFreq(isSource, chan, out isLoDiv2);
            return isLoDiv2;
        }

        /// <summary>
        /// A positive sideband value means USB; see GetSidebandFile for the combined LO port case.
        /// </summary>
        public bool QueryUpperSideBand(int chan, bool isSource) {
            return GetSidebandFile(isSource)[chan] > 0;
        }

        #endregion
    }
}
